/*
 * Loads the plant's vacancies for the current employee into a single "Todas" tab, opens a
 * swipeable detail page on tap, and applies to or withdraws from a vacancy from the list button.
 * The constructor hooks up the page's tab view and its Appearing event, scales the font sizes from
 * the screen area, and calls ActualizarVacantes, which is also the detail page's callback.
 * ObtenerVacantes supplies both the full reload and Aplicar's refresh of one vacancy. An Id given
 * at construction is opened once, on the first Appearing that finds it in the current tab.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// View model for the vacancy list: one "Todas" tab with the plant's vacancies for this
    /// employee, the detail page on tap, and apply / withdraw from the list's button.
    /// </summary>
    public class VacantesVM : NotifyPropertyChangedBase
    {
        private string titulo = "Vacantes";
        private ObservableCollection<ItemTab> tabs;
        private TabViewItem tab;
        private string sNuevas;
        private double sizeTitle;
        private double sizeSubtitle;
        private double sizeBoton;
        private double hBoton;
        private double fSize38;
        /// <summary>
        /// The default footer weight is 0.47 star. A "CONFIG"/"FHeight" parameter can replace it in
        /// the constructor.
        /// </summary>
        private GridLength hFooter = new GridLength(47.0 / 100D, GridUnitType.Star);
        private string avatar = (string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar)) ? "Avatar.png" : App.DPreferencias.NombreAvatar;

        public ObservableCollection<ItemTab> Tabs { get => tabs; set { tabs = value; OnPropertyChanged("Tabs"); } }
        public TabViewItem Tab { get => tab; set { tab = value; OnPropertyChanged("Tab"); } }
        public string Titulo { get => titulo; set { titulo = value; OnPropertyChanged("Titulo"); } }
        public string SNuevas { get => sNuevas; set { sNuevas = value; OnPropertyChanged("SNuevas"); } }
        public double SizeTitle { get => sizeTitle; set { sizeTitle = value; OnPropertyChanged("SizeTitle"); } }
        public double SizeSubtitle { get => sizeSubtitle; set { sizeSubtitle = value; OnPropertyChanged("SizeSubtitle"); } }
        public double SizeBoton { get => sizeBoton; set { sizeBoton = value; OnPropertyChanged("SizeBoton"); } }
        public double HBoton { get => hBoton; set { hBoton = value; OnPropertyChanged("HBoton"); } }
        public double FSize38 { get => fSize38; set { fSize38 = value; OnPropertyChanged("FSize38"); } }
        public GridLength HFooter { get => hFooter; set { hFooter = value; OnPropertyChanged("HFooter"); } }
        public string Avatar { get => avatar; set { avatar = value; OnPropertyChanged("Avatar"); } }
        /// <summary>
        /// A new stream over the stored bytes is created each time the source is read.
        /// </summary>
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));

        public Command RegresarCommand { get; set; }
        public Command InformacionCommand { get; } = new Command(Informacion.Abrir);
        public Command TapCommand { get; set; }
        public Command AplicarCommand { get; set; }

        public string Id { get; set; }
        private RadTabView Tabview { get; set; }

        public VacantesVM(Vacantes vacantes, string id)
        {
            try
            {
                // The current option is saved before anything else. It is recorded even if the
                // rest of the constructor fails.
                App.DPreferencias.UOpcion = "VacantesVM";
                Constants.GuardarPreferencias();
                Id = id;
                Tabview = vacantes.tabView;
                vacantes.Appearing += Vacantes_Appearing;
                RegresarCommand = new Command(Regresar);
                TapCommand = new Command(Tap);
                // A parameter that is not a ViewCell, or has no bound Vacante, gives null. Aplicar
                // then returns at once.
                AplicarCommand = new Command(async celda => await Aplicar((celda as ViewCell)?.View?.BindingContext as Vacante));
                var parametros = new ParametrosRepository();
                var pMenu = parametros.GetParametro(App.DPreferencias.Planta, "Menu", "Vacantes");
                // The default "Vacantes" title stays unless the parameter exists and has a Codigo.
                if (pMenu != null && pMenu.Codigo != null)
                    Titulo = pMenu.Descripcion;
                // The scale is the screen area over 288000, clamped to 0.75–1.6. For example,
                // 360×640 gives 230400/288000 = 0.8, so SizeTitle is 12.8. 720×1280 gives 3.2,
                // which is clamped to 1.6, so SizeTitle is 25.6.
                var zoom = (App.ScreenHeight * App.ScreenWidth) / 288000;
                if (zoom < 0.75) zoom = 0.75;
                if (zoom > 1.6) zoom = 1.6;
                SizeTitle = zoom * 16;
                SizeSubtitle = zoom * 12.5;
                SizeBoton = zoom * 13;
                HBoton = zoom * 40;
                FSize38 = zoom * 38;
                var param = parametros.GetParametro(App.DPreferencias.Planta, "CONFIG", "FHeight");
                // Zero is accepted here and gives a zero-star footer. Negative values keep the
                // default.
                if (param != null && !string.IsNullOrWhiteSpace(param.Codigo) && param.Parametro3 >= 0)
                    HFooter = new GridLength(param.Parametro3, GridUnitType.Star);
                // This runs after Tabview is assigned, because ActualizarVacantes selects the
                // first tab from it.
                ActualizarVacantes();
            }
            catch (Exception bug)
            {
                // Errors are passed to Constants.GetError. The view model keeps whatever was set
                // before the failure.
                Constants.GetError(bug);
            }
        }

        /// <summary>
        /// Selects the first tab the first time; a vacancy Id passed in is opened once.
        /// </summary>
        private void Vacantes_Appearing(object sender, EventArgs e)
        {
            // Tab can still be null here if the tab view had no items when ActualizarVacantes ran.
            if (Tab == null)
                Tab = Tabview.Items.FirstOrDefault();
            if (!string.IsNullOrEmpty(Id) && Tab != null)
            {
                // The match compares each vacancy's Id, as text, with the Id string that was
                // passed in.
                var vacante = ((ItemTab)Tab.BindingContext).Datos.Select(i => (Vacante)i).FirstOrDefault(i => i.Id.ToString() == Id);
                // Id is cleared before opening the vacancy. Later Appearing events, such as
                // returning from the detail page, then do not open it again.
                Id = null;
                if (vacante != null)
                    OpenId(vacante);
            }
        }

        /// <summary>
        /// Reloads the vacancies; "n Nuevas" counts those published today.
        /// </summary>
        public void ActualizarVacantes()
        {
            try
            {
                var vacantes = ObtenerVacantes();
                // Only the date parts are compared, so any time today counts. For example, three
                // vacancies published today give "3 Nuevas", and none gives an empty string.
                var nuevas = vacantes.Count(i => i.FechaInicioPublicacion.Date == App.Now.Date);
                SNuevas = nuevas > 0 ? $"{nuevas} Nuevas" : "";
                // The whole tab collection is replaced rather than updated, and the first tab is
                // selected again.
                Tabs = new ObservableCollection<ItemTab> { new ItemTab { HeaderText = "Todas", Datos = new ObservableCollection<object>(vacantes) } };
                Tab = Tabview?.Items.FirstOrDefault();
            }
            catch (Exception bug)
            {
                Constants.GetError(bug);
            }
        }

        /// <summary>
        /// The views paint the title and the button with TColor/TColor2; the repository puts the
        /// state's colour in Color.
        /// </summary>
        public static List<Vacante> ObtenerVacantes()
        {
            var repository = new VacantesRepository();
            var vacantes = repository.GetVacantes(App.DPreferencias.Planta, App.DPreferencias.NumeroEmpleado, App.Now);
            foreach (var vacante in vacantes)
                vacante.TColor = vacante.TColor2 = vacante.Color;
            return vacantes;
        }

        /// <summary>
        /// "Aplicar" adds the application (or reactivates a cancelled one); any other state but
        /// "No Aprobado" withdraws it. The comment asked for goes with it; cancelling the prompt
        /// sends nothing. The vacancy then takes its new state from the service.
        /// </summary>
        public static async Task Aplicar(Vacante vacante)
        {
            try
            {
                if (vacante == null)
                    return;
                // A rejected application only shows the alert and changes nothing.
                if (vacante.Boton == "No Aprobado")
                {
                    await Application.Current.MainPage.DisplayAlert("Alto", "Su postulación a esta vacante no fue aprobada.", "Ok");
                    return;
                }
                // Any button text other than "Aplicar" is treated as a withdrawal.
                bool aplicar = vacante.Boton == "Aplicar";
                string comentario = await Application.Current.MainPage.DisplayPromptAsync("Confirmación", aplicar ? "¿Desea aplicar a esta vacante? Comentario:" : "¿Desea cancelar su postulación? Comentario:", "Si", "No");
                // The prompt returns null when the user picks "No". Accepting with an empty field
                // still sends an empty comment.
                if (comentario == null)
                    return;
                var postulante = new Postulante
                {
                    Planta = App.DPreferencias.Planta,
                    VacanteId = vacante.Id,
                    NumeroEmpleado = App.DPreferencias.NumeroEmpleado,
                    FechaAplicacion = App.Now,
                    Comentario = comentario,
                    Estatus = aplicar ? EstatusPostulante.Activo : EstatusPostulante.Cancelado
                };
                var repository = new PostulantesRepository();
                // A new application calls Agregar. A withdrawal, or an application when Planta
                // reads "Cancelado", calls CambiarEstatus with the new Estatus.
                if (aplicar && vacante.Planta != "Cancelado")
                    repository.Agregar(postulante);
                else
                    repository.CambiarEstatus(postulante);
                // The whole list is fetched again to get this vacancy's new state. If it is no
                // longer listed, the local copy keeps its old values.
                var nueva = ObtenerVacantes().FirstOrDefault(i => i.Id == vacante.Id);
                if (nueva != null)
                {
                    // The fields are copied into the existing object in place. The list keeps the
                    // same item and only its state changes.
                    vacante.Planta = nueva.Planta;
                    vacante.Boton = nueva.Boton;
                    vacante.Color = vacante.TColor = vacante.TColor2 = nueva.Color;
                    vacante.ComentarioEstatus = nueva.ComentarioEstatus;
                    vacante.VibleComentario = nueva.VibleComentario;
                }
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        private void Tap(object celda)
        {
            try
            {
                ViewCell viewCell = celda as ViewCell;
                // A parameter that is not a ViewCell fails here, and the catch reports the error.
                OpenId((Vacante)viewCell.View.BindingContext);
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// The detail page swipes through the current tab's vacancies; coming back reloads them.
        /// </summary>
        private void OpenId(Vacante vacante)
        {
            var vacantes = ((ItemTab)Tab?.BindingContext).Datos.Select(i => (Vacante)i);
            // The detail page gets every vacancy of the current tab plus the chosen Id.
            // ActualizarVacantes is passed as its callback so the list reloads on return.
            AbrirDetalle(new VacantesDetVM(vacantes, vacante.Id) { Titulo = Titulo, CallBack = ActualizarVacantes });
        }

        public void AbrirDetalle(VacantesDetVM vacantesDetVM)
        {
            try
            {
                // The connection is checked first. An exception from the check skips the push.
                Conexion.RevisarConexion();
                // Only over this page, so repeated taps do not stack detail pages.
                if (App.Current.MainPage.Navigation.ModalStack.Count == 1)
                {
                    // The push is posted to the main thread and is not awaited, so AbrirDetalle
                    // returns before the page is shown.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await App.Current.MainPage.Navigation.PushModalAsync(new VacantesDet(vacantesDetVM));
                    });
                }
            }
            catch (Exception bug)
            {
                Constants.GetError(bug);
            }
        }

        public void Regresar()
        {
            try
            {
                // The pop is started but not awaited. The catch only sees exceptions thrown before
                // the task is returned.
                App.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }
    }
}
