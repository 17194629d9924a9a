/*
 * Builds the state behind a page that lists the news of one category. The constructor looks up the
 * category's title and filter, loads the matching news, counts stored view records per item,
 * scales font sizes to the screen and sets the footer height. Photos then load in the background
 * in batches. When the page appears with a pending Id, or a cell is tapped, the item is logged as
 * viewed, view counts are recounted and a detail view model over the whole list is pushed as a
 * modal page. Regresar refreshes unread messages on the menu view model before popping.
 */
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;

using Xamarin.Forms;
using System.Net.Http;
using System.IO;
using BrideLio.Portable.Views;

namespace BrideLio.Portable
{
    public class NoticiasCategoriaVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// ActualizarNoticias replaces this collection whole, so the setter raises the change
        /// notification; ActualizarViews and ActualizarFotos then change the items it holds in
        /// place.
        /// </summary>
        private ObservableCollection<Noticia> datos;
        /// <summary>
        /// Backs Id, the id of a news item to open once the page appears; Noticias_Appearing clears
        /// it after the first attempt.
        /// </summary>
        private string id1;
        private double sizeBody;
        private double sizeSmall;
        private double sizeTitle;
        private double sizeSubtitle;
        private double size19;


        /// <summary>
        /// Each read builds a new ImageSource whose factory wraps the stored logo bytes in a fresh
        /// MemoryStream, so the image can be decoded again on every load.
        /// </summary>
        public ImageSource SourceLogo => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.LogoBlanco));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));
        public ObservableCollection<Noticia> Datos
        { get => datos;
            set { datos = value; OnPropertyChanged("Datos"); }
        }
        /// <summary>
        /// Stays "Noticias" when no "Menu" parameter is found for the category.
        /// </summary>
        private string titulo = "Noticias";
        public string Titulo { get => titulo; 
            set { titulo = value; OnPropertyChanged("Titulo"); } 
        }
        /// <summary>
        /// Passed to the news query in ActualizarNoticias, so the constructor must set it from the
        /// menu parameter before that call.
        /// </summary>
        private string filtro = "";
        public string Filtro { get => filtro; 
            set { filtro = value; OnPropertyChanged("Filtro"); } 
        }
        public Command RegresarCommand { get; set; }
        public Command InformacionCommand { get; } = new Command(Informacion.Abrir);
        public Command TapCommand { get; set; }
        /// <summary>
        /// async void so the alert in the catch block can be awaited; when any step fails the
        /// message is shown and the application is then closed through the platform service.
        /// </summary>
        public async void Regresar()
        {
            try
            {
                // The cast yields null when the main page's binding context is another type, and
                // the null-conditional call then skips the unread refresh.
                MenuAnteriorVM menu = Application.Current.MainPage.BindingContext as MenuAnteriorVM;
                menu?.ActualizarMensajesSinLeer();
                Application.Current.MainPage.Navigation.PopModalAsync();
            }

            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "ok");
                DependencyService.Get<ICloseApplication>().CloseApplication();
            }
        }
        public string Id { get => id1; set { id1 = value; OnPropertyChanged("Id"); } }
        public double SizeBody { get => sizeBody; set { sizeBody = value; OnPropertyChanged("SizeBody"); } }
        public double SizeSmall { get => sizeSmall; set { sizeSmall = value; OnPropertyChanged("SizeSmall"); } }
        public double SizeTitle { get => sizeTitle; set { sizeTitle = value; OnPropertyChanged("SizeTitle"); } }
        public double SizeSubtitle { get => sizeSubtitle; set { sizeSubtitle = value; OnPropertyChanged("SizeSubtitle"); } }
        public double Size19 { get => size19; set { size19 = value; OnPropertyChanged("Size19"); } }
        public string Avatar { get => avatar; set { avatar = value; OnPropertyChanged("Avatar"); } }

        /// <summary>
        /// A near-zero star weight keeps the footer almost collapsed unless the "CONFIG"/"FHeight"
        /// parameter supplies a non-negative value.
        /// </summary>
        GridLength hFooter = new GridLength(0.001, GridUnitType.Star);
        public GridLength HFooter
        {
            get => hFooter;
            set { hFooter = value; OnPropertyChanged("HFooter"); }
        }
        /// <summary>
        /// Field initializers run before the constructor body; a null, empty or whitespace stored
        /// name falls back to "Avatar.png".
        /// </summary>
        string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;

        /// <summary>
        /// Step order matters: Filtro comes from the menu parameter before ActualizarNoticias
        /// queries with it, and ActualizarViews counts over the Datos that query produced. An
        /// exception goes to Constants.GetError and skips the remaining steps, leaving their
        /// defaults.
        /// </summary>
        public NoticiasCategoriaVM(NoticiasCategoria noticias, string id, string categoria)
        {
            try
            {
                App.DPreferencias.UOpcion = "NoticiasCategoriaVM";
                Constants.GuardarPreferencias();

                // The handler opens the item given by id once the page appears, by which time
                // Datos has been loaded here.
                noticias.Appearing += Noticias_Appearing;
                Id = id;
                ParametrosRepository repository = new ParametrosRepository();
                Parametro pMenu = repository.GetParametro(App.DPreferencias.Planta, "Menu", categoria);
                // A parameter counts as found only when Codigo is non-null; otherwise Titulo and
                // Filtro keep their defaults.
                if (pMenu != null && pMenu.Codigo != null)
                {
                    Titulo = pMenu.Descripcion;
                    Filtro = pMenu.Parametro1;
                }

                RegresarCommand = new Command(Regresar);
                TapCommand = new Command(Tap);
                ActualizarNoticias();
                ActualizarViews();

                // For example, a 720 by 1280 screen gives 921600 / 288000 = 3.2, clamped to 1.6,
                // so SizeBody is 25.6 and SizeTitle 33.6; 320 by 480 gives 0.53, raised to 0.75,
                // so SizeBody is 12.
                double ratio = App.ScreenHeight * App.ScreenWidth / 288000;
                if (ratio < 0.75) ratio = 0.75;
                if (ratio > 1.6) ratio = 1.6;
                SizeBody = ratio * 16;
                SizeSmall = ratio * 11.5;
                SizeTitle = ratio * 21;
                SizeSubtitle = ratio * 15;
                Size19 = ratio * 19;

                Parametro parHeight = repository.GetParametro(App.DPreferencias.Planta, "CONFIG", "FHeight");
                // A blank Codigo or a negative Parametro3 keeps the default footer.
                if (parHeight != null && !string.IsNullOrWhiteSpace(parHeight.Codigo) && parHeight.Parametro3 >= 0)
                {
                    HFooter = new GridLength(parHeight.Parametro3, GridUnitType.Star);
                }
            }
            catch(Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// Runs on every appearance, but Id is cleared after the first attempt, so the requested
        /// item opens once at most, whether or not it was found.
        /// </summary>
        private void Noticias_Appearing(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Id))
            {
                // Datos stays null if loading the news failed, and then no item is opened.
                Noticia item = Datos?.FirstOrDefault(i => i.Id.ToString() == Id);
                if (item != null)
                    OpenId(item);
                Id = "";
            }
        }

        /// <summary>
        /// Queries news for the stored plant, category, area, department and position plus Filtro,
        /// then starts photo loading without waiting for it. On an exception Datos keeps its
        /// previous value.
        /// </summary>
        private void ActualizarNoticias()
        {
            try
            {
                NoticiasRepository repository = new NoticiasRepository();
                List<Noticia> noticias = repository.GetNoticiasCategoria(App.DPreferencias.Planta, App.DPreferencias.Categoria, 
                    App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto, Filtro);
                ParametrosRepository parametros = new ParametrosRepository();
                Datos = new ObservableCollection<Noticia>(noticias);
                ActualizarFotos();
            }
            catch(Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// Sets each item's Vistas to the number of stored view records with the same Id, e.g.
        /// three records for Id 7 give 3. With no try block, an exception propagates to the
        /// caller's catch.
        /// </summary>
        private void ActualizarViews()
        {
            NoticiasViewRepository viewRepository = new NoticiasViewRepository();
            List<NoticiaView> list = viewRepository.GetNoticiasView(App.DPreferencias.Planta, App.DPreferencias.Categoria,
                App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto);
            ObservableCollection<NoticiaView> NoticiasView = new ObservableCollection<NoticiaView>(list);
            Datos.ToList().ForEach(i => {
                i.Vistas=NoticiasView.Count(iv=>iv.Id==i.Id);
            });
        }

        /// <summary>
        /// async void, so the constructor goes on at once while the loop runs on a thread-pool
        /// thread. Exceptions from the loop, or rethrown by Task.WaitAll, reach the catch below.
        /// </summary>
        private async void ActualizarFotos()
        {
            // Counts every item, with or without an image, to pace the batches of five.
            int i = 0;
            try
            {
                await Task.Run(() =>
                {
                    bool first = true;
                    NoticiasRepository repository = new NoticiasRepository();
                    List<Task> tasks = new List<Task>();
                    foreach (var item in Datos)
                    {
                        i++;
                        if (!string.IsNullOrWhiteSpace(item.Imagen))
                        {
                            Imagen imagen = new Imagen { ID = item.Id, URL = item.Imagen };
                            // Only the first item that has an image is fetched directly on the
                            // worker thread; every later image gets its own started task.
                            if (first)
                            {
                                Imagen imDatos = repository.GetImagensForSize(imagen);
                                // The factory reads imDatos.Datos each time the image asks for a
                                // stream.
                                item.Source = ImageSource.FromStream(() => new MemoryStream(imDatos.Datos));
                                item.TextoFoto = "";
                                first = false;
                            }
                            else
                            {
                                tasks.Add(Task.Factory.StartNew(() =>
                                {
                                    Imagen imDatos = repository.GetImagensForSize(imagen);
                                    item.Source = ImageSource.FromStream(() => new MemoryStream(imDatos.Datos));
                                    item.TextoFoto = "";
                                }));
                            }
                        }
                        else item.TextoFoto = "";
                        //GET MEMORIA
                        long mem = GC.GetTotalMemory(true);
                        string txt = mem.ToString("#,#");
                        
                        // At items 5, 10, 15 and so on the loop collects garbage and blocks until
                        // the tasks started so far finish, so at most five downloads are pending
                        // at once. Tasks started after the last multiple of five are not waited
                        // on; with 12 items, items 11 and 12 may still be loading when the worker
                        // returns.
                        if (i % 5 == 0)
                        {
                            GC.Collect();
                            Task.WaitAll(tasks.ToArray());
                            tasks.Clear();
                        }
                    }
                });
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// The command parameter must be a ViewCell whose view is bound to a Noticia; anything else
        /// throws and is reported. ForceUpdateSize lets the cell re-measure after Vistas changes.
        /// </summary>
        private void Tap(object celda)
        {
            try
            {
                ViewCell viewcell = celda as ViewCell;
                Noticia item = (Noticia)viewcell.View.BindingContext;
                OpenId(item);
                viewcell.ForceUpdateSize();
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// The viewer is stored as the employee number, or as the user name when that number is 0.
        /// Views are recounted before the detail page gets the list, the selected id, the category
        /// title and the item's tag.
        /// </summary>
        private void OpenId(Noticia noticia)
        {
            if(noticia != null)
            {
                if (noticia == null)
                    return;

                //GUARDA VIEW DE NOTICIAS
                NoticiasViewRepository viewRepository = new NoticiasViewRepository();
                viewRepository.Agregar(new NoticiaView { Id = noticia.Id, Planta = App.DPreferencias.Planta, NumeroEmpleado = App.DPreferencias.NumeroEmpleado == 0 ?
                    App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString() });
                ActualizarViews();

                IEnumerable<Noticia> list = Datos.Select(i => i);
                AbrirDetalle(new NoticiasDetVM(list, noticia.Id, false) { Etiqueta = noticia.Etiqueta, Titulo = Titulo });
            }
        }

        /// <summary>
        /// Pushes only when the modal stack holds exactly one page, so a tap while a detail page is
        /// already open pushes nothing. The push runs on the main thread and the caller does not
        /// wait for it.
        /// </summary>
        public void AbrirDetalle(NoticiasDetVM noticiasDetVM)
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 1)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        NoticiasDet noticiasDet = new NoticiasDet(noticiasDetVM);
                        await Application.Current.MainPage.Navigation.PushModalAsync(noticiasDet);
                    });
                }
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }
    }
}
