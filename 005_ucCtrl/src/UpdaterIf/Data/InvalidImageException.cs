/*
 * Image error type on top of ucCtrlException. Every constructor passes eType.Error to the base,
 * adding an optional message and inner exception.
 */
using ucCtrl.control;
using ucCtrl.ucCtrl;

namespace ucCtrl.UpdaterIf.Data
{
    public class InvalidImageException : ucCtrlException
    {
        public InvalidImageException() : base(eType.Error)
        {
        }
        public InvalidImageException(string Message) : base(eType.Error, Message)
        {
        }
        public InvalidImageException(string Message, System.Exception InnerExcepetion) : base(eType.Error, Message, InnerExcepetion)
        {
        }
    }
}
