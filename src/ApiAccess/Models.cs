using System;

namespace ApiAccess
{
    /// <summary>
    /// A notification sent to a user by a campaign; Viewed is true once it was opened or marked.
    /// </summary>
    public partial class UserNotificationModel
    {
        public int CampaignId { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public DateTimeOffset NotificationDate { get; set; }
        public bool Viewed { get; set; }
    }

    /// <summary>
    /// A news item for the home carousel; the image fields are file names under the asset host.
    /// </summary>
    public partial class NewModel
    {
        public int NewId { get; set; }
        public string NewName { get; set; }
        public string BannerImage { get; set; }
        public string NewImage { get; set; }
        public string Message { get; set; }
        public string Url { get; set; }
    }

    public partial class NewsViewUsers
    {
        public int NewsId { get; set; }
        public string UserEmailId { get; set; }
        public bool Status { get; set; }
    }

    /// <summary>
    /// An institutional event; StartTime and EndTime are "HH:mm" texts.
    /// </summary>
    public partial class InstitutionalCalendarModel
    {
        public string EventName { get; set; }
        public DateTimeOffset Date { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Description { get; set; }
        public string EventImage { get; set; }
    }

    public partial class DeviceTokenModel
    {
        public string TokenDescriptionId { get; set; }
        public DateTimeOffset ExpirationDate { get; set; }
        public int TokenTypeId { get; set; }
        public bool Active { get; set; }
    }
}
