using ucCtrl.ucCtrl;

namespace ucCtrl.CmdIf
{
    /// <summary>The CmdIf module as the device runs it.</summary>
    public interface ICmdIfModuleHandle : ICmdIfModule, IModuleHandle
    {
    }
}
