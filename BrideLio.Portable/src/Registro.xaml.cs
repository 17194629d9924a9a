/*
 * Builds the page from its XAML, then binds it to a new RegistroVM instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    public partial class Registro : ContentPage
    {
        public Registro()
        {
            InitializeComponent();
            this.BindingContext = new RegistroVM();
        }
    }
}
