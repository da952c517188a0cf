/*
 * Defines the updater interface's protocol exception, which always carries the Error type and can
 * wrap an inner exception.
 */
using ucCtrl.ucCtrl;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.UpdateIf.UpdaterIf.Protocol
{
	public class UpdaterIfProtocolException : ModuleProtocolException
	{
		public UpdaterIfProtocolException(string Message) : base(ucCtrlException.eType.Error, Message) { }
		public UpdaterIfProtocolException(string Message, System.Exception InnerExcepetion) : base(ucCtrlException.eType.Error, Message, InnerExcepetion) { }
	}
}
