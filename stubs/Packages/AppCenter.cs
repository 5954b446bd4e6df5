// Stands in for Microsoft.AppCenter, .Analytics and .Crashes (not served): the log, tracked events
// and errors are written to the console; an unhandled exception is kept in the device cache as the crash
// report of the next session, sent (to the console) once the user confirms.
namespace Microsoft.AppCenter
{
    public enum LogLevel { Verbose = 2, Debug, Info, Warn, Error, Assert, None = 99 }

    public static class AppCenter
    {
        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;
    }

    public static class AppCenterLog
    {
        public static void Debug(string tag, string message) => Write(LogLevel.Debug, tag, message);

        public static void Info(string tag, string message) => Write(LogLevel.Info, tag, message);

        internal static void Write(LogLevel level, string tag, string message)
        {
            // Lines at or above AppCenter.LogLevel go to the console, whereas the SDK writes its
            // log to the platform log.
            if (level >= AppCenter.LogLevel)
                Console.WriteLine($"[AppCenter {level}] {tag}: {message}");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        private static bool _enabled = true;

        public static Task SetEnabledAsync(bool enabled)
        {
            // The flag is kept in memory only, so every launch starts enabled again, whereas the
            // SDK keeps this setting across launches.
            _enabled = enabled;
            return Task.CompletedTask;
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (_enabled)
                Console.WriteLine("[AppCenter Analytics] event: " + name
                    + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public enum UserConfirmation { DontSend, Send, AlwaysSend }

    public delegate bool ShouldAwaitUserConfirmationCallback();

    public class AndroidErrorDetails
    {
        public string ThreadName { get; set; }
    }

    public class ErrorReport
    {
        public DateTimeOffset AppErrorTime { get; set; }
        public string StackTrace { get; set; }
        public AndroidErrorDetails AndroidDetails { get; set; }
    }

    public class SendingErrorReportEventArgs : EventArgs
    {
        public ErrorReport Report { get; set; }
    }

    public class SentErrorReportEventArgs : EventArgs
    {
        public ErrorReport Report { get; set; }
    }

    public class FailedToSendErrorReportEventArgs : EventArgs
    {
        public ErrorReport Report { get; set; }
        public object Exception { get; set; }
    }

    public static class Crashes
    {
        // El informe de la sesión anterior, en la caché del dispositivo: hora del fallo, hilo y traza, una línea cada uno.
        private static string _crashFile => Path.Combine(Microsoft.Maui.Storage.FileSystem.CacheDirectory, "appcenter.crash");
        private static readonly ErrorReport _lastSession = ReadCrashFile();
        private static ErrorReport _pending = _lastSession;
        private static ShouldAwaitUserConfirmationCallback _shouldAwait;
        private static bool _enabled, _hooked, _alwaysSend;

        public static event EventHandler<SendingErrorReportEventArgs> SendingErrorReport;
        public static event EventHandler<SentErrorReportEventArgs> SentErrorReport;
        public static event EventHandler<FailedToSendErrorReportEventArgs> FailedToSendErrorReport;

        public static Task SetEnabledAsync(bool enabled)
        {
            _enabled = enabled;
            if (enabled && !_hooked)
            {
                _hooked = true;
                AppDomain.CurrentDomain.UnhandledException += (s, e) => WriteCrashFile(e.ExceptionObject as Exception);
            }
            return Task.CompletedTask;
        }

        /// <summary>Set at start: a pending report waits for NotifyUserConfirmation when it returns true.</summary>
        public static ShouldAwaitUserConfirmationCallback ShouldAwaitUserConfirmation
        {
            get => _shouldAwait;
            set
            {
                _shouldAwait = value;
                if (_pending != null && (_alwaysSend || value == null || !value()))
                    Send();
            }
        }

        public static void NotifyUserConfirmation(UserConfirmation confirmation)
        {
            _alwaysSend |= confirmation == UserConfirmation.AlwaysSend;
            if (confirmation == UserConfirmation.DontSend)
                Discard();
            else if (_pending != null)
                Send();
        }

        public static Task<bool> HasCrashedInLastSessionAsync() => Task.FromResult(_lastSession != null);

        public static Task<ErrorReport> GetLastSessionCrashReportAsync() => Task.FromResult(_lastSession);

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            // Only the exception is printed, not the properties, and only while enabled, whereas
            // the SDK sends the error and its properties to App Center as a handled error.
            if (_enabled)
                Console.WriteLine("[AppCenter Crashes] error: " + exception);
        }

        private static void Send()
        {
            var report = _pending;
            SendingErrorReport?.Invoke(null, new SendingErrorReportEventArgs { Report = report });
            try
            {
                // The report goes to the console instead of the App Center service, so
                // FailedToSendErrorReport is raised only if this block itself throws.
                Console.WriteLine($"[AppCenter Crashes] crash report of {report.AppErrorTime}: {report.StackTrace}");
                Discard();
                SentErrorReport?.Invoke(null, new SentErrorReportEventArgs { Report = report });
            }
            catch (Exception ex)
            {
                FailedToSendErrorReport?.Invoke(null, new FailedToSendErrorReportEventArgs { Report = report, Exception = ex });
            }
        }

        private static void Discard()
        {
            _pending = null;
            File.Delete(_crashFile);
        }

        private static void WriteCrashFile(Exception exception)
        {
            File.WriteAllLines(_crashFile, new[] { DateTimeOffset.Now.ToString("o"), Thread.CurrentThread.Name ?? "main", exception?.ToString() ?? "" });
        }

        private static ErrorReport ReadCrashFile()
        {
            if (!File.Exists(_crashFile))
                return null;
            var lines = File.ReadAllLines(_crashFile);
            return new ErrorReport
            {
                AppErrorTime = DateTimeOffset.Parse(lines[0]),
                AndroidDetails = new AndroidErrorDetails { ThreadName = lines[1] },
                StackTrace = string.Join(Environment.NewLine, lines.Skip(2))
            };
        }
    }
}
