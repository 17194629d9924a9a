/*
 * A bindable event item. It mixes service data (ids, dates, the Bueno, Regular, Malo and Click
 * counters, the like image and text) with display-only state. Each setter stores and notifies on
 * every assignment. Only TColor, TColor2, BColor, NoVisRegular and NoVisMalo are JsonIgnore. All
 * the other public properties, IsOpen, ImgLike and TextoFoto among them, take part in JSON both
 * ways.
 */
using System;
using Newtonsoft.Json;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// An event published for the plant's audience, with this person's state (DiasPublicado below 0 = not seen, 0 seen, 1-3 rating) and the rating counts.
    /// </summary>
    public class EventoClick : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Backing fields. Assigning to them directly skips the notification, so bound views do not
        /// refresh.
        /// </summary>
        int id;
        string planta;
        string titulo;
        DateTime fechaInicioPublicacion;
        int semana2;
        int diasPublicado;
        int fotos;
        int no;
        Color tColor;
        Color tColor2;
        Color bColor;
        int bueno;
        int regular;
        int malo;
        int click;
        string imgLike;
        string textoLike;
        bool isOpen;
        string url;
        string textoFoto;
        bool noVisRegular;
        bool noVisMalo;

        public int Id { get => id; set { id = value; OnPropertyChanged(); } }
        public string Planta { get => planta; set { planta = value; OnPropertyChanged(); } }
        public string Titulo { get => titulo; set { titulo = value; OnPropertyChanged(); } }
        public DateTime FechaInicioPublicacion { get => fechaInicioPublicacion; set { fechaInicioPublicacion = value; OnPropertyChanged(); } }
        public int Semana2 { get => semana2; set { semana2 = value; OnPropertyChanged(); } }
        /// <summary>
        /// A plain int with no range check. If a reply lacks this field, it stays 0, which under
        /// the class's scheme reads as seen rather than not seen.
        /// </summary>
        public int DiasPublicado { get => diasPublicado; set { diasPublicado = value; OnPropertyChanged(); } }
        public int Fotos { get => fotos; set { fotos = value; OnPropertyChanged(); } }
        public int No { get => no; set { no = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color TColor { get => tColor; set { tColor = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color TColor2 { get => tColor2; set { tColor2 = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color BColor { get => bColor; set { bColor = value; OnPropertyChanged(); } }
        /// <summary>
        /// Four separate counters. Nothing here keeps them consistent with each other or with
        /// DiasPublicado, so a rating change must update each affected one.
        /// </summary>
        public int Bueno { get => bueno; set { bueno = value; OnPropertyChanged(); } }
        public int Regular { get => regular; set { regular = value; OnPropertyChanged(); } }
        public int Malo { get => malo; set { malo = value; OnPropertyChanged(); } }
        public int Click { get => click; set { click = value; OnPropertyChanged(); } }
        public string ImgLike { get => imgLike; set { imgLike = value; OnPropertyChanged(); } }
        public string TextoLike { get => textoLike; set { textoLike = value; OnPropertyChanged(); } }
        public bool IsOpen { get => isOpen; set { isOpen = value; OnPropertyChanged(); } }
        public string Url { get => url; set { url = value; OnPropertyChanged(); } }
        public string TextoFoto { get => textoFoto; set { textoFoto = value; OnPropertyChanged(); } }
        /// <summary>
        /// NoVisRegular and NoVisMalo are false after deserializing, until client code sets them.
        /// </summary>
        [JsonIgnore]
        public bool NoVisRegular { get => noVisRegular; set { noVisRegular = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public bool NoVisMalo { get => noVisMalo; set { noVisMalo = value; OnPropertyChanged(); } }
    }
}
