using System.Reflection;
using Xamarin.Forms;

namespace LansaNo.Xamarin.Essentials.Controls
{
    /// <summary>
    /// A label that shows the IconFont glyph of its Icon.
    /// </summary>
    public class AWIcon : Label
    {
        private static readonly IconFont Catalogue = new IconFont();

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create("Icon", typeof(IconKind), typeof(AWIcon), IconKind.none, propertyChanged: (x, oldValue, newValue) =>
            {
                ((AWIcon)x).Text = Glyph((IconKind)newValue);
            });

        public IconKind Icon
        {
            get { return (IconKind)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// The IconFont field named like the kind; null for none.
        /// </summary>
        public static string Glyph(IconKind kind)
        {
            return (string)typeof(IconFont).GetField(kind.ToString(), BindingFlags.Public | BindingFlags.Instance)?.GetValue(Catalogue);
        }
    }
}
