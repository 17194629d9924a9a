// Stand-in for Telerik.XamarinForms.Input.CalendarCell and CalendarDayCell (Telerik UI for Xamarin, not served here).
using System;

namespace Telerik.XamarinForms.Input
{
    public enum CalendarCellType
    {
        Date,
        Time
    }

    public class CalendarCell
    {
        public CalendarCellType Type { get; set; }
    }

    public class CalendarDayCell : CalendarCell
    {
        public DateTime Date { get; set; }

        public bool IsFromCurrentMonth { get; set; }

        public bool IsToday { get; set; }

        public bool IsSelected { get; set; }
    }
}
