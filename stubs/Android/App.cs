// Stand-in for Android.App and Android.Service.Notification (Mono.Android): the app, activities and notifications.
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Service.Notification;

namespace Android.App
{
    public class Application : Context
    {
        /// <summary>The application's context.</summary>
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        /// <summary>True once the activity (with its task) has been finished.</summary>
        public bool IsFinishing { get; private set; }

        public void FinishAffinity()
        {
            // Only sets the flag and closes nothing, unlike Android, where FinishAffinity finishes
            // this activity and the ones below it in its task.
            IsFinishing = true;
        }
    }

    [System.Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000,
        OneShot = 0x40000000,
    }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            Context = context;
            RequestCode = requestCode;
            Intent = intent;
            Flags = flags;
        }

        public Context Context { get; }
        public int RequestCode { get; }
        public Intent Intent { get; }
        public PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, requestCode, intent, flags);
        }
    }

    [System.Flags]
    public enum NotificationFlags
    {
        AutoCancel = 0x10,
    }

    public enum NotificationVisibility
    {
        Public = 1,
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public string ContentTitle { get; internal set; }
        public string ContentText { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public int SmallIcon { get; internal set; }
        public NotificationFlags Flags { get; set; }
        public NotificationVisibility Visibility { get; set; }
    }

    /// <summary>Keeps the posted notifications in memory; one (tag, id) pair holds one notification.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        readonly List<StatusBarNotification> active = new List<StatusBarNotification>();

        public void Notify(int id, Notification notification)
        {
            Notify(null, id, notification);
        }

        public void Notify(string tag, int id, Notification notification)
        {
            lock (active)
            {
                active.RemoveAll(n => n.Tag == tag && n.Id == id);
                active.Add(new StatusBarNotification(tag, id, notification));
            }
        }

        public void Cancel(string tag, int id)
        {
            lock (active)
                active.RemoveAll(n => n.Tag == tag && n.Id == id);
        }

        public StatusBarNotification[] GetActiveNotifications()
        {
            lock (active)
                return active.ToArray();
        }
    }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification : Java.Lang.Object
    {
        internal StatusBarNotification(string tag, int id, Android.App.Notification notification)
        {
            Tag = tag;
            Id = id;
            Notification = notification;
        }

        public string Tag { get; }
        public int Id { get; }
        public Android.App.Notification Notification { get; }
    }
}
