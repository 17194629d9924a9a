/*
 * Builds the appointments calendar page in code and binds its controls by name to a CalendarioVM:
 * the calendar's dates, view mode, slots and tap commands, and the comment panel's text, buttons
 * and visibility.
 */
using System;
using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.Calendar.Commands;
using Telerik.XamarinForms.Primitives;

namespace BrideLio.Portable
{
    public partial class Calendario : ContentPage
    {
        private Calendario CalendarioPage;
        internal RadCalendar calendar;

        public Calendario(ExtAuthor extAuthor)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the bindings it created resolve against the view
            // model at once; the view model also receives the page.
            BindingContext = new CalendarioVM(this, extAuthor);
        }

        /// <summary>
        /// Builds the whole page in code; the comment panel overlays the calendar in the same row,
        /// visible only while IsOpen.
        /// </summary>
        private void InitializeComponent()
        {
            CalendarioPage = this;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(BackgroundColorProperty, "ColorTema2");

            var actionButtonStyle = (Style)Application.Current.Resources["ActionButtonStyle"];

            var rootGrid = new Grid();
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition());
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.67, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition());
            rootGrid.RowDefinitions.Add(new RowDefinition());

            var logo = new Image { WidthRequest = 1 };
            Grid.SetRow(logo, 1);
            Grid.SetColumn(logo, 1);
            logo.SetBinding(Image.SourceProperty, "SourceLogo");
            rootGrid.Children.Add(logo);

            var overlayGrid = new Grid();
            Grid.SetRowSpan(overlayGrid, 3);
            Grid.SetColumnSpan(overlayGrid, 3);

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Header
            var headerGrid = new Grid();
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var regresarButton = new RadButton
            {
                Margin = new Thickness(5, 10, 0, 0),
                BackgroundColor = Color.Transparent,
                HeightRequest = 50
            };
            regresarButton.SetBinding(RadButton.BackgroundImageProperty, "SourceRegresar");
            regresarButton.SetBinding(Button.CommandProperty, "RegresarCommand");
            regresarButton.Style = actionButtonStyle;
            headerGrid.Children.Add(regresarButton);

            var tituloLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontFamily = "Helvetica",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(tituloLabel, 0);
            Grid.SetColumnSpan(tituloLabel, 2);
            tituloLabel.SetBinding(Label.TextProperty, "Titulo");
            tituloLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema9");
            headerGrid.Children.Add(tituloLabel);

            mainGrid.Children.Add(headerGrid);

            // Usuario
            var usuarioStack = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.End,
                IsVisible = true,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var fotoFrame = new Frame
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0),
                CornerRadius = 50f,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.Center,
                IsClippedToBounds = true,
                IsVisible = true,
                WidthRequest = 60
            };

            var fotoImage = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 100
            };
            fotoImage.SetBinding(Image.SourceProperty, "UsuariosSel.ProfileImageSource");
            fotoFrame.Content = fotoImage;
            usuarioStack.Children.Add(fotoFrame);

            var nombreLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Helvetica",
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.End
            };
            nombreLabel.SetBinding(Label.TextProperty, "UsuariosSel.Name");
            usuarioStack.Children.Add(nombreLabel);

            mainGrid.Children.Add(usuarioStack);

            var separatorBorder = new RadBorder
            {
                Margin = new Thickness(0, 0, 0, 0),
                BorderThickness = new Thickness(3)
            };
            Grid.SetRow(separatorBorder, 1);
            separatorBorder.SetDynamicResource(RadBorder.BorderColorProperty, "ColorTema");
            mainGrid.Children.Add(separatorBorder);

            // Contenido
            var contentGrid = new Grid();
            Grid.SetRow(contentGrid, 2);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var calendarGrid = new Grid();
            Grid.SetRow(calendarGrid, 1);
            calendarGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            calendarGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            calendarGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            calendar = new RadCalendar
            {
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(calendar, 1);
            calendar.SetBinding(RadCalendar.AppointmentsSourceProperty, "Appointments");
            calendar.SetBinding(RadCalendar.DisplayDateProperty, "DisplayDate", BindingMode.TwoWay);
            calendar.SetDynamicResource(RadCalendar.GridLinesColorProperty, "ColorTema2");
            calendar.SetBinding(IsEnabledProperty, "IsEnabledCalendar");
            calendar.SetValue(RadCalendar.SchedulingUiEnabledProperty, false);
            calendar.SetBinding(RadCalendar.SelectedDateProperty, "SelectedDate", BindingMode.TwoWay);
            calendar.SetValue(RadCalendar.SelectionModeProperty, Telerik.XamarinForms.Input.Calendar.CalendarSelectionMode.Single);
            calendar.SetBinding(RadCalendar.ViewModeProperty, "ViewMode");

            var todayCellStyle = new CalendarCellStyle
            {
                BackgroundColor = Color.LightBlue
            };
            calendar.SetValue(RadCalendar.TodayCellStyleProperty, todayCellStyle);

            var titleCellStyle = new CalendarCellStyle
            {
                Padding = new Thickness(0),
                BorderColor = Color.Transparent,
                BorderThickness = new Thickness(0),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            calendar.SetValue(RadCalendar.TitleCellStyleProperty, titleCellStyle);

            var appointmentsStyle = new CalendarAppointmentsStyle
            {
                BackgroundRectBorderRadius = 10,
                DisplayMode = AppointmentDisplayMode.TextWithBackground,
                TextColor = Color.Black,
                TextHorizontalLocation = HorizontalLocation.Center,
                TextVerticalLocation = VerticalLocation.Center
            };
            calendar.SetValue(RadCalendar.AppointmentsStyleProperty, appointmentsStyle);

            var cellTapCommand = new CalendarUserCommand { Id = CommandId.CellTap };
            cellTapCommand.SetBinding(CalendarUserCommand.CommandProperty, "CellTapCommand");
            calendar.Commands.Add(cellTapCommand);

            var timeSlotTapCommand = new CalendarUserCommand { Id = CommandId.TimeSlotTap };
            timeSlotTapCommand.SetBinding(CalendarUserCommand.CommandProperty, "TimeSlotTapCommand");
            calendar.Commands.Add(timeSlotTapCommand);

            var appointmentTapCommand = new CalendarUserCommand { Id = CommandId.AppointmentTap };
            appointmentTapCommand.SetBinding(CalendarUserCommand.CommandProperty, "TimeSlotTapCommand");
            calendar.Commands.Add(appointmentTapCommand);

            // Vista de varios días
            var multiDayViewSettings = new MultiDayViewSettings();
            multiDayViewSettings.SetValue(DayViewSettings.AreNonWorkingHoursReadOnlyProperty, true);
            multiDayViewSettings.SetBinding(DayViewSettings.DayEndTimeProperty, "DayEndTime");
            multiDayViewSettings.SetBinding(DayViewSettings.DayStartTimeProperty, "DayStartTime");
            multiDayViewSettings.SetValue(DayViewSettings.IsCurrentTimeIndicatorVisibleProperty, true);
            multiDayViewSettings.SetBinding(DayViewSettings.SpecialSlotsSourceProperty, "RestHours", BindingMode.TwoWay);
            multiDayViewSettings.SetBinding(DayViewSettings.TimelineIntervalProperty, "TimelineInterval");
            multiDayViewSettings.SetBinding(MultiDayViewSettings.VisibleDaysProperty, "VisibleDays");

            var multiDaySpecialSlotLoader = new SpecialSlotLoader { root = this };
            var multiDaySpecialSlotTemplate = new DataTemplate(multiDaySpecialSlotLoader.LoadDataTemplate);
            multiDaySpecialSlotLoader.parentValues = new object[] { multiDaySpecialSlotTemplate, multiDayViewSettings, calendar, calendarGrid, contentGrid, mainGrid, overlayGrid, rootGrid, this };
            multiDayViewSettings.SetValue(DayViewSettings.SpecialSlotContentTemplateProperty, multiDaySpecialSlotTemplate);

            var multiDayAppointmentLoader = new AppointmentLoader { root = this };
            var multiDayAppointmentTemplate = new DataTemplate(multiDayAppointmentLoader.LoadDataTemplate);
            multiDayAppointmentLoader.parentValues = new object[] { multiDayAppointmentTemplate, multiDayViewSettings, calendar, calendarGrid, contentGrid, mainGrid, overlayGrid, rootGrid, this };
            multiDayViewSettings.SetValue(DayViewSettings.AppointmentContentTemplateProperty, multiDayAppointmentTemplate);

            calendar.SetValue(RadCalendar.MultiDayViewSettingsProperty, multiDayViewSettings);

            var multiDayViewStyle = new MultiDayViewStyle();
            multiDayViewStyle.SetValue(DayViewStyle.CurrentTimeIndicatorColorProperty, Color.Blue);
            multiDayViewStyle.SetValue(DayViewStyle.CurrentTimeIndicatorRadiusProperty, 10d);
            multiDayViewStyle.SetValue(DayViewStyle.CurrentTimeIndicatorWidthProperty, 5d);
            multiDayViewStyle.SetValue(MultiDayViewStyle.TodayBackgroundColorProperty, Color.Transparent);
            calendar.SetValue(RadCalendar.MultiDayViewStyleProperty, multiDayViewStyle);

            // Vista de día
            var dayViewSettings = new DayViewSettings();
            dayViewSettings.SetValue(DayViewSettings.AreNonWorkingHoursReadOnlyProperty, true);
            dayViewSettings.SetBinding(DayViewSettings.DayEndTimeProperty, "DayEndTime");
            dayViewSettings.SetBinding(DayViewSettings.DayStartTimeProperty, "DayStartTime");
            dayViewSettings.SetBinding(DayViewSettings.SpecialSlotsSourceProperty, "RestHours", BindingMode.TwoWay);
            dayViewSettings.SetBinding(DayViewSettings.TimelineIntervalProperty, "TimelineInterval");

            var daySpecialSlotLoader = new DaySpecialSlotLoader { root = this };
            var daySpecialSlotTemplate = new DataTemplate(daySpecialSlotLoader.LoadDataTemplate);
            daySpecialSlotLoader.parentValues = new object[] { daySpecialSlotTemplate, dayViewSettings, calendar, calendarGrid, contentGrid, mainGrid, overlayGrid, rootGrid, this };
            dayViewSettings.SetValue(DayViewSettings.SpecialSlotContentTemplateProperty, daySpecialSlotTemplate);

            var dayAppointmentLoader = new DayAppointmentLoader { root = this };
            var dayAppointmentTemplate = new DataTemplate(dayAppointmentLoader.LoadDataTemplate);
            dayAppointmentLoader.parentValues = new object[] { dayAppointmentTemplate, dayViewSettings, calendar, calendarGrid, contentGrid, mainGrid, overlayGrid, rootGrid, this };
            dayViewSettings.SetValue(DayViewSettings.AppointmentContentTemplateProperty, dayAppointmentTemplate);

            calendar.SetValue(RadCalendar.DayViewSettingsProperty, dayViewSettings);

            calendarGrid.Children.Add(calendar);

            // Leyenda
            var legendGrid = new Grid { Margin = new Thickness(5, 5, 5, 5) };
            Grid.SetRow(legendGrid, 2);
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition());
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition());
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var confirmadasBorder = new RadBorder
            {
                BackgroundColor = Color.Green,
                BorderColor = Color.Gray,
                BorderThickness = new Thickness(1)
            };
            Grid.SetColumn(confirmadasBorder, 0);
            confirmadasBorder.Content = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Confirmadas",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            legendGrid.Children.Add(confirmadasBorder);

            var sinConfirmarBorder = new RadBorder
            {
                BackgroundColor = Color.DarkGoldenrod,
                BorderColor = Color.Gray,
                BorderThickness = new Thickness(1)
            };
            Grid.SetColumn(sinConfirmarBorder, 1);
            sinConfirmarBorder.Content = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Sin confirmar",
                TextColor = Color.WhiteSmoke,
                VerticalTextAlignment = TextAlignment.Center
            };
            legendGrid.Children.Add(sinConfirmarBorder);

            var canceladasBorder = new RadBorder
            {
                BackgroundColor = Color.Red,
                BorderColor = Color.Gray,
                BorderThickness = new Thickness(1)
            };
            Grid.SetColumn(canceladasBorder, 2);
            canceladasBorder.Content = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Canceladas",
                TextColor = Color.WhiteSmoke,
                VerticalTextAlignment = TextAlignment.Center
            };
            legendGrid.Children.Add(canceladasBorder);

            calendarGrid.Children.Add(legendGrid);
            contentGrid.Children.Add(calendarGrid);

            // Comentario
            var comentarioBorder = new RadBorder
            {
                Margin = new Thickness(15, 0, 15, 0),
                CornerRadius = new Thickness(10),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(comentarioBorder, 1);
            comentarioBorder.SetDynamicResource(BackgroundColorProperty, "ColorTema2");
            comentarioBorder.SetBinding(IsVisibleProperty, "IsOpen", BindingMode.TwoWay);

            var comentarioGrid = new Grid { Padding = new Thickness(5) };
            comentarioGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            comentarioGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            comentarioGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            comentarioGrid.ColumnDefinitions.Add(new ColumnDefinition());
            comentarioGrid.ColumnDefinitions.Add(new ColumnDefinition());
            comentarioGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var tituloComentarioLabel = new Label
            {
                FontFamily = "Helvetica",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(tituloComentarioLabel, 1);
            Grid.SetColumnSpan(tituloComentarioLabel, 3);
            tituloComentarioLabel.SetBinding(Label.TextProperty, "TituloComentario");
            comentarioGrid.Children.Add(tituloComentarioLabel);

            var entradaGrid = new Grid();
            Grid.SetRow(entradaGrid, 2);
            Grid.SetColumnSpan(entradaGrid, 3);
            entradaGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            entradaGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var comentarioLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Helvetica",
                HorizontalOptions = LayoutOptions.Start,
                Text = "Comentario",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(comentarioLabel, 0);
            entradaGrid.Children.Add(comentarioLabel);

            var comentarioEntry = new RadEntry
            {
                Margin = new Thickness(5, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(comentarioEntry, 1);
            comentarioEntry.SetValue(RadEntry.PaddingProperty, new Thickness(0));
            comentarioEntry.SetValue(RadEntry.FontFamilyProperty, "Helvetica");
            comentarioEntry.SetBinding(IsEnabledProperty, "IsEnabledComentario");
            comentarioEntry.SetBinding(RadEntry.TextProperty, "Comentario", BindingMode.TwoWay);
            comentarioEntry.SetValue(RadEntry.TextColorProperty, Color.Black);
            comentarioEntry.SetValue(RadEntry.WatermarkTextProperty, "Deja un comentario");
            comentarioEntry.SetDynamicResource(RadEntry.WatermarkTextColorProperty, "ColorTema");
            comentarioEntry.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 50 });
            entradaGrid.Children.Add(comentarioEntry);

            comentarioGrid.Children.Add(entradaGrid);

            var cerrarButton = new RadButton
            {
                Margin = new Thickness(5, 0, 0, 0),
                BorderColor = Color.White,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(cerrarButton, 3);
            cerrarButton.SetDynamicResource(BackgroundColorProperty, "ColorTema");
            cerrarButton.SetBinding(Button.CommandProperty, "CancelarCommand");
            cerrarButton.SetValue(Button.CornerRadiusProperty, 10);
            cerrarButton.Style = actionButtonStyle;
            cerrarButton.Text = "Cerrar";
            cerrarButton.TextColor = Color.White;
            cerrarButton.VerticalOptions = LayoutOptions.End;
            cerrarButton.WidthRequest = 90;
            comentarioGrid.Children.Add(cerrarButton);

            var borrarButton = new RadButton
            {
                Margin = new Thickness(5, 0, 0, 0),
                BorderColor = Color.White,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(borrarButton, 3);
            borrarButton.SetBinding(Grid.ColumnProperty, "ColumnaBorrar");
            borrarButton.SetDynamicResource(BackgroundColorProperty, "ColorTema");
            borrarButton.SetBinding(Button.CommandProperty, "BorrarCommand");
            borrarButton.SetValue(Button.CornerRadiusProperty, 10);
            borrarButton.SetBinding(IsVisibleProperty, "IsVisibleBorrar");
            borrarButton.Style = actionButtonStyle;
            borrarButton.SetBinding(Button.TextProperty, "BorrarText");
            borrarButton.TextColor = Color.White;
            borrarButton.VerticalOptions = LayoutOptions.End;
            borrarButton.WidthRequest = 90;
            comentarioGrid.Children.Add(borrarButton);

            var aceptarButton = new RadButton
            {
                Margin = new Thickness(0, 0, 5, 0),
                BorderColor = Color.White,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(aceptarButton, 3);
            Grid.SetColumn(aceptarButton, 2);
            aceptarButton.SetDynamicResource(BackgroundColorProperty, "ColorTema");
            aceptarButton.SetBinding(Button.CommandProperty, "AceptarCommand");
            aceptarButton.SetValue(Button.CornerRadiusProperty, 10);
            aceptarButton.SetBinding(IsVisibleProperty, "IsVisibleAceptar");
            aceptarButton.Style = actionButtonStyle;
            aceptarButton.SetBinding(Button.TextProperty, "AceptarTexto");
            aceptarButton.TextColor = Color.White;
            aceptarButton.VerticalOptions = LayoutOptions.End;
            aceptarButton.WidthRequest = 90;
            comentarioGrid.Children.Add(aceptarButton);

            comentarioBorder.Content = comentarioGrid;
            contentGrid.Children.Add(comentarioBorder);

            mainGrid.Children.Add(contentGrid);
            overlayGrid.Children.Add(mainGrid);
            rootGrid.Children.Add(overlayGrid);

            Content = rootGrid;
        }
    }
}
