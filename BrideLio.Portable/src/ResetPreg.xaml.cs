/*
 * Displays a Xamarin.Forms page whose layout comes entirely from XAML compiled at build time.
 */
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPreg : ContentPage
    {
        public ResetPreg()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
