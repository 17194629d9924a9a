/*
 * Builds and drives a news list screen: the constructor loads news for the user's plant, category,
 * area, department and post, groups them into an "Todas" tab plus one tab per tag, sizes fonts
 * from the screen area and reads footer height and option margins from configuration parameters.
 * Images are then loaded on a background task, and view counts plus the unanswered total are
 * refreshed whenever the page appears or an item is opened. Selecting a tab renumbers and recolors
 * its items, and tapping one records a view and pushes a modal detail page built from the current
 * tab's list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.IO;
using LansaNo.Xamarin.Essentials.Tools;

namespace BrideLio.Portable
{
    /// <summary>
    /// Items in Tabs are ItemTab objects whose Datos hold Noticia instances boxed as object, so
    /// every consumer casts each element back to Noticia.
    /// </summary>
    public class NoticiasVM : NotifyPropertyChangedBase
    {
        private string titulo = "Noticias";
        private ObservableCollection<ItemTab> tabs;
        private TabViewItem tab;
        private string id1;
        private double sizeBody;
        private double sizeSmall;
        private double sizeTitle;
        private double sizeSubtitle;
        private double sizeTitleN;
        private string sNuevas;
        private double fSize38;
        /// <summary>
        /// Default footer height is a star weight of 0.47, kept unless the "FHeight" configuration
        /// parameter supplies a non-negative Parametro3.
        /// </summary>
        private GridLength hFooter = new GridLength(47.0/100D,GridUnitType.Star);
        private double vCornerRadius = 0;
        private Thickness marginOpcion = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Falls back to "Avatar.png" when the stored avatar name is null, empty or whitespace.
        /// </summary>
        private string avatar = (string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar)) ? "Avatar.png" : App.DPreferencias.NombreAvatar;

        public ObservableCollection<ItemTab> Tabs
        {
            get { return tabs; }
            set
            {
                tabs = value;
                OnPropertyChanged("Tabs");
            }
        }

        public string Titulo
        {
            get { return titulo; }
            set 
            {
                titulo = value; 
                OnPropertyChanged("Titulo");
            }
        }

        public TabViewItem Tab
        {
            get { return tab; }
            // On selection the tab's own items are renumbered from 1 and their text colors
            // restarted from the first ColorN entry, so numbering and the alternating background
            // start fresh inside the chosen tab. With three colors, items 1 to 5 get colors 0, 1,
            // 2, 0, 1. BColor sits inside the try, so if ColorN is empty the indexing throws first
            // and the item keeps the background set by ActualizarNoticias.
            set
            {
                if (value != null)
                {
                    int no = 1;
                    int cont = 0;
                    var noticias = ((ItemTab)value.BindingContext).Datos.Select(i => (Noticia)i);
                    foreach (var item in noticias)
                    {
                        item.No = no++;
                        try
                        {
                            var color = ColorN[cont++];
                            item.TColor = color.Parametro1.ToColor();
                            item.TColor2 = color.Parametro2.ToColor();
                            if (cont >= ColorN.Count)
                                cont = 0;
                            item.BColor = (item.No % 2==0) ?(Color)App.Diccionario["ColorTema19"]: (Color)App.Diccionario["ColorTema20"];
                        }
                        catch { }
                    }
                }
                tab = value;
                OnPropertyChanged("Tab");
            }
        }

        public Command RegresarCommand { get; set; }
        public Command InformacionCommand { get; } = new Command(Informacion.Abrir);
        public Command TapCommand { get; set; }
        

        /// <summary>
        /// Set from the page in the constructor; Noticias_Appearing reads its Items to pick the
        /// initial tab and the "Todas" tab.
        /// </summary>
        private RadTabView Tabview { get; set; }

        public string Id
        {
            get { return id1; }
            set
            {
                id1 = value;
                OnPropertyChanged("Id");
            }
        }

        public double SizeBody
        {
            get { return sizeBody; }
            set
            {
                sizeBody = value;
                OnPropertyChanged("SizeBody");
            }
        }

        public double SizeSmall
        {
            get { return sizeSmall; }
            set
            {
                sizeSmall = value;
                OnPropertyChanged("SizeSmall");
            }
        }

        public double SizeTitle
        {
            get { return sizeTitle; }
            set
            {
                sizeTitle = value;
                OnPropertyChanged("SizeTitle");
            }
        }
        public double SizeSubtitle
        {
            get { return sizeSubtitle; }
            set
            {
                sizeSubtitle = value;
                OnPropertyChanged("SizeSubtitle");
            }
        }
        public double SizeTitleN
        {
            get { return sizeTitleN; }
            set
            {
                sizeTitleN = value;
                OnPropertyChanged("SizeTitleN");
            }
        }

        public string SNuevas
        {
            get { return sNuevas; }
            set
            {
                sNuevas = value;
                OnPropertyChanged("SNuevas");
            }
        }

        public double FSize38
        {
            get { return fSize38; }
            set
            {
                fSize38 = value;
                OnPropertyChanged("FSize38");
            }
        }

        public ImageSource SourceLogo => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.LogoBlanco));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));

        public bool IrMenu { get; set; }

        /// <summary>
        /// Holds only the "ColorN" parameters whose Codigo parses as an integer; Parametro1 and
        /// Parametro2 give the two text colors cycled over the items.
        /// </summary>
        private List<Parametro> ColorN { get; set; }

        public GridLength HFooter
        {
            get => hFooter;
            set
            {
                hFooter = value;
                OnPropertyChanged("HFooter");
            }
        }

        public double VCornerRadius
        {
            get => vCornerRadius;
            set
            {
                vCornerRadius = value;
                OnPropertyChanged("VCornerRadius");
            }
        }

        public Thickness MarginOpcion
        {
            get => marginOpcion;
            set
            {
                marginOpcion = value;
                OnPropertyChanged("MarginOpcion");
            }
        }

        /// <summary>
        /// Nombre del archivo de avatar
        /// </summary>
        public string Avatar
        {
            get => avatar;
            set
            {
                avatar = value;
                OnPropertyChanged("Avatar");
            }
        }
        /// <summary>
        /// Id is the news to open as soon as the page first appears; irMenu is passed on to each
        /// detail view model. The page must expose tabView, and the Appearing handler is attached
        /// here, so news, views and fonts are all ready before the first appearance.
        /// </summary>
        public NoticiasVM(Noticias noticias, string id, bool irMenu = false)
        {
            try
            {
                App.DPreferencias.UOpcion = "NoticiasVM";
                Constants.GuardarPreferencias();
                Id = id;
                IrMenu = irMenu;
                Tabview = noticias.tabView;
                noticias.Appearing += Noticias_Appearing;
                var parametros = new ParametrosRepository();
                var pMenu = parametros.GetParametro(App.DPreferencias.Planta, "Menu", "Noticias");
                if (pMenu != null && pMenu.Codigo != null)
                    Titulo = pMenu.Descripcion;
                RegresarCommand = new Command(Regresar);
                TapCommand = new Command(Tap);
                ActualizarNoticias();
                ActualizarViews();
                // Scales fonts by screen area against 288000 and clamps the factor to 0.75..1.6.
                // For example an area of 144000 gives 0.5, raised to 0.75, so SizeBody is 12 and
                // SizeTitle 18.
                var zoom = (App.ScreenHeight * App.ScreenWidth) / 288000;
                if (zoom < 0.75) zoom = 0.75;
                if (zoom > 1.6) zoom = 1.6;
                SizeBody = zoom * 16;
                SizeSmall = zoom * 11;
                SizeTitle = zoom * 24;
                SizeSubtitle = zoom * 12.5;
                SizeTitleN = zoom * 13.5;
                FSize38 = zoom * 38;
                var lparam = parametros.GetParametro(App.DPreferencias.Planta, "CONFIG");
                var param = lparam.FirstOrDefault(i => i.Codigo?.ToUpper() == "FHeight".ToUpper());
                if (param != null && !string.IsNullOrWhiteSpace(param.Codigo) && param.Parametro3>=0)
                {
                    HFooter = new GridLength( param.Parametro3, GridUnitType.Star);
                }
                // "CMargen" drives two values: Parametro3 becomes the corner radius, and
                // Parametro2 is a comma list of left, top, right and bottom margins. For example
                // "4,8" gives a margin of 4, 8, 0, 0, because missing entries stay 0 and an
                // unparsable entry is set to 0 by TryParse.
                var param1 = lparam.FirstOrDefault(i => i.Codigo?.ToUpper() == "CMargen".ToUpper());
                if (param1 != null && !string.IsNullOrWhiteSpace(param1.Codigo) && param1.Parametro3 >= 0)
                {
                    VCornerRadius = param1.Parametro3;
                    if (!string.IsNullOrWhiteSpace(param1.Parametro2))
                    {
                        var left = 0d;
                        var top = 0d;
                        var right = 0d;
                        var bottom = 0d;
                        var pdatos = param1.Parametro2.Split(',', StringSplitOptions.RemoveEmptyEntries);
                        if (pdatos.Length > 0)
                            double.TryParse(pdatos[0], out left);
                        if (pdatos.Length > 1)
                            double.TryParse(pdatos[1], out top);
                        if (pdatos.Length > 2)
                            double.TryParse(pdatos[2], out right);
                        if (pdatos.Length > 3)
                            double.TryParse(pdatos[3], out bottom);
                        MarginOpcion = new Thickness(left, top, right, bottom);
                    }
                }
            }
            catch (Exception bug)
            {
                Constants.GetError(bug);
            }
        }

        /// <summary>
        /// Runs on every appearance: it picks the first tab if none is selected yet, and it handles
        /// the pending Id only once, since Id is cleared afterward. View counts are refreshed here
        /// so returning from a detail page shows new totals.
        /// </summary>
        private void Noticias_Appearing(object sender, EventArgs e)
        {
            if (Tab == null)
                Tab = Tabview.Items.FirstOrDefault();
            if (!string.IsNullOrEmpty(Id))
            {
                // The requested news is searched in the "Todas" tab because that tab holds every
                // item, including those with no tag.
                Tab = Tabview.Items.FirstOrDefault(i => ((ItemTab)i.BindingContext).HeaderText == "Todas");
                if (Tab != null)
                {
                    var noticias =((ItemTab)Tab?.BindingContext).Datos.Select(i => (Noticia)i);
                    OpenId(noticias.FirstOrDefault(i => i.Id.ToString() == Id));
                }
                Id = null;
            }
            ActualizarViews();
        }

        /// <summary>
        /// Loads the colors, the news list and the tag labels, then builds Tabs: first "Todas" with
        /// all news, then one tab per distinct non-empty tag in sorted order. Finally it starts the
        /// asynchronous image load. Any exception is reported through Constants.GetError, which
        /// leaves Tabs unset.
        /// </summary>
        private void ActualizarNoticias()
        {
            try
            {
                var parametros = new ParametrosRepository();
                ColorN = parametros.GetParametro(App.DPreferencias.Planta, "ColorN");
                ColorN = ColorN.Where(i => int.TryParse(i.Codigo, out var j)).ToList();
                var noticiasRepository = new NoticiasRepository();
                var noticias = noticiasRepository.GetNoticias(App.DPreferencias.Planta, App.DPreferencias.Categoria, App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto);
                int no = 1;
                int cont = 0;
                foreach (var item in noticias)
                {
                    item.No = no++;
                    try
                    {
                        var color = ColorN[cont++];
                        item.TColor = color.Parametro1.ToColor();
                        item.TColor2 = color.Parametro2.ToColor();
                        if (cont >= ColorN.Count)
                            cont = 0;
                    }
                    catch { }
                    // Background alternates by position: even numbers use ColorTema19 and odd
                    // numbers use ColorTema20. It sits outside the try, so it is set even when
                    // ColorN is empty.
                    item.BColor = (item.No % 2 == 0) ? (Color)App.Diccionario["ColorTema19"] : (Color)App.Diccionario["ColorTema20"];
                }
                var parametros1 = new ParametrosRepository();
                var ets = parametros1.GetParametro(App.DPreferencias.Planta, "Etiquetas");
                var tabs = new List<ItemTab>() { new ItemTab() { HeaderText = "Todas", Datos = new ObservableCollection<object>(noticias) } };
                var te = noticias.Select(i => i.Etiqueta).Distinct().OrderBy(i => i);
                foreach (var item in te)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        var nc = noticias.Where(i => i.Etiqueta == item);
                        
                        // No is restarted within each tag, so an item shown in both "Todas" and
                        // its tag tab carries the number from the last loop that touched it. The
                        // Tab setter recomputes it when that tab is selected.
                        no = 1;
                        cont = 0;
                        foreach (var item1 in nc)
                        {
                            item1.No = no++;
                            try
                            {
                                var color = ColorN[cont++];
                                if (cont >= ColorN.Count)
                                    cont = 0;
                            }
                            catch { }
                        }

                        var et = ets.FirstOrDefault(i => i.Codigo == item);
                        // The header is the Descripcion of the "Etiquetas" parameter whose Codigo
                        // equals the tag; when none matches, the raw tag text is shown.
                        tabs.Add(new ItemTab() { HeaderText = (et == null) ? item : et.Descripcion, Datos = new ObservableCollection<object>(nc) });
                    }
                }

                Tabs = new ObservableCollection<ItemTab>(tabs);
                ActualizarFotos();
            }
            catch (Exception bug)
            {
                Constants.GetError(bug);
            }
        }

        /// <summary>
        /// Vistas is the number of NoticiaView records whose Id matches the news. Before
        /// ActualizarNoticias sets tabs, the null check yields an empty collection and no counts
        /// are set.
        /// </summary>
        private void ActualizarViews()
        {
            var nViews = new NoticiasViewRepository();
            var viewsN = nViews.GetNoticiasView(App.DPreferencias.Planta, App.DPreferencias.Categoria, App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto);
            var NoticiasView = new ObservableCollection<NoticiaView>(viewsN);
            foreach (var itemTab in tabs ?? new ObservableCollection<ItemTab>())
                itemTab.Datos.ToList().ForEach(i => ((Noticia)i).Vistas = NoticiasView.Count(iv => iv.Id == ((Noticia)i).Id));
            var repository=new NoticiasRepository();
            // The user is identified by the employee number, or by the user name when that number
            // is 0, the same key OpenId writes into each view record.
            var tSC = repository.SinContestar(App.DPreferencias.Planta, App.DPreferencias.Categoria, App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto, App.DPreferencias.NumeroEmpleado==0?App.DPreferencias.Usuario:App.DPreferencias.NumeroEmpleado.ToString(), new DateTimeOffset(App.Now).DateTime);
            if (tSC > 0)
                SNuevas = $"{tSC} Nuevas";
            else
                SNuevas = "";
        }

        /// <summary>
        /// Runs as async void, so the constructor continues without waiting and errors are only
        /// reported through Constants.GetError. Inside the background task, the first item found
        /// with an image is fetched synchronously so it shows quickly; the rest are fetched on
        /// parallel tasks collected in lti. Items without an image just get an empty TextoFoto.
        /// </summary>
        private async void ActualizarFotos()
        {
            try
            {
                await Task.Run(() =>
                {
                    int i = 0;
                    var activo=true;
                    var repository = new NoticiasRepository();
                    //Espera para mostrar la primera antes de los demas
                    var lti = new List<Task>();
                    foreach (ItemTab item0 in Tabs)
                    {
                        
                        var j = i++;
                        foreach (Noticia item in item0.Datos)
                        {
                            
                            if (!string.IsNullOrWhiteSpace( item.Imagen))
                            {
                                
                                var imagen = new Imagen();
                                // A PDF attachment is shown with a placeholder in the same folder.
                                // For example "a\b\doc.pdf" is rebuilt as "a\b\doc.pdf\", and
                                // replacing "doc.pdf\" gives "a\b\ImagenPDF.png".
                                if (item.Imagen.Contains(".pdf"))
                                {
                                    var pdf = string.Empty;
                                    var ls =item.Imagen.Split('\\');
                                    var lanexo = ls[ls.Length - 1];
                                    foreach (var file in ls)
                                    {
                                        pdf += $"{file}\\";
                                    }

                                    imagen.ID = item.Id;
                                    imagen.URL = pdf = pdf.Replace($"{lanexo}\\", "ImagenPDF.png");
                                }
                                else
                                {
                                    imagen.ID = item.Id;
                                    imagen.URL = item.Imagen;
                                }

                                if (activo)//Muestra la primera imagen para que salga rapido
                                {
                                    var imDatos = repository.GetImagensForSize(imagen);
                                    item.Source = ImageSource
                                        .FromStream(() => new MemoryStream(imDatos.Datos));
                                    item.TextoFoto = "";
                                    activo = false;
                                }
                                else//Tarea en paralelo
                                    lti.Add(Task.Factory.StartNew(() =>
                                    {
                                        var imDatos = repository.GetImagensForSize(imagen);
                                        item.Source = ImageSource
                                            .FromStream(() => new MemoryStream(imDatos.Datos));
                                        item.TextoFoto = "";
                                    }));
                            }
                            else
                                item.TextoFoto = "";
                            // GetTotalMemory(true) forces a collection before it measures memory.
                            long mem = GC.GetTotalMemory(true);
                            string txt = mem.ToString("#,#");
                            // i counts tabs, not pictures, so this flush runs for every item of
                            // tabs 5, 10 and so on (i is already 1 during the first tab, so the
                            // first tab never flushes). Tasks left pending outside those tabs are
                            // never waited for here.
                            if (i % 5 == 0)
                            {
                                GC.Collect();
                                Task.WaitAll(lti.ToArray());
                                lti.Clear();
                            }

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
        /// The command parameter is the tapped ViewCell, whose view is bound to a Noticia.
        /// ForceUpdateSize makes the cell remeasure after its counts change.
        /// </summary>
        private void Tap(object celda)
        {
            try
            {
                ViewCell viewCell = celda as ViewCell;
                Noticia noticia = (Noticia)viewCell.View.BindingContext;
                OpenId(noticia);
                viewCell.ForceUpdateSize();
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// Records a view keyed by news Id, plant and employee, refreshes the counts, then opens
        /// the detail page with the whole list of the selected tab so the detail view can move
        /// between its items.
        /// </summary>
        private void OpenId(Noticia noticia)
        {
            if (noticia != null)
            {
                if (noticia == null) return;
                var noticiasView = new NoticiasViewRepository();
                noticiasView.Agregar(new NoticiaView
                {
                    Id = noticia.Id,
                    Planta = App.DPreferencias.Planta,
                    NumeroEmpleado = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString()
                });
                ActualizarViews();
                var noticias = ((ItemTab)Tab?.BindingContext).Datos.Select(i => (Noticia)i);
                AbrirDetalle( new NoticiasDetVM(noticias, noticia.Id, IrMenu) { Etiqueta=noticia.Etiqueta,Titulo=Titulo});
            }
        }

        /// <summary>
        /// Checks the connection and then pushes the detail page only when the modal stack holds
        /// exactly one page, so a tap that arrives while a detail page is already open pushes
        /// nothing. The push is queued on the main thread because callers may not be on it.
        /// </summary>
        public void AbrirDetalle(NoticiasDetVM noticiasDetVM)
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();
                if (App.Current.MainPage.Navigation.ModalStack.Count == 1)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        NoticiasDet noticiasDet = new NoticiasDet(noticiasDetVM);
                        await App.Current.MainPage.Navigation.PushModalAsync(noticiasDet);
                    });
                }
            }
            catch (Exception bug)
            {
                Constants.GetError(bug);
            }
        }

        /// <summary>
        /// Before closing the modal page it refreshes the unread counters of the main page's view
        /// model, when that view model is a MenuAnteriorVM. If this fails, the error is shown and
        /// the application is closed.
        /// </summary>
        public async void Regresar()
        {
            try
            {
                var vm = App.Current.MainPage.BindingContext as MenuAnteriorVM;
                vm?.ActualizarMensajesSinLeer();
                App.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception error)
            {
                await App.Current.MainPage.DisplayAlert("Error", error.Message, "ok");
                DependencyService.Get<ICloseApplication>().CloseApplication();
            }
        }
    }
}
