// Stand-in for the RadCalendar styles of Telerik.XamarinForms.Input (Telerik UI for Xamarin, not served here):
// CalendarCellStyle, CalendarAppointmentsStyle, DayViewStyle and MultiDayViewStyle.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// Each of these enums keeps one member here, while Telerik's versions have more, such as other
    /// display modes for appointments and other text locations than Center.
    /// </summary>
    public enum AppointmentDisplayMode
    {
        TextWithBackground
    }

    public enum HorizontalLocation
    {
        Center
    }

    public enum VerticalLocation
    {
        Center
    }

    public class CalendarCellStyle
    {
        public Color BackgroundColor { get; set; }

        public Color TextColor { get; set; }

        public Color BorderColor { get; set; }

        public Thickness BorderThickness { get; set; }

        public Thickness Padding { get; set; }

        public double FontSize { get; set; }

        public FontAttributes FontAttributes { get; set; }

        public TextAlignment HorizontalTextAlignment { get; set; }

        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class CalendarAppointmentsStyle
    {
        public double BackgroundRectBorderRadius { get; set; }

        public AppointmentDisplayMode DisplayMode { get; set; }

        public Color TextColor { get; set; }

        public HorizontalLocation TextHorizontalLocation { get; set; }

        public VerticalLocation TextVerticalLocation { get; set; }
    }

    /// <summary>
    /// Nothing in these stubs draws a current time indicator, so these values change nothing on
    /// screen.
    /// </summary>
    public class DayViewStyle : BindableObject
    {
        public static readonly BindableProperty CurrentTimeIndicatorColorProperty =
            BindableProperty.Create(nameof(CurrentTimeIndicatorColor), typeof(Color), typeof(DayViewStyle), Color.Default);

        public static readonly BindableProperty CurrentTimeIndicatorRadiusProperty =
            BindableProperty.Create(nameof(CurrentTimeIndicatorRadius), typeof(double), typeof(DayViewStyle), 0d);

        public static readonly BindableProperty CurrentTimeIndicatorWidthProperty =
            BindableProperty.Create(nameof(CurrentTimeIndicatorWidth), typeof(double), typeof(DayViewStyle), 0d);

        public Color CurrentTimeIndicatorColor
        {
            get => (Color)GetValue(CurrentTimeIndicatorColorProperty);
            set => SetValue(CurrentTimeIndicatorColorProperty, value);
        }

        public double CurrentTimeIndicatorRadius
        {
            get => (double)GetValue(CurrentTimeIndicatorRadiusProperty);
            set => SetValue(CurrentTimeIndicatorRadiusProperty, value);
        }

        public double CurrentTimeIndicatorWidth
        {
            get => (double)GetValue(CurrentTimeIndicatorWidthProperty);
            set => SetValue(CurrentTimeIndicatorWidthProperty, value);
        }
    }

    public class MultiDayViewStyle : DayViewStyle
    {
        public static readonly BindableProperty TodayBackgroundColorProperty =
            BindableProperty.Create(nameof(TodayBackgroundColor), typeof(Color), typeof(MultiDayViewStyle), Color.Default);

        public Color TodayBackgroundColor
        {
            get => (Color)GetValue(TodayBackgroundColorProperty);
            set => SetValue(TodayBackgroundColorProperty, value);
        }
    }
}
