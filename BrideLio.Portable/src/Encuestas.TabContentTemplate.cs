/*
 * Builds a tab's content in code: a transparent two-row grid whose second row holds a recycling
 * ListView bound to "Datos", with "Seleccion" bound two-way. Item cells are built on demand by the
 * nested SurveyCellTemplate. It receives the root page and the parent chain, extended with the
 * item template, list and grid. Both parentValues and root must be set before LoadDataTemplate
 * runs.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrideLio.Portable
{
    public partial class Encuestas : Xamarin.Forms.ContentPage
    {
        private sealed partial class TabContentTemplate
        {
            /// <summary>
            /// Its Length is read while loading, so it must be non-null by then.
            /// </summary>
            internal object[] parentValues;
            internal Encuestas root;
            internal object LoadDataTemplate()
            {
                // The second row defaults to 1*, so this row gets 0.045/1.045 of the height, about
                // 4.3%.
                var firstRow = new RowDefinition
                {
                    Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("0.045*")
                };
                var secondRow = new RowDefinition();

                var grid = new Grid
                {
                    Margin = new Thickness(0.0, 0.0, 0.0, 0.0),
                    BackgroundColor = Color.Transparent
                };

                var list = new ListView(ListViewCachingStrategy.RecycleElement)
                {
                    StyleId = "Lista",
                    Margin = new Thickness(0.0, 0.0, 0.0, 0.0),
                    BackgroundColor = Color.Transparent,
                    HasUnevenRows = true,
                    SelectionMode = ListViewSelectionMode.None
                };

                // Registering the list as "Lista" in the grid's own scope lets it be looked up by
                // name from that grid.
                var nameScope = new NameScope();
                NameScope.SetNameScope(grid, nameScope);
                ((INameScope)nameScope).RegisterName("Lista", list);

                grid.RowDefinitions.Add(firstRow);
                grid.RowDefinitions.Add(secondRow);

                Grid.SetRow(list, 1);
                list.SetBinding(ListView.ItemsSourceProperty, "Datos");
                list.SetBinding(ListView.SelectedItemProperty, "Seleccion", BindingMode.TwoWay);

                var itemTemplate = new DataTemplate();
                var cellTemplate = new SurveyCellTemplate();
                int count = parentValues.Length;
                // Example: 2 parent values give 5 slots, with the three new objects first and the
                // copied values at indices 3 and 4.
                var values = new object[count + 3];
                Array.Copy(parentValues, 0, values, 3, count);
                values[0] = itemTemplate;
                values[1] = list;
                values[2] = grid;
                cellTemplate.parentValues = values;
                cellTemplate.root = root;
                ((IDataTemplate)itemTemplate).LoadTemplate = cellTemplate.LoadDataTemplate;
                // The cell template's LoadDataTemplate runs each time the list needs a new cell.
                list.ItemTemplate = itemTemplate;

                grid.Children.Add(list);
                return grid;
            }

            internal sealed partial class SurveyCellTemplate
            {
                internal object[] parentValues;
                internal Encuestas root;
            }
        }
    }
}
