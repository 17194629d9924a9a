/*
 * Maps between ExtChatItem records and Telerik conversational UI items. Outgoing records become
 * text messages or time breaks, and text the user types comes back as a new ExtChatItem authored
 * by the view model's Me.
 */
using Telerik.XamarinForms.ConversationalUI;

namespace BrideLio.Portable
{
    public class ChatItemConverter : IChatItemConverter
    {
        #region Conversation Item Converters
        public ChatItem ConvertToChatItem(object dataItem, ChatItemConverterContext context)
        {
            // A dataItem that is not an ExtChatItem throws InvalidCastException here.
            var item = (ExtChatItem)dataItem;
            // Only Tipo "T" gives a TextMessage; any other value, null included, gives a TimeBreak
            // with the same date and text but no author.
            if(item.Tipo == "T")
            {
                
                TextMessage chatItem = new TextMessage();

                chatItem.Data = item.Fecha;
                chatItem.Author = item.Author;
                chatItem.Text = item.Text;

                return chatItem;

            }
            else
            {
                TimeBreak chatItem = new TimeBreak();

                chatItem.Data = item.Fecha;
                chatItem.Text = item.Text;
                return chatItem;
            }

        }

        public object ConvertToDataItem(object message, ChatItemConverterContext context)
        {

            // The chat's BindingContext must be a ChatVM; the new item gets Fecha = App.Now and
            // Tipo "T" from its constructor, so it converts back as a text message.
            var chatVm = (ChatVM)context.Chat.BindingContext;
            var dataItem = new ExtChatItem();
            
            dataItem.Author = chatVm.Me;
            dataItem.Text = (string)message;
            return dataItem;

        }
        #endregion

       
    }
}
