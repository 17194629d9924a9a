/*
 * Contract pairing Registrar and UnRegistrar, two parameterless void operations.
 */
namespace BrideLio.Portable
{
    public interface IRegister
    {
        void Registrar();
        void UnRegistrar();
    }
}
