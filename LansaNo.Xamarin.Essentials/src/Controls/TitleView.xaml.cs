/*
 * Keeps a page title bar's child controls in step with its bindable properties, so each property
 * stored through GetValue/SetValue is copied onto a named XAML element by its own static change
 * callback. The title text goes to a label, the back icon's color and visibility go to an icon and
 * frame, and the context menu entries are rebuilt as one button per grid column. The back button
 * runs whatever command is bound. By default that is a command that pops the current page off the
 * main page's navigation stack and logs any exception instead of letting it escape.
 * InitializeComponent has to run before any property is set, because each callback writes straight
 * into the XAML-created controls.
 */
using System;
using System.Collections.ObjectModel;
using LansaNo.Xamarin.Essentials.Logging;
using LansaNo.Xamarin.Essentials.Models;
using MagicGradients;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LansaNo.Xamarin.Essentials.Controls
{
    /// <summary>
    /// This class is used to draw the view used to display the Title at the top of an app page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TitleView : ContentView
    {
        /// <summary>
        /// Gets or sets the title of the view.
        /// </summary>
        public string Title
        {
            get => (string)this.GetValue(TitleProperty);
            set => this.SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Xamarin.Forms calls the change callback only when the stored value really changes, so
        /// the empty default never reaches the label; the label keeps its XAML text until Title is
        /// set.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            propertyName: "Title",
            returnType: typeof(string),
            declaringType: typeof(TitleView),
            defaultValue: string.Empty,
            propertyChanged: OnTitlePropertyChanged);

        private static void OnTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var myView = (TitleView)bindable;
            var value = (string)newValue;

            // The callback casts the new value straight to string; a null Title passes through
            // unchanged to the label's Text.
            myView.lbl_TitleView.Text = value;
        }

        /// <summary>
        /// Gets or sets the color of the back icon.
        /// </summary>
        public Color BackIconColor
        {
            get => (Color)this.GetValue(BackIconColorProperty);
            set => this.SetValue(BackIconColorProperty, value);
        }

        /// <summary>
        /// As with Title, the Black default is not pushed to the icon when the view is built;
        /// BackIcon keeps its XAML color until this property is assigned.
        /// </summary>
        public static readonly BindableProperty BackIconColorProperty = BindableProperty.Create(
            propertyName: "BackIconColor",
            returnType: typeof(Color),
            declaringType: typeof(TitleView),
            defaultValue: Color.Black,
            propertyChanged: OnBackIconColorPropertyChanged);

        private static void OnBackIconColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var myView = (TitleView)bindable;
            var value = (Color)newValue;

            myView.BackIcon.TextColor = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the back icon is visible.
        /// </summary>
        public bool HasBackIcon
        {
            get => (bool)this.GetValue(HasBackIconProperty);
            set => this.SetValue(HasBackIconProperty, value);
        }

        public static readonly BindableProperty HasBackIconProperty = BindableProperty.Create(
            propertyName: "HasBackIcon",
            returnType: typeof(bool),
            declaringType: typeof(TitleView),
            defaultValue: true,
            propertyChanged: OnHasBackIconPropertyChanged);

        private static void OnHasBackIconPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var myView = (TitleView)bindable;
            var value = (bool)newValue;

            // The icon and its frame are shown and hidden together, so the back area takes no
            // visible space when the property is false.
            myView.BackIcon.IsVisible = value;
            myView.BackFrame.IsVisible = value;
        }

        /// <summary>
        /// Gets or sets the context menu entries.
        /// </summary>
        public ObservableCollection<ContextMenuEntry> ContextMenu
        {
            get => (ObservableCollection<ContextMenuEntry>)this.GetValue(ContextMenuProperty);
            set => this.SetValue(ContextMenuProperty, value);
        }

        /// <summary>
        /// The default collection is built once, when this static field is initialized, and is the
        /// value the property starts with.
        /// </summary>
        public static readonly BindableProperty ContextMenuProperty = BindableProperty.Create(
            propertyName: "ContextMenu",
            returnType: typeof(ObservableCollection<ContextMenuEntry>),
            declaringType: typeof(TitleView),
            defaultValue: new ObservableCollection<ContextMenuEntry>(),
            propertyChanged: ContextMenuPropertyChanged);

        /// <summary>
        /// The grid is rebuilt only when a different collection is assigned to ContextMenu; this
        /// callback is not subscribed to CollectionChanged, so adding or removing items in the
        /// current collection does not change the buttons.
        /// </summary>
        private static void ContextMenuPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var myView = (TitleView)bindable;
            var value = (ObservableCollection<ContextMenuEntry>)newValue;

            // Buttons and columns are both cleared first so that column indexes start again from
            // zero and no buttons from the previous collection are left behind.
            myView.ContextGrid.Children.Clear();
            myView.ContextGrid.ColumnDefinitions.Clear();

            // Assigning null leaves the grid with no buttons and no columns.
            if (value == null)
            {
                return;
            }

            // Each entry's title, icon and command are copied to its button once; later changes to
            // an entry's own fields are not copied across.
            foreach (ContextMenuEntry entry in value)
            {
                var button = new AWLabeledImage();

                button.Text = entry.Title;
                button.ImageSource = entry.Icon;
                button.Command = entry.Command;

                myView.ContextGrid.ColumnDefinitions.Add(new ColumnDefinition());
                // The new button goes in the column that was just added, in row 0. For example,
                // the third entry makes the column count 3 and is placed at index 2.
                myView.ContextGrid.Children.Add(button, myView.ContextGrid.ColumnDefinitions.Count - 1, 0);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the back button hit box is visable.
        /// </summary>
        public bool ShowBackButtonHitBox
        {
            get => (bool)this.GetValue(ShowBackButtonHitBoxProperty);
            set => this.SetValue(ShowBackButtonHitBoxProperty, value);
        }

        public static readonly BindableProperty ShowBackButtonHitBoxProperty = BindableProperty.Create(
            propertyName: "ShowBackButtonHitBox",
            returnType: typeof(bool),
            declaringType: typeof(TitleView),
            defaultValue: false,
            propertyChanged: ShowBackButtonHitBoxPropertyChanged);

        /// <summary>
        /// When true, the back button's background is painted red so its tappable area can be seen;
        /// when false it is transparent and the button stays invisible while still taking taps.
        /// </summary>
        private static void ShowBackButtonHitBoxPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var myView = (TitleView)bindable;
            var value = (bool)newValue;

            if (value)
            {
                myView.btnBackButton.BackgroundColor = Color.Red;
            }
            else
            {
                myView.btnBackButton.BackgroundColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Gets or sets the back button command.
        /// </summary>
        public Command BackButtonCommand
        {
            get => (Command)this.GetValue(BackButtonCommandProperty);
            set => this.SetValue(BackButtonCommandProperty, value);
        }

        public static readonly BindableProperty BackButtonCommandProperty = BindableProperty.Create(
            propertyName: "BackButtonCommand",
            returnType: typeof(Command),
            declaringType: typeof(TitleView),
            defaultValue: null,
            propertyChanged: BackButtonCommandPropertyChanged);

        /// <summary>
        /// Whatever command is assigned here, including null, replaces the command on
        /// btnBackButton.
        /// </summary>
        private static void BackButtonCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var myView = (TitleView)bindable;
            var value = (Command)newValue;

            myView.btnBackButton.Command = value;
        }

        /// <summary>
        /// Gets a command for the Back Button.
        /// </summary>
        public Command _BackButtonCommand => new Command(BackButtonClicked);

        /// <summary>
        /// Initializes a new instance of the <see cref="TitleView"/> class.
        /// </summary>
        public TitleView()
        {
            // Must come first: the property callbacks dereference lbl_TitleView, BackIcon and
            // btnBackButton, which exist only after this call.
            this.InitializeComponent();
            // This replaces the null default, so the change callback fires and btnBackButton gets
            // the default pop-navigation command; a later binding to BackButtonCommand overrides
            // it. Each read of _BackButtonCommand returns a new Command instance.
            this.BackButtonCommand = this._BackButtonCommand;
        }

        /// <summary>
        /// Event Hanlder for the back button commands
        /// </summary>
        /// <param name="obj">The argument associated with the button being clicked.</param>
        private void BackButtonClicked(object obj)
        {
            try
            {
                // PopAsync is started but not awaited, so the handler returns at once. The catch
                // only covers exceptions thrown while the call is being started, such as a null
                // Application.Current or MainPage.
                Application.Current.MainPage.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                // The exception is passed to AWLogger.Error and not rethrown, so a failed pop
                // never reaches the button's caller.
                AWLogger.Error(ex);
            }
        }
    }
}
