/*
 * A bindable survey item that keeps the service's fields and the client's display state in one
 * class. Each setter raises a change notification on every assignment. The JsonIgnore properties
 * (No, TColor, TColor2, BColor, EsContestada and IsVisibleComprobante) are neither read from nor
 * written to JSON. After deserializing they keep their defaults until the code that lists the
 * surveys assigns them.
 */
using System;
using Newtonsoft.Json;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// A survey published for the plant's audience; Categoria "S" marks one this user answered.
    /// </summary>
    public class Encuesta : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Backing fields. Writing to them directly skips the notification, so bound views do not
        /// refresh.
        /// </summary>
        int iD;
        string planta;
        string titulo;
        string instrucciones;
        DateTime fechaInicioPublicacion;
        string etiqueta;
        string categoria;
        string aprobacion;
        string imagenAntes;
        string textoAceptado;
        string textoRechazado;
        int no;
        Color tColor;
        Color tColor2;
        Color bColor;
        bool esContestada;
        bool isVisibleComprobante;

        public int ID { get => iD; set { iD = value; OnPropertyChanged(); } }
        public string Planta { get => planta; set { planta = value; OnPropertyChanged(); } }
        public string Titulo { get => titulo; set { titulo = value; OnPropertyChanged(); } }
        public string Instrucciones { get => instrucciones; set { instrucciones = value; OnPropertyChanged(); } }
        public DateTime FechaInicioPublicacion { get => fechaInicioPublicacion; set { fechaInicioPublicacion = value; OnPropertyChanged(); } }
        public string Etiqueta { get => etiqueta; set { etiqueta = value; OnPropertyChanged(); } }
        public string Categoria { get => categoria; set { categoria = value; OnPropertyChanged(); } }
        public string Aprobacion { get => aprobacion; set { aprobacion = value; OnPropertyChanged(); } }
        public string ImagenAntes { get => imagenAntes; set { imagenAntes = value; OnPropertyChanged(); } }
        public string TextoAceptado { get => textoAceptado; set { textoAceptado = value; OnPropertyChanged(); } }
        public string TextoRechazado { get => textoRechazado; set { textoRechazado = value; OnPropertyChanged(); } }
        /// <summary>
        /// No is 0 after deserializing whatever the service holds, because JSON never fills it.
        /// </summary>
        [JsonIgnore]
        public int No { get => no; set { no = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color TColor { get => tColor; set { tColor = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color TColor2 { get => tColor2; set { tColor2 = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color BColor { get => bColor; set { bColor = value; OnPropertyChanged(); } }
        /// <summary>
        /// EsContestada and IsVisibleComprobante start false after deserializing, until client code
        /// sets them.
        /// </summary>
        [JsonIgnore]
        public bool EsContestada { get => esContestada; set { esContestada = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public bool IsVisibleComprobante { get => isVisibleComprobante; set { isVisibleComprobante = value; OnPropertyChanged(); } }
    }
}
