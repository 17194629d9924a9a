/*
 * Declares a separate WebView type that adds no members.
 */
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public class PdfWebView : WebView
    {
    }
}
