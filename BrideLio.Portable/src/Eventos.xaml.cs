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
            // Runs the view model's return action, which closes the detail or the page itself, so
            // the base handler runs only when CallBack is cleared or never set.
            CallBack?.Invoke();
            return CallBack != null || base.OnBackButtonPressed();
        }
    }
}
