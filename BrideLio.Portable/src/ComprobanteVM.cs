/*
 * Fills, once at construction, a receipt screen for one survey. The constructor first saves this
 * screen as the last option in preferences and reads the QR parameters. It then looks up the
 * user's approval for the survey and derives the status, image, color, date and message from it.
 * Last, it scales font sizes to the screen and composes the QR text. Each backing-field setter
 * raises change notification under its own property name, so bound views refresh. Regresar pops
 * the modal page, and if that fails it shows an alert and then closes the app.
 */
using System;
using System.IO;
using System.Linq;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;
namespace BrideLio.Portable
{
    /// <summary>
    /// View model for the receipt of a survey response. It shows the approval status, the date, a
    /// message and a QR payload for the signed-in user.
    /// </summary>
    public class ComprobanteVM : NotifyPropertyChangedBase
    {
        private string titulo;
        private DateTime fecha;
        private string estatusEncuesta;
        private string estatusImagen;
        /// <summary>
        /// Field initializers run before the constructor body, so the approval lookup and the QR
        /// text both use this value: the employee number when it is non-zero, otherwise the user
        /// name. For example, NumeroEmpleado 1234 gives "1234", and 0 gives Usuario.
        /// </summary>
        private string numero = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString();
        /// <summary>
        /// The label follows the same zero test as numero, so it always names the kind of
        /// identifier that Numero holds.
        /// </summary>
        private string numeroTxt = App.DPreferencias.NumeroEmpleado == 0 ? "Usuario" : "Empleado";
        private string nombre = App.DPreferencias.Nombre;

        private double sizeBody;
        private double sizeSmall;
        private double sizeTitle;
        private double sizeSubtitle;

        /// <summary>
        /// The constructor sets Size19, Size24 and Size39 from multipliers 17, 21 and 37 of the
        /// screen factor.
        /// </summary>
        private double size19;
        private double size24;
        private double size39;

        private string texto;

        private string qr;

        /// <summary>
        /// Each call to the stream factory wraps the stored byte array in a fresh MemoryStream.
        /// Each read of the property also builds a new ImageSource.
        /// </summary>
        public ImageSource SourceLogo => ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.LogoBlanco));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.Regresar));

        private Color colorTexto;

        public string Titulo
        {
            get => titulo;

            set
            {
                titulo = value;
                OnPropertyChanged("Titulo");
            }
        }

        public DateTime Fecha
        {
            get => fecha;

            set
            {
                fecha = value;
                OnPropertyChanged("Fecha");
            }
        }
        public string Numero
        {
            get => numero;

            set
            {
                numero = value;
                OnPropertyChanged("Numero");
            }
        }
        public string NumeroTxt
        {
            get => numeroTxt;

            set
            {
                numeroTxt = value;
                OnPropertyChanged("NumeroTxt");
            }
        }

        public string Nombre
        {
            get => nombre;

            set
            {
                nombre = value;
                OnPropertyChanged("Nombre");
            }
        }

        public string EstatusEncuesta
        {
            get => estatusEncuesta;

            set
            {
                estatusEncuesta = value;
                OnPropertyChanged("EstatusEncuesta");
            }
        }

        public string EstatusImagen
        {
            get => estatusImagen;

            set
            {
                estatusImagen = value;
                OnPropertyChanged("EstatusImagen");
            }
        }

        public Command RegresarCommand { get; set; }

        public double SizeBody
        {
            get => sizeBody;

            set
            {
                sizeBody = value;
                OnPropertyChanged("SizeBody");
            }
        }

        public double SizeSmall
        {
            get => sizeSmall;

            set
            {
                sizeSmall = value;
                OnPropertyChanged("SizeSmall");
            }
        }

        public double SizeTitle
        {
            get => sizeTitle;

            set
            {
                sizeTitle = value;
                OnPropertyChanged("SizeTitle");
            }
        }

        public double SizeSubtitle
        {
            get => sizeSubtitle;

            set
            {
                sizeSubtitle = value;
                OnPropertyChanged("SizeSubtitle");
            }
        }

        public double Size19
        {
            get => size19;

            set
            {
                size19 = value;
                OnPropertyChanged("Size19");
            }
        }

        public double Size24
        {
            get => size24;

            set
            {
                size24 = value;
                OnPropertyChanged("Size24");
            }
        }

        public double Size39
        {
            get => size39;

            set
            {
                size39 = value;
                OnPropertyChanged("Size39");
            }
        }

        public string Texto
        {
            get => texto;

            set
            {
                texto = value;
                OnPropertyChanged("Texto");
            }
        }

        public string QR
        {
            get => qr;

            set
            {
                qr = value;
                OnPropertyChanged("QR");
            }
        }

        public Color ColorTexto
        {
            get => colorTexto;

            set
            {
                colorTexto = value;
                OnPropertyChanged("ColorTexto");
            }
        }

        public ComprobanteVM(Encuesta encuesta)
        {
            try
            {
                // The view model's type name is stored and saved before any data is loaded, even
                // if the lookups below fail.
                App.DPreferencias.UOpcion = GetType().Name;
                Constants.GuardarPreferencias();
                ParametrosRepository parametrosRepository = new ParametrosRepository();
                // Both values are looked up by the current plant under the "ConfigQR" group, with
                // a null result handled by the checks below.
                var pms = parametrosRepository.GetParametro(App.DPreferencias.Planta, "ConfigQR", "MinVigencia");
                var pms2 = parametrosRepository.GetParametro(App.DPreferencias.Planta, "ConfigQR", "SegMostrar");
                // Defaults are 720 minutes and 10 seconds. An override is applied only when the
                // parameter's Codigo is blank and Parametro3 is positive. Neither value is used
                // later in this constructor.
                int minutos = 720;
                int segundos = 10;
                // For example, a parameter with a blank Codigo and Parametro3 of 30 gives 30
                // minutes. A non-blank Codigo keeps 720.
                if (pms != null && string.IsNullOrWhiteSpace(pms.Codigo) && pms.Parametro3 > 0)
                    minutos = Convert.ToInt32(pms.Parametro3);
                if (pms2 != null && string.IsNullOrWhiteSpace(pms2.Codigo) && pms2.Parametro3 > 0)
                    segundos = Convert.ToInt32(pms2.Parametro3);

                Titulo = encuesta.Titulo;
                EncuestasRepository encuestasRepository = new EncuestasRepository();
                // The approval is looked up by the survey's own plant and ID together with the
                // Numero identifier, which field initialization has already set. A null result
                // would throw at Count. The catch then keeps the rejection defaults, but
                // RegresarCommand, the sizes and the QR text stay unset.
                var Aprobaciones = encuestasRepository.ObtenerAprobacion(encuesta.Planta, encuesta.ID, Numero);
                // The defaults describe a rejection dated at publication. They stay in place when
                // no approval record exists, and ColorTexto then keeps its default value.
                EstatusEncuesta = "Rechazado";
                EstatusImagen = "Rechazado.png";
                Fecha = encuesta.FechaInicioPublicacion;
                Texto = encuesta.TextoRechazado;

                if (Aprobaciones.Count > 0)
                {
                    // Only the first approval entry is used. Its key is the date and its value is
                    // the accepted flag.
                    var at = Aprobaciones.FirstOrDefault();
                    // Status, image, color and message all come from the same flag, so they cannot
                    // disagree with one another.
                    EstatusEncuesta = at.Value ? "Aceptado" : "Rechazado";
                    EstatusImagen = at.Value ? "Aceptado.png" : "Rechazado.png";
                    ColorTexto = at.Value ? Color.Green : Color.Red;
                    Fecha = at.Key;
                    Texto = at.Value ? encuesta.TextoAceptado : encuesta.TextoRechazado;
                }

                // The back command is created only after the data steps, so it stays null when any
                // of those steps throws.
                RegresarCommand = new Command(Regresar);


                // Same clamped area scale as the survey list: the result is kept between 0.75 and
                // 1.6 before the sizes are multiplied.
                double factor = (App.ScreenHeight * App.ScreenWidth) / 288000d;
                // For example, a 360x640 screen gives 230400 / 288000 = 0.8, which is inside the
                // range. That makes SizeTitle 22.4 and SizeBody 12.8.
                if (factor < 0.75) factor = 0.75;
                if (factor > 1.6) factor = 1.6;
                SizeBody = factor * 16;
                SizeSmall = factor * 11.5;
                SizeTitle = factor * 28;
                SizeSubtitle = factor * 15;
                Size19 = factor * 17;
                Size39 = factor * 37;
                Size24 = factor * 21;
                // The QR payload is four space-separated fields: company, plant, survey ID and
                // user identifier. A value containing a space makes the fields ambiguous.
                QR = App.Empresa + " " + App.DPreferencias.Planta + " " + encuesta.ID.ToString() + " " + Numero;


            }
            catch (Exception e)
            {
                // The error is only reported. The view model is still returned with whatever
                // properties were set before the exception.
                Constants.GetError(e);
            }

        }

        /// <summary>
        /// As an async void method its exceptions cannot reach the command, so they are all handled
        /// inside it.
        /// </summary>
        async void Regresar()
        {
            try
            {
                // This closes the top modal page, which is this receipt, and returns to the page
                // beneath it.
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception e)
            {
                // The alert is awaited on the UI thread before the app closes.
                await Application.Current.MainPage.DisplayAlert("Error", e.Message, "ok");
                // The close goes through the platform's ICloseApplication service resolved from
                // DependencyService, and it runs only after the alert is dismissed.
                DependencyService.Get<ICloseApplication>().CloseApplication();
            }
        }
    }
}
