using System.Collections.ObjectModel;
using Telerik.XamarinForms.Common;

namespace BrideLio.Portable
{
    /// <summary>
    /// One tab of a tab view: its header and the items it lists.
    /// </summary>
    public class ItemTab : NotifyPropertyChangedBase
    {
        string headerText;
        ObservableCollection<object> datos;
        object seleccion;

        public string HeaderText { get => headerText; set { headerText = value; OnPropertyChanged(); } }
        public ObservableCollection<object> Datos { get => datos; set { datos = value; OnPropertyChanged(); } }
        public object Seleccion { get => seleccion; set { seleccion = value; OnPropertyChanged(); } }
    }
}
