/*
 * A bindable gallery row that serves as both a title row and a picture row, told apart by
 * IsVisibleTitulo and IsVisibleImage. Nothing here keeps those two flags exclusive. Every setter
 * stores the value and notifies, even when the value is unchanged. Only Source is JsonIgnore, so
 * the loaded ImageSource is never serialized. Every other property, the visibility flags and
 * IsOpen included, is read from and written to JSON.
 */
using Newtonsoft.Json;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// A row of an event's gallery: a title row or a picture with its ratings.
    /// </summary>
    public class EventoImgBin : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Backing fields. Writing to them directly skips the notification, so bound views do not
        /// refresh.
        /// </summary>
        int id;
        int eventoId;
        int row;
        bool isVisibleImage;
        bool isVisibleTitulo;
        string uRLText;
        string uRLBytee;
        string nombre;
        string titulo;
        string descripcion;
        ImageSource source;
        bool isVisibleCargando;
        int seleccion;
        string imgLike;
        string textoLike;
        string txtDetLikes;
        string imagenurl;
        bool isVisibleDetLike;
        bool isVisibleBueno;
        bool isVisibleRegular;
        bool isVisibleMalo;
        bool isOpen;
        bool isOpenDescripcion;
        int bueno;
        int regular;
        int malo;
        int click;
        int descarga;

        public int Id { get => id; set { id = value; OnPropertyChanged(); } }
        public int EventoId { get => eventoId; set { eventoId = value; OnPropertyChanged(); } }
        public int Row { get => row; set { row = value; OnPropertyChanged(); } }
        public bool IsVisibleImage { get => isVisibleImage; set { isVisibleImage = value; OnPropertyChanged(); } }
        public bool IsVisibleTitulo { get => isVisibleTitulo; set { isVisibleTitulo = value; OnPropertyChanged(); } }
        public string URLText { get => uRLText; set { uRLText = value; OnPropertyChanged(); } }
        public string URLBytee { get => uRLBytee; set { uRLBytee = value; OnPropertyChanged(); } }
        public string Nombre { get => nombre; set { nombre = value; OnPropertyChanged(); } }
        public string Titulo { get => titulo; set { titulo = value; OnPropertyChanged(); } }
        public string Descripcion { get => descripcion; set { descripcion = value; OnPropertyChanged(); } }
        /// <summary>
        /// Source is null after deserializing until client code assigns it, whatever Imagenurl or
        /// the URL fields hold.
        /// </summary>
        [JsonIgnore]
        public ImageSource Source { get => source; set { source = value; OnPropertyChanged(); } }
        public bool IsVisibleCargando { get => isVisibleCargando; set { isVisibleCargando = value; OnPropertyChanged(); } }
        /// <summary>
        /// Seleccion and the like fields below are independent of the Bueno, Regular and Malo
        /// counts. Changing one does not refresh the others, so the caller must set each.
        /// </summary>
        public int Seleccion { get => seleccion; set { seleccion = value; OnPropertyChanged(); } }
        public string ImgLike { get => imgLike; set { imgLike = value; OnPropertyChanged(); } }
        public string TextoLike { get => textoLike; set { textoLike = value; OnPropertyChanged(); } }
        public string TxtDetLikes { get => txtDetLikes; set { txtDetLikes = value; OnPropertyChanged(); } }
        public string Imagenurl { get => imagenurl; set { imagenurl = value; OnPropertyChanged(); } }
        public bool IsVisibleDetLike { get => isVisibleDetLike; set { isVisibleDetLike = value; OnPropertyChanged(); } }
        public bool IsVisibleBueno { get => isVisibleBueno; set { isVisibleBueno = value; OnPropertyChanged(); } }
        public bool IsVisibleRegular { get => isVisibleRegular; set { isVisibleRegular = value; OnPropertyChanged(); } }
        public bool IsVisibleMalo { get => isVisibleMalo; set { isVisibleMalo = value; OnPropertyChanged(); } }
        public bool IsOpen { get => isOpen; set { isOpen = value; OnPropertyChanged(); } }
        public bool IsOpenDescripcion { get => isOpenDescripcion; set { isOpenDescripcion = value; OnPropertyChanged(); } }
        /// <summary>
        /// Bueno, Regular, Malo, Click and Descarga are separate counters. Nothing here derives
        /// totals from them, so after a rating or a download each affected counter must be updated
        /// on its own.
        /// </summary>
        public int Bueno { get => bueno; set { bueno = value; OnPropertyChanged(); } }
        public int Regular { get => regular; set { regular = value; OnPropertyChanged(); } }
        public int Malo { get => malo; set { malo = value; OnPropertyChanged(); } }
        public int Click { get => click; set { click = value; OnPropertyChanged(); } }
        public int Descarga { get => descarga; set { descarga = value; OnPropertyChanged(); } }
    }
}
