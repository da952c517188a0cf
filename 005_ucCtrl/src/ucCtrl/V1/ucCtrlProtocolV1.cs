/*
 * V1 device protocol. Requests are built from a one-byte ucCtrlCmdV1 command plus payload bytes
 * and sent through the base class's GetAnswerAsync or GetResponseAsync. Replies are parsed as a
 * one-byte command, and errors and events are identified by a uint32 id. The protocol supports
 * jumping to the bootloader, changing modules, querying a debug flag and one-direction data
 * transfers. Time, module version, memory and tracing calls throw, and device error queries return
 * empty results without contacting the device. A bootloader subclass accepts only a normal reboot,
 * refuses mode changes and matches its own version.
 */
using SEE;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ucCtrl.V1
{
    namespace Protocol
    {
        public class ucCtrlProtocolV1 : ucCtrlProtocol
        {
            /// <summary>
            /// A device must equal this version exactly for IsDeviceCompatible to accept it.
            /// </summary>
            public static readonly VersionExt Proto_Version = new VersionExt(DeviceInternalSerial, 1, 0, 0, "");

            public const string DeviceInternalSerial = "PSTUDSAT";

            /// <summary>
            /// An answer carries the request command with bit 7 set, so command 0x01 is answered as
            /// 0x81. AnswerMask | 0x0F gives 0x8F for both the error and event constants.
            /// </summary>
            public const byte AnswerMask = 0x80; //bit 7 is set for answer
            public const byte AnswerError = AnswerMask | 0x0F; //cmd for error answer
            public const byte AnswerEvent = AnswerMask | 0x0F; //cmd for event answer

            ///< module specifiv ids
            public const byte _Module_Cfg = (byte)ucCtrlModule.CfgIf;
            private const byte _Module_Upl = (byte)ucCtrlModule.UpdateIf;
            private const byte _Module_Rec = (byte)ucCtrlModule.RecorderIf;
            public const byte _Module_Bolo = (byte)ucCtrlModule.BootloaderIf;
            public const byte _Module_CmdDec = (byte)ucCtrlModule.CmdDecoderIf;
            private const byte _Module_ProdTest = (byte)ucCtrlModule.ProdTestIf;
            private const byte _Module_Service = (byte)ucCtrlModule.ServiceIf;

            /// <summary>
            /// The update interface maps to the bootloader module id, not to UpdateIf.
            /// </summary>
            public override uint ModuleID_UpdateIf { get { return _Module_Bolo; } }
            public override uint ModuleID_ConfigIf { get { return _Module_Cfg; } }
            public override uint ModuleID_CmdIf { get { return _Module_CmdDec; } }
            #region internal errors
            public const uint ErrIndexOutOfRange = 0x01;
            #endregion

            internal ucCtrlProtocolV1(IucCtrlProtocolEventHandler ev, VersionExt version)
                : base(ev, version)
            { }
            internal override ucCtrlTransferHandler ucCtrlTransferHandler { get; set; }
            protected override void SetupTransferHandler()
            {
                // This is the plain handler, not ucCtrlSecureTransferHandler, so V1 transfers use
                // no session key and no encrypted streams.
                ucCtrlTransferHandler = new ucCtrlTransferHandler(this);
            }

            /// <summary>
            /// Connecting needs no exchange with the device, and the returned task is already
            /// complete.
            /// </summary>
            public override Task ConnectAsync()
            {
                return Task.FromResult(true);
            }
            public async Task JumpToAsync(bool Bolo)
            {
                // The payload is two bytes: a leading 1, then 1 to jump to the bootloader or 2
                // otherwise.
                ucCtrlRequest request = new ucCtrlRequest(new ucCtrlCmdV1((byte)ucCtrlFunc.reboot), new byte[]{
                    1,
                    (byte) (Bolo ? 1 : 2)
                    });
                // The answer is awaited only for completion, and its contents are not read.
                await GetAnswerAsync(request);
            }
            /// <summary>
            /// Reboots the Device
            /// </summary>
            /// <param name="Mode">only support to Reboot to the bootloader</param>
            public override async Task<bool> RebootAsync(uint Mode)
            {
                // Only Mode_JumpBoloWithAck is handled here. Any other mode returns false without
                // sending anything.
                if ((uint)ucCtrlReboot.Mode_JumpBoloWithAck == Mode)
                {
                    await JumpToAsync(true);
                    return true;
                }
                else
                    return false;

            }

            public override async Task<bool> SetModeAsync(uint Mode)
            {
                // The bootloader jump is refused here and is reached through RebootAsync instead.
                if ((uint)ucCtrlReboot.Mode_JumpBoloWithAck == Mode)
                {
                    return false;
                }
                // The cast keeps only the low byte, so for example 0x105 is sent as 0x05.
                byte b_Mode = (byte)Mode;
                ucCtrlRequest request = new ucCtrlRequest(new ucCtrlCmdV1((byte)ucCtrlFunc.change_module));
                request.Write((byte)b_Mode);
                IResponse response = await GetResponseAsync(request);
                if (response is SysAnswer)
                {
                    BinaryReader r = (response as SysAnswer).Reader;
                    // Success requires a SysAnswer whose first byte echoes the requested mode. Any
                    // other response or echo returns false.
                    if (b_Mode == r.ReadByte())
                    {
                        // Only a switch to the service or command decoder module raises
                        // ModuleChanged. Other successful switches return true without an event.
                        if ((byte)ucCtrlModule.ServiceIf == b_Mode || (byte)ucCtrlModule.CmdDecoderIf == b_Mode)
                        {
                            await EvHandler.HandleAsync(ucCtrlProtocolEventType.ModuleChanged, (byte)Mode);
                        }
                        return true;
                    }
                }
                return false;
            }
            public static bool IsDeviceCompatible(VersionExt oVersion)
            {
                // Compatibility is exact equality with Proto_Version, not a range check.
                return oVersion.Equals(Proto_Version);
            }

            public override Task<DateTime> GetTimeAsync()
            {
                throw new RequestNotSupportedException();
            }
            public override Task SetTimeAsync(DateTime oTime)
            {
                throw new RequestNotSupportedException();
            }
            public override Task<VersionExt> GetModuleVersionAsync()
            {
                throw new RequestNotSupportedException();
            }
            #region handling requests

            protected override IucCtrlCmd GetCmd(BinaryReader reader)
            {
                return new ucCtrlCmdV1(reader.ReadByte());
            }
            protected override Error GetError(IucCtrlCmd cmd, BinaryReader reader)
            {
                // The uint32 that follows the command byte is the error id.
                return GetError(reader.ReadUInt32(), reader);
            }
            protected override Error _GetError(uint id, BinaryReader reader)
            {
                Error e = null;
                // Only ErrIndexOutOfRange is recognised. Every other id gives null here.
                if (id == (uint)ErrIndexOutOfRange)
                {
                    e = new IndexOutOfRangeError(id, ErrorStringParse(reader));
                }
                return e;
            }
            public override string ErrorStringParse(BinaryReader reader)
            {
                // The uint32 error code is read and discarded so that LenStringParse starts at the
                // text that follows it.
                reader.ReadUInt32(); //Errorcode
                return LenStringParse(reader);
            }
            #endregion
            #region events
            protected override Event GetEvent(IucCtrlCmd cmd, BinaryReader reader)
            {
                return GetEvent(reader.ReadUInt32(), reader);
            }
            protected override Event _GetEvent(uint id, BinaryReader reader)
            {
                // V1 defines no event ids, so every id yields null.
                return null;
            }
            #endregion

            public override IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream stream, bool receive)
            {
                if (Started)
                {
                    // Each DataTransfer overload builds a V1 transfer over the protocol's data
                    // channel only while Started. Otherwise it throws
                    // ucCtrlDeviceDisconnectedException.
                    return new ucCtrlDataTransferV1(ucCtrlTransferHandler, request, stream, DataCh, receive);
                }
                else
                {
                    throw new ucCtrlDeviceDisconnectedException();
                }
            }
            public override IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream stream, bool receive, uint retryCount)
            {
                if (Started)
                {
                    // RetryCount is set by the object initializer after construction, so it is in
                    // place before the caller starts the transfer.
                    return new ucCtrlDataTransferV1(ucCtrlTransferHandler, request, stream, DataCh, receive)
                    {
                        RetryCount = retryCount
                    };
                }
                else
                {
                    throw new ucCtrlDeviceDisconnectedException();
                }
            }
            public override IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, CancellationToken token, Stream stream,
    bool receive)
            {
                if (Started)
                {
                    return new ucCtrlDataTransferV1(ucCtrlTransferHandler, request, token, stream, DataCh, receive);
                }
                else
                {
                    throw new ucCtrlDeviceDisconnectedException();
                }
            }
            public override IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, CancellationToken token, Stream stream,
        bool receive,   uint retryCount)
            {
                if (Started)
                {
                    return new ucCtrlDataTransferV1(ucCtrlTransferHandler, request, token, stream, DataCh, receive)
                    {
                        RetryCount = retryCount
                    };
                }
                else
                {
                    throw new ucCtrlDeviceDisconnectedException();
                }
            }
            public override IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream streamSend, Stream streamReceive)
            {
                // Combined send-and-receive transfers are not available in V1.
                throw new NotSupportedException();
            }
            #region memory interface
            public override Task<ucCtrl_Mem_Info[]> MemGetInfoAsync()
            {
                throw new RequestNotSupportedException();
            }
            public override Task<bool> MemReadAsync(ucCtrl_Mem_Info Info, Stream stream, uint offset = 0, uint size = 0, IAction actionGroup = null)
            {
                throw new RequestNotSupportedException();
            }
            #endregion

            #region devicerError
            public override Task<DeviceErrorInfo> GetDeviceErrorInfoAsync()
            {
                // Reports error code 0 with Unknown severity without sending any request to the
                // device.
                return Task.FromResult(new DeviceErrorInfo(0, DeviceErrorSeverity.Unknown));
            }

            public override Task<IEnumerable<DeviceError>> GetDeviceErrorsAsync()
            {
                return Task.FromResult(Enumerable.Empty<DeviceError>());
            }

            public override Task<IEnumerable<DeviceError>> GetAllDeviceErrorsAsync()
            {
                return Task.FromResult(Enumerable.Empty<DeviceError>());
            }

            public override Task<IEnumerable<DeviceErrorGroupDescription>> GetDeviceErrorGroupDesciptionsAsync()
            {
                return Task.FromResult(Enumerable.Empty<DeviceErrorGroupDescription>());
            }
            #endregion
            #region Tracing
            public override Task<bool> TraceGetStatusAsync()
            {
                throw new NotSupportedException();
            }
            public override Task TraceStartAsync()
            {
                throw new NotSupportedException();
            }
            public override Task TraceStopAsync()
            {
                throw new NotSupportedException();
            }
            #endregion

            public override async Task<bool> GetDebugFlagAsync()
            {
                // The flag is requested only when Version passes CheckCompatibility against a
                // reference built from DeviceInternalSerial. Otherwise it returns false without a
                // request.
                if (new VersionExt(DeviceInternalSerial, 0, 0, 0, "\0\0\0\0").CheckCompatibility(Version, true, false, true))
                {
                    ucCtrlRequest request = new ucCtrlRequest(new ucCtrlCmdV1((byte)ucCtrlFunc.service_call));
                    // The service call id is written as a uint32 payload.
                    request.Write(0x12060008U);
                    return await GetAnswerAsync(request, (reader) =>
                    {
                        // The reply is a uint16 length followed by that many ASCII bytes. Only the
                        // exact text "TRUE" gives true, so "true" or any other value gives false.
                        UInt16 len = reader.ReadUInt16();
                        if (System.Text.Encoding.ASCII.GetString(reader.ReadBytes(len)) == "TRUE")
                        {
                            return true;
                        }
                        return false;
                    });
                }
                return false;
            }

            public override ucCtrlRequest GetEventRequest(Event e)
            {
                // In V1, events flow only from the device to the host.
                throw new NotSupportedException("V1 does not support sending events to the uc");
            }
        }

        /// <summary>
        /// Bootloader variant of the V1 protocol. It inherits transfers and parsing but replaces
        /// reboot, mode change and the compatibility check.
        /// </summary>
        internal class ucCtrlProtocolV1Bolo : ucCtrlProtocolV1
        {
            /// <summary>
            /// A device is compatible only when its version equals this one exactly.
            /// </summary>
            public static readonly VersionExt Bolo_ProtoVersion = new VersionExt("ZALLELOR-BOLO", 0x1, 0x00, 0x0000, "\0\0\0\0");

            internal ucCtrlProtocolV1Bolo(IucCtrlProtocolEventHandler ev, VersionExt version)
                : base(ev, version)
            { }
            public override async Task<bool> RebootAsync(uint Mode)
            {
                // Any mode other than Mode_Normal throws, whereas the base class returns false for
                // modes it does not handle.
                if (Mode != (uint)ucCtrlReboot.Mode_Normal)
                {
                    throw new RequestNotSupportedException();
                }
                // Sends command 1 with payload byte 2. Any SysAnswer counts as success without its
                // contents being checked, and any other response gives false.
                if ((await GetResponseAsync(new ucCtrlRequest(new ucCtrlCmdV1(1), new byte[] { 2 }))) is SysAnswer)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The bootloader variant refuses every mode change.
            /// </summary>
            public override Task<bool> SetModeAsync(uint Mode)
            {
                throw new RequestNotSupportedException();
            }
            /// <summary>
            /// The new modifier hides the base static method, so a call through
            /// ucCtrlProtocolV1.IsDeviceCompatible still checks Proto_Version.
            /// </summary>
            public static new bool IsDeviceCompatible(VersionExt oVersion)
            {
                return oVersion.Equals(Bolo_ProtoVersion);
            }
        }
    }
}
