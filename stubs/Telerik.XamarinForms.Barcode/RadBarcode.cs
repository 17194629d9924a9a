// Stand-in for Telerik.XamarinForms.Barcode RadBarcode and QRCode (Telerik UI for Xamarin, not served here): keeps the
// value to encode and its symbology.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Barcode
{
    public class RadBarcode : View
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(RadBarcode), null);

        public static readonly BindableProperty SymbologyProperty =
            BindableProperty.Create(nameof(Symbology), typeof(QRCode), typeof(RadBarcode), null);

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public QRCode Symbology
        {
            get => (QRCode)GetValue(SymbologyProperty);
            set => SetValue(SymbologyProperty, value);
        }
    }

    public class QRCode
    {
    }
}
