/*
 * Builds the view model for a modal screen that shows one news image and lets the user download
 * it. The constructor records the screen in preferences, creates the commands and derives font
 * sizes and the footer height from the screen size and a plant parameter. The download command
 * runs three steps in order: confirm with the user, check or request storage permission, then hand
 * the URL and name to the platform file helper. The back command just pops the modal page.
 */
using System;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLio.Portable.ViewModel
{
    /// <summary>
    /// View model for the news image screen: sizes text, reads the footer height and downloads the
    /// image after confirmation and a storage permission check.
    /// </summary>
    public class NoticiasImagenVM : NotifyPropertyChangedBase
    {
        #region Propiedades
        /// <summary>
        /// Each load of the image opens a new stream over the byte array kept in preferences.
        /// </summary>
        public ImageSource SourceLogo => ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.LogoBlanco));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.Regresar));
        public Command RegresarCommand { get; set; }
        /// <summary>
        /// Assigned by a property initializer, so it exists before the constructor body runs, even
        /// when that body throws.
        /// </summary>
        public Command InformacionCommand { get; } = new Command(Informacion.Abrir);
        public Command DescargarCommand { get; set; }
        public string Nombre { get; set; }
        public string URL { get; set; }

        private double sizeBody;
        public double SizeBody { get { return sizeBody; } set { sizeBody = value; OnPropertyChanged(); } }

        private double sizeSmall, sizeTitle, sizeSubtitle;
        public double SizeSmall { get { return sizeSmall; } set { sizeSmall = value; OnPropertyChanged(); } }
        public double SizeTitle { get { return sizeTitle; } set { sizeTitle = value; OnPropertyChanged(); } }
        public double SizeSubtitle { get { return sizeSubtitle; } set { sizeSubtitle = value; OnPropertyChanged(); } }

        private double heightReq;
        public double HeightReq { get { return heightReq; } set { heightReq = value; OnPropertyChanged(); } }

        private double widthReq;
        public double WidthReq { get { return widthReq; } set { widthReq = value; OnPropertyChanged(); } }

        private GridLength hFooter = new GridLength(0.25, GridUnitType.Star);
        public GridLength HFooter { get => hFooter; set { hFooter = value; OnPropertyChanged(); } }

        private string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;
        public string Avatar { get => avatar; set { avatar = value; OnPropertyChanged(); } }

        private bool isVisibleRImage;
        public bool IsVisibleRImage { get { return isVisibleRImage; } set { isVisibleRImage = value; OnPropertyChanged(); } }
        #endregion Propiedades

        /// <summary>
        /// An exception at any step skips the remaining setup and goes to Constants.GetError;
        /// properties assigned after that point keep their defaults.
        /// </summary>
        public NoticiasImagenVM(string url, string nombre)
        {
            try
            {
                // The image-related option is hidden when preferences say the server time is in
                // use.
                IsVisibleRImage = !App.DPreferencias.UsaHoraServer;
                // The screen's name is stored and saved at once, before any other setup.
                App.DPreferencias.UOpcion = "NoticiasImagenVM";
                Constants.GuardarPreferencias();

                Nombre = nombre;
                URL = url;

                RegresarCommand = new Command(Regresar);
                DescargarCommand = new Command(Descargar);

                // Text scale relative to a 288000-pixel area, clamped to 0.8–1.6; e.g. 480x800
                // gives 1.33, so body text is about 21.3.
                double escala = (App.ScreenHeight * App.ScreenWidth) / 288000;
                if (escala < 0.8) escala = 0.8;
                if (escala > 1.6) escala = 1.6;

                SizeBody = escala * 16;
                SizeSmall = escala * 11.5;
                SizeTitle = escala * 24;
                SizeSubtitle = escala * 15;

                // The image request size stays at 300 whatever the screen scale.
                WidthReq = 300;
                HeightReq = 300;

                ParametrosRepository parametrosRepository = new ParametrosRepository();
                Parametro param = parametrosRepository.GetParametro(App.DPreferencias.Planta, "CONFIG", "FHeight");
                // Footer height comes from parameter FHeight only when set and non-negative;
                // otherwise it keeps 0.25 star.
                if (param != null && !string.IsNullOrWhiteSpace(param.Codigo) && param.Parametro3 >= 0)
                {
                    // Parametro3 is used as a star weight, so 0.5 gives the footer half a share of
                    // the star space, and 0 leaves it no share.
                    HFooter = new GridLength(param.Parametro3, GridUnitType.Star);
                }
            }

            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// Returns true when storage access is already granted; otherwise asks once and reports the
        /// state read after the request. Any exception counts as not granted.
        /// </summary>
        public async Task<bool> CheckMyPermissionAsync()
        {
            try
            {
                Plugin.Permissions.Abstractions.PermissionStatus status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.StoragePermission>();
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    Plugin.Permissions.Abstractions.PermissionStatus results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.StoragePermission>();
                    // The status returned by the request is not used; the answer comes from a
                    // fresh check made after the prompt closes.
                    Plugin.Permissions.Abstractions.PermissionStatus storeagePermission = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.StoragePermission>();
                    return storeagePermission == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private async void Descargar()
        {
            try
            {
                #region Pregunta de descarga
                // Nothing is downloaded unless the user answers yes.
                bool rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", $"¿Desea descargar la imagen?", "Si", "No");

                // Answering No ends the method with no further message.
                if (rslt)
                {
                    if (await CheckMyPermissionAsync())
                        DependencyService.Get<IFileHelper>().DownloadFile(URL, "Jaldavan", Nombre, "image/*");
                    else
                        await Application.Current.MainPage.DisplayAlert("Alto", "No tiene permiso de descargar archivos.", "OK");
                }
                #endregion Pregunta de descarga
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
                // Awaiting the pop lets a navigation failure reach the catch below.
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }
    }
}
