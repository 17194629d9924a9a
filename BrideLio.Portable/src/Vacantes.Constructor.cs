using BrideLio.Portable.Views;
using System.Collections.Generic;
using System.Data;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BrideLio.Portable
{
	public partial class Vacantes : ContentPage
	{
        #region Declaration
        string urlLogo = "https://www.portal-rh.example/assets/Logo.png";
        string txtBtnMas = "Mas...";
        DataTable dt;


        /// <summary>
        /// Another program's starting filters (open vacancies, internal recruitment); nothing
        /// reads them.
        /// </summary>
        string vacantestatus = "Abierta";
        string tiporeclutamiento = "INTERNO";
        bool IsCheckficticias = false;
        bool ISCheckInternas = false;
        bool IsCheckExternas = false;
        int countDatos;
        int cantidadTotal;
        int pagina;
        int registropagina;
        int longitudPagina;

        int desde;
        int hasta;
        int idOperador;
        int idEmpresa;

        #endregion

        public Vacantes(string id)
		{
			InitializeComponent ();
            BindingContext = new VacantesVM(this, id);
            CallBack = (BindingContext as VacantesVM).Regresar;
        }

        /// <summary>
        /// Builds the tab strip's overflow button ("Mas..."), which opens the tabs that do not fit.
        /// </summary>
        DataTemplate CrearPlantillaMas()
        {
            // The factory runs each time the template is used, so each overflow button gets its own
            // Label.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Margin = new Thickness(0, 0, 0, 10),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = " Mas...",
                    VerticalTextAlignment = TextAlignment.Center
                };
                // A dynamic resource is looked up again when the "ColorTema3" entry changes, so
                // the label follows a theme switch at runtime. If the key is absent, the label
                // keeps its default text color.
                label.SetDynamicResource(Label.TextColorProperty, "ColorTema3");
                return label;
            });
        }
    }
}
