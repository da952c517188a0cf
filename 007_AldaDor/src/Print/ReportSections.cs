using System;

namespace AldaDor.Print
{
    /// <summary>The parts a device report shows.</summary>
    [Flags]
    public enum ReportSections
    {
        StringInfos = 0x01,
        Records = 0x02,
        Statistics = 0x04,
        Settings = 0x08,
        SetupMemory = 0x10,
    }
}
