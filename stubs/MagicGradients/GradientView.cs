// Stands in for MagicGradients GradientView: holds its gradient, draws nothing.
using Xamarin.Forms;

namespace MagicGradients
{
    /// <summary>
    /// Unlike the library's view, nothing here paints GradientSource.
    /// </summary>
    public class GradientView : View
    {
        public static readonly BindableProperty GradientSourceProperty =
            BindableProperty.Create(nameof(GradientSource), typeof(LinearGradient), typeof(GradientView));

        public LinearGradient GradientSource
        {
            get { return (LinearGradient)GetValue(GradientSourceProperty); }
            set { SetValue(GradientSourceProperty, value); }
        }
    }
}
