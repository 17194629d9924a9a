/*
 * Contract to switch a setting on or off and read its current state through IsEnable.
 */
namespace BrideLio.Portable
{
    public interface IRotacion
    {
        void Enable();
        void Disable();
        bool IsEnable();
    }
}
