/*
 * Defines a reusable view whose settings (an image, two texts, two font sizes, two visibility
 * flags, a count, a message and a command) are stored as bindable properties, so a page can set
 * them directly or bind them in XAML. Each CLR property reads and writes its value through
 * GetValue and SetValue on its static BindableProperty field, so bindings and direct assignments
 * share one store. The constructor loads the view's markup, which the class attribute compiles
 * ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Opcion2 : ContentView
    {
        public Opcion2()
        {
            // Creates the child elements declared in the view's XAML; without this call the view
            // has no content.
            InitializeComponent();
        }

        /// <summary>
        /// Every property here uses OneWay mode, so values flow from a binding source into the view
        /// and are not pushed back to the source. Unset values fall back to the given default: null
        /// for references, 0 for ints and false for bools.
        /// </summary>
        public static readonly BindableProperty ImagenProperty =
            BindableProperty.Create("Imagen", typeof(ImageSource), typeof(Opcion), null, BindingMode.OneWay);

        public static readonly BindableProperty TextoProperty =
            BindableProperty.Create("Texto", typeof(string), typeof(Opcion), null, BindingMode.OneWay);

        public static readonly BindableProperty Texto2Property =
            BindableProperty.Create("Texto2", typeof(string), typeof(Opcion), null, BindingMode.OneWay);

        public static readonly BindableProperty SizeLetraProperty =
            BindableProperty.Create("SizeLetra", typeof(int), typeof(Opcion), 0, BindingMode.OneWay);

        public static readonly BindableProperty SizeLetraNotificacionProperty =
            BindableProperty.Create("SizeLetraNotificacion", typeof(int), typeof(Opcion), 0, BindingMode.OneWay);

        public static readonly BindableProperty IsVisbleNuevasProperty =
            BindableProperty.Create("IsVisbleNuevas", typeof(bool), typeof(Opcion), false, BindingMode.OneWay);

        public static readonly BindableProperty IsVisbleTexto2Property =
            BindableProperty.Create("IsVisbleTexto2", typeof(bool), typeof(Opcion), false, BindingMode.OneWay);

        public static readonly BindableProperty NuevasProperty =
            BindableProperty.Create("Nuevas", typeof(int), typeof(Opcion), 0, BindingMode.OneWay);

        public static readonly BindableProperty MsgNotificacionProperty =
            BindableProperty.Create("MsgNotificacion", typeof(string), typeof(Opcion), null, BindingMode.OneWay);

        /// <summary>
        /// The property only stores the Command object; nothing in this class executes it.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(Command), typeof(Opcion), null, BindingMode.OneWay);

        public ImageSource Imagen
        {
            get { return (ImageSource)GetValue(ImagenProperty); }
            set { SetValue(ImagenProperty, value); }
        }

        public string Texto
        {
            get { return (string)GetValue(TextoProperty); }
            set { SetValue(TextoProperty, value); }
        }

        public string Texto2
        {
            get { return (string)GetValue(Texto2Property); }
            set { SetValue(Texto2Property, value); }
        }

        public int SizeLetra
        {
            get { return (int)GetValue(SizeLetraProperty); }
            set { SetValue(SizeLetraProperty, value); }
        }

        public int SizeLetraNotificacion
        {
            get { return (int)GetValue(SizeLetraNotificacionProperty); }
            set { SetValue(SizeLetraNotificacionProperty, value); }
        }

        public bool IsVisbleNuevas
        {
            get { return (bool)GetValue(IsVisbleNuevasProperty); }
            set { SetValue(IsVisbleNuevasProperty, value); }
        }

        public bool IsVisbleTexto2
        {
            get { return (bool)GetValue(IsVisbleTexto2Property); }
            set { SetValue(IsVisbleTexto2Property, value); }
        }

        public int Nuevas
        {
            // Returns 0 until the property is set or bound, matching the default given to
            // NuevasProperty.
            get { return  (int)GetValue(NuevasProperty); }
            set { SetValue(NuevasProperty,value); }
        }

        public string MsgNotificacion
        {
            get { return (string)GetValue(MsgNotificacionProperty); }
            set { SetValue(MsgNotificacionProperty, value); }
        }

        public Command Command {
            set { SetValue(CommandProperty, value); }
            get { return (Command)GetValue(CommandProperty); }
        }
    }
}
