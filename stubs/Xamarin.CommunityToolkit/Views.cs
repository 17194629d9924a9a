// Stand-in for Xamarin.CommunityToolkit views (AvatarView, BadgeView): bindable state, no drawing.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>A round picture (Source) on a background Color.</summary>
    public class AvatarView : View
    {
        /// <summary>
        /// Unlike the toolkit's AvatarView, this stub has no Text property, so initials cannot be
        /// set.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(AvatarView));
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(AvatarView), Color.Default);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(AvatarView), Aspect.AspectFill);

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }
    }

    public enum BadgePosition
    {
        TopRight,
        TopLeft,
        BottomRight,
        BottomLeft,
    }

    /// <summary>Its Content with a small Text badge at a corner.</summary>
    public class BadgeView : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(BadgeView), "0");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(BadgeView), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(BadgeView), 10.0);
        public static readonly BindableProperty BadgePositionProperty = BindableProperty.Create(nameof(BadgePosition), typeof(BadgePosition), typeof(BadgeView), BadgePosition.TopRight);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public BadgePosition BadgePosition
        {
            get => (BadgePosition)GetValue(BadgePositionProperty);
            set => SetValue(BadgePositionProperty, value);
        }
    }
}

// 003 imports these namespaces without using any of their members.
namespace Xamarin.CommunityToolkit.Behaviors
{
    static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    static class NamespaceMarker
    {
    }
}
