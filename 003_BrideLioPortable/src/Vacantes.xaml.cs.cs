using PCLAppConnect.Actions;
using PCLAppConnect.CommonHelpers;
using PCLAppConnect.Models;
using PCLAppConnect.NetworkConnection;
using BrideLio.Portable.Views;
using System.Collections.Generic;
using System.Data;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static PCLAppConnect.Actions.EnumList;


namespace BrideLio.Portable
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Vacantes : ContentPage
	{
        #region Declaration
        ListPopup sucursales;
        /// <summary>
        /// Field initializers run before the constructor, so "UrlPublicReports" must already be in
        /// Application.Current.Properties when this page is created; otherwise the indexer throws
        /// and the page is never built.
        /// </summary>
        string urlReportes = Application.Current.Properties["UrlPublicReports"].ToString() + "ASP_IMG/LogoRHByJalnelixURE.jpg";
        string urlReportes2 = "https://www.portal-rh.example/assets/Logo.png";
        string txtBtnMas = "Mas...";
        NetworkData networkData;
        DataTable dt;


        /// <summary>
        /// These are the starting filters: open vacancies with internal recruitment.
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

        List<SolicitudVacante> listSucursales;
        List<SolicitudVacante> listPuestos;
        #endregion

        public Vacantes()
		{
			InitializeComponent ();
        }

        /// <summary>
        /// Builds the template for the extra "More..." item that loads further results.
        /// </summary>
        DataTemplate CrearPlantillaMas()
        {
            // The factory runs once per displayed item, so each item gets its own Label.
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
