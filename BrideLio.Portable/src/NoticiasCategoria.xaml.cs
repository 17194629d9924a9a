using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoticiasCategoria : ContentPage
	{
		/// <summary>
		/// Invoked from OnBackButtonPressed so the hardware back button runs the same exit logic as
		/// the header's back command.
		/// </summary>
		public System.Action CallBack { get; set; }

		public NoticiasCategoria(string id, string categoria)
		{
			InitializeComponent();

			var vm = new NoticiasCategoriaVM(this, id, categoria);

			CallBack = vm.Regresar;

			this.BindingContext = vm;
		}

		protected override bool OnBackButtonPressed()
		{
			// The callback closes the page itself, so the base handler runs only when it is unset.
			CallBack?.Invoke();
			return CallBack != null || base.OnBackButtonPressed();
		}
	}
}
