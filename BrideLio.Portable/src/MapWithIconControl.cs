using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace BrideLio.Portable
{
    public class MapWithIconControl : Map
    {
        /// <summary>
        /// Defaults to an empty string and binds two-way by default.
        /// </summary>
        public static BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(String), typeof(MapWithIconControl), String.Empty, BindingMode.TwoWay);
        public string Icon
        {
            // Returns the stored value, which may be null if Icon was set to null.
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public MapWithIconControl()
        { }
    }
}
