using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventosImagen : ContentPage
    {
        /// <summary>
        /// Code-behind builds the XAML and sets the carousel's item template (CeldaTemplate);
        /// header, carousel items and busy state come from bindings.
        /// </summary>
        public EventosImagen(int eventoId, int id, int totalFotos, string titulo, System.Action callBack)
        {
            // Must run first so named elements like imagenesCarousel exist.
            InitializeComponent();
            imagenesCarousel.ItemTemplate = new DataTemplate(new CeldaTemplate { root = this }.LoadDataTemplate);
            BindingContext = new EventosImagenVM(eventoId, id, totalFotos, titulo, callBack);
        }
    }
}
