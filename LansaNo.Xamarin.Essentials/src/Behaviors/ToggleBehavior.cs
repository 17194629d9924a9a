using Xamarin.Forms;

namespace LansaNo.Xamarin.Essentials.Behaviors
{
    /// <summary>
    /// Holds a button's toggle state and toggled colours for its DataTrigger. It stays passive:
    /// the owner sets IsToggled, since a toggle on Clicked would undo the owner's own flip.
    /// </summary>
    public class ToggleBehavior : Behavior<Button>
    {
        public static readonly BindableProperty IsToggledProperty =
            BindableProperty.Create("IsToggled", typeof(bool), typeof(ToggleBehavior), false);

        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create("BackgroundColor", typeof(Color), typeof(ToggleBehavior), Color.Default);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create("TextColor", typeof(Color), typeof(ToggleBehavior), Color.Default);

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
    }
}
