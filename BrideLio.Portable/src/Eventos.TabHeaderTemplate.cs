/*
 * Builds a control template for tab headers: a two-column, two-row grid with a count label on the
 * left, a centered uppercase title bound to the tab's HeaderText, and an underline border shown
 * only while the templated tab is selected. The left label shows the page's SNuevas value only on
 * the tab whose header text is "Todas".
 */
using Telerik.XamarinForms.ConversationalUI;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    public partial class Eventos : ContentPage
    {
        private ControlTemplate CreateTabHeaderTemplate()
        {
            // The factory lambda runs each time the template is applied, so every tab gets its own
            // grid and controls.
            return new ControlTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(0) };
                Grid.SetColumn(grid, 0);
                // Column 0 sizes to the count label and column 1 takes the remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var novas = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    IsVisible = false,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(novas, 0);
                // The source is EventosPage, so SNuevas is read from the page's BindingContext
                // rather than from the tab's.
                novas.SetBinding(Label.TextProperty, new Binding("BindingContext.SNuevas", source: EventosPage));
                novas.SetDynamicResource(Label.TextColorProperty, "ColorTema17");
                // The comparison is exact, so a header such as "todas" leaves the label hidden.
                var todasTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("HeaderText"),
                    Value = "Todas"
                };
                todasTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                novas.Triggers.Add(todasTrigger);
                grid.Children.Add(novas);

                var titulo = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TextTransform = TextTransform.Uppercase
                };
                Grid.SetColumn(titulo, 1);
                titulo.SetBinding(Label.TextProperty, "HeaderText");
                titulo.SetDynamicResource(Label.TextColorProperty, "ColorTema17");
                grid.Children.Add(titulo);

                var selecao = new RadBorder { BorderThickness = new Thickness(2) };
                // Row 1 is Auto height, so it only takes the underline's height while row 0 gets
                // the rest.
                Grid.SetRow(selecao, 1);
                Grid.SetColumn(selecao, 1);
                selecao.SetDynamicResource(RadBorder.BorderColorProperty, "ColorTema17");
                // Binding to TemplatedParent reads IsSelected from the tab control itself, so the
                // underline follows selection independent of any BindingContext.
                selecao.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected", source: RelativeBindingSource.TemplatedParent));
                grid.Children.Add(selecao);

                return grid;
            });
        }
    }
}
