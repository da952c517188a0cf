/*
 * Mirrors the device's file memory as a zip archive in a temp folder. LoadMemoryData reads the
 * first file sector from the device, writes it as memory.zip and extracts it into a memory folder
 * with a setups subfolder. InsertSetup adds setup files there, and SaveMemoryData zips the folder
 * and writes it back with read-back verification. MakeImage and RestoreImage copy that zip to and
 * from an external file. The locking methods share one Mutex with a one-second wait and do nothing
 * when it isn't obtained.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using ZALLELOR.Exceptions;
using RalleRex.IO;

namespace RalleRex.Data
{
    public class DeviceMemory
    {
        #region Root directory

        public delegate void ErrorDelegate(Exception oException);

        public delegate void LoadedDelegate();

        public bool IsLoaded { get; private set; }

        private UdsDevice Device { get; set; }

        /// <summary>
        /// Lists every file in the setups folder, not only .UdsSetup files; returns an empty array
        /// when the folder doesn't exist yet.
        /// </summary>
        public string[] SetupFiles
        {
            get
            {
                if (!Directory.Exists(SetupDirectory))
                    return new string[0];

                return Directory.GetFiles(SetupDirectory);
            }
        }

        /// <summary>
        /// Base for all other paths: the archive is this folder plus memory.zip, and the extracted
        /// tree is this folder plus memory. Changing it after a load points later calls at a
        /// different tree.
        /// </summary>
        public string TempDirectory = Path.GetTempPath() + @"ZALLELOR\TORRERO-Device\";

        private string ZipFile
        {
            get { return TempDirectory + "memory.zip"; }
        }

        private string RootDirectory
        {
            get { return TempDirectory + @"memory\"; }
        }

        private string SetupExtension
        {
            get { return "UdsSetup"; }
        }

        private string SetupDirectory
        {
            get { return RootDirectory + @"setups\"; }
        }

        private string InfoFile
        {
            get { return RootDirectory + "info.txt"; }
        }

        #endregion

        /// <summary>
        /// System.Threading.Mutex is re-entrant for its owning thread, which lets LoadMemoryData
        /// call PrepareTempDirectory, and MakeImage call LoadMemoryData, while the mutex is already
        /// held.
        /// </summary>
        private readonly Mutex Mutex = new Mutex();

        public DeviceMemory(UdsDevice oUdsDevice)
        {
            Device = oUdsDevice;
        }

        private LoadedDelegate Loaded;
        private ErrorDelegate Error;

        /// <summary>
        /// The callbacks are assigned on the worker thread just before loading and remain set
        /// afterwards, so RestoreImage and later synchronous loads also fire them.
        /// </summary>
        public void LoadMemoryDataASync(LoadedDelegate farLoaded, ErrorDelegate farError)
        {
            new Thread(() =>
            {
                Loaded = farLoaded;
                Error = farError;
                LoadMemoryData();
            }).Start();
        }

        /// <summary>
        /// Empties the temp folder item by item, so one locked file or folder does not stop the
        /// rest from being deleted; creates the folder when it is missing. Other errors go to
        /// Error.
        /// </summary>
        private void PrepareTempDirectory()
        {
            if (Mutex.WaitOne(1000))
            {
                try
                {
                    if (Directory.Exists(TempDirectory))
                    {
                        foreach (var sFile in Directory.GetFiles(TempDirectory))
                            try
                            {
                                File.Delete(sFile);
                            }
                            catch
                            {
                                // ignored
                            }

                        foreach (var sDir in Directory.GetDirectories(TempDirectory))
                            try
                            {
                                Directory.Delete(sDir, true);
                            }
                            catch
                            {
                                // ignored
                            }
                    }
                    else
                    {
                        Directory.CreateDirectory(TempDirectory);
                    }
                }
                catch (Exception oException)
                {
                    Error?.Invoke(oException);
                }
                finally
                {
                    Mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Returns true once the temp tree exists, even when the device held no file sector and
        /// nothing was extracted. Exceptions are reported through Error instead of being thrown,
        /// and they leave IsLoaded false.
        /// </summary>
        public bool LoadMemoryData()
        {
            IsLoaded = false;
            if (Mutex.WaitOne(1000))
            {
                try
                {
                    PrepareTempDirectory();

                    // Extraction runs only after PrepareTempDirectory has emptied the tree, since
                    // ExtractToDirectory fails on files that already exist.
                    if (LoadDeviceMemoryToFile(ZipFile))
                        System.IO.Compression.ZipFile.ExtractToDirectory(ZipFile, RootDirectory);

                    if (!Directory.Exists(RootDirectory))
                        Directory.CreateDirectory(RootDirectory);

                    if (!Directory.Exists(SetupDirectory))
                        Directory.CreateDirectory(SetupDirectory);

                    IsLoaded = true;

                    Loaded?.Invoke();
                }
                catch (Exception oException)
                {
                    Error?.Invoke(oException);
                }
                finally
                {
                    Mutex.ReleaseMutex();
                }
            }

            return IsLoaded;
        }

        /// <summary>
        /// Stamps info.txt with the current time, replaces memory.zip with a fresh archive of the
        /// memory folder and writes it to the device. Unlike loading, exceptions propagate to the
        /// caller, including the IOException after five failed writes.
        /// </summary>
        public bool SaveMemoryData()
        {
            var bSaved = false;
            if (Mutex.WaitOne(1000))
            {
                try
                {
                    if (!Directory.Exists(RootDirectory))
                        Directory.CreateDirectory(RootDirectory);

                    using (TextWriter oWriter = File.CreateText(InfoFile))
                    {
                        oWriter.WriteLine(DateTime.Now);
                    }

                    if (File.Exists(ZipFile))
                        File.Delete(ZipFile);

                    System.IO.Compression.ZipFile.CreateFromDirectory(RootDirectory, ZipFile);

                    bSaved = SaveFileToDeviceMemory(ZipFile);
                }
                finally
                {
                    Mutex.ReleaseMutex();
                }
            }

            return bSaved;
        }

        /// <summary>
        /// Erases the device's file area, then empties the local mirror; IsLoaded keeps its
        /// previous value.
        /// </summary>
        public bool ClearMemoryData()
        {
            var bCleared = false;
            if (Mutex.WaitOne(1000))
            {
                try
                {
                    bCleared = Device.EraseData(Memory.ContentTypes.Files);
                    PrepareTempDirectory();
                }
                finally
                {
                    Mutex.ReleaseMutex();
                }
            }

            return bCleared;
        }

        /// <summary>
        /// Only the first sector returned by ReadFileInfos is used; the method returns false when
        /// there is no sector or its data can't be read, and then no file is written.
        /// </summary>
        private bool LoadDeviceMemoryToFile(string szDesFileName)
        {
            if (File.Exists(szDesFileName))
                File.Delete(szDesFileName);

            // The folder is the path minus its file name and keeps the trailing separator, so a
            // path ending in memory.zip yields its containing folder with a backslash at the end.
            var sDir = szDesFileName.Substring(0, szDesFileName.Length - Path.GetFileName(szDesFileName).Length);

            if (!Directory.Exists(sDir))
                Directory.CreateDirectory(sDir);

            var aoSectorInfos = Device.ReadFileInfos(true);
            if (aoSectorInfos.Count <= 0)
                return false;

            var oSectorInfo = aoSectorInfos[0];
            if (!Device.ReadFileData(oSectorInfo))
                return false;

            using (var oStream = new FileStream(szDesFileName, FileMode.Create))
            {
                var oWriter = new BinaryWriter(oStream);
                oWriter.Write(oSectorInfo.RawData);
                return true;
            }
        }

        /// <summary>
        /// Each attempt erases the file area, adds the archive as a BinFile, reads the first sector
        /// back and compares it; the first match returns true. nCount reaches 5 after the fifth
        /// failed attempt, so the exception reports 5.
        /// </summary>
        private bool SaveFileToDeviceMemory(string szSrcFileName)
        {
            var nCount = 0u;
            using (var oStream = new FileStream(szSrcFileName, FileMode.Open))
            {
                var oFile = new BinFile(oStream);
                do
                {
                    if (Device.EraseData(Memory.ContentTypes.Files) &&
                        Device.AddFile(oFile))
                    {
                        var aoSectorInfos = Device.ReadFileInfos(true);
                        if (aoSectorInfos != null && aoSectorInfos.Count > 0)
                        {
                            var oSectorInfo = aoSectorInfos[0];
                            if (Device.ReadFileData(oSectorInfo) &&
                                oFile.IsEqually(oSectorInfo)) return true;
                        }
                    }
                } while (++nCount < 5);
            }

            throw new IOException(string.Format(
                "Es wurde {0} mal versucht die Daten in das Gerät zu schreiben. Alle Versuche sind gescheitert.",
                nCount));
        }

        public void InsertSetup(string szSetupFile)
        {
            var sTitle = Path.GetFileNameWithoutExtension(szSetupFile);
            using (var oStream = new FileStream(szSetupFile, FileMode.Open))
            {
                var oSetup = new SetupReader(oStream).ReadSetup();
                InsertSetup(sTitle, oSetup);
            }
        }

        /// <summary>
        /// Firmware, extensions and configuration data are stripped before the setup is stored.
        /// This writes only to the local setups folder and doesn't take the mutex; the device
        /// receives it with the next SaveMemoryData.
        /// </summary>
        public void InsertSetup(string szSetupTitle, Setup.Setup oSetup)
        {
            oSetup.Options.IsFirmware = false;
            oSetup.FWList.Clear();
            oSetup.Options.IsExtensions = false;
            oSetup.EXList.Clear();
            oSetup.Options.IsConfigData = false;
            oSetup.Settings = null;

            if (!Directory.Exists(SetupDirectory))
                Directory.CreateDirectory(SetupDirectory);
            // For example, title A gives the setups folder plus A.UdsSetup; an existing file with
            // that name is replaced.
            var szFileName = string.Format("{0}{1}.{2}", SetupDirectory, szSetupTitle, SetupExtension);

            if (File.Exists(szFileName)) File.Delete(szFileName);

            // The setup is serialized into memory first, so the file is only created after
            // serialization has finished.
            using (var oStream = new MemoryStream())
            {
                new SetupWriter(oStream).Write(oSetup, new SectorOption
                {
                    ZipType = SectorZips.GZip,
                    CrcType = SectorCrcs.AddByte,
                    CryptType = SectorCrypts.NibbleXOR
                });
                using (var oFile = new FileStream(szFileName, FileMode.Create))
                {
                    var abyData = oStream.ToArray();
                    oFile.Write(abyData, 0, abyData.Length);
                }
            }
        }

        /// <summary>
        /// Loads the memory first if needed and throws when that fails; the read-only attribute is
        /// cleared so that an existing target file can be deleted.
        /// </summary>
        public void MakeImage(string szImageFile)
        {
            if (Mutex.WaitOne(1000))
            {
                try
                {
                    if (!IsLoaded)
                        LoadMemoryData();

                    if (!IsLoaded)
                        throw new NotAvailableExtension(
                            "Die Setupdateien aus dem Gerät konnten nicht gelesen werden.");

                    if (File.Exists(szImageFile))
                    {
                        File.SetAttributes(szImageFile, FileAttributes.Normal);
                        File.Delete(szImageFile);
                    }

                    // When no archive was read from the device, an empty zip is created so that
                    // the copy always has a source.
                    if (!File.Exists(ZipFile))
                        using (System.IO.Compression.ZipFile.Open(ZipFile, ZipArchiveMode.Create))
                        {
                        }

                    File.Copy(ZipFile, szImageFile);
                }
                finally
                {
                    Mutex.ReleaseMutex();
                }
            }
        }

        public void RestoreImage(string szImageFile)
        {
            if (Mutex.WaitOne(1000))
            {
                try
                {
                    if (!File.Exists(szImageFile))
                        throw new FileNotFoundException("Die angegebene Quelldatei wurde nicht gefunden.");

                    PrepareTempDirectory();
                    File.Copy(szImageFile, ZipFile);

                    System.IO.Compression.ZipFile.ExtractToDirectory(ZipFile, RootDirectory);

                    if (!Directory.Exists(RootDirectory))
                        Directory.CreateDirectory(RootDirectory);

                    if (!Directory.Exists(SetupDirectory))
                        Directory.CreateDirectory(SetupDirectory);

                    IsLoaded = true;
                    Loaded?.Invoke();

                    // Only returns after a verified write; a failed write surfaces as the
                    // IOException from SaveFileToDeviceMemory.
                    SaveFileToDeviceMemory(ZipFile);
                }
                finally
                {
                    Mutex.ReleaseMutex();
                }
            }
        }
    }
}
