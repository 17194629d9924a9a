using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Temperaturas : ContentPage
    {
        public Temperaturas()
        {
            InitializeComponent();
            // InitializeComponent (Temperaturas.Layout.cs) builds the page in code; the view model is
            // set after it.
            BindingContext = new TemperaturasVM(this);
        }
    }
}
