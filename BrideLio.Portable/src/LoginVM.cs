/*
 * View model for a login screen. On construction it clears the saved session in App.DPreferencias,
 * loads the plants, decides whether the plant picker or a change-plant link is shown, and scales
 * font sizes to the screen. ExecuteLogin checks credentials against three sources in turn: a demo
 * account defined by Demo parameters, the employee record, then the plant's user record.
 * GetIntentos loads the plant's rules that limit failed attempts, which are counted per user name
 * and lead to blocking. A successful login saves the identity through
 * Constants.GuardarPreferencias and replaces MainPage, either directly or through
 * RevisarVencimiento.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BrideLio;
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrideLio.Portable
{
    /// <summary>
    /// Raises change notifications through OnPropertyChanged from its base so bound views refresh.
    /// Setters guarded by an equality check stay quiet on repeated values; the others notify on
    /// every assignment.
    /// </summary>
    public class LoginVM : NotifyPropertyChangedBase
    {
        #region Properties / Binding Values ////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Built once per instance from Xamarin.Essentials version tracking, giving "Version: "
        /// followed by the current app version string.
        /// </summary>
        string version = "Version: " + VersionTracking.CurrentVersion;
        public string Version { get => version; set { if (version == value) return; version = value; OnPropertyChanged(); } }

        ObservableCollection<Planta> plantas;
        public ObservableCollection<Planta> Plantas { get => plantas; set { plantas = value; OnPropertyChanged(); } }

        Planta selectedPlanta;
        /// <summary>
        /// Selecting a plant stores its key both as the working plant and as PlantaOrg, which the
        /// constructor and ExecuteLogin restore from. It then reloads the attempt rules for that
        /// plant and keeps the picker visible. Setting null only raises the notification and leaves
        /// preferences untouched.
        /// </summary>
        public Planta SelectedPlanta { get => selectedPlanta; set { selectedPlanta = value; if (selectedPlanta != null) { App.DPreferencias.Planta = selectedPlanta.Clave; App.DPreferencias.PlantaOrg = selectedPlanta.Clave; GetIntentos(); IsVisiblePlanta = true; } OnPropertyChanged(); } }

        string username;
        public string Username { get => username; set { if (username == value) return; username = value; OnPropertyChanged(); } }

        string password;
        public string Password { get => password; set { if (password == value) return; password = value; OnPropertyChanged(); } }

        bool isVisiblePlanta = true;
        /// <summary>
        /// Shows either the plant picker or the change-plant link. A real change flips
        /// IsVisibleCambiarPlanta to the opposite value, so the two are never both shown. The
        /// border is transparent while the link shows and ColorTema9 otherwise. Assigning the same
        /// value still recomputes BorderColor.
        /// </summary>
        public bool IsVisiblePlanta
        {
            get => isVisiblePlanta; set
            {
                var BorderColorPlanta = (Color)App.Diccionario["ColorTema9"];
                if (isVisiblePlanta == value)
                {
                    BorderColor = IsVisibleCambiarPlanta ? Color.Transparent : BorderColorPlanta;
                }
                else
                {
                    isVisiblePlanta = value;
                    IsVisibleCambiarPlanta = !value;
                    BorderColor = IsVisibleCambiarPlanta ? Color.Transparent : BorderColorPlanta;
                    OnPropertyChanged();
                }
            }
        }
        bool isVisibleCambiarPlanta;
        /// <summary>
        /// The stored value is ANDed with IsPlanta, so the link can only appear when more than one
        /// plant exists. With a single plant, setting true stores false. The early return compares
        /// against the old stored value, not the reduced one.
        /// </summary>
        public bool IsVisibleCambiarPlanta { get => isVisibleCambiarPlanta; set { if (isVisibleCambiarPlanta == value) return; isVisibleCambiarPlanta = IsPlanta && value; OnPropertyChanged(); } }

        double fontSize;
        public double FontSize { get => fontSize; set { fontSize = value; OnPropertyChanged(); } }

        string planta;
        public string Planta { get => planta; set { planta = value; OnPropertyChanged(); } }

        Xamarin.Forms.Color borderColor;
        public Xamarin.Forms.Color BorderColor { get => borderColor; set { borderColor = value; OnPropertyChanged(); } }

        /// <summary>
        /// Starts true so the view shows busy until the constructor finishes; every exit path of
        /// the constructor clears it.
        /// </summary>
        bool isBusy = true;
        public bool IsBusy { get => isBusy; set { isBusy = value; OnPropertyChanged(); } }

        bool isPlanta = true;
        public bool IsPlanta { get => isPlanta; set { isPlanta = value; OnPropertyChanged(); } }

        /// <summary>
        /// Star height lets the plant row take the remaining space; the constructor switches it to
        /// Auto when there are fewer than two plants.
        /// </summary>
        GridLength plantaHeight = new GridLength(1, GridUnitType.Star);
        public GridLength PlantaHeight { get => plantaHeight; set { plantaHeight = value; OnPropertyChanged(); } }
        /// <summary>
        /// Set by GetIntentos from the plant's VOLVCONTR parameter.
        /// </summary>
        bool isVisibleCambiarContrasenia = false;
        public bool IsVisibleCambiarContrasenia { get => isVisibleCambiarContrasenia; set { isVisibleCambiarContrasenia = value; OnPropertyChanged(); } }

        private ImageSource sourceLogo;
        public ImageSource SourceLogo { get => sourceLogo; set { sourceLogo = value; OnPropertyChanged(); } }
        #endregion

        #region Commands ///////////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Bound by the view. Each is created in the constructor and stays null if an exception
        /// occurs before that point.
        /// </summary>
        public Command RegistroCommand { get; set; }
        public Command LoginCommand { get; set; }
        public Command CambiarPlantaCommand { get; set; }
        public Command CambiarContraseñaCommand { get; set; }
        public Command CommandMostrarPassword { get; set; }
        #endregion

        // The attempts left are counted for each user name; a name not tried yet has the plant's allowance.
        readonly Dictionary<string, double> intentosUsuario = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Allowance loaded by GetIntentos from the plant's int_acceso parameter, defaulting to 3.
        /// Applies to any user name that has no entry in intentosUsuario yet.
        /// </summary>
        double intentosPermitidos;
        /// <summary>
        /// Reading falls back to the allowance, and the first write, the Intentos-- in
        /// ExecuteLogin, creates the entry for that name. With an allowance of 3, wrong passwords
        /// for "abc" leave 2, then 1, then 0. The lookup ignores case, so "ABC" shares the same
        /// count.
        /// </summary>
        double Intentos { get => intentosUsuario.TryGetValue(Username, out var restantes) ? restantes : intentosPermitidos; set => intentosUsuario[Username] = value; }
        /// <summary>
        /// True when int_acceso is missing or its Parametro1 is "A". When false, wrong passwords
        /// are reported without counting or blocking.
        /// </summary>
        bool IntentosActivo { get; set; }

        /// <summary>
        /// Title and body font sizes, computed once in the constructor from the screen dimensions.
        /// </summary>
        double sTitulo;
        public double STitulo { get => sTitulo; set { sTitulo = value; OnPropertyChanged(); } }

        double sTexto;
        public double STexto { get => sTexto; set { sTexto = value; OnPropertyChanged(); } }

        bool esPassword = true;
        /// <summary>
        /// Toggles masking and picks the icon name: unmasked shows VerPassword, masked shows
        /// NoVerPassword, matching the initial imagenPassword.
        /// </summary>
        public bool EsPassword { get => esPassword; set { esPassword = value; ImagenPassword = !value ? "VerPassword" : "NoVerPassword"; OnPropertyChanged(); } }

        string imagenPassword = "NoVerPassword";
        public string ImagenPassword { get => imagenPassword; set { imagenPassword = value; OnPropertyChanged(); } }

        /// <summary>
        /// Order matters here. Session preferences are cleared and saved before the plants load.
        /// IsPlanta must be set before IsVisiblePlanta, because the latter's setter writes
        /// IsVisibleCambiarPlanta, which depends on IsPlanta. Any exception clears IsBusy and goes
        /// to Constants.GetError, leaving later properties at their defaults.
        /// </summary>
        public LoginVM()
        {
            try
            {
                // Records this screen as the last option and persists it immediately, before the
                // rest of the state is reset.
                App.DPreferencias.UOpcion = "LoginVM";
                Constants.GuardarPreferencias();

                // Restores the default service address, undoing any Url override a demo login
                // applied.
                Conexion.BaseAddress = Conexion.BaseAddressOrg;

                // A demo login replaces Planta with another plant and keeps the chosen one in
                // PlantaOrg, so the chosen plant is put back here.
                if (!string.IsNullOrEmpty(App.DPreferencias.PlantaOrg))
                    App.DPreferencias.Planta = App.DPreferencias.PlantaOrg;

                // Logs out: the flag and the identity fields below are cleared, then saved in one
                // call.
                App.DPreferencias.Login = false;

                App.DPreferencias.NumeroEmpleado = 0;
                App.DPreferencias.Usuario = string.Empty;
                App.DPreferencias.Categoria = string.Empty;
                App.DPreferencias.Area = string.Empty;
                App.DPreferencias.Depto = string.Empty;
                App.DPreferencias.Puesto = string.Empty;

                Constants.GuardarPreferencias();

                var rPlantas = new PlantasRepository();

                Plantas = new ObservableCollection<Planta>(rPlantas.GetPlantas());

                // More than one plant enables choosing; one plant or an empty list gives false.
                IsPlanta = Plantas.Count() > 1;

                // The picker shows only when no plant is stored yet. Otherwise the label names the
                // stored plant and the change-plant link can show.
                IsVisiblePlanta = string.IsNullOrWhiteSpace(App.DPreferencias.Planta);

                if (!IsVisiblePlanta)
                {
                    var plantaSelected = Plantas.FirstOrDefault(i => i.Clave == App.DPreferencias.Planta);

                    // Falls back to the raw key when the stored plant is not in the loaded list.
                    // For example, a missing key "P1" gives "Planta: P1".
                    Planta = plantaSelected == null ? "Planta: " + App.DPreferencias.Planta : "Planta: " + plantaSelected.Nombre;
                }
                else Planta = "";

                LoginCommand = new Command(ExecuteLogin);
                RegistroCommand = new Command(Registro);
                CambiarPlantaCommand = new Command(CambiarPlanta);
                CambiarContraseñaCommand = new Command(CambiarContraseña);
                CommandMostrarPassword = new Command(MostrarPassword);

                var size = Device.GetNamedSize(NamedSize.Title, typeof(Label));
                FontSize = size;

                // With a stored plant the attempt rules load now; without one they load later,
                // when SelectedPlanta is set.
                if (!IsVisiblePlanta) GetIntentos();

                // With exactly one plant it is selected automatically, which also loads the
                // attempt rules through the SelectedPlanta setter. With none, null is selected and
                // nothing is stored. In both cases the plant row shrinks to its content.
                if (!IsPlanta)
                {
                    SelectedPlanta = Plantas.FirstOrDefault();
                    PlantaHeight = new GridLength(1, GridUnitType.Auto);
                }

                Constants.SetColores();

                // The stream factory wraps the stored bytes in a new MemoryStream each time the
                // image source asks for them.
                if (App.DPreferencias.LogoBlanco != null) SourceLogo = Xamarin.Forms.ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.LogoBlanco));

                // The title factor is the screen area over 288000 and the text factor is the
                // height over 800, both clamped to 0.75–1.6. A 600×800 screen gives 480000/288000
                // ≈ 1.67, clamped to 1.6, so STitulo = 48. Its text factor is 1.0, so STexto = 19.
                double TTitulo = (App.ScreenHeight * App.ScreenWidth) / 288000;
                double TTexto = App.ScreenHeight / 800;

                if (TTitulo < 0.75) TTitulo = 0.75;
                if (TTitulo > 1.6) TTitulo = 1.6;

                if (TTexto < 0.75) TTexto = 0.75;
                if (TTexto > 1.6) TTexto = 1.6;

                STitulo = 30 * TTitulo;
                STexto = 19 * TTexto;

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Constants.GetError(ex);
            }
        }
        /// <summary>
        /// Reloads the attempt rules for the current plant from two segacceso parameters. It also
        /// removes the current name's count, so the next failure starts again from the full
        /// allowance. Runs when a plant is selected, at startup with a stored plant, and after a
        /// user is blocked.
        /// </summary>
        void GetIntentos()
        {
            try
            {
                var r = new ParametrosRepository();
                var p = r.GetParametro(App.DPreferencias.Planta, "segacceso", "int_acceso");

                // Username is null before anything is typed, so an empty key is used in that case.
                intentosUsuario.Remove(Username ?? string.Empty);
                // Defaults apply when int_acceso is absent: three attempts with counting on. When
                // present, Parametro3 sets the count and Parametro1 "A" switches counting on; any
                // other value switches it off.
                intentosPermitidos = 3;
                IntentosActivo = true;
                if (p != null)
                {
                    intentosPermitidos = p.Parametro3;
                    IntentosActivo = p.Parametro1 == "A";
                }
                // VOLVCONTR changes the recovery link only when the parameter exists with a
                // non-blank Codigo. It turns the link on for Parametro1 "S" and off otherwise; in
                // every other case the previous visibility stays.
                var cp = r.GetParametro(App.DPreferencias.Planta, "segacceso", "VOLVCONTR");
                if (cp != null)
                {
                    if (!string.IsNullOrWhiteSpace(cp.Codigo)) IsVisibleCambiarContrasenia = cp.Parametro1 == "S";
                }

                // Colours and the logo are reapplied after the plant changes, in the same way as
                // in the constructor.
                Constants.SetColores();

                if (App.DPreferencias.LogoBlanco != null) SourceLogo = Xamarin.Forms.ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.LogoBlanco));
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Constants.GetError(ex);
            }
        }
        /// <summary>
        /// Clears the plant label and returns to the picker; the setter also hides the change-plant
        /// link. The stored plant key stays until another plant is selected.
        /// </summary>
        private void CambiarPlanta()
        {
            Planta = "";
            IsVisiblePlanta = true;
        }
        /// <summary>
        /// Opens the registration page modally only when no modal is already open, so repeated taps
        /// do not stack pages. The half-second delay gives the busy indicator time to appear before
        /// the page is built on the main thread. IsBusy clears once the push completes.
        /// </summary>
        private async void Registro()
        {
            try
            {
                // Any exception raised here or below lands in the catch and goes to GetError.
                Conexion.RevisarConexion();

                System.GC.Collect();

                if (App.Current.MainPage.Navigation.ModalStack.Count == 0)
                {
                    IsBusy = true;
                    await Task.Delay(500);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var registro = new Registro();
                        await App.Current.MainPage.Navigation.PushModalAsync(registro);
                        IsBusy = false;
                    });
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Constants.GetError(ex);
            }
        }
        /// <summary>
        /// Password recovery for an employee record. It requires a user name, an employee found by
        /// that name, and a registered address that passes Validaemail; each failed check shows its
        /// own alert. Exceptions show a service-unavailable alert with the exception message
        /// instead of going through GetError.
        /// </summary>
        void CambiarContraseña()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Username))
                {
                    var ere = new EmpleadosRepository();

                    var e = ere.GetUsuario(Username);
                    if (e != null)
                    {
                        var password = Encrypt.Desencripta(e.Password);

                        if (!string.IsNullOrWhiteSpace(e.Correo))
                        {
                            if (Validaemail(e.Correo))
                            {
                                ere.EnviarCorreo(e.Planta, e.Correo, "Recuperacion de contraseña", $"Su contraseña es: {password}");
                                Application.Current.MainPage.DisplayAlert("Confirmación", "La contraseña fue enviada al correo registrado", "ok");
                            }
                            else
                            {
                                Application.Current.MainPage.DisplayAlert("Alto", "Correo invalido registrado.", "ok");
                            }

                        }
                        else
                        {
                            Application.Current.MainPage.DisplayAlert("Alto", "No se encontro correo registrado.", "ok");
                        }
                    }
                    else
                    {
                        Application.Current.MainPage.DisplayAlert("Alto", "Usuario incorrecto.", "ok");
                    }
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert("Alto", "Ingrese usuario.", "ok");
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;

                Application.Current.MainPage.DisplayAlert("Confirmación", "Servicio no disponible por el momento."+ Environment.NewLine+ex.Message, "ok");
            }
        }
        private bool Validaemail(string email)
        {
            String expresion;
            expresion = "\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*";
            if (Regex.IsMatch(email, expresion))
            {
                if (Regex.Replace(email, expresion, String.Empty).Length == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Validates the input, then tries three sources in turn: the demo account, the employee
        /// record, and the plant's user record. The first source that applies decides the outcome
        /// and returns. A success saves the identity to DPreferencias and replaces MainPage. Every
        /// exit clears IsBusy, including exceptions caught below.
        /// </summary>
        void ExecuteLogin()
        {
            try
            {
                IsBusy = true;

                // Address, company and plant are reset on every attempt so a previous demo login's
                // overrides do not carry over into this one.
                Conexion.BaseAddress = Conexion.BaseAddressOrg;

                App.Empresa = App.Diccionario["Empresa"].ToString();

                if (!string.IsNullOrEmpty(App.DPreferencias.PlantaOrg))
                    App.DPreferencias.Planta = App.DPreferencias.PlantaOrg;

                // A plant is required only while the picker is showing; with a stored plant the
                // picker is hidden and that plant is used.
                if (SelectedPlanta == null && IsVisiblePlanta)
                {
                    Application.Current.MainPage.DisplayAlert("Alto", "Seleccione una planta", "ok");
                    IsBusy = false;
                    return;
                }

                if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Password))
                {
                    Application.Current.MainPage.DisplayAlert("Alto", "Datos incompletos.", "ok");
                    IsBusy = false;
                    return;
                }

                // A plant picked in this session becomes the working plant and is saved before any
                // parameter lookup, because every lookup below is keyed by it.
                if (IsVisiblePlanta)
                {
                    App.DPreferencias.Planta = SelectedPlanta.Clave;
                    Constants.GuardarPreferencias();
                }

                string pass;

                var rParametros = new ParametrosRepository();

                #region Demo
                // Applies when Demo/Demo has Parametro1 "S" and the name matches Demo/Usuario's
                // Parametro1, ignoring case. The password is compared with Demo/Usuario's
                // Parametro2 after Desencripta, and no employee or user record is consulted. A
                // wrong demo password clears the saved identity but never counts an attempt.
                var demo = rParametros.GetParametro(App.DPreferencias.Planta, "Demo", "Demo");
                if (demo != null && demo.Parametro1 == "S")
                {
                    var paramUser = rParametros.GetParametro(App.DPreferencias.Planta, "Demo", "Usuario");

                    if (paramUser != null && paramUser.Parametro1?.ToLower() == Username.ToLower())
                    {
                        pass = Encrypt.Desencripta(paramUser.Parametro2);
                        if (Password != pass)
                        {
                            App.DPreferencias.NumeroEmpleado = 0;
                            App.DPreferencias.Usuario = string.Empty;
                            App.DPreferencias.Password = string.Empty;
                            Constants.GuardarPreferencias();

                            Application.Current.MainPage.DisplayAlert("Alto", "Usuario o Password incorrectos.", "ok");
                            IsBusy = false;
                            return;
                        }
                        var paramPlanta = rParametros.GetParametro(App.DPreferencias.Planta, "Demo", "Planta");

                        App.DPreferencias.NumeroEmpleado = paramUser.Parametro3;
                        App.DPreferencias.Usuario = Username;
                        App.DPreferencias.Password = Encrypt.Encripta(Password);

                        // Optional overrides for the service address, listen connection and hub
                        // name. Each applies only when its parameter exists with a non-empty
                        // Codigo.
                        var paramConexionUser = rParametros.GetParametro(App.DPreferencias.Planta, "Demo", "Url");
                        var paramConectionUser = rParametros.GetParametro(App.DPreferencias.Planta, "Demo", "Connection");
                        var paramHubUser = rParametros.GetParametro(App.DPreferencias.Planta, "Demo", "HubName");

                        if (paramConexionUser != null && !string.IsNullOrEmpty(paramConexionUser.Codigo))
                            Conexion.BaseAddress = paramConexionUser.Descripcion;

                        if (paramConectionUser != null && !string.IsNullOrEmpty(paramConectionUser.Codigo))
                            Constants.ListenConnectionString = paramConectionUser.Descripcion;

                        if (paramHubUser != null && !string.IsNullOrEmpty(paramHubUser.Codigo))
                            Constants.NotificationHubName = paramHubUser.Parametro1;

                        // The demo can switch to another plant. The chosen plant is kept in
                        // PlantaOrg so the next login or constructor restores it, and Parametro2,
                        // when set, replaces the company name.
                        if (paramPlanta != null && !string.IsNullOrEmpty(paramPlanta.Codigo))
                        {
                            App.DPreferencias.PlantaOrg = App.DPreferencias.Planta;
                            App.DPreferencias.Planta = paramPlanta.Parametro1;
                            if (!string.IsNullOrWhiteSpace(paramPlanta.Parametro2))
                                App.Empresa = paramPlanta.Parametro2;
                        }

                        // MenuAnterior receives true as its second argument here, while the path
                        // through RevisarVencimiento passes false.
                        Application.Current.MainPage = new MenuAnterior(true, true);
                        IsBusy = false;
                        return;
                    }
                }
                #endregion

                // Employees are looked up before users; once an employee is found, that result is
                // final and user records are not consulted.
                var rEmpleados = new EmpleadosRepository();
                var u = rEmpleados.GetUsuario(Username);

                if (u != null)
                {
                    // A block lasts int_acceso's Parametro2 minutes from UltimaActualizacionPwd,
                    // and a blank value means zero. Elapsed minutes are truncated, so 10.9 counts
                    // as 10. With a 15-minute block set 10 minutes ago, the alert says 5 minutes
                    // remain. At 15 or more the employee is unblocked and the login continues with
                    // the already loaded record.
                    if (u.EstatusPassword == EstatusPassword.Bloqueado)
                    {
                        var paramAcceso = rParametros.GetParametro(App.DPreferencias.Planta, "segacceso", "int_acceso");
                        var tiempo = (int)(App.Now - u.UltimaActualizacionPwd).TotalMinutes;
                        var bloqueo = int.Parse(paramAcceso.Parametro2.ToString() == "" ? "0" : paramAcceso.Parametro2.ToString());

                        if (tiempo < bloqueo)
                        {
                            Application.Current.MainPage.DisplayAlert("Alto", "Usuario bloqueado, vuelva a intentarlo en " + (bloqueo - tiempo).ToString() + " Minutos.", "ok");
                            IsBusy = false;
                            return;
                        }
                        else if (tiempo >= bloqueo)
                        {
                            rEmpleados.DesbloquearEmpleado(System.Convert.ToDouble(u.Numero));
                        }
                    }

                    // Inactive accounts are rejected before the password check, so no attempt is
                    // counted for them.
                    if (u.EstatusPassword == EstatusPassword.Inactivo)
                    {
                        Application.Current.MainPage.DisplayAlert("Alto", "Usuario inactivo.", "ok");
                        IsBusy = false;
                        return;
                    }

                    pass = Encrypt.Desencripta(u.Password);

                    // With a temporary status, the expected password comes from the plant's
                    // contr_temporal parameter instead of the record. If that parameter is
                    // missing, the record's own password is used.
                    if (u.EstatusPassword == EstatusPassword.Temporal)
                    {
                        var paramTemporal = rParametros.GetParametro(App.DPreferencias.Planta, "segacceso", "contr_temporal");
                        if (paramTemporal != null)
                            pass = Encrypt.Desencripta(paramTemporal.Parametro1);
                    }

                    // A wrong password clears and saves the stored identity, then counts down this
                    // name's attempts when counting is on. Reaching zero blocks the employee and
                    // calls GetIntentos, which resets this name's count to the full allowance.
                    if (Password != pass)
                    {
                        App.DPreferencias.NumeroEmpleado = 0;
                        App.DPreferencias.Usuario = string.Empty;
                        App.DPreferencias.Password = string.Empty;
                        App.DPreferencias.FechaRevPassword = App.Now.Date;
                        Constants.GuardarPreferencias();

                        if (IntentosActivo)
                        {
                            Intentos--;

                            if (Intentos <= 0)
                            {
                                rEmpleados.BloquearEmpleado(System.Convert.ToDouble(u.Numero));
                                Application.Current.MainPage.DisplayAlert("Alto", "Se bloqueo usuario por numero de intentos.", "ok");
                                GetIntentos();
                            }
                            else
                                Application.Current.MainPage.DisplayAlert("Alto", $"Usuario o Password incorrectos. {Intentos} intentos restantes.", "ok");
                        }
                        else
                            Application.Current.MainPage.DisplayAlert("Alto", "Usuario o Password incorrectos.", "ok");
                    }
                    else
                    {
                        // Even with a matching password, the employee must belong to the working
                        // plant, compared ignoring case. Otherwise the identity is cleared as on a
                        // failure, but no attempt is counted.
                        if (App.DPreferencias.Planta.ToLower() == u.Planta.ToLower())
                        {
                            App.DPreferencias.NumeroEmpleado = System.Convert.ToDouble(u.Numero);
                            App.DPreferencias.Categoria = u.Categoria;
                            App.DPreferencias.Area = u.Area;
                            App.DPreferencias.Depto = u.Departamento;
                            App.DPreferencias.Puesto = u.Puesto;
                            App.DPreferencias.Usuario = Username;
                            App.DPreferencias.Password = Encrypt.Encripta(Password);
                            App.DPreferencias.FechaRevPassword = App.Now.Date;
                            Constants.GuardarPreferencias();

                            // A temporary password goes straight to ResetPassword; any other
                            // status goes through the expiry check, which picks the next page.
                            if (u.EstatusPassword == EstatusPassword.Temporal)
                            {
                                Application.Current.MainPage = new ResetPassword("");
                            }
                            else
                                RevisarVencimiento(u.UltimaActualizacionPwd);
                        }
                        else
                        {
                            App.DPreferencias.NumeroEmpleado = 0;
                            App.DPreferencias.Usuario = string.Empty;
                            App.DPreferencias.Password = string.Empty;
                            App.DPreferencias.FechaRevPassword = App.Now.Date;
                            Constants.GuardarPreferencias();

                            Application.Current.MainPage.DisplayAlert("Alto", "Empleado no pertenece a la planta.", "ok");
                        }
                    }

                    IsBusy = false;
                    return;
                }

                // Reached only when no employee matched the name. User records are looked up by
                // plant and name, and a null Clave is treated as not found.
                var rUsuarios = new UsuariosRepository();

                var usuario = rUsuarios.GetUsuario(App.DPreferencias.Planta, Username);

                if (usuario.Clave == null)
                {
                    Application.Current.MainPage.DisplayAlert("Alto", "Usuario o Password incorrectos.", "ok");
                    IsBusy = false;
                    return;
                }

                // The same block, inactive and temporary rules as for employees apply, but
                // blocking and unblocking are done by plant and user name.
                if (usuario.EstatusPassword == EstatusPassword.Bloqueado)
                {
                    var paramAcceso = rParametros.GetParametro(App.DPreferencias.Planta, "segacceso", "int_acceso");
                    var tiempo = (int)(App.Now - usuario.UltimaActualizacionPwd).TotalMinutes;
                    var bloqueo = int.Parse(paramAcceso.Parametro2.ToString() == "" ? "0" : paramAcceso.Parametro2.ToString());

                    if (tiempo < bloqueo)
                    {
                        Application.Current.MainPage.DisplayAlert("Alto", "Usuario bloqueado, vuelva a intentarlo en " + (bloqueo - tiempo).ToString() + " Minutos.", "ok");
                        IsBusy = false;
                        return;
                    }
                    else if (tiempo >= bloqueo)
                    {
                        rUsuarios.DesbloquearUsuario(App.DPreferencias.Planta, Username);
                    }
                }

                if (usuario.EstatusPassword == EstatusPassword.Inactivo)
                {
                    Application.Current.MainPage.DisplayAlert("Alto", "Usuario inactivo.", "ok");
                    IsBusy = false;
                    return;
                }

                pass = Encrypt.Desencripta(usuario.Password);

                if (usuario.EstatusPassword == EstatusPassword.Temporal)
                {
                    var paramTemporal = rParametros.GetParametro(App.DPreferencias.Planta, "segacceso", "contr_temporal");
                    if (paramTemporal != null)
                        pass = Encrypt.Desencripta(paramTemporal.Parametro1);
                }

                // Attempts are counted as on the employee path; reaching zero blocks the user by
                // plant and name and reloads the rules.
                if (Password != pass)
                {
                    if (IntentosActivo)
                    {
                        Intentos--;

                        if (Intentos <= 0)
                        {
                            rUsuarios.BloquearUsuario(App.DPreferencias.Planta, Username);
                            Application.Current.MainPage.DisplayAlert("Alto", "Se bloqueo usuario por numero de intentos.", "ok");
                            GetIntentos();
                        }
                        else
                            Application.Current.MainPage.DisplayAlert("Alto", $"Usuario o Password incorrectos. {Intentos} intentos restantes.", "ok");
                    }
                    else
                        Application.Current.MainPage.DisplayAlert("Alto", "Usuario o Password incorrectos.", "ok");

                    IsBusy = false;
                    return;
                }

                if (u != null)
                    App.DPreferencias.NumeroEmpleado = System.Convert.ToDouble(u.Numero);

                App.DPreferencias.Usuario = Username;
                App.DPreferencias.Password = Encrypt.Encripta(Password);
                App.DPreferencias.FechaRevPassword = App.Now.Date;

                Constants.GuardarPreferencias();

                // The identity is saved before the next page is chosen, so both ResetPassword and
                // the expiry check run with the logged-in user stored.
                if (usuario.EstatusPassword == EstatusPassword.Temporal)
                {
                    Application.Current.MainPage = new ResetPassword("");
                }
                else
                {
                    if (u != null)
                        App.DPreferencias.NumeroEmpleado = System.Convert.ToDouble(u.Numero);

                    App.DPreferencias.Usuario = Username;
                    App.DPreferencias.Password = Encrypt.Encripta(Password);
                    App.DPreferencias.FechaRevPassword = App.Now.Date;
                    Constants.GuardarPreferencias();

                    RevisarVencimiento(usuario.UltimaActualizacionPwd);
                }

                IsBusy = false;
                return;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Constants.GetError(ex);
            }
        }
        /// <summary>
        /// Flips masking; the EsPassword setter also swaps the icon name.
        /// </summary>
        private void MostrarPassword()
        {
            try
            {
                EsPassword = !EsPassword;

            }
            catch (Exception ex)
            {
                IsBusy = false;
                Constants.GetError(ex);
            }
        }
        /// <summary>
        /// Final step of a successful login that does not need a reset. It applies the plant's
        /// notifica connection and hub overrides, then opens ResetPassword if the password has
        /// expired and MenuAnterior otherwise. Errors go to GetError and leave the login page in
        /// place.
        /// </summary>
        private void RevisarVencimiento(DateTime fechaActualizcion)
        {
            try
            {
                ParametrosRepository rParametros = new ParametrosRepository();
                var connectionNoti = rParametros.GetParametro(App.DPreferencias.Planta, "notifica", "Connection");
                if (connectionNoti != null && !string.IsNullOrEmpty(connectionNoti.Codigo))
                    Constants.ListenConnectionString = connectionNoti.Descripcion;
                var hubNoti = rParametros.GetParametro(App.DPreferencias.Planta, "notifica", "HubName");
                if (hubNoti != null && !string.IsNullOrEmpty(hubNoti.Codigo))
                    Constants.NotificationHubName = hubNoti.Parametro1;

                var paramExpira = rParametros.GetParametro(App.DPreferencias.Planta, "segacceso", "contr_expira");

                // Expiry applies only when contr_expira exists with Parametro1 "A"; Parametro3
                // gives the number of days. The deadline keeps its time of day but is compared
                // with today at midnight. A change at 10:00 on day 1 with 30 days ends at 10:00 on
                // day 31, so a reset is forced from day 32 on.
                if (paramExpira != null && paramExpira.Parametro1 == "A")
                {
                    double diasExpira = paramExpira.Parametro3;

                    DateTime vencimiento = fechaActualizcion.AddDays(diasExpira);

                    if (vencimiento <= App.Now.Date)
                    {
                        Application.Current.MainPage = new ResetPassword("Contraseña vencida");
                        IsBusy = false;
                        return;
                    }
                }

                Application.Current.MainPage = new MenuAnterior(true, false);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Constants.GetError(ex);
            }
        }
    }
}
