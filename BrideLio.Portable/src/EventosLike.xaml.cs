/*
 * The page takes an event's rating rows and its totals row and gives both to a new EventosLikeVM
 * as the binding context.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventosLike : ContentPage
    {
        public EventosLike(List<EventoVistas> vistas, EventoVistas total)
        {
            InitializeComponent();
            BindingContext = new EventosLikeVM(vistas, total);
        }
    }
}
