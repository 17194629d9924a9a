/*
 * Loads the menu page's compiled XAML, then optionally binds it to a new MenuVM.
 */
using BrideLio;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : ContentPage
    {
        public Menu(bool inicializar = true, bool demo = false)
        {
            InitializeComponent();
            // MenuVM receives this page as well as the demo flag.
            if (inicializar) BindingContext = new MenuVM(demo, this);
        }
    }
}
