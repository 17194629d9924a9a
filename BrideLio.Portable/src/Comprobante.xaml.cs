/*
 * Builds a page from compiled XAML for one Encuesta and sets a ComprobanteVM made from that
 * Encuesta as its binding context.
 */
using BrideLio.Portable;
using Telerik.XamarinForms.Barcode;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Comprobante : ContentPage
    {
        public Comprobante(Encuesta encuesta)
        {
            InitializeComponent();
            BindingContext = new ComprobanteVM(encuesta);
        }
    }
}
