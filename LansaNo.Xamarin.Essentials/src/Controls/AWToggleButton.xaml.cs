/*
 * A button that flips a two-way bindable IsToggled flag on every tap, then runs a caller-supplied
 * command. Changes to IsToggled are pushed into autoToggleBehavior, and the two toggle colors are
 * pushed into the PropSetterText and PropSetterBackground setters. The constructor points the base
 * Button's command at an internal tap handler, so taps always reach the flip before the caller's
 * command.
 */
using System.Runtime.CompilerServices;
using LansaNo.Xamarin.Essentials.Behaviors;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LansaNo.Xamarin.Essentials.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AWToggleButton : Button
	{
		#region BindableProperties
		/// <summary>
		/// The binding is two-way by default, so a bound view-model sees each tap's new state
		/// without a explicit binding mode.
		/// </summary>
		public static readonly BindableProperty IsToggledProperty = BindableProperty.Create("IsToggled", typeof(bool), typeof(AWToggleButton), default(bool), propertyChanged: IsToggledPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

		public bool IsToggled
		{
			set { SetValue(IsToggledProperty, value); }
			get { return (bool)GetValue(IsToggledProperty); }
		}

		static void IsToggledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var button = (AWToggleButton)bindable;
			var val = (bool)newValue;

			// Each change, whether from a tap or from a binding, is mirrored into the behavior so
			// it tracks the same state as the property.
			button.autoToggleBehavior.IsToggled = val;
		}

		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(Command), typeof(AWToggleButton), null, propertyChanged: CommandPropertyChanged);

		private Command _OnTapCommand => new Command(_OnTap);

		public Command Command
		{
			set { SetValue(CommandProperty, value); }
			get { return (Command)GetValue(CommandProperty); }
		}

		static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var button = (AWToggleButton)bindable;
			var val = (Command)newValue;
		}

		public static readonly BindableProperty ToggleTextColorProperty = BindableProperty.Create("ToggleTextColor", typeof(Color), typeof(AWToggleButton), null, propertyChanged: ToggleTextColorPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

		public Color ToggleTextColor
		{
			set { SetValue(ToggleTextColorProperty, value); }
			get { return (Color)GetValue(ToggleTextColorProperty); }
		}

		static void ToggleTextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var button = (AWToggleButton)bindable;
			var val = (Color)newValue;

			// The color is handed to a setter rather than applied to TextColor, so it only shows
			// when that setter takes effect.
			button.PropSetterText.Value = val;
		}

		public static readonly BindableProperty ToggleBackgroundColorProperty = BindableProperty.Create("ToggleBackgroundColor", typeof(Color), typeof(AWToggleButton), null, propertyChanged: ToggleBackgroundColorPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

		public Color ToggleBackgroundColor
		{
			set { SetValue(ToggleBackgroundColorProperty, value); }
			get { return (Color)GetValue(ToggleBackgroundColorProperty); }
		}

		static void ToggleBackgroundColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var button = (AWToggleButton)bindable;
			var val = (Color)newValue;

			button.PropSetterBackground.Value = val;
		}
		#endregion

		public AWToggleButton()
		{
			InitializeComponent();

			// This is the Button's own Command; the Command property declared above is a separate
			// bindable property that _OnTap invokes.
			base.Command = _OnTapCommand;
		}

		void _OnTap()
		{
			// The flip comes before the caller's command, so a tap from false runs that command
			// with IsToggled already true.
			IsToggled = !IsToggled;

			if (Command == null)
			{
				return;
			}

			// CommandParameter is the base Button's parameter, used for both the CanExecute check
			// and the call.
			if (Command.CanExecute(CommandParameter))
			{
				Command.Execute(CommandParameter);
			}
		}
	}
}
