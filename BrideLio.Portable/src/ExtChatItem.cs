/*
 * Telerik text message with a date, a type and direction flags; new items default to App.Now and
 * Tipo "T", which ChatItemConverter renders as text.
 */
using System;
using Telerik.XamarinForms.ConversationalUI;

namespace BrideLio.Portable
{
    public class ExtChatItem : TextMessage
    {
        public ExtChatItem()
        {
            Fecha = App.Now;
            Tipo = "T";

        }

        public DateTime Fecha { get; set; }
        public string Tipo { get; set; }

        public bool IsIn { get; set; }
        public bool IsOut { get; set; }
        public bool Isline { get; set; }


    }
}
