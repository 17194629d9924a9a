// Stands in for Xamarin.Essentials Geolocation: the position comes from the setting BRIDELIO_LOCATION ("lat,lon").
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Read());

        /// <summary>
        /// The request's accuracy and timeout are ignored and the setting is read again, whereas
        /// Xamarin.Essentials asks the device for a fresh fix.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Read());

        static Location Read()
        {
            var text = Environment.GetEnvironmentVariable("BRIDELIO_LOCATION");
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var parts = text.Split(',');
            return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class GeolocationRequest
    {
        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public enum GeolocationAccuracy
    {
        High
    }
}
