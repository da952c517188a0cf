/*
 * Declares the firmware types as explicit byte values, which FirmwareInfo casts from the low byte
 * of its flag word. Also declares what a parsed image exposes and the factory that turns a stream
 * into one.
 */
using System;
using System.IO;

using SEE;
using ucCtrl.control;

namespace ucCtrl.UpdaterIf.Data
{
    public enum FirmwareType : byte
    {
        Invalid         = 0x00,
        Application     = 0x01,
        Bootloader      = 0x02,
        Updater         = 0x03
    }

    public interface IImage
    {
        string Device { get; }
        string Name { get; }
        FirmwareType  Type { get; }
        VersionExt Version { get; }
        IBrand Brand { get; }
        uint Size { get; }
    }

    public interface IImageFactory
    {
        /// <summary>
        /// Contract as ImageFactoryProvider uses it: a null result means this factory does not
        /// recognize the data, and the next registered factory is tried.
        /// </summary>
        IImage ParseBinary(Stream stream);
    }
}
