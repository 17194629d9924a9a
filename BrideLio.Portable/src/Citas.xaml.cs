/*
 * Shows the appointments page; its XAML bindings read a new CitasVM that each page creates.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Citas : ContentPage
    {
        public Citas()
        {
            InitializeComponent();
            BindingContext = new CitasVM();
        }
    }
}
