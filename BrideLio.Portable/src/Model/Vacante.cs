/*
 * A bindable vacancy. The server fields (plant, job, description, requirements, status comment,
 * button text, publication date) arrive through JSON. The card colours and the visibility of the
 * button and of the comment are JsonIgnore and are set on the client. Each setter raises
 * PropertyChanged, so the card redraws when the button text or flags change after an application.
 */
using System;
using Newtonsoft.Json;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// A job vacancy of the plant, with the apply button state of this person.
    /// </summary>
    public class Vacante : NotifyPropertyChangedBase
    {
        int id;
        string planta;
        string puesto;
        string descripcion;
        string requerimientos;
        string comentarioEstatus;
        string boton;
        DateTime fechaInicioPublicacion;
        Color color;
        Color tColor;
        Color tColor2;
        bool isVisibleBoton;
        bool vibleComentario;

        /// <summary>
        /// VacantesDetVM uses Id to find the vacancy to open and to match the one sent with the
        /// apply command.
        /// </summary>
        public int Id { get => id; set { id = value; OnPropertyChanged(); } }
        public string Planta { get => planta; set { planta = value; OnPropertyChanged(); } }
        public string Puesto { get => puesto; set { puesto = value; OnPropertyChanged(); } }
        public string Descripcion { get => descripcion; set { descripcion = value; OnPropertyChanged(); } }
        public string Requerimientos { get => requerimientos; set { requerimientos = value; OnPropertyChanged(); } }
        public string ComentarioEstatus { get => comentarioEstatus; set { comentarioEstatus = value; OnPropertyChanged(); } }
        /// <summary>
        /// Boton is the button's text and is serialized, unlike IsVisibleBoton, which decides
        /// whether the button shows.
        /// </summary>
        public string Boton { get => boton; set { boton = value; OnPropertyChanged(); } }
        public DateTime FechaInicioPublicacion { get => fechaInicioPublicacion; set { fechaInicioPublicacion = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color Color { get => color; set { color = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color TColor { get => tColor; set { tColor = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public Color TColor2 { get => tColor2; set { tColor2 = value; OnPropertyChanged(); } }
        [JsonIgnore]
        public bool IsVisibleBoton { get => isVisibleBoton; set { isVisibleBoton = value; OnPropertyChanged(); } }
        /// <summary>
        /// VibleComentario is client-only, like IsVisibleBoton, and starts false after
        /// deserialization.
        /// </summary>
        [JsonIgnore]
        public bool VibleComentario { get => vibleComentario; set { vibleComentario = value; OnPropertyChanged(); } }
    }
}
