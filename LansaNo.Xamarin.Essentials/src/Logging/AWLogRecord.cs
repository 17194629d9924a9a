/*
 * Holds one log entry as AWLogger writes and reads it. It maps the entry's level to a colour and a
 * white icon for display. ERROR, WARNING and DEBUG each have their own colour and icon; every
 * other level gets the light-sky-blue info style.
 */
using System;
using LansaNo.Xamarin.Essentials.Controls;
using Xamarin.Forms;

namespace LansaNo.Xamarin.Essentials.Logging
{
    /// <summary>
    /// One log entry; the colour and icon follow its level.
    /// </summary>
    public class AWLogRecord
    {
        public DateTime LogTime { get; set; }

        public AWLogLevel LogLevel { get; set; }

        public string Message { get; set; }

        public Color LogLevelAsColor
        {
            get
            {
                switch (LogLevel)
                {
                    case AWLogLevel.ERROR: return Color.IndianRed;
                    case AWLogLevel.WARNING: return Color.Orange;
                    case AWLogLevel.DEBUG: return Color.LightGray;
                    default: return Color.LightSkyBlue;
                }
            }
        }

        /// <summary>
        /// Each read creates a new AWIconSource. Setting Icon triggers the property-changed
        /// handler, which fills in the glyph.
        /// </summary>
        public ImageSource LogLevelAsImageSource
        {
            get
            {
                switch (LogLevel)
                {
                    case AWLogLevel.ERROR: return new AWIconSource() { Icon = IconKind.CancelCircled, Color = Color.White };
                    case AWLogLevel.WARNING: return new AWIconSource() { Icon = IconKind.Attention, Color = Color.White };
                    case AWLogLevel.DEBUG: return new AWIconSource() { Icon = IconKind.Code1, Color = Color.White };
                    default: return new AWIconSource() { Icon = IconKind.InfoCircled, Color = Color.White };
                }
            }
        }
    }
}
