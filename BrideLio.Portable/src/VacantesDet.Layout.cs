/*
 * Builds the vacancy detail page in code: a background image under a header with back button,
 * tappable avatar and title, above an endlessly scrolling slide view bound to Items, with Index
 * bound two-way.
 */
using System;
using Telerik.XamarinForms.Primitives;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;   

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VacantesDet : ContentPage
    {
        /// <summary>
        /// Builds the vacancy detail page; every binding resolves against the BindingContext assigned
        /// later.
        /// </summary>
        public VacantesDet()
        {
            // Content and the VacantesPage field are assigned only inside this call, so the page
            // shows nothing until it runs.
            InitializeComponent();
        }

        /// <summary>
        /// Registers the page in its name scope as "VacantesPage"; the slide template reaches the
        /// page through SlideLoader.root, not by name.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("VacantesPage", this);
            if (StyleId == null)
                StyleId = "VacantesPage";
            VacantesPage = this;

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            BackgroundColor = Color.Transparent;
            BackgroundImageSource = ImageSource.FromFile("FondoV.png");

            var rootGrid = new Grid();

            var backgroundImage = new Image
            {
                Aspect = Aspect.Fill,
                Source = ImageSource.FromFile("FondoV.png")
            };
            rootGrid.Children.Add(backgroundImage);

            var layoutGrid = new Grid();
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) });
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.08, GridUnitType.Star) });
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var headerImage = new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("VacantesS.png")
            };
            Grid.SetRow(headerImage, 0);
            Grid.SetRowSpan(headerImage, 2);
            Grid.SetColumn(headerImage, 0);
            layoutGrid.Children.Add(headerImage);

            var headerGrid = new Grid();
            Grid.SetRow(headerGrid, 0);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.0001, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.08, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.18, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition());
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var backButton = new ImageButton
            {
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(backButton, 1);
            Grid.SetColumn(backButton, 1);
            backButton.SetBinding(ImageButton.CommandProperty, "RegresarCommand");
            backButton.SetBinding(ImageButton.SourceProperty, "SourceRegresar");
            headerGrid.Children.Add(backButton);

            var avatar = new AvatarView
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Color = (Color)Application.Current.Resources["ColorTema15"]
            };
            Grid.SetRow(avatar, 1);
            Grid.SetColumn(avatar, 2);
            avatar.SetBinding(AvatarView.SourceProperty, "Avatar");
            var avatarTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            avatarTap.SetBinding(TapGestureRecognizer.CommandProperty, "InformacionCommand");
            avatar.GestureRecognizers.Add(avatarTap);
            headerGrid.Children.Add(avatar);

            var titleLabel = new Label
            {
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.None,
                FontFamily = "Helvetica",
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumn(titleLabel, 0);
            Grid.SetColumnSpan(titleLabel, 4);
            titleLabel.SetBinding(Label.FontSizeProperty, "FSize38");
            titleLabel.SetBinding(Label.TextProperty, "Titulo");
            titleLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema17");
            headerGrid.Children.Add(titleLabel);

            layoutGrid.Children.Add(headerGrid);

            var slideGrid = new Grid { Margin = new Thickness(0) };
            Grid.SetRow(slideGrid, 2);

            var slideView = new RadSlideView
            {
                IndicatorColor = Color.WhiteSmoke,
                IsInfiniteScrollingEnabled = true,
                IsVisible = true,
                SelectedIndicatorColor = (Color)Application.Current.Resources["ColorTema"],
                SlideButtonsColor = (Color)Application.Current.Resources["ColorTema"]
            };
            Grid.SetRowSpan(slideView, 1);
            slideView.SetBinding(RadSlideView.ItemsSourceProperty, "Items");
            slideView.SetBinding(RadSlideView.SelectedIndexProperty, "Index", BindingMode.TwoWay);

            var templateLoader = new SlideLoader { root = this };
            var itemTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[] { itemTemplate, slideView, slideGrid, layoutGrid, rootGrid, this };
            slideView.ItemTemplate = itemTemplate;

            slideGrid.Children.Add(slideView);
            layoutGrid.Children.Add(slideGrid);
            rootGrid.Children.Add(layoutGrid);

            Content = rootGrid;
        }
    }
}
