/*
 * Loads the page's XAML, then, when inicializar is true, binds it to a new MenuAnteriorVM built
 * with the demo flag.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BrideLio.Portable
{
    public partial class MenuAnterior : ContentPage
    {
        public MenuAnterior(bool inicializar = true, bool demo = false)
        {
            InitializeComponent();
            // With inicializar false, no view model is created here and BindingContext is left as
            // it is.
            if (inicializar)
                BindingContext = new MenuAnteriorVM(demo);
        }
    }
}
