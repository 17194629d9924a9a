// Stand-in for Telerik.XamarinForms.Common.TelerikLocalizationManager (Telerik UI for Xamarin, not served here).
namespace Telerik.XamarinForms.Common
{
    public class TelerikLocalizationManager
    {
        private static TelerikLocalizationManager manager = new TelerikLocalizationManager();

        // The manager the controls ask for their texts; null brings back the default one.
        public static TelerikLocalizationManager Manager
        {
            get => manager;
            set => manager = value ?? new TelerikLocalizationManager();
        }

        // The stand-in carries no texts of its own, so a key nobody overrides gives null.
        public virtual string GetString(string key)
        {
            return null;
        }
    }
}
