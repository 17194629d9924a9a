using Xamarin.Forms;

namespace BrideLio.Portable
{
    public partial class Eventos : ContentPage
    {
    }
}
