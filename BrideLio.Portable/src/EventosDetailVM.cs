/*
 * Shows one event's images one page at a time and records the user's ratings and downloads for
 * them. The constructor scales sizes to the screen, works out the page count, loads the first page
 * through CargarPagina and reads an optional footer height. Siguiente and Anterior fetch the next
 * or previous range of rows from the repository and pass it to CargarPagina. CargarPagina sets the
 * start and end flags, replaces EventosImg and starts ActualizarFotos to load the image bytes. The
 * rating commands all lead to SetImage, which stores the choice and then calls Actualizar to
 * refresh the counters on the loaded items in place.
 */
using Plugin.Permissions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    public class EventosDetailVM : NotifyPropertyChangedBase
    {
        #region Propiedades Forms Source
        /// <summary>
        /// Each get builds a new ImageSource whose stream factory reads the LogoBlanco preference
        /// bytes when the factory runs, so it uses the value held at load time.
        /// </summary>
        public ImageSource SourceLogo { get { return ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.LogoBlanco)); } }
        public ImageSource SourceRegresar { get { return ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.Regresar)); } }
        #endregion
        #region Comandos
        public Command RegresarCommand { get; set; }
        /// <summary>
        /// This is the only command built when the field is initialized, and it has no setter. The
        /// other commands are assigned in the constructor.
        /// </summary>
        public Command InformacionCommand { get; } = new Command(Informacion.Abrir);
        public Command CerrarCommand { get; set; }
        public Command DescargarCommand { get; set; }
        public Command PopBuenoCommand { get; set; }
        public Command PopRegularCommand { get; set; }
        public Command PopMaloCommand { get; set; }
        public Command OpenDescripcionCommand { get; set; }
        public Command CommandLongPress { get; set; }
        public Command CommandSimplePress { get; set; }
        public Command TapLikesCommand { get; set; }
        public Command AnteriorCommand { get; set; }
        public Command SiguienteCommand { get; set; }
        public Command TapCommand { get; set; }
        #endregion
        #region Propiedades en Pantalla
        /// <summary>
        /// Holds only the rows of the current page. CargarPagina replaces the whole collection on
        /// each page change, while Actualizar and the press handlers change items inside it.
        /// </summary>
        private ObservableCollection<EventoImgBin> eventosImg;
        public ObservableCollection<EventoImgBin> EventosImg
        {
            get { return eventosImg; }
            set
            {
                eventosImg = value;
                OnPropertyChanged("EventosImg");
            }
        }
        private EventoClick eventoGeneral;
        public EventoClick EventoGeneral
        {
            get { return eventoGeneral; }
            set
            {
                eventoGeneral = value;
                OnPropertyChanged("EventoGeneral");
            }
        }
        private int sizeLetra;
        public int SizeLetra
        {
            get { return sizeLetra; }
            set
            {
                sizeLetra = value;
                OnPropertyChanged("SizeLetra");
            }
        }
        private GridLength ancho;
        public GridLength Ancho
        {
            get { return ancho; }
            set
            {
                ancho = value;
                OnPropertyChanged("Ancho");
            }
        }
        private Thickness marginRegresar;
        public Thickness MarginRegresar
        {
            get { return marginRegresar; }
            set
            {
                marginRegresar = value;
                OnPropertyChanged("MarginRegresar");
            }
        }
        /// <summary>
        /// Total row count across all pages. CargarPagina compares the last loaded Row with it to
        /// decide whether a next page exists.
        /// </summary>
        private int totalImagenes;
        public int TotalImagenes
        {
            get { return totalImagenes; }
            set
            {
                totalImagenes = value;
                OnPropertyChanged("TotalImagenes");
            }
        }
        /// <summary>
        /// Page size. It is the divisor for TotalPaginas and sets the width of each row range that
        /// Siguiente and Anterior request.
        /// </summary>
        private int paginaImagenes;
        public int PaginaImagenes
        {
            get { return paginaImagenes; }
            set
            {
                paginaImagenes = value;
                OnPropertyChanged("PaginaImagenes");
            }
        }
        /// <summary>
        /// Starts true so the view shows busy until the constructor finishes. Both the normal path
        /// and the catch in the constructor set it back to false.
        /// </summary>
        private Boolean isBusy = true;
        public Boolean IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        private int totalPaginas;
        public int TotalPaginas
        {
            get
            {
                return totalPaginas;
            }
            set
            {
                totalPaginas = value;
                OnPropertyChanged("TotalPaginas");
            }
        }

        /// <summary>
        /// One-based page number shown to the user. Siguiente and Anterior change it by one only
        /// after a page has been loaded, and it is not bounded by TotalPaginas here.
        /// </summary>
        private int pagina;
        public int Pagina
        {
            get
            {
                return pagina;
            }
            set
            {
                pagina = value;
                OnPropertyChanged("Pagina");
            }
        }
        /// <summary>
        /// These back the previous and next controls. CargarPagina recomputes them from the Row
        /// numbers of each loaded page.
        /// </summary>
        private bool isVisibleInicio = true;
        private bool isVisibleFin = false;
        public bool IsVisibleInicio
        {
            get { return isVisibleInicio; }
            set
            {
                isVisibleInicio = value;
                OnPropertyChanged("IsVisibleInicio");
            }
        }
        public bool IsVisibleFin
        {
            get { return isVisibleFin; }
            set
            {
                isVisibleFin = value;
                OnPropertyChanged("IsVisibleFin");
            }
        }

        private double sizeBody; public double SizeBody
        {
            get { return sizeBody; }
            set
            {
                sizeBody = value;
                OnPropertyChanged("SizeBody");
            }
        }

        private double sizeSmall; public double SizeSmall
        {
            get { return sizeSmall; }
            set
            {
                sizeSmall = value;
                OnPropertyChanged("SizeSmall");
            }
        }

        private double sizeTitle; public double SizeTitle
        {
            get { return sizeTitle; }
            set
            {
                sizeTitle = value;
                OnPropertyChanged("SizeTitle");
            }
        }

        private double sizeSubtitle; public double SizeSubtitle
        {
            get { return sizeSubtitle; }
            set
            {
                sizeSubtitle = value;
                OnPropertyChanged("SizeSubtitle");
            }
        }
        private double fSize18; public double FSize18
        {
            get { return fSize18; }
            set
            {
                fSize18 = value;
                OnPropertyChanged("FSize18");
            }
        }
        /// <summary>
        /// Defaults to 0.32 star. The constructor replaces it only when the configuration parameter
        /// supplies a non-negative value.
        /// </summary>
        GridLength hFooter = new GridLength(0.32, GridUnitType.Star); public GridLength HFooter
        {
            get { return hFooter; }
            set
            {
                hFooter = value;
                OnPropertyChanged("HFooter");
            }
        }
        /// <summary>
        /// Falls back to "Avatar.png" when the stored avatar name is null, empty or whitespace.
        /// </summary>
        string avatar = (string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar);
        public string Avatar { get => avatar; set { avatar = value; OnPropertyChanged("Avatar"); } }
        #endregion
        /// <summary>
        /// All setup runs inside one try. An exception at any step skips the remaining steps,
        /// clears IsBusy and is passed to Constants.GetError.
        /// </summary>
        public EventosDetailVM(EventosDetail eventosDetail, EventoClick eventoClick, List<EventoImgBin> eventoImgBins, int totalImagenes, int paginaImagenes)
        {
            try
            {
                // Records this screen as the last opened option and saves the preferences before
                // anything else is loaded.
                App.DPreferencias.UOpcion = "EventosDetailVM";
                Constants.GuardarPreferencias();
                TotalImagenes = totalImagenes;
                PaginaImagenes = paginaImagenes;
                EventoGeneral = eventoClick;
                RegresarCommand = new Command(Regresar);
                CerrarCommand = new Command(Cerrar);
                DescargarCommand = new Command(Descargar);
                PopBuenoCommand = new Command(PopBueno);
                PopRegularCommand = new Command(PopRegular);
                PopMaloCommand = new Command(PopMalo);
                OpenDescripcionCommand = new Command(OpenDescripcion);
                CommandLongPress = new Command(LongPress);
                CommandSimplePress = new Command(SimplePress);
                TapLikesCommand = new Command(TapLikes);
                AnteriorCommand = new Command(Anterior);
                SiguienteCommand = new Command(Siguiente);
                TapCommand = new Command(Tap);
                // Scales 35 against a 1280 reference height. The cast applies to the product, then
                // integer division truncates: a height of 1000 gives 35000 / 1280 = 27.
                SizeLetra = (int)(App.ScreenHeight * 35) / 1280;
                // Inversely proportional to height: a height of 1280 gives 0.1 star and a height
                // of 640 gives 0.2 star.
                Ancho = new GridLength((1280.0 / App.ScreenHeight) * 0.1, GridUnitType.Star);
                // Offsets scale with height. A height of 1280
                // gives a left offset of 5 and top and bottom offsets of -275.
                MarginRegresar = new Thickness(App.ScreenHeight * 5 / 1280 , App.ScreenHeight * -275 / 1280, 0, App.ScreenHeight * -275 / 1280);
                // PaginaImagenes must already be set, because it is the divisor. With 25 images at
                // 10 per page this gives (25 - 1) / 10 + 1 = 3. A page size of 0 throws here, so the
                // catch skips the font sizes and footer below.
                TotalPaginas = (totalImagenes - 1) / PaginaImagenes + 1;
                // Set to 1 whatever rows eventoImgBins holds. The start and end flags are derived
                // separately from the Row numbers in CargarPagina.
                Pagina = 1;
                // Must run after TotalImagenes is set, because CargarPagina compares the last Row
                // with it. It also starts the image loading.
                CargarPagina(eventoImgBins);
                // Screen area relative to 720 by 400, clamped to the range 0.75 to 1.60. For
                // example, 720 by 400 gives 1.0 and SizeBody 16, while 1080 by 600 gives 2.25,
                // which is clamped to 1.60 and gives SizeBody 25.6.
                var escala = App.ScreenHeight * App.ScreenWidth / (720d * 400);
                if (escala < 0.75) escala = 0.75;
                if (escala > 1.60) escala = 1.60;
                SizeBody = escala * 16;
                SizeSmall = escala * 11.5;
                SizeTitle = escala * 24;
                SizeSubtitle = escala * 15;
                FSize18 = escala * 18;


                // HFooter changes only when the parameter exists, has a non-blank Codigo and has a
                // Parametro3 of zero or more. A value of 0 is accepted and gives a zero-star
                // footer row.
                ParametrosRepository p = new ParametrosRepository();
                Parametro parametro = p.GetParametro(App.DPreferencias.Planta, "CONFIG", "FHeight");
                if (parametro != null && !string.IsNullOrWhiteSpace(parametro.Codigo) && parametro.Parametro3 >= 0)
                {
                    HFooter = new GridLength(parametro.Parametro3, GridUnitType.Star);
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// Opens the image page only when the modal stack holds exactly two pages. After the push
        /// the count is three, so further taps do nothing until that page is popped.
        /// </summary>
        private async void Tap(object imagen)
        {
            try
            {
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 2)
                {
                    if (imagen != null)
                    {
                        EventoImgBin eventoImgBin = (EventoImgBin)imagen;
                        if (eventoImgBin != null)
                        {
                            // Actualizar is handed over as a delegate. Whenever EventosImagen
                            // invokes it, the counters on the items in EventosImg are refreshed in
                            // place.
                            var eventosImagen = new EventosImagen(eventoImgBin.EventoId, eventoImgBin.Id, TotalImagenes, EventoGeneral.Titulo, Actualizar);
                            await Application.Current.MainPage.Navigation.PushModalAsync(eventosImagen);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// The start flag comes from the first image row and the end flag from the last row of the
        /// list. With a page size of 10 and 25 images, rows 1 to 10 hide the start control (Row 1)
        /// and show the end control (10 &lt; 25). Rows 21 to 25 show the start control and hide the
        /// end control (25 == 25). On an empty list, both lifted comparisons against null are
        /// false, so the flags keep their previous values.
        /// </summary>
        private void CargarPagina(List<EventoImgBin> eventoImgBins)
        {
            try
            {
                // Rows whose IsVisibleImage is false are skipped for the start check. The end
                // check uses the last row whatever its kind.
                EventoImgBin eventoImgBin = eventoImgBins.FirstOrDefault(i => i.IsVisibleImage);
                if (eventoImgBin?.Row == 1)
                    IsVisibleInicio = false;
                if (eventoImgBin?.Row > 1)
                    IsVisibleInicio = true;

                EventoImgBin eventoImgMax = eventoImgBins.LastOrDefault();
                if (eventoImgMax?.Row < TotalImagenes)
                    IsVisibleFin = true;
                if (eventoImgMax?.Row == TotalImagenes)
                    IsVisibleFin = false;

                // Assigns a new collection instead of clearing the old one, so the setter raises a
                // change for EventosImg. ActualizarFotos is async void and is not awaited, so this
                // method returns before the images arrive.
                EventosImg = new ObservableCollection<EventoImgBin>(eventoImgBins);
                ActualizarFotos();
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// Runs on a thread pool task and requests the rows from the last Row + 1 to the last Row +
        /// PaginaImagenes. For example, a last Row of 10 with a page size of 10 requests rows 11 to
        /// 20.
        /// </summary>
        private async void Siguiente()
        {
            try
            {
                await  Task.Run(() => { 
                    IsBusy = true;
                    EventosImgBinRepository r = new EventosImgBinRepository();
                    EventoImgBin eventoImgBin = EventosImg.LastOrDefault();
                    if (eventoImgBin != null)
                    {
                        int numFrom = eventoImgBin.Row + 1;
                        // The user key is NumeroEmpleado as text, or Usuario when that number is
                        // 0. Every repository call in this class that takes a user key uses the
                        // same rule.
                        List<EventoImgBin> eventoImgBins = r.GetEventosImgBinRango(eventoGeneral.Planta, eventoGeneral.Id, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), false, numFrom, numFrom + (PaginaImagenes - 1));
                        CargarPagina(eventoImgBins);
                        // Reached only when EventosImg had a last row. With an empty collection
                        // nothing is loaded and the page number stays the same.
                        Pagina += 1;
                    }
                    IsBusy = false;
                });
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// The range ends one before the first image Row and starts PaginaImagenes - 1 rows
        /// earlier. For example, a first Row of 11 with a page size of 10 requests rows 1 to 10. A
        /// first Row of 5 would request rows -4 to 4, and that range is passed to the repository
        /// unchanged.
        /// </summary>
        private async void Anterior()
        {
            try
            {
                await Task.Run(() => { 
                IsBusy = true;
                EventosImgBinRepository r = new EventosImgBinRepository();
                EventoImgBin eventoImgBin = EventosImg.FirstOrDefault(i => i.IsVisibleImage);
                if (eventoImgBin != null)
                {
                    int numHasta = eventoImgBin.Row - 1;
                    List<EventoImgBin> eventoImgBins = r.GetEventosImgBinRango(eventoGeneral.Planta, eventoGeneral.Id, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), false, numHasta - (PaginaImagenes - 1), numHasta);
                    CargarPagina(eventoImgBins);
                    Pagina -= 1;
                }
                IsBusy = false;
                });
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// Loads the bytes for each item that has a URL. The first such item loads inside the outer
        /// task before any others are queued. The rest run as parallel tasks, and after every fifth
        /// item the loop waits for the queued tasks. With 12 items, the waits happen after items 5
        /// and 10, and the tasks for items 11 and 12 are left running without a wait.
        /// </summary>
        private async void ActualizarFotos()
        {
            // Declared outside the lambda so the loop can count every item, including those
            // skipped for a blank URL. This count drives the waits every fifth item.
            int i = 0;
            try
            {
                await Task.Run(() => { 
                bool first = true;
                EventosImgBinRepository repository = new EventosImgBinRepository();

                    List<Task> tasks = new List<Task>();
                    foreach (var item in EventosImg)
                    {
                        i++;
                        if (!string.IsNullOrWhiteSpace(item.URLText))
                        {
                            Imagen imagen = new Imagen { ID = item.Id, URL = item.URLText };
                            if (first)
                            {
                                Imagen imDatos = repository.GetImagensForSize(imagen, App.ScreenWidthPixels, 50000);
                                // The stream factory captures imDatos, so each time the source is
                                // opened it gets a new MemoryStream over the same bytes.
                                // IsVisibleCargando is cleared only after Source is assigned.
                                item.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imDatos.Datos));
                                item.IsVisibleCargando = false;
                                first = false;
                            }
                            else
                            {
                                tasks.Add(Task.Factory.StartNew(() =>
                                {
                                    Imagen imDatos = repository.GetImagensForSize(imagen, App.ScreenWidthPixels, 50000);

                                    item.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imDatos.Datos));
                                    item.IsVisibleCargando = false;
                                }));
                            }
                        }
                        // GetTotalMemory(true) forces a full collection before it returns, and
                        // this happens on every item.
                        var memoria = GC.GetTotalMemory(true);
                        var txt = memoria.ToString("#,#");
                        if ((i % 5) == 0)
                        {
                            GC.Collect();
                            // A failed download surfaces here as an AggregateException. That ends
                            // the loop for the remaining items, and the catch reports it.
                            Task.WaitAll(tasks.ToArray());
                            tasks.Clear();
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// The modal stack is checked only after the 600 ms delay. If another handler pushes a
        /// modal within that time, the count is no longer two and the likes page is not opened.
        /// </summary>
        private async void TapLikes(object celda)
        {
            try
            {
                EventoImgBin eventoImgBin = (EventoImgBin)celda;
                await Task.Delay(600);
                
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 2)
                    await OpenEventosLikes(eventoImgBin);
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }

        }

        /// <summary>
        /// Title rows, where IsVisibleTitulo is true, load the views for the whole event by the
        /// row's Id. Image rows load them by EventoId and image Id. Vista values 1, 2 and 3 are
        /// counted as Bueno, Regular and Malo, while Total counts every entry: the values 1, 1, 3
        /// and 0 give 2, 0, 1 and a Total of 4.
        /// </summary>
        private async Task OpenEventosLikes(EventoImgBin evento)
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();
                List<EventoVistas> vistas;
                if (evento.IsVisibleTitulo)
                {
                    EventosViewRepository viewRepository = new EventosViewRepository();
                    vistas = viewRepository.GetEventosVistas(App.DPreferencias.Planta ,evento.Id);
                }
                else
                {
                    EventosImgViewRepository viewRepository = new EventosImgViewRepository();
                    vistas = viewRepository.GetEventosVistas(App.DPreferencias.Planta ,evento.EventoId, evento.Id);
                }
                EventoVistas EventoVista = new EventoVistas
                {
                    IsVisibleTitulo = true,
                    Bueno = vistas.Count(i => i.Vista == 1),
                    Regular = vistas.Count(i => i.Vista == 2),
                    Malo = vistas.Count(i => i.Vista == 3),
                    Total = vistas.Count()
                };
                EventosLike eventosLike = new EventosLike(vistas, EventoVista);
                await Application.Current.MainPage.Navigation.PushModalAsync(eventosLike);
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// Reloads every row for the event, not just one range. It copies the counters onto the
        /// items of the current page that match on both Id and IsVisibleImage, so a title row and
        /// an image row with equal Id stay separate. Reloaded rows that are not on the current page
        /// are ignored. TextoLike and Source are not copied, so they keep their current values.
        /// </summary>
        private void Actualizar()
        {
            try
            {
                EventosImgBinRepository repository = new EventosImgBinRepository();
                List<EventoImgBin> regEventosDetail = repository.GetEventosImgBin(EventoGeneral.Planta, EventoGeneral.Id,
                App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), false);
                // When no page has been loaded yet, the full reloaded list becomes the collection.
                if (EventosImg == null)
                    EventosImg = new ObservableCollection<EventoImgBin>(regEventosDetail);
                else
                {
                    foreach (EventoImgBin item in regEventosDetail)
                    {
                        EventoImgBin eventoImgBin = EventosImg.FirstOrDefault(i => i.Id == item.Id && i.IsVisibleImage == item.IsVisibleImage);
                        if (eventoImgBin != null)
                        {
                            eventoImgBin.Malo = item.Malo;
                            eventoImgBin.Bueno = item.Bueno;
                            eventoImgBin.Regular = item.Regular;
                            eventoImgBin.Click = item.Click;
                            eventoImgBin.Descarga = item.Descarga;
                            eventoImgBin.ImgLike = item.ImgLike;
                            eventoImgBin.Seleccion = item.Seleccion;
                            eventoImgBin.TxtDetLikes = item.TxtDetLikes;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// Toggles the item found in EventosImg by Id and IsVisibleImage, not the argument itself.
        /// A null argument or an item that is not found leaves everything unchanged.
        /// </summary>
        private void OpenDescripcion(object celda)
        {
            try
            {
                EventoImgBin evImagen = (EventoImgBin)celda;
                if (evImagen == null)
                    return;
                EventoImgBin eventoImg = EventosImg.FirstOrDefault(i => i.Id == evImagen.Id && i.IsVisibleImage == evImagen.IsVisibleImage);
                if (eventoImg == null)
                    return;
                eventoImg.IsOpenDescripcion = !eventoImg.IsOpenDescripcion;
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// Checks the storage permission and requests it if it is not granted. The result then
        /// rests on a second status check, not on the value the request returned. Any exception
        /// gives false.
        /// </summary>
        public async Task<bool> CheckMyPermissionAsync()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // Pregunto permiso
                    var results = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();

                    // Vuelvo a revisar el permiso
                    var storeagePermission = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();

                    return storeagePermission == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
                }
                else
                    return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Asks for confirmation first and looks up the item only after "Si". The download needs
        /// storage permission, and the file is saved under the item's Nombre.
        /// </summary>
        private async void Descargar(object celda)
        {
            try
            {
                bool rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea descargar la imagen?", "Si", "No");
                if (rslt)
                {
                    EventoImgBin evImagen = (EventoImgBin)celda;
                    if (evImagen == null)
                        return;
                    EventoImgBin eventoImg = EventosImg.FirstOrDefault(i => i.Id == evImagen.Id && i.IsVisibleImage == evImagen.IsVisibleImage);
                    if (eventoImg == null)
                        return;
                    if (await CheckMyPermissionAsync())
                    {
                        ImgRepository imgRepository = new ImgRepository();
                        string url = imgRepository.GetUrl("eventos", eventoImg.URLText);
                        DependencyService.Get<IFileHelper>().DownloadFile(url, "Jaldavan", eventoImg.Nombre, "image/*");
                    }
                    else
                        await Application.Current.MainPage.DisplayAlert("Alto", "No tiene permiso de descargar archivos.", "OK");

                    #region Visto
                    // Runs after the permission branch, so the download record is written whether
                    // or not the download started. It is written only for image rows.
                    EventosImgViewRepository repository = new EventosImgViewRepository();
                        if (eventoImg.IsVisibleImage)
                        {
                            // Vistas is -1 with Descarga set to true, whereas SetImage stores the
                            // rating value 1 to 3 with Descarga set to false.
                            repository.Agregar(new EventoImgView
                            {
                                EventoId = eventoImg.EventoId,
                                NumEmpleado = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(),
                                Planta = App.DPreferencias.Planta,
                                Vistas = -1,
                                Descarga = true,
                                EventoImgId = eventoImg.Id
                            });
                        }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// When the UsaHoraServer preference is set, shows an action sheet with "Me gusta" and the
        /// three ratings. Otherwise it only toggles IsOpen on the matched item.
        /// </summary>
        private async void LongPress(object celda)
        {
            try
            {
                EventoImgBin evImagen = (EventoImgBin)celda;
                if (evImagen == null)
                    return;
                EventoImgBin eventoImg = EventosImg.FirstOrDefault(i => i.Id == evImagen.Id && i.IsVisibleImage == evImagen.IsVisibleImage);
                if (eventoImg == null)
                    return;
                if (App.DPreferencias.UsaHoraServer)
                {
                    List<String> lista = new List<string> { "Bueno" };
                    lista.Add("Regular");
                    lista.Add("Malo");
                    // DisplayActionSheet returns the text of the button that was pressed.
                    // "Cancelar", or closing the sheet, matches none of the four branches, so
                    // nothing happens.
                    string codigo = await Application.Current.MainPage.DisplayActionSheet(eventoImg.Titulo, "Cancelar", "Me gusta", lista.ToArray());
                    if (codigo == "Me gusta")
                        SimplePress(eventoImg);
                    if (codigo == "Bueno")
                        PopBueno(eventoImg);
                    if (codigo == "Regular")
                        PopRegular(eventoImg);
                    if (codigo == "Malo")
                        PopMalo(eventoImg);
                }
                else
                {
                    eventoImg.IsOpen = !eventoImg.IsOpen;
                }
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// Works as a toggle. Any rating above 0 is cleared to 0, and otherwise the rating is set
        /// to 1. A Seleccion of 2 becomes 0, and the next press makes it 1.
        /// </summary>
        private void SimplePress(object celda)
        {
            try
            {
                EventoImgBin eventoImg = (EventoImgBin)celda;
                if (eventoImg == null)
                    return;
                EventoImgBin evento = EventosImg.FirstOrDefault(i => i.Id == eventoImg.Id && i.IsVisibleImage == eventoImg.IsVisibleImage);
                if (evento == null)
                    return;
                if (evento.Seleccion > 0)
                    SetImage(celda, 0);
                else
                    SetImage(celda, 1);
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// The three Pop handlers differ only in the value they pass: 1, 2 or 3. These match the
        /// cases in SetImage and the Vista counts in OpenEventosLikes.
        /// </summary>
        private void PopBueno(object celda)
        {
            try
            {
                SetImage(celda, 1);
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        private void PopRegular(object celda)
        {
            try
            {
                SetImage(celda, 2);
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        private void PopMalo(object celda)
        {
            try
            {
                SetImage(celda, 3);
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// Updates the matched item first, then stores the choice. Image rows go to
        /// EventosImgViewRepository with the image Id, and title rows go to EventosViewRepository
        /// keyed by the event Id. Any value other than 1 to 3, including the 0 from SimplePress,
        /// takes the default case and is still stored with that value.
        /// </summary>
        private void SetImage(object celda, Int32 view)
        {
            try
            {
                EventoImgBin eventoImg = (EventoImgBin)celda;
                if (eventoImg == null)
                    return;
                EventoImgBin evento = EventosImg.FirstOrDefault(i => i.Id == eventoImg.Id && i.IsVisibleImage == eventoImg.IsVisibleImage);
                if (evento == null)
                    return;

                evento.Seleccion = view;

                switch (view)
                {
                    case 1:
                        evento.ImgLike = "PopBueno.png";
                        evento.TextoLike = "Bueno";
                        break;
                    case 2:
                        evento.ImgLike = "PopRegular.png";
                        evento.TextoLike = "Regular";
                        break;
                    case 3:
                        evento.ImgLike = "PopMalo.png";
                        evento.TextoLike = "Malo";
                        break;
                    default:
                        evento.ImgLike = "Like.png";
                        evento.TextoLike = "Opinion";
                        break;
                }
                // The record type depends on the row kind. Only image rows carry EventoImgId,
                // while title rows use the Id of eventoGeneral.
                if (evento.IsVisibleImage)
                {
                    var repositoryimg = new EventosImgViewRepository();
                    repositoryimg.Agregar(new EventoImgView
                    {
                        EventoId = evento.EventoId,
                        NumEmpleado = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(),
                        Planta = App.DPreferencias.Planta,
                        Vistas = view,
                        Descarga = false,
                        EventoImgId = evento.Id
                    });
                }
                else
                {
                    var repository = new EventosViewRepository();
                    repository.Agregar(new EventoView
                    {
                        Id = eventoGeneral.Id,
                        NumeroEmpleado = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(),
                        Planta = App.DPreferencias.Planta,
                        View = view
                    });
                }
                evento.IsOpen = false;
                // Actualizar copies Seleccion and ImgLike back from the repository, so the values
                // set above remain only if the reloaded rows include the new record.
                Actualizar();
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// The pop is started without await, so only exceptions thrown before the task is returned
        /// reach this catch.
        /// </summary>
        private void Regresar()
        {
            try
            {
                Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// After confirmation, unregisters through the IRegister service and replaces MainPage with
        /// a new Login page. This drops the navigation stack of the previous main page, including
        /// its modal pages.
        /// </summary>
        private async void Cerrar()
        {
            try
            {
                bool rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea cerrar sesión?", "Si", "No");
                if (rslt)
                {
                    DependencyService.Get<IRegister>().UnRegistrar();
                    Application.Current.MainPage = new Login(true);
                }
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

    }
}
