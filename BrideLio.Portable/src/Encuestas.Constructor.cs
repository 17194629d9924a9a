/*
 * Builds a page whose binding context is an EncuestasVM created from the page itself and an id,
 * and defines a control template for headers. Each header is a two-row grid: a counter label in
 * the left auto-width column, the header text centred and upper-cased in the right column, and an
 * underline under that text that shows or hides with the templated control's IsSelected value.
 */
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public partial class Encuestas : ContentPage
    {
        public Encuestas(string id)
        {
            InitializeComponent();
            BindingContext = new EncuestasVM(this, id);
        }

        private ControlTemplate CreateHeaderTemplate()
        {
            return new ControlTemplate(() =>
            {
                Grid grid = new Grid
                {
                    ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                                },
                    RowDefinitions =
                                {
                                    new RowDefinition(),
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                },
                    Margin = new Thickness(0),

                };
                // This attached column only affects layout if the grid is placed inside another
                // Grid.
                Grid.SetColumn(grid, 0);

                Label nuevasLabel = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    VerticalTextAlignment = TextAlignment.Center,
                    IsVisible = false,
                };
                Grid.SetColumn(nuevasLabel, 0);

                // Setting the source to the page makes this read SNuevas from the page's view
                // model rather than from the header's own binding context.
                nuevasLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.SNuevas", source: this));
                nuevasLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema17");
                Setter visibleSetter = new Setter { Property = VisualElement.IsVisibleProperty, Value = true, };
                // The label starts hidden, and this trigger shows it only while the header's
                // HeaderText equals "Todas". Any other header text keeps the counter hidden.
                DataTrigger dataTrigger1 = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("HeaderText"),
                    Value = "Todas"
                };
                dataTrigger1.Setters.Add(visibleSetter);
                nuevasLabel.Triggers.Add(dataTrigger1);


                grid.Children.Add(nuevasLabel);

                Label tituloLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                };
                Grid.SetColumn(tituloLabel, 1);
                tituloLabel.SetBinding(Label.TextProperty, new Binding("HeaderText"));
                tituloLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema17");
                tituloLabel.TextTransform = TextTransform.Uppercase;
                tituloLabel.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(tituloLabel);

                Telerik.XamarinForms.Primitives.RadBorder subrayado = new Telerik.XamarinForms.Primitives.RadBorder
                {
                    BorderThickness = new Thickness(2),
                };
                // Row 1 has auto height, so it is only as tall as the border and sits directly
                // under the title column.
                Grid.SetRow(subrayado, 1);
                Grid.SetColumn(subrayado, 1);
                subrayado.SetDynamicResource(Telerik.XamarinForms.Primitives.RadBorder.BorderColorProperty, "ColorTema17");
                // TemplateBinding reads IsSelected from the control this template is applied to,
                // so the underline appears only while that control is selected.
                subrayado.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("IsSelected"));
                grid.Children.Add(subrayado);

                return grid;
            });
        }
    }
}
