/*
 * Xamarin.Forms page showing its compiled XAML layout bound to a given view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticiasDet : ContentPage
    {
        public NoticiasDet(NoticiasDetVM noticiasDetVM)
        {
            InitializeComponent();
            
            // XAML bindings in child elements resolve against this inherited view model.
            BindingContext = noticiasDetVM;
        }
    }
}
