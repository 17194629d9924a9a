// Stand-in for the Azure Notification Hubs Android client: registrations are kept in memory.
using System.Collections.Generic;
using Android.Content;

namespace WindowsAzure.Messaging
{
    public class Registration
    {
        public string HubName { get; internal set; }
        public string ConnectionString { get; internal set; }
        public string PNSHandle { get; internal set; }
        public string[] Tags { get; internal set; }
    }

    public class NotificationHub
    {
        static readonly List<Registration> registrations = new List<Registration>();
        readonly string hubName;
        readonly string connectionString;

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            hubName = notificationHubPath;
            this.connectionString = connectionString;
        }

        /// <summary>Every registration currently held, across hubs.</summary>
        public static Registration[] Registrations
        {
            get
            {
                lock (registrations)
                    return registrations.ToArray();
            }
        }

        /// <summary>Registers (or re-registers) the device handle in this hub with the given tags.</summary>
        public Registration Register(string pnsHandle, params string[] tags)
        {
            var registration = new Registration { HubName = hubName, ConnectionString = connectionString, PNSHandle = pnsHandle, Tags = tags ?? new string[0] };
            lock (registrations)
            {
                registrations.RemoveAll(r => r.HubName == hubName && r.PNSHandle == pnsHandle);
                registrations.Add(registration);
            }
            return registration;
        }

        /// <summary>Removes every registration of the device handle in this hub.</summary>
        public void UnregisterAll(string pnsHandle)
        {
            lock (registrations)
                registrations.RemoveAll(r => r.HubName == hubName && r.PNSHandle == pnsHandle);
        }
    }
}
