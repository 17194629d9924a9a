using Xamarin.Forms;

namespace LansaNo.Xamarin.Essentials.Tools
{
    public static class ColorTools
    {
        /// <summary>
        /// Reads a colour text such as "#RRGGBB" or a colour name; throws on text it can't read.
        /// </summary>
        public static Color ToColor(this string s)
        {
            return (Color)new ColorTypeConverter().ConvertFromInvariantString(s);
        }
    }
}
