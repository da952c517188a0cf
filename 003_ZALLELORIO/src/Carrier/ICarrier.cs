namespace ZALLELOR.IO.Carrier
{
    /// <summary>
    /// A byte channel to a device (COM port, FTDI, LAN).
    /// </summary>
    public interface ICarrier
    {
        /// <summary>True when both carriers lead to the same port.</summary>
        bool Equally(ICarrier iCarrier);
        bool IsOpen { get; }
        bool Open();
        void Close();
        bool Write(byte[] aData);
        /// <summary>The bytes received since the last call; empty, never null.</summary>
        byte[] Read();
    }
}
