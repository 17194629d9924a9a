/*
 * Login page that builds its XAML-defined layout and, by default, binds it to a new LoginVM.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login(bool inicializar = true)
        {
            InitializeComponent();
            // Passing false leaves BindingContext unset, so a caller can assign its own view
            // model.
            if (inicializar) BindingContext = new LoginVM();
        }
    }
}
