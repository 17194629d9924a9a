using System;
using BrideLio.Portable;
using WindowsAzure.Messaging;

namespace BrideLio.Droid
{
    /// <summary>
    /// Registers this device in the push hub named by Constants.NotificationHubName, with
    /// Constants.SubscriptionTags.
    /// </summary>
    public class RegisterService : IRegister
    {
        /// <summary>
        /// The device's push handle; until the push service gives one, a handle of this installation.
        /// </summary>
        public static string Token { get; set; } = Guid.NewGuid().ToString();

        public void Registrar()
        {
            Hub().Register(Token, Constants.SubscriptionTags);
        }

        public void UnRegistrar()
        {
            Hub().UnregisterAll(Token);
        }

        NotificationHub Hub() => new NotificationHub(Constants.NotificationHubName, Constants.ListenConnectionString, Android.App.Application.Context);
    }
}
