/*
 * A bindable rating row in which every setter notifies. Total is stored, not computed: with Bueno
 * 3, Regular 1 and Malo 2 it stays at whatever was assigned, not 6.
 */
using Telerik.XamarinForms.Common;

namespace BrideLio.Portable
{
    /// <summary>
    /// A rating row of an event or picture: who rated and how.
    /// </summary>
    public class EventoVistas : NotifyPropertyChangedBase
    {
        int vista;
        bool isVisibleTitulo;
        int bueno;
        int regular;
        int malo;
        int total;

        /// <summary>
        /// Vista is a plain int with no range check.
        /// </summary>
        public int Vista { get => vista; set { vista = value; OnPropertyChanged(); } }
        public bool IsVisibleTitulo { get => isVisibleTitulo; set { isVisibleTitulo = value; OnPropertyChanged(); } }
        public int Bueno { get => bueno; set { bueno = value; OnPropertyChanged(); } }
        public int Regular { get => regular; set { regular = value; OnPropertyChanged(); } }
        public int Malo { get => malo; set { malo = value; OnPropertyChanged(); } }
        public int Total { get => total; set { total = value; OnPropertyChanged(); } }
    }
}
