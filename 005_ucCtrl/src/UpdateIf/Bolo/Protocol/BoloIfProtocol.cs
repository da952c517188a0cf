/*
 * Drives the device's application flash over the ucCtrl request/answer channel. Each command
 * method builds a request from a one-byte code through the subclass's GetCmd, writes its
 * arguments, and awaits the answer. A full flash clears the application signature, writes the
 * image page by page from firstAppPage, rereads and compares the pages, and then sets the
 * signature from 16 bytes at image offset 0x110. The image-level methods take the page size and
 * first application page from a FlashInfo read from the device.
 */
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.UpdateIf.Protocol;
using System.IO;
using System.Threading.Tasks;
using SEE;
using SEE.Extensions;
using System;
using System.Linq;

namespace ucCtrl.UpdateIf.Bolo.Protocol
{
    [Feature(1u)]
    public abstract class BoloIfProtocol : UpdateIfProtocol, IBoloIfProtocol
    {
        #region Constants
        const uint PAGE_SIZE = 0;

        const byte CmdClearAppSignature = 0x14;
        const byte CmdGetFlashInfo = 0x04;
        const byte CmdWriteFlashPage = 0x22;
        const byte CmdReadFlashPage = 0x21;
        const byte CmdAppSignatureSet = 0x13;

        const uint AppSignatureLen = 16;
        const uint AppSignatureOffset = 0x110;

        const byte CmdGetAppVersion = 0x11;
        #endregion

        #region virtual
        public abstract Task<bool> ValidateAsync(ucCtrlProtocol protocol);

        protected abstract IucCtrlCmd GetCmd(byte cmd);
        #endregion

        #region Ctor
        public BoloIfProtocol(ucCtrlProtocol ucCtrlProto, VersionExt version) : base(ucCtrlProto, version)
        {
        }

        #endregion
        public override string Title => "BoloIf";

        #region Public methods
        public Task AppSignatureClearAsync(byte appIdx)
        {
            // The index is the only payload, and the answer's content is not read.
            var cmdClear = new ucCtrlRequest(GetCmd(CmdClearAppSignature));
            cmdClear.Write(appIdx);
            return _ucCtrlProto.GetAnswerAsync(cmdClear);
        }

        public Task AppSignatureSetAsync(byte appIdx, Stream firmware)
        {
            var sig = new byte[AppSignatureLen];
            // The 16 bytes come from the stream's current position, so callers position the stream
            // first, as ValidateApplicationImage does at 0x110.
            firmware.Read(sig, 0, sig.Length);
            return AppSignatureSetAsync(appIdx, sig);
        }

        public Task AppSignatureSetAsync(byte appIdx, byte[] signature)
        {
            var cmdClear = new ucCtrlRequest(GetCmd(CmdAppSignatureSet));
            cmdClear.Write(appIdx);
            cmdClear.Write(signature, 0, signature.Length);
            return _ucCtrlProto.GetAnswerAsync(cmdClear);
        }

        public async Task<FlashInfo> FlashInfoGetAsync()
        {
            // The answer is read in this exact order, six 16-bit fields and then the 32-bit flash
            // start address, so this order must match the device reply.
            var reader = (BinaryReader)await _ucCtrlProto.GetAnswerAsync(GetCmd(CmdGetFlashInfo));
            return new FlashInfo()
            {
                pageSize = reader.ReadUInt16(),
                pageCount = reader.ReadUInt16(),
                firstCfgPage = reader.ReadUInt16(),
                cfgPageCount = reader.ReadUInt16(),
                firstAppPage = reader.ReadUInt16(),
                appPageCount = reader.ReadUInt16(),
                flashStartAddr = reader.ReadUInt32()
            };
        }

        public Task PageWriteAsync(Stream firmware, FlashInfo info, ushort pageNr)
        {
            // A short read is padded with 0xFF to a full page. For example, a 300-byte image with
            // 256-byte pages sends 256 bytes, then 44 bytes followed by 212 bytes of 0xFF.
            var data = new byte[info.pageSize];
            try
            {
                var len = firmware.Read(data, 0, data.Length);
                for (; len < info.pageSize; len++)
                    data[len] = 0xff;
            }
            catch
            {
                throw;
            }

            return PageWriteAsync(data, pageNr);
        }

        public Task PageWriteAsync(byte[] data, ushort pageNr)
        {
            var cmdPageWrite = new ucCtrlRequest(GetCmd(CmdWriteFlashPage));
            // Request layout: the page number first, then the whole page of data.
            cmdPageWrite.Write(pageNr);
            cmdPageWrite.Write(data, 0, data.Length);
            return _ucCtrlProto.GetAnswerAsync(cmdPageWrite);
        }

        public async Task<BinaryReader> PageReadAsync(ushort pageNr)
        {
            var cmdPageRead = new ucCtrlRequest(GetCmd(CmdReadFlashPage));
            cmdPageRead.Write(pageNr);
            return (BinaryReader)await _ucCtrlProto.GetAnswerAsync(cmdPageRead);
        }

        public async Task FlashApplication(byte appIdx, Stream firmware, IActionGroup actionGroup = null)
        {
            var info = await FlashInfoGetAsync();

            await FlashApplication(appIdx, info, firmware, actionGroup);
        }

        public async Task FlashApplication(byte appIdx, string firmwarePath, IActionGroup actionGroup = null)
        {
            var info = await FlashInfoGetAsync();

            // The image stream is disposed once flashing ends or throws.
            using (var image = Data.FirmwareFactory.GetFirmware(firmwarePath))
            {
                await FlashApplication(appIdx, image, actionGroup);
            }
        }

        public async Task WriteApplicationImage(byte appIdx, FlashInfo info, Stream image, IAction action = null)
        {
            var imgSize = (uint)image.Length;
            var pageNr = info.firstAppPage;
            // This value only sizes the progress action; the loop below runs until the stream is
            // exhausted, so a trailing partial page is still written.
            var pageCount = info.GetPageCount(imgSize);

            using (var flashAction = action?.AddProgressAction("Write Image", "Blocks", pageCount))
            {
                // The signature is cleared before any page is written. ValidateApplicationImage
                // sets it again only after the write and the verify.
                await AppSignatureClearAsync(appIdx);

                // Writing starts at the stream's current position, not at 0, and page numbers
                // climb from firstAppPage.
                while (image.Position < image.Length)
                {
                    await PageWriteAsync(image, info, pageNr);
                    pageNr++;

                    flashAction?.Report(1);
                }
            }
        }

        public async Task VerifyApplicationImage(byte appIdx, FlashInfo info, Stream image, IAction action = null)
        {
            var imgSize = (uint)image.Length;
            var pageNr = info.firstAppPage;
            var pageCount = info.GetPageCount(imgSize);

            using (var verifyAction = action?.AddProgressAction("Write Image", "Blocks", pageCount))
            {
                // Only whole pages are compared, because GetPageCount floors; for example, 600
                // bytes with 256-byte pages checks firstAppPage and firstAppPage + 1.
                for (pageNr = info.firstAppPage; pageNr < pageCount + info.firstAppPage; pageNr++)
                {
                    var reader = await PageReadAsync(pageNr);

                    // The compare length is whatever the device returned for the page, and the
                    // same number of image bytes is read.
                    var dataFlash = reader.ReadBytes();
                    var dataImage = new byte[dataFlash.Length];
                    image.Read(dataImage, 0, dataImage.Length);

                    if (!dataImage.SequenceEqual(dataFlash))
                        throw new Exception(string.Format("Page missmatch at page {0}", pageNr));

                    verifyAction?.Report(1);
                }
            }
        }

        public async Task ValidateApplicationImage(byte appIdx, FlashInfo info, Stream image, IAction action = null)
        {
            using (var signatureAction = action?.AddAction("Verify Image"))
            {
                // The signature comes from image offset 0x110, whatever the stream's position was
                // before.
                image.Position = AppSignatureOffset;
                await AppSignatureSetAsync(appIdx, image);
            }
        }

        public async Task FlashApplication(byte appIdx, FlashInfo info, Stream firmware, IActionGroup actionGroup = null)
        {
            // This value is only used for progress totals.
            var pageCount = (uint)firmware.Length / info.pageSize;

            IActionGroup grpAction = null;
            IProgressAction flashAction = null;
            IProgressAction verifyAction = null;
            IAction signatureAction = null;

            // Without a group, all four actions stay null and the steps run with no progress
            // reporting.
            if (actionGroup != null)
            {
                grpAction = actionGroup.AddGroupAction("Flash Firmware");
                flashAction = grpAction.AddProgressAction("write image", "Blocks", pageCount);
                verifyAction = grpAction.AddProgressAction("verify image", "Blocks", pageCount);
                signatureAction = grpAction.AddAction("write signature");
            }

            // Write Image
            await WriteApplicationImage(appIdx, info, firmware, flashAction);

            // Verify Image
            firmware.Position = 0;
            // Writing left the stream at its end, and the rewind before this call makes verify
            // reread from offset 0.
            await VerifyApplicationImage(appIdx, info, firmware, verifyAction);
            verifyAction?.Complete();

            //Validate Application
            await ValidateApplicationImage(appIdx, info, firmware, signatureAction);
        }


        /// <summary>
        /// Retrieves the Application Version
        /// </summary>
        public async override Task<VersionExt> GetAppVersionAsync()
        {
            using (var req = new ucCtrlRequest(GetCmd(CmdGetAppVersion)))
            {
                // The callback parses the answer body as a VersionExt.
                return await _ucCtrlProto.GetAnswerAsync<VersionExt>(req, (reader) =>
                {
                    return reader.ReadVersionExt();
                });
            }
        }
        #endregion Public methods
    }
}
