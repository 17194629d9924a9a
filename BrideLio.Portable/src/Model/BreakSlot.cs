using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// A closed or reserved slot of the calendar's day views (SpecialSlotsSource item).
    /// </summary>
    public class BreakSlot
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public RecurrencePattern RecurrencePattern { get; set; }
        public bool IsReadOnly { get; set; }
        public string Title { get; set; }
        public Color Fondo { get; set; }
    }
}
