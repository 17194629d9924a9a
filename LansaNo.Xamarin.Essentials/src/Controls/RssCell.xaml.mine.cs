/*
 * A ViewCell whose layout is built from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LansaNo.Xamarin.Essentials.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RssCell : ViewCell
	{
		public RssCell()
		{
			InitializeComponent();
		}
	}
}
