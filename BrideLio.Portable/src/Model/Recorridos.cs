namespace BrideLio.Portable
{
    /// <summary>
    /// A trip record; nothing sets its fields yet.
    /// </summary>
    public class Recorridos
    {
    }
}
