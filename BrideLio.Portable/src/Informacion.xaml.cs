using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    /// <summary>
    /// The profile of whoever is signed in (InformacionVM), opened from the avatar of a screen's
    /// header through its InformacionCommand.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Informacion : ContentPage
    {
        public Informacion()
        {
            InitializeComponent();
            BindingContext = new InformacionVM();
        }

        /// <summary>
        /// Shows the profile over the current screen.
        /// </summary>
        public static async void Abrir()
        {
            try
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new Informacion());
            }
            catch (System.Exception error)
            {
                Constants.GetError(error);
            }
        }
    }
}
