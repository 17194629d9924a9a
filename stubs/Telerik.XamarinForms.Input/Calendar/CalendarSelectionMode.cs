// Stand-in for Telerik.XamarinForms.Input.Calendar.CalendarSelectionMode (Telerik UI for Xamarin, not served here).
namespace Telerik.XamarinForms.Input.Calendar
{
    public enum CalendarSelectionMode
    {
        Single,
        SingleOrRange
    }
}
