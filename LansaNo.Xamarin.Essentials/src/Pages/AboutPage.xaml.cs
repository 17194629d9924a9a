/*
 * An about page whose visible contents are driven by bindable properties, mostly strings plus one
 * color. Each property's change callback writes the new value into a named element from the page's
 * markup and shows or hides that element, and often its caption label, depending on whether the
 * value is null or empty. Link properties such as Paypal or Github attach a single-tap recognizer
 * that runs OpenURLCommand with the value, which opens it in the browser through
 * Xamarin.Essentials. The constructor must run InitializeComponent before any property is set,
 * because every callback dereferences those named elements.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LansaNo.Xamarin.Essentials.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : ContentPage, INotifyPropertyChanged
	{
		/// <summary>
		/// AppName alone has a non-null default ("About"); the other string properties default to
		/// null until the constructor assigns them.
		/// </summary>
		public static readonly BindableProperty AppNameProperty =
			BindableProperty.Create("AppName", typeof(string), typeof(AboutPage), "About",
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.AppNamePropertyChanged));
		public static readonly BindableProperty CompanyNameProperty =
			BindableProperty.Create("CompanyName", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.CompanyNamePropertyChanged));
		public static readonly BindableProperty WebAddressProperty =
			BindableProperty.Create("WebAddress", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.WebAddressPropertyChanged));
		public static readonly BindableProperty AddressProperty =
			BindableProperty.Create("Address", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.AddressPropertyChanged));
		public static readonly BindableProperty EMailProperty =
			BindableProperty.Create("EMail", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.EMailPropertyChanged));
		public static readonly BindableProperty ImageSourceProperty =
			BindableProperty.Create("ImageSource", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.ImageSourcePropertyChanged));
		public static readonly BindableProperty PaypalProperty =
			BindableProperty.Create("Paypal", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.PaypalPropertyChanged));
		public static readonly BindableProperty InstagramProperty =
			BindableProperty.Create("Instagram", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.InstagramPropertyChanged));
		public static readonly BindableProperty TwitchProperty =
			BindableProperty.Create("Twitch", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.TwitchPropertyChanged));
		public static readonly BindableProperty TwitterProperty =
			BindableProperty.Create("Twitter", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.TwitterPropertyChanged));
		public static readonly BindableProperty FacebookProperty =
			BindableProperty.Create("Facebook", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.FacebookPropertyChanged));
		public static readonly BindableProperty SteamProperty =
			BindableProperty.Create("Steam", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.SteamPropertyChanged));
		public static readonly BindableProperty RedditProperty =
			BindableProperty.Create("Reddit", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.RedditPropertyChanged));
		public static readonly BindableProperty GithubProperty =
			BindableProperty.Create("Github", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.GithubPropertyChanged));
		public static readonly BindableProperty YoutubeProperty =
			BindableProperty.Create("Youtube", typeof(string), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.YoutubePropertyChanged));
		/// <summary>
		/// Changing MainColor does not recolor elements directly; its callback rebuilds the whole
		/// background gradient from the one color.
		/// </summary>
		public static readonly BindableProperty MainColorProperty =
			BindableProperty.Create("MainColor", typeof(Color), typeof(AboutPage), null,
				BindingMode.OneWay, null,
				new BindableProperty.BindingPropertyChangedDelegate(AboutPage.MainColorPropertyChanged));

		/// <summary>
		/// Raised only by NotifyPropertyChanged and RaiseAllProperties below; setting a bindable
		/// property through SetValue does not go through these two methods.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Each wrapper goes through GetValue/SetValue, so assigning a value that differs from the
		/// stored one runs the registered change callback.
		/// </summary>
		public string AppName
		{
			get => (string)this.GetValue(AppNameProperty);
			set => this.SetValue(AppNameProperty, value);
		}
		public string CompanyName
		{
			get => (string)this.GetValue(CompanyNameProperty);
			set => this.SetValue(CompanyNameProperty, value);
		}
		public string WebAddress
		{
			get => (string)this.GetValue(WebAddressProperty);
			set => this.SetValue(WebAddressProperty, value);
		}
		public string Address
		{
			get => (string)this.GetValue(AddressProperty);
			set => this.SetValue(AddressProperty, value);
		}
		public string EMail
		{
			get => (string)this.GetValue(EMailProperty);
			set => this.SetValue(EMailProperty, value);
		}
		public string ImageSource
		{
			get => (string)this.GetValue(ImageSourceProperty);
			set => this.SetValue(ImageSourceProperty, value);
		}
		public string Paypal
		{
			get => (string)this.GetValue(PaypalProperty);
			set => this.SetValue(PaypalProperty, value);
		}
		public string Instagram
		{
			get => (string)this.GetValue(InstagramProperty);
			set => this.SetValue(InstagramProperty, value);
		}
		public string Twitch
		{
			get => (string)this.GetValue(TwitchProperty);
			set => this.SetValue(TwitchProperty, value);
		}
		public string Twitter
		{
			get => (string)this.GetValue(TwitterProperty);
			set => this.SetValue(TwitterProperty, value);
		}
		public string Facebook
		{
			get => (string)this.GetValue(FacebookProperty);
			set => this.SetValue(FacebookProperty, value);
		}
		public string Steam
		{
			get => (string)this.GetValue(SteamProperty);
			set => this.SetValue(SteamProperty, value);
		}
		public string Reddit
		{
			get => (string)this.GetValue(RedditProperty);
			set => this.SetValue(RedditProperty, value);
		}
		public string Github
		{
			get => (string)this.GetValue(GithubProperty);
			set => this.SetValue(GithubProperty, value);
		}
		public string Youtube
		{
			get => (string)this.GetValue(YoutubeProperty);
			set => this.SetValue(YoutubeProperty, value);
		}
		public Color MainColor
		{
			get => (Color)this.GetValue(MainColorProperty);
			set => this.SetValue(MainColorProperty, value);
		}

		private static void AppNamePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// Only the text is updated here; unlike the other text fields, the app name is never
			// hidden when empty.
			page.APP_NAME.Text = (string)newValue;
		}
		/// <summary>
		/// The value and its caption label are shown or hidden together, so an empty company name
		/// leaves no orphaned caption. The text is assigned even when empty, before visibility is
		/// decided.
		/// </summary>
		private static void CompanyNamePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			page.COMPANY_NAME.Text = (string)newValue;
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.COMPANY_NAME.IsVisible = false;
				page.COMPANY_NAME_LBL.IsVisible = false;
			}
			else
			{
				page.COMPANY_NAME.IsVisible = true;
				page.COMPANY_NAME_LBL.IsVisible = true;
			}
		}
		private static void WebAddressPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// The text goes to WEB_ADDRESS_1, while visibility is toggled on the WEB_ADDRESS and
			// WEB_ADDRESS_LBL pair.
			page.WEB_ADDRESS_1.Text = (string)newValue;
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.WEB_ADDRESS.IsVisible = false;
				page.WEB_ADDRESS_LBL.IsVisible = false;
			}
			else
			{
				page.WEB_ADDRESS.IsVisible = true;
				page.WEB_ADDRESS_LBL.IsVisible = true;
			}
		}
		private static void AddressPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// Same pattern as the company name: text first, then the value and its label shown or
			// hidden as a pair.
			page.ADDRESS.Text = (string)newValue;
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.ADDRESS.IsVisible = false;
				page.ADDRESS_LBL.IsVisible = false;
			}
			else
			{
				page.ADDRESS.IsVisible = true;
				page.ADDRESS_LBL.IsVisible = true;
			}
		}
		private static void EMailPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// Same paired visibility rule applies to the e-mail value and its caption.
			page.EMAIL.Text = (string)newValue;
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.EMAIL.IsVisible = false;
				page.EMAIL_LBL.IsVisible = false;
			}
			else
			{
				page.EMAIL.IsVisible = true;
				page.EMAIL_LBL.IsVisible = true;
			}
		}
		private static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// The string goes through ImageSource's implicit conversion from string, so a plain
			// file name such as "awlogo.png" becomes an image source without an explicit factory
			// call.
			page.IMAGE.Source = (global::Xamarin.Forms.ImageSource)(string)newValue;
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.IMAGE.IsVisible = false;
			}
			else
			{
				page.IMAGE.IsVisible = true;
			}
		}
		private static void PaypalPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// An empty value only hides the element; any recognizer attached by an earlier value
			// stays on it.
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.PAYPAL.IsVisible = false;
			}
			else
			{
				page.PAYPAL.IsVisible = true;
				// Clearing first keeps exactly one recognizer. For example, setting Paypal to "a"
				// then "b" leaves one tap handler whose parameter is "b"; without the clear, a tap
				// would run the command for both values.
				page.PAYPAL.GestureRecognizers.Clear();
				// OpenURLCommand creates a new Command on each access, so the recognizer keeps the
				// instance built at this moment. The raw value is the parameter and reaches
				// Browser.OpenAsync unchanged, so it must already be a complete URL; no scheme is
				// added here, unlike OpenWebPage.
				page.PAYPAL.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					NumberOfTapsRequired = 1,
					Command = page.OpenURLCommand,
					CommandParameter = (string)newValue
				});
			}
		}
		private static void InstagramPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// Same show/hide and single-recognizer handling as Paypal, applied to the INSTAGRAM
			// element.
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.INSTAGRAM.IsVisible = false;
			}
			else
			{
				page.INSTAGRAM.IsVisible = true;
				page.INSTAGRAM.GestureRecognizers.Clear();
				page.INSTAGRAM.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					NumberOfTapsRequired = 1,
					Command = page.OpenURLCommand,
					CommandParameter = (string)newValue
				});
			}
		}
		private static void TwitchPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// Same handling as Paypal, applied to TWITCH.
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.TWITCH.IsVisible = false;
			}
			else
			{
				page.TWITCH.IsVisible = true;
				page.TWITCH.GestureRecognizers.Clear();
				page.TWITCH.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					NumberOfTapsRequired = 1,
					Command = page.OpenURLCommand,
					CommandParameter = (string)newValue
				});
			}
		}
		private static void TwitterPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// Same handling as Paypal, applied to TWITTER.
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.TWITTER.IsVisible = false;
			}
			else
			{
				page.TWITTER.IsVisible = true;
				page.TWITTER.GestureRecognizers.Clear();
				page.TWITTER.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					NumberOfTapsRequired = 1,
					Command = page.OpenURLCommand,
					CommandParameter = (string)newValue
				});
			}
		}
		private static void FacebookPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// Same handling as Paypal, applied to FACEBOOK.
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.FACEBOOK.IsVisible = false;
			}
			else
			{
				page.FACEBOOK.IsVisible = true;
				page.FACEBOOK.GestureRecognizers.Clear();
				page.FACEBOOK.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					NumberOfTapsRequired = 1,
					Command = page.OpenURLCommand,
					CommandParameter = (string)newValue
				});
			}
		}
		private static void SteamPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// Same handling as Paypal, applied to STEAM.
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.STEAM.IsVisible = false;
			}
			else
			{
				page.STEAM.IsVisible = true;
				page.STEAM.GestureRecognizers.Clear();
				page.STEAM.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					NumberOfTapsRequired = 1,
					Command = page.OpenURLCommand,
					CommandParameter = (string)newValue
				});
			}
		}
		private static void RedditPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// Same handling as Paypal, applied to REDDIT.
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.REDDIT.IsVisible = false;
			}
			else
			{
				page.REDDIT.IsVisible = true;
				page.REDDIT.GestureRecognizers.Clear();
				page.REDDIT.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					NumberOfTapsRequired = 1,
					Command = page.OpenURLCommand,
					CommandParameter = (string)newValue
				});
			}
		}
		private static void GithubPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// Same handling as Paypal, applied to GITHUB.
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.GITHUB.IsVisible = false;
			}
			else
			{
				page.GITHUB.IsVisible = true;
				page.GITHUB.GestureRecognizers.Clear();
				page.GITHUB.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					NumberOfTapsRequired = 1,
					Command = page.OpenURLCommand,
					CommandParameter = (string)newValue
				});
			}
		}
		private static void YoutubePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			// Same handling as Paypal, applied to YOUTUBE.
			if (string.IsNullOrEmpty((string)newValue))
			{
				page.YOUTUBE.IsVisible = false;
			}
			else
			{
				page.YOUTUBE.IsVisible = true;
				page.YOUTUBE.GestureRecognizers.Clear();
				page.YOUTUBE.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					NumberOfTapsRequired = 1,
					Command = page.OpenURLCommand,
					CommandParameter = (string)newValue
				});
			}
		}
		private static void MainColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = (AboutPage)bindable;
			var main = (Color)newValue;
			// Builds an 85-degree linear gradient with four relative stops. The edges at 0 and 1
			// use a darker shade of the main color, and the band from 0.3 to 0.7 is flat main
			// color, which leaves a brighter middle strip.
			page.GRADIENT_VIEW.GradientSource = new MagicGradients.LinearGradient()
			{
				Angle = 85,
				Stops = new MagicGradients.GradientElements<MagicGradients.GradientStop> {
					new MagicGradients.GradientStop
					{
						// AddLuminosity(-0.08) lowers the HSL luminosity by 0.08, so a main color
						// with luminosity 0.50 gives 0.42 at both edge stops.
						Color = main.AddLuminosity(-0.08),
						Offset = new MagicGradients.Offset( 0, MagicGradients.OffsetType.Relative ),
					},

					new MagicGradients.GradientStop
					{
						Color = main,
						Offset = new MagicGradients.Offset( 0.3, MagicGradients.OffsetType.Relative ),
					},

					new MagicGradients.GradientStop
					{
						Color = main,
						Offset = new MagicGradients.Offset( 0.7, MagicGradients.OffsetType.Relative ),
					},

					new MagicGradients.GradientStop
					{
						Color = main.AddLuminosity(-0.08),
						Offset = new MagicGradients.Offset( 1, MagicGradients.OffsetType.Relative ),
					},
				}
			};
		}

		/// <summary>
		/// CallerMemberName fills propertyName with the calling member's name, so a property setter
		/// can call this without passing a string.
		/// </summary>
		public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public void RaiseAllProperties()
		{
			// A null property name means that all properties have changed, so listeners refresh
			// every binding at once.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
		}

		public AboutPage()
		{
			// This must come first, because the property callbacks triggered below write to
			// elements that only exist after InitializeComponent. Setting BindingContext to the
			// page itself makes the markup's bindings resolve against this page's members, such as
			// CurrentAppVersion and the commands.
			InitializeComponent();
			BindingContext = this;

			IMAGE.Source = ImageSource;
			AppName = "About";
			// These empty strings differ from the null defaults, so each assignment runs its
			// callback. That hides every optional field and link until a caller supplies a real
			// value.
			CompanyName = "";
			WebAddress = "";
			Address = "";
			EMail = "";

			Paypal = "";
			Instagram = "";
			Twitch = "";
			Twitter = "";
			Facebook = "";
			Steam = "";
			Reddit = "";
			Github = "";
			Youtube = "";

			// The image and color are assigned last. The image callback then shows the logo, and
			// the color callback builds the initial gradient.
			ImageSource = "awlogo.png";
			MainColor = Color.YellowGreen;
		}

		/// <summary>
		/// Like the other command properties, this builds a new Command on every read.
		/// </summary>
		public ICommand CloseCommand => new Command(Close);

		/// <summary>
		/// Composed on each read from the Essentials app info, in the form "name version (build)".
		/// </summary>
		public string CurrentAppVersion => 
			AppInfo.Name + " " + AppInfo.VersionString + " (" + AppInfo.BuildString + ")";

		/// <summary>
		/// The command parameter, which is the tapped link's URL string, is forwarded to OpenURL.
		/// </summary>
		public ICommand OpenURLCommand => new Command<string>( x => OpenURL(x) );

		public ICommand OpenWebPageCommand => new Command(OpenWebPage);

		public void Close()
		{
			// Closing is routed through the virtual OnBackButtonPressed, so any back-button
			// handling in this class hierarchy also decides what closing does.
			this.OnBackButtonPressed();
		}

		public void OpenURL(string URL)
		{
			// The task returned by OpenAsync is not awaited, so this method returns before the
			// browser has opened.
			Browser.OpenAsync(URL);
		}

		public void OpenWebPage()
		{
			var address = WebAddress;
			if (!address.StartsWith("http://") && !address.StartsWith("https://")) address = "http://" + address;
			Browser.OpenAsync(address);
		}
	}
}
