/*
 * Builds the tab headers for the Vacantes page. Each header is a grid: the second column shows the
 * header text in upper case, with a border strip under it that shows only while the tab is
 * selected. The first column shows the page's SNuevas value, but only on the tab titled "Todas".
 * All colours come from the ColorTema17 dynamic resource, so they follow theme changes.
 */
#pragma warning disable CS0114
#pragma warning disable CS0108
#pragma warning disable CS0618
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace BrideLio.Portable
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class Vacantes : ContentPage
	{
		private DataTemplate CreateTabHeaderTemplate()
		{
			// The factory runs once for each header it creates, so every tab gets its own labels,
			// trigger and border.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					Margin = new Thickness(0)
				};
				Grid.SetColumn(grid, 0);
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.RowDefinitions.Add(new RowDefinition());
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var newCountLabel = new Label
				{
					Margin = new Thickness(5, 0, 0, 0),
					IsVisible = false,
					VerticalTextAlignment = TextAlignment.Center
				};
				Grid.SetColumn(newCountLabel, 0);
				// The source is the page itself, so every tab reads SNuevas from the page's
				// BindingContext and shows the same value.
				newCountLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.SNuevas", source: this));
				newCountLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema17");
				// The label starts hidden. This trigger shows it only while HeaderText equals
				// "Todas", and the label goes back to hidden when the text stops matching.
				var allTabTrigger = new DataTrigger(typeof(Label))
				{
					Binding = new Binding("HeaderText"),
					Value = "Todas"
				};
				allTabTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
				newCountLabel.Triggers.Add(allTabTrigger);
				grid.Children.Add(newCountLabel);

				var headerLabel = new Label
				{
					HorizontalOptions = LayoutOptions.Center,
					TextTransform = TextTransform.Uppercase,
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(headerLabel, 1);
				headerLabel.SetBinding(Label.TextProperty, new Binding("HeaderText"));
				headerLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema17");
				grid.Children.Add(headerLabel);

				var selectionBorder = new RadBorder
				{
					BorderThickness = new Thickness(2)
				};
				Grid.SetRow(selectionBorder, 1);
				Grid.SetColumn(selectionBorder, 1);
				selectionBorder.SetDynamicResource(RadBorder.BorderColorProperty, "ColorTema17");
				// The border's visibility follows the IsSelected property of the templated parent.
				selectionBorder.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("IsSelected"));
				grid.Children.Add(selectionBorder);

				return grid;
			});
		}
	}
}
