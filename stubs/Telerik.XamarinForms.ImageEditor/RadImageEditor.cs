// Stand-in for Telerik.XamarinForms.ImageEditor RadImageEditor, RadImageEditorToolbar and BackToolbarItem
// (Telerik UI for Xamarin, not served here).
using Xamarin.Forms;

namespace Telerik.XamarinForms.ImageEditor
{
    public class RadImageEditor : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(RadImageEditor), null);

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }

    // The toolbar of an image editor; its items are its children.
    public class RadImageEditorToolbar : StackLayout
    {
        public static readonly BindableProperty ImageEditorProperty =
            BindableProperty.Create(nameof(ImageEditor), typeof(RadImageEditor), typeof(RadImageEditorToolbar), null);

        public static readonly BindableProperty AutoGenerateItemsProperty =
            BindableProperty.Create(nameof(AutoGenerateItems), typeof(bool), typeof(RadImageEditorToolbar), true);

        public RadImageEditorToolbar()
        {
            Orientation = StackOrientation.Horizontal;
        }

        public RadImageEditor ImageEditor
        {
            get => (RadImageEditor)GetValue(ImageEditorProperty);
            set => SetValue(ImageEditorProperty, value);
        }

        public bool AutoGenerateItems
        {
            get => (bool)GetValue(AutoGenerateItemsProperty);
            set => SetValue(AutoGenerateItemsProperty, value);
        }
    }

    // A toolbar item that runs its Command when tapped.
    public class BackToolbarItem : Button
    {
    }
}
