/*
 * Tests the ucCtrl device stack against devices simulated in memory. A DeviceCarrier holds two
 * DeviceChannels: the command one passes each request to a function that plays the device and
 * queues its answer, while the data one keeps what is sent and hands out what a device function
 * queues on it. Each test opens a ucCtrlDevice on such a carrier with InitAsync, then
 * ThreadSafeOpenAsync. The tests drive V1 and V2 protocols, a secured V2 session with an AES
 * session key, the CmdIf, UpdaterIf and ConfigIf modules, and the parsing of firmware images from
 * binary, Intel HEX and .seex files. Module factories set up by a test are cleared again in
 * finally, as is the registered key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SEE;
using SEE.USBFakeDongle;
using ucCtrl.ucCtrl;
using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.V1.Protocol;
using ucCtrl.UpdaterIf.Data;
using ucCtrl.UpdaterIf.UpdaterIf.Data.Images;
using Xunit;
using ZALLELOR.IO.DataManipulation;

namespace Tests
{
    public class UcCtrlTests
    {
        /// <summary>A bulk channel whose far end is the test's device: each request gets the device's answer.</summary>
        class DeviceChannel : ICarrierBulkChannel
        {
            /// <summary>
            /// Only the command channel has a version, which it sends back for the empty version
            /// request.
            /// </summary>
            readonly VersionExt _version;
            /// <summary>
            /// Maps a request to the device's answer, or to null for no answer.
            /// </summary>
            readonly Func<byte[], byte[]> _device;
            readonly ConcurrentQueue<byte[]> _answers = new ConcurrentQueue<byte[]>();
            /// <summary>
            /// Counts queued answers. Each Answer enqueues once and then releases once, so a
            /// ReceiveAsync that gets past the wait always finds an answer to dequeue.
            /// </summary>
            readonly SemaphoreSlim _count = new SemaphoreSlim(0);

            public DeviceChannel(VersionExt version, Func<byte[], byte[]> device)
            {
                _version = version;
                _device = device;
            }

            public uint Timeout { get; set; }
            public uint MaxPacketLen => 64;
            public uint PacketLen => 64;
            public bool IsOpen => true;

            /// <summary>What the device sends unasked.</summary>
            public void Answer(byte[] answer)
            {
                // Used by SendAsync for replies and directly by device functions to push extra
                // messages onto either channel.
                _answers.Enqueue(answer);
                _count.Release();
            }

            /// <summary>
            /// The token is not used; sending completes at once.
            /// </summary>
            public Task SendAsync(MemoryStream msg, CancellationToken Token) => SendAsync(msg);

            /// <summary>What a data channel got.</summary>
            public MemoryStream Received { get; } = new MemoryStream();

            public Task SendAsync(MemoryStream msg)
            {
                // An empty packet asks for the protocol version.
                byte[] answer = msg == null ? _version?.GetBytes() : _device?.Invoke(msg.ToArray());
                // With a device function, a null answer leaves the request unanswered, as request
                // 0x00000077 below does. Without one, the message is kept in Received, which is
                // how the data channel collects written image data.
                if (answer != null)
                    Answer(answer);
                else if (msg != null && _device == null)
                    msg.CopyTo(Received);
                return Task.CompletedTask;
            }

            public Task<MemoryStream> ReceiveAsync() => ReceiveAsync(CancellationToken.None);

            public async Task<MemoryStream> ReceiveAsync(CancellationToken Token)
            {
                // A cancelled token ends the wait with an OperationCanceledException, as
                // SemaphoreSlim.WaitAsync does.
                await _count.WaitAsync(Token);
                _answers.TryDequeue(out byte[] answer);
                return new MemoryStream(answer);
            }
        }

        class DeviceCarrier : Carrier
        {
            public DeviceCarrier(VersionExt version, Func<byte[], byte[]> device)
            {
                // The command channel gets the version and the device. The data channel has
                // neither, so it keeps what is sent and returns only what device functions queue
                // on it.
                Cmd = new DeviceChannel(version, device);
                Data = new DeviceChannel(null, null);
            }

            /// <summary>
            /// Device functions use these to queue answers on a given channel and to read Received.
            /// </summary>
            public DeviceChannel CmdChannel => (DeviceChannel)Cmd;
            public DeviceChannel DataChannel => (DeviceChannel)Data;
            public override string Serial => "0001";
            public override IEnumerable<Tuple<string, string>> Description => Enumerable.Empty<Tuple<string, string>>();
            public override Task UpdateDescriptionsAsync() => Task.CompletedTask;
            public override string Product => "Test device";
            public override string Title => Product;
            /// <summary>
            /// Only the very same carrier counts as the same, and no handle ever matches.
            /// </summary>
            public override bool IsSameCarrier(Carrier carrier, string updatedSerial = null) => ReferenceEquals(carrier, this);
            public override bool IsSameCarrier(ICarrierHandle handle) => false;
            /// <summary>
            /// Init, deinit, open and close have nothing to do for a carrier in memory.
            /// </summary>
            protected override Task _InitAsync() => Task.CompletedTask;
            protected override Task _DeInitAsync(bool disconnected) => Task.CompletedTask;
            protected override Task _OpenAsync() => Task.CompletedTask;
            protected override Task _CloseAsync() => Task.CompletedTask;
        }

        static byte[] Concat(params byte[][] parts) => parts.SelectMany(part => part).ToArray();

        static Task<ucCtrlDevice> OpenAsync(VersionExt protocol, Func<byte[], byte[]> device) => OpenAsync(new DeviceCarrier(protocol, device));

        static async Task<ucCtrlDevice> OpenAsync(DeviceCarrier carrier)
        {
            // InitAsync runs before ThreadSafeOpenAsync, and the device is returned only after
            // both have finished.
            var oDevice = new ucCtrlDevice(carrier);
            await oDevice.InitAsync();
            await oDevice.ThreadSafeOpenAsync();
            return oDevice;
        }

        /// <summary>
        /// Protocol name "ucCtrl", version 2.0.0, reported by the V2 test carriers.
        /// </summary>
        static readonly VersionExt V2 = new VersionExt("ucCtrl", 2, 0, 0, "");

        /// <summary>
        /// A V2 device that connects without a secured session and tells its module version and
        /// debug flag; its other requests (and their command) go to its module.
        /// </summary>
        static Func<byte[], byte[]> V2Device(VersionExt oModule, Func<byte[], byte[], byte[]> module, bool bDebug = false) => request =>
        {
            // Every answer starts with the request's first four bytes, its command.
            byte[] cmd = request.Take(4).ToArray();
            switch (BitConverter.ToUInt32(request, 0))
            {
                // Command 0 is answered with its command alone, so no secured session is set up.
                // 0x100 returns the module version, and 0x10D returns one byte that is 1 when
                // bDebug is set.
                case 0x00000000: return cmd;
                case 0x00000100: return Concat(cmd, oModule.GetBytes());
                case 0x0000010D: return Concat(cmd, new[] { (byte)(bDebug ? 1 : 0) });
                // The module function gets the whole request and the command to put in front of
                // its answer.
                default: return module(request, cmd);
            }
        };

        /// <summary>AES-128 in CFB mode with 128-bit feedback, as the V2 protocol uses it.</summary>
        static byte[] Aes(byte[] aKey, byte[] aIV, byte[] aData, bool bEncrypt, PaddingMode ePadding)
        {
            // RijndaelManaged with a 128-bit block is AES, and a FeedbackSize of 128 makes CFB
            // work on whole 16-byte blocks.
            using (var oAes = new RijndaelManaged { BlockSize = 128, KeySize = 128, Key = aKey, IV = aIV, Mode = CipherMode.CFB, FeedbackSize = 128, Padding = ePadding })
            using (var oResult = new MemoryStream())
            {
                // The CryptoStream is disposed before ToArray so its final block is in oResult.
                using (var oStream = new CryptoStream(oResult, bEncrypt ? oAes.CreateEncryptor() : oAes.CreateDecryptor(), CryptoStreamMode.Write))
                    oStream.Write(aData, 0, aData.Length);
                return oResult.ToArray();
            }
        }

        class TestKey : SEE.Cryptography.IKey
        {
            public string Name => "TestKey";
            public uint Version => 1;
            /// <summary>
            /// The key is bytes 1 to 16.
            /// </summary>
            public byte[] Key { get; } = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
        }

        /// <summary>
        /// A V2 device with a secured session: it sends its session key under the named key, checks
        /// the challenge that comes back, and sends its memory list encrypted under the session key.
        /// </summary>
        static DeviceCarrier SecureDevice(byte[] aKey, string sKeyName)
        {
            // The session key is bytes 100 to 115.
            byte[] aSessionKey = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();
            byte[] aChallenge = null;
            // oCarrier is declared first so the lambda can capture it. It is set before any
            // request reaches the lambda, which queues messages on both channels through it.
            DeviceCarrier oCarrier = null;
            oCarrier = new DeviceCarrier(V2, request =>
            {
                byte[] cmd = request.Take(4).ToArray();
                switch (BitConverter.ToUInt32(request, 0))
                {
                    case 0x00000000:
                        // The bytes after the command are kept as the challenge that must come
                        // back encrypted.
                        aChallenge = request.Skip(4).ToArray();
                        byte[] aIV = Enumerable.Repeat((byte)7, 16).ToArray();
                        // The answer carries the IV, the session key encrypted under the named key
                        // with that IV, the key name ending in a zero byte, and a 32-bit 1. The
                        // 16-byte key needs no padding.
                        return Concat(cmd, aIV, Aes(aKey, aIV, aSessionKey, true, PaddingMode.None), Encoding.ASCII.GetBytes(sKeyName + "\0"), BitConverter.GetBytes(1u));
                    case 0x00010000:
                        // The IV is bytes 4 to 19, and the encrypted challenge follows from byte
                        // 20. Decrypted with the session key, it must equal the stored challenge;
                        // otherwise error 0xF0 0x01 is returned.
                        byte[] aBack = Aes(aSessionKey, request.Skip(4).Take(16).ToArray(), request.Skip(20).ToArray(), false, PaddingMode.None);
                        return aBack.SequenceEqual(aChallenge) ? cmd : new byte[] { 0xF0, 0x01, 0, 0 };
                    case 0x00000100: return Concat(cmd, new VersionExt("None", 0, 0, 0, "").GetBytes());
                    case 0x0000010D: return Concat(cmd, new byte[] { 0 });
                    case 0x00000102:
                        byte[] aDataIV = Enumerable.Repeat((byte)9, 16).ToArray();
                        // The list is 4 + 4 + 4 + 2 + 5 = 19 bytes, where 5, 0 is the 16-bit
                        // length of "FLASH". Under PKCS7 it is padded to 32 bytes on the data
                        // channel.
                        byte[] aList = Concat(BitConverter.GetBytes(1u), BitConverter.GetBytes(4096u), BitConverter.GetBytes(3u), new byte[] { 5, 0 }, Encoding.ASCII.GetBytes("FLASH"));
                        // This message, holding a 32-bit 1 and the data IV, goes on the command
                        // channel ahead of the direct answer, which SendAsync queues only after
                        // this function returns.
                        oCarrier.CmdChannel.Answer(Concat(new byte[] { 0xE0, 0x04, 0, 0 }, cmd, BitConverter.GetBytes(1u), aDataIV));
                        oCarrier.DataChannel.Answer(Aes(aSessionKey, aDataIV, aList, true, PaddingMode.PKCS7));
                        // The direct answer gives the plain list's length, 19.
                        return Concat(cmd, BitConverter.GetBytes((uint)aList.Length));
                    // Any other request is refused with 0xF0 0x02.
                    default: return new byte[] { 0xF0, 0x02, 0, 0 };
                }
            });
            return oCarrier;
        }

        [Fact]
        public async Task AV2DeviceConnectsWithARegisteredKeyAndSendsItsDataEncrypted()
        {
            var oKey = new TestKey();
            // KeyManager is called on its type, so the key is unregistered in finally to keep it
            // from other tests. The second device names "OtherKey", which no registered key has.
            SEE.Cryptography.KeyManager.Register(oKey);
            try
            {
                var oDevice = await OpenAsync(SecureDevice(oKey.Key, oKey.Name));
                try
                {
                    // The decrypted list holds one memory: FLASH, size 4096, ID 3.
                    var oMemory = Assert.Single(await oDevice.Protocol.MemGetInfoAsync());
                    Assert.Equal("FLASH", oMemory.Name);
                    Assert.Equal(4096u, oMemory.Size);
                    Assert.Equal(3u, oMemory.ID);
                }
                finally
                {
                    await oDevice.ThreadSafeCloseAsync();
                }
                // A device that names a key this system doesn't hold isn't connected.
                await Assert.ThrowsAsync<ucCtrlDeviceConnectKeyMissingException>(() => OpenAsync(SecureDevice(oKey.Key, "OtherKey")));
            }
            finally
            {
                SEE.Cryptography.KeyManager.Unregister(oKey);
            }
        }

        [Fact]
        public async Task AV2DeviceAnswersItsTimeAndModuleVersion()
        {
            var oModule = new VersionExt("CmdIf", 1, 2, 3, "");
            var oTime = new DateTime(2026, 12, 13, 10, 0, 0);
            var oUnanswered = new ManualResetEventSlim();
            var oDevice = await OpenAsync(V2, V2Device(oModule, (request, cmd) =>
            {
                // The time goes as whole seconds since the reference date, in a uint. oTime has no
                // fractional seconds, so it comes back equal.
                if (BitConverter.ToUInt32(request, 0) == 0x00000004) // time
                    return Concat(cmd, BitConverter.GetBytes((uint)(oTime - new DateTime(2000, 1, 1)).TotalSeconds));
                if (BitConverter.ToUInt32(request, 0) == 0x00000077) // never answered
                {
                    // Signals that the request arrived, then gives no answer, so its caller is
                    // left waiting.
                    oUnanswered.Set();
                    return null;
                }
                // After the error bytes, 3, 0 is the 16-bit length of "bad", which the exception's
                // message must carry.
                return new byte[] { 0xF0, 0x02, 0, 0, 3, 0, (byte)'b', (byte)'a', (byte)'d' }; // index out of range
            }, true));
            try
            {
                Assert.True(oDevice.IsOpen);
                Assert.True(oDevice.IsDebug);
                var oProtocol = oDevice.GetProtocol<ucCtrl.ucCtrl.Protocol.ucCtrlProtocol>();
                Assert.Equal(oTime, await oProtocol.GetTimeAsync());
                Assert.Equal(oModule, await oProtocol.GetModuleVersionAsync());
                var oError = await Assert.ThrowsAsync<IndexOutOfRangeError.Exception>(() => oDevice.Protocol.TraceStartAsync());
                Assert.Contains("bad", oError.Message);

                // A data transfer that its token cancels ends at once, not after the default time-out
                // of 2 s, and the next request goes out.
                using (var oCancel = new CancellationTokenSource())
                {
                    // Request 0x77 goes out with the token; the device function sets oUnanswered
                    // and gives no answer.
                    var oResponse = oProtocol.DataTransfer(new ucCtrl.ucCtrl.V2.Protocol.ucCtrlCmdV2(0x00000077u), oCancel.Token, new MemoryStream(), true).GetResponseAsync();
                    // Waiting until the device has seen the request makes sure the cancel hits a
                    // pending transfer.
                    Assert.True(await Task.Run(() => oUnanswered.Wait(5000)));
                    oCancel.Cancel();
                    var oNext = oProtocol.GetTimeAsync();
                    // WhenAny returns the task that ends first, so getting oNext back means the
                    // time request was answered within 1 s of the cancel.
                    Assert.Same(oNext, await Task.WhenAny(oNext, Task.Delay(1000)));
                    // The cancelled transfer ends in ProtocolTimeoutException.
                    await Assert.ThrowsAsync<ucCtrl.ucCtrl.Protocol.ProtocolTimeoutException>(() => oResponse);
                }
            }
            finally
            {
                await oDevice.ThreadSafeCloseAsync();
            }
            Assert.False(oDevice.IsOpen);
        }

        [Fact]
        public async Task AV1DeviceChangesItsModuleAndItsErrorAnswerRaisesItsException()
        {
            var oDevice = await OpenAsync(new VersionExt(ucCtrlProtocolV1.DeviceInternalSerial, 1, 0, 0, ""), request =>
            {
                // A service call is answered with 0x03, a 16-bit length 4 and "TRUE", and the test
                // then expects IsDebug.
                if (request[0] == (byte)ucCtrlFunc.service_call)
                    return Concat(new byte[] { 0x03, 4, 0 }, Encoding.ASCII.GetBytes("TRUE"));
                // A module change is echoed with 0x02 and the requested module.
                if (request[0] == (byte)ucCtrlFunc.change_module)
                    return new byte[] { 0x02, request[1] };
                // error 1 (index out of range), its code again and the message
                return Concat(new byte[] { 0x8F }, BitConverter.GetBytes(1u), BitConverter.GetBytes(1u), new byte[] { 4, 0 }, Encoding.ASCII.GetBytes("none"));
            });
            try
            {
                Assert.True(oDevice.IsDebug);
                // The reboot request gets the error answer, and the exception carries its text
                // "none".
                var oError = await Assert.ThrowsAsync<IndexOutOfRangeError.Exception>(
                    () => oDevice.GetProtocol<ucCtrlProtocolV1>().RebootAsync((uint)ucCtrlReboot.Mode_JumpBoloWithAck));
                Assert.Contains("none", oError.Message);
                // On this V1 device MemGetInfoAsync raises RequestNotSupportedException.
                await Assert.ThrowsAsync<ucCtrl.ucCtrl.Protocol.RequestNotSupportedException>(() => oDevice.Protocol.MemGetInfoAsync());

                // A module change that the device echoes is told as an event.
                var oEvents = new List<ucCtrlDeviceEventType>();
                oDevice.Event += (control, ev) => oEvents.Add(((IucControlEvent)ev).Type);
                // The device echoes the module, so SetModuleAsync returns true and exactly one
                // ModuleChanged event is raised.
                Assert.True(await oDevice.SetModuleAsync((uint)ucCtrlModule.CmdDecoderIf));
                Assert.Equal(ucCtrlDeviceEventType.ModuleChanged, Assert.Single(oEvents));
            }
            finally
            {
                await oDevice.ThreadSafeCloseAsync();
            }
            // A carrier of a protocol version no protocol knows isn't opened.
            await Assert.ThrowsAsync<ucCtrl.ucCtrl.Protocol.UnknownProtocolException>(() => OpenAsync(new VersionExt("Other", 1, 0, 0, ""), request => null));
        }

        [Fact]
        public async Task ACmdIfCallGoesOverTheDevicesProtocol()
        {
            // CmdIfFactory.Setup is undone by ModuleFactory.Clear in finally.
            ucCtrl.CmdIf.CmdIfFactory.Setup();
            try
            {
                var oDevice = await OpenAsync(V2, V2Device(new VersionExt("CmdIf", 2, 0, 0, ""), (request, cmd) =>
                {
                    // The low 16 bits 0x051C pick module 5, and the answer is the command followed
                    // by the request's data in reverse.
                    if (BitConverter.ToUInt16(request, 0) == 0x051C) // module 5: its data back, reversed
                        return Concat(cmd, request.Skip(4).Reverse().ToArray());
                    return new byte[] { 0xF0, 0x02, 0, 0 };
                }));
                try
                {
                    var oCmdIf = oDevice.GetModule<ucCtrl.CmdIf.ICmdIfModule>();
                    Assert.Equal(ucCtrlDevice.eStdModule.CmdIf, oCmdIf.ModuleType);
                    // Reversed, a request whose data ends 1, 2, 3 starts 3, 2, 1, which are the
                    // three bytes the reader takes.
                    byte[] aAnswer = await oCmdIf.CmdIfProtocol.CallAsync(new ucCtrl.CmdIf.Protocol.CmdIfCommand(5, 7, new byte[] { 9, 9, 9, 1, 2, 3 }, 3, 3), reader => reader.ReadBytes(3));
                    Assert.Equal(new byte[] { 3, 2, 1 }, aAnswer);
                    // Module 6 is not handled, so it gets 0xF0 0x02 and IndexOutOfRangeError.
                    await Assert.ThrowsAsync<IndexOutOfRangeError.Exception>(() => oCmdIf.CmdIfProtocol.CallAsync(6, 1));
                }
                finally
                {
                    await oDevice.ThreadSafeCloseAsync();
                }

                // A V1 device is asked for its CmdIf version (command 12, type 0) and gets the module.
                // Its CmdIf answers carry type, length, module and function: function 3 answers
                // with the request's length byte, any other is "Cmd Not Supported" (0x82, 0x12).
                var oV1Device = await OpenAsync(new VersionExt(ucCtrlProtocolV1.DeviceInternalSerial, 1, 0, 0, "Ctrl"), request =>
                {
                    // Command 12 with type 0 gets a version whose name ends in a space.
                    if (request[0] == 12 && request[1] == 0)
                        return Concat(new byte[] { 12 }, new VersionExt("uC-CTRL ", 0, 0, 0, "").GetBytes());
                    // request[4] is the function, request[3] the module, and request[2] the length
                    // byte that function 3 echoes.
                    if (request[0] == 12)
                        return request[4] == 3 ? new byte[] { 12, 0x11, 5, request[3], 0x43, request[2] } : new byte[] { 12, 0x11, 5, request[3], 0x82, 0x12 };
                    // The service call answers "FALSE" with length 5, and every other request goes
                    // unanswered.
                    return request[0] == (byte)ucCtrlFunc.service_call ? Concat(new byte[] { 0x03, 5, 0 }, Encoding.ASCII.GetBytes("FALSE")) : null;
                });
                try
                {
                    Assert.True(oV1Device.IsOpen);
                    var oCmdIfV1 = oV1Device.GetModule<ucCtrl.CmdIf.ICmdIfModule>();
                    Assert.Equal(ucCtrlDevice.eStdModule.CmdIf, oCmdIfV1.ModuleType);
                    // The echoed length byte comes back through ReadByte as 6.
                    Assert.Equal(6, await oCmdIfV1.CmdIfProtocol.CallAsync(new ucCtrl.CmdIf.Protocol.CmdIfCommand(0x21, 3, new byte[10], 8, 2), reader => reader.ReadByte()));
                    // Function 2 gets 0x82 0x12, raised as CmdIfMessageError with the text "Cmd
                    // Not Supported".
                    var oError = await Assert.ThrowsAsync<ucCtrl.CmdIf.Protocol.CmdIfMessageError.Exception>(() => oCmdIfV1.CmdIfProtocol.CallAsync(0x21, 2));
                    Assert.Contains("Cmd Not Supported", oError.Message);
                }
                finally
                {
                    await oV1Device.ThreadSafeCloseAsync();
                }
            }
            finally
            {
                ModuleFactory.Clear();
            }
        }

        [Fact]
        public async Task TheUpdaterWritesAnImageAndItsVerifyFindsAChange()
        {
            // The .bin form of UpdaterImage gives exactly one UpdaterIfImage.
            var oImage = (UpdaterIfImage)Assert.Single(Parse(".bin", UpdaterImage()));
            byte[] aFlash = null;
            DeviceCarrier oCarrier = null;
            oCarrier = new DeviceCarrier(V2, V2Device(new VersionExt("UpdateIf", 1, 0, 0, ""), (request, cmd) =>
            {
                switch (BitConverter.ToUInt32(request, 0))
                {
                    case 0x00000011: // firmware info: a version 2 record with length-prefixed strings
                        var oInfo = new BinaryWriter(new MemoryStream());
                        oInfo.Write(Encoding.ASCII.GetBytes("FINF"));
                        oInfo.Write(new byte[] { 2, 0, 0, 0 });
                        oInfo.Write((uint)FirmwareType.Application);
                        oInfo.Write(ImageVersion.GetBytes());
                        oInfo.Write(0u);
                        // Over the wire each text is a 16-bit length and its ASCII bytes, whereas
                        // the image's own record ends each text with a zero byte.
                        foreach (string sText in new[] { "Board", "App", "", "", "", "" })
                            oInfo.Write(Concat(BitConverter.GetBytes((ushort)sText.Length), Encoding.ASCII.GetBytes(sText)));
                        return Concat(cmd, ((MemoryStream)oInfo.BaseStream).ToArray());
                    case 0x000000A0: // write: the data follows on the data channel
                        // A write clears what the data channel has received, so aFlash ends up
                        // with this write's data only.
                        oCarrier.DataChannel.Received.SetLength(0);
                        return Concat(new byte[] { 0xE0, 0x04, 0, 0 }, cmd, BitConverter.GetBytes(0u));
                    case 0x000005E0: // end of the sent data
                        aFlash = oCarrier.DataChannel.Received.ToArray();
                        // The answer starts with bytes 4 to 7 of the request, followed by the
                        // number of bytes received.
                        return Concat(request.Skip(4).Take(4).ToArray(), BitConverter.GetBytes((uint)aFlash.Length));
                    case 0x000000A1: // read back
                        // The message announcing the read-back is queued before the data.
                        oCarrier.CmdChannel.Answer(Concat(new byte[] { 0xE0, 0x04, 0, 0 }, cmd, BitConverter.GetBytes(0u)));
                        // The stored bytes go out in 64-byte pieces, the channel's packet length.
                        // With <=, a length that is a multiple of 64 ends in an empty piece.
                        for (int i = 0; i <= aFlash.Length; i += 64)
                            oCarrier.DataChannel.Answer(aFlash.Skip(i).Take(64).ToArray());
                        return Concat(cmd, BitConverter.GetBytes((uint)aFlash.Length));
                    default: return new byte[] { 0xF0, 0x02, 0, 0 };
                }
            }));
            // UpdateIfFactory.Setup is undone by ModuleFactory.Clear in finally.
            ucCtrl.UpdaterIf.UpdateIfFactory.Setup();
            try
            {
                var oDevice = await OpenAsync(oCarrier);
                try
                {
                    var oUpdater = oDevice.GetModuleProtocol<ucCtrl.UpdateIf.UpdaterIf.Protocol.UpdaterIfProtocol>();
                    // The length-prefixed record is parsed back into version and name.
                    var oInfo = await oUpdater.FirmwareInfoGetAsync((byte)ucCtrl.UpdateIf.UpdaterIf.Protocol.UpdaterIfProtocol.ImageID.Application);
                    Assert.Equal(ImageVersion, oInfo.FwVersion);
                    Assert.Equal("App", oInfo.Name);
                    // The image data goes over the data channel, and the device's copy must equal
                    // it.
                    Assert.True(await oUpdater.WriteImageAsync(oImage));
                    Assert.Equal(oImage.Data, aFlash);
                    Assert.True(await oUpdater.VerifyImageAsync(oImage));
                    // Byte 100 lies in the payload (80 to 119). Flipping it in the device's copy
                    // makes the read-back differ, so the verify fails.
                    aFlash[100] ^= 0xFF;
                    Assert.False(await oUpdater.VerifyImageAsync(oImage));
                }
                finally
                {
                    await oDevice.ThreadSafeCloseAsync();
                }

                // A V1 device in its boot loader, whose version is read from the wire, gets the boot loader's module.
                var oBolo = await OpenAsync(new VersionExt(new VersionExt("ZALLELOR-BOLO", 1, 0, 0, "").GetBytes()), request => null);
                try
                {
                    // This version gets the boot loader module.
                    Assert.IsType<ucCtrl.UpdateIf.Bolo.BoloIfModule>(oBolo.Module);
                }
                finally
                {
                    await oBolo.ThreadSafeCloseAsync();
                }
            }
            finally
            {
                ModuleFactory.Clear();
            }
        }

        /// <summary>
        /// Handle, 16-bit length, then UTF-8 text. The length counts chars, which equals the byte
        /// count for the ASCII names used here.
        /// </summary>
        static byte[] IdString(uint nHandle, string sText) => Concat(BitConverter.GetBytes(nHandle), BitConverter.GetBytes((ushort)sText.Length), Encoding.UTF8.GetBytes(sText));

        /// <summary>
        /// A V2 device with a ConfigIf module: folder "General" (0x02010000) holds the UInt16
        /// property "Volume" (0x02010001), folder "Radio" (0x02020000) hangs below it.
        /// </summary>
        static Func<byte[], byte[]> ConfigIfDevice(Func<ushort> volume, Action<ushort> setVolume)
        {
            // A folder record: handle, level byte, 2 + 1 + 8 further bytes, then its name as an id
            // string.
            byte[] aFolder(uint nHandle, byte byLevel, string sName) => Concat(BitConverter.GetBytes(nHandle), new[] { byLevel }, new byte[2], new byte[1], new byte[8], IdString(0x00000101, sName));
            // The Volume property record with handle 0x02010001 ends with its name and its unit
            // "%" as id strings.
            byte[] aVolume = Concat(BitConverter.GetBytes(0x02010001u), new byte[2], new byte[] { 0x06, 0x01, 0x02, 0x00 }, new byte[4], new byte[2], new byte[16], IdString(0x00000102, "Volume"), IdString(0, "%"));
            byte[] aOutOfRange = { 0xF0, 0x02, 0, 0 };
            return V2Device(new VersionExt("ConfigIf", 1, 0, 0, ""), (request, cmd) =>
            {
                switch (BitConverter.ToUInt32(request, 0))
                {
                    case 0x00000030: // folder by index
                        // The 16-bit index follows the command; index 2 and up get the
                        // out-of-range answer.
                        switch (BitConverter.ToUInt16(request, 4))
                        {
                            case 0: return Concat(cmd, aFolder(0x02010000, 0, "General"));
                            // Radio at level 1, listed after General at level 0, becomes General's
                            // child in the tree.
                            case 1: return Concat(cmd, aFolder(0x02020000, 1, "Radio"));
                            default: return aOutOfRange;
                        }
                    case 0x00000031: // property by folder and index, or by its handle
                        uint nHandle = BitConverter.ToUInt32(request, 4);
                        // A 10-byte request is command, folder handle and 16-bit index, so Volume
                        // is index 0 of General. Any other length is looked up by handle alone.
                        bool bIsVolume = request.Length == 10 ? nHandle == 0x02010000 && BitConverter.ToUInt16(request, 8) == 0 : nHandle == 0x02010001;
                        return bIsVolume ? Concat(cmd, aVolume) : aOutOfRange;
                    case 0x00000033: return Concat(cmd, BitConverter.GetBytes(volume()));
                    case 0x00000034: // flags, handle, value
                        // The value sits after the 4-byte command, 1 flag byte and 4-byte handle:
                        // 4 + 1 + 4 = 9.
                        setVolume(BitConverter.ToUInt16(request, 9));
                        // The answer returns the value now stored.
                        return Concat(cmd, BitConverter.GetBytes(volume()));
                    default: return aOutOfRange;
                }
            });
        }

        [Fact]
        public async Task TheConfigIfModuleReadsTheTreeAndWritesAValue()
        {
            ushort nVolume = 40;
            ucCtrl.ConfigIf.ConfigIfFactory.Setup();
            try
            {
                var oDevice = await OpenAsync(V2, ConfigIfDevice(() => nVolume, value => nVolume = value));
                try
                {
                    var oConfigIf = oDevice.GetModule<ucCtrl.ConfigIf.IConfigIfModule>().ConfigIfProtocol;
                    var oRoot = await oConfigIf.TreeGetAsync();
                    var oGeneral = Assert.Single(oRoot.Children);
                    Assert.Equal("General", oGeneral.Folder.Name.Value);
                    Assert.Equal("Radio", Assert.Single(oGeneral.Children).Folder.Name.Value);
                    var oProperty = Assert.Single(oGeneral.Folder.Properties);
                    Assert.Equal("Volume", oProperty.Name.Value);
                    Assert.Equal(ucCtrl.ConfigIf.Data.eDataType.UInt16, oProperty.DataType);
                    // The stored volume comes back as the ushort 40.
                    Assert.Equal((ushort)40, await oConfigIf.PropertyValueObjectGetAsync(oProperty));

                    // Two bytes from offset 0 are written, and the device stores 55 and echoes it.
                    byte[] aAnswer = await oConfigIf.PropertyValueSet(oProperty, BitConverter.GetBytes((ushort)55), 0, 2);
                    Assert.Equal(55, nVolume);
                    Assert.Equal(BitConverter.GetBytes((ushort)55), aAnswer);

                    // Handle 0x02010009 is not Volume, so the device answers out of range.
                    await Assert.ThrowsAsync<IndexOutOfRangeError.Exception>(() => oConfigIf.PropertyGetAsync(new ucCtrl.ConfigIf.Data.UInt32Handle(0x02010009)));

                    // An ASCII text keeps its length limit, the low 16 bits of memExt, as UTF-8 text does.
                    var oText = new ucCtrl.ConfigIf.Data.PropertyDescr(new ucCtrl.ConfigIf.Data.UInt32Handle(0x02010002), 0, ucCtrl.ConfigIf.Data.eDataType.Ascii,
                        ucCtrl.ConfigIf.Data.eEditType.TextBox, ucCtrl.ConfigIf.Data.eViewType.Unknown, 0, 1, 1, 0, 20, 0, null, null);
                    // The 20 passed as memExt becomes MaxLen 20.
                    Assert.Equal(20, oText.Attributes.Get<ucCtrl.ConfigIf.Data.MaxLenAttribute>().MaxLen);
                }
                finally
                {
                    await oDevice.ThreadSafeCloseAsync();
                }
            }
            finally
            {
                ModuleFactory.Clear();
            }
        }

        [Fact]
        public void TheDeviceCollectorRefusesToStartWithoutTheDongle()
        {
            // Without the dongle CheckRights is false and the collector's instance refuses to
            // start.
            Assert.False(FakeDongle.CheckRights());
            Assert.Throws<InvalidFakeRightsException>(() => DeviceCollector.Instance);
        }

        #region firmware images
        static readonly VersionExt ImageVersion = new VersionExt("App", 3, 1, 7, "");
        /// <summary>
        /// (byte)(i * 7) keeps the low 8 bits: i = 37 gives 259 − 256 = 3.
        /// </summary>
        static readonly byte[] Payload = Enumerable.Range(0, 40).Select(i => (byte)(i * 7)).ToArray();

        /// <summary>An updater image: header, payload, then its "FINF" record.</summary>
        static byte[] UpdaterImage()
        {
            // The info record: "FINF", 2 0 0 0, type, version and a 32-bit 0, then six texts each
            // ending in a zero byte.
            var oInfo = new MemoryStream();
            var oInfoWriter = new BinaryWriter(oInfo);
            oInfoWriter.Write(Encoding.ASCII.GetBytes("FINF"));
            oInfoWriter.Write(new byte[] { 2, 0, 0, 0 });
            oInfoWriter.Write((uint)FirmwareType.Application);
            oInfoWriter.Write(ImageVersion.GetBytes());
            oInfoWriter.Write(0u);
            foreach (string sText in new[] { "Board", "App", "", "", "", "" })
                oInfoWriter.Write(Encoding.UTF8.GetBytes(sText + "\0"));
            var oImage = new MemoryStream();
            var oWriter = new BinaryWriter(oImage);
            // Header: version bytes, 48 zero bytes, the payload length twice, the info length and
            // a 32-bit 0. The tests expect the payload at offset 80.
            oWriter.Write(ImageVersion.GetBytes());
            oWriter.Write(new byte[16 + 32]);
            oWriter.Write((uint)Payload.Length);
            oWriter.Write((uint)Payload.Length);
            oWriter.Write((uint)oInfo.Length);
            oWriter.Write(0u);
            oWriter.Write(Payload);
            oWriter.Write(oInfo.ToArray());
            return oImage.ToArray();
        }

        static string HexLine(ushort nAddress, byte byType, byte[] aData)
        {
            // Record bytes: data length, address high and low byte, record type, then the data.
            byte[] aRecord = Concat(new[] { (byte)aData.Length, (byte)(nAddress >> 8), (byte)nAddress, byType }, aData);
            // The checksum is the two's complement of the byte sum. For the end record 00 00 00 01
            // the sum is 1 and the checksum 0xFF, giving ":00000001FF".
            byte bySum = (byte)(-aRecord.Sum(b => b));
            // BitConverter.ToString gives upper-case hex pairs joined by dashes, which are
            // removed.
            return ":" + BitConverter.ToString(Concat(aRecord, new[] { bySum })).Replace("-", "");
        }

        /// <summary>The image as Intel HEX at 0x08004000.</summary>
        static byte[] IntelHex(byte[] aImage)
        {
            // Type 4 with 0x0800 sets the upper 16 address bits, so a data record at 0x4000 + i
            // lands at 0x08004000 + i.
            var oLines = new List<string> { HexLine(0, 4, new byte[] { 0x08, 0x00 }) };
            // 16 bytes per line; the last line holds whatever is left.
            for (int i = 0; i < aImage.Length; i += 16)
                oLines.Add(HexLine((ushort)(0x4000 + i), 0, aImage.Skip(i).Take(16).ToArray()));
            // The end-of-file record.
            oLines.Add(HexLine(0, 1, new byte[0]));
            return Encoding.ASCII.GetBytes(string.Join("\r\n", oLines) + "\r\n");
        }

        /// <summary>A .seex file: version section, then the hex section GZip-packed, NibbleXOR-coded, with its MD5.</summary>
        static byte[] SeeHex(byte[] aHex, bool bBadHash)
        {
            var oPacked = new MemoryStream();
            // The GZipStream is disposed before the packed bytes are read, so its last block is
            // written.
            using (var oZip = new GZipStream(oPacked, CompressionMode.Compress))
                oZip.Write(aHex, 0, aHex.Length);
            byte[] aCoded = Crypt.Encrypt(oPacked.ToArray(), CryptTypes.NibbleXOR);
            // MD5 covers the coded bytes, and bBadHash flips the first hash byte so the check
            // fails.
            byte[] aHash = MD5.Create().ComputeHash(aCoded);
            if (bBadHash)
                aHash[0] ^= 0xFF;
            var oFile = new MemoryStream();
            var oWriter = new BinaryWriter(oFile);
            oWriter.Write(0u);
            oWriter.Write(4u);
            oWriter.Write(new byte[] { 1, 0, 0, 0 });
            oWriter.Write(2u | 0x80000000u | 0x40000000u | 0x20000000u);
            // The section length is the 16-byte MD5 plus the coded bytes.
            oWriter.Write((uint)(aHash.Length + aCoded.Length));
            oWriter.Write(aHash);
            oWriter.Write(aCoded);
            return oFile.ToArray();
        }

        static IImage[] Parse(string sExtension, byte[] aFile)
        {
            UpdaterIfImageFactory.Setup();
            // ParseImage takes a path, so the bytes go to a temp file with the given extension,
            // deleted in finally even when parsing throws.
            string sPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + sExtension);
            File.WriteAllBytes(sPath, aFile);
            try
            {
                return ImageFactoryProvider.ParseImage(sPath);
            }
            finally
            {
                File.Delete(sPath);
            }
        }

        [Fact]
        public void BinHexAndSeeHexFilesGiveTheImage()
        {
            byte[] aImage = UpdaterImage();
            // The image as .bin, as Intel HEX and as HEX packed in .seex must each give one
            // UpdaterIfImage with the same contents.
            foreach (var oFile in new[] { Parse(".bin", aImage), Parse(".hex", IntelHex(aImage)), Parse(".seex", SeeHex(IntelHex(aImage), false)) })
            {
                var oImage = Assert.IsType<UpdaterIfImage>(Assert.Single(oFile));
                Assert.Equal(ImageVersion, oImage.Version);
                Assert.Equal(FirmwareType.Application, oImage.Type);
                Assert.Equal("Board", oImage.Device);
                Assert.Equal(80u, oImage.Info.ImageDataOffset);
                Assert.Equal(Payload, oImage.Data.Skip(80).Take(Payload.Length));
            }
            // The hex file's data starts at its first address, 0x08004000.
            Assert.Equal(aImage, ucCtrl.UpdaterIf.Data.Images.HexFileParser.HexToBin(IntelHex(aImage)).Data);
            Assert.Equal(0x08004000u, ucCtrl.UpdaterIf.Data.Images.HexFileParser.HexToBin(IntelHex(aImage)).BaseAddress);
        }

        [Fact]
        public void HexFilesWithAGapOrRecordsOutOfOrderGiveTheWholeImage()
        {
            // A 12-byte gap is filled with 0xFF.
            byte[] aGap = Encoding.ASCII.GetBytes(string.Join("\r\n", HexLine(0, 0, new byte[] { 1, 2, 3 }), HexLine(15, 0, new byte[] { 4, 5, 6 }), HexLine(0, 1, new byte[0])));
            var oImage = (MemoryStream)ucCtrl.UpdateIf.Bolo.Data.FirmwareFactory.GetHexFirmware(new MemoryStream(aGap));
            // Three bytes at 0 end at 2 and the next record starts at 15, leaving addresses 3 to
            // 14, 12 bytes, filled with 0xFF.
            Assert.Equal(new byte[] { 1, 2, 3 }.Concat(Enumerable.Repeat((byte)0xFF, 12)).Concat(new byte[] { 4, 5, 6 }), oImage.ToArray());

            // Records of 16 bytes each at 0x100, 0x120, 0x110, 0x140 and 0x130.
            var aOrder = new[] { 1, 3, 2, 5, 4 };
            // Addresses 0xF0 + n × 16: n = 1 gives 0x100, 3 gives 0x120, 2 gives 0x110, 5 gives
            // 0x140 and 4 gives 0x130.
            byte[] aHex = Encoding.ASCII.GetBytes(string.Join("\r\n", aOrder.Select(n => HexLine((ushort)(0xF0 + n * 16), 0, Enumerable.Repeat((byte)n, 16).ToArray())).Concat(new[] { HexLine(0, 1, new byte[0]) })));
            // Sorted by address, the data runs sixteen 1s, then 2s, up to 5s.
            Assert.Equal(aOrder.OrderBy(n => n).SelectMany(n => Enumerable.Repeat((byte)n, 16)), ucCtrl.UpdaterIf.Data.Images.HexFileParser.HexToBin(aHex).Data);
        }

        /// <summary>A progress step that adds up what is reported to it.</summary>
        class CountingAction : IProgressAction
        {
            public uint Done;
            public void Report(uint done) => Done += done;
            public void SetTotal(uint total) { }
            /// <summary>
            /// Every child action is this same object, so reports from nested steps all add into
            /// Done.
            /// </summary>
            public IAction AddAction(string name) => this;
            public IProgressAction AddProgressAction(string name) => this;
            public IProgressAction AddProgressAction(string name, uint total) => this;
            public IProgressAction AddProgressAction(string name, string unit, uint total) => this;
            public void Complete() { }
            public void Complete(bool success) { }
            public void SetError() { }
            public void SetError(string message) { }
            public void Dispose() { }
        }

        [Fact]
        public void TheProgressOfAReadBackCheckAddsUpToItsLength()
        {
            var oAction = new CountingAction();
            var oReadBack = new MemoryStream();
            oReadBack.Write(new byte[432], 0, 432);
            // Two equal buffers of 432 zero bytes pass the check, and the reported progress adds
            // up to their length.
            Assert.True(ucCtrl.UpdateIf.UpdaterIf.Protocol.FirmwareUpdateHelper.CheckReadBack(new MemoryStream(new byte[432]), oReadBack, oAction));
            Assert.Equal(432u, oAction.Done);
        }

        [Fact]
        public void ASeeHexFileWithAWrongHashAndAHexFileWithABadLineAreRefused()
        {
            var oError = Assert.Throws<IOException>(() => Parse(".seex", SeeHex(IntelHex(UpdaterImage()), true)));
            Assert.Equal("Invalid hash", oError.Message);

            // A hex file whose data byte no longer fits its line's checksum is refused.
            byte[] aHex = IntelHex(UpdaterImage());
            // Searching from index 1 skips the first line's colon and finds the second line's, the
            // first data record. Nine characters on (colon, 2 for length, 4 for address, 2 for
            // type) its first data digit starts.
            int nData = Array.IndexOf(aHex, (byte)':', 1) + 9;
            // Swapping that digit between '0' and '1' changes the data but not the line's
            // checksum.
            aHex[nData] = (byte)(aHex[nData] == (byte)'0' ? '1' : '0');
            Assert.Throws<IOException>(() => Parse(".hex", aHex));
        }
        #endregion
    }
}
