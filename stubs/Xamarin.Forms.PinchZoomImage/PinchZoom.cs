// Stand-in for Xamarin.Forms.PinchZoomImage: a container for its content; zooming is a touch gesture this host has none of.
namespace Xamarin.Forms.PinchZoomImage
{
    public class PinchZoom : ContentView
    {
    }
}
