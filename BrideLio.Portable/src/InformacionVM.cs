/*
 * Feeds the profile screen: name, number, plant, area, department, post, category, shift and
 * route, plus an avatar, fonts scaled to the screen and row heights that show or hide each field.
 * The constructor records this screen in the preferences first. It then reads an employee record
 * when an employee number is stored, or a user record otherwise. Last, it reads the settings that
 * size the footer and rows. Open toggles one of two avatar pickers and saves any picked avatar,
 * and Regresar refreshes the menu's unread count and closes the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public class InformacionVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// A new ImageSource is built on each read, and the back-arrow bytes are read from the
        /// preferences only when the image loads.
        /// </summary>
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));
        private ImageSource sourceLogo;

        public ImageSource SourceLogo
        {
            get => sourceLogo;
            set
            {
                sourceLogo = value;
                OnPropertyChanged("SourceLogo");
            }
        }
        private string titulo;

        public string Titulo
        {
            get => titulo;
            set
            {
                titulo = value;
                OnPropertyChanged("Titulo");
            }
        }

        public Command RegresarCommand { get; set; }
        public Command CommandOpen { get; set; }

        private double sizeBody;

        public double SizeBody
        {
            get => sizeBody;
            set
            {
                sizeBody = value;
                OnPropertyChanged("SizeBody");
            }
        }
        private double sizeSmall;

        public double SizeSmall
        {
            get => sizeSmall;
            set
            {
                sizeSmall = value;
                OnPropertyChanged("SizeSmall");
            }
        }
        private double sizeTitle;

        public double SizeTitle
        {
            get => sizeTitle;
            set
            {
                sizeTitle = value;
                OnPropertyChanged("SizeTitle");
            }
        }
        private double sizeSubtitle;

        public double SizeSubtitle
        {
            get => sizeSubtitle;
            set
            {
                sizeSubtitle = value;
                OnPropertyChanged("SizeSubtitle");
            }
        }
        private double size19;

        public double Size19
        {
            get => size19;
            set
            {
                size19 = value;
                OnPropertyChanged("Size19");
            }
        }
        private double fSize38;

        public double FSize38
        {
            get => fSize38;
            set
            {
                fSize38 = value;
                OnPropertyChanged("FSize38");
            }
        }
        private string nombre;

        public string Nombre
        {
            get => nombre;
            set
            {
                nombre = value;
                OnPropertyChanged("Nombre");
            }
        }
        private string numero;

        public string Numero
        {
            get => numero;
            set
            {
                numero = value;
                OnPropertyChanged("Numero");
            }
        }
        private string planta;

        public string Planta
        {
            get => planta;
            set
            {
                planta = value;
                OnPropertyChanged("Planta");
            }
        }
        private string area;

        public string Area
        {
            get => area;
            set
            {
                area = value;
                OnPropertyChanged("Area");
            }
        }
        private string depto;

        public string Depto
        {
            get => depto;
            set
            {
                depto = value;
                OnPropertyChanged("Depto");
            }
        }
        private string puesto;

        public string Puesto
        {
            get => puesto;
            set
            {
                puesto = value;
                OnPropertyChanged("Puesto");
            }
        }
        private string categoria;

        public string Categoria
        {
            get => categoria;
            set
            {
                categoria = value;
                OnPropertyChanged("Categoria");
            }
        }
        private string turno;

        public string Turno
        {
            get => turno;
            set
            {
                turno = value;
                OnPropertyChanged("Turno");
            }
        }
        private string ruta;

        public string Ruta
        {
            get => ruta;
            set
            {
                ruta = value;
                OnPropertyChanged("Ruta");
            }
        }

        /// <summary>
        /// There are two picker flags, and Open flips only one of them, chosen by the UsaHoraServer
        /// preference, so the other keeps its state.
        /// </summary>
        private bool isOpen;

        public bool IsOpen
        {
            get => isOpen;
            set
            {
                isOpen = value;
                OnPropertyChanged("IsOpen");
            }
        }
        private bool isOpen2;

        public bool IsOpen2
        {
            get => isOpen2;
            set
            {
                isOpen2 = value;
                OnPropertyChanged("IsOpen2");
            }
        }
        private string avatar;

        public string Avatar
        {
            get => avatar;
            set
            {
                avatar = value;
                OnPropertyChanged("Avatar");
            }
        }
        /// <summary>
        /// Footer row height in star units. It is replaced by the CONFIG/FHeight value when that
        /// setting is usable.
        /// </summary>
        private GridLength hFooter = new GridLength(0.32, GridUnitType.Star);

        public GridLength HFooter
        {
            get => hFooter;
            set
            {
                hFooter = value;
                OnPropertyChanged("HFooter");
            }
        }
        /// <summary>
        /// Each field row starts at one star, so a field stays visible when no CInfo setting
        /// mentions it.
        /// </summary>
        private GridLength hNumero = new GridLength(1, GridUnitType.Star);

        public GridLength HNumero
        {
            get => hNumero;
            set
            {
                hNumero = value;
                OnPropertyChanged("HNumero");
            }
        }

        private GridLength hNombre = new GridLength(1, GridUnitType.Star);

        public GridLength HNombre
        {
            get => hNombre;
            set
            {
                hNombre = value;
                OnPropertyChanged("HNombre");
            }
        }

        private GridLength hPlanta = new GridLength(1, GridUnitType.Star);

        public GridLength HPlanta
        {
            get => hPlanta;
            set
            {
                hPlanta = value;
                OnPropertyChanged("HPlanta");
            }
        }

        private GridLength hCategoria = new GridLength(1, GridUnitType.Star);

        public GridLength HCategoria
        {
            get => hCategoria;
            set
            {
                hCategoria = value;
                OnPropertyChanged("HCategoria");
            }
        }

        private GridLength hPuesto = new GridLength(1, GridUnitType.Star);

        public GridLength HPuesto
        {
            get => hPuesto;
            set
            {
                hPuesto = value;
                OnPropertyChanged("HPuesto");
            }
        }

        private GridLength hArea = new GridLength(1, GridUnitType.Star);

        public GridLength HArea
        {
            get => hArea;
            set
            {
                hArea = value;
                OnPropertyChanged("HArea");
            }
        }

        private GridLength hTurno = new GridLength(1, GridUnitType.Star);

        public GridLength HTurno
        {
            get => hTurno;
            set
            {
                hTurno = value;
                OnPropertyChanged("HTurno");
            }
        }

        private GridLength hRuta = new GridLength(1, GridUnitType.Star);

        public GridLength HRuta
        {
            get => hRuta;
            set
            {
                hRuta = value;
                OnPropertyChanged("HRuta");
            }
        }

        public InformacionVM()
        {
            try
            {
                App.DPreferencias.UOpcion = nameof(InformacionVM);
                Constants.GuardarPreferencias();
                // A blank stored avatar name falls back to Avatar.png. Open can later replace it
                // with a numbered image.
                Avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;
                // The logo bytes are read from the preferences when the image loads, not here.
                SourceLogo = ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.LogoBlanco));
                Titulo = "Perfil";

                RegresarCommand = new Command(Regresar);
                CommandOpen = new Command(Open);

                // This is the same area-based factor as the other screens: 640 by 360 gives 0.8,
                // and the result is then clamped to 0.75 through 1.6.
                double ResizeH = App.ScreenHeight * App.ScreenWidth / 1440d / 200d;

                if (ResizeH < 0.75)
                {
                    ResizeH = 0.75;
                }
                if (ResizeH > 1.6)
                {
                    ResizeH = 1.6;
                }

                // At a factor of 0.8 these sizes are 12.8, 9.2, 19.2 and 12, and the two below are
                // 15.2 and 30.4.
                SizeBody = ResizeH * 16;
                SizeSmall = ResizeH * 11.5;
                SizeTitle = ResizeH * 24;
                SizeSubtitle = ResizeH * 15;

                Size19 = ResizeH * 19;
                FSize38 = ResizeH * 38;


                // A nonzero stored employee number selects the employee record. Zero selects the
                // user record for the stored plant and user name.
                if (App.DPreferencias.NumeroEmpleado != 0)
                {
                    EmpleadosRepository empleadosRepository = new EmpleadosRepository();
                    // The record is fetched by the stored employee number, but Nombre and Numero
                    // still come from the preferences, not from this record.
                    Empleado empleado = empleadosRepository.ObtenerDatos(App.DPreferencias.NumeroEmpleado);

                    // Every value is trimmed, so a null name or a null record throws here. The
                    // catch then skips the footer and row visibility settings that follow.
                    Nombre = App.DPreferencias.Nombre.Trim();
                    Numero = App.DPreferencias.NumeroEmpleado.ToString();
                    Planta = empleado.Planta.Trim();
                    Area = empleado.Area.Trim();
                    Depto = empleado.Departamento.Trim();
                    Puesto = empleado.Puesto.Trim();
                    Categoria = empleado.Categoria.Trim();
                    Turno = empleado.Turno.Trim();
                    Ruta = empleado.Ruta.Trim();
                }
                else
                {
                    UsuariosRepository usuariosRepository = new UsuariosRepository();
                    // Only the plant of the returned user record is used.
                    Usuario usuario = usuariosRepository.GetUsuario(App.DPreferencias.Planta, App.DPreferencias.Usuario);

                    // In this branch only name, number and plant are filled. The number is the
                    // user name, the plant gets a "Planta: " prefix, and the other fields become
                    // empty strings.
                    Nombre = App.DPreferencias.Nombre.Trim();
                    Numero = App.DPreferencias.Usuario.Trim();
                    Planta = "Planta: " + usuario.Planta.Trim();
                    Area = "";
                    Depto = "";
                    Puesto = "";
                    Categoria = "";
                    Turno = "";
                    Ruta = "";
                }

                ParametrosRepository parametrosRepository = new ParametrosRepository();
                Parametro parametro = parametrosRepository.GetParametro(App.DPreferencias.Planta, "CONFIG", "FHeight");

                // Zero is accepted and hides the footer row. A negative value, a blank code or a
                // missing setting keeps 0.32.
                if (parametro != null && !string.IsNullOrWhiteSpace(parametro.Codigo) && parametro.Parametro3 >= 0)
                {
                    HFooter = new GridLength(parametro.Parametro3, GridUnitType.Star);
                }

                // Each CInfo setting sets one row's height. Codes are matched exactly and
                // case-sensitively, codes outside the eight cases are ignored, and when a code
                // repeats, the last one in the list wins. For example, a Turno setting with
                // Parametro1 "N" sets HTurno to 0 stars, which collapses that row.
                List<Parametro> parametros = parametrosRepository.GetParametro(App.DPreferencias.Planta, "CInfo");

                foreach (Parametro param in parametros)
                {
                    // Only an exact uppercase "S" counts as visible, so "s", a blank value or null
                    // all hide the row.
                    bool visible = param.Parametro1 == "S";
                    switch (param.Codigo)
                    {
                        case "Numero":
                            HNumero = new GridLength(visible ? 1 : 0, GridUnitType.Star);
                            break;
                        case "Nombre":
                            HNombre = new GridLength(visible ? 1 : 0, GridUnitType.Star);
                            break;
                        case "Planta":
                            HPlanta = new GridLength(visible ? 1 : 0, GridUnitType.Star);
                            break;
                        case "Categoria":
                            HCategoria = new GridLength(visible ? 1 : 0, GridUnitType.Star);
                            break;
                        case "Puesto":
                            HPuesto = new GridLength(visible ? 1 : 0, GridUnitType.Star);
                            break;
                        case "Area":
                            HArea = new GridLength(visible ? 1 : 0, GridUnitType.Star);
                            break;
                        case "Turno":
                            HTurno = new GridLength(visible ? 1 : 0, GridUnitType.Star);
                            break;
                        case "Ruta":
                            HRuta = new GridLength(visible ? 1 : 0, GridUnitType.Star);
                            break;
                    }
                }
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }
        /// <summary>
        /// With a null parameter this only toggles a picker. With a parameter it toggles, then "1"
        /// through "7" select Avatar01.png to Avatar07.png, and any other value leaves Avatar
        /// unchanged but still saves it. Errors show a message and close the application.
        /// </summary>
        public async void Open(object param)
        {
            try
            {
                // The preference is read on every call, so a change to UsaHoraServer takes effect
                // on the next call.
                if (!App.DPreferencias.UsaHoraServer)
                {
                    IsOpen = !IsOpen;
                }
                else
                {
                    IsOpen2 = !IsOpen2;
                }

                if (param != null)
                {
                    switch (param.ToString())
                    {
                        case "1":
                            Avatar = "Avatar01.png";
                            break;
                        case "2":
                            Avatar = "Avatar02.png";
                            break;
                        case "3":
                            Avatar = "Avatar03.png";
                            break;
                        case "4":
                            Avatar = "Avatar04.png";
                            break;
                        case "5":
                            Avatar = "Avatar05.png";
                            break;
                        case "6":
                            Avatar = "Avatar06.png";
                            break;
                        case "7":
                            Avatar = "Avatar07.png";
                            break;
                    }

                    // Passing "3", for example, stores Avatar03.png in NombreAvatar and writes the
                    // preferences at once. This class and ImagenAntesEncuestasVM read that name
                    // when next created.
                    App.DPreferencias.NombreAvatar = Avatar;
                    Constants.GuardarPreferencias();
                }
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Error", e.Message, "ok");
                DependencyService.Get<ICloseApplication>().CloseApplication();
            }
        }
        /// <summary>
        /// The menu count is refreshed before the pop starts. The pop is not awaited, so only
        /// errors raised while starting it show the alert and close the application.
        /// </summary>
        public async void Regresar()
        {
            try
            {
                // The unread-message count is refreshed only when the main page is bound to a
                // MenuAnteriorVM. For any other binding context, the refresh is skipped without an error.
                MenuAnteriorVM menuVM = Application.Current.MainPage.BindingContext as MenuAnteriorVM;
                menuVM?.ActualizarMensajesSinLeer();
                Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception error)
            {
                await Application.Current.MainPage.DisplayAlert("Error", error.Message, "ok");
                DependencyService.Get<ICloseApplication>().CloseApplication();
            }
        }
    }
}
