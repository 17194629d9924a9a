// Stand-in for Telerik.XamarinForms.Input.RadCalendar (Telerik UI for Xamarin, not served here): keeps the dates,
// view mode, appointments and settings, and runs its user commands when a cell, time slot or appointment is tapped.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Telerik.XamarinForms.Input.Calendar;
using Telerik.XamarinForms.Input.Calendar.Commands;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public enum CalendarViewMode
    {
        Month,
        Day,
        MultiDay
    }

    /// <summary>
    /// Nothing in this stub draws or reads AppointmentsSource, the cell and appointment styles, the
    /// header and week-number templates or SetStyleForCell, so they change nothing on screen, while
    /// Telerik's RadCalendar renders its month, day and multi-day views from them.
    /// </summary>
    public class RadCalendar : View
    {
        public static readonly BindableProperty AppointmentsSourceProperty =
            BindableProperty.Create(nameof(AppointmentsSource), typeof(IEnumerable), typeof(RadCalendar), null);

        public static readonly BindableProperty DisplayDateProperty =
            BindableProperty.Create(nameof(DisplayDate), typeof(DateTime), typeof(RadCalendar), DateTime.Today, BindingMode.TwoWay);

        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(RadCalendar), null, BindingMode.TwoWay);

        public static readonly BindableProperty ViewModeProperty =
            BindableProperty.Create(nameof(ViewMode), typeof(CalendarViewMode), typeof(RadCalendar), CalendarViewMode.Month);

        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(CalendarSelectionMode), typeof(RadCalendar), CalendarSelectionMode.Single);

        public static readonly BindableProperty GridLinesColorProperty =
            BindableProperty.Create(nameof(GridLinesColor), typeof(Color), typeof(RadCalendar), Color.Default);

        public static readonly BindableProperty SchedulingUiEnabledProperty =
            BindableProperty.Create(nameof(SchedulingUiEnabled), typeof(bool), typeof(RadCalendar), true);

        public static readonly BindableProperty TodayCellStyleProperty =
            BindableProperty.Create(nameof(TodayCellStyle), typeof(CalendarCellStyle), typeof(RadCalendar), null);

        public static readonly BindableProperty TitleCellStyleProperty =
            BindableProperty.Create(nameof(TitleCellStyle), typeof(CalendarCellStyle), typeof(RadCalendar), null);

        public static readonly BindableProperty AppointmentsStyleProperty =
            BindableProperty.Create(nameof(AppointmentsStyle), typeof(CalendarAppointmentsStyle), typeof(RadCalendar), null);

        public static readonly BindableProperty DayViewSettingsProperty =
            BindableProperty.Create(nameof(DayViewSettings), typeof(DayViewSettings), typeof(RadCalendar), null, propertyChanged: Heredar);

        public static readonly BindableProperty MultiDayViewSettingsProperty =
            BindableProperty.Create(nameof(MultiDayViewSettings), typeof(MultiDayViewSettings), typeof(RadCalendar), null, propertyChanged: Heredar);

        public static readonly BindableProperty MultiDayViewStyleProperty =
            BindableProperty.Create(nameof(MultiDayViewStyle), typeof(MultiDayViewStyle), typeof(RadCalendar), null, propertyChanged: Heredar);

        public static readonly BindableProperty DayHeaderTemplateProperty =
            BindableProperty.Create(nameof(DayHeaderTemplate), typeof(DataTemplate), typeof(RadCalendar), null);

        public static readonly BindableProperty MonthHeaderTemplateProperty =
            BindableProperty.Create(nameof(MonthHeaderTemplate), typeof(DataTemplate), typeof(RadCalendar), null);

        public static readonly BindableProperty WeekNumbersTemplateProperty =
            BindableProperty.Create(nameof(WeekNumbersTemplate), typeof(DataTemplate), typeof(RadCalendar), null);

        public RadCalendar()
        {
            // The commands bind against the calendar's BindingContext.
            Commands.CollectionChanged += (sender, e) =>
            {
                foreach (var comando in e.NewItems?.OfType<CalendarUserCommand>() ?? Enumerable.Empty<CalendarUserCommand>())
                    SetInheritedBindingContext(comando, BindingContext);
            };
        }

        public IEnumerable AppointmentsSource
        {
            get => (IEnumerable)GetValue(AppointmentsSourceProperty);
            set => SetValue(AppointmentsSourceProperty, value);
        }

        public DateTime DisplayDate
        {
            get => (DateTime)GetValue(DisplayDateProperty);
            set => SetValue(DisplayDateProperty, value);
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public CalendarViewMode ViewMode
        {
            get => (CalendarViewMode)GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }

        public CalendarSelectionMode SelectionMode
        {
            get => (CalendarSelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public Color GridLinesColor
        {
            get => (Color)GetValue(GridLinesColorProperty);
            set => SetValue(GridLinesColorProperty, value);
        }

        public bool SchedulingUiEnabled
        {
            get => (bool)GetValue(SchedulingUiEnabledProperty);
            set => SetValue(SchedulingUiEnabledProperty, value);
        }

        public CalendarCellStyle TodayCellStyle
        {
            get => (CalendarCellStyle)GetValue(TodayCellStyleProperty);
            set => SetValue(TodayCellStyleProperty, value);
        }

        public CalendarCellStyle TitleCellStyle
        {
            get => (CalendarCellStyle)GetValue(TitleCellStyleProperty);
            set => SetValue(TitleCellStyleProperty, value);
        }

        public CalendarAppointmentsStyle AppointmentsStyle
        {
            get => (CalendarAppointmentsStyle)GetValue(AppointmentsStyleProperty);
            set => SetValue(AppointmentsStyleProperty, value);
        }

        public DayViewSettings DayViewSettings
        {
            get => (DayViewSettings)GetValue(DayViewSettingsProperty);
            set => SetValue(DayViewSettingsProperty, value);
        }

        public MultiDayViewSettings MultiDayViewSettings
        {
            get => (MultiDayViewSettings)GetValue(MultiDayViewSettingsProperty);
            set => SetValue(MultiDayViewSettingsProperty, value);
        }

        public MultiDayViewStyle MultiDayViewStyle
        {
            get => (MultiDayViewStyle)GetValue(MultiDayViewStyleProperty);
            set => SetValue(MultiDayViewStyleProperty, value);
        }

        public DataTemplate DayHeaderTemplate
        {
            get => (DataTemplate)GetValue(DayHeaderTemplateProperty);
            set => SetValue(DayHeaderTemplateProperty, value);
        }

        public DataTemplate MonthHeaderTemplate
        {
            get => (DataTemplate)GetValue(MonthHeaderTemplateProperty);
            set => SetValue(MonthHeaderTemplateProperty, value);
        }

        public DataTemplate WeekNumbersTemplate
        {
            get => (DataTemplate)GetValue(WeekNumbersTemplateProperty);
            set => SetValue(WeekNumbersTemplateProperty, value);
        }

        public ObservableCollection<CalendarUserCommand> Commands { get; } = new ObservableCollection<CalendarUserCommand>();

        // Gives the style of each cell the calendar shows.
        public Func<CalendarCell, CalendarCellStyle> SetStyleForCell { get; set; }

        // Nothing to scroll: the stand-in draws no timeline.
        public void ScrollTimeIntoView(TimeSpan time)
        {
        }

        // A tap on a day cell: the user CellTap command gets the CalendarDayCell; without one the
        // day becomes SelectedDate. A disabled calendar takes no taps.
        public void TapCell(DateTime date)
        {
            if (!IsEnabled)
                return;
            var celda = new CalendarDayCell
            {
                Date = date.Date,
                IsFromCurrentMonth = date.Year == DisplayDate.Year && date.Month == DisplayDate.Month,
                IsToday = date.Date == DateTime.Today,
                IsSelected = SelectedDate?.Date == date.Date
            };
            // SelectionMode is not read here: without a CellTap command, a tap always makes the
            // one tapped date SelectedDate, where Telerik's calendar selects according to its
            // selection mode.
            if (!Ejecutar(CommandId.CellTap, celda))
                SelectedDate = date.Date;
        }

        // A tap on an empty time slot of the day or multi-day view, starting at start.
        public void TapTimeSlot(DateTime start)
        {
            if (IsEnabled)
                Ejecutar(CommandId.TimeSlotTap, new TimeSlotTapCommandContext { StartTime = start });
        }

        // A tap on an appointment shown in the day or multi-day view.
        public void TapAppointment(Appointment appointment)
        {
            if (IsEnabled)
                Ejecutar(CommandId.AppointmentTap, new AppointmentTapCommandContext { Appointment = appointment });
        }

        private bool Ejecutar(CommandId id, object parametro)
        {
            var comando = Commands.FirstOrDefault(c => c.Id == id)?.Command;
            if (comando == null)
                return false;
            if (comando.CanExecute(parametro))
                comando.Execute(parametro);
            return true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var comando in Commands)
                SetInheritedBindingContext(comando, BindingContext);
            foreach (var ajuste in new BindableObject[] { DayViewSettings, MultiDayViewSettings, MultiDayViewStyle })
            {
                if (ajuste != null)
                    SetInheritedBindingContext(ajuste, BindingContext);
            }
        }

        // Settings and styles set on the calendar bind against its BindingContext.
        private static void Heredar(BindableObject calendario, object anterior, object nuevo)
        {
            if (nuevo is BindableObject ajuste)
                SetInheritedBindingContext(ajuste, calendario.BindingContext);
        }
    }
}
