/*
 * A protocol that also reports its module's ID and standard module type.
 */
namespace ucCtrl.ucCtrl.Protocol
{
    public interface IModuleProtocol : IProtocol
    {
        uint ModuleID { get; }
        ucCtrlDevice.eStdModule ModuleType { get; }
    }
}
