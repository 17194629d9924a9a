/*
 * Extends the Telerik chat Author with a key, a type and unread-message display state.
 * ProfileImageSource hides the base property with new, so code holding the object as Author reads
 * and writes the base property, not this field. MensajesSinLeer, ColorMensajesSinLeer and
 * IsVisibleMensajesSinLeer are independent: setting the count changes neither the color nor the
 * visibility, so callers update all three together.
 */
using Telerik.XamarinForms.ConversationalUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// Telerik chat author with unread-message state. Every notifying setter raises PropertyChanged
    /// even when the value is unchanged, so bindings refresh on each assignment.
    /// </summary>
    public class ExtAuthor : Author
    {

        private int mensajesSinLeer = 0;
        private Color colorMensajesSinLeer = Color.Transparent;
        private ImageSource profileImageSource;

        private bool isVisibleMensajesSinLeer = false;

        public new ImageSource ProfileImageSource
        {
            get => profileImageSource;
            set
            {
                profileImageSource = value;
                OnPropertyChanged(nameof(ProfileImageSource));
            }
        }

        /// <summary>
        /// Plain auto-properties with no change notification, so bindings do not see later changes
        /// to Clave or Tipo.
        /// </summary>
        public string Clave { get; set; }
        public string Tipo { get; set; }
        public int MensajesSinLeer
        {
            get => mensajesSinLeer;
            set
            {
                mensajesSinLeer = value;
                OnPropertyChanged(nameof(MensajesSinLeer));
            }
        }

        public Color ColorMensajesSinLeer
        {
            get => colorMensajesSinLeer;
            set
            {
                colorMensajesSinLeer = value;
                OnPropertyChanged(nameof(ColorMensajesSinLeer));
            }
        }

        public bool IsVisibleMensajesSinLeer
        {
            get => isVisibleMensajesSinLeer;
            set
            {
                isVisibleMensajesSinLeer = value;
                OnPropertyChanged(nameof(IsVisibleMensajesSinLeer));
            }
        }

    }
}
