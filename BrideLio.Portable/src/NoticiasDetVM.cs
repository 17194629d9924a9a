/*
 * Backs a news detail page that pages through its own copy of the list it receives. The
 * constructor selects the item with the given id by setting Index, which fills CurrentItem and
 * logs a view, then scales fonts and reads the footer height. Each current-item change stores a
 * view record on a background thread and recounts Vistas for all items. Tapping the photo resolves
 * its URL: PDF links are saved once into app data and opened with the system launcher, and other
 * images open on an image page. Regresar pops one modal page, or two when IrMenu is set.
 */
using Newtonsoft.Json.Linq;
using BrideLio.Portable.Views;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public class NoticiasDetVM : NotifyPropertyChangedBase
    {
        public ImageSource SourceLogo => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.LogoBlanco));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));

        private string titulo;
        private int iD;
        private string etiqueta;
        private Noticia currentItem;
        private ObservableCollection<Noticia> items;
        private double sizeBody;
        private double sizeSmall;
        private double sizeTitle;
        private double sizeTitle2;
        private double sizeSubtitle;
        /// <summary>
        /// Backs Index, the position in items that selects CurrentItem.
        /// </summary>
        private int index;
        private double fSize38;
        private EventoClick eventoSelected;

        public Command AplicarCommand { get; set; }
        public Command RegresarCommand { get; set; }
        public Command InformacionCommand { get; } = new Command(Informacion.Abrir);
        public Command CurrentItemChangedCommand { get; set; }
        public Command TapFotoCommand { get; set; }

        public string Titulo { get => titulo; set { titulo = value; OnPropertyChanged("Titulo"); } }
        public int ID { get => iD; set { iD = value; OnPropertyChanged("ID"); } }
        public string Etiqueta { get => etiqueta; set { etiqueta = value; OnPropertyChanged("Etiqueta"); } }
        public Noticia CurrentItem { get {
                return currentItem; }
            set {
                currentItem = value; OnPropertyChanged("CurrentItem"); } }
        public ObservableCollection<Noticia> Items { get => items; set { items = value; OnPropertyChanged("Items"); } }
        public double SizeBody { get {
                return sizeBody; }
            set {
                sizeBody = value; OnPropertyChanged("SizeBody"); } }
        public double SizeSmall { get {
                return sizeSmall; }
            set {
                sizeSmall = value; OnPropertyChanged("SizeSmall"); } }
        public double SizeTitle { get {
                return sizeTitle; }
            set {
                sizeTitle = value; OnPropertyChanged("SizeTitle"); } }
        public double SizeTitle2 { get {
                return sizeTitle2; }
            set {
                sizeTitle2 = value; OnPropertyChanged("SizeTitle2"); } }
        public double SizeSubtitle { get {
                return sizeSubtitle; }
            set {
                sizeSubtitle = value; OnPropertyChanged("SizeSubtitle"); } }
        /// <summary>
        /// Setting it loads the item at that position and logs a view. An out-of-range index or
        /// null items throws before the assignment, and the empty catch leaves CurrentItem
        /// unchanged while Index still raises its notification.
        /// </summary>
        public int Index { get {
                return index; }
            set {
                index = value;
                try
                {
                    CurrentItem = items[index];
                    CurrentItemChanged();
                }
                catch { }
                OnPropertyChanged("Index"); } }

        public double FSize38 { get {
                return fSize38; }
            set {
                fSize38 = value; OnPropertyChanged("FSize38"); } }
        public EventoClick EventoSelected { get => eventoSelected; set { eventoSelected = value; OnPropertyChanged("EventoSelected"); } }
        /// <summary>
        /// Default star weight for the footer unless the "CONFIG"/"FHeight" parameter overrides it.
        /// </summary>
        GridLength hFooter = new GridLength(0.25, GridUnitType.Star);
        public GridLength HFooter
        {
            get => hFooter;
            set { hFooter = value; OnPropertyChanged("HFooter"); }
        }
        string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;
        public string Avatar { get => avatar; set { avatar = value; OnPropertyChanged("Avatar"); } }

        /// <summary>
        /// When true, Regresar pops two modal pages instead of one.
        /// </summary>
        public bool IrMenu { get; set; }

        /// <summary>
        /// ID must be set before Actualizar, which looks the item up by it. An exception is
        /// reported and the steps after it are skipped, leaving their defaults.
        /// </summary>
        public NoticiasDetVM(IEnumerable<Noticia> list, int id, bool irMenu = false)
        {
            try
            {
                App.DPreferencias.UOpcion = "NoticiasDetVM";
                Constants.GuardarPreferencias();
                IrMenu = irMenu;
                RegresarCommand = new Command(Regresar);
                CurrentItemChangedCommand = new Command(CurrentItemChanged);

                ID = id;
                Actualizar(list);
                TapFotoCommand = new Command(TapFoto);

                // Same clamp as the list page; a ratio of 1.6 gives SizeTitle 38.4 and FSize38
                // 60.8, while 0.75 gives 18 and 28.5.
                double ratio = App.ScreenHeight * App.ScreenWidth / 288000;
                if (ratio < 0.75) ratio = 0.75;
                if (ratio > 1.6) ratio = 1.6;
                SizeBody = ratio * 16;
                SizeSmall = ratio * 11.5;
                SizeTitle = ratio * 24;
                SizeTitle2 = ratio * 20;
                SizeSubtitle = ratio * 15;
                FSize38 = ratio * 38;

                ParametrosRepository repository = new ParametrosRepository();
                Parametro parHeight = repository.GetParametro(App.DPreferencias.Planta, "CONFIG", "FHeight");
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

        private void TapFoto()
        {
            try
            {
                OpenImage();
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// Async void exceptions would not reach TapFoto's catch, so this method reports its own
        /// failures, including a null CurrentItem.
        /// </summary>
        private async void OpenImage()
        {
            try
            {
            string urlImagen = CargarImagen();
            // Any URL containing ".pdf" anywhere, matched by case, is treated as a PDF.
            if (urlImagen.Contains(".pdf"))
            {
                string filePath = await DownloadPdfFileAsync( urlImagen);
                if (filePath != null)
                {
                    await Launcher.OpenAsync(new OpenFileRequest
                    {
                        File = new ReadOnlyFile(filePath)
                    });
                }
                
            }else
            {
                NoticiasImagen notiImagen = new NoticiasImagen(urlImagen, "NOTICIAS");
                await Application.Current.MainPage.Navigation.PushModalAsync(notiImagen);
            }
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }


        /// <summary>
        /// The file name is the last backslash-separated part of CurrentItem.Imagen, not of url;
        /// "docs\a.pdf" gives "a.pdf", and a value without backslashes is used whole. An existing
        /// file with that name is returned without downloading. Download errors propagate to
        /// OpenImage; only write errors are shown here and return null, which OpenImage skips.
        /// </summary>
        private async Task<string> DownloadPdfFileAsync(string url)
        {
            var namepdf = CurrentItem.Imagen.Split('\\');
            string nombre = namepdf[namepdf.Length-1];
            string filePath = Path.Combine(FileSystem.AppDataDirectory, nombre);

            if (File.Exists(filePath))
                return filePath;

            var httpClient = new HttpClient();
            var pdfBytes = await httpClient.GetByteArrayAsync(url);

            try
            {
                File.WriteAllBytes(filePath, pdfBytes);

                return filePath;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
            }

            return null;
        }


        /// <summary>
        /// Resolves the current item's Imagen under the "noticias" key; a null CurrentItem throws,
        /// and OpenImage reports it.
        /// </summary>
        private string CargarImagen()
        {
                ImgRepository repository = new ImgRepository();
                return repository.GetUrl("noticias", CurrentItem.Imagen);
        }

        /// <summary>
        /// Every call adds a new view record, so Vistas counts records rather than distinct
        /// viewers. Both the Index setter and CurrentItemChangedCommand trigger it.
        /// </summary>
        private async void CurrentItemChanged()
        {
            await Task.Run(() =>
            {
                if (CurrentItem != null)
                {
                    //GUARDA VIEW DE NOTICIAS
                    NoticiasViewRepository viewRepository = new NoticiasViewRepository();
                    viewRepository.Agregar(new NoticiaView
                    {
                        Id = CurrentItem.Id,
                        Planta = App.DPreferencias.Planta,
                        NumeroEmpleado = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario :
                            App.DPreferencias.NumeroEmpleado.ToString()
                    });
                    ActualizarViews();
                }
            });
        }

        /// <summary>
        /// When no item matches ID, CurrentItem stays null and Index stays 0. Setting Index assigns
        /// CurrentItem again by position and logs the view.
        /// </summary>
        private void Actualizar(IEnumerable<Noticia> list)
        {
            Items = new ObservableCollection<Noticia>(list);
            Noticia item = Items?.FirstOrDefault(i => i.Id == ID);
            if (item != null)
            {
                CurrentItem = item;
                Index = Items.IndexOf(item);
            }
        }

        /// <summary>
        /// Counts view records per Id over items, e.g. two records for Id 4 set that item's Vistas
        /// to 2.
        /// </summary>
        private void ActualizarViews()
        {
            NoticiasViewRepository viewRepository = new NoticiasViewRepository();
            List<NoticiaView> list = viewRepository.GetNoticiasView(App.DPreferencias.Planta, App.DPreferencias.Categoria,
                App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto);
            ObservableCollection<NoticiaView> NoticiasView = new ObservableCollection<NoticiaView>(list);
            foreach (var item in items)
                item.Vistas = NoticiasView.Count(iv => iv.Id == item.Id);
        }

        /// <summary>
        /// The pops are not awaited; with IrMenu the second one is issued right after the first.
        /// </summary>
        private void Regresar()
        {
            try
            {
                Application.Current.MainPage.Navigation.PopModalAsync();
                if (IrMenu)
                    Application.Current.MainPage.Navigation.PopModalAsync();
            }

            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }
    }
}
