/*
 * Sets out how test mode is entered and left on a device and how raw command frames are written
 * and read once a connection is open.
 */
using System;

namespace RalleRex.Test
{
    /// <summary>
    /// States are bit flags and can combine, e.g. SwitchingToTest | TestDetecting gives 0x0A.
    /// </summary>
    [Flags]
    public enum TestStates
    {
        None = 0x00,
        DeviceHallowed = 0x01,
        SwitchingToTest = 0x02,
        SwitchingToApp = 0x04,
        TestDetecting = 0x08, 
        TestDetected = 0x10
    }
    public delegate bool SwitchToTestDelegate();

    interface IUdsTest
    {
        void SetToTestMode();
        void SetToApplication();

        TestStates TestStatus { get; set; }
        bool IsOpen { get; }

        bool Open();
        void Close();
        void WriteCommand(byte[] abyCommand);
        byte[] ReadCommand();
    }
}
