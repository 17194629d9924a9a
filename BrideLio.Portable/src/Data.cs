/*
 * Envelope for the remote service's replies: success flag, payload and error text.
 */
namespace BrideLio.Portable
{
    public class Data
    {
        public bool Response { get; set; }
        public object DataObj { get; set; }
        public string Error { get; set; }
    }
}
