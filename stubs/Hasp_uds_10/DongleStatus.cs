// Stand-in for the HASP licence key (Hasp_uds_10), a device that can't be had here.
// It always answers "no key": a status other than 0 and serial number 0. It never grants and never throws.
namespace Hasp_uds_10
{
    public class DongleStatus
    {
        /// <summary>HASP status of the last read; 0 would mean a key answered.</summary>
        public int status { get; } = 7;

        public string SerialNo { get; } = "0";

        public DongleStatus( int feature )
        {
        }
    }
}
