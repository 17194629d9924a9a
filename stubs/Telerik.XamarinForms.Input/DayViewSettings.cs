// Stand-in for Telerik.XamarinForms.Input.DayViewSettings and MultiDayViewSettings (Telerik UI for Xamarin, not served here).
using System;
using System.Collections;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// No code in these stubs lays out a day or multi-day view from these settings, so they change
    /// nothing on screen; in Telerik's RadCalendar they set the hours, steps, special slots and
    /// appointment look of that view's timeline.
    /// </summary>
    public class DayViewSettings : BindableObject
    {
        public static readonly BindableProperty AreNonWorkingHoursReadOnlyProperty =
            BindableProperty.Create(nameof(AreNonWorkingHoursReadOnly), typeof(bool), typeof(DayViewSettings), false);

        public static readonly BindableProperty DayStartTimeProperty =
            BindableProperty.Create(nameof(DayStartTime), typeof(TimeSpan), typeof(DayViewSettings), TimeSpan.Zero);

        public static readonly BindableProperty DayEndTimeProperty =
            BindableProperty.Create(nameof(DayEndTime), typeof(TimeSpan), typeof(DayViewSettings), TimeSpan.FromHours(24));

        public static readonly BindableProperty TimelineIntervalProperty =
            BindableProperty.Create(nameof(TimelineInterval), typeof(TimeSpan), typeof(DayViewSettings), TimeSpan.FromHours(1));

        public static readonly BindableProperty IsCurrentTimeIndicatorVisibleProperty =
            BindableProperty.Create(nameof(IsCurrentTimeIndicatorVisible), typeof(bool), typeof(DayViewSettings), false);

        public static readonly BindableProperty SpecialSlotsSourceProperty =
            BindableProperty.Create(nameof(SpecialSlotsSource), typeof(IEnumerable), typeof(DayViewSettings), null);

        public static readonly BindableProperty SpecialSlotContentTemplateProperty =
            BindableProperty.Create(nameof(SpecialSlotContentTemplate), typeof(DataTemplate), typeof(DayViewSettings), null);

        public static readonly BindableProperty AppointmentContentTemplateProperty =
            BindableProperty.Create(nameof(AppointmentContentTemplate), typeof(DataTemplate), typeof(DayViewSettings), null);

        public bool AreNonWorkingHoursReadOnly
        {
            get => (bool)GetValue(AreNonWorkingHoursReadOnlyProperty);
            set => SetValue(AreNonWorkingHoursReadOnlyProperty, value);
        }

        public TimeSpan DayStartTime
        {
            get => (TimeSpan)GetValue(DayStartTimeProperty);
            set => SetValue(DayStartTimeProperty, value);
        }

        public TimeSpan DayEndTime
        {
            get => (TimeSpan)GetValue(DayEndTimeProperty);
            set => SetValue(DayEndTimeProperty, value);
        }

        public TimeSpan TimelineInterval
        {
            get => (TimeSpan)GetValue(TimelineIntervalProperty);
            set => SetValue(TimelineIntervalProperty, value);
        }

        public bool IsCurrentTimeIndicatorVisible
        {
            get => (bool)GetValue(IsCurrentTimeIndicatorVisibleProperty);
            set => SetValue(IsCurrentTimeIndicatorVisibleProperty, value);
        }

        public IEnumerable SpecialSlotsSource
        {
            get => (IEnumerable)GetValue(SpecialSlotsSourceProperty);
            set => SetValue(SpecialSlotsSourceProperty, value);
        }

        public DataTemplate SpecialSlotContentTemplate
        {
            get => (DataTemplate)GetValue(SpecialSlotContentTemplateProperty);
            set => SetValue(SpecialSlotContentTemplateProperty, value);
        }

        public DataTemplate AppointmentContentTemplate
        {
            get => (DataTemplate)GetValue(AppointmentContentTemplateProperty);
            set => SetValue(AppointmentContentTemplateProperty, value);
        }
    }

    public class MultiDayViewSettings : DayViewSettings
    {
        public static readonly BindableProperty VisibleDaysProperty =
            BindableProperty.Create(nameof(VisibleDays), typeof(int), typeof(MultiDayViewSettings), 7);

        public int VisibleDays
        {
            get => (int)GetValue(VisibleDaysProperty);
            set => SetValue(VisibleDaysProperty, value);
        }
    }
}
