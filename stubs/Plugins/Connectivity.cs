// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity, not served here): the device is
// connected unless a caller switches IsConnected off.
namespace Plugin.Connectivity
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }

    public class Connectivity : IConnectivity
    {
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}
