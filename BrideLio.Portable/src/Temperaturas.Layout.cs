/*
 * Builds the Temperaturas page's visual tree in code. A three-by-three grid holds a bound logo in
 * its center cell, and a content grid spanning all nine cells draws a header, a separator and a
 * body over it. The body stacks filter controls, a pull-to-refresh list and a row of total cards.
 * Static helpers give labels, pickers, date pickers and cards a shared font and bind their size to
 * FuenteLetra. Colors come from dynamic resources, so they follow later changes to the ColorTema
 * entries.
 */
using System;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;

namespace BrideLio.Portable
{
    public partial class Temperaturas : ContentPage
    {
        /// <summary>
        /// Children are assembled bottom-up and Content is assigned last. The list is registered
        /// under "Lista" in the page's name scope, reusing an existing scope if one is set, and is
        /// also stored in the Lista field.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            this.SetDynamicResource(BackgroundColorProperty, "ColorTema2");

            var gridPrincipal = new Grid();
            gridPrincipal.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            gridPrincipal.ColumnDefinitions.Add(new ColumnDefinition());
            gridPrincipal.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            gridPrincipal.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.67, GridUnitType.Star) });
            gridPrincipal.RowDefinitions.Add(new RowDefinition());
            gridPrincipal.RowDefinitions.Add(new RowDefinition());

            var logo = new Image { WidthRequest = 1 };
            Grid.SetRow(logo, 1);
            Grid.SetColumn(logo, 1);
            logo.SetBinding(Image.SourceProperty, "SourceLogo");
            gridPrincipal.Children.Add(logo);

            var gridContenido = new Grid();
            Grid.SetRowSpan(gridContenido, 3);
            Grid.SetColumnSpan(gridContenido, 3);
            gridContenido.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridContenido.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridContenido.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Encabezado con botón de regreso y título
            var gridEncabezado = new Grid();
            gridEncabezado.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            gridEncabezado.ColumnDefinitions.Add(new ColumnDefinition());

            var botonRegresar = new RadButton
            {
                Margin = new Thickness(5, 10, 0, 0),
                BackgroundColor = Color.Transparent,
                HeightRequest = 50
            };
            botonRegresar.SetBinding(RadButton.BackgroundImageProperty, "SourceRegresar");
            botonRegresar.SetBinding(Button.CommandProperty, "RegresarCommand");
            botonRegresar.Style = ObtenerEstilo("ActionButtonStyle");
            gridEncabezado.Children.Add(botonRegresar);

            var titulo = new Label
            {
                Margin = new Thickness(0),
                FontFamily = "Helvetica",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(titulo, 0);
            Grid.SetColumnSpan(titulo, 2);
            titulo.SetBinding(Label.TextProperty, "Titulo");
            titulo.SetDynamicResource(Label.TextColorProperty, "ColorTema9");
            gridEncabezado.Children.Add(titulo);

            gridContenido.Children.Add(gridEncabezado);

            var separador = new RadBorder
            {
                Margin = new Thickness(0),
                BorderThickness = new Thickness(3)
            };
            Grid.SetRow(separador, 1);
            separador.SetDynamicResource(RadBorder.BorderColorProperty, "ColorTema");
            gridContenido.Children.Add(separador);

            var gridCuerpo = new Grid();
            Grid.SetRow(gridCuerpo, 2);
            gridCuerpo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridCuerpo.RowDefinitions.Add(new RowDefinition());
            gridCuerpo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Filtros
            var gridFiltros = new Grid();
            gridFiltros.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridFiltros.ColumnDefinitions.Add(new ColumnDefinition());
            gridFiltros.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridFiltros.ColumnDefinitions.Add(new ColumnDefinition());
            gridFiltros.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridFiltros.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            gridFiltros.Children.Add(CrearEtiquetaFiltro("Temperatura:", 0, 0, new Thickness(10, 0, 0, 0)));
            gridFiltros.Children.Add(CrearSelector(0, new Thickness(0, -10, 0, 5), "SelectedTipo", "Todas", "Normal", "Alta"));

            var etiquetaMascarilla = CrearEtiquetaFiltro("Mascarilla:", 0, 2, new Thickness(0));
            etiquetaMascarilla.SetBinding(IsVisibleProperty, "MMascarilla");
            gridFiltros.Children.Add(etiquetaMascarilla);

            var selectorMascarilla = CrearSelector(3, new Thickness(0, -10, 5, 5), "SelectedMascarilla", "Ambos", "Con Mascarilla", "Sin Mascarilla");
            selectorMascarilla.SetBinding(IsVisibleProperty, "MMascarilla");
            selectorMascarilla.VerticalOptions = LayoutOptions.FillAndExpand;
            gridFiltros.Children.Add(selectorMascarilla);

            var etiquetaDeFecha = CrearEtiquetaFiltro("De fecha:", 1, 0, new Thickness(10, 0, 0, 0));
            etiquetaDeFecha.HorizontalOptions = LayoutOptions.End;
            gridFiltros.Children.Add(etiquetaDeFecha);

            gridFiltros.Children.Add(CrearSelectorFecha(1, new Thickness(0, -10, 0, 0), "DeFecha"));

            var etiquetaAFecha = CrearEtiquetaFiltro("A fecha:", 1, 2, new Thickness(10, 0, 0, 0));
            etiquetaAFecha.HorizontalOptions = LayoutOptions.End;
            gridFiltros.Children.Add(etiquetaAFecha);

            var selectorAFecha = CrearSelectorFecha(3, new Thickness(0, -10, 5, 0), "AFecha");
            selectorAFecha.VerticalOptions = LayoutOptions.Start;
            gridFiltros.Children.Add(selectorAFecha);

            gridCuerpo.Children.Add(gridFiltros);

            // Lista de registros
            var lista = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                SelectionMode = ListViewSelectionMode.None
            };
            Grid.SetRow(lista, 1);
            lista.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
            lista.SetBinding(ListView.ItemsSourceProperty, "Temperaturas");
            lista.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
            var plantilla = new PlantillaCelda();
            plantilla.root = this;
            lista.ItemTemplate = new DataTemplate(plantilla.LoadDataTemplate);
            gridCuerpo.Children.Add(lista);

            // Totales
            var gridTotales = new Grid { Margin = new Thickness(5, 0, 5, 2) };
            Grid.SetRow(gridTotales, 2);
            gridTotales.ColumnDefinitions.Add(new ColumnDefinition());
            var columnaMascarilla = new ColumnDefinition();
            columnaMascarilla.SetBinding(ColumnDefinition.WidthProperty, "HMascarilla");
            gridTotales.ColumnDefinitions.Add(columnaMascarilla);
            gridTotales.ColumnDefinitions.Add(new ColumnDefinition());
            gridTotales.ColumnDefinitions.Add(new ColumnDefinition());

            gridTotales.Children.Add(CrearTarjeta(0, Color.FromRgb(81, 199, 225), "T.Normal", "TNormal"));

            var tarjetaMascarilla = CrearTarjeta(1, Color.FromRgb(251, 176, 59), "S.Mascarilla", "SMascarilla");
            tarjetaMascarilla.SetBinding(IsVisibleProperty, "MMascarilla");
            gridTotales.Children.Add(tarjetaMascarilla);

            gridTotales.Children.Add(CrearTarjeta(2, Color.FromRgb(228, 99, 62), "T.Alta", "TAlta"));
            gridTotales.Children.Add(CrearTarjeta(3, Color.Black, "Total", "Total"));

            gridCuerpo.Children.Add(gridTotales);
            gridContenido.Children.Add(gridCuerpo);
            gridPrincipal.Children.Add(gridContenido);

            var nombres = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nombres);
            nombres.RegisterName("TemperaturasPage", this);
            nombres.RegisterName("Lista", lista);
            TemperaturasPage = this;
            Lista = lista;

            Content = gridPrincipal;
        }

        static Style ObtenerEstilo(string clave)
        {
            // A value under this key that is not a Style makes the cast throw.
            return (Style)Application.Current.Resources[clave];
        }

        static Label CrearEtiquetaFiltro(string texto, int fila, int columna, Thickness margen)
        {
            var etiqueta = new Label
            {
                Margin = margen,
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Helvetica",
                Text = texto,
                VerticalOptions = LayoutOptions.Start
            };
            // Row and column are attached values, read by whichever Grid the label is later added
            // to.
            Grid.SetRow(etiqueta, fila);
            Grid.SetColumn(etiqueta, columna);
            etiqueta.SetBinding(Label.FontSizeProperty, "FuenteLetra");
            etiqueta.SetDynamicResource(Label.TextColorProperty, "ColorTema3");
            return etiqueta;
        }

        static Picker CrearSelector(int columna, Thickness margen, string rutaSeleccion, params string[] opciones)
        {
            var selector = new Picker
            {
                Title = "Seleccione",
                Margin = margen,
                BackgroundColor = Color.Transparent,
                FontFamily = "Helvetica"
            };
            // Pickers always go in filter row 0, beside the labels the caller creates with row 0.
            Grid.SetRow(selector, 0);
            Grid.SetColumn(selector, columna);
            selector.SetBinding(Picker.FontSizeProperty, "FuenteLetra");
            // The selection is written back as an index, so option order fixes the meaning: for
            // "Todas", "Normal", "Alta", choosing "Alta" stores 2.
            selector.SetBinding(Picker.SelectedIndexProperty, rutaSeleccion, BindingMode.TwoWay);
            selector.Style = ObtenerEstilo("PickerStyle");
            selector.SetDynamicResource(Picker.TextColorProperty, "ColorTema3");
            selector.SetDynamicResource(Picker.TitleColorProperty, "ColorTema3");
            foreach (var opcion in opciones)
                selector.Items.Add(opcion);
            return selector;
        }

        static DatePicker CrearSelectorFecha(int columna, Thickness margen, string rutaFecha)
        {
            var selector = new DatePicker
            {
                Margin = margen,
                FontFamily = "Helvetica",
                Format = "dd/MMM/yyyy",
                MinimumDate = new DateTime(1900, 1, 1)
            };
            // Date pickers always sit in filter row 1, next to the "De fecha" and "A fecha"
            // labels.
            Grid.SetRow(selector, 1);
            Grid.SetColumn(selector, columna);
            selector.SetBinding(DatePicker.DateProperty, rutaFecha);
            selector.SetBinding(DatePicker.FontSizeProperty, "FuenteLetra");
            selector.SetDynamicResource(DatePicker.TextColorProperty, "ColorTema3");
            return selector;
        }

        /// <summary>
        /// No row is set, so every card shares the totals grid's single row. Column 1's width comes
        /// from HMascarilla, while the mask card's visibility comes from MMascarilla.
        /// </summary>
        static RadBorder CrearTarjeta(int columna, Color borde, string titulo, string rutaValor)
        {
            var etiquetaTitulo = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Helvetica",
                HorizontalOptions = LayoutOptions.Center,
                Text = titulo,
                VerticalOptions = LayoutOptions.Center
            };
            etiquetaTitulo.SetBinding(Label.FontSizeProperty, "FuenteLetra");
            etiquetaTitulo.SetDynamicResource(Label.TextColorProperty, "ColorTema2");

            var etiquetaValor = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Helvetica",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            etiquetaValor.SetBinding(Label.FontSizeProperty, "FuenteLetra");
            // Only the value label is bound. The title is fixed text from the caller.
            etiquetaValor.SetBinding(Label.TextProperty, rutaValor);
            etiquetaValor.SetDynamicResource(Label.TextColorProperty, "ColorTema");

            var contenido = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical
            };
            contenido.Children.Add(etiquetaTitulo);
            contenido.Children.Add(etiquetaValor);

            var tarjeta = new RadBorder
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                BorderColor = borde,
                BorderThickness = new Thickness(3),
                VerticalOptions = LayoutOptions.Center,
                Content = contenido
            };
            Grid.SetColumn(tarjeta, columna);
            return tarjeta;
        }
    }
}
