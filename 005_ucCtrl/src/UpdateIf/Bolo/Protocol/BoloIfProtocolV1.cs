/*
 * Version 1 of the Bolo update protocol. It accepts only V1 ucCtrl connections with a compatible
 * ZALLELOR-BOLO version and wraps command codes in V1 commands. The four generic image entry
 * points accept only application images and throw InvalidImageException for other types. The
 * BoloIfImage steps each wrap image.Data in a new MemoryStream, target application index 0, and
 * fill the image's FlashInfo from the device when it is missing.
 */
using ucCtrl.ucCtrl.Protocol;
using System.Threading.Tasks;
using ucCtrl.ucCtrl.V1.Protocol;
using ucCtrl.UpdaterIf.BoloIf.Data;
using System.IO;
using ucCtrl.UpdaterIf.Data;
using SEE;

namespace ucCtrl.UpdateIf.Bolo.Protocol
{
    public class BoloIfProtocolV1 : BoloIfProtocol
    {
        public static readonly VersionExt Proto_Version = new VersionExt("ZALLELOR-BOLO", 2, 0, 0, "\0\0\0\0");

        #region Constants
        /// <summary>
        /// This value is public and static, and every instance returns it as ModuleID.
        /// </summary>
        public static uint Module = 0x03;

        /// <summary>
        /// Fixed layout of 2048 pages of 256 bytes. Config pages 90 and 91 sit just before the
        /// application area, and 92 + 1956 = 2048, so the application area runs to the last page.
        /// </summary>
        const ushort UDS_AT__PAGE_SIZE = 256;
        const ushort UDS_AT__PAGE_COUNT = 2048;
        const ushort UDS_AT__FIRST_CFG_PAGE = 90;
        const ushort UDS_AT__CFG_PAGE_COUNT = 2;
        const ushort UDS_AT__FIRST_APP_PAGE = 92;
        const ushort UDS_AT__APP_PAGE_COUNT = 1956;
        const uint FLASH_ADDR_OFFS = 0x080000;
        #endregion Constants

        #region Ctor
        internal BoloIfProtocolV1(ucCtrlProtocol ucCtrlProto, VersionExt version) : base(ucCtrlProto, version)
        {
        }

        #endregion Ctor
        public override uint ModuleID => Module;
        /// <summary>
        /// Accepts only V1 transport connections whose version is compatible with the ZALLELOR-BOLO
        /// identity.
        /// </summary>
        public static bool IsValid(ucCtrlProtocol protocol)
        {
            if(protocol is ucCtrlProtocolV1)
            {
                if (new VersionExt("ZALLELOR-BOLO", 0, 0, 0, "\0\0\0\0").CheckCompatibility(protocol.Version, true, false, true))
                    return true;
            }
            return false;
        }

        public override Task<bool> ValidateAsync(ucCtrlProtocol protocol)
        {
            return Task.FromResult(IsValid(protocol));
        }

        #region Public Methods
        /// <summary>
        /// Returns the constant layout above without asking the device, whereas CheckImageInfo
        /// below queries the device.
        /// </summary>
        static public FlashInfo GetFlashInfo() {
            return new FlashInfo()
            {
                pageSize = UDS_AT__PAGE_SIZE,
                pageCount = UDS_AT__PAGE_COUNT,
                firstCfgPage = UDS_AT__FIRST_CFG_PAGE,
                cfgPageCount = UDS_AT__CFG_PAGE_COUNT,
                firstAppPage = UDS_AT__FIRST_APP_PAGE,
                appPageCount = UDS_AT__APP_PAGE_COUNT,
                flashStartAddr = FLASH_ADDR_OFFS
            };
        }

        protected override IucCtrlCmd GetCmd(byte cmd) => new ucCtrlCmdV1(cmd);

        /// <summary>
        /// For application images this calls WriteVerifyApplicationAsync, which throws
        /// NotSupportedException in this class.
        /// </summary>
        public override Task<bool> WriteVerifyImageAsync(IImage image, IAction action = null)
        {
            if (image.Type == FirmwareType.Application)
                return WriteVerifyApplicationAsync(image, action);
            else
                throw new InvalidImageException(string.Format("Invalid image type {0}", image.Type));
        }

        public override Task<bool> WriteImageAsync(IImage image, IAction action = null)
        {
            if (image.Type == FirmwareType.Application)
                return WriteApplicationAsync(image, action);
            else
                throw new InvalidImageException(string.Format("Invalid image type {0}", image.Type));
        }

        public override Task<bool> VerifyImageAsync(IImage image, IAction action = null)
        {
            if (image.Type == FirmwareType.Application)
                return VerifyApplicationAsync(image, action);
            else
                throw new InvalidImageException(string.Format("Invalid image type {0}", image.Type));

        }

        public override Task<bool> ValidateImageAsync(IImage image, IAction action = null)
        {
            if (image.Type == FirmwareType.Application)
                return ValidateApplicationAsync(image, action);
            else
                throw new InvalidImageException(string.Format("Invalid image type {0}", image.Type));

        }

        public override Task<bool> WriteVerifyApplicationAsync(IImage image, IAction action = null)
        {
            throw new System.NotSupportedException();
        }

        public override Task<bool> WriteApplicationAsync(IImage image, IAction action = null)
        {
            // The as cast selects the BoloIfImage overload below.
            return WriteApplicationAsync(image as BoloIfImage, action);
        }

        public override Task<bool> VerifyApplicationAsync(IImage image, IAction action = null)
        {
            return VerifyApplicationAsync(image as BoloIfImage, action);
        }

        public override Task<bool> ValidateApplicationAsync(IImage image, IAction action = null)
        {
            return ValidateApplicationAsync(image as BoloIfImage, action);
        }

        /// <summary>
        /// A device request is sent only while the image has no FlashInfo, and the answer is then
        /// stored on the image for the later steps.
        /// </summary>
        private async Task CheckImageInfo(BoloIfImage image)
        {
            if (image.FlashInfo == null)
                image.FlashInfo = await FlashInfoGetAsync();
        }

        public async Task<bool> WriteApplicationAsync(BoloIfImage image, IAction action = null)
        {
            await CheckImageInfo(image);
            // A fresh stream starts at position 0, so each step reads the image from its
            // beginning.
            using (var mStream = new MemoryStream(image.Data))
            {
                await WriteApplicationImage(0, image.FlashInfo, mStream, action);
                // Returns true once all pages have been sent without an exception; the device
                // answers are not inspected.
                return true;
            }
        }

        public async Task<bool> VerifyApplicationAsync(BoloIfImage image, IAction action = null)
        {
            await CheckImageInfo(image);

            try
            {
                using (var mStream = new MemoryStream(image.Data))
                {
                    await VerifyApplicationImage(0, image.FlashInfo, mStream, action);
                }
            }
            catch (System.Exception e)
            {
                // Only a page comparison failure, recognised by the message prefix from
                // VerifyApplicationImage, becomes false; other errors propagate.
                if (e.Message.StartsWith("Page missmatch at page"))
                    return false;
                throw;
            }
            return true;
        }

        public async Task<bool> ValidateApplicationAsync(BoloIfImage image, IAction action = null)
        {
            await CheckImageInfo(image);
            using (var mStream = new MemoryStream(image.Data))
            {
                // Sets the signature from bytes 0x110 through 0x11F of image.Data.
                await ValidateApplicationImage(0, image.FlashInfo, mStream, action);
            }
            return true;
        }
        #endregion Public Methods
    }
}
