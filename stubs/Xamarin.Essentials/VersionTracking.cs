// Stands in for Xamarin.Essentials VersionTracking: the version now running.
namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static string CurrentVersion => AppInfo.VersionString;
    }
}
