/*
 * A bindable suggestion or complaint. The comment, its reply and the employee's plant, area,
 * category, department and job come through JSON. Every setter raises PropertyChanged, so a bound
 * list updates the entry in place. Only the three colours are JsonIgnore and exist just on the
 * client.
 */
using System;
using Newtonsoft.Json;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// A suggestion or complaint of an employee and the reply to it.
    /// </summary>
    public class Sugerencia : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Backing fields are written only through their properties, so each change notifies.
        /// </summary>
        int iD;
        int no;
        string comentario;
        string respuesta;
        string tRespuesta;
        DateTime fechaCaptura;
        TipoSugerencia tipo;
        string area;
        string categoria;
        string departamento;
        string planta;
        string puesto;
        /// <summary>
        /// The employee number is an int here. Postulante and Preferencias hold it as a double and
        /// Respuesta as a string, so a value copied between them must be converted.
        /// </summary>
        int numeroEmpleado;
        Color tColor;
        Color tColor2;
        Color bColor;

        public int ID { get => iD; set { iD = value; OnPropertyChanged(); } }
        public int No { get => no; set { no = value; OnPropertyChanged(); } }
        public string Comentario { get => comentario; set { comentario = value; OnPropertyChanged(); } }
        /// <summary>
        /// Respuesta and TRespuesta are two separate strings, and nothing here derives one from the
        /// other.
        /// </summary>
        public string Respuesta { get => respuesta; set { respuesta = value; OnPropertyChanged(); } }
        public string TRespuesta { get => tRespuesta; set { tRespuesta = value; OnPropertyChanged(); } }
        public DateTime FechaCaptura { get => fechaCaptura; set { fechaCaptura = value; OnPropertyChanged(); } }
        /// <summary>
        /// Tipo is the TipoSugerencia enum. Json.NET reads it from its number or its name and, by
        /// default, writes it as a number.
        /// </summary>
        public TipoSugerencia Tipo { get => tipo; set { tipo = value; OnPropertyChanged(); } }
        public string Area { get => area; set { area = value; OnPropertyChanged(); } }
        public string Categoria { get => categoria; set { categoria = value; OnPropertyChanged(); } }
        public string Departamento { get => departamento; set { departamento = value; OnPropertyChanged(); } }
        public string Planta { get => planta; set { planta = value; OnPropertyChanged(); } }
        public string Puesto { get => puesto; set { puesto = value; OnPropertyChanged(); } }
        public int NumeroEmpleado { get => numeroEmpleado; set { numeroEmpleado = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color TColor { get => tColor; set { tColor = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color TColor2 { get => tColor2; set { tColor2 = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color BColor { get => bColor; set { bColor = value; OnPropertyChanged(); } }
    }
}
