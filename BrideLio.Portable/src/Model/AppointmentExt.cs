using Telerik.XamarinForms.Input;

namespace BrideLio.Portable
{
    /// <summary>
    /// An appointment shown in the calendar, with the state and employee of its Cita.
    /// </summary>
    public class AppointmentExt : Appointment
    {
        public EstatusCita Estatus { get; set; }
        public double NumeroEmpleado { get; set; }
    }
}
