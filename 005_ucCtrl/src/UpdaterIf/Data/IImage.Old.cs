using ucCtrl.control;


namespace ucCtrl.UpdaterIf.Data
{
    /// <summary>
    /// Members take values in order, so Undef is 0, Application 1 and Bootloader 2.
    /// </summary>
    public enum FirmwareType : byte
    {
        Undef,
        Application,
        Bootloader
    }
    /// <summary>
    /// Interface to a firmware image.
    /// </summary>
    public interface IImage
    {
        /// <summary>
        /// Gets the firmware type.
        /// </summary>
        FirmwareType Type { get; }
    }
}
