/*
 * The page creates and binds its own view model, and the hardware back button calls that view
 * model's Regresar through a replaceable callback.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public partial class ImagenAntesGPS : ContentPage
    {
        public Action CallBack { get; set; }

        public ImagenAntesGPS()
        {
            InitializeComponent();
            var vm = new ImagenAntesGPSVM();
            CallBack = () => vm.Regresar();
            this.BindingContext = vm;
        }

        protected override bool OnBackButtonPressed()
        {
            CallBack?.Invoke();
            // Returning true marks the back press as handled, so the system does not pop the page,
            // even when CallBack is null.
            return true;
        }
    }
}
