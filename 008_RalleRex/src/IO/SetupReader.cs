using System.IO;
using RalleRex.Data.Setup;
using RalleRex.Strings;

namespace RalleRex.IO
{
    /// <summary>
    /// A class for reading a ZallelorSetup device file
    /// </summary>
    public sealed class SetupReader : SectorReader
    {
        #region Construction

        /// <summary>
        /// SetupReader constructor
        /// </summary>
        /// <param name="oStream">A reference to a read only file stream</param>
        public SetupReader(Stream oStream) : base(oStream)
        {
        }

        /// <summary>
        /// SetupReader constructor
        /// </summary>
        /// <param name="szFileName">The name of file to read and parse</param>
        public SetupReader(string szFileName) : this(new FileStream(szFileName, FileMode.Open, FileAccess.Read))
        {
        }
        #endregion
        #region Methods
        /// <summary>
        /// Reads the setup from the stream
        /// </summary>
        public Setup ReadSetup()
        {
            // Each range has equal bounds, so only these two exact versions pass: a configuration
            // file or a setup file.
            if ((!FileVersion.IsInRange("PSTUDSAT 1.0.0 CFG", "PSTUDSAT 1.0.0 CFG")) && (!FileVersion.IsInRange("PSTUDSAT 1.0.0 SUP", "PSTUDSAT 1.0.0 SUP")))
            {
                throw new InvalidDataException(string.Format(IOError.SupFileVersion, FileVersion));
            }

            // Running out of data can surface as an EndOfStreamException or as a null sector; both
            // mean no Setup sector exists, so both return null.
            try
            {
                Sector oSector;
                // go into a loop
                do
                {
                    // Sectors of any other type are skipped; the first Setup sector wins.
                    oSector = ReadSector();  // Get the next Sector
                    if (oSector == null)
                        return null;
                } while (oSector.Header.SectorType != Sector.Types.Setup);
                // build the setup from the sector
                return oSector.LogicalToSetup();
            }
            catch (EndOfStreamException)
            {
                // Reached the end of the file without finding a Setup Sector
            }
            return null;
        }
        #endregion
    }
}
