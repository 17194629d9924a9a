using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public partial class EventosImagen : ContentPage
    {
        /// <summary>
        /// Code-behind only builds the XAML; header, carousel and busy state come from bindings.
        /// </summary>
        public EventosImagen()
        {
            // Must run first so named elements like walletCarousel exist.
            InitializeComponent();
        }
    }
}
