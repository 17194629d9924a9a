namespace BrideLio.Portable
{
    public partial class VacantesDet
    {
    }
}
