using System;

namespace RalleRex.Test
{
    /// <summary>
    /// The times the switch into and out of the test mode waits, the twin of UdsBolo's.
    /// </summary>
    internal static class UdsTest
    {
        internal static TimeSpan DevRebootTimeOut = TimeSpan.FromMilliseconds(2000);
        internal static TimeSpan ShutDownTimeOut = TimeSpan.FromMilliseconds(1000);
    }

    public class TestException : AsyncException
    {
        public TestException(string szMessage) : base(szMessage) { }
    }
}
