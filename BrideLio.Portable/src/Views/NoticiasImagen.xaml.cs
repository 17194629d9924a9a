/*
 * Builds a page whose XAML bindings read from a NoticiasImagenVM created from the passed url and
 * nombre.
 */
using BrideLio.Portable.ViewModel;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoticiasImagen : ContentPage
	{
		public NoticiasImagen (string url, string nombre)
		{
			InitializeComponent ();
			// Each page instance gets its own view model, built from the constructor arguments.
			this.BindingContext = new NoticiasImagenVM(url, nombre);			
		}	
	}
}
