namespace MiroLia.Platforms.Android
{
    /// <summary>
    /// Datos del canal de notificaciones y del Notification Hub de Azure donde se registra el dispositivo
    /// </summary>
    public static class NotificationConstants
    {
        public static string NotificationChannelName { get; set; } = "MiroLiaNotificationChannel";
        public static string NotificationHubName { get; set; } = "mirolia-notifications";
        public static string ListenConnectionString { get; set; } = "Endpoint=sb://mirolia-notifications.servicebus.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=";
        public static string DebugTag { get; set; } = "MiroLiaNotifications";
        public static string[] SubscriptionTags { get; set; } = { "default" };
        public static string FCMTemplateBody { get; set; } = "{\"data\":{\"message\":\"$(messageParam)\"}}";
    }
}
