/*
 * Drives a page that shows one event's photos and lets the user rate, open, download or leave
 * them. The constructor loads the event's images for the current user (the employee number, or the
 * user name when that number is zero) and selects the starting image. It then fetches that image's
 * URL on demand, scales font sizes to the screen area and reads configuration parameters for the
 * footer height and which rating buttons appear. Every rating path ends in SetImage, which updates
 * the item, stores a vote record and then calls Actualizar to copy fresh counts into the existing
 * items. Most handlers catch exceptions, clear IsBusy and pass the error to Constants.GetError.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public class EventosImagenVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The image on display; Actualizar reads its EventoId, and Descargar reads its URL, name
        /// and ids.
        /// </summary>
        private EventoImgBin currentItem;
        private ObservableCollection<EventoImgBin> items;
        private string titulo;
        private double totalImagenes;
        /// <summary>
        /// Starts true so the busy indicator shows while the constructor loads data; the
        /// constructor or its catch block sets it back to false.
        /// </summary>
        private bool isBusy = true;
        private double sizeBody;
        private double sizeSmall;
        private double sizeTitle;
        private double sizeSubtitle;
        private double fSize18;
        /// <summary>
        /// Default footer row height of 0.32 star, replaced in the constructor by the FHeight
        /// parameter when that parameter is usable.
        /// </summary>
        private GridLength hFooter = new GridLength(0.32, GridUnitType.Star);
        /// <summary>
        /// True unless the NoVisRegular parameter has Parametro1 equal to "S"; a missing parameter
        /// also yields true, because the null-conditional comparison gives null != "S".
        /// </summary>
        private bool noVisRegular;
        private bool noVisMalo;
        /// <summary>
        /// Falls back to "Avatar.png" when the stored avatar name is null, empty or whitespace.
        /// </summary>
        private string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;

        /// <summary>
        /// Each read builds a new ImageSource, and its factory wraps the stored logo bytes in a new
        /// MemoryStream whenever the stream is requested.
        /// </summary>
        public ImageSource SourceLogo => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.LogoBlanco));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));


        public Action CallBack { get; set; }
        public Command RegresarCommand { get; set; }
        /// <summary>
        /// Get-only and bound once to Informacion.Abrir, unlike the other commands, which the
        /// constructor assigns.
        /// </summary>
        public Command InformacionCommand { get; } = new Command(Informacion.Abrir);
        public Command DescargarCommand { get; set; }
        public Command CommandLongPress { get; set; }
        public Command CommandSimplePress { get; set; }
        public Command TapLikesCommand { get; set; }
        public Command PopBuenoCommand { get; set; }
        public Command PopRegularCommand { get; set; }
        public Command PopMaloCommand { get; set; }
        public Command TapFotoCommand { get; set; }
        public Command CurrentItemChangedCommand { get; set; }


        public EventoImgBin CurrentItem
        {
            get => currentItem;
            set
            {
                currentItem = value;
                OnPropertyChanged(nameof(CurrentItem));
            }
        }

        public ObservableCollection<EventoImgBin> Items
        {
            get => items;
            set
            {
                items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public string Titulo
        {
            get => titulo;
            set
            {
                titulo = value;
                OnPropertyChanged(nameof(Titulo));
            }
        }

        public double TotalImagenes
        {
            get => totalImagenes;
            set
            {
                totalImagenes = value;
                OnPropertyChanged(nameof(TotalImagenes));
            }
        }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public double SizeBody
        {
            get => sizeBody;
            set
            {
                sizeBody = value;
                OnPropertyChanged(nameof(SizeBody));
            }
        }

        public double SizeSmall
        {
            get => sizeSmall;
            set
            {
                sizeSmall = value;
                OnPropertyChanged(nameof(SizeSmall));
            }
        }

        public double SizeTitle
        {
            get => sizeTitle;
            set
            {
                sizeTitle = value;
                OnPropertyChanged(nameof(SizeTitle));
            }
        }

        public double SizeSubtitle
        {
            get => sizeSubtitle;
            set
            {
                sizeSubtitle = value;
                OnPropertyChanged(nameof(SizeSubtitle));
            }
        }

        public double FSize18
        {
            get => fSize18;
            set
            {
                fSize18 = value;
                OnPropertyChanged(nameof(FSize18));
            }
        }

        public GridLength HFooter
        {
            get => hFooter;
            set
            {
                hFooter = value;
                OnPropertyChanged(nameof(HFooter));
            }
        }

        public bool NoVisRegular
        {
            get => noVisRegular;
            set
            {
                noVisRegular = value;
                OnPropertyChanged(nameof(NoVisRegular));
            }
        }

        public bool NoVisMalo
        {
            get => noVisMalo;
            set
            {
                noVisMalo = value;
                OnPropertyChanged(nameof(NoVisMalo));
            }
        }

        public string Avatar
        {
            get => avatar;
            set
            {
                avatar = value;
                OnPropertyChanged(nameof(Avatar));
            }
        }

        public EventosImagenVM(int eventoId, int id, int totalFotos, string eTitulo, Action callBack)
        {
            try
            {
                // Records this page as the last option and saves preferences before anything else,
                // so the save happens even if the loading below throws.
                App.DPreferencias.UOpcion = "EventosImagenVM";
                Constants.GuardarPreferencias();
                CallBack = callBack;
                TotalImagenes = totalFotos;
                Titulo = eTitulo;
                RegresarCommand = new Command(Regresar);
                DescargarCommand = new Command(Descargar);
                CurrentItemChangedCommand = new Command<object>(CurrentItemChanged);
                CommandLongPress = new Command<object>(LongPress);
                CommandSimplePress = new Command<object>(SimplePress);
                TapLikesCommand = new Command<object>(TapLikes);
                PopBuenoCommand = new Command<object>(PopBueno);
                PopRegularCommand = new Command<object>(PopRegular);
                PopMaloCommand = new Command<object>(PopMalo);
                TapFotoCommand = new Command<object>(TapFoto);
                EventosImgBinRepository tableRepository = new EventosImgBinRepository();
                // Loads the event's images for the current user, using the same
                // employee-number-or-user-name key as every repository call in this class.
                List<EventoImgBin> tableItems = tableRepository.GetEventosImgBinRango(App.DPreferencias.Planta, eventoId, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), false, -1, -1);
                Items = new ObservableCollection<EventoImgBin>(tableItems);
                // Items are identified throughout by Id, together with IsVisibleImage where both
                // are compared. Here Id alone picks the first match, which can be null when no
                // image has that id.
                EventoImgBin item = Items.FirstOrDefault(i => i.Id == id);
                // Loads the URL of the starting image before it becomes CurrentItem. If no item
                // matches id, CargarImagen's own catch reports the error and CurrentItem stays
                // null.
                CargarImagen(id);
                CurrentItem = item;
                // Scale is the screen area divided by 288000, clamped to 0.8–1.6. For example,
                // 360×800 gives 1.0, so SizeBody is 16. 720×1280 gives 3.2, which is clamped to
                // 1.6, so SizeBody is 25.6. 320×480 gives about 0.53, which is raised to 0.8, so
                // SizeBody is 12.8.
                double scale = (App.ScreenHeight * App.ScreenWidth) / 288000;
                if (scale < 0.8) scale = 0.8;
                if (scale > 1.6) scale = 1.6;
                SizeBody = scale*16;
                SizeSmall = scale*11.5;
                SizeTitle = scale*24;
                SizeSubtitle = scale*15;
                FSize18 = scale*18;
                ParametrosRepository repoParam = new ParametrosRepository();
                Parametro fHeight = repoParam.GetParametro(App.DPreferencias.Planta,"CONFIG", "FHeight");
                // The footer height is replaced only when the parameter exists, has a non-blank
                // Codigo and a Parametro3 of zero or more. Zero is accepted and gives a zero-star
                // row.
                if (fHeight != null && !string.IsNullOrWhiteSpace(fHeight.Codigo))
                {
                    if (fHeight.Parametro3 >= 0)
                    {
                        HFooter = new GridLength(fHeight.Parametro3, GridUnitType.Star);
                    }
                }
                // Busy is cleared before the visibility parameters are read, so the page is usable
                // even while those two lookups run.
                IsBusy = false;
                ParametrosRepository repoParam1 = new ParametrosRepository();
                var  noview = repoParam1.GetParametro(App.DPreferencias.Planta, "CONFIG", "NoVisRegular");
                NoVisRegular = noview?.Parametro1 != "S";
                noview = repoParam1.GetParametro(App.DPreferencias.Planta, "CONFIG", "NoVisMalo");
                NoVisMalo = noview?.Parametro1 != "S";
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private async void TapFoto(object celda)
        {
            try
            {
                // Pushes the full-screen view only when the modal stack holds 2 or 3 pages; at any
                // other depth a tap does nothing.
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 2 || Application.Current.MainPage.Navigation.ModalStack.Count == 3)
                {
                    // A null cell passes the cast and returns; a value of another type throws and
                    // is reported by the catch.
                    EventoImgBin imagen = (EventoImgBin)celda;
                    if (imagen == null) return;
                    EventosImagenFull eventosImagenFull = new EventosImagenFull(imagen.EventoId, imagen.Id, imagen.URLBytee, imagen.Nombre);
                    await App.Current.MainPage.Navigation.PushModalAsync(eventosImagenFull);
                }
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private async void LongPress(object celda)
        {
            try
            {
                EventoImgBin eSecionada = (EventoImgBin)celda;
                if (eSecionada == null) return;
                // The item is found by both Id and IsVisibleImage so that the change lands on the
                // matching entry in Items, not on the bound cell object itself.
                EventoImgBin eventoImg = Items.FirstOrDefault(i => i.Id == eSecionada.Id && i.IsVisibleImage == eSecionada.IsVisibleImage);
                if (eventoImg == null) return;
                // With UsaHoraServer set, the choice comes from an action sheet; otherwise the
                // item's IsOpen flag is toggled to show or hide its own rating popup.
                if (App.DPreferencias.UsaHoraServer)
                {
                    List<string> botones = new List<string> { "Bueno" };
                    botones.Add("Regular");
                    botones.Add("Malo");
                    // The result is matched against the button texts. "Cancelar" or dismissing the
                    // sheet matches none of them, so nothing changes.
                    string codigo = await Application.Current.MainPage.DisplayActionSheet(eventoImg.Titulo, "Cancelar", "Me gusta", botones.ToArray());
                    // "Me gusta" goes through SimplePress, so it toggles rather than always
                    // setting Bueno.
                    if (codigo == "Me gusta") SimplePress(eventoImg);
                    if (codigo == "Bueno") PopBueno(eventoImg);
                    if (codigo == "Regular") PopRegular(eventoImg);
                    if (codigo == "Malo") PopMalo(eventoImg);
                }
                else
                {
                    eventoImg.IsOpen = !eventoImg.IsOpen;
                }
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private void SimplePress(object celda)
        {
            try
            {
                EventoImgBin eSecionada = (EventoImgBin)celda;
                if (eSecionada == null) return;
                EventoImgBin evento = Items.FirstOrDefault(i => i.Id == eSecionada.Id && i.IsVisibleImage == eSecionada.IsVisibleImage);
                if (evento == null) return;
                // Toggles between no rating and Bueno. For example, Seleccion 3 (Malo) becomes 0
                // and Seleccion 0 becomes 1; SetImage receives the original cell, not the
                // looked-up item.
                if (evento.Seleccion > 0)
                    SetImage(celda, 0);
                else
                    SetImage(celda, 1);
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private async void TapLikes(object celda)
        {
            try
            {
                EventoImgBin nSecionada = (EventoImgBin)celda;
                // Waits 600 ms before checking the modal depth, and opens the likes summary only
                // when 2 or 3 pages are on the stack.
                await System.Threading.Tasks.Task.Delay(600);
                if (App.Current.MainPage.Navigation.ModalStack.Count == 2 || App.Current.MainPage.Navigation.ModalStack.Count == 3)
                    await OpenEventosLikes(nSecionada);
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        /// <summary>
        /// PopBueno, PopRegular and PopMalo differ only in the code they pass to SetImage: 1, 2 or
        /// 3.
        /// </summary>
        private void PopBueno(object celda)
        {
            try
            {
                SetImage(celda, 1);
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private void PopRegular(object celda)
        {
            try
            {
                SetImage(celda, 2);
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private void PopMalo(object celda)
        {
            try
            {
                SetImage(celda, 3);
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private void SetImage(object celda, int view)
        {
            try
            {
                // Marks the page busy for the duration of the update; the normal path and the
                // catch clear it again.
                IsBusy = true;
                EventoImgBin eSecionada = (EventoImgBin)celda;
                if (eSecionada == null) return;
                EventoImgBin eventoImg = Items.FirstOrDefault(i => i.Id == eSecionada.Id && i.IsVisibleImage == eSecionada.IsVisibleImage);
                if (eventoImg == null) return;
                // Rating codes are 0 for none, 1 for Bueno, 2 for Regular and 3 for Malo. Any
                // other value gets the default Like icon and "Opinion" text, but the raw code is
                // still stored and saved.
                eventoImg.Seleccion = view;
                switch (view)
                {
                    case 1:
                        eventoImg.ImgLike = "PopBueno.png";
                        eventoImg.TextoLike = "Bueno";
                        break;
                    case 2:
                        eventoImg.ImgLike = "PopRegular.png";
                        eventoImg.TextoLike = "Regular";
                        break;
                    case 3:
                        eventoImg.ImgLike = "PopMalo.png";
                        eventoImg.TextoLike = "Malo";
                        break;
                    default:
                        eventoImg.ImgLike = "Like.png";
                        eventoImg.TextoLike = "Opinion";
                        break;
                }
                // IsVisibleImage chooses where the vote goes: an image-level record keyed by event
                // and image id, or an event-level record keyed only by the event id.
                if (eventoImg.IsVisibleImage)
                {
                    EventosImgViewRepository repository = new EventosImgViewRepository();
                    repository.Agregar(new EventoImgView
                    {
                        EventoId = eventoImg.EventoId,
                        NumEmpleado = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(),
                        Planta = App.DPreferencias.Planta,
                        Vistas = view,
                        Descarga = false,
                        EventoImgId = eventoImg.Id,
                    });
                }
                else
                {
                    EventosViewRepository repository = new EventosViewRepository();
                    repository.Agregar(new EventoView
                    {
                        Id = eventoImg.EventoId,
                        NumeroEmpleado = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(),
                        Planta = App.DPreferencias.Planta,               
                        View = view
                    });
                }   
                // Order matters here. Actualizar copies TxtDetLikes from the repository onto every
                // matching item, and the next line then blanks it again for the item just rated.
                eventoImg.IsOpen = false;
                Actualizar();
                eventoImg.TxtDetLikes = "";
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private void Actualizar()
        {
            try
            {
                EventosImgBinRepository tableRepository = new EventosImgBinRepository();
                // Reloads the whole event for CurrentItem's EventoId, so a null CurrentItem throws
                // into the catch below. The reload uses GetEventosImgBin rather than the ranged
                // query from the constructor.
                List<EventoImgBin> tableItems = tableRepository.GetEventosImgBin(App.DPreferencias.Planta, CurrentItem.EventoId, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), false);
                foreach (EventoImgBin item in tableItems)
                {
                    // Updates existing objects in place instead of replacing Items, so CurrentItem
                    // and bindings keep pointing at the same instances. Rows that are not already
                    // in Items are ignored.
                    EventoImgBin eve = Items.FirstOrDefault(i => i.Id == item.Id && i.IsVisibleImage == item.IsVisibleImage);
                    if (eve != null)
                    {
                        eve.ImgLike = item.ImgLike;
                        eve.Seleccion = item.Seleccion;
                        eve.Malo = item.Malo;
                        eve.Bueno = item.Bueno;
                        eve.Regular = item.Regular;
                        eve.Click = item.Click;
                        eve.Descarga = item.Descarga;
                        eve.TxtDetLikes = item.TxtDetLikes;
                    }
                }
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private async System.Threading.Tasks.Task OpenEventosLikes(EventoImgBin evento)
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();
                List<EventoVistas> vistas;
                // IsVisibleTitulo selects event-level votes, keyed by the item's Id, or
                // image-level votes, keyed by EventoId and Id.
                if (evento.IsVisibleTitulo)
                {
                    EventosViewRepository viewRepository = new EventosViewRepository();
                    vistas = viewRepository.GetEventosVistas(App.DPreferencias.Planta, evento.Id);
                }
                else
                {
                    EventosImgViewRepository viewRepository = new EventosImgViewRepository();
                    vistas = viewRepository.GetEventosVistas(App.DPreferencias.Planta, evento.EventoId, evento.Id);
                }
                // Builds the summary from the vote list. For example, Vista values [1, 1, 3, 0]
                // give Bueno 2, Regular 0, Malo 1 and Total 4. Total counts every entry, including
                // codes other than 1–3.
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
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private void CargarImagen(int id)
        {
            try
            {
                EventoImgBin eventoImg = Items.FirstOrDefault(i => i.Id == id);
                // Fetches the URL only while URLBytee is blank, then caches it on the item so
                // later visits skip the repository. A null item throws into the catch.
                if (string.IsNullOrWhiteSpace(eventoImg.URLBytee))
                {
                    IsBusy = true;
                    ImgRepository imgRepository = new ImgRepository();
                    eventoImg.URLBytee = imgRepository.GetUrl("eventos", eventoImg.URLText);
                    IsBusy = false;
                }
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private async void CurrentItemChanged(object item)
        {
            try
            {
                // Runs the lookup on a thread-pool task, so CargarImagen and the IsBusy and
                // URLBytee changes it makes happen off the calling thread.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // The command parameter is ignored; the handler reads CurrentItem as it stands
                    // when the task runs.
                    if (CurrentItem != null)
                    {
                        CargarImagen(CurrentItem.Id);
                    }
                });
            }
            catch (Exception e)
            {
                Constants.GetError(e);
            }
        }


        public async System.Threading.Tasks.Task<bool> CheckMyPermissionAsync()
        {
            try
            {
                // Checks storage permission and, if it is not granted, requests it and checks
                // again. The result is true only when the final status is Granted, and any
                // exception gives false.
                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.StoragePermission>();

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // The request result itself is not used; the decision rests on the second
                    // status check.
                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.StoragePermission>();
                    var storagePermission = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.StoragePermission>();
                    return storagePermission == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
                }
                return true;
            }
            catch (Exception)
            {
                IsBusy = false;
                return false;
            }
        }

        private async void Descargar()
        {
            try
            {
                bool rslt = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea descargar la imagen?", "Si", "No");
                if (rslt)
                {
                    // Downloads CurrentItem's URL through the platform IFileHelper only when
                    // permission is available; otherwise shows a refusal alert.
                    if (await CheckMyPermissionAsync())
                        DependencyService.Get<IFileHelper>().DownloadFile(CurrentItem.URLBytee, "Jaldavan", CurrentItem.Nombre, "image/*");
                    else
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alto", "No tiene permiso de descargar archivos.", "OK");
                    // The download record, with Vistas -1 and Descarga true, is added whenever the
                    // user confirms, whether or not the permission check passed.
                    EventosImgViewRepository repository = new EventosImgViewRepository();
                    repository.Agregar(new EventoImgView
                    {
                        EventoId = CurrentItem.EventoId,
                        NumEmpleado = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(),
                        Planta = App.DPreferencias.Planta,
                        Vistas = -1,
                        Descarga = true,
                        EventoImgId = CurrentItem.Id,
                    });
                }
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private async void Regresar()
        {
            try
            {
                // The caller's callback runs before this page is popped, so it executes while the
                // page is still on the modal stack.
                CallBack?.Invoke();
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }
    }
}
