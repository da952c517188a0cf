/*
 * Drives firmware maintenance on a connected device for three kinds of image (bootloader, updater
 * and application) over the ucCtrl request channel held in _ucCtrlProto. The public entry points
 * check image.Type and hand off to a per-kind method, so a caller never picks the command byte.
 * Each transfer builds a request from a one-byte command plus a 32-bit length (and sometimes a
 * hash), streams the image data out or reads it back, and counts the step as passed only when the
 * reply is a SysAnswer. Verification reads the image back into memory and compares it with
 * FirmwareUpdateHelper.CheckReadBack. Full updates chain write, verify, a device-side command and
 * a final check, stopping at the first step that fails, and report progress through an optional
 * IAction or IActionGroup.
 */
using SEE;
using SEE.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.V2.Protocol;
using ucCtrl.UpdateIf.Protocol;
using ucCtrl.UpdaterIf.Data;
using ucCtrl.UpdaterIf.UpdaterIf.Data;
using ucCtrl.UpdaterIf.UpdaterIf.Data.Images;
using static SEE.Extensions.StructureHelper;
using ucCtrl.ucCtrl.Protocol.Extensions;
using ucCtrl.ucCtrl.V2.Protocol.Extensions;

namespace ucCtrl.UpdateIf.UpdaterIf.Protocol
{
    /// <summary>
    /// Three feature numbers are declared statically here; GetDynamicFeatures below can add feature
    /// 0 at runtime.
    /// </summary>
    [Feature(1)]
    [Feature(2)]
    [Feature(3)]
    public class UpdaterIfProtocol : UpdateIfProtocol, IUpdaterIfProtocol
    {
        /// <summary>
        /// The enum is byte-backed, so its members are 0 to 3 in declaration order (Bootloader = 0,
        /// Application = 3). GetAppVersionAsync casts Application to byte as the image id of a
        /// firmware-info request.
        /// </summary>
        public enum ImageID : byte
        {
            Bootloader,
            Updater0,
            Updater1,
            Application
        }

        /// <summary>
        /// Command bytes for the info queries. GetCmd wraps each one in a ucCtrlCmdV2 before it is
        /// sent.
        /// </summary>
        public const byte CmdGetFirmwareInfo = 0x11;
        public const byte CmdGetFirmwareInfos = 0x12;

        //makro commands
        public const byte CmdBoloWriteSRAM = 0xC0;
        /// <summary>
        /// The bootloader commands stage an image in SRAM first; CmdBoloCopySRAMFlash then commits
        /// it to flash, and CmdBoloReadSRAM and CmdBoloReadFlash read either copy back for
        /// comparison.
        /// </summary>
        public const byte CmdBoloReadSRAM = 0xC1;
        public const byte CmdBoloCopySRAMFlash = 0xC2;
        public const byte CmdBoloReadFlash = 0xC3;
        public const byte CmdBoloWriteValidate = 0xC4;
        public const byte CmdBoloErase = 0xCE;

        /// <summary>
        /// The application commands write, read and validate directly, with no SRAM staging step.
        /// The WriteValidate form sends a hash together with the data.
        /// </summary>
        public const byte CmdApplicationWrite = 0xA0;
        public const byte CmdApplicationRead = 0xA1;
        public const byte CmdApplicationValidate = 0xA2;
        public const byte CmdApplicationWriteValidate = 0xA3;

        /// <summary>
        /// Updater commands; a full updater update sends Write, then Read for the check, then
        /// Validate, and then Backup, in that order.
        /// </summary>
        public const byte CmdUpdaterWrite = 0xB0;
        public const byte CmdUpdaterRead = 0xB1;
        public const byte CmdUpdaterValidate = 0xB2;
        public const byte CmdUpdaterBackup = 0xB3;
        public const byte CmdUpdaterWriteVerify = 0xB4;

        /// <summary>
        /// The module id that ModuleID reports for this protocol. It is a static field, so it is
        /// shared by every instance.
        /// </summary>
        public static uint Module = 0x01;

        /// <summary>
        /// The reference version that IsValid checks a device's module version against.
        /// </summary>
        protected static readonly VersionExt Proto_Version = new VersionExt("UpdateIf", 1, 0, 0);

        public override uint ModuleID => Module;

        public override string Title => "UpdateIf";

        public UpdaterIfProtocol(ucCtrlProtocol ucCtrlProto, VersionExt version) : base(ucCtrlProto, version) { }

        /// <summary>
        /// Compatibility is checked with a mask holding only the name, major and minor fields, so
        /// the release field is not part of the comparison.
        /// </summary>
        public static bool IsValid(VersionExt oModuleVersion)
        {
            return oModuleVersion.CheckCompatibility(Proto_Version,
                VersionExt.CompatibleValueMask.Name |
                VersionExt.CompatibleValueMask.Major |
                VersionExt.CompatibleValueMask.Minor);
        }

        /// <summary>
        /// Adds feature 0 at runtime only when the negotiated version has a release number above
        /// zero. For example, 1.0.1 yields it and 1.0.0 yields nothing.
        /// </summary>
        protected override IEnumerable<uint> GetDynamicFeatures()
        {
            if (Version.Version.Release > 0)
                yield return (uint)0;
        }

        /// <summary>
        /// Asks the connected device for its module version and then applies the same static
        /// IsValid test, so a live device can be checked before this protocol is used with it.
        /// </summary>
        public async Task<Boolean> ValidateAsync(ucCtrlProtocol protocol)
        {
            VersionExt fwVersion = await protocol.GetModuleVersionAsync();
            return IsValid(fwVersion);
        }

        /// <summary>
        /// Every command in this class goes through this helper, which wraps the byte in the V2
        /// command type.
        /// </summary>
        protected IucCtrlCmd GetCmd(byte cmd)
        {
            return new ucCtrlCmdV2(cmd);
        }

        /// <summary>
        /// Queries the info record of the application image and returns its FwVersion. A missing
        /// answer gives null through the null-conditional access instead of throwing.
        /// </summary>
        public override async Task<VersionExt> GetAppVersionAsync()
        {
            return (await FirmwareInfoGetAsync((byte)ImageID.Application))?.FwVersion;
        }

        /// <summary>
        /// This overload takes no argument and always asks for the Updater0 image's info.
        /// </summary>
        public async Task<FirmwareInfo> FirmwareInfoGetAsync()
        {
            using (var request = new ucCtrlRequest(GetCmd(CmdGetFirmwareInfo)))
            {
                // The request payload is just the image id selecting which firmware's info the
                // device should return.
                request.Write(ImageID.Updater0);

#pragma warning disable CS8603 // Mögliche Nullverweisrückgabe.
                // GetAnswerOrDefaultAsync parses the reply with FirmwareInfoFactory. When no
                // answer comes back, the default value (null) is returned, which is why the
                // nullable-return warning is suppressed.
                return await _ucCtrlProto.GetAnswerOrDefaultAsync<FirmwareInfo>(request, reader =>
                    FirmwareInfoFactory.ReadFirmwareInfo(reader)
                );
#pragma warning restore CS8603 // Mögliche Nullverweisrückgabe.
            }
        }

        /// <summary>
        /// Same query as the overload above, but the caller chooses the image id byte, for example
        /// (byte)ImageID.Bootloader for 0.
        /// </summary>
        public async Task<FirmwareInfo> FirmwareInfoGetAsync(byte id)
        {
            using (var request = new ucCtrlRequest(GetCmd(CmdGetFirmwareInfo)))
            {
                request.Write(id);

#pragma warning disable CS8603 // Mögliche Nullverweisrückgabe.
                return await _ucCtrlProto.GetAnswerOrDefaultAsync<FirmwareInfo>(request, reader =>
                    FirmwareInfoFactory.ReadFirmwareInfo(reader)
                );
#pragma warning restore CS8603 // Mögliche Nullverweisrückgabe.
            }
        }

        /// <summary>
        /// Fetches info for all images in one data receive. ParseFirmwareInfos reads the received
        /// stream into pairs of a 32-bit key and a FirmwareInfo.
        /// </summary>
        public Task<IEnumerable<Tuple<UInt32, FirmwareInfo>>> FirmwareInfosGetAsync()
        {
            return _ucCtrlProto.DataReceiveAsync<IEnumerable<Tuple<UInt32, FirmwareInfo>>>(GetCmd(CmdGetFirmwareInfos),
                    (answer, stream) => FirmwareInfoFactory.ParseFirmwareInfos(stream)
                );
        }

        /// <summary>
        /// Runs the full multi-step update for the image's type and reports each step as its own
        /// entry in the group. Any type other than the three handled ones throws
        /// InvalidImageException.
        /// </summary>
        public Task<bool> UpdateImageAsync(UpdaterIfImage image, IActionGroup aGroup = null)
        {
            if (image.Type == FirmwareType.Application)
                return UpdateApplicationAsync(image, aGroup);

            if (image.Type == FirmwareType.Updater)
                return UpdateUpdaterAsync(image, aGroup);

            if (image.Type == FirmwareType.Bootloader)
                return UpdateBootloaderAsync(image, aGroup);

            throw new InvalidImageException("Invalid Image Type");
        }

        /// <summary>
        /// Single-action form of the full update. Each per-kind method switches back to the group
        /// path when the action is actually an IActionGroup.
        /// </summary>
        public Task<bool> UpdateImageAsync(UpdaterIfImage image, IAction action = null)
        {
            if (image.Type == FirmwareType.Application)
                return UpdateApplicationAsync(image, action);

            if (image.Type == FirmwareType.Updater)
                return UpdateUpdaterAsync(image, action);

            if (image.Type == FirmwareType.Bootloader)
                return UpdateBootloaderAsync(image, action);

            throw new InvalidImageException("Invalid Image Type");
        }

        /// <summary>
        /// Dispatches to the hashed write variants, which send the image's computed hash in the
        /// same request as the data.
        /// </summary>
        public Task<bool> WriteVerifyImageAsync(UpdaterIfImage image, IAction action = null)
        {
            if (image.Type == FirmwareType.Application)
                return WriteVerifyApplicationAsync(image, action);

            if (image.Type == FirmwareType.Updater)
                return WriteVerifyUpdaterAsync(image, action);

            if (image.Type == FirmwareType.Bootloader)
                return WriteVerifyBootloaderAsync(image, action);

            throw new InvalidImageException("Invalid Image Type");
        }

        /// <summary>
        /// Dispatches to the plain write commands only; no readback or validation follows.
        /// </summary>
        public Task<bool> WriteImageAsync(UpdaterIfImage image, IAction action = null)
        {
            if (image.Type == FirmwareType.Application)
                return WriteApplicationAsync(image, action);

            if (image.Type == FirmwareType.Updater)
                return WriteUpdaterImageAsync(image, action);

            if (image.Type == FirmwareType.Bootloader)
                return WriteBootloaderImageAsync(image, action);

            throw new InvalidImageException("Invalid Image Type");
        }

        /// <summary>
        /// For a bootloader, verifying reads back the SRAM buffer, not flash, because
        /// VerifyBootloaderAsync forwards to the buffer check.
        /// </summary>
        public Task<bool> VerifyImageAsync(UpdaterIfImage image, IAction action = null)
        {
            if (image.Type == FirmwareType.Application)
                return VerifyApplicationAsync(image, action);

            if (image.Type == FirmwareType.Updater)
                return VerifyUpdaterImageAsync(image, action);

            if (image.Type == FirmwareType.Bootloader)
                return VerifyBootloaderAsync(image, action);

            throw new InvalidImageException("Invalid Image Type");
        }

        /// <summary>
        /// For a bootloader, validating copies SRAM to flash and checks flash. For an updater, it
        /// validates and then backs up. For an application, it sends only the validate command.
        /// </summary>
        public Task<bool> ValidateImageAsync(UpdaterIfImage image, IAction action = null)
        {
            if (image.Type == FirmwareType.Application)
                return ValidateApplicationAsync(image, action);

            if (image.Type == FirmwareType.Updater)
                return ValidateUpdaterAsync(image, action);

            if (image.Type == FirmwareType.Bootloader)
                return ValidateBootloaderAsync(image, action);

            throw new InvalidImageException("Invalid Image Type");
        }

        /// <summary>
        /// These IImage overrides cast with as. Any image that is not an UpdaterIfImage reaches the
        /// typed dispatcher as null, and reading image.Type then throws.
        /// </summary>
        public override Task<bool> WriteVerifyImageAsync(IImage image, IAction action = null)
        {
            return WriteVerifyImageAsync(image as UpdaterIfImage, action);
        }

        public override Task<bool> WriteImageAsync(IImage image, IAction action = null)
        {
            return WriteImageAsync(image as UpdaterIfImage, action);
        }

        public override Task<bool> VerifyImageAsync(IImage image, IAction action = null)
        {
            return VerifyImageAsync(image as UpdaterIfImage, action);
        }

        public override Task<bool> ValidateImageAsync(IImage image, IAction action = null)
        {
            return ValidateImageAsync(image as UpdaterIfImage, action);
        }

        // #############
        // Bootloader
        // #############


        #region boloader 

        public async Task<bool> UpdateBootloaderAsync(UpdaterIfImage image, IActionGroup grpAction)
        {
            // Every step here tolerates a null group, as does the single-action overload below.
            var write = grpAction?.AddProgressAction("Write Bootloader to Buffer");
            // Four group entries are created up front so that the whole plan is visible before any
            // step runs. Entries after a failing step are never completed.
            var verify = grpAction?.AddProgressAction("Verify Bootloader from Buffer");

            // Despite its name, the validate entry tracks the SRAM-to-flash copy, and the backup
            // entry tracks the final flash readback.
            var validate = grpAction?.AddAction("Copy Bootloader From Buffer");
            var backup = grpAction?.AddAction("Verify Bootloader");

            // The image goes into the device's SRAM buffer first. Nothing is written to flash
            // until the buffer readback below matches.
            var result = await WriteBootloaderImageAsync(image, write);
            write?.Complete(result);
            if (!result)
                return false;

            // The SRAM buffer is read back and compared with the image before the copy, so a
            // corrupted transfer never reaches flash.
            result = await VerifyBootloaderImageBufferAsync(image, verify);
            verify?.Complete(result);
            if (!result)
                return false;

            // The copy command carries no data; only an error reply or the lack of one decides the
            // result.
            result = await BootloaderImageCopySRAMFlashAsync();
            validate?.Complete(result);
            if (!result)
                return false;

            // The last step reads flash back and compares it with the image, confirming the copy
            // itself.
            result = await VerifyBootloaderImageFlashAsync(image);
            backup?.Complete(result);

            return result;
        }
        /// <summary>
        /// When the action is not a group, one progress handle sized for 4 steps receives one
        /// Report(1) per passed step. For example, if the buffer verify fails, the handle stops at
        /// 1 of 4 and is completed with false.
        /// </summary>
        public async Task<bool> UpdateBootloaderAsync(UpdaterIfImage image, IAction action = null)
        {
            if (action is IActionGroup grpAction)
                return await UpdateBootloaderAsync(image, grpAction);

            // The handle is disposed when the block ends, after Complete has recorded the outcome.
            using (var handle = action?.AddProgressAction("Update Bootloader", 4))
            {
                // The inner steps get no action here, so only the outer 4-step handle shows
                // progress.
                bool result = await WriteBootloaderImageAsync(image);
                if (result)
                {
                    handle?.Report(1);
                    result = await VerifyBootloaderImageBufferAsync(image);
                    if (result)
                    {
                        handle?.Report(1);
                        result = await BootloaderImageCopySRAMFlashAsync();
                        if (result)
                        {
                            handle?.Report(1);
                            result = await VerifyBootloaderImageFlashAsync(image);
                            if (result)
                                handle?.Report(1);
                        }
                    }
                }
                handle?.Complete(result);
                return result;
            }
        }

        /// <summary>
        /// Wraps the image bytes in a MemoryStream so that the stream overload can use its Length
        /// as the size prefix.
        /// </summary>
        public async Task<bool> WriteBootloaderImageAsync(UpdaterIfImage image, IAction action = null)
        {
            using (var mStream = new MemoryStream(image.Data))
                return await WriteBootloaderImageAsync(mStream, action);
        }

        /// <summary>
        /// Computes the hash before the transfer and sends it with the data, using
        /// CmdBoloWriteValidate instead of a plain SRAM write.
        /// </summary>
        public async Task<bool> WriteVerifyBootloaderAsync(UpdaterIfImage image, IAction action = null)
        {
            byte[] hash = ImageHashHelper.CalculateHash(image);

            using (var mStream = new MemoryStream(image.Data))
                return await WriteBootloaderImageAsync(mStream, hash, action);
        }

        /// <summary>
        /// Writes the whole stream to the bootloader SRAM buffer. The request carries only the
        /// 32-bit byte count, and the data follows through DataTransfer.
        /// </summary>
        public async Task<bool> WriteBootloaderImageAsync(Stream FirmwareImage, IAction action = null)
        {

            var request = new ucCtrlRequest(GetCmd(CmdBoloWriteSRAM));
            // Length is read from the stream before the transfer starts. For a 4096-byte image,
            // the prefix is 4096.
            request.Write((UInt32)FirmwareImage.Length);

            IResponse? answer = null;
            // The third argument is false for every write in this class and true for every read.
            // It matches the direction in which data moves on this transfer.
            using (var trans = _ucCtrlProto.DataTransfer(request, FirmwareImage, false))
            {
                action?.AddToDataTransfer(trans, "Write Bootloader to Buffer", (UInt32)FirmwareImage.Length, "Bytes");
                answer = await trans.GetResponseAsync();
            }

            // Any reply other than a SysAnswer, including no reply at all, counts as a failed
            // write.
            if (answer == null || !(answer is SysAnswer))
                return false;

            return true;
        }

        /// <summary>
        /// The request layout is the 32-bit length followed by the hash bytes, with the image
        /// stream sent after them.
        /// </summary>
        public async Task<bool> WriteBootloaderImageAsync(Stream FirmwareImage, byte[] hash, IAction action = null)
        {

            var request = new ucCtrlRequest(GetCmd(CmdBoloWriteValidate));
            request.Write((UInt32)FirmwareImage.Length);
            request.Write(hash);

            IResponse? answer = null;
            using (var trans = _ucCtrlProto.DataTransfer(request, FirmwareImage, false))
            {
                action?.AddToDataTransfer(trans, "Write(Verify) Bootloader", (UInt32)FirmwareImage.Length, "Bytes");
                answer = await trans.GetResponseAsync();
            }

            if (answer == null || !(answer is SysAnswer))
                return false;

            return true;
        }

        /// <summary>
        /// Verifies only the SRAM buffer copy; VerifyBootloaderImageFlashAsync covers the flash
        /// copy.
        /// </summary>
        public Task<bool> VerifyBootloaderAsync(UpdaterIfImage image, IAction action = null)
        {
            return VerifyBootloaderImageBufferAsync(image, action);
        }


        /// <summary>
        /// Reads image.Data.Length bytes from the SRAM buffer into memory and compares them with
        /// the image. The comparison runs only if the read returned a SysAnswer.
        /// </summary>
        public async Task<bool> VerifyBootloaderImageBufferAsync(UpdaterIfImage image, IAction action = null)
        {
            using (var mSRead = new MemoryStream())
            {
                // Transfer progress is attached only when the action is a group. With a plain
                // action, the read runs without its own progress entry.
                bool result = await ReadBootloaderImageBuffer(mSRead, (UInt32)image.Data.Length, action as IActionGroup);
                if (result)
                {
                    // The compare step is reported in bytes against image.Size. Afterwards the
                    // outer action itself is completed with the comparison result.
                    using (var handle = action?.AddProgressAction("Check Bootloader Buffer", "Byte", image.Size))
                    {
                        result = FirmwareUpdateHelper.CheckReadBack(image, mSRead, handle);
                        action?.Complete(result);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The length argument tells the device how many bytes of the SRAM buffer to send back into
        /// the given stream.
        /// </summary>
        private async Task<bool> ReadBootloaderImageBuffer(Stream FirmwareImage, UInt32 length, IAction action = null)
        {
            var request = new ucCtrlRequest(GetCmd(CmdBoloReadSRAM));
            request.Write(length);

            IResponse? answer = null;
            // Here the transfer is a read (true), so the device's bytes land in FirmwareImage, the
            // memory stream supplied by the caller.
            using (var trans = _ucCtrlProto.DataTransfer(request, FirmwareImage, true))
            {
                action?.AddToDataTransfer(trans, "Read Bootloader Image Buffer", (UInt32)length, "Bytes");
                answer = await trans.GetResponseAsync();
            }

            if (answer == null || !(answer is SysAnswer))
                return false;

            return true;
        }

        /// <summary>
        /// Sends the copy command and treats a null error as success. With no action given, the
        /// handle is null and only the return value reports the outcome.
        /// </summary>
        public async Task<bool> BootloaderImageCopySRAMFlashAsync(IAction action = null)
        {
            using (var handle = action?.AddAction("Bootloader Image Copy SRAM to Flash"))
            {
                // GetErrorAsync sends a data-less command; a non-null result means the device
                // reported an error.
                var err = await _ucCtrlProto.GetErrorAsync(GetCmd(CmdBoloCopySRAMFlash));
                if (err == null)
                {
                    handle?.Complete();
                    return true;
                }
                else
                {
                    handle?.SetError();
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads the bootloader back from flash, not SRAM, and compares it with the image. This
        /// pairs with the copy command, which must have run first for the flash copy to match.
        /// </summary>
        public async Task<bool> VerifyBootloaderImageFlashAsync(UpdaterIfImage image, IAction action = null)
        {
            using (var mSRead = new MemoryStream())
            {
                bool result = await ReadBootloaderImageFlash(mSRead, (UInt32)image.Data.Length, action as IActionGroup);
                if (result)
                {
                    using (var handle = action?.AddProgressAction("Check Bootloader Flash", "Byte", image.Size))
                    {
                        result = FirmwareUpdateHelper.CheckReadBack(image, mSRead, handle);
                        action?.Complete(result);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Same request shape as the SRAM read, but CmdBoloReadFlash selects flash as the source.
        /// </summary>
        private async Task<bool> ReadBootloaderImageFlash(Stream FirmwareImage, UInt32 length, IAction action = null)
        {
            var request = new ucCtrlRequest(GetCmd(CmdBoloReadFlash));
            request.Write(length);

            IResponse? answer = null;
            using (var trans = _ucCtrlProto.DataTransfer(request, FirmwareImage, true))
            {
                action?.AddToDataTransfer(trans, "Read Bootloader Image Flash", (UInt32)length, "Bytes");
                answer = await trans.GetResponseAsync();
            }

            if (answer == null || !(answer is SysAnswer))
                return false;

            return true;
        }

        /// <summary>
        /// Copies SRAM to flash and then verifies flash. It assumes a verified image is already in
        /// the SRAM buffer from an earlier write.
        /// </summary>
        public async Task<bool> ValidateBootloaderAsync(UpdaterIfImage image, IAction action = null)
        {
            // The using statement disposes the caller's action when the method ends, so the caller
            // must not use it afterwards. A null action is allowed.
            using (action)
            {
                // The flash verify runs only if the copy succeeded; both inner calls get no
                // action.
                bool result = await BootloaderImageCopySRAMFlashAsync();
                if (result)
                    result = await VerifyBootloaderImageFlashAsync(image);

                action?.Complete(result);
                return result;
            }
        }



        #endregion boloader

        // #############
        // Application
        // #############


        #region application


        public override Task<bool> WriteVerifyApplicationAsync(IImage image, IAction action = null)
        {
            return WriteVerifyApplicationAsync(image as UpdaterIfImage, action);
        }

        /// <summary>
        /// Hashes the image and sends the hash with the data in one CmdApplicationWriteValidate
        /// transfer.
        /// </summary>
        public async Task<bool> WriteVerifyApplicationAsync(UpdaterIfImage image, IAction action = null)
        {
            byte[] hash = ImageHashHelper.CalculateHash(image);

            using (var mStream = new MemoryStream(image.Data))
                return await WriteApplicationImageAsync(mStream, hash, action);
        }


        /// <summary>
        /// The cast sends a non-UpdaterIfImage on as null, and the typed overload then reads
        /// image.Data from it.
        /// </summary>
        public override Task<bool> WriteApplicationAsync(IImage image, IAction action = null)
        {
            return WriteApplicationImageAsync(image as UpdaterIfImage, action);
        }

        public async Task<bool> WriteApplicationImageAsync(UpdaterIfImage image, IAction action = null)
        {
            // Data einlesen
            using (var mStream = new MemoryStream(image.Data))
                return await WriteApplicationImageAsync(mStream, action);
        }

        /// <summary>
        /// Writes the application directly; unlike the bootloader path, there is no SRAM buffer or
        /// copy step.
        /// </summary>
        public async Task<bool> WriteApplicationImageAsync(Stream FirmwareImage, IAction action = null)
        {
            // in die ucCtrlRequest die länge einpacken
            var request = new ucCtrlRequest(GetCmd(CmdApplicationWrite));
            request.Write((UInt32)FirmwareImage.Length);

            IResponse? answer = null;
            using (var trans = _ucCtrlProto.DataTransfer(request, FirmwareImage, false))
            {
                action?.AddToDataTransfer(trans, "Write Application", (UInt32)FirmwareImage.Length, "Bytes");
                answer = await trans.GetResponseAsync();
            }

            if (answer == null || !(answer is SysAnswer))
                return false;

            return true;
        }

        /// <summary>
        /// Same transfer as the plain write, but the header adds the hash after the 32-bit length.
        /// </summary>
        public async Task<bool> WriteApplicationImageAsync(Stream FirmwareImage, byte[] hash, IAction action = null)
        {
            // in die ucCtrlRequest die länge einpacken
            var request = new ucCtrlRequest(GetCmd(CmdApplicationWriteValidate));
            request.Write((UInt32)FirmwareImage.Length);
            request.Write(hash);

            IResponse? answer = null;
            using (var trans = _ucCtrlProto.DataTransfer(request, FirmwareImage, false))
            {
                action?.AddToDataTransfer(trans, "Write(Verify) Application", (UInt32)FirmwareImage.Length, "Bytes");
                answer = await trans.GetResponseAsync();
            }

            if (answer == null || !(answer is SysAnswer))
                return false;

            return true;
        }

        public override Task<bool> VerifyApplicationAsync(IImage image, IAction action = null)
        {
            // Get the Data and report the result
            return VerifyApplicationImageAsync(image as UpdaterIfImage, action);
        }

        /// <summary>
        /// Reads back as many bytes as the image holds and compares them. A failed read skips the
        /// compare and returns false without completing the action.
        /// </summary>
        public async Task<bool> VerifyApplicationImageAsync(UpdaterIfImage image, IAction action = null)
        {
            using (var mSRead = new MemoryStream())
            {
                // As with the bootloader checks, the read is reported only when the action is an
                // IActionGroup.
                bool result = await ReadApplicationFirmware(mSRead, (UInt32)image.Data.Length, action as IActionGroup);
                if (result)
                {
                    using (var handle = action?.AddProgressAction("Check Firmware", "Byte", image.Size))
                    {
                        result = FirmwareUpdateHelper.CheckReadBack(image, mSRead, handle);
                        action?.Complete(result);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Public read of the application area into any writable stream. Length sets how many bytes
        /// the device is asked for.
        /// </summary>
        public async Task<bool> ReadApplicationFirmware(Stream FirmwareImage, UInt32 length, IAction action = null)
        {
            var request = new ucCtrlRequest(GetCmd(CmdApplicationRead));
            request.Write(length);

            IResponse? answer = null;
            using (var trans = _ucCtrlProto.DataTransfer(request, FirmwareImage, true))
            {
                action?.AddToDataTransfer(trans, "Read Firmware", (UInt32)length, "Bytes");
                answer = await trans.GetResponseAsync();
            }

            if (answer == null || !(answer is SysAnswer))
                return false;
            return true;
        }

        /// <summary>
        /// The image argument is not used; validation is a single data-less command to the device.
        /// </summary>
        public override async Task<bool> ValidateApplicationAsync(IImage image, IAction action = null)
        {
            // Try to vaildate the Firmware.
            return await ValidateApplication(action);
        }

        /// <summary>
        /// The device decides validity. A null error from GetErrorAsync completes the handle, and
        /// anything else marks it as an error.
        /// </summary>
        public async Task<bool> ValidateApplication(IAction action = null)
        {
            using (var handle = action?.AddAction("Validate Firmware"))
            {
                var err = await _ucCtrlProto.GetErrorAsync(GetCmd(CmdApplicationValidate));
                if (err == null)
                {
                    handle?.Complete();
                    return true;
                }
                else
                {
                    handle?.SetError();
                    return false;
                }
            }
        }

        #endregion application

        // #############
        // Updater
        // #############


        #region updater
        public async Task<bool> UpdateUpdaterAsync(UpdaterIfImage image, IActionGroup grpAction)
        {
            // Creates four entries in step order. Each is completed right after its step, and a
            // failure returns before later entries are touched.
            var write = grpAction?.AddProgressAction("Write Updater");
            var verify = grpAction?.AddProgressAction("Verify Updater");
            // Validation runs only after the readback matched, and the backup follows only a
            // successful validation.
            var validate = grpAction?.AddAction("Validate Updater");
            var backup = grpAction?.AddAction("Backup Updater");

            // The updater image is written directly with CmdUpdaterWrite, with no SRAM staging.
            var result = await WriteUpdaterImageAsync(image, write);
            write?.Complete(result);
            if (!result)
                return false;

            result = await VerifyUpdaterImageAsync(image, verify);
            verify?.Complete(result);
            if (!result)
                return false;

            // Validation and backup are command-only steps with no data, so they get no progress
            // entries of their own.
            result = await ValidateUpdaterImageAsync();
            validate?.Complete(result);
            if (!result)
                return false;

            // The backup step is last, so its result is the overall result once the earlier steps
            // passed.
            result = await BackupUpdaterImageAsync();
            backup?.Complete(result);

            return result;
        }

        /// <summary>
        /// Non-group callers get one handle of 4 units, advanced once per passed step, mirroring
        /// the bootloader single-action path.
        /// </summary>
        public async Task<bool> UpdateUpdaterAsync(UpdaterIfImage image, IAction action = null)
        {
            if (action is IActionGroup grpAction)
                return await UpdateUpdaterAsync(image, grpAction);

            // The progress handle is completed with the final result before the using block
            // disposes it.
            using (var handle = action?.AddProgressAction("Update Updater", 4))
            {
                bool result = await WriteUpdaterImageAsync(image);
                if (result)
                {
                    handle?.Report(1);
                    result = await VerifyUpdaterImageAsync(image);
                    if (result)
                    {
                        handle?.Report(1);
                        result = await ValidateUpdaterImageAsync();
                        if (result)
                        {
                            handle?.Report(1);
                            result = await BackupUpdaterImageAsync();
                            if (result)
                                handle?.Report(1);
                        }
                    }
                }
                handle?.Complete(result);
                return result;
            }
        }

        /// <summary>
        /// Wraps the image bytes in a stream; the stream's Length becomes the 32-bit size prefix.
        /// </summary>
        public async Task<bool> WriteUpdaterImageAsync(UpdaterIfImage image, IAction action = null)
        {
            using (var mStream = new MemoryStream(image.Data))
                return await WriteUpdaterImageAsync(mStream, action);
        }

        /// <summary>
        /// Hashes the image and writes it with CmdUpdaterWriteVerify, so the hash travels in the
        /// same request as the data.
        /// </summary>
        public async Task<bool> WriteVerifyUpdaterAsync(UpdaterIfImage image, IAction action = null)
        {
            byte[] hash = ImageHashHelper.CalculateHash(image);

            using (var mStream = new MemoryStream(image.Data))
                return await WriteUpdaterImageAsync(mStream, hash, action);
        }

        /// <summary>
        /// Runs only the backup command. The handle made from the action is disposed at the end,
        /// and the outer action receives the result.
        /// </summary>
        public async Task<bool> BackupVerifyUpdaterAsync(IAction action = null)
        {
            using (var handle = action?.AddAction("Backup Updater"))
            {
                bool result = await BackupUpdaterImageAsync();
                action?.Complete(result);
                return result;
            }
        }

        /// <summary>
        /// Streams the updater image to the device after a 32-bit length header. Any non-SysAnswer
        /// reply is treated as failure.
        /// </summary>
        public async Task<bool> WriteUpdaterImageAsync(Stream FirmwareImage, IAction action = null)
        {
            var request = new ucCtrlRequest(GetCmd(CmdUpdaterWrite));
            request.Write((UInt32)FirmwareImage.Length);

            IResponse? answer = null;
            using (var trans = _ucCtrlProto.DataTransfer(request, FirmwareImage, false))
            {
                action?.AddToDataTransfer(trans, "Write Updater", (UInt32)FirmwareImage.Length, "Bytes");
                answer = await trans.GetResponseAsync();
            }

            if (answer == null || !(answer is SysAnswer))
                return false;
            return true;
        }

        /// <summary>
        /// Header layout is the length, then the hash; the image bytes follow through DataTransfer.
        /// </summary>
        public async Task<bool> WriteUpdaterImageAsync(Stream FirmwareImage, byte[] hash, IAction action = null)
        {

            var request = new ucCtrlRequest(GetCmd(CmdUpdaterWriteVerify));
            request.Write((UInt32)FirmwareImage.Length);
            request.Write(hash);

            IResponse? answer = null;
            using (var trans = _ucCtrlProto.DataTransfer(request, FirmwareImage, false))
            {
                action?.AddToDataTransfer(trans, "Write(Verify) Updater", (UInt32)FirmwareImage.Length, "Bytes");
                answer = await trans.GetResponseAsync();
            }

            if (answer == null || !(answer is SysAnswer))
                return false;

            return true;
        }

        public Task<bool> VerifyUpdaterAsync(UpdaterIfImage image, IAction action = null)
        {
            // Get the Data and report the result
            return VerifyUpdaterImageAsync(image, action);
        }

        /// <summary>
        /// Reads back the updater area, sized by image.Data.Length, and compares it with the image.
        /// The compare only runs when the read itself succeeded.
        /// </summary>
        public async Task<bool> VerifyUpdaterImageAsync(UpdaterIfImage image, IAction action = null)
        {
            using (var mSRead = new MemoryStream())
            {
                bool result = await ReadUpdaterImage(mSRead, (UInt32)image.Data.Length, action as IActionGroup);
                if (result)
                {
                    using (var handle = action?.AddProgressAction("Check Firmware", "Byte", image.Size))
                    {
                        result = FirmwareUpdateHelper.CheckReadBack(image, mSRead, handle);
                        action?.Complete(result);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Requests length bytes of the updater area and writes them into the supplied stream.
        /// </summary>
        public async Task<bool> ReadUpdaterImage(Stream FirmwareImage, UInt32 length, IAction action = null)
        {
            var request = new ucCtrlRequest(GetCmd(CmdUpdaterRead));
            request.Write(length);

            IResponse? answer = null;
            using (var trans = _ucCtrlProto.DataTransfer(request, FirmwareImage, true))
            {
                action?.AddToDataTransfer(trans, "Read Updater Image", (UInt32)length, "Bytes");
                answer = await trans.GetResponseAsync();
            }

            if (answer == null || !(answer is SysAnswer))
                return false;
            return true;
        }

        /// <summary>
        /// Sends the validate command without data. A null error completes the optional handle and
        /// returns true.
        /// </summary>
        public async Task<bool> ValidateUpdaterImageAsync(IAction action = null)

        {
            using (var handle = action?.AddAction("Validate Updater Image"))
            {
                var err = await _ucCtrlProto.GetErrorAsync(GetCmd(CmdUpdaterValidate));
                if (err == null)
                {
                    handle?.Complete();
                    return true;
                }
                else
                {
                    handle?.SetError();
                    return false;
                }
            }
        }

        /// <summary>
        /// No action parameter, so callers report progress themselves. The result is true exactly
        /// when GetErrorAsync returns no error.
        /// </summary>
        public async Task<bool> BackupUpdaterImageAsync()
        {
            var err = await _ucCtrlProto.GetErrorAsync(GetCmd(CmdUpdaterBackup));
            if (err == null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The image argument is not used; this runs validate and then backup, skipping the backup
        /// if validation fails.
        /// </summary>
        public async Task<bool> ValidateUpdaterAsync(UpdaterIfImage image, IAction action = null)
        {
            // Disposes the caller's action on exit, so ownership of the action passes to this
            // method.
            using (action)
            {
                bool result = await ValidateUpdaterImageAsync();
                if (result)
                    result = await BackupUpdaterImageAsync();

                action?.Complete(result);
                return result;
            }
        }



        #endregion updater
    }
}
