// Stand-in for Telerik.XamarinForms.Input.Appointment and RecurrencePattern (Telerik UI for Xamarin, not served here).
using System;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// Only None here; Telerik's RecurrenceDays also names each weekday, and its
    /// RecurrenceFrequency has more values than Weekly.
    /// </summary>
    public enum RecurrenceDays
    {
        None
    }

    public enum RecurrenceFrequency
    {
        Weekly
    }

    public class RecurrencePattern
    {
        public RecurrenceDays DaysOfWeekMask { get; set; }

        public RecurrenceFrequency Frequency { get; set; }
    }

    public class Appointment : NotifyPropertyChangedBase
    {
        private string title;
        private string detail;
        private DateTime startDate;
        private DateTime endDate;
        private Color color;

        public string Title { get => title; set { title = value; OnPropertyChanged(); } }

        public string Detail { get => detail; set { detail = value; OnPropertyChanged(); } }

        public DateTime StartDate { get => startDate; set { startDate = value; OnPropertyChanged(); } }

        public DateTime EndDate { get => endDate; set { endDate = value; OnPropertyChanged(); } }

        public Color Color { get => color; set { color = value; OnPropertyChanged(); } }
    }
}
