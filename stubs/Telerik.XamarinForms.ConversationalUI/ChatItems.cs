// Stand-in for Telerik.XamarinForms.ConversationalUI Author, ChatItem, TextMessage, TimeBreak and the item converter
// contract (Telerik UI for Xamarin, not served here).
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.ConversationalUI
{
    public class Author : NotifyPropertyChangedBase
    {
        private string name;
        private ImageSource profileImageSource;

        public string Name { get => name; set { name = value; OnPropertyChanged(); } }

        public ImageSource ProfileImageSource { get => profileImageSource; set { profileImageSource = value; OnPropertyChanged(); } }
    }

    public abstract class ChatItem : NotifyPropertyChangedBase
    {
        private object data;

        // The data item the chat item was made from.
        public object Data { get => data; set { data = value; OnPropertyChanged(); } }
    }

    public class TextMessage : ChatItem
    {
        private Author author;
        private string text;

        public Author Author { get => author; set { author = value; OnPropertyChanged(); } }

        public string Text { get => text; set { text = value; OnPropertyChanged(); } }
    }

    public class TimeBreak : ChatItem
    {
        private string text;

        public string Text { get => text; set { text = value; OnPropertyChanged(); } }
    }

    // Turns the chat's data items into chat items, and a sent message back into a data item.
    public interface IChatItemConverter
    {
        ChatItem ConvertToChatItem(object dataItem, ChatItemConverterContext context);

        object ConvertToDataItem(object message, ChatItemConverterContext context);
    }

    public class ChatItemConverterContext
    {
        public RadChat Chat { get; set; }
    }
}
