/*
 * Extracts a settings tree from a sector stream: ReadSetting accepts only three file versions,
 * skips sectors until the first config sector and converts that one, and ReadSettingList flattens
 * the same result into a list.
 */
using System.IO;
using RalleRex.Data;
using RalleRex.Strings;

namespace RalleRex.IO
{
    /// <summary>
    /// 설정파일 리더
    /// </summary>
    public sealed class ConfigReader : SectorReader
    {
        public ConfigReader(Stream oStream) : base(oStream) { }
        /// <summary>
        /// FileMode.Open requires the file to exist and throws FileNotFoundException otherwise.
        /// </summary>
        public ConfigReader(string szFileName) : base(new FileStream(szFileName, FileMode.Open)) { }

        /// <summary>
        /// 설정파일을 읽습니다
        /// </summary>
        /// <returns>설정 목록</returns>
        public SettingList ReadSettingList()
        {
            return Setting.TreeToList(ReadSetting());
        }

        /// <summary>
        /// 설정파일을 읽습니다
        /// </summary>
        /// <returns>설정 트리</returns>
        public Setting ReadSetting()
        {
            // Each range has identical bounds, so only these three exact version strings are
            // accepted.
            if (FileVersion.IsInRange("PSTUDSAT 1.0.0 CFG", "PSTUDSAT 1.0.0 CFG") ||
                FileVersion.IsInRange("PSTUDSAT 1.0.0 PRI", "PSTUDSAT 1.0.0 PRI") ||
                FileVersion.IsInRange("PSTUDSAT 1.0.0 SUP", "PSTUDSAT 1.0.0 SUP"))
            {
                try
                {
                    Sector oSector;
                    do
                    {
                        oSector = ReadSector();
                        // Running out of sectors before any config sector is found yields null.
                        if (oSector == null) return null;
                    }
                    while (oSector.Header.SectorType != Sector.Types.Config);
                    return oSector.LogicalToSetting();
                }
                catch (EndOfStreamException) { }
                return null;
            }
            throw new InvalidDataException(string.Format(IOError.CfgFileVersion, FileVersion));
        }
    }
}
