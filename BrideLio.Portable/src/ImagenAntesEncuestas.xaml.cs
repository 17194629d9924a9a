using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImagenAntesEncuestas : ContentPage
	{
		/// <summary>
		/// Page needs a view model exposing RegresarCommand, InformacionCommand, Avatar, Titulo,
		/// FSize38, HFooter and Source.
		/// </summary>
		public ImagenAntesEncuestas(ImagenAntesEncuestasVM imagenAntesEncuestasVM)
		{
			InitializeComponent();
			// XAML bindings, including the footer row height read through ImagenAntesEncuestasPage, resolve
			// against this.
			BindingContext = imagenAntesEncuestasVM;
		}
	}
}
