// Stand-in for Telerik.XamarinForms.Primitives.RadBorder (Telerik UI for Xamarin, not served here): a content host with a border.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class RadBorder : ContentView
    {
        /// <summary>
        /// These three are only stored. A ContentView draws no border, so nothing shows here,
        /// unlike Telerik's RadBorder, which draws the border around its content.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RadBorder), Color.Default);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadBorder), default(Thickness));

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(RadBorder), default(Thickness));

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Thickness BorderThickness
        {
            get => (Thickness)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Thickness CornerRadius
        {
            get => (Thickness)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
