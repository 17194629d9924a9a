using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public partial class Vacantes : ContentPage
    {
        /// <summary>
        /// Builds the page in code; templates must exist before the tab view uses them.
        /// </summary>
        private void InitializeComponent()
        {
            VacantesPage = this;
            if (StyleId == null)
                StyleId = "VacantesPage";

            var resources = new ResourceDictionary();
            Resources = resources;

            var headerLoader = new jl();
            var navHeaderTemplate = new ControlTemplate(headerLoader.LoadDataTemplate);
            headerLoader.parentValues = new object[] { navHeaderTemplate, resources, this };
            headerLoader.root = this;
            resources.Add("navHeaderTemplate", navHeaderTemplate);

            var contentLoader = new jm();
            var navContentTemplate = new ControlTemplate(contentLoader.LoadDataTemplate);
            contentLoader.parentValues = new object[] { navContentTemplate, resources, this };
            contentLoader.root = this;
            resources.Add("navContentTemplate", navContentTemplate);

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = Color.Transparent;
            BackgroundImageSource = ImageSource.FromFile("FondoV.png");
            Resources = resources;

            var rootGrid = new Grid();

            var background = new Image
            {
                Aspect = Aspect.Fill,
                Source = ImageSource.FromFile("FondoV.png")
            };
            rootGrid.Children.Add(background);

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.17, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            var footerRow = new RowDefinition();
            footerRow.SetBinding(RowDefinition.HeightProperty, new Binding("BindingContext.HFooter", source: this));
            mainGrid.RowDefinitions.Add(footerRow);

            var icon = new Image
            {
                Margin = new Thickness(0, 0, 0, 0),
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("VacantesS.png")
            };
            Grid.SetRow(icon, 0);
            Grid.SetRowSpan(icon, 2);
            Grid.SetColumn(icon, 0);
            mainGrid.Children.Add(icon);

            var header = new Grid();
            Grid.SetRow(header, 0);
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.0001, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.08, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.18, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition());
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) });
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var regresarButton = new ImageButton
            {
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(regresarButton, 1);
            Grid.SetColumn(regresarButton, 1);
            regresarButton.SetBinding(ImageButton.CommandProperty, new Binding("RegresarCommand"));
            regresarButton.SetBinding(ImageButton.SourceProperty, new Binding("SourceRegresar"));
            header.Children.Add(regresarButton);

            var avatar = new Xamarin.CommunityToolkit.UI.Views.AvatarView
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(avatar, 1);
            Grid.SetColumn(avatar, 2);
            avatar.SetBinding(Xamarin.CommunityToolkit.UI.Views.AvatarView.SourceProperty, new Binding("Avatar"));
            avatar.Color = (Color)Application.Current.Resources["ColorTema15"];
            var informacionTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            informacionTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("InformacionCommand"));
            avatar.GestureRecognizers.Add(informacionTap);
            header.Children.Add(avatar);

            var titulo = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontAttributes = FontAttributes.None,
                FontFamily = "Helvetica",
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(titulo, 1);
            Grid.SetColumn(titulo, 0);
            Grid.SetColumnSpan(titulo, 4);
            titulo.SetBinding(Label.FontSizeProperty, new Binding("FSize38"));
            titulo.SetBinding(Label.TextProperty, new Binding("Titulo"));
            titulo.SetDynamicResource(Label.TextColorProperty, "ColorTema17");
            header.Children.Add(titulo);

            mainGrid.Children.Add(header);

            tabView = new RadTabView();
            if (tabView.StyleId == null)
                tabView.StyleId = "tabView";
            Grid.SetRow(tabView, 1);
            Grid.SetRowSpan(tabView, 2);
            tabView.SetValue(TabViewUtilities.ItemContentTemplateProperty, navContentTemplate);
            tabView.SetValue(TabViewUtilities.ItemHeaderTemplateProperty, navHeaderTemplate);
            tabView.SetBinding(TabViewUtilities.ItemsSourceProperty, new Binding("Tabs"));
            tabView.SetBinding(RadTabView.SelectedItemProperty, new Binding("Tab", BindingMode.TwoWay));

            var tabHeader = new TabViewHeader();
            tabHeader.SetValue(RadToolbarBase<TabViewHeaderItem>.BackgroundColorProperty, Color.Transparent);
            tabHeader.SetDynamicResource(RadToolbarBase<TabViewHeaderItem>.OverflowPopupBackgroundColorProperty, "ColorTema2");

            var overflowLoader = new jo();
            var overflowButtonTemplate = new DataTemplate(overflowLoader.LoadDataTemplate);
            overflowLoader.parentValues = new object[] { overflowButtonTemplate, tabHeader, tabView, mainGrid, rootGrid, this };
            overflowLoader.root = this;
            tabHeader.SetValue(RadToolbarBase<TabViewHeaderItem>.OverflowButtonTemplateProperty, overflowButtonTemplate);
            tabView.SetValue(RadTabView.HeaderProperty, tabHeader);

            mainGrid.Children.Add(tabView);
            rootGrid.Children.Add(mainGrid);
            Content = rootGrid;
        }
    }
}
