/*
 * Android side of a portable file-helper interface: saves streams into an app-specific external
 * pdfjs folder, reads embedded drawable resources into byte arrays, builds paths in the personal
 * folder, and downloads files into the app's external Downloads directory. DownloadFile returns
 * before the transfer ends and reports through the OnFileDownloaded event; only on success does it
 * call ScheduleNotification. That notification opens the file through a FileProvider URI and posts
 * to the channel named by NotificationChannelName.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using BrideLio.Portable;

namespace BrideLio.Droid
{
    public class FileHelper : IFileHelper
    {
        /// <summary>
        /// Channel id passed to NotificationCompat.Builder; callers can replace it before any
        /// notification is posted.
        /// </summary>
        public string NotificationChannelName { get; set; } = "XamarinNotifyChannel";
        /// <summary>
        /// Every notification uses this same request code, so pending intents differ only by their
        /// intent's action, data and type.
        /// </summary>
        private const int pendingIntentId = 0;

        public async Task<string> SaveFileToDisk(Stream pdfStream, string fileName)
        {
            string docsPath = Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath, @"pdfjs");

            if (!Directory.Exists(docsPath))
            {
                Directory.CreateDirectory(docsPath);
            }

            string filePath = Path.Combine(docsPath, fileName);

            // The whole stream is buffered in memory, then written in one call that replaces any
            // existing file of the same name.
            using var memoryStream = new MemoryStream();
            await pdfStream.CopyToAsync(memoryStream);
            System.IO.File.WriteAllBytes(filePath, memoryStream.ToArray());

            return filePath;
        }

        public byte[] GetImageFromFile(string fileName)
        {
            var typeInfo = GetType().GetTypeInfo();
            var assembly = typeInfo.Assembly;
            byte[] image = null;
            // The resource name is built from this type's namespace: fileName "logo.png" gives
            // "BrideLio.Droid.Resources.drawable.logo.png". If no such resource exists, the method
            // returns null.
            using (var imageStream = assembly.GetManifestResourceStream($"{typeInfo.Namespace}.Resources.drawable.{fileName}"))
            {
                if (imageStream != null)
                {
                    long length = imageStream.Length;
                    image = new byte[length];
                    imageStream.Read(image, 0, (int)length);
                }
            }

            return image;
        }

        public string GetLocalFilePath(string fileName)
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), fileName);
        }

        public event EventHandler<DownloadEventArgs> OnFileDownloaded;
        /// <summary>
        /// Returns at once; the outcome arrives later through OnFileDownloaded, with the file
        /// written under the app's external Downloads directory.
        /// </summary>
        public void DownloadFile(string url, string folder, string fileName, string tipo)
        {
            var pathToNewFolder = Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).AbsolutePath;

            try
            {
                WebClient webClient = new WebClient();

                var pathToNewFile = Path.Combine(pathToNewFolder, fileName);

                // The handler is attached before the download starts, so completion cannot be
                // missed.
                webClient.DownloadFileCompleted += (s, e) =>
                {
                    if (e.Error != null)
                    {
                        OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false));
                        return;
                    }
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(true));
                    // Runs only after a download without error, using tipo as the MIME type that
                    // decides which app opens the file.
                    ScheduleNotification("Archivo descargado", fileName, pathToNewFile, tipo);
                };

                webClient.DownloadFileAsync(new System.Uri(url), pathToNewFile);
            }
            catch (Exception ex)
            {
                // Catches synchronous failures, such as a malformed url rejected by the Uri
                // constructor, and reports them as a failed download.
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false));
            }
        }

        public int ScheduleNotification(string title, string message, string filepath, string tipo)
        {
            var context = Android.App.Application.Context;
            var intent = new Intent();
            intent.SetAction(Intent.ActionView);
            intent.SetFlags(ActivityFlags.NewTask);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.NewDocument);

            var file = new Java.IO.File(filepath);
            // The authority is the package name plus ".fileprovider", and it has to match a
            // FileProvider declared by the app.
            Android.Net.Uri fileUri = FileProvider.GetUriForFile(context, App.Pakcage + ".fileprovider", file);

            intent.SetDataAndType(fileUri, tipo);
            // A random id gives each notification its own slot instead of replacing the previous
            // one.
            var notificationId = new Random(System.Environment.TickCount).Next(int.MaxValue);
            PendingIntent pendingIntent;
            // From Android 12 on, a pending intent has to state its mutability, so Immutable is
            // added there.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
            {
                pendingIntent = PendingIntent.GetActivity(context, pendingIntentId, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);
            }
            else
            {
                pendingIntent = PendingIntent.GetActivity(context, pendingIntentId, intent, PendingIntentFlags.OneShot);
            }

            var notification = new NotificationCompat.Builder(context, NotificationChannelName)
                .SetContentIntent(pendingIntent)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetSmallIcon(Resource.Mipmap.icon)
                .Build();

            // Auto-cancel the notification when it is touched.
#pragma warning disable 612,618
            notification.Flags = NotificationFlags.AutoCancel;
            // Public visibility shows the full notification content on the lock screen.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                notification.Visibility = NotificationVisibility.Public;
            }
#pragma warning restore 612,618

            // Get the notification manager and publish the notification.
            var manager = context.GetSystemService(Context.NotificationService) as NotificationManager;

            manager.Notify(notificationId, notification);
            return notificationId;

        }

        public string GetVersion()
        {
            // Joins three device build properties with hyphens, in the form brand-display-device.
            return $"{Build.Brand}-{Build.Display}-{Build.Device}";
        }
    }
}
