using System;
using System.Collections.Generic;
using LansaNo.Xamarin.Essentials.Tools;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// Shared settings and helpers of the app.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The local database of the preferences; App opens it at start.
        /// </summary>
        public static DDatabase BaseDatos { get; set; }

        /// <summary>
        /// The push hub (parameters notifica/Connection and notifica/HubName) and the tags the
        /// device registers with.
        /// </summary>
        public static string ListenConnectionString { get; set; }
        public static string NotificationHubName { get; set; }
        public static string[] SubscriptionTags { get; set; }

        /// <summary>
        /// Stores App.DPreferencias: the first save inserts the row and gives it its ID, later
        /// saves update it.
        /// </summary>
        public static void GuardarPreferencias()
        {
            BaseDatos.SaveItemAsync(App.DPreferencias).Wait();
        }

        /// <summary>
        /// Shows the error to the user.
        /// </summary>
        public static void GetError(this Exception ex)
        {
            Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Error", ex.Message, "ok"));
        }

        /// <summary>
        /// Applies the plant's theme: each "Colores" parameter (Codigo a ColorTema key, Parametro1
        /// the colour) replaces that resource, and each "Logos" parameter (Codigo LogoBlanco or
        /// Regresar, Parametro1 the container, Parametro2 the file) loads that image.
        /// </summary>
        public static void SetColores()
        {
            var parametros = new ParametrosRepository();
            foreach (Parametro color in parametros.GetParametro(App.DPreferencias.Planta, "Colores") ?? new List<Parametro>())
                App.Diccionario[color.Codigo] = color.Parametro1.ToColor();

            var imagenes = new ImgRepository();
            foreach (Parametro logo in parametros.GetParametro(App.DPreferencias.Planta, "Logos") ?? new List<Parametro>())
            {
                byte[] imagen = Convert.FromBase64String(imagenes.GetImagen(logo.Parametro1, logo.Parametro2));
                if (logo.Codigo == "LogoBlanco") App.DPreferencias.LogoBlanco = imagen;
                if (logo.Codigo == "Regresar") App.DPreferencias.Regresar = imagen;
            }
            GuardarPreferencias();
        }
    }
}
