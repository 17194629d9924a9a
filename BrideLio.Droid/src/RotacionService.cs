using Android.Content.PM;
using BrideLio.Portable;
using Xamarin.Essentials;

namespace BrideLio.Droid
{
    /// <summary>
    /// Lets the current activity follow the device's rotation, or holds it in portrait.
    /// </summary>
    public class RotacionService : IRotacion
    {
        public void Enable()
        {
            Platform.CurrentActivity.RequestedOrientation = ScreenOrientation.FullSensor;
        }

        public void Disable()
        {
            Platform.CurrentActivity.RequestedOrientation = ScreenOrientation.Portrait;
        }

        public bool IsEnable()
        {
            return Platform.CurrentActivity.RequestedOrientation == ScreenOrientation.FullSensor;
        }
    }
}
