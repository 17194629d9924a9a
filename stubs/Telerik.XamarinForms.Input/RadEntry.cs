// Stand-in for Telerik.XamarinForms.Input.RadEntry and BorderStyle (Telerik UI for Xamarin, not served here): an Entry
// with a watermark, padding, a border style and a command run when the entry is completed.
using System.Windows.Input;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadEntry : Entry
    {
        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(RadEntry), default(Thickness));

        /// <summary>
        /// WatermarkText, WatermarkTextColor, Padding and BorderStyle are only stored. The base
        /// Entry draws none of them, and its Placeholder is not set from WatermarkText. Telerik's
        /// RadEntry, by contrast, shows the watermark in an empty box and draws its border and
        /// padding.
        /// </summary>
        public static readonly BindableProperty WatermarkTextProperty =
            BindableProperty.Create(nameof(WatermarkText), typeof(string), typeof(RadEntry), null);

        public static readonly BindableProperty WatermarkTextColorProperty =
            BindableProperty.Create(nameof(WatermarkTextColor), typeof(Color), typeof(RadEntry), Color.Default);

        public static readonly BindableProperty CompletedCommandProperty =
            BindableProperty.Create(nameof(CompletedCommand), typeof(ICommand), typeof(RadEntry), null);

        public static readonly BindableProperty BorderStyleProperty =
            BindableProperty.Create(nameof(BorderStyle), typeof(BorderStyle), typeof(RadEntry), null);

        public RadEntry()
        {
            // Completed is raised when the user confirms the text (SendCompleted); the command follows it.
            Completed += (sender, e) =>
            {
                if (CompletedCommand?.CanExecute(null) == true)
                    CompletedCommand.Execute(null);
            };
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public string WatermarkText
        {
            get => (string)GetValue(WatermarkTextProperty);
            set => SetValue(WatermarkTextProperty, value);
        }

        public Color WatermarkTextColor
        {
            get => (Color)GetValue(WatermarkTextColorProperty);
            set => SetValue(WatermarkTextColorProperty, value);
        }

        public ICommand CompletedCommand
        {
            get => (ICommand)GetValue(CompletedCommandProperty);
            set => SetValue(CompletedCommandProperty, value);
        }

        public BorderStyle BorderStyle
        {
            get => (BorderStyle)GetValue(BorderStyleProperty);
            set => SetValue(BorderStyleProperty, value);
        }
    }

    public class BorderStyle
    {
        public Color BorderColor { get; set; }

        public Thickness BorderThickness { get; set; }

        public Thickness CornerRadius { get; set; }
    }
}
