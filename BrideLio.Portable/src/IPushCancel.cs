/*
 * Contract with one void method, CancelPush, taking a tipo string and an id string.
 */
namespace BrideLio.Portable
{
    public interface IPushCancel
    {
        void CancelPush(string tipo, string id);
    }
}
