using Xamarin.Forms;

namespace LansaNo.Xamarin.Essentials.Controls
{
    /// <summary>
    /// An image source that draws the IconFont glyph of its Icon.
    /// </summary>
    public class AWIconSource : FontImageSource
    {
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create("Icon", typeof(IconKind), typeof(AWIconSource), IconKind.none, propertyChanged: (x, oldValue, newValue) =>
            {
                ((AWIconSource)x).Glyph = AWIcon.Glyph((IconKind)newValue);
            });

        public IconKind Icon
        {
            get { return (IconKind)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
    }
}
