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
        string urlReportes2 = "https://www.portal-rh.example/assets/Logo.png";
        string txtBtnMas = "Mas...";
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

        #endregion

        public Vacantes(string id)
		{
			InitializeComponent ();
            BindingContext = new VacantesVM(this, id);
            CallBack = (BindingContext as VacantesVM).Regresar;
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
