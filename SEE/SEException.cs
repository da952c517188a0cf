using System;

namespace SEE
{
    /// <summary>
    /// Base of the exceptions thrown by the SEE based libraries (ucCtrl, UdsSecurity).
    /// </summary>
    public class SEException : Exception
    {
        public SEException() { }
        public SEException(string message) : base(message) { }
        public SEException(string message, Exception innerException) : base(message, innerException) { }
        public SEException(Exception innerException) : base(innerException?.Message, innerException) { }
    }
}
