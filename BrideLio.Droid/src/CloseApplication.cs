/*
 * Closes the app by finishing the current activity along with the activities beneath it that share
 * its affinity, doing nothing when no activity is current.
 */
using BrideLio.Portable;
using Xamarin.Essentials;

namespace BrideLio.Droid
{
    public class CloseApplication : ICloseApplication
    {
        void ICloseApplication.CloseApplication()
        {
            Platform.CurrentActivity?.FinishAffinity();
        }
    }
}
