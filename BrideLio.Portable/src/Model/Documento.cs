/*
 * A bindable document row. Each setter stores the value and raises a change notification on every
 * assignment, even when the value has not changed. The flags and the text colour marked JsonIgnore
 * are display state. Newtonsoft.Json neither reads them from a reply nor writes them out.
 */
using System;
using Newtonsoft.Json;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// A document an employee requested or received.
    /// </summary>
    public class Documento : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Backing fields. Writing to them directly skips the change notification, so bound views
        /// do not refresh.
        /// </summary>
        string planta;
        decimal numero;
        string clave;
        string descripcion;
        string comentario;
        string nombre;
        EstatusDocumento estatus;
        DateTime fecha;
        string url;
        bool isVisibleBorrar;
        bool isVisibleVer;
        Color colorTexto;

        public string Planta { get => planta; set { planta = value; OnPropertyChanged(); } }
        public decimal Numero { get => numero; set { numero = value; OnPropertyChanged(); } }
        public string Clave { get => clave; set { clave = value; OnPropertyChanged(); } }
        public string Descripcion { get => descripcion; set { descripcion = value; OnPropertyChanged(); } }
        public string Comentario { get => comentario; set { comentario = value; OnPropertyChanged(); } }
        public string Nombre { get => nombre; set { nombre = value; OnPropertyChanged(); } }
        public EstatusDocumento Estatus { get => estatus; set { estatus = value; OnPropertyChanged(); } }
        public DateTime Fecha { get => fecha; set { fecha = value; OnPropertyChanged(); } }
        public string Url { get => url; set { url = value; OnPropertyChanged(); } }
        /// <summary>
        /// After deserializing, IsVisibleBorrar, IsVisibleVer and ColorTexto hold their defaults
        /// until client code sets them.
        /// </summary>
        [JsonIgnore]
        public bool IsVisibleBorrar { get => isVisibleBorrar; set { isVisibleBorrar = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public bool IsVisibleVer { get => isVisibleVer; set { isVisibleVer = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color ColorTexto { get => colorTexto; set { colorTexto = value; OnPropertyChanged(); } }
    }
}
