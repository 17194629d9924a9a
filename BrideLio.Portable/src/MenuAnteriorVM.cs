using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using BrideLio.Portable;
using System.IO;
using Xamarin.Essentials;
using Telerik.XamarinForms.Common;
using System.Runtime.CompilerServices;
using System.Linq;

namespace BrideLio.Portable
{
    /// <summary>
    /// View model for the main menu. The constructor does all loading, checks, push registration
    /// and command wiring synchronously.
    /// </summary>
    public class MenuAnteriorVM : NotifyPropertyChangedBase
    {
        private string nombre;
        private bool enablesBoton;
        /// <summary>
        /// Read once when the view model is built.
        /// </summary>
        private string version = $"Version: {VersionTracking.CurrentVersion}";
        /// <summary>
        /// Starts busy, so the indicator shows until the constructor finishes or fails.
        /// </summary>
        private bool isBusy = true;

        public MenuAnteriorVM(bool demo)
        {
            try
            {
                // Records this screen in UOpcion and saves the preferences before anything else
                // can fail.
                App.DPreferencias.UOpcion = "MenuAnteriorVM";
                Constants.GuardarPreferencias();
                GC.Collect();
                var repo = new ParametrosRepository();
                // si existe parametro para tiempo de revision de conexion, obtener tiempo
                int tiempo = 15;
                int expiraContr = -1;
                bool bExp = false;
                var prm = repo.GetParametro(App.DPreferencias.Planta, "segacceso", "revconexion");
                if (prm != null && prm.Codigo != null) tiempo = (int)prm.Parametro3;
                prm = repo.GetParametro(App.DPreferencias.Planta, "segacceso", "contr_expira");
                // Password expiry applies only when Parametro1 is "A", and Parametro3 gives the
                // number of days. Otherwise bExp stays false and expiraContr is never read.
                if (prm != null && prm.Codigo != null && prm.Parametro1 == "A")
                {
                    expiraContr = (int)prm.Parametro3;
                    bExp = true;
                }
                if (!demo)
                {
                    // The base address is reset to the original first, so a demo URL set by an
                    // earlier load does not carry over. Planta is restored from PlantaOrg for the
                    // same reason.
                    Conexion.BaseAddress = Conexion.BaseAddressOrg;
                    // revisar modo demo
                    if (!string.IsNullOrEmpty(App.DPreferencias.PlantaOrg)) App.DPreferencias.Planta = App.DPreferencias.PlantaOrg;
                    var rep = new ParametrosRepository();
                    prm = rep.GetParametro(App.DPreferencias.Planta, "notifica", "Connection");
                    if (prm != null && !string.IsNullOrEmpty(prm.Codigo)) Constants.ListenConnectionString = prm.Descripcion;
                    prm = rep.GetParametro(App.DPreferencias.Planta, "notifica", "HubName");
                    if (prm != null && !string.IsNullOrEmpty(prm.Codigo)) Constants.NotificationHubName = prm.Parametro1;
                    prm = rep.GetParametro(App.DPreferencias.Planta, "Demo", "Demo");
                    // Demo mode needs Parametro1 "S" and a demo user that matches the signed-in
                    // user, ignoring case. The demo employee number comes from that row's
                    // Parametro3.
                    if (prm != null && !string.IsNullOrEmpty(prm.Codigo) && prm.Parametro1 == "S")
                    {
                        var prm1 = rep.GetParametro(App.DPreferencias.Planta, "Demo", "Usuario");
                        if (prm1 != null && !string.IsNullOrEmpty(prm1.Codigo) && prm1.Parametro1.ToLower() == App.DPreferencias.Usuario.ToLower())
                        {
                            var prm2 = rep.GetParametro(App.DPreferencias.Planta, "Demo", "Planta");
                            App.DPreferencias.NumeroEmpleado = prm1.Parametro3;
                            var prm3 = rep.GetParametro(App.DPreferencias.Planta, "Demo", "Url");
                            var prm4 = rep.GetParametro(App.DPreferencias.Planta, "Demo", "Connection");
                            var prm5 = rep.GetParametro(App.DPreferencias.Planta, "Demo", "HubName");
                            if (prm3 != null && !string.IsNullOrEmpty(prm3.Codigo)) Conexion.BaseAddress = prm3.Descripcion;
                            if (prm4 != null && !string.IsNullOrEmpty(prm4.Codigo)) Constants.ListenConnectionString = prm4.Descripcion;
                            if (prm5 != null && !string.IsNullOrEmpty(prm5.Codigo)) Constants.NotificationHubName = prm5.Parametro1;
                            if (prm2 != null && !string.IsNullOrEmpty(prm2.Codigo))
                            {
                                // PlantaOrg is saved before Planta is overwritten. The non-demo
                                // branch restores Planta from PlantaOrg on the next load. All demo
                                // lookups above are made against the real plant, because the
                                // switch happens last.
                                App.DPreferencias.PlantaOrg = App.DPreferencias.Planta;
                                App.DPreferencias.Planta = prm2.Parametro1;
                            }
                        }
                    }
                }
                EnablesBoton = true;
                var reps = new EmpleadosRepository();
                Empleado empleado = null;
                // NumeroEmpleado 0 marks a plain user with no employee record, and the employee
                // lookup is skipped for it.
                if (App.DPreferencias.NumeroEmpleado != 0) empleado = reps.GetEmpleado(App.DPreferencias.NumeroEmpleado);
                if (empleado != null) App.DPreferencias.NumeroEmpleado = Convert.ToDouble(empleado.Numero);
                App.DPreferencias.Login = true;
                List<string> tags = new List<string>() { { "default" } };
                Nombre = " ";
                App.DPreferencias.Categoria = string.Empty;
                App.DPreferencias.Area = string.Empty;
                App.DPreferencias.Depto = string.Empty;
                App.DPreferencias.Puesto = string.Empty;
                // The cast applies to ScreenHeight before the integer multiply and divide, and the
                // result truncates toward zero. For example, a height of 868 gives a top of -120,
                // and a height of 800 gives -96000 / 868 = -110. A birthday image later replaces
                // this with 10.
                MarginMenu = new Thickness(0, (int)App.ScreenHeight * -120 / 868, 0, 0);
                // Any employee with a number other than 0 takes this branch. Otherwise the session
                // is treated as a plain user and gets only plant and user tags.
                if (empleado != null && empleado.Numero != 0)
                {
                    // RevConexionEmpleado is not awaited. When a check fails, the constructor
                    // keeps going, registers tags and counts items; the return to login happens
                    // only after the alert is dismissed. When all checks pass, nothing is awaited
                    // and it finishes before this line returns.
                    if (!demo) RevConexionEmpleado(expiraContr, empleado, bExp);
                    App.DPreferencias.Categoria = empleado.Categoria;
                    App.DPreferencias.Area = empleado.Area;
                    App.DPreferencias.Depto = empleado.Departamento;
                    App.DPreferencias.Puesto = empleado.Puesto;
                    tags.Add($"plantas{empleado.Planta.ToLower()}");
                    tags.Add($"categorias{empleado.Planta.ToLower()}{empleado.Categoria.ToLower()}");
                    tags.Add($"areas{empleado.Planta.ToLower()}{empleado.Area.ToLower()}");
                    tags.Add($"deptos{empleado.Planta.ToLower()}{empleado.Departamento.ToLower()}");
                    tags.Add($"puestos{empleado.Planta.ToLower()}{empleado.Puesto.ToLower()}");
                    tags.Add($"num{empleado.Numero.ToString()}");
                    Nombre = empleado?.ApellidoPaterno + " " + empleado?.ApellidoMaterno + " " + empleado?.Nombre;
                    App.DPreferencias.Nombre = Nombre;
                    // imagen del empleado
                    App.DPreferencias.Avatar = empleado?.Avatar;
                    // Only day and month are compared, so the year is ignored. A 29 February
                    // birthday matches only in leap years.
                    if (empleado.FechaNacimiento.Day == App.Now.Day && empleado.FechaNacimiento.Month == App.Now.Month)
                    {
                        var repm = new CumpleanosRepository();
                        string cadena64 = repm.GetImagen(App.DPreferencias.Planta);
                        // An empty or whitespace string means no image. The row then stays Auto,
                        // and MarginMenu keeps its negative offset. A malformed string makes
                        // FromBase64String throw into the catch below.
                        if (!string.IsNullOrWhiteSpace(cadena64))
                        {
                            byte[] imagen = Convert.FromBase64String(cadena64);
                            // The factory builds a new MemoryStream on every call, so the image
                            // can be reloaded from the captured bytes.
                            Source = ImageSource.FromStream(() => new MemoryStream(imagen));
                            MarginMenu = new Thickness(0, 10, 0, 0);
                            LengthCumpleanios = new GridLength(1, GridUnitType.Star);
                        }
                        else
                        {
                            Source = null;
                        }
                    }
                    else
                    {
                        Source = null;
                    }
                }
                else
                {
                    if (!demo) RevUsuario(expiraContr, bExp);
                    Source = null;
                    tags.Add($"plantas{App.DPreferencias.Planta.ToLower()}");
                    tags.Add($"usuarios{App.DPreferencias.Planta.ToLower()}{App.DPreferencias.Usuario.ToLower()}");
                }
                for (int i = 0; i < tags.Count; i++)
                {
                    // Tags lose _, @, #, ., :, - and spaces after being lowercased. For example
                    // "deptos" + "mx-01" + "ventas norte" becomes "deptosmx01ventasnorte".
                    // Segments are joined without a separator, so different plant/value splits can
                    // produce the same tag.
                    tags[i] = tags[i].Replace("_", string.Empty).Replace("@", string.Empty).Replace("#", string.Empty).Replace(".", string.Empty).Replace(":", string.Empty).Replace("-", string.Empty).Replace(" ", string.Empty);
                }
                // Offsets are scaled against a reference of 800 × 1280. For example, a height of
                // 1920 gives a logo margin of 30 on top and 60 at the bottom.
                MarginLogo = new Thickness(0, (int)App.ScreenHeight * 20 / 1280, 0, (int)App.ScreenHeight * 40 / 1280);
                MarginLetra = new Thickness((int)App.ScreenWidth * 180 / 800, 0,0, 0);
                MarginSombra = new Thickness((int)App.ScreenWidth * 20 / 800, (int)App.ScreenHeight * 35 / 1280, 0, (int)App.ScreenHeight * 50 / 1280);
                // Font sizes scale with screen area. An area of 356748 px² gives a scale of 1, so
                // SizeLetra is 24. At 720 × 1280 the scale is about 2.58, so SizeLetra is about
                // 62.
                double sizeEscala = App.ScreenHeight * App.ScreenWidth / 356748d;
                SizeLetra = sizeEscala * 24;
                SizeLetraNombre = sizeEscala * 14;
                SizeLetraNotificacion = sizeEscala * 15;
                // For a valid non-employee user this reads the name RevUsuario just stored: that
                // method does its lookup and, when every check passes, reaches its assignments
                // without awaiting, so they finish before control returns here. In demo mode
                // RevUsuario is skipped, and the name is whatever the preferences already held.
                Nombre = App.DPreferencias.Nombre;
                Constants.GuardarPreferencias();
                // The tags are replaced before Registrar runs, and they always include "default".
                Constants.SubscriptionTags = tags.ToArray();
                DependencyService.Get<IRegister>().Registrar();
                RegresarCommand = new Command(Regresar);
                ConfOpcion1.Comando = new Command(AbrirOpcion1);
                ConfOpcion2.Comando = new Command(AbrirOpcion2);
                ConfOpcion3.Comando = new Command(AbrirOpcion3);
                ConfOpcion4.Comando = new Command(AbrirOpcion4);
                ConfOpcion5.Comando = new Command(AbrirOpcion5);
                ConfOpcion6.Comando = new Command(AbrirOpcion6);
                ConfOpcion7.Comando = new Command(AbrirOpcion7);
                ConfOpcion8.Comando = new Command(AbrirOpcion8);
                // Options 9 and 10 open the news of the category that their menu parameter names.
                ConfOpcion9.Comando = new Command(() => OpenOpcion(() => new NoticiasCategoria(null, "Opcion1")));
                ConfOpcion10.Comando = new Command(() => OpenOpcion(() => new NoticiasCategoria(null, "Opcion2")));
                ConfOpcion11.Comando = new Command(() => OpenOpcion(() => new Views.Documentos(null, null), true));
                ConfOpcion12.Comando = new Command(() => OpenOpcion(() => new ImagenAntesGPS(), true));
                ConfOpcion13.Comando = new Command(() => OpenOpcion(() => new Views.Auditorias(null, null)));
                EnconstruccionCommand = new Command(Enconstruccion);

                // A hidden option pulls only the next option up by 5. Option 1 being hidden moves
                // nothing, and several hidden options in a row shift only the one after each.
                if (!ConfOpcion2.IsVisible) ConfOpcion3.Margin = new Thickness(0, -5, 0, 0);
                if (!ConfOpcion3.IsVisible) ConfOpcion4.Margin = new Thickness(0, -5, 0, 0);
                if (!ConfOpcion4.IsVisible) ConfOpcion5.Margin = new Thickness(0, -5, 0, 0);
                if (!ConfOpcion5.IsVisible) ConfOpcion6.Margin = new Thickness(0, -5, 0, 0);
                if (!ConfOpcion6.IsVisible) ConfOpcion7.Margin = new Thickness(0, -5, 0, 0);
                if (!ConfOpcion7.IsVisible) ConfOpcion8.Margin = new Thickness(0, -5, 0, 0);
                if (!ConfOpcion8.IsVisible) ConfOpcion9.Margin = new Thickness(0, -5, 0, 0);
                if (!ConfOpcion9.IsVisible) ConfOpcion10.Margin = new Thickness(0, -5, 0, 0);
                if (!ConfOpcion10.IsVisible) ConfOpcion11.Margin = new Thickness(0, -5, 0, 0);
                if (!ConfOpcion11.IsVisible) ConfOpcion12.Margin = new Thickness(0, -5, 0, 0);
                if (!ConfOpcion12.IsVisible) ConfOpcion13.Margin = new Thickness(0, -5, 0, 0);
                // The last option, 13, gets a star row only when it is visible.
                if (ConfOpcion13.IsVisible) ConfOpcion13.Length = new GridLength(1, GridUnitType.Star);

                // This must run after Categoria, Area, Depto and Puesto are set above, because the
                // event, news and survey counts filter on them. An employee-less session counts
                // with those values empty.
                ActualizarMensajesSinLeer();
                IsBusy = false;
            }
            catch (Exception error)
            {
                IsBusy = false;
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// Refreshes the badge counts only for visible options 1, 3, 4, 5 and 6. It identifies the
        /// caller by employee number, or by user name when NumeroEmpleado is 0. It can be called
        /// again after the constructor.
        /// </summary>
        public void ActualizarMensajesSinLeer()
        {
            if (ConfOpcion1.IsVisible)
            {
                var rep = new CitasRepository();
                // new DateTimeOffset(App.Now).DateTime keeps the same clock time but returns it
                // with DateTimeKind.Unspecified. CitasDelDia returns keyed counts, which are
                // summed into the badge.
                var sinLeer = rep.CitasDelDia(App.DPreferencias.Planta, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), new DateTimeOffset(App.Now).DateTime);
                // The count is reset before summing, so repeated calls replace the badge instead
                // of accumulating into it.
                ConfOpcion1.Nuevas = 0;
                foreach (var item in sinLeer) ConfOpcion1.Nuevas += item.Value;
                ConfOpcion1.IsVisibleNuevas = ConfOpcion1.Nuevas > 0;
            }
            if (ConfOpcion3.IsVisible)
            {
                var rep = new EventosClickRepository();
                ConfOpcion3.Nuevas = rep.SinContestar(App.DPreferencias.Planta, App.DPreferencias.Categoria, App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), new DateTimeOffset(App.Now).DateTime);
                ConfOpcion3.IsVisibleNuevas = ConfOpcion3.Nuevas > 0;
            }
            if (ConfOpcion4.IsVisible)
            {
                var rep = new NoticiasRepository();
                ConfOpcion4.Nuevas = rep.SinContestar(App.DPreferencias.Planta, App.DPreferencias.Categoria, App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), new DateTimeOffset(App.Now).DateTime);
                ConfOpcion4.IsVisibleNuevas = ConfOpcion4.Nuevas > 0;
            }
            if (ConfOpcion5.IsVisible)
            {
                var repPlatica = new MensajesRepository();
                var sinLeer = repPlatica.SinLeer(App.DPreferencias.Planta, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString());
                ConfOpcion5.Nuevas = 0;
                foreach (var item in sinLeer) ConfOpcion5.Nuevas += item.Value;
                ConfOpcion5.IsVisibleNuevas = ConfOpcion5.Nuevas > 0;
            }
            if (ConfOpcion6.IsVisible)
            {
                var rep = new EncuestasRepository();
                // Surveys take NumeroEmpleado directly and do not fall back to the user name like
                // the other counts do.
                ConfOpcion6.Nuevas = rep.SinContestar(App.DPreferencias.Planta, App.DPreferencias.Categoria, App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto, new DateTimeOffset(App.Now).DateTime, App.DPreferencias.NumeroEmpleado);
                ConfOpcion6.IsVisibleNuevas = ConfOpcion6.Nuevas > 0;
            }
        }
        /// <summary>
        /// The checks run in this order: password status, then employee status, then expiry. Any
        /// non-zero status means inactive. The first failure shows an alert and returns to login.
        /// </summary>
        private async void RevConexionEmpleado(int expiraContr, Empleado empleado, bool bExp)
        {
            if (empleado.EstatusPassword != 0)
            {
                await Application.Current.MainPage.DisplayAlert("Alto", "Usuario ya no se encuentra activo.", "ok");
                Salir();
                return;
            }
            if (empleado.EstatusEmpleado != 0)
            {
                await Application.Current.MainPage.DisplayAlert("Alto", "El empleado ya no se encuentra activo.", "ok");
                Salir();
                return;
            }
            if (bExp)
            {
                // UltimaActualizacionPwd keeps its time of day and is compared with midnight
                // today. A password changed exactly expiraContr days ago expires today only if it
                // was stored at midnight; any later time pushes expiry to tomorrow. With 90 days,
                // a password changed 91 days ago is always expired.
                DateTime fechaRenovacion = empleado.UltimaActualizacionPwd.AddDays(expiraContr);
                if (fechaRenovacion <= App.Now.Date)
                {
                    await Application.Current.MainPage.DisplayAlert("Alto", "Se requiere renovar password.", "ok");
                    Salir();
                    return;
                }
            }
        }
        /// <summary>
        /// A missing record, or one with a null Clave, counts as a deleted user. The name and
        /// avatar are copied only when every check passes.
        /// </summary>
        private async void RevUsuario(int expiraContr, bool bExp)
        {
            var usuario = new UsuariosRepository().GetUsuario(App.DPreferencias.Planta, App.DPreferencias.Usuario);
            if (usuario == null || usuario.Clave == null)
            {
                await Application.Current.MainPage.DisplayAlert("Alto", "Usuario ya no existe.", "ok");
                Salir();
                return;
            }
            if (usuario.EstatusPassword != 0)
            {
                await Application.Current.MainPage.DisplayAlert("Alto", "Usuario ya no se encuentra activo.", "ok");
                Salir();
                return;
            }
            if (bExp)
            {
                DateTime fechaRenovacion = usuario.UltimaActualizacionPwd.AddDays(expiraContr);
                if (fechaRenovacion <= App.Now.Date)
                {
                    await Application.Current.MainPage.DisplayAlert("Alto", "Se requiere renovar password.", "ok");
                    Salir();
                    return;
                }
            }
            App.DPreferencias.Nombre = usuario.Nombre;
            App.DPreferencias.Avatar = usuario.Avatar;
        }

        /// <summary>
        /// Logs out only when the user confirms.
        /// </summary>
        private async void Regresar()
        {
            try
            {
                bool rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea cerrar sesión?", "Si", "No");
                if (rslt)
                {
                    Salir();
                }
            }
            catch (Exception error)
            {
                IsBusy = false;
                Constants.GetError(error);
            }
        }
        /// <summary>
        /// Unregisters push notifications and replaces MainPage with a new Login prefilled with the
        /// current user name, which discards the menu.
        /// </summary>
        private void Salir()
        {
            IsBusy = true;
            DependencyService.Get<IRegister>().UnRegistrar();
            string username = App.DPreferencias.Usuario;
            var vmLogin = new LoginVM { Username = username };
            Application.Current.MainPage = new Login(false) { BindingContext = vmLogin };
            IsBusy = false;
        }
        private void AbrirOpcion1()
        {
            OpenOpcion1();
        }
        private void AbrirOpcion2()
        {
            OpenOpcion2(null);
        }
        private void AbrirOpcion3()
        {
            OpenOpcion3(null);
        }
        public void AbrirOpcion4()
        {
            OpenOpcion4(null);
        }
        public void AbrirOpcion5()
        {
            OpenOpcion5(null);
        }
        public void AbrirOpcion6()
        {
            OpenOpcion6(null);
        }
        public void AbrirOpcion7()
        {
            OpenOpcion7();
        }
        public void AbrirOpcion8()
        {
            OpenOpcion8();
        }
        public async void OpenOpcion1()
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();
                // abrir pagina calendario
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 0)
                {
                    EnablesBoton = false;
                    IsBusy = true;
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (App.DPreferencias.NumeroEmpleado != 0)
                        {
                            var citas = new Citas();
                            await Application.Current.MainPage.Navigation.PushModalAsync(citas);
                        }
                        else
                        {
                            // A non-employee gets the calendar with an author built from saved
                            // preferences, with Tipo "U". The avatar bytes are read each time the
                            // image source opens a stream.
                            var usuario = new ExtAuthor
                            {
                                ProfileImageSource = ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Avatar)),
                                Clave = App.DPreferencias.Usuario,
                                Name = App.DPreferencias.Nombre,
                                Tipo = "U"
                            };
                            var calendario = new Calendario(usuario);
                            await Application.Current.MainPage.Navigation.PushModalAsync(calendario);
                        }
                        EnablesBoton = true;
                        IsBusy = false;
                    });
                }
            }
            catch (Exception error)
            {
                IsBusy = false;
                Constants.GetError(error);
            }
        }
        /// <summary>
        /// Menu taps pass null for id.
        /// </summary>
        public async void OpenOpcion2(string id)
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 0)
                {
                    // abrir pagina vacantes
                    EnablesBoton = false;
                    IsBusy = true;
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var vacantes = new Vacantes(id);
                        await Application.Current.MainPage.Navigation.PushModalAsync(vacantes);
                        EnablesBoton = true;
                        IsBusy = false;
                    });
                }
            }
            catch (Exception error)
            {
                IsBusy = false;
                Constants.GetError(error);
            }
        }
        public async void OpenOpcion3(string id)
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 0)
                {
                    // abrir pagina eventos
                    EnablesBoton = false;
                    IsBusy = true;
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var eventos = new Eventos(id);
                        await Application.Current.MainPage.Navigation.PushModalAsync(eventos);
                        EnablesBoton = true;
                        IsBusy = false;
                    });
                }
            }
            catch (Exception error)
            {
                IsBusy = false;
                Constants.GetError(error);
            }
        }
        public async void OpenOpcion4(string id)
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 0)
                {
                    // abrir pagina noticias
                    EnablesBoton = false;
                    IsBusy = true;
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var noticias = new Noticias(id, false);
                        await Application.Current.MainPage.Navigation.PushModalAsync(noticias);
                        EnablesBoton = true;
                        IsBusy = false;
                    });
                }
            }
            catch (Exception error)
            {
                IsBusy = false;
                Constants.GetError(error);
            }
        }
        public async void OpenOpcion5(string id)
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 0)
                {
                    // abrir pagina platica
                    EnablesBoton = false;
                    IsBusy = true;
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var platica = new Chat(id);
                        await Application.Current.MainPage.Navigation.PushModalAsync(platica);
                        EnablesBoton = true;
                        IsBusy = false;
                    });
                }
            }
            catch (Exception error)
            {
                IsBusy = false;
                Constants.GetError(error);
            }
        }
        public async void OpenOpcion6(string id)
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 0)
                {
                    // abrir pagina encuestas
                    EnablesBoton = false;
                    IsBusy = true;
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var encuestas = new Encuestas(id);
                        await Application.Current.MainPage.Navigation.PushModalAsync(encuestas);
                        EnablesBoton = true;
                        IsBusy = false;
                    });
                }
            }
            catch (Exception error)
            {
                IsBusy = false;
                Constants.GetError(error);
            }
        }
        public async void OpenOpcion7()
        {
            try
            {
                // This option is for employees only, and the check runs before the connection
                // check.
                if (App.DPreferencias.NumeroEmpleado == 0)
                {
                    await Application.Current.MainPage.DisplayAlert("Mensaje", "Opción solo disponible para empleados.", "ok");
                    return;
                }
                Conexion.RevisarConexion();
                GC.Collect();
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 0)
                {
                    EnablesBoton = false;
                    IsBusy = true;
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var sugerencias = new Sugerencias();
                        await Application.Current.MainPage.Navigation.PushModalAsync(sugerencias);
                        EnablesBoton = true;
                        IsBusy = false;
                    });
                }
            }
            catch (Exception error)
            {
                IsBusy = false;
                Constants.GetError(error);
            }
        }
        public async void OpenOpcion8()
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 0)
                {
                    // abrir pagina temperaturas
                    EnablesBoton = false;
                    IsBusy = true;
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var temperaturas = new Temperaturas();
                        await Application.Current.MainPage.Navigation.PushModalAsync(temperaturas);
                        EnablesBoton = true;
                        IsBusy = false;
                    });
                }
            }
            catch (Exception error)
            {
                IsBusy = false;
                Constants.GetError(error);
            }
        }
        /// <summary>
        /// Options 9 to 13 open their page as OpenOpcion4 and OpenOpcion8 do; an option for
        /// employees only answers a plain user as OpenOpcion7 does.
        /// </summary>
        private async void OpenOpcion(Func<Page> pagina, bool soloEmpleados = false)
        {
            try
            {
                if (soloEmpleados && App.DPreferencias.NumeroEmpleado == 0)
                {
                    await Application.Current.MainPage.DisplayAlert("Mensaje", "Opción solo disponible para empleados.", "ok");
                    return;
                }
                Conexion.RevisarConexion();
                GC.Collect();
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 0)
                {
                    EnablesBoton = false;
                    IsBusy = true;
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.Navigation.PushModalAsync(pagina());
                        EnablesBoton = true;
                        IsBusy = false;
                    });
                }
            }
            catch (Exception error)
            {
                IsBusy = false;
                Constants.GetError(error);
            }
        }
        private async void Enconstruccion()
        {
            try
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "Opción en construcción", "ok");
            }
            catch (Exception error)
            {
                IsBusy = false;
                Constants.GetError(error);
            }
        }
        public bool EnablesBoton
        {
            get
            {
                return enablesBoton;
            }
            set
            {
                if (enablesBoton == value) return;
                enablesBoton = value;
                OnPropertyChanged("EnablesBoton");
            }
        }
        public string Nombre
        {
            get
            {
                return nombre;
            }
            set
            {
                if (nombre == value) return;
                nombre = value;
                OnPropertyChanged("Nombre");
            }
        }
        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                if (version == value) return;
                version = value;
                OnPropertyChanged("Version");
            }
        }
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                // Unlike EnablesBoton, Nombre and Version, this setter raises a change even when
                // the value is the same.
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        #region Foto empleado cumpleaños

        private ImageSource source;

        public ImageSource Source
        {
            get => source;
            set
            {
                source = value;
                OnPropertyChanged("Source");
            }
        }

        private Thickness marginMenu;

        public Thickness MarginMenu
        {
            get => marginMenu;
            set
            {
                marginMenu = value;
                OnPropertyChanged("MarginMenu");
            }
        }

        private Thickness marginSombra;

        public Thickness MarginSombra
        {
            get => marginSombra;
            set
            {
                marginSombra = value;
                OnPropertyChanged("MarginSombra");
            }
        }

        private Thickness marginLetra;

        public Thickness MarginLetra
        {
            get => marginLetra;
            set
            {
                marginLetra = value;
                OnPropertyChanged("MarginLetra");
            }
        }

        private Thickness marginLogo;

        public Thickness MarginLogo
        {
            get => marginLogo;
            set
            {
                marginLogo = value;
                OnPropertyChanged("MarginLogo");
            }
        }

        private double sizeLetra;
        public double SizeLetra
        {
            get => sizeLetra;
            set
            {
                sizeLetra = value;
                OnPropertyChanged("SizeLetra");
            }
        }

        private double sizeLetraNombre;
        public double SizeLetraNombre
        {
            get => sizeLetraNombre;
            set
            {
                sizeLetraNombre = value;
                OnPropertyChanged("SizeLetraNombre");
            }
        }

        private double sizeLetraNotificacion;
        public double SizeLetraNotificacion
        {
            get => sizeLetraNotificacion;
            set
            {
                sizeLetraNotificacion = value;
                OnPropertyChanged("SizeLetraNotificacion");
            }
        }

        /// <summary>
        /// Stays Auto unless a birthday image is loaded.
        /// </summary>
        private GridLength lengthCumpleanios = new GridLength(1, GridUnitType.Auto);


        public GridLength LengthCumpleanios
        {
            get => lengthCumpleanios;
            set
            {
                lengthCumpleanios = value;
                OnPropertyChanged("LengthCumpleanios");
            }
        }

        public Command RegresarCommand { get; set; }
        public Command EnconstruccionCommand { get; set; }

        /// <summary>
        /// Property initializers run before the constructor body, so the visibility and margin
        /// logic there always finds these options built.
        /// </summary>
        public OpcionConfig ConfOpcion1 { get; set; } = new OpcionConfig("Citas", "P");
        public OpcionConfig ConfOpcion2 { get; set; } = new OpcionConfig("Vacantes", "P");
        public OpcionConfig ConfOpcion3 { get; set; } = new OpcionConfig("Eventos", "P");
        public OpcionConfig ConfOpcion4 { get; set; } = new OpcionConfig("Noticias", "P");
        public OpcionConfig ConfOpcion5 { get; set; } = new OpcionConfig("Chat", "P");
        public OpcionConfig ConfOpcion6 { get; set; } = new OpcionConfig("Encuestas", "P");
        public OpcionConfig ConfOpcion7 { get; set; } = new OpcionConfig("Sugerencias", "P");
        public OpcionConfig ConfOpcion8 { get; set; } = new OpcionConfig("Temperatura", "P");
        public OpcionConfig ConfOpcion9 { get; set; } = new OpcionConfig("Opcion1", "P");
        public OpcionConfig ConfOpcion10 { get; set; } = new OpcionConfig("Opcion2", "P");
        public OpcionConfig ConfOpcion11 { get; set; } = new OpcionConfig("Documentos", "P");
        public OpcionConfig ConfOpcion12 { get; set; } = new OpcionConfig("Transporte", "P");
        public OpcionConfig ConfOpcion13 { get; set; } = new OpcionConfig("Auditorias", "P");
        #endregion
    }
}
