// Stand-in for ImageFromXamarinUI's capture extension: a view's picture needs a platform that draws it, and this host draws nothing.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ImageFromXamarinUI
{
    public static class VisualElementExtension
    {
        // Fails as a platform without rendering does: there are no pixels to encode.
        public static Task<Stream> CaptureImageAsync(this VisualElement view)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            return Task.FromException<Stream>(new NotSupportedException("Esta plataforma no dibuja las vistas: no hay imagen que capturar."));
        }
    }
}
