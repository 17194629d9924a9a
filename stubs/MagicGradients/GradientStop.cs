// Stands in for MagicGradients GradientStop: a colour at an offset.
using Xamarin.Forms;

namespace MagicGradients
{
    public class GradientStop : BindableObject
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(GradientStop), Color.Default);

        public static readonly BindableProperty OffsetProperty =
            BindableProperty.Create(nameof(Offset), typeof(Offset), typeof(GradientStop), default(Offset));

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public Offset Offset
        {
            get { return (Offset)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }
    }
}
