/*
 * A bindable main-menu tile. The constructor sets the name and, for parameter-driven tiles, looks
 * up the plant parameter once. The command, margin, row height and new-item badge are set from
 * outside afterwards, and each notifies on change.
 */
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// One tile of the main menu. With tipo "P" the plant's parameter "Menu"/nombre configures it:
    /// the tile shows only when that parameter exists, under its Descripcion.
    /// </summary>
    public class OpcionConfig : NotifyPropertyChangedBase
    {
        Command comando;
        bool isVisible;
        string nombre;
        Thickness margin;
        /// <summary>
        /// Length starts at GridLength.Auto, so the row sizes to its content until a length is set.
        /// </summary>
        GridLength length = GridLength.Auto;
        int nuevas;
        bool isVisibleNuevas;

        public OpcionConfig(string nombre, string tipo)
        {
            Nombre = nombre;
            // For any tipo other than "P", IsVisible keeps its default false and the given name
            // stays, so the tile is hidden unless IsVisible is set afterwards.
            if (tipo == "P")
            {
                // This reads App.DPreferencias.Planta synchronously, so the preferences must be
                // loaded before any tile is built.
                Parametro parametro = new ParametrosRepository().GetParametro(App.DPreferencias.Planta, "Menu", nombre);
                // A row that comes back with a null Codigo counts as missing, so the tile stays
                // hidden.
                IsVisible = parametro != null && parametro.Codigo != null;
                if (IsVisible) Nombre = parametro.Descripcion;
            }
        }

        public Command Comando { get => comando; set { comando = value; OnPropertyChanged(); } }
        public bool IsVisible { get => isVisible; set { isVisible = value; OnPropertyChanged(); } }
        public string Nombre { get => nombre; set { nombre = value; OnPropertyChanged(); } }
        public Thickness Margin { get => margin; set { margin = value; OnPropertyChanged(); } }
        public GridLength Length { get => length; set { length = value; OnPropertyChanged(); } }
        public int Nuevas { get => nuevas; set { nuevas = value; OnPropertyChanged(); } }
        public bool IsVisibleNuevas { get => isVisibleNuevas; set { isVisibleNuevas = value; OnPropertyChanged(); } }
    }
}
