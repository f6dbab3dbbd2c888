/*
 * Carries user-facing messages through a static event: Post stamps a Notification with local time
 * and a level and hands it to every subscriber synchronously on the calling thread. Warning and
 * Error are shorthands for Post with a fixed level.
 */
using System;

namespace TalviRen
{
    /// <summary>
    /// A message posted to anyone listening for user-facing notifications.
    /// </summary>
    public class Notification
    {
        public string Message { get; set; }
        public string Details { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public NotificationLevel Level { get; set; }

        public static event Action<Notification> NotificationPosted;

        public static void Post(Notification notice)
        {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot cause a null reference.
            var handler = NotificationPosted;
            if (handler != null)
                handler(notice);
        }

        public static void Post(string message, string details, NotificationLevel level)
        {
            var notice = new Notification();
            notice.Message = message;
            notice.Details = details;
            notice.Timestamp = DateTimeOffset.Now;
            notice.Level = level;
            Post(notice);
        }

        public static void Warning(string message, string details)
        {
            Post(message, details, NotificationLevel.Warning);
        }

        public static void Error(string message, string details)
        {
            Post(message, details, NotificationLevel.Error);
        }

        public static void Error(string message, string details, Exception ex)
        {
            // Appends a blank line, an "Error details:" header and the full exception text, stack
            // trace included.
            details = details + Environment.NewLine + Environment.NewLine + "Error details:" + Environment.NewLine + ex.ToString();
            Post(message, details, NotificationLevel.Error);
        }
    }
}
