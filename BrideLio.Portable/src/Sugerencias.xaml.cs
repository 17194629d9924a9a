using System;
using System.Collections.Generic;
using System.Threading.Tasks;
#if false // another program's copy of this page (SugerenciaDP, SugerenciasFacade, DoctorLogeado): only RecargarLayout is built
using BrideLio.DataAccess.Facade;
using BrideLio.DomainEntities;
#endif
using Telerik.XamarinForms.Primitives;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
#if false
    [XamlFilePath("Views\\Sugerencias.xaml")]
#endif
    public partial class Sugerencias : ContentPage
    {
#if false
        public SugerenciaDP sug { get; set; }
        public List<SugerenciaDP> sugerencias { get; set; }
        public List<SugerenciaDP> SugerenciasFiltradas { get; set; }
        public bool LoadingData { get; private set; }
        public Sugerencias()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// async void override, so every exception must be caught here; an unhandled one would
        /// escape to the UI thread instead of reaching the alert.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                LoadingData= true;
                await CargarRecomendaciones();

            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "ok");
            }
        }
#endif

        /// <summary>
        /// Runs again on rotation or resize so the cards are rebuilt for the new size. listsug can
        /// still be null on early calls, before InitializeComponent has created the named controls.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width,height);
            if (listsug!=null)
                RecargarLayout();
        }
#if false
        private async Task CargarRecomendaciones()
        {
            try
            {
                LoadingData= true;
                // Detaches the current items before the fetch so the old cards are not shown while
                // the new data loads.
                BindableLayout.SetItemsSource(listsug, null);
                sugerencias = await SugerenciasFacade.SugerenciasSelect(App.DoctorLogeado.ID);
                // SugerenciasFiltradas starts as the deduplicated full list; RecargarLayout shows
                // whatever this holds.
                SugerenciasFiltradas = GetDistinctSugerencias(sugerencias);
                List<SugerenciaDP> sugerencias2 =  await SugerenciasFacade.SugerenciasSelectDates(DateTime.Today, DateTime.Today, App.DoctorLogeado.ID);
                List<SugerenciaDP> Sugerencias2 = GetDistinctSugerencias(sugerencias2);
                RecargarLayout(); 
                LoadingData= false;
            }
            catch (Exception e)
            {

                throw e;
            }
        }
        
        private void VerDetalle_DoubleTap(object sender, TappedEventArgs e)
        {

            // The tapped border's BindingContext is the SugerenciaDP of that card, set by the item
            // template.
            sug = (SugerenciaDP)((RadBorder)sender).BindingContext;
            ShowEntryDetails(sug);  
        }

        private async void FrameButton_Updated(object sender, EventArgs e)
        {
            try
            {
                await CargarRecomendaciones();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "ok");
            }
        }

        private async void VerDetallesButton_Updated(object sender, EventArgs e)
        {
            try
            {
                sug = (SugerenciaDP)((Label)sender).BindingContext;
                ShowEntryDetails(sug); 
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "ok");
            }
        }

        private async void ShowEntryDetails(SugerenciaDP entry)
        {
            SugerenciaDetalle smPage = new SugerenciaDetalle(entry, this );
            await Navigation.PushAsync(smPage, true);
        }

        /// <summary>
        /// Matching ignores case because both sides are lower-cased. A null Text leaves the current
        /// filter untouched.
        /// </summary>
        private void sugerenciasSearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(sugerenciasSearchBox.Text !=null && sugerencias != null)
            {
                SugerenciasFiltradas = sugerencias.FindAll(s => s.Paciente.NombreCompletoAlReves.ToLower().Contains(sugerenciasSearchBox.Text.ToLower()));
                listsug.ItemsSource = SugerenciasFiltradas;
            }
        }

        private async void pickerTipoFiltro_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 keeps the list exactly as loaded; the other indices narrow the full
            // sugerencias list, not the current filtered one.
            try
            {
                await CargarRecomendaciones();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "ok");
                return;
            }
            switch (pickerTipoFiltro.SelectedIndex)
            {
                case 0:
                    break;
                case 1:
                    SugerenciasFiltradas = GetDistinctSugerencias(sugerencias);
                    listsug.ItemsSource = SugerenciasFiltradas;
                    break;
                case 2:
                    // Comparing .Date drops the time of day, so any time on the same calendar day
                    // matches.
                    SugerenciasFiltradas = sugerencias.FindAll(s => s.FechaSugerenciaDP.Date == DateTime.Today);

                    listsug.ItemsSource = SugerenciasFiltradas ;
                    break;
                case 3:
                    // Same day as case 2, plus only entries whose IDSeguimientoDP is nonzero.
                    SugerenciasFiltradas = sugerencias.FindAll(s => s.IDSeguimientoDP != 0 && (s.FechaSugerenciaDP.Date == DateTime.Today));

                    listsug.ItemsSource = SugerenciasFiltradas;
                    break;
                case 4:
                    // Yesterday relative to the device's local date; changes at local midnight.
                    SugerenciasFiltradas = sugerencias.FindAll(s => s.FechaSugerenciaDP.Date == DateTime.Today.AddDays (-1));

                    listsug.ItemsSource = SugerenciasFiltradas;
                    break;
                case 5:
                    SugerenciasFiltradas = sugerencias.FindAll(s => s.IDSeguimientoDP != 0 && (s.FechaSugerenciaDP.Date == DateTime.Today.AddDays(-1)));

                    listsug.ItemsSource = SugerenciasFiltradas;
                    break;

                default:
                    break;
            }
        }
#endif

        /// <summary>
        /// Builds a new brush on every call so each card frame gets its own binding context.
        /// </summary>
        private LinearGradientBrush CrearDegradado()
        {
            GradientStop paradaColor2 = new GradientStop { Offset = 0 };
            paradaColor2.SetBinding(GradientStop.ColorProperty, new Binding("TColor2"));
            GradientStop paradaColor = new GradientStop { Offset = 0 };
            paradaColor.SetBinding(GradientStop.ColorProperty, new Binding("TColor"));

            LinearGradientBrush degradado = new LinearGradientBrush
            {
                StartPoint = new Point(1, 1),
                EndPoint = new Point(1, 1),
                GradientStops = { paradaColor2, paradaColor }
            };
            // The brush is not in the visual tree, so it does not inherit the item's
            // BindingContext. It borrows it from the nearest Frame ancestor so TColor and TColor2
            // resolve against the card's item.
            degradado.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Frame))));
            return degradado;
        }

        private void RecargarLayout()
        {
             
#if false
            listsug.ItemsSource = SugerenciasFiltradas;
#endif
            // The factory runs once per displayed item, so every view, gesture and brush below is
            // created fresh for each card.
            listsug.ItemTemplate = new DataTemplate(() =>
            {

                Grid gridSeparador;
                // Thin star columns at both edges act as side margins. The two star columns around
                // the three Auto columns center the date, the color chip and the time.
                gridSeparador = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 7),
                    RowDefinitions = { new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, 
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) } },
                    ColumnDefinitions =  { 
                        new ColumnDefinition { Width = new GridLength(0.01, GridUnitType.Star ) },
                        new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) },
                        new ColumnDefinition(),
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                        new ColumnDefinition(),
                        new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(0.01, GridUnitType.Star) } } };


                RadBorder separador = new RadBorder()
                {
                    CornerRadius = new Thickness(10)
                };
                separador.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTema20");
                // The rounded background spans rows 0 to 3 and columns 1 to 7, sitting behind the
                // card content. The badge overflows into row 4 below it.
                Grid.SetRowSpan(separador, 4);
                Grid.SetColumn(separador, 1);
                Grid.SetColumnSpan(separador, 7);

                Label fecha = new Label()
                {
                    FontFamily = "Helvetica"
                };
                Grid.SetRow(fecha, 1);
                Grid.SetColumn(fecha, 3);
                // The source is the page, so the font size comes from the page's BindingContext
                // rather than the item. A page without SizeSubtitle leaves the default size.
                fecha.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeSubtitle", source: this));
                fecha.FontAttributes = FontAttributes.None;
                fecha.HorizontalOptions = LayoutOptions.Center;
                // The backslashes make "de" and "del" literal text; unescaped, "d" would be read
                // as a day specifier. The month name follows the current culture.
                fecha.SetBinding(Label.TextProperty, new Binding("FechaCaptura", stringFormat: "{0:dd \\de MMMM \\del yyyy}"));
                fecha.SetDynamicResource(Label.TextColorProperty, "ColorTema8");
                gridSeparador.Children.Add(separador);
                gridSeparador.Children.Add(fecha);

                Frame Fechag = new Frame()
                {
                    Padding = 1,
                    CornerRadius = 10,
                    Background = CrearDegradado()
                };
                Grid.SetRow(Fechag, 1);
                Grid.SetColumn(Fechag, 4);

                Label hora = new Label()
                {
                    FontFamily = "Helvetica"
                };
                Grid.SetRow(hora, 1);
                Grid.SetColumn(hora, 5);
                hora.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeSubtitle", source: this));
                hora.FontAttributes = FontAttributes.None;
                hora.HorizontalOptions = LayoutOptions.Center;
                // hh is the 12-hour clock and tt the AM/PM marker, so 14:05 shows as 02:05 PM.
                hora.SetBinding(Label.TextProperty, new Binding("FechaCaptura", stringFormat: "{0:hh:mm tt}"));
                hora.SetDynamicResource(Label.TextColorProperty, "ColorTema8");
                gridSeparador.Children.Add(Fechag);
                gridSeparador.Children.Add(hora);

                Label comentario = new Label()
                {
                    FontFamily = "Helvetica"
                };
                Grid.SetRow(comentario, 2);
                Grid.SetColumn(comentario, 2);
                Grid.SetColumnSpan(comentario, 5);
                comentario.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeBody", source: this));
                comentario.HorizontalOptions = LayoutOptions.Start;
                // Long comments are cut after two lines; the full text is reached through the
                // details link.
                comentario.MaxLines = 2;
                comentario.SetBinding(Label.TextProperty, new Binding("Comentario"));
                comentario.SetDynamicResource(Label.TextColorProperty, "ColorTema7");
                comentario.VerticalOptions = LayoutOptions.Center;
                gridSeparador.Children.Add(comentario);

                // BadgePosition.TopLeft puts the TRespuesta marker ("R" when the suggestion has a
                // reply) on the corner of the "LEER MAS" chip, because the chip becomes the badge's
                // content below.
                BadgeView BVista = new BadgeView()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = 0,
                    BackgroundColor = Color.Red,
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.Center,
                    BadgePosition = BadgePosition.TopLeft
                };
                Grid.SetRow(BVista, 3);
                Grid.SetRowSpan(BVista, 2);
                Grid.SetColumn(BVista, 2);
                Grid.SetColumnSpan(BVista, 5);
                BVista.SetBinding(BadgeView.TextProperty, new Binding("TRespuesta"));
                BVista.TextColor = Color.White;
                BVista.VerticalOptions = LayoutOptions.Center;

                var Vistag = new Frame
                {
                    Background = CrearDegradado(),
                    Margin = new Thickness(0, 5, 5, 0),
                    Padding = new Thickness(8, 2, 8, 3),
                    CornerRadius = 10
                };

                Label Vista = new Label()
                {
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = "Helvetica"
                };
                Grid.SetRow(Vista, 2);
                Grid.SetColumn(Vista, 2);
                Grid.SetColumnSpan(Vista, 5);
                Vista.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeBody", source: this));
                Vista.HorizontalOptions = LayoutOptions.Center;
                Vista.Text = "LEER MAS >";
                Vista.SetDynamicResource(Label.TextColorProperty, "ColorTema11");

                Vistag.Content = Vista;
                // Order of nesting matters: the label goes in the gradient frame, and the frame
                // goes in the badge, so the badge outlines the whole chip.
                BVista.Content = Vistag;
                gridSeparador.Children.Add(BVista);



                var tgr = new TapGestureRecognizer();
                // The command is looked up on the page's BindingContext. The parameter comes from
                // the item, so the handler receives that suggestion's ID.
                tgr.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapCommand", source: this));
                tgr.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ID");
                // A single tap fires the command.
                tgr.NumberOfTapsRequired = 1;
                gridSeparador.GestureRecognizers.Add(tgr);

                return new ViewCell
                {
                    View = gridSeparador
                };
            });
        }
    }
}
