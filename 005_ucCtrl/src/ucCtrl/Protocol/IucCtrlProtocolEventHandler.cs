/*
 * A control-event handler that also handles protocol events asynchronously, given an event type
 * and an untyped parameter.
 */
using System.Threading.Tasks;

using ucCtrl.control;
using ucCtrl.ucCtrl;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ucCtrl.Protocol
{
    public interface IucCtrlProtocolEventHandler : IControlEventHandler
    {
        Task HandleAsync(ucCtrlProtocolEventType eEv, object eventParam);
    }
}
