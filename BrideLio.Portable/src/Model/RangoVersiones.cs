namespace BrideLio.Portable
{
    /// <summary>
    /// The app versions the service accepts; nothing reads its fields yet.
    /// </summary>
    public class RangoVersiones
    {
    }
}
