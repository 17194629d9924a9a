using Xamarin.Forms;

namespace LansaNo.Xamarin.Essentials.Models
{
    /// <summary>
    /// One entry of a TitleView context menu: caption, icon and the command a tap runs.
    /// </summary>
    public class ContextMenuEntry
    {
        public string Title { get; set; }

        public ImageSource Icon { get; set; }

        public Command Command { get; set; }
    }
}
