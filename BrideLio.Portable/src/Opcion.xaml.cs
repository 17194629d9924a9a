/*
 * Packages an option view, holding an image, a text, two font sizes, a count of new items with its
 * own visibility flag and a command, as bindable properties that a page can set or bind in XAML.
 * Each property is a static BindableProperty field plus a wrapper that reads and writes the stored
 * value. The constructor then builds the view's XAML content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Opcion : ContentView
    {
        /// <summary>
        /// Registered OneWay with a null default, so the view shows no image until a source value
        /// arrives.
        /// </summary>
        public static readonly BindableProperty ImagenProperty = BindableProperty.Create("Imagen", typeof(ImageSource), typeof(Opcion), null, BindingMode.OneWay);

        /// <summary>
        /// The wrapper only forwards to SetValue/GetValue; bindings and styles write ImagenProperty
        /// directly and skip this setter, so logic added here would not run for them.
        /// </summary>
        public ImageSource Imagen
        {
            set
            {
                SetValue(ImagenProperty, value);
            }

            get
            {
                return (ImageSource)GetValue(ImagenProperty);
            }
        }

        public static readonly BindableProperty TextoProperty = BindableProperty.Create("Texto", typeof(string), typeof(Opcion), null, BindingMode.OneWay);

        public string Texto
        {
            set
            {
                SetValue(TextoProperty, value);
            }

            get
            {
                return (string)GetValue(TextoProperty);
            }
        }


        /// <summary>
        /// The type is int with a default of 0, so a size stays 0 until set or bound.
        /// </summary>
        public static readonly BindableProperty SizeLetraProperty = BindableProperty.Create("SizeLetra", typeof(int), typeof(Opcion), 0, BindingMode.OneWay);

        public int SizeLetra
        {
            set
            {
                SetValue(SizeLetraProperty, value);
            }

            get
            {
                return (int)GetValue(SizeLetraProperty);
            }
        }

        public static readonly BindableProperty SizeLetraNotificacionProperty = BindableProperty.Create("SizeLetraNotificacion", typeof(int), typeof(Opcion), 0, BindingMode.OneWay);

        public int SizeLetraNotificacion
        {
            set
            {
                SetValue(SizeLetraNotificacionProperty, value);
            }

            get
            {
                return (int)GetValue(SizeLetraNotificacionProperty);
            }
        }


        /// <summary>
        /// This flag is separate from Nuevas: setting Nuevas to 5 leaves IsVisbleNuevas false
        /// unless it is also set.
        /// </summary>
        public static readonly BindableProperty IsVisbleNuevasProperty = BindableProperty.Create("IsVisbleNuevas", typeof(bool), typeof(Opcion), false, BindingMode.OneWay);

        public bool IsVisbleNuevas
        {
            set
            {
                SetValue(IsVisbleNuevasProperty, value);
            }

            get
            {
                return (bool)GetValue(IsVisbleNuevasProperty);
            }
        }

        public static readonly BindableProperty NuevasProperty = BindableProperty.Create("Nuevas", typeof(int), typeof(Opcion), 0, BindingMode.OneWay);

        public int Nuevas
        {
            set
            {
                SetValue(NuevasProperty, value);
            }

            get
            {
                return (int)GetValue(NuevasProperty);
            }
        }


        /// <summary>
        /// The type is Command, not ICommand, so only a Command instance or a subclass fits this
        /// property.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(Command), typeof(Opcion), null, BindingMode.OneWay);

        public Command Command
        {
            set
            {
                SetValue(CommandProperty, value);
            }

            get
            {
                return (Command)GetValue(CommandProperty);
            }
        }



        public Opcion()
        {
            // This loads the XAML compiled through XamlCompilationOptions.Compile and creates the
            // child views, so it must run before the view is used.
            InitializeComponent();
        }
    }
}
