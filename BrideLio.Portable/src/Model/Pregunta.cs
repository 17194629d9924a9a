/*
 * A bindable survey question that also holds the answer being typed. The server fields (ID,
 * survey, plant, text, number) arrive through JSON. Flags choose whether an open text box or up to
 * four choice boxes are shown and whether they can be edited. Each setter raises PropertyChanged,
 * so a bound view follows every flag or answer change at once. Only the three colours are
 * JsonIgnore; the answers, visibility flags and option texts serialize with the rest.
 */
using Newtonsoft.Json;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// A question of a survey, open or multiple choice, with the answer being typed.
    /// </summary>
    public class Pregunta : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Backing fields are written only through their properties, so each change notifies.
        /// </summary>
        int iD;
        int iDEncuesta;
        string planta;
        string descripcion;
        int numeroPregunta;
        int no;
        Color tColor;
        Color tColor2;
        Color bColor;
        bool isEnabled;
        bool isReadOnly;
        bool esRespuestaAbierta;
        bool esRespuestaMultiple;
        string respuestaAbierta;
        bool respuestaMultiple1;
        bool respuestaMultiple2;
        bool respuestaMultiple3;
        bool respuestaMultiple4;
        bool visibleMultiple1;
        bool visibleMultiple2;
        bool visibleMultiple3;
        bool visibleMultiple4;
        string descripcionMultiple1;
        string descripcionMultiple2;
        string descripcionMultiple3;
        string descripcionMultiple4;

        public int ID { get => iD; set { iD = value; OnPropertyChanged(); } }
        public int IDEncuesta { get => iDEncuesta; set { iDEncuesta = value; OnPropertyChanged(); } }
        public string Planta { get => planta; set { planta = value; OnPropertyChanged(); } }
        public string Descripcion { get => descripcion; set { descripcion = value; OnPropertyChanged(); } }
        public int NumeroPregunta { get => numeroPregunta; set { numeroPregunta = value; OnPropertyChanged(); } }
        /// <summary>
        /// No and NumeroPregunta are separate values, and nothing here keeps them in step.
        /// </summary>
        public int No { get => no; set { no = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color TColor { get => tColor; set { tColor = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color TColor2 { get => tColor2; set { tColor2 = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color BColor { get => bColor; set { bColor = value; OnPropertyChanged(); } }
        /// <summary>
        /// IsEnabled and IsReadOnly are independent; setting one leaves the other as it was.
        /// </summary>
        public bool IsEnabled { get => isEnabled; set { isEnabled = value; OnPropertyChanged(); } }
        public bool IsReadOnly { get => isReadOnly; set { isReadOnly = value; OnPropertyChanged(); } }
        /// <summary>
        /// EsRespuestaAbierta and EsRespuestaMultiple are two booleans, not one choice. Nothing
        /// here stops both from being true or both from being false, so code that reads them must
        /// cope with any combination.
        /// </summary>
        public bool EsRespuestaAbierta { get => esRespuestaAbierta; set { esRespuestaAbierta = value; OnPropertyChanged(); } }
        public bool EsRespuestaMultiple { get => esRespuestaMultiple; set { esRespuestaMultiple = value; OnPropertyChanged(); } }
        /// <summary>
        /// RespuestaAbierta holds the typed text for open questions and is kept whatever the flags
        /// say.
        /// </summary>
        public string RespuestaAbierta { get => respuestaAbierta; set { respuestaAbierta = value; OnPropertyChanged(); } }
        /// <summary>
        /// The four answer flags are independent, so more than one option can be ticked at once.
        /// Each flag pairs by its number with the VisibleMultiple and DescripcionMultiple of the
        /// same index.
        /// </summary>
        public bool RespuestaMultiple1 { get => respuestaMultiple1; set { respuestaMultiple1 = value; OnPropertyChanged(); } }
        public bool RespuestaMultiple2 { get => respuestaMultiple2; set { respuestaMultiple2 = value; OnPropertyChanged(); } }
        public bool RespuestaMultiple3 { get => respuestaMultiple3; set { respuestaMultiple3 = value; OnPropertyChanged(); } }
        public bool RespuestaMultiple4 { get => respuestaMultiple4; set { respuestaMultiple4 = value; OnPropertyChanged(); } }
        /// <summary>
        /// Hiding an option does not clear its answer flag; a ticked option that is later hidden
        /// keeps its value.
        /// </summary>
        public bool VisibleMultiple1 { get => visibleMultiple1; set { visibleMultiple1 = value; OnPropertyChanged(); } }
        public bool VisibleMultiple2 { get => visibleMultiple2; set { visibleMultiple2 = value; OnPropertyChanged(); } }
        public bool VisibleMultiple3 { get => visibleMultiple3; set { visibleMultiple3 = value; OnPropertyChanged(); } }
        public bool VisibleMultiple4 { get => visibleMultiple4; set { visibleMultiple4 = value; OnPropertyChanged(); } }
        /// <summary>
        /// Option texts are plain strings; an empty text does not hide its option, only
        /// VisibleMultiple does.
        /// </summary>
        public string DescripcionMultiple1 { get => descripcionMultiple1; set { descripcionMultiple1 = value; OnPropertyChanged(); } }
        public string DescripcionMultiple2 { get => descripcionMultiple2; set { descripcionMultiple2 = value; OnPropertyChanged(); } }
        public string DescripcionMultiple3 { get => descripcionMultiple3; set { descripcionMultiple3 = value; OnPropertyChanged(); } }
        public string DescripcionMultiple4 { get => descripcionMultiple4; set { descripcionMultiple4 = value; OnPropertyChanged(); } }
    }
}
