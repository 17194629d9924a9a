/*
 * Page that hands its two map controls and the restriction flag to a new GpsVM, binds it, and
 * sends the hardware back button to that view model's return method.
 */
using System;
using BrideLio.Portable.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BrideLio.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Gps : ContentPage
    {
        public Action CallBack { get; set; }
        public Gps(bool restricciones)
        {
            InitializeComponent();
            GpsVM Lo_Vm = new GpsVM(Mapa, MapaWeb, restricciones);
            // CallBack is publicly settable, so other code can replace this default handler.
            CallBack = Lo_Vm.Regresar;
            BindingContext = Lo_Vm;
        }

        protected override bool OnBackButtonPressed()
        {
            CallBack?.Invoke();
            // Returning true stops the default back navigation, so leaving the page depends on
            // CallBack.
            return true;
        }
    }

}
