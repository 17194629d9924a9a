/*
 * Contract with one parameterless void operation, CloseApplication, which returns nothing to
 * check.
 */
namespace BrideLio.Portable
{
    public interface ICloseApplication
    {
        void CloseApplication();
    }
}
