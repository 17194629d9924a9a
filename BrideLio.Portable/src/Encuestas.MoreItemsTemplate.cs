using System.Reflection;
using Plugin.Media;
#if false // another program's constructor (LayoutRefreshView, RPUtilidadesUI, sideDrawer): only CreateMoreItemsTemplate is built
using BrideLio.Portable.Class;
using BrideLio.Portable.Telerik_Functions;
#endif
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
#if false
using static Xamarin.Essentials.Permissions;
#endif

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Encuestas : ContentPage
    {
#if false
        public Encuestas ()
		{
			try
			{
				InitializeComponent ();

				LayoutRefreshView rfvEncuestas = (LayoutRefreshView)this.FindByName("rfvEncuestas");
				rfvEncuestas.RefreshColor = (Color)Application.Current.Resources["ColorTema1"];
				rfvEncuestas.RefreshCommand = new Command(() =>
				{
					// The command only clears the indicator, so a pull shows the spinner briefly
					// and reloads nothing; without this line the spinner would stay on.
					rfvEncuestas.IsRefreshing = false;
				});

					sideDrawer.Transition = new Telerik.XamarinForms.Primitives.SideDrawerReveal();
			}
			catch (System.Exception ex)
			{
				// Any failure while building the page is reported here instead of thrown, so the
				// page may open partly set up.
				RPUtilidadesUI.FillErrorReport(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, ex);
			}
		}
#endif

		private static DataTemplate CreateMoreItemsTemplate()
		{
			// The factory runs once per use of the template, giving each item its own label.
			return new DataTemplate(() =>
			{
				Label lblMas = new Label
				{
					Margin = new Thickness(0, 0, 0, 10),
					BackgroundColor = Color.Transparent,
					HorizontalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					Text = " Mas..."
				};
				// A dynamic resource keeps the label colour in step if "ColorTema3" is replaced at
				// runtime, unlike the one-time lookup used for the refresh colour.
				lblMas.SetDynamicResource(Label.TextColorProperty, "ColorTema3");
				return lblMas;
			});
		}
	}
}
