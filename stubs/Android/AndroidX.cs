// Stand-in for AndroidX.Core (NotificationCompat, FileProvider) as 002 calls it.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                notification.ContentTitle = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.ContentText = text;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.SmallIcon = icon;
                return this;
            }

            public Notification Build() => notification;
        }
    }
}

namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>A content address naming the authority and the file's path (no provider paths are configured here).</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // Real AndroidX maps the path through the provider's configured roots and throws for a
            // file outside them. This stub puts the absolute path into the address without any
            // check.
            return new Android.Net.Uri("content://" + authority + file.AbsolutePath.Replace('\\', '/'));
        }
    }
}
