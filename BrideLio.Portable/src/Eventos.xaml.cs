using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Telerik.XamarinForms.ConversationalUI;
using Telerik.XamarinForms.Primitives;
using Newtonsoft.Json;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Eventos : ContentPage
    {
        public Action CallBack { get; set; }

        public Eventos(string id)
        {
            InitializeComponent();
            tabView.ItemHeaderTemplate = CreateTabHeaderTemplate();
            tabView.ItemContentTemplate = new ControlTemplate(LoadEventosTemplate);
            EventosVM vm = new EventosVM(this, id);
            // Keeps the view model's return action so the hardware back button can run it.
            CallBack = vm.Regresar;
            BindingContext = vm;
        }

        protected override bool OnBackButtonPressed()
        {
            // Runs the view model's return action before the base handler closes the page. If
            // CallBack is cleared or never set, the page still closes normally.
            CallBack?.Invoke();
            return CallBack != null || base.OnBackButtonPressed();
        }
    }
}
