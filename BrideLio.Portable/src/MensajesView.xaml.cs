/*
 * Page that binds to a SugerenciasVM built with itself and sends the back button to that view
 * model's Regresar action.
 */
using System;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
namespace BrideLio.Portable
{
	public partial class Sugerencias : ContentPage
	{
		public Action CallBack { get; set; }
		public Sugerencias()
		{
			InitializeComponent();
			var vm = new SugerenciasVM(this);
			CallBack = vm.Regresar;
			BindingContext = vm;
		}

		protected override bool OnBackButtonPressed()
		{
			CallBack?.Invoke();
			// Returning true cancels the default back navigation.
			return true;
		}
	}
}
