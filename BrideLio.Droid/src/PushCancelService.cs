/*
 * Removes posted notifications whose tag is the type and id joined by a pipe, found by scanning
 * the app's active notifications.
 */
using Android.App;
using BrideLio.Portable;
using Xamarin.Essentials;
using Android.Util;
using Android.Graphics;

namespace BrideLio.Droid
{
    public class PushCancelService : IPushCancel
    {
        public void CancelPush(string tipo, string id)
        {
            using (var notificationManager = Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager)
            {
                foreach (var notification in notificationManager.GetActiveNotifications())
                {
                    // Cancel needs both the tag and the numeric id, so the id is taken from each
                    // match; for example, tipo "chat" and id "7" match tag "chat|7".
                    if (notification.Tag == tipo + "|" + id)
                    {
                        notificationManager.Cancel(tipo + "|" + id, notification.Id);
                    }
                }
            }
        }
    }
}
