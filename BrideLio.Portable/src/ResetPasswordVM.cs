/*
 * View model for a password-change screen. It exposes logo images, two password entries, a busy
 * flag, a title, font sizes scaled to the screen, and two commands. The constructor records this
 * screen as the last option in the saved preferences, clears the login flag, and saves. Cambio
 * checks the entries and the password rules, writes the encrypted password to an employee or a
 * user record, updates the preferences and moves to the menu page. Close goes back to the login
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Plugin.Connectivity;

using Xamarin.Forms;
using Telerik.XamarinForms.Input;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Telerik.XamarinForms.Common;


using System.Net.Http;
namespace BrideLio.Portable
{
    public class ResetPasswordVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Each read builds a new ImageSource, and its stream factory wraps the byte array held in
        /// the preferences at the time the stream is opened.
        /// </summary>
        public ImageSource SourceLogo { get => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.LogoBlanco)); }
        public ImageSource SourceRegresar { get => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar)); }

        private string password;
        public string Password
        {
            get => password; set
            {
                // Unchanged values raise no notification, whereas IsBusy, Titulo, SButon and
                // STexto notify on every set.
                if (password == value) return;
                password = value;
                this.OnPropertyChanged("Password");
            }
        }
        private string password2;
        public string Password2
        {
            get => password2; set
            {
                if (password2 == value) return;
                password2 = value;
                this.OnPropertyChanged("Password2");
            }
        }
        /// <summary>
        /// Starts true so the view shows busy until the constructor ends; both the success and the
        /// catch path of the constructor set it back to false.
        /// </summary>
        private bool isBusy = true;
        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; OnPropertyChanged("IsBusy"); }
        }

        private string titulo;
        public string Titulo
        {
            get { return titulo; }
            set
            {
                titulo = value;
                OnPropertyChanged("Titulo");
            }
        }

        public Command CambioCommand { get; set; }
        public Command CloseCommand { get; set; }

        private double sButon;
        public double SButon
        {
            get => sButon; set
            {
                sButon = value;
                this.OnPropertyChanged("SButon");
            }
        }
        private double sTexto;
        public double STexto
        {
            get => sTexto; set
            {
                sTexto = value;
                this.OnPropertyChanged("STexto");
            }
        }


        public ResetPasswordVM(string nombre)
        {
            try
            {
                // Preferences are saved twice: once after recording this screen as UOpcion, and
                // again after Login is set to false.
                App.DPreferencias.UOpcion = nameof(ResetPasswordVM);
                Constants.GuardarPreferencias();
                this.Titulo = nombre;
                App.DPreferencias.Login = false;
                Constants.GuardarPreferencias();
                this.CambioCommand = new Command(this.Cambio);
                this.CloseCommand = new Command(this.Close);
                // Scale factor from screen area, clamped to 0.75..1.6. For 800x360, 288000/288000
                // = 1, giving SButon 18 and STexto 20. For 1920x1080 the ratio is 7.2, clamped to
                // 1.6, giving 28.8 and 32. For 480x320 it is about 0.53, raised to 0.75, giving
                // 13.5 and 15.
                double rel = App.ScreenHeight * App.ScreenWidth / 288000;
                if (rel < 0.75) rel = 0.75;
                if (rel > 1.6) rel = 1.6;
                SButon = 18 * rel;
                STexto = 20 * rel;
                IsBusy = false;

            }
            catch (Exception ex)
            {
                IsBusy = false;
                Constants.GetError(ex);
            }

        }
        private void Cambio()
        {
            try
            {
                IsBusy = true;
                // Checks run in order: blank, then mismatch, then plant rules. Each failure shows
                // an alert, clears IsBusy and returns before anything is written. An empty
                // Password2 with a filled Password fails as a mismatch.
                if (string.IsNullOrWhiteSpace(Password))
                {
                    App.Current.MainPage.DisplayAlert("Alto", "Contraseña no se permite dejar en blanco.", "ok");
                    IsBusy = false;
                    return;
                }
                if (Password != Password2)
                {
                    App.Current.MainPage.DisplayAlert("Alto", "Contraseñas son diferentes.", "ok");
                    IsBusy = false;
                    return;
                }

                // The repository returns one result per rule for the plant in the preferences. Any
                // result whose EsValido is false blocks the change.
                List<SeguridadContrasena> seguridadContrasenas = new SeguridadContrasenaRepository().ValidarContrasenaAgregarOModificar(App.DPreferencias.Planta,
                    this.password);
                List<SeguridadContrasena> seguridadContrasenasInvalidas = seguridadContrasenas.Where(s => !s.EsValido).ToList();
                if (seguridadContrasenasInvalidas.Count > 0)
                {
                    // The alert lists the causes of the rules that failed.
                    string causas = string.Join(Environment.NewLine, seguridadContrasenasInvalidas.Select(s => s.Causa));
                    App.Current.MainPage.DisplayAlert("Alto", causas, "ok");
                    IsBusy = false;
                    return;
                }

                //Actualizando la clave
                if (App.DPreferencias.NumeroEmpleado != 0)
                {
                    // Taken when the preferences hold a nonzero NumeroEmpleado. Otherwise the user
                    // record is found by plant and user name.
                    EmpleadosRepository emprep = new EmpleadosRepository();
                    Empleado emp = emprep.GetEmpleado(App.DPreferencias.NumeroEmpleado);
                    emp.EstatusPassword = EstatusPassword.Activo;
                   
                    // Marks the password active, stores the Encripta output and stamps App.Now
                    // before the record is saved back through the repository.
                    emp.Password = Encrypt.Encripta(this.Password);
                    emp.UltimaActualizacionPwd = App.Now;
                    emprep.ActualizarEmpleado(emp);
                }
                else
                {
                    UsuariosRepository userep = new UsuariosRepository();
                    Usuario user = userep.GetUsuario(App.DPreferencias.Planta, App.DPreferencias.Usuario);
                    user.EstatusPassword = EstatusPassword.Activo;
                 
                    user.Password = Encrypt.Encripta(this.Password);
                    user.UltimaActualizacionPwd = App.Now;
                    userep.ActualizarUsuario(user);
                }
          
                
                // The same encrypted form is kept in the preferences, and the review date keeps
                // only the date part of App.Now.
                App.DPreferencias.Password = Encrypt.Encripta(this.Password);
                App.DPreferencias.FechaRevPassword = App.Now.Date;


                // Preferences are saved before the main page is replaced, so the new password and
                // review date persist even if the menu page fails.
                Constants.GuardarPreferencias();
                App.Current.MainPage = new MenuAnterior(true, false);
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Any exception clears IsBusy and is passed to Constants.GetError, so the screen
                // stays usable.
                IsBusy = false;
                Constants.GetError(ex);
            }
        }
        private void Close()
        {
            try
            {
                // Replaces the main page directly. IsBusy is only reset here if constructing the
                // login page throws.
                App.Current.MainPage = new Login(true);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Constants.GetError(ex);
            }
        }
    }
}
