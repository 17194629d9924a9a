/*
 * Names four log levels as an enum.
 */
namespace LansaNo.Xamarin.Essentials.Logging
{
    public enum AWLogLevel
    {
        /// <summary>
        /// Values follow declaration order, not severity: INFO is 0, WARNING is 3.
        /// </summary>
        INFO,
        DEBUG,
        ERROR,
        WARNING
    }
}
