// Stand-in for Telerik.XamarinForms.Input.Calendar.Commands (Telerik UI for Xamarin, not served here): the user commands
// a RadCalendar runs and the contexts it passes them.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input.Calendar.Commands
{
    public enum CommandId
    {
        CellTap,
        TimeSlotTap,
        AppointmentTap
    }

    public class CalendarUserCommand : BindableObject
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CalendarUserCommand), null);

        public CommandId Id { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }

    public class TimeSlotTapCommandContext
    {
        public DateTime StartTime { get; set; }
    }

    public class AppointmentTapCommandContext
    {
        public Appointment Appointment { get; set; }
    }
}
