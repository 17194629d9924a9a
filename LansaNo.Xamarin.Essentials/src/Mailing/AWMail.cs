using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xamarin.Essentials;

namespace LansaNo.Xamarin.Essentials.Mailing
{
    /// <summary>
    /// A mail handed to the device's mail composer: Title is the subject, PreviewText the hidden
    /// preview line and BodyText1 the first paragraph.
    /// </summary>
    public class AWMail
    {
        public string Title { get; set; }

        public string PreviewText { get; set; }

        public string BodyText1 { get; set; }

        public List<string> Attachments { get; } = new List<string>();

        public void Send(List<string> recipients)
        {
            var message = new EmailMessage
            {
                Subject = Title,
                Body = $"<span style=\"display:none\">{WebUtility.HtmlEncode(PreviewText)}</span><p>{WebUtility.HtmlEncode(BodyText1)}</p>",
                BodyFormat = EmailBodyFormat.Html,
                To = recipients,
                Attachments = Attachments.Select(a => new EmailAttachment(a)).ToList()
            };
            Email.ComposeAsync(message);
        }
    }
}
