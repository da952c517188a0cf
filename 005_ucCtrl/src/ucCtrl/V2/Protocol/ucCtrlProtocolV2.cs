/*
 * Speaks version 2 of the device protocol, where each command is a V2 command built from a group
 * byte and a sub-command byte. ConnectAsync runs a challenge handshake that recovers a session key
 * and stores it in the secure transfer handler. Every DataTransfer overload then builds its
 * transfer around that same handler. ConnectAsync and the transfers dereference
 * _secureTransferHandler, so SetupTransferHandler must have run before them. The other methods
 * send mode, reboot, time, memory, error, debug and trace commands. Incoming errors and events are
 * parsed from the command value with its low byte shifted away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using SEE;
using SEE.Cryptography;
using SEE.Extensions;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.Protocol.Extensions;
using ucCtrl.ucCtrl.V2.Protocol.Extensions;

namespace ucCtrl.ucCtrl.V2.Protocol
{
    [Feature(0)]
    [Feature(2)]
    public class ucCtrlProtocolV2 : ucCtrlProtocol
    {
        /// <summary>
        /// Shared by the connect handshake, which sets or clears SessionKey, and by every data
        /// transfer. It stays null until SetupTransferHandler runs.
        /// </summary>
        private ucCtrlSecureTransferHandler _secureTransferHandler; // The active Transfer handle

        private const byte SysCmd_Ctrl = 0x00;
        private const byte SysCmd_Info = 0x01;
        private const byte SysCmd_Mem = 0x02;
        private const byte SysCmd_Time = 0x04;
        private const byte SysCmd_Bolo = 0x0B;
        private const byte SysCmd_Debug = 0x0D;
        private const byte SysCmd_Error = 0x0E;
        /// <summary>
        /// Sub-command bytes sent as the second byte under the SysCmd_Error group.
        /// </summary>
        private const byte SysCmd_Error_Sub_Status = 0x00;
        private const byte SysCmd_Error_Sub_GetErrors = 0x01;
        private const byte SysCmd_Error_Sub_GetErrorGroups = 0x02;
        private const byte SysCmd_Error_Sub_GetAllErrors = 0x03;


        public static readonly VersionExt Proto_Version = new VersionExt("ucCtrl", 2, 0, 0, "");

        /// <summary>
        /// Module IDs returned by the ModuleID overrides; ModuleCmdIf is also reported by
        /// GetDynamicFeatures.
        /// </summary>
        public const uint ModuleUpdateIf = 1;
        public const uint ModuleConfigIf = 2;
        public const uint ModuleCmdIf = 3;

        private static readonly ucCtrlCmdV2 SetModeCmd = new ucCtrlCmdV2(SysCmd_Ctrl, 0x02);

        private static readonly ucCtrlCmdV2 MemGetInfoCmd = new ucCtrlCmdV2(SysCmd_Mem, 0x01);
        private static readonly ucCtrlCmdV2 MemDumpCmd = new ucCtrlCmdV2(SysCmd_Mem, 0x02);

        private static readonly ucCtrlCmdV2 GetDebugFlagCmd = new ucCtrlCmdV2(SysCmd_Debug, 0x01);
		private static readonly ucCtrlCmdV2 TraceGetStatusCmd = new ucCtrlCmdV2(SysCmd_Debug, 0x10);
		private static readonly ucCtrlCmdV2 TraceStartCmd = new ucCtrlCmdV2(SysCmd_Debug, 0x11);
		private static readonly ucCtrlCmdV2 TraceStopCmd = new ucCtrlCmdV2(SysCmd_Debug, 0x12);

        /// <summary>
        /// Error ids are compared in _GetError against the command value shifted right by 8.
        /// </summary>
        public const uint ErrConnection = 0x01;
        public const uint ErrIndexOutOfRange = 0x02;
        public const uint ErrInvalidMemAcc = 0x03;

        /// <summary>
        /// EventIDDataStart is matched in _GetEvent, and Event_DataStart_Secured_Flag is tested
        /// against the flag word that follows the event's command.
        /// </summary>
        public const uint EventIDDataStart = 0x04;
        public const uint Event_DataStart_Secured_Flag = 0x01;

        public const uint EventIDDataEnd = 0x05;

        public const uint EventIDDataTimeout = 0x0A;


        // Const cmd id values of events
        internal const byte ev_cmd = 0xE0;

        internal ucCtrlProtocolV2(IucCtrlProtocolEventHandler ev, VersionExt version) : base(ev, version)
        {
        }

        public override uint ModuleID_UpdateIf => ModuleUpdateIf;

        public override uint ModuleID_ConfigIf => ModuleConfigIf;

        public override uint ModuleID_CmdIf => ModuleCmdIf;


        internal override ucCtrlTransferHandler ucCtrlTransferHandler
        {
            get { return _secureTransferHandler; }
            // The as cast stores null, rather than throwing, when a handler of another type is
            // assigned.
            set { _secureTransferHandler = value as ucCtrlSecureTransferHandler; }
        }

        protected override IEnumerable<uint> GetDynamicFeatures()
        {
            // Example: a release of 0 yields no extra feature, while a release of 1 or more adds
            // ModuleCmdIf.
            if (Version.Version.Release >= 1)
            {
                yield return ModuleCmdIf;
            }
        }


        protected override void SetupTransferHandler()
        {
            _secureTransferHandler = new ucCtrlSecureTransferHandler(this);
        }

        /// <summary>
        /// Also used in _GetEvent to read the command embedded in a data-start event.
        /// </summary>
        protected override IucCtrlCmd GetCmd(BinaryReader reader)
        {
            return new ucCtrlCmdV2(reader);
        }


        public override async Task ConnectAsync()
        {
            // The same 16 random bytes go out in clear in the first request and are sent again
            // later, encrypted under the recovered session key.
            byte[] rand_challenge = new byte[16];
            ucCtrlSecureTransferHandler.rngCsp.GetBytes(rand_challenge);

            using (ucCtrlRequest req = new ucCtrlRequest(new ucCtrlCmdV2(SysCmd_Ctrl, 0x00)))
            {
                req.Write(rand_challenge);

                using (BinaryReader datar = await GetAnswerDataAsync(req))
                {
                    // An empty answer leaves the link unsecured: SessionKey is cleared and no
                    // second request is sent.
                    if (datar.szData() == 0)
                    {
                        _secureTransferHandler.SessionKey = null;
                        return;
                    }

                    // The answer layout is a 16-byte IV, a 16-byte encrypted block, then an
                    // optional key ID.
                    byte[] kIV = datar.ReadBytes(16); // kIV
                    byte[] kSecMsg = datar.ReadBytes(16); // kSecMsg

                    // Without a key ID the first managed key is used. With a key ID, a key that is
                    // not held aborts the connect with an exception naming the ID.
                    IKeyID key_id = datar.TryReadKeyID();
                    IKey key = null;
                    if (key_id == null)
                    {
                        key = KeyManager.First();
                    }
                    else
                    {
                        key = KeyManager.GetKeyOrDefault(key_id);
                        if (key == null) throw new ucCtrlDeviceConnectKeyMissingException(key_id);
                    }

                    // The 16-byte block is exactly one Rijndael block, so it is decrypted without
                    // padding. The plaintext becomes the session key used by every later transfer.
                    using (RijndaelManaged rijndael = _secureTransferHandler.GetRijndael(key.Key, kIV, PaddingMode.None))
                    using (MemoryStream iMS = new MemoryStream(kSecMsg))
                    using (Stream iStream = _secureTransferHandler.DecryptStream(iMS, CryptoStreamMode.Read, rijndael))
                    using (BinaryReader bin = new BinaryReader(iStream))
                    {
                        _secureTransferHandler.SessionKey = bin.ReadBytes(16); // s_k
                    }

                    // Send sig challenge
                    using (RijndaelManaged rijndael = _secureTransferHandler.GetRijndael(_secureTransferHandler.SessionKey, null,
                        PaddingMode.None))
                    {
                        // Sub-command 0x01 carries the IV of a Rijndael built from the session
                        // key, written in clear, followed by the challenge encrypted under that
                        // key and IV.
                        using (ucCtrlRequest challenge_req = new ucCtrlRequest(new ucCtrlCmdV2(SysCmd_Ctrl, 0x00, 0x01)))
                        {
                            challenge_req.Write(rijndael.IV);
                            using (Stream secStream = _secureTransferHandler.EncryptStream(challenge_req.BaseStream, CryptoStreamMode.Write, rijndael))
                            {
                                secStream.Write(rand_challenge, 0, rand_challenge.Length);

                                try
                                {
                                    if (await GetResponseAsync(challenge_req) is Data.Error error) // Send sig_challenge and wait for response
                                    {
                                        throw new ucCtrlDeviceConnectException(string.Format("Connect send challenge error ({0})", error));
                                    }
                                }
                                catch
                                {
                                    // Any failure, including an error response, clears the session
                                    // key before rethrowing, so a failed handshake leaves no key
                                    // in place.
                                    _secureTransferHandler.SessionKey = null;
                                    throw;
                                }
                            }
                        }
                    }
                }
            }
        }

        public override async Task<VersionExt> GetModuleVersionAsync()
        {
            return new VersionExt(await GetAnswerAsync(new ucCtrlCmdV2(SysCmd_Ctrl, 0x01)));
        }

        public override async Task<bool> SetModeAsync(uint Mode)
        {
            // The mode is truncated to one byte: Mode 0x103 is sent as 0x03. True is returned only
            // if a SysAnswer echoes that same byte.
            ucCtrlRequest req = new ucCtrlRequest(SetModeCmd);
            req.Write((byte) Mode);

            IMessage res = await GetResponseAsync(req);
            if (res is Data.SysAnswer)
            {
                BinaryReader reader = (res as Data.SysAnswer).Reader;
                return (byte) Mode == reader.ReadByte();
            }

            return false;
        }

        public override async Task<bool> RebootAsync(uint Mode)
        {
            // Reboot uses sub-command 0x03 and the same echo check as SetModeAsync. Any response
            // that is not a SysAnswer gives false.
            ucCtrlRequest req = new ucCtrlRequest(new ucCtrlCmdV2(SysCmd_Ctrl, 0x03));
            req.Write((byte) Mode);

            IResponse res = await GetResponseAsync(req);
            if (res is Data.SysAnswer)
            {
                BinaryReader reader = Data.SysAnswer.Get(res);
                return (byte) Mode == reader.ReadByte();
            }

            return false;
        }

        public override async Task<DateTime> GetTimeAsync()
        {
            BinaryReader answer = await GetAnswerAsync(new ucCtrlCmdV2(SysCmd_Time, 0x00));

            // The answer must be exactly four bytes; anything else throws
            // InvalidResponseException.
            if (sizeof(uint) != answer.BaseStream.szData())
            {
                throw new InvalidResponseException();
            }

            return Y2KTimeTools.FromY2KTimestamp(answer.ReadUInt32());
        }

        public override async Task SetTimeAsync(DateTime oTime)
        {
            // Uses the same command bytes as GetTimeAsync, but with a DateTime payload.
            ucCtrlRequest req = new ucCtrlRequest(new ucCtrlCmdV2(SysCmd_Time, 0x00));
            req.Write(oTime);

            await GetAnswerAsync(req);
        }

        public override async Task<ucCtrl_Mem_Info[]> MemGetInfoAsync()
        {
            MemoryStream data = new MemoryStream();
            IResponse res;
            // The info table arrives through a data transfer into the memory stream, and a null
            // answer throws.
            using (IucCtrlDataTransfer Transfer = DataTransfer(new ucCtrlRequest(MemGetInfoCmd), data))
            {
                res = await Transfer.GetAnswerAsync();
            }

            if (res == null)
            {
                throw new Exception("Failed to Dump Memory");
            }

            // The stream is rewound because the transfer left its position at the end of the
            // received data.
            data.Position = 0;

            BinaryReader br = new BinaryReader(data);
            // Layout: a 32-bit count, then for each entry a 32-bit size, a 32-bit ID and a
            // length-prefixed name.
            UInt32 meminfo_count = br.ReadUInt32();
            ucCtrl_Mem_Info[] list = new ucCtrl_Mem_Info[meminfo_count];
            for (UInt32 i = 0; i < meminfo_count; ++i)
            {
                UInt32 size = br.ReadUInt32();
                UInt32 id = br.ReadUInt32();
                string name = LenStringParse(br);

                list[i] = new ucCtrl_Mem_Info(size, name, id);
            }

            return list;
        }

        public override async Task<bool> MemReadAsync(ucCtrl_Mem_Info Info, Stream stream, uint offset = 0, uint size = 0, IAction actionHandle = null)
        {
            ucCtrlRequest req = new ucCtrlRequest(MemDumpCmd);
            // The request carries the memory ID, offset and size in that order.
            req.Write(Info.ID);
            req.Write(offset);
            req.Write(size);

            using (IucCtrlDataTransfer Transfer = DataTransfer(req, stream))
            {
                // A size of 0 makes progress report the rest of the region: Info.Size 1024 at
                // offset 256 gives 768 bytes.
                actionHandle?.AddToDataTransfer(Transfer, "Read", size != 0 ? size : (Info.Size - offset), "Byte");
                IResponse result = await Transfer.GetAnswerAsync();

                // Only a null answer yields false; the received bytes are written to the caller's
                // stream.
                if (result == null)
                {
                    return false;
                }
            }

            return true;
        }


        public override async Task<DeviceErrorInfo> GetDeviceErrorInfoAsync()
        {
            // The status answer holds a 32-bit value followed by a four-byte severity.
            var answer = await GetAnswerAsync(new ucCtrlCmdV2(SysCmd_Error, SysCmd_Error_Sub_Status));

            using (var reader = answer.Reader)
            {
                var res = reader.ReadDeviceErrorInfo();
                return res;
            }
        }

        public override async Task<IEnumerable<DeviceError>> GetDeviceErrorsAsync()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                // The error list is received into memory through a data transfer; the answer
                // object itself is not inspected.
                using (IucCtrlDataTransfer Transfer = DataTransfer(new ucCtrlCmdV2(SysCmd_Error, SysCmd_Error_Sub_GetErrors), memStream))
                {
                    await Transfer.GetAnswerAsync();
                }

                memStream.Position = 0;
                using (BinaryReader reader = new BinaryReader(memStream))
                {
                    // ReadDeviceErrors fills a List before returning, so the result stays valid
                    // after the reader and stream are disposed.
                    return reader.ReadDeviceErrors();
                }
            }
        }
        public override async Task<IEnumerable<DeviceError>> GetAllDeviceErrorsAsync()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                // Same flow as GetDeviceErrorsAsync, but uses the sub-command that requests all
                // errors.
                using (IucCtrlDataTransfer Transfer = DataTransfer(new ucCtrlCmdV2(SysCmd_Error, SysCmd_Error_Sub_GetAllErrors), memStream))
                {
                    await Transfer.GetAnswerAsync();
                }

                memStream.Position = 0;
                using (BinaryReader reader = new BinaryReader(memStream))
                {
                    return reader.ReadDeviceErrors();
                }
            }

        }
        public override async Task<IEnumerable<DeviceErrorGroupDescription>> GetDeviceErrorGroupDesciptionsAsync()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                // Group descriptions are received the same way and parsed until szData() reports
                // zero.
                using (IucCtrlDataTransfer Transfer = DataTransfer(new ucCtrlCmdV2(SysCmd_Error, SysCmd_Error_Sub_GetErrorGroups), memStream))
                {
                    await Transfer.GetAnswerAsync();
                }

                memStream.Position = 0;
                using (BinaryReader reader = new BinaryReader(memStream))
                {
                    return reader.ReadDeviceErrorGroupDescriptions();
                }
            }
        }

        public override async Task<bool> GetDebugFlagAsync()
        {
            ucCtrlRequest request = new ucCtrlRequest(GetDebugFlagCmd);
            return await GetAnswerAsync(request,
                delegate (BinaryReader reader)
                {
                    // Any nonzero byte counts as the flag being set.
                    return (reader.ReadByte() != 0);
                }
            );
        }

		public override Task<bool> TraceGetStatusAsync()
		{
			return GetAnswerAsync(TraceGetStatusCmd,
				delegate (BinaryReader reader)
				{
					return reader.ReadBoolean();
				}
			);
		}

		public override Task TraceStartAsync()
		{
			// Sends the command and waits for it to complete, without reading a payload.
			return ExecAsync(TraceStartCmd);
		}

		public override Task TraceStopAsync()
		{
			return ExecAsync(TraceStopCmd);
		}


		#region Event and error parser

		protected override Data.Error GetError(IucCtrlCmd cmd, BinaryReader reader)
        {
            // The error id is the 32-bit command value shifted right by 8, which drops the low
            // byte: a value of 0x0201 gives id 2, ErrIndexOutOfRange.
            uint id = (cmd as ucCtrlCmdV2).CmdUI32() >> 8;
            return GetError(id, reader);
        }

        /// <summary>
        /// Only the connection and index-out-of-range ids produce an error object; every other id
        /// returns null.
        /// </summary>
        protected override Data.Error _GetError(uint id, BinaryReader reader)
        {
            Data.Error error = null;

            switch (id)
            {
                case ErrConnection:
                    error = new Data.ConnectionError(id, ErrorStringParse(reader));
                    break;
                case ErrIndexOutOfRange:
                    error = new Data.IndexOutOfRangeError(id, ErrorStringParse(reader));
                    break;
            }
            return error;
        }

        public override string ErrorStringParse(BinaryReader reader)
        {
            return LenStringTryParse(reader);
        }

        protected override Event GetEvent(IucCtrlCmd cmd, BinaryReader reader)
        {
            // The event id is derived with the same shift as in GetError.
            uint id = (cmd as ucCtrlCmdV2).CmdUI32() >> 8;
            return GetEvent(id, reader);
        }

        /// <summary>
        /// Only the data-start id yields an event. It reads the command being transferred and a
        /// 32-bit flag word, plus a 16-byte IV when the secured flag bit is set. Every other id
        /// returns null.
        /// </summary>
        protected override Event _GetEvent(uint id, BinaryReader reader)
        {
            Event e = null;

            if (EventIDDataStart == id)
            {
                IucCtrlCmd evcmd = GetCmd(reader);
                uint flags = reader.ReadUInt32();
                if ((Event_DataStart_Secured_Flag & flags) != 0)
                {
                    var kIV = reader.ReadBytes(16);
                    e = new DataStartEvent(evcmd, kIV);
                }
                else
                {
                    e = new DataStartEvent(evcmd);
                }
            }

            return e;
        }

        public override ucCtrlRequest GetEventRequest(Event e)
        {
            // The dynamic cast picks the EventRequestFactory overload that matches the event's
            // runtime type.
            return EventRequestFactory.GetRequest((dynamic) e);
        }

        #endregion


        #region Datatransfer

        /// <summary>
        /// Each overload builds a V2 transfer on the data channel that shares the secure handler,
        /// and so uses whatever session key ConnectAsync left. When not started, it throws
        /// ucCtrlDeviceDisconnectedException.
        /// </summary>
        public override IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream stream, bool receive)
        {
            if (Started)
            {
                return new ucCtrlDataTransferV2(_secureTransferHandler, request, stream, DataCh, receive);
            }

            throw new ucCtrlDeviceDisconnectedException();
        }

        public override IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream stream, bool receive, uint retryCount)
        {
            if (Started)
            {
                // RetryCount is set by the object initializer after the transfer is constructed.
                return new ucCtrlDataTransferV2(_secureTransferHandler, request, stream, DataCh, receive) {RetryCount = retryCount};
            }

            throw new ucCtrlDeviceDisconnectedException();
        }


        public override IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, CancellationToken token, Stream stream, bool receive)
        {
            if (Started)
            {
                // The token is passed to the transfer, so the caller can cancel it.
                return new ucCtrlDataTransferV2(_secureTransferHandler, request, token, stream, DataCh, receive);
            }

            throw new ucCtrlDeviceDisconnectedException();
        }

        public override IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, CancellationToken token, Stream stream, bool receive, uint retryCount)
        {
            if (Started)
            {
                return new ucCtrlDataTransferV2(_secureTransferHandler, request, token, stream, DataCh, receive) { RetryCount = retryCount };
            }

            throw new ucCtrlDeviceDisconnectedException();
        }

        public override IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream streamSend, Stream streamReceive)
        {
            if (Started)
            {
                // Takes separate send and receive streams instead of one stream with a direction
                // flag.
                return new ucCtrlDataTransferV2(_secureTransferHandler, request, streamSend, streamReceive, DataCh);
            }

            throw new ucCtrlDeviceDisconnectedException();
        }

        #endregion
    }
}
