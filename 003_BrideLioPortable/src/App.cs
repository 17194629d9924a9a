using System;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// The application. So far only the statics that the data layer reads; the start (database,
    /// resources, screen size, MainPage) is added with the pages.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The "empresa" key of every request, from the resource "Empresa".
        /// </summary>
        public static string Empresa { get; set; }

        public static DateTime Now { get; set; } = DateTime.Now;

        /// <summary>
        /// The local preferences row (DDatabase); Constants.GuardarPreferencias saves it.
        /// </summary>
        public static Preferencias DPreferencias { get; set; } = new Preferencias();

        public static ResourceDictionary Diccionario { get; set; }
    }
}
