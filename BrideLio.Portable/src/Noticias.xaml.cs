using Xamarin.Forms;

namespace BrideLio.Portable
{
    public partial class Noticias : ContentPage
    {
        public System.Action CallBack { get; set; }

        public Noticias(string id, bool irMenu = false)
        {
            InitializeComponent();
            BindingContext = new NoticiasVM(this, id, irMenu);
            // Taken from the view model just created above, so it cannot be set before
            // BindingContext.
            CallBack = (BindingContext as NoticiasVM).Regresar;
        }

        protected override bool OnBackButtonPressed()
        {
            // Runs the same back action as the header button, which closes the page itself; the
            // default back handling runs only when it is unset.
            CallBack?.Invoke();
            return CallBack != null || base.OnBackButtonPressed();
        }
    }
}
