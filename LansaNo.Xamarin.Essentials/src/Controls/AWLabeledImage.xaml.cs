/*
 * Shows an image with a caption and a tappable button whose layout lives in the companion XAML.
 * Each of its three bindable properties has a static change callback that copies the new value
 * straight onto a named child: TopImage, ImageLabel or btnCommand. InitializeComponent must run
 * before any property is set, since those callbacks dereference the children.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LansaNo.Xamarin.Essentials.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AWLabeledImage : ContentView
    {
        public AWLabeledImage()
        {
            // Creates TopImage, ImageLabel and btnCommand from the XAML, which the change
            // callbacks need to be non-null.
            InitializeComponent();
        }

        /// <summary>
        /// The default is null and the callback fires only on a change, so the image keeps its XAML
        /// source until a different value arrives.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(AWLabeledImage), null, BindingMode.TwoWay, null, ImageSourcePropertyChanged);
        private static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cntrl = (AWLabeledImage)bindable;
            var src = (ImageSource)newValue;
            cntrl.TopImage.Source = src;
        }
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
        

        /// <summary>
        /// With an empty-string default, assigning "" to a new control triggers no callback and
        /// leaves ImageLabel's XAML text as is.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(AWLabeledImage), "", BindingMode.TwoWay, null, TextPropertyChanged);
        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cntrl = (AWLabeledImage)bindable;
            var text = (string)newValue;
            cntrl.ImageLabel.Text = text;
        }
        
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Values must be the concrete Command class, not just any ICommand implementation.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(Command), typeof(AWLabeledImage), null, BindingMode.TwoWay, null, CommandPropertyChanged);
        private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cntrl = (AWLabeledImage)bindable;
            var command = (Command)newValue;
            cntrl.btnCommand.Command = command;
        }
        
        
        public Command Command
        {
            get { return (Command)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
