namespace ucCtrl.ucCtrl.V1.Protocol
{
    /// <summary>Module ids of protocol version 1 (the first byte of a module's commands).</summary>
    public enum ucCtrlModule : byte
    {
        CfgIf = 0x01,
        UpdateIf = 0x02,
        RecorderIf = 0x03,
        BootloaderIf = 0x04,
        CmdDecoderIf = 0x05,
        ProdTestIf = 0x06,
        ServiceIf = 0x07
    }

    /// <summary>System commands of protocol version 1; a request has bit 7 set (see ucCtrlCmdV1.IsAnswer).</summary>
    public enum ucCtrlFunc : byte
    {
        reboot = 0x81,
        change_module = 0x82,
        service_call = 0x83
    }

    /// <summary>
    /// Reboot modes. The jump to the boot loader is the boot loader's module id, which
    /// SetModeAsync refuses (it goes through RebootAsync); no other module id is a reboot mode.
    /// </summary>
    public enum ucCtrlReboot : uint
    {
        Mode_Normal = 0,
        Mode_JumpBoloWithAck = (uint)ucCtrlModule.BootloaderIf
    }
}
