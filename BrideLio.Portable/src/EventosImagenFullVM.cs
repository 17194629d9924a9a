/*
 * View model for a full-screen page showing one event image. It serves the logo and back-button
 * images from byte arrays in the stored preferences, and sets four font sizes scaled to the screen
 * area. It exposes two commands. Back closes the top modal page. Download asks for confirmation,
 * checks storage permission, hands the URL to the platform file helper and stores a download
 * record. The constructor also saves this view model's name as the current option in the
 * preferences.
 */
using System;
using Xamarin.Forms;
using Telerik.XamarinForms.Common;
using System.Threading.Tasks;
using System.IO;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace BrideLio.Portable
{
    public class EventosImagenFullVM : NotifyPropertyChangedBase
    {
        public ImageSource SourceLogo
        {
            get
            {
                // Each get returns a new ImageSource, and its factory opens a fresh MemoryStream
                // over the stored bytes whenever the image loads.
                return ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.LogoBlanco));
            }
        }
        public ImageSource SourceRegresar
        {
            get
            {
                return ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));
            }
        }
        public Command RegresarCommand { get; set; }
        public Command DescargarCommand { get; set; }
        public string Nombre { get; set; }
        public string URL { get; set; }
        public int EventoId { get; set; }
        public int Id { get; set; }

        private double sizeBody;
        public double SizeBody
        {
            get { return sizeBody; }
            set
            {
                sizeBody = value;
                OnPropertyChanged("SizeBody");
            }
        }
        private double sizeSmall;
        public double SizeSmall
        {
            get { return sizeSmall; }
            set
            {
                sizeSmall = value;
                OnPropertyChanged("SizeSmall");
            }
        }
        private double sizeTitle;
        public double SizeTitle
        {
            get { return sizeTitle; }
            set
            {
                sizeTitle = value;
                OnPropertyChanged("SizeTitle");
            }
        }
        private double sizeSubtitle;
        public double SizeSubtitle
        {
            get { return sizeSubtitle; }
            set
            {
                sizeSubtitle = value;
                OnPropertyChanged("SizeSubtitle");
            }
        }

        private bool isVisibleRImage;
        public bool IsVisibleRImage
        {
            get { return isVisibleRImage; }
            set
            {
                isVisibleRImage = value;
                OnPropertyChanged("IsVisibleRImage");
            }
        }

        public EventosImagenFullVM(int eventoId, int id, string url, string nombre)
        {
            try
            {
                // The back image shows only when UsaHoraServer is false.
                IsVisibleRImage = !App.DPreferencias.UsaHoraServer;

                App.DPreferencias.UOpcion = "EventosImagenFullVM";
                Constants.GuardarPreferencias();

                Nombre = nombre;
                URL = url;
                EventoId = eventoId;
                Id = id;

                RegresarCommand = new Command(Regresar);
                DescargarCommand = new Command(Descargar);

                // The scale is the screen area divided by 288000, clamped to 0.8–1.6. For example,
                // 600×480 gives 1.0, so the body is 16, small 11.5, title 24 and subtitle 15. A
                // 720×1280 screen gives 3.2, which clamps to 1.6, so the body is 25.6.
                var size = (App.ScreenHeight * App.ScreenWidth) / 288000;
                if (size < 0.8)
                    size = 0.8;
                if (size > 1.6)
                    size = 1.6;
                SizeBody = size * 16;
                SizeSmall = size * 11.5;
                SizeTitle = size * 24;
                SizeSubtitle = size * 15;
            }
            catch (Exception ex)
            {
                // If an earlier step throws, the later assignments are skipped, so the commands or
                // sizes may stay unset.
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// Returns true at once if storage is already granted. Otherwise it requests permission and
        /// then reads the status again rather than using the request result. Any exception yields
        /// false.
        /// </summary>
        public async Task<bool> CheckMyPermissionAsync()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                    var storeagePermission = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
                    return storeagePermission == PermissionStatus.Granted;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This is async void because it is a Command handler, so every exception must be caught
        /// here.
        /// </summary>
        private async void Descargar()
        {
            try
            {
                var rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea descargar la imagen?", "Si", "No");
                if (rslt)
                {
                    // The file is downloaded only with permission, and the user sees a message
                    // when permission is missing.
                    if (await this.CheckMyPermissionAsync())
                        DependencyService.Get<IFileHelper>().DownloadFile(URL, "Jaldavan", Nombre, "image/*");
                    else
                        await Application.Current.MainPage.DisplayAlert("Alto", "No tiene permiso de descargar archivos.", "OK");

                    // The record is stored whenever the user confirms, whether or not permission
                    // was granted. NumEmpleado falls back to Usuario when NumeroEmpleado is 0.
                    var repository = new EventosImgViewRepository();
                    repository.Agregar(new EventoImgView()
                    {
                        EventoId = EventoId,
                        NumEmpleado = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(),
                        Planta = App.DPreferencias.Planta,
                        Vistas = -1,
                        Descarga = true,
                        EventoImgId = Id
                    });
                }
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        private async void Regresar()
        {
            try
            {
                // This pops the top modal page from the main page's navigation stack.
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }
    }
}
