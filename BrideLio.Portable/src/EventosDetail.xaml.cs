using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventosDetail : ContentPage {

        public EventosDetail(EventoClick evento, List<EventoImgBin> eventoImgBins, int totalImagenes, int paginaImagenes) {
            InitializeComponent();

            BindingContext = new EventosDetailVM(this, evento, eventoImgBins, totalImagenes, paginaImagenes);
        }

        private void Image_SizeChanged(object sender, System.EventArgs e) {
            // Climbs five fixed parent levels to reach the row's ViewCell; changing the nesting
            // built by CreateImageCell breaks this cast.
            var cell = ((sender as Image).Parent.Parent.Parent.Parent.Parent as ViewCell);
            // Rows size once on creation, so without this a loaded image stays cropped to the
            // initial row height.
            cell.ForceUpdateSize();
        }
    }
}
