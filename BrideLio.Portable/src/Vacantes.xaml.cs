/*
 * Builds a vacancies page in code: a background image, a header with a back button, an avatar and
 * a title bound to the page's BindingContext, and a Telerik RadTabView whose tabs come from Tabs,
 * with the selected tab bound two-way to Tab. Tab headers, tab contents and the overflow button
 * come from three small loader classes. Each loader's LoadDataTemplate is handed to a template and
 * runs when that template is instantiated. The content loader gives each tab a ListView of its
 * Datos. Inside each cell, sizes and commands bind to the page through source root, and texts and
 * visibility bind to the item. The hardware back button defers to CallBack when one is set.
 */
using Telerik.XamarinForms.Input;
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

            var headerLoader = new HeaderLoader();
            var navHeaderTemplate = new ControlTemplate(headerLoader.LoadDataTemplate);
            headerLoader.parentValues = new object[] { navHeaderTemplate, resources, this };
            headerLoader.root = this;
            resources.Add("navHeaderTemplate", navHeaderTemplate);

            var contentLoader = new ContentLoader();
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

            var overflowLoader = new OverflowLoader();
            var overflowButtonTemplate = new DataTemplate(overflowLoader.LoadDataTemplate);
            overflowLoader.parentValues = new object[] { overflowButtonTemplate, tabHeader, tabView, mainGrid, rootGrid, this };
            overflowLoader.root = this;
            tabHeader.SetValue(RadToolbarBase<TabViewHeaderItem>.OverflowButtonTemplateProperty, overflowButtonTemplate);
            tabView.SetValue(RadTabView.HeaderProperty, tabHeader);

            mainGrid.Children.Add(tabView);
            rootGrid.Children.Add(mainGrid);
            Content = rootGrid;
        }

        internal Vacantes VacantesPage;
        /// <summary>
        /// Assigned in InitializeComponent, where its ItemsSource, SelectedItem, header and content
        /// templates are bound.
        /// </summary>
        internal RadTabView tabView;

        /// <summary>
        /// When set, OnBackButtonPressed invokes it and reports the press as handled.
        /// </summary>
        public System.Action CallBack { get; set; }

        protected override bool OnBackButtonPressed()
        {
            // Same back action as the header button, which closes the page; the default back
            // handling runs only when it is unset.
            CallBack?.Invoke();
            // The short-circuit means base.OnBackButtonPressed is not called at all while CallBack
            // is set.
            return CallBack != null || base.OnBackButtonPressed();
        }

        /// <summary>
        /// Paints the frame with the vacancy's TColor/TColor2, read through the frame's own
        /// BindingContext (the list cell and the detail card).
        /// </summary>
        internal static Frame Degradado(Frame marco)
        {
            // This dynamic ColorTema colour lies beneath the gradient brush assigned below.
            marco.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTema");
            var inicio = new GradientStop { Offset = 0 };
            // The frame is the binding source, so the path follows whatever BindingContext the
            // frame inherits, such as the Vacante of a list cell.
            inicio.SetBinding(GradientStop.ColorProperty, new Binding("BindingContext.TColor", source: marco));
            var fin = new GradientStop { Offset = 0 };
            fin.SetBinding(GradientStop.ColorProperty, new Binding("BindingContext.TColor2", source: marco));
            marco.Background = new LinearGradientBrush(new GradientStopCollection { inicio, fin }, new Point(1, 1), new Point(1, 1));
            // Returns the same frame so callers can wrap its construction inline, as CrearCelda
            // does.
            return marco;
        }

        /// <summary>
        /// Tab header: the page's CreateTabHeaderTemplate, built inside the tab's ControlTemplate.
        /// </summary>
        private sealed class HeaderLoader
        {
            internal object[] parentValues;
            /// <summary>
            /// Must be set before the template is instantiated, because LoadDataTemplate
            /// dereferences it.
            /// </summary>
            internal Vacantes root;

            internal object LoadDataTemplate()
            {
                // Called each time the ControlTemplate builds a header, so each tab gets its own
                // view tree.
                return root.CreateTabHeaderTemplate().CreateContent();
            }
        }

        /// <summary>
        /// Overflow button "Mas...": the page's CrearPlantillaMas.
        /// </summary>
        private sealed class OverflowLoader
        {
            internal object[] parentValues;
            internal Vacantes root;

            internal object LoadDataTemplate()
            {
                // Builds a new overflow button view from the page's template on every call.
                return root.CrearPlantillaMas().CreateContent();
            }
        }

        /// <summary>
        /// Tab content: the list of the tab's vacancies (ItemTab.Datos). Sizes and commands come
        /// from the page's BindingContext; texts, colours and the button from each Vacante.
        /// </summary>
        private sealed class ContentLoader
        {
            internal object[] parentValues;
            internal Vacantes root;

            internal object LoadDataTemplate()
            {
                // With SelectionMode None, taps are handled by each cell's gesture recognizer, and
                // HasUnevenRows lets the Auto rows size each cell.
                var lista = new ListView
                {
                    BackgroundColor = Color.Transparent,
                    HasUnevenRows = true,
                    SelectionMode = ListViewSelectionMode.None,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ItemTemplate = new DataTemplate(CrearCelda)
                };
                // The relative path resolves against the tab item that this content is applied to.
                lista.SetBinding(ListView.ItemsSourceProperty, "Datos");
                return lista;
            }

            private object CrearCelda()
            {
                var celda = new ViewCell { StyleId = "celda" };
                var grid = new Grid { Margin = new Thickness(0, 6, 0, 6) };
                // The tap and the button pass the cell; the view model reads the Vacante from it.
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1, CommandParameter = celda };
                // The cell's own context is the Vacante, so the command is read from the page's
                // BindingContext through root.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapCommand", source: root));
                grid.GestureRecognizers.Add(tap);
                // Star weights total 1.52001, so column 2 (the text) gets about 66% of the width
                // and column 3 about 26%.
                foreach (var ancho in new[] { 0.05, 0.01, 1, 0.4, 0.06, 0.00001 })
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(ancho, GridUnitType.Star) });
                // Rows 0 to 2 size to the title frame, the date and the caption; row 3 takes the
                // remaining height and holds the description beside the button.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });

                // The rounded background spans columns 1 to 3 behind all the text.
                var fondo = new RadBorder { CornerRadius = new Thickness(10) };
                fondo.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTema20");
                Grid.SetRowSpan(fondo, 5);
                Grid.SetColumn(fondo, 1);
                Grid.SetColumnSpan(fondo, 3);
                grid.Children.Add(fondo);

                var puesto = new Label { FontAttributes = FontAttributes.Bold, FontFamily = "Helvetica", VerticalOptions = LayoutOptions.Center };
                puesto.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeTitle", source: root));
                puesto.SetBinding(Label.TextProperty, "Puesto");
                puesto.SetDynamicResource(Label.TextColorProperty, "ColorTema29");
                // Degradado reads TColor and TColor2 from the Vacante that this frame inherits.
                var marcoPuesto = Degradado(new Frame { Padding = new Thickness(10, 1, 0, 1), CornerRadius = 10, Content = puesto });
                Grid.SetColumn(marcoPuesto, 1);
                Grid.SetColumnSpan(marcoPuesto, 2);
                grid.Children.Add(marcoPuesto);

                // The backslashes keep d in de and del as literal text, so the output is day,
                // month name in the current culture, and year joined by those words.
                grid.Children.Add(Texto(1, new Binding("FechaInicioPublicacion", stringFormat: "{0:dd \\de MMMM \\del yyyy}"), "ColorTema8"));
                var titulo = Texto(2, null, "ColorTema7");
                // A null binding was passed, so this caption is fixed text.
                titulo.Text = "Descripcion:";
                grid.Children.Add(titulo);
                var descripcion = Texto(3, new Binding("Descripcion"), "ColorTema7");
                // Long descriptions are cut to two lines.
                descripcion.MaxLines = 2;
                grid.Children.Add(descripcion);

                // Like the tap, the button passes the cell, so AplicarCommand gets the Vacante
                // from it.
                var boton = new RadButton { BackgroundColor = Color.Transparent, CornerRadius = 15, CommandParameter = celda };
                boton.SetDynamicResource(VisualElement.StyleProperty, "ActionButtonStyle");
                boton.SetBinding(Button.CommandProperty, new Binding("BindingContext.AplicarCommand", source: root));
                boton.SetBinding(Button.FontSizeProperty, new Binding("BindingContext.SizeBoton", source: root));
                boton.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleBoton");
                boton.SetBinding(Button.TextProperty, "Boton");
                boton.SetDynamicResource(Button.TextColorProperty, "ColorTema11");
                var marcoBoton = Degradado(new Frame { Padding = new Thickness(0), CornerRadius = 25, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Center, Content = boton });
                marcoBoton.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.HBoton", source: root));
                // The frame binds the same IsVisibleBoton flag, so hiding the button also hides
                // its gradient frame.
                marcoBoton.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleBoton");
                Grid.SetRow(marcoBoton, 3);
                Grid.SetColumn(marcoBoton, 3);
                Grid.SetColumnSpan(marcoBoton, 2);
                grid.Children.Add(marcoBoton);

                celda.View = grid;
                return celda;
            }

            /// <summary>
            /// Makes a label in column 2 at the given row, using the page's SizeSubtitle font size
            /// and the given colour resource. A null binding leaves Text for the caller to set.
            /// </summary>
            private Label Texto(int fila, Binding texto, string color)
            {
                var label = new Label { FontFamily = "Helvetica" };
                Grid.SetRow(label, fila);
                Grid.SetColumn(label, 2);
                label.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeSubtitle", source: root));
                if (texto != null)
                    label.SetBinding(Label.TextProperty, texto);
                label.SetDynamicResource(Label.TextColorProperty, color);
                return label;
            }
        }
    }
}
