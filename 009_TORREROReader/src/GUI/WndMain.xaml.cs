/*
 * Runs the reader's main window around one shared AppData, which is also the DataContext, so
 * bindings and command handlers see the same state. On load it hooks window messages and connects
 * the first device found on a USB carrier; each device-change message checks that device again and
 * looks for a new one when it is no longer valid. Routed commands are split in two: the Can*
 * handlers only read AppData flags, and the Exe* handlers act on Data.Device. Print and save
 * commands read the device afresh through MakeReport each time they run.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using AldaDor.Print;
using Microsoft.Win32;
using RalleRex;
using RalleRex.Carrier;
using RalleRex.Data;
using RalleRex.IO;
using TORREROReader.DAT;
using TORREROReader.Properties;
using ZALLELOR.GUI;
using static RalleRex.Data.Handles;

namespace TORREROReader.GUI
{
    /// <summary>
    /// The reader's main window: it finds the connected device, shows it and runs the commands on
    /// it, each enabled as the licence and the device state allow (AppData's Can* flags).
    /// </summary>
    public partial class WndMain : MainWnd
    {
        /// <summary>
        /// The Windows message id for devices being added or removed; OnDeviceChange reacts to no
        /// other message.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;

        internal AppData Data { get; } = new AppData();

        public WndMain()
        {
            InitializeComponent();
            DataContext = Data;
            // The position is read from the same registry key that OnClosing saves it under.
            RestoreLastWindowPos(AppResources.szRegKeyConfig);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Data.RefreshRights(this);
            // The hook is added only when HwndSrc exists; without it no device change is seen, and
            // only the device found at load is used.
            HwndSrc?.AddHook(OnDeviceChange);
            ConnectDevice();
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SafeLastWindowPos(AppResources.szRegKeyConfig);
            // Data.Device is null when no device was ever connected, hence the null-conditional
            // call.
            Data.Device?.Close();
        }

        /// <summary>A device arrived or left: the device is checked again, or a new one is taken.</summary>
        private IntPtr OnDeviceChange(IntPtr hWnd, int nMsg, IntPtr wParam, IntPtr lParam, ref bool bHandled)
        {
            if (nMsg == WM_DEVICECHANGE)
            {
                // RefreshDevice runs first so that IsDeviceValid is current before the test below
                // decides whether to connect again.
                Data.RefreshDevice();
                if (!Data.IsDeviceValid)
                    ConnectDevice();
                // The device state changed outside command routing, so WPF is told to ask every
                // CanExecute handler again.
                CommandManager.InvalidateRequerySuggested();
            }
            // bHandled is left false, so the message still reaches the window's other handlers.
            return IntPtr.Zero;
        }

        /// <summary>Opens the first connected device and shows its infos, pages and records.</summary>
        private void ConnectDevice()
        {
            // Only USB carriers are taken, and only the first one; with none, the method returns
            // and Data keeps its previous device.
            var oCarrier = UdsDevice.CreateCarrierCollection().OfType<UsbCarrier>().FirstOrDefault();
            if (oCarrier == null)
                return;
            var oDevice = new UdsDevice(oCarrier);
            if (!oDevice.Open())
                return;
            // The old device is closed only after the new one has opened, so a failed Open leaves
            // the current device in place.
            Data.Device?.Close();
            Data.Device = oDevice;
            Data.IsDeviceValid = true;
            oDevice.GetStringGroups();
            Data.FixInfos = new[] { IDs.SerialNo, IDs.DeviceType, IDs.FWVersion, IDs.CurrentDate, IDs.CurrentTime, IDs.Mileage, IDs.LicensePlate, IDs.VehicleIdentNumber };
            var oPages = new DirectPageList();
            // The pages of all groups are flattened into one list, keeping group order and page
            // order.
            foreach (DirectPage oPage in oDevice.GetDirectPages().SelectMany(g => g.Pages))
                oPages.Add(oPage);
            Data.DirectPages = oPages;
            ShowRecords();
        }

        private void ShowRecords()
        {
            // Both lists are emptied first so that a repeated call does not add duplicates.
            Data.Groups.Clear();
            Data.Records.Clear();
            foreach (Record oRecord in Data.Device.GetRecordInfos())
            {
                // A group is created the first time its name appears, so each name occurs once, in
                // order of first use; records in groups A, B, A give groups A and B and three
                // record wrappers, two of them pointing to A.
                GroupWrapper oGroup = Data.Groups.FirstOrDefault(g => g.GroupName == oRecord.GroupName);
                if (oGroup == null)
                    Data.Groups.Add(oGroup = new GroupWrapper(oRecord.GroupName));
                Data.Records.Add(new RecordWrapper(oGroup, oRecord));
            }
        }

        /// <summary>
        /// Shows the records as the device now reports them: a read is merged into the cached
        /// list, which keeps the record objects it already holds, so that list is emptied first.
        /// </summary>
        private void ReloadRecords()
        {
            Data.Device.Records.Clear();
            Data.Device.ReadRecordInfos();
            ShowRecords();
        }

        private DeviceReport MakeReport()
        {
            // The settings with their properties and values, read as PriWriter reads them.
            SettingList oSettings = Data.Device.ReadSettingList();
            // The values are filled into the flat list before ListToTree nests it for the report.
            Data.Device.ReadValues(oSettings);
            return new DeviceReport
            {
                Device = Data.Device,
                Sections = ReportSections.StringInfos | ReportSections.Records | ReportSections.Statistics | ReportSections.Settings,
                Records = Data.Device.GetRecordInfos(),
                Statistics = Data.Device.GetStatisticInfos(),
                Setting = Setting.ListToTree(oSettings),
                IsSettingRecursive = true,
                SerialNumber = Data.Device.SerialNumber,
                FWVersion = Data.Device.GetFirmwareVersionString(),
                FWTime = Data.Device.GetFirmwareTime(),
            };
        }

        private string AskSavePath(string szFileName, string szFilter)
        {
            var oDialog = new SaveFileDialog { FileName = szFileName, Filter = szFilter };
            // ShowDialog returns a nullable bool; both false and null count as a cancel and give
            // null.
            return oDialog.ShowDialog(this) == true ? oDialog.FileName : null;
        }

        private bool Confirm(string szQuestion)
        {
            return MsgBoxCenter.Show(this, szQuestion, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private void Erase(Memory.ContentTypes eContent, string szQuestion)
        {
            // EraseData runs only after a Yes, and the list is rebuilt only when the erase reports
            // success.
            if (Confirm(szQuestion) && Data.Device.EraseData(eContent))
                ShowRecords();
        }

        #region can execute

        /// <summary>
        /// Each Can* handler only copies an AppData flag; the flags are queried again after
        /// InvalidateRequerySuggested.
        /// </summary>
        private void CanDeviceOpen(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.IsDeviceOpen;
        private void CanEraseAll(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.CanEraseMemory;
        private void CanEraseRecord(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.CanEraseRecords;
        private void CanEraseStatistic(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.CanEraseStatistics;
        private void CanEraseLongTermLog(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.CanEraseLongTermLog;
        private void CanAllRecordsDown(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.CanRecordsDowngreate;

        #endregion

        #region execute

        /// <summary>
        /// Opens WndTestSelect modally on the same AppData.
        /// </summary>
        private void ExeDirectPage(object sender, ExecutedRoutedEventArgs e)
        {
            new WndTestSelect(Data) { Owner = this }.ShowDialog();
        }

        private void ExeXpsPreView(object sender, ExecutedRoutedEventArgs e) => MakeReport().PreView(this);

        /// <summary>
        /// Prints without a dialog, straight to the local default print queue.
        /// </summary>
        private void ExeXpsDefault(object sender, ExecutedRoutedEventArgs e) => MakeReport().PrintToDefaultPrinter(LocalPrintServer.GetDefaultPrintQueue());

        private void ExeXpsPrint(object sender, ExecutedRoutedEventArgs e)
        {
            var oDialog = new PrintDialog();
            // The report is built only after the dialog is confirmed, so a cancel reads nothing
            // from the device.
            if (oDialog.ShowDialog() == true)
                MakeReport().PrintWithSelectDialog(oDialog);
        }

        private void ExeXpsSave(object sender, ExecutedRoutedEventArgs e)
        {
            string szPath = AskSavePath(Data.Device.CreateDefaultFileName() + ".xps", "XPS|*.xps");
            if (szPath != null)
                MakeReport().XpsSave(szPath);
        }

        private void ExeToPriFile(object sender, ExecutedRoutedEventArgs e)
        {
            // The info window is disposed when this block ends; its Reviser field is filled
            // beforehand from the saved name.
            using (var oInfoWnd = new PriInfoWnd(Data.Device) { Owner = this })
            {
                oInfoWnd.Info.Reviser = Data.NameOfReviser;
                if (oInfoWnd.ShowDialog() != true)
                    return;
                // An empty configured directory falls back to My Documents.
                string szDirectory = Data.PriFileDirectory.Length > 0 ? Data.PriFileDirectory : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string szPath = Path.Combine(szDirectory, Data.Device.CreateDefaultFileName() + ".pri");
                Exception[] aErrors;
                // FileMode.Create replaces an existing file of the same name.
                using (var oStream = new FileStream(szPath, FileMode.Create))
                    aErrors = new PriWriter(oStream).Write(Data.Device, oInfoWnd.Info);
                // The writer returns its errors instead of throwing; they are shown one per line,
                // with the file path as caption.
                if (aErrors.Length > 0)
                    MsgBoxCenter.Show(this, string.Join(Environment.NewLine, aErrors.Select(x => x.Message)), szPath);
            }
        }

        private void ExeSaveLongTermLog(object sender, ExecutedRoutedEventArgs e)
        {
            string szPath = AskSavePath(Data.Device.CreateDefaultFileName() + ".ltl", "LTL|*.ltl");
            if (szPath == null)
                return;
            int nIndex = 0;
            foreach (LongTermLog oLog in Data.Device.ReadLongTermLogInfos())
            {
                // A log whose data cannot be read is skipped and uses up no file number.
                if (!Data.Device.ReadLongTermLogData(oLog))
                    continue;
                // The post-increment sets the names: the first written log takes the chosen path
                // x.ltl; at the second, nIndex goes from 1 to 2 and the name is x_2.ltl; the third
                // is x_3.ltl. ChangeExtension with null strips the extension first.
                string szFile = nIndex++ == 0 ? szPath : Path.ChangeExtension(szPath, null) + "_" + nIndex + ".ltl";
                Exception[] aErrors;
                using (var oStream = new FileStream(szFile, FileMode.Create))
                    aErrors = new LtlWriter(oStream).Write(Data.Device, oLog, LtlWriter.DefaultOption);
                if (aErrors.Length > 0)
                    MsgBoxCenter.Show(this, string.Join(Environment.NewLine, aErrors.Select(x => x.Message)), szFile);
            }
        }

        private void ExeEraseAll(object sender, ExecutedRoutedEventArgs e) => Erase(Memory.ContentTypes.All, "Den ganzen Speicher löschen?");
        private void ExeEraseRecord(object sender, ExecutedRoutedEventArgs e) => Erase(Memory.ContentTypes.Record, "Alle Aufzeichnungen löschen?");
        private void ExeEraseStatistic(object sender, ExecutedRoutedEventArgs e) => Erase(Memory.ContentTypes.Statistic, "Die Statistik löschen?");
        private void ExeEraseLongTermLog(object sender, ExecutedRoutedEventArgs e) => Erase(Memory.ContentTypes.LongTermLog, "Das Langzeitprotokoll löschen?");

        /// <summary>
        /// The records are read again after the change so the list shows the state the device now
        /// reports.
        /// </summary>
        private void ExeAllRecordsNotified(object sender, ExecutedRoutedEventArgs e)
        {
            Data.Device.SetRecordsNotified();
            ReloadRecords();
        }

        private void ExeAllRecordsDown(object sender, ExecutedRoutedEventArgs e)
        {
            Data.Device.SetRecordsDown();
            ReloadRecords();
        }

        private void ExeBinFileSave(object sender, ExecutedRoutedEventArgs e)
        {
            // Same fallback as the PRI export: an empty backup directory means My Documents.
            string szDirectory = Data.BackupDirectory.Length > 0 ? Data.BackupDirectory : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            foreach (BinFile oFile in Data.Device.ReadFileInfos())
            {
                if (Data.Device.ReadFileData(oFile))
                    File.WriteAllBytes(Path.Combine(szDirectory, string.Format("{0}_{1:X8}.bin", Data.Device.SerialNumber, oFile.Handle)), oFile.RawData);
            }
        }

        private void ExeBinFileRead(object sender, ExecutedRoutedEventArgs e)
        {
            var oDialog = new OpenFileDialog { Multiselect = true };
            if (oDialog.ShowDialog(this) != true)
                return;
            // ToArray forces the lazy Where, so every selected file is offered to the device here;
            // only the names it refused are kept.
            string[] aRefused = oDialog.FileNames.Where(szFile => !Data.Device.AddFile(new BinFile(new FileStream(szFile, FileMode.Open, FileAccess.Read)))).ToArray();
            if (aRefused.Length > 0)
                MsgBoxCenter.Show(this, "Das Gerät hat diese Dateien nicht übernommen:" + Environment.NewLine + string.Join(Environment.NewLine, aRefused), Title);
        }

        private void ExeFilesDelete(object sender, ExecutedRoutedEventArgs e)
        {
            if (!Confirm("Alle Dateien im Gerät löschen?"))
                return;
            // ToList takes a copy of the file infos first, so the deletes run over a fixed list.
            foreach (BinFile oFile in Data.Device.ReadFileInfos().ToList())
                Data.Device.DelFile(oFile.Handle);
        }

        #endregion
    }
}
