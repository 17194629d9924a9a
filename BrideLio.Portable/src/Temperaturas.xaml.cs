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
            // InitializeComponent must run first so the view model, which receives this page, sees
            // its XAML-defined elements already built.
            BindingContext = new TemperaturasVM(this);
        }
    }
}
