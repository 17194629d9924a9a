// Stands in for MagicGradients Offset: a stop's place along the gradient; XAML gives it as a number ("0.5").
using System.Globalization;
using Xamarin.Forms;

namespace MagicGradients
{
    [TypeConverter(typeof(OffsetTypeConverter))]
    public struct Offset
    {
        public Offset(double value, OffsetType type)
        {
            Value = value;
            Type = type;
        }

        public double Value { get; }

        public OffsetType Type { get; }
    }

    public enum OffsetType
    {
        Relative
    }

    public class OffsetTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) =>
            new Offset(double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture), OffsetType.Relative);
    }
}
