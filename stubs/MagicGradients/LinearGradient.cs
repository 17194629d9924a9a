// Stands in for MagicGradients LinearGradient: an angle and its stops.
using Xamarin.Forms;

namespace MagicGradients
{
    [ContentProperty(nameof(Stops))]
    public class LinearGradient : BindableObject
    {
        public static readonly BindableProperty AngleProperty =
            BindableProperty.Create(nameof(Angle), typeof(double), typeof(LinearGradient), 0d);

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public GradientElements<GradientStop> Stops { get; set; } = new GradientElements<GradientStop>();
    }
}
