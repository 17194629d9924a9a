/*
 * A resource dictionary filled from its compiled XAML markup when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BrideLio.Portable
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Styles : ResourceDictionary
	{
		public Styles()
		{
			this.InitializeComponent();
		}
	}
}
