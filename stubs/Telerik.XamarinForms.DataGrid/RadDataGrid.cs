// Stand-in for Telerik.XamarinForms.DataGrid.RadDataGrid and its template column (Telerik UI for Xamarin, not served
// here): lays out a header row and one row per ItemsSource item, each cell built from its column's template.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataGrid
{
    /// <summary>
    /// Setting ItemsSource, a change in an observable source and a change in Columns each rebuild
    /// the whole Grid. The Grid sits in no ScrollView, so rows past the visible area cannot be
    /// reached, unlike Telerik's RadDataGrid, which scrolls its rows.
    /// </summary>
    public class RadDataGrid : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadDataGrid), null,
                propertyChanged: (b, o, n) => ((RadDataGrid)b).CambiarOrigen(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty AutoGenerateColumnsProperty =
            BindableProperty.Create(nameof(AutoGenerateColumns), typeof(bool), typeof(RadDataGrid), true);

        public RadDataGrid()
        {
            Columns.CollectionChanged += CambioColeccion;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        // Kept as set; the stand-in shows only the declared Columns.
        public bool AutoGenerateColumns
        {
            get => (bool)GetValue(AutoGenerateColumnsProperty);
            set => SetValue(AutoGenerateColumnsProperty, value);
        }

        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();

        private void CambiarOrigen(INotifyCollectionChanged anterior, INotifyCollectionChanged nuevo)
        {
            if (anterior != null)
                anterior.CollectionChanged -= CambioColeccion;
            if (nuevo != null)
                nuevo.CollectionChanged += CambioColeccion;
            Construir();
        }

        private void CambioColeccion(object sender, NotifyCollectionChangedEventArgs e)
        {
            Construir();
        }

        // Row 0 holds the headers (the column is their BindingContext); row n the cells of the
        // n-th item (the item is their BindingContext).
        private void Construir()
        {
            var tabla = new Grid();
            for (int c = 0; c < Columns.Count; c++)
            {
                tabla.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                Poner(tabla, Columns[c].CrearEncabezado(), 0, c, Columns[c]);
            }
            int fila = 1;
            foreach (object item in ItemsSource ?? new object[0])
            {
                for (int c = 0; c < Columns.Count; c++)
                    Poner(tabla, Columns[c].CrearCelda(), fila, c, item);
                fila++;
            }
            Content = tabla;
        }

        private static void Poner(Grid tabla, View vista, int fila, int columna, object contexto)
        {
            if (vista == null)
                return;
            vista.BindingContext = contexto;
            tabla.Children.Add(vista, columna, fila);
        }
    }

    public abstract class DataGridColumn : BindableObject
    {
        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(DataGridColumn), null);

        public static readonly BindableProperty HeaderContentTemplateProperty =
            BindableProperty.Create(nameof(HeaderContentTemplate), typeof(DataTemplate), typeof(DataGridColumn), null);

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        public DataTemplate HeaderContentTemplate
        {
            get => (DataTemplate)GetValue(HeaderContentTemplateProperty);
            set => SetValue(HeaderContentTemplateProperty, value);
        }

        internal View CrearEncabezado()
        {
            return HeaderContentTemplate?.CreateContent() as View ?? new Label { Text = HeaderText };
        }

        internal abstract View CrearCelda();
    }

    public class DataGridTemplateColumn : DataGridColumn
    {
        public static readonly BindableProperty CellContentTemplateProperty =
            BindableProperty.Create(nameof(CellContentTemplate), typeof(DataTemplate), typeof(DataGridTemplateColumn), null);

        public DataTemplate CellContentTemplate
        {
            get => (DataTemplate)GetValue(CellContentTemplateProperty);
            set => SetValue(CellContentTemplateProperty, value);
        }

        internal override View CrearCelda()
        {
            return CellContentTemplate?.CreateContent() as View;
        }
    }
}
