// Stands in for Xamarin.Essentials DeviceDisplay: the screen comes from the setting BRIDELIO_DISPLAY ("width,height,density" in pixels; 720,1280,2 when unset).
using System;
using System.Globalization;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var parts = (Environment.GetEnvironmentVariable("BRIDELIO_DISPLAY") ?? "720,1280,2").Split(',');
                return new DisplayInfo(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture), double.Parse(parts[2], CultureInfo.InvariantCulture));
            }
        }
    }

    /// <summary>
    /// Unlike Xamarin.Essentials' DisplayInfo, this has no Orientation, Rotation or RefreshRate,
    /// only width, height and density.
    /// </summary>
    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }
}
