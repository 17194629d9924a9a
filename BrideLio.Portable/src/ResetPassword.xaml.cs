/*
 * Xamarin.Forms page that loads its compiled XAML, then binds it to a view model built from
 * nombre.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPassword : ContentPage
    {
        public ResetPassword(string nombre)
        {
            InitializeComponent();
            // XAML bindings on this page resolve against this view model.
            BindingContext = new ResetPasswordVM(nombre);
        }
    }
}
