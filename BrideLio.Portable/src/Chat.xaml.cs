/*
 * Builds the chat page entirely in code: a header with a back button and title sits over a body
 * that holds a conversation view and a user list, each shown or hidden by its own bound flag. A
 * ChatVM made from the page and the id drives every binding; the message entry and the send button
 * both run NewMessageCommand.
 */
using System.Collections.Generic;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Chat : ContentPage
	{
        private Chat ChatPage;
        internal ListView LChat;
        internal RadEntry Mensaje;
        /// <summary>
        /// Stays selection-free, so UsuariosSel is set only by the item template or view model.
        /// </summary>
        private ListView Lista;

        /// <summary>
        /// The constructor repeats the safe-area and background setup done in InitializeComponent,
        /// but as a fixed value read once, while InitializeComponent tracks ColorTema2 dynamically.
        /// </summary>
        public Chat(string id)
		{
			InitializeComponent ();
            // The view model is handed the page itself, and the bindings set up in
            // InitializeComponent stay unresolved until this assignment.
            BindingContext = new ChatVM(this, id);

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            this.BackgroundColor = (Color)Application.Current.Resources["ColorTema2"];
        }

        /// <summary>
        /// Builds the page in code; every binding path resolves against the page's BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            ChatPage = this;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTema2");

            var rootGrid = new Grid();
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition());
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.67, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition());
            rootGrid.RowDefinitions.Add(new RowDefinition());

            var logo = new Image { WidthRequest = 1 };
            logo.SetBinding(Image.SourceProperty, "SourceLogo");
            Grid.SetRow(logo, 1);
            Grid.SetColumn(logo, 1);
            rootGrid.Children.Add(logo);

            var contentGrid = new Grid();
            Grid.SetRowSpan(contentGrid, 3);
            Grid.SetColumnSpan(contentGrid, 3);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Header: back button and title
            var headerGrid = new Grid();
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var backButton = new RadButton
            {
                Margin = new Thickness(5, 10, 0, 0),
                BackgroundColor = Color.Transparent,
                HeightRequest = 50
            };
            backButton.SetBinding(RadButton.BackgroundImageProperty, "SourceRegresar");
            backButton.SetBinding(Button.CommandProperty, "RegresarCommand");
            backButton.Style = (Style)Application.Current.Resources["ActionButtonStyle"];
            headerGrid.Children.Add(backButton);

            var titleLabel = new Label
            {
                Margin = new Thickness(0),
                FontFamily = "Helvetica",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(titleLabel, 0);
            Grid.SetColumnSpan(titleLabel, 2);
            titleLabel.SetBinding(Label.TextProperty, "Titulo");
            titleLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema9");
            headerGrid.Children.Add(titleLabel);
            contentGrid.Children.Add(headerGrid);

            var headerBorder = new RadBorder
            {
                Margin = new Thickness(0),
                BorderThickness = new Thickness(3)
            };
            Grid.SetRow(headerBorder, 1);
            headerBorder.SetDynamicResource(RadBorder.BorderColorProperty, "ColorTema");
            contentGrid.Children.Add(headerBorder);

            var bodyGrid = new Grid();
            Grid.SetRow(bodyGrid, 2);

            // Conversation with the selected user
            var chatGrid = new Grid();
            chatGrid.SetBinding(VisualElement.IsVisibleProperty, "IsVibleChat");
            chatGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            chatGrid.RowDefinitions.Add(new RowDefinition());
            chatGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var contactGrid = new Grid();
            contactGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contactGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var avatarLayout = new StackLayout { Padding = new Thickness(0) };
            var avatarFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                CornerRadius = 100,
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.Center,
                IsClippedToBounds = true,
                WidthRequest = 100
            };
            avatarFrame.SetDynamicResource(Frame.BorderColorProperty, "ColorTema");
            var avatarImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            avatarImage.SetBinding(Image.SourceProperty, "UsuariosSel.ProfileImageSource");
            avatarFrame.Content = avatarImage;
            avatarLayout.Children.Add(avatarFrame);
            contactGrid.Children.Add(avatarLayout);

            var contactName = new Label
            {
                FontFamily = "Helvetica",
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(contactName, 1);
            contactName.SetBinding(Label.TextProperty, "UsuariosSel.Name");
            contactName.SetDynamicResource(Label.TextColorProperty, "ColorTema3");
            contactGrid.Children.Add(contactName);
            chatGrid.Children.Add(contactGrid);

            LChat = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                IsEnabled = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None
            };
            Grid.SetRow(LChat, 1);
            LChat.SetBinding(ListView.ItemsSourceProperty, "Items");
            var messageTemplate = new MessageTemplate();
            LChat.ItemTemplate = new DataTemplate(messageTemplate.LoadDataTemplate);
            chatGrid.Children.Add(LChat);

            // Message bar
            var messageBorder = new RadBorder
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                BorderColor = Color.Transparent,
                BorderThickness = new Thickness(2),
                CornerRadius = new Thickness(0),
                MinimumHeightRequest = 45
            };
            Grid.SetRow(messageBorder, 2);
            messageBorder.Style = (Style)Application.Current.Resources["RoundBorderStyle"];
            messageBorder.VerticalOptions = LayoutOptions.End;

            var messageGrid = new Grid();
            messageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            messageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            Mensaje = new RadEntry
            {
                Margin = new Thickness(5, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(Mensaje, 0);
            Mensaje.SetValue(RadEntry.PaddingProperty, new Thickness(0));
            Mensaje.SetBinding(RadEntry.CompletedCommandProperty, "NewMessageCommand");
            Mensaje.SetValue(RadEntry.FontFamilyProperty, "Helvetica");
            Mensaje.SetValue(RadEntry.FontSizeProperty, 20d);
            Mensaje.Style = (Style)Application.Current.Resources["LoginEntryStyle"];
            Mensaje.SetBinding(RadEntry.TextProperty, "TMensaje", BindingMode.TwoWay);
            Mensaje.VerticalOptions = LayoutOptions.Center;
            Mensaje.SetValue(RadEntry.VerticalTextAlignmentProperty, TextAlignment.Center);
            Mensaje.SetValue(RadEntry.WatermarkTextProperty, "Escriba un mensaje");
            Mensaje.SetValue(RadEntry.WatermarkTextColorProperty, Color.LightGray);
            messageGrid.Children.Add(Mensaje);

            var sendButton = new RadButton();
            Grid.SetColumn(sendButton, 1);
            sendButton.SetValue(RadButton.BackgroundImageProperty, ImageSource.FromFile("Send.png"));
            sendButton.SetBinding(Button.CommandProperty, "NewMessageCommand");
            sendButton.FontFamily = "Helvetica";
            sendButton.HeightRequest = 40;
            sendButton.Style = (Style)Application.Current.Resources["MenuButtonStyle"];
            sendButton.TextColor = Color.White;
            sendButton.WidthRequest = 40;
            messageGrid.Children.Add(sendButton);

            messageBorder.Content = messageGrid;
            chatGrid.Children.Add(messageBorder);
            bodyGrid.Children.Add(chatGrid);

            // List of users
            var usersGrid = new Grid { Margin = new Thickness(0) };
            usersGrid.SetBinding(VisualElement.IsVisibleProperty, "IsVibleLista");
            usersGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            usersGrid.RowDefinitions.Add(new RowDefinition());
            usersGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            usersGrid.ColumnDefinitions.Add(new ColumnDefinition());
            usersGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var photoButton = new RadButton
            {
                Margin = new Thickness(0, 0, 5, 0)
            };
            Grid.SetColumn(photoButton, 2);
            photoButton.SetValue(RadButton.HorizontalContentAlignmentProperty, TextAlignment.Center);
            photoButton.SetBinding(RadButton.BackgroundImageProperty, "Me.ProfileImageSource");
            photoButton.SetBinding(Button.CommandProperty, "TomarFotoCommand");
            photoButton.SetValue(Button.CornerRadiusProperty, 50);
            photoButton.FontFamily = "Helvetica";
            photoButton.HeightRequest = 100;
            photoButton.SetDynamicResource(VisualElement.StyleProperty, "MenuButtonStyle");
            photoButton.Text = "Tomar Foto";
            photoButton.SetDynamicResource(Button.TextColorProperty, "ColorTema3");
            photoButton.WidthRequest = 100;
            usersGrid.Children.Add(photoButton);

            Lista = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true
            };
            Grid.SetRow(Lista, 1);
            Grid.SetColumnSpan(Lista, 3);
            Lista.SetBinding(VisualElement.IsEnabledProperty, "IsEnable", BindingMode.TwoWay);
            Lista.SetBinding(ListView.ItemsSourceProperty, "Usuarios");
            Lista.SetBinding(ListView.SelectedItemProperty, "UsuariosSel", BindingMode.TwoWay);
            Lista.SelectionMode = ListViewSelectionMode.None;
            var userTemplate = new UserItemTemplate { root = this };
            Lista.ItemTemplate = new DataTemplate(userTemplate.LoadDataTemplate);
            usersGrid.Children.Add(Lista);

            bodyGrid.Children.Add(usersGrid);
            contentGrid.Children.Add(bodyGrid);
            rootGrid.Children.Add(contentGrid);

            Content = rootGrid;
        }
	}
}
