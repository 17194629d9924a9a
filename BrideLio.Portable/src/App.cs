using System;
using System.IO;
using System.Linq;
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// The application: opens the local preferences, merges the styles, reads the screen and the
    /// server clock, and shows the login page.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The "empresa" key of every request, from the resource "Empresa".
        /// </summary>
        public static string Empresa { get; set; }

        /// <summary>
        /// The Android package name, from the resource "Pakcage"; FileHelper's FileProvider prefix.
        /// </summary>
        public static string Pakcage { get; set; }

        /// <summary>
        /// The web service's clock once VersionApp/Now has given its offset, else the device's.
        /// </summary>
        public static DateTime Now => DPreferencias.SetOffset ? DateTime.UtcNow.AddMinutes(DPreferencias.OffSet) : DateTime.Now;

        /// <summary>
        /// The local preferences row (DDatabase); Constants.GuardarPreferencias saves it.
        /// </summary>
        public static Preferencias DPreferencias { get; set; } = new Preferencias();

        /// <summary>
        /// The application's resources, Styles and Styles2 merged in; SetColores writes the
        /// plant's colours into it.
        /// </summary>
        public static ResourceDictionary Diccionario { get; set; }

        /// <summary>
        /// Screen size in device-independent units; ScreenWidthPixels is the width in pixels.
        /// </summary>
        public static double ScreenHeight { get; set; }
        public static double ScreenWidth { get; set; }
        public static int ScreenWidthPixels { get; set; }

        public App()
        {
            Constants.BaseDatos = new DDatabase(Path.Combine(FileSystem.AppDataDirectory, "BrideLio.db3"));
            DPreferencias = Constants.BaseDatos.GetItemsAsync().Result.FirstOrDefault() ?? new Preferencias();

            Resources.MergedDictionaries.Add(new Styles());
            Resources.MergedDictionaries.Add(new Styles2());
            Diccionario = Resources;
            Empresa = Diccionario["Empresa"].ToString();
            Pakcage = Diccionario["Pakcage"].ToString();

            TelerikLocalizationManager.Manager = new CustomTelerikLocalizationManager();

            var pantalla = DeviceDisplay.MainDisplayInfo;
            ScreenHeight = pantalla.Height / pantalla.Density;
            ScreenWidth = pantalla.Width / pantalla.Density;
            ScreenWidthPixels = (int)pantalla.Width;

            try
            {
                new VersionAppRepository().Now();
            }
            catch (Exception)
            {
                // Without the web service the device clock stands in until the next start.
            }

            MainPage = new Login();
        }
    }
}
