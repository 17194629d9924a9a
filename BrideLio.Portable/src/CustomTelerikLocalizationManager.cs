/*
 * Replaces the conversational UI entry watermark with a Spanish prompt and leaves every other
 * Telerik localized string to the base manager.
 */
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;

namespace BrideLio.Portable
{
    public class CustomTelerikLocalizationManager : TelerikLocalizationManager
    {
        public override string GetString(string key)
        {
            switch (key)
            {
                case "ConversationalUI_EntryWatermark":
                    return "Escriba un mensaje";

                default:
                    return base.GetString(key);
            }
        }
    }
}
