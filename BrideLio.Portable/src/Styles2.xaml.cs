/*
 * Code-behind for a XAML resource dictionary compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Styles2 : ResourceDictionary {
        public Styles2() {
            // Loads the XAML-defined resources into this dictionary.
            InitializeComponent();
        }
    }
}
