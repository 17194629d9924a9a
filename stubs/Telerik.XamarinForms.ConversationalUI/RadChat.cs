// Stand-in for Telerik.XamarinForms.ConversationalUI.RadChat (Telerik UI for Xamarin, not served here): keeps the
// conversation as ChatItems made through the ItemConverter and raises SendMessage when a message is sent.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace Telerik.XamarinForms.ConversationalUI
{
    public class RadChat : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadChat), null,
                propertyChanged: (b, o, n) => ((RadChat)b).CambiarOrigen(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty ItemConverterProperty =
            BindableProperty.Create(nameof(ItemConverter), typeof(IChatItemConverter), typeof(RadChat), null,
                propertyChanged: (b, o, n) => ((RadChat)b).Construir());

        public static readonly BindableProperty AuthorProperty =
            BindableProperty.Create(nameof(Author), typeof(Author), typeof(RadChat), null);

        // The text typed in the chat's entry; TwoWay so it can be bound.
        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create(nameof(Message), typeof(string), typeof(RadChat), null, BindingMode.TwoWay);

        public RadChat()
        {
            SendMessageCommand = new Command(Enviar);
        }

        public event EventHandler SendMessage;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public IChatItemConverter ItemConverter
        {
            get => (IChatItemConverter)GetValue(ItemConverterProperty);
            set => SetValue(ItemConverterProperty, value);
        }

        public Author Author
        {
            get => (Author)GetValue(AuthorProperty);
            set => SetValue(AuthorProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        // The chat items shown, one per data item of ItemsSource.
        public ObservableCollection<ChatItem> Items { get; } = new ObservableCollection<ChatItem>();

        // What the send button runs.
        public ICommand SendMessageCommand { get; }

        // Raises SendMessage, then adds the message: through ItemConverter into ItemsSource when the
        // source is a list, otherwise as a TextMessage of Author. An empty message is not sent.
        private void Enviar()
        {
            string texto = Message;
            if (string.IsNullOrEmpty(texto))
                return;
            SendMessage?.Invoke(this, EventArgs.Empty);
            if (ItemConverter != null && ItemsSource is IList lista)
            {
                lista.Add(ItemConverter.ConvertToDataItem(texto, new ChatItemConverterContext { Chat = this }));
                if (!(lista is INotifyCollectionChanged))
                    Construir();
            }
            else
                Items.Add(new TextMessage { Author = Author, Text = texto });
            Message = null;
        }

        private void CambiarOrigen(INotifyCollectionChanged anterior, INotifyCollectionChanged nuevo)
        {
            if (anterior != null)
                anterior.CollectionChanged -= CambioColeccion;
            if (nuevo != null)
                nuevo.CollectionChanged += CambioColeccion;
            Construir();
        }

        private void CambioColeccion(object sender, NotifyCollectionChangedEventArgs e)
        {
            Construir();
        }

        private void Construir()
        {
            Items.Clear();
            if (ItemsSource == null)
                return;
            var contexto = new ChatItemConverterContext { Chat = this };
            foreach (object dato in ItemsSource)
            {
                var item = ItemConverter != null ? ItemConverter.ConvertToChatItem(dato, contexto) : dato as ChatItem;
                if (item != null)
                    Items.Add(item);
            }
        }
    }
}
