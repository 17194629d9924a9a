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
            // Runs the same back action as the header button, then still lets the default back
            // handling run.
            CallBack?.Invoke();
            return base.OnBackButtonPressed();
        }
    }
}
