/*
 * A bindable news item whose setters raise PropertyChanged through the Telerik base, so a bound
 * view refreshes as soon as a value changes. The server fields come through JSON. The image
 * source, caption text and three colours are JsonIgnore, so they are neither written nor read when
 * the item is serialized and must be set on the client.
 */
using System;
using Newtonsoft.Json;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// A news item for the plant's audience; the view model numbers and colours it after display.
    /// </summary>
    public class Noticia : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Backing fields are written only through their properties, so every change notifies.
        /// </summary>
        int id;
        int no;
        string titulo;
        string descripcion;
        DateTime fechaInicioPublicacion;
        string imagen;
        string etiqueta;
        int vistas;
        ImageSource source;
        string textoFoto;
        Color tColor;
        Color tColor2;
        Color bColor;

        public int Id { get => id; set { id = value; OnPropertyChanged(); } }
        /// <summary>
        /// No is not JsonIgnore, so it serializes along with the server fields even though it is
        /// set on the client.
        /// </summary>
        public int No { get => no; set { no = value; OnPropertyChanged(); } }
        public string Titulo { get => titulo; set { titulo = value; OnPropertyChanged(); } }
        public string Descripcion { get => descripcion; set { descripcion = value; OnPropertyChanged(); } }
        public DateTime FechaInicioPublicacion { get => fechaInicioPublicacion; set { fechaInicioPublicacion = value; OnPropertyChanged(); } }
        public string Imagen { get => imagen; set { imagen = value; OnPropertyChanged(); } }
        public string Etiqueta { get => etiqueta; set { etiqueta = value; OnPropertyChanged(); } }
        public int Vistas { get => vistas; set { vistas = value; OnPropertyChanged(); } }
        /// <summary>
        /// Because Source, TextoFoto and the colours below are JsonIgnore, an item that has just
        /// been deserialized has them unset until the client fills them.
        /// </summary>
        [JsonIgnore]
        public ImageSource Source { get => source; set { source = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public string TextoFoto { get => textoFoto; set { textoFoto = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color TColor { get => tColor; set { tColor = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color TColor2 { get => tColor2; set { tColor2 = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color BColor { get => bColor; set { bColor = value; OnPropertyChanged(); } }
    }
}
