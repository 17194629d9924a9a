namespace BrideLio.Portable
{
    /// <summary>
    /// A menu option setting of a plant; nothing reads its fields yet.
    /// </summary>
    public class MenuConfig
    {
    }
}
