namespace BrideLio.Portable
{
    /// <summary>
    /// A piece of text, with the URL it links to when it is a link.
    /// </summary>
    public class StringSection
    {
        public string Text { get; set; }
        public string Link { get; set; }
    }
}
