/*
 * Protocol event kinds; Invalid is zero, so an unset value reads as Invalid.
 */
namespace ucCtrl.ucCtrl.Protocol
{
    public enum ucCtrlProtocolEventType
    {
        Invalid,
        ModuleChanged
    }
}
