/*
 * Builds a page whose XAML is bound to a view model created from the four constructor arguments.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms.PinchZoomImage;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventosImagenFull : ContentPage
	{
		public EventosImagenFull(int eventoId, int id, string url, string nombre)
		{
			InitializeComponent ();
			// Set after InitializeComponent, so the XAML elements already exist when they inherit
			// this context.
			BindingContext = new EventosImagenFullVM(eventoId, id, url, nombre);
		}
	}
}
