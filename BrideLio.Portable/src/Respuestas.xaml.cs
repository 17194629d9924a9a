/*
 * Xamarin.Forms page that builds its XAML layout and displays the given view model.
 */
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public partial class Respuestas : ContentPage
    {
        public Respuestas(RespuestasVM respuestasVM)
        {
            InitializeComponent();
            // The XAML's bindings read their values from this view model.
            BindingContext = respuestasVM;
        }
    }
}
