/*
 * Runs the setup wizard window, keeping all shared state in one AppData object that is also the
 * binding context. Once the window is loaded, it connects the first USB device and watches Windows
 * device-change messages to reconnect it. Loading a setup file fills Data.Pages in sorted order,
 * and ShowPage moves Data.PageIndex and CurrentPage together. Each command has a Can handler that
 * gates it on a loaded setup, a valid device or a licence flag, and an Exe handler that does the
 * work. Each device step reports failure through Succeeded and stops the sequence there.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using RalleRex;
using RalleRex.Bolo;
using RalleRex.Carrier;
using RalleRex.Data;
using RalleRex.Data.Setup;
using RalleRex.IO;
using TORREROSetup.DAT;
using TORREROSetup.Properties;
using ZALLELOR.GUI;

namespace TORREROSetup.GUI
{
    /// <summary>
    /// The setup wizard: it loads a setup file, walks its pages of device properties, writes the
    /// setup into the connected device and asks the final options; firmware, setup run, setup save
    /// and config import as the licence allows (AppData's Can* flags).
    /// </summary>
    public partial class WndMain : MainWnd
    {
        /// <summary>
        /// The Win32 message Windows sends when a device is attached or removed.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;

        /// <summary>
        /// Registered as a dependency property so bindings in the XAML follow page changes; it
        /// stays null until a setup is loaded.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage", typeof(SetupPage), typeof(WndMain), new PropertyMetadata(null));

        /// <summary>The page the wizard shows.</summary>
        public SetupPage CurrentPage
        {
            get { return (SetupPage)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        internal AppData Data { get; } = new AppData();

        public WndMain()
        {
            InitializeComponent();
            // The binding context is set before the welcome state is applied. OnShowWelcome is
            // then called directly, because the event only covers later changes.
            DataContext = Data;
            Data.ShowWelcome += OnShowWelcome;
            OnShowWelcome(Visibility.Visible);
            RestoreLastWindowPos(AppResources.szRegKeyConfig);
        }

        private void OnShowWelcome(Visibility eVisibility)
        {
            WelcomePanel.Visibility = eVisibility;
            // The page panel is always the inverse of the welcome panel, so exactly one of them is
            // visible.
            PagePanel.Visibility = eVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // With the null-conditional call, no hook is added when HwndSrc is null, and device
            // changes then go unnoticed.
            Data.RefreshRights(this);
            HwndSrc?.AddHook(OnDeviceChange);
            ConnectDevice();
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The position is saved under the same registry key the constructor restored it from.
            SafeLastWindowPos(AppResources.szRegKeyConfig);
            Data.Device?.Close();
        }

        private IntPtr OnDeviceChange(IntPtr hWnd, int nMsg, IntPtr wParam, IntPtr lParam, ref bool bHandled)
        {
            if (nMsg == WM_DEVICECHANGE)
            {
                // On every device change the current device is rechecked, and a new one is
                // searched for only when the old one is no longer valid.
                Data.RefreshDevice();
                if (!Data.IsDeviceValid)
                    ConnectDevice();
                // Most Can handlers depend on IsDeviceValid, so WPF is told to run them again and
                // the buttons follow the new device state.
                CommandManager.InvalidateRequerySuggested();
            }
            // Returning zero without setting bHandled lets the message go on to other handlers.
            return IntPtr.Zero;
        }

        /// <summary>Opens the first connected device and shows its infos.</summary>
        private void ConnectDevice()
        {
            // Only USB carriers count, and only the first one. Without one, Data keeps its
            // previous device.
            var oCarrier = UdsDevice.CreateCarrierCollection().OfType<UsbCarrier>().FirstOrDefault();
            if (oCarrier == null)
                return;
            var oDevice = new UdsDevice(oCarrier);
            // A device that fails to open is dropped and Data is left unchanged.
            if (!oDevice.Open())
                return;
            Data.Device = oDevice;
            Data.IsDeviceValid = true;
            Data.Infos = new ObservableCollection<StringGroup>(oDevice.GetStringGroups());
        }

        private void ShowPage(int nIndex)
        {
            // The index is clamped to the page range. With 3 pages, 5 becomes 2 and -1 becomes 0.
            // With no pages, Min gives -1, Max lifts it to 0, and CurrentPage becomes null.
            Data.PageIndex = Math.Max(0, Math.Min(nIndex, Data.Pages.Count - 1));
            CurrentPage = Data.Pages.Count > 0 ? Data.Pages[Data.PageIndex] : null;
        }

        private void JumpTo(SetupPage.Categorys eCategory)
        {
            // The first page of the category in the sorted order; without one, the wizard stays
            // where it is.
            SetupPage oPage = Data.Pages.FirstOrDefault(p => p.Category == eCategory);
            if (oPage != null)
                ShowPage(Data.Pages.IndexOf(oPage));
        }

        private static MemoryStream WriteSetupFile(UdsDevice oDevice, Setup oSetup)
        {
            // The device's folders with their properties and values, read as PriWriter reads them.
            oDevice.ReadSettingList();
            // The device's configuration is written first and the setup after it, into one stream
            // that the caller must dispose.
            oDevice.ReadValues(oDevice.Settings);
            var oStream = new MemoryStream();
            new ConfigWriter(oStream).Write(oDevice);
            new SetupWriter(oStream).Write(oSetup);
            return oStream;
        }

        /// <summary>Tells the user when a step failed; true when it succeeded.</summary>
        private bool Succeeded(bool bResult, string szFailure)
        {
            if (!bResult)
                MsgBoxCenter.Show(this, szFailure, Title);
            return bResult;
        }

        #region can execute

        /// <summary>
        /// Category jumps need a connected device as well, while previous and next only need a
        /// loaded setup.
        /// </summary>
        private void CanJump(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.Setup != null && Data.IsDeviceValid;
        private void CanJumpToPrev(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.Setup != null && Data.PageIndex > 0;
        private void CanJumpToNext(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.Setup != null && Data.PageIndex < Data.Pages.Count - 1;
        private void CanConfigWrite(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.CanConfigWrite;
        private void CanSetupRun(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.Setup != null && Data.CanSetupRun;
        private void CanSetupSave(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.Setup != null && Data.CanSetupSave;
        private void CanFWUpdate(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Data.CanFWUpdate;

        #endregion

        #region execute

        private void ExeWindowClose(object sender, ExecutedRoutedEventArgs e) => Close();

        /// <summary>Loads a setup file, shows its description and, when it is to be run, its first page.</summary>
        private void ExeSetupFromFile(object sender, ExecutedRoutedEventArgs e)
        {
            var oDialog = new OpenFileDialog { Filter = "Setup|*.UdsSetup" };
            if (oDialog.ShowDialog(this) != true)
                return;
            Setup oSetup;
            try
            {
                // Only InvalidDataException is caught and shown; any other exception leaves the
                // handler.
                using (var oReader = new SetupReader(oDialog.FileName))
                    oSetup = oReader.ReadSetup();
            }
            catch (InvalidDataException oException)
            {
                MsgBoxCenter.Show(this, oException.Message, Title);
                return;
            }
            // A null setup, or a description dialog that is not confirmed, leaves the current
            // setup untouched.
            if (oSetup == null || new WndSetupDescription(oSetup.Description) { Owner = this }.ShowDialog() != true)
                return;
            Data.Setup = oSetup;
            Data.SetupFilePath = oDialog.FileName;
            // Pages are sorted by category, then by ShowIndex, so the category order of the enum
            // sets the wizard order. The index lookups in JumpTo and ExeJumpToRun rely on this
            // list.
            Data.Pages = new ObservableCollection<SetupPage>(oSetup.Pages.Cast<SetupPage>().OrderBy(p => p.Category).ThenBy(p => p.ShowIndex));
            Data.IsShowWelcome = false;
            ShowPage(0);
        }

        private void ExeJumpToInstall(object sender, ExecutedRoutedEventArgs e) => JumpTo(SetupPage.Categorys.Install);
        private void ExeJumpToConfig(object sender, ExecutedRoutedEventArgs e) => JumpTo(SetupPage.Categorys.Config);
        private void ExeJumpToTest(object sender, ExecutedRoutedEventArgs e) => JumpTo(SetupPage.Categorys.Test);
        private void ExeJumpToPrev(object sender, ExecutedRoutedEventArgs e) => ShowPage(Data.PageIndex - 1);
        private void ExeJumpToNext(object sender, ExecutedRoutedEventArgs e) => ShowPage(Data.PageIndex + 1);

        /// <summary>The run step: the last configuration page, after which the setup is written.</summary>
        private void ExeJumpToRun(object sender, ExecutedRoutedEventArgs e)
        {
            // Searched backwards through the sorted list, this finds the last page outside the
            // Test category.
            SetupPage oPage = Data.Pages.LastOrDefault(p => p.Category != SetupPage.Categorys.Test);
            if (oPage != null)
                ShowPage(Data.Pages.IndexOf(oPage));
        }

        /// <summary>The end: the final options, then the setup counts as complete.</summary>
        private void ExeJumpToEnd(object sender, ExecutedRoutedEventArgs e)
        {
            var oOptions = new WndFinalOption(Data);
            // Any answer other than Yes cancels the end step with nothing changed.
            if (oOptions.ShowWindow(this, Data.Setup.Options.IsStorable) != MessageBoxResult.Yes)
                return;
            // DeleteAndSave first erases all device memory; if that fails, nothing is stored.
            if (oOptions.SaveOptions == SaveOptions.DeleteAndSave && !Succeeded(Data.Device.EraseData(Memory.ContentTypes.All), "Der Speicher des Geräts wurde nicht gelöscht."))
                return;
            // Every option except NotSave stores the device configuration and the setup as one
            // file in the device.
            if (oOptions.SaveOptions != SaveOptions.NotSave)
            {
                bool bStored;
                using (MemoryStream oStream = WriteSetupFile(Data.Device, Data.Setup))
                    bStored = Data.Device.AddFile(new BinFile(oStream));
                if (!Succeeded(bStored, "Das Setup wurde nicht im Gerät gespeichert."))
                    return;
            }
            // Both flags are set only when every chosen step succeeded.
            Data.IsSetupComplete = true;
            Data.IsShowWelcome = true;
        }

        private void ExeImportConfig(object sender, ExecutedRoutedEventArgs e)
        {
            var oDialog = new OpenFileDialog { Filter = "Konfiguration|*.cfg" };
            if (oDialog.ShowDialog(this) != true)
                return;
            try
            {
                // Import failures are reported through Succeeded; a file the reader rejects shows
                // the exception's message instead.
                using (var oReader = new ConfigReader(oDialog.FileName))
                    Succeeded(Data.Device.ImportSettings(oReader.ReadSettingList(), false), "Die Konfiguration wurde nicht in das Gerät übernommen.");
            }
            catch (InvalidDataException oException)
            {
                MsgBoxCenter.Show(this, oException.Message, Title);
            }
        }

        /// <summary>Writes the setup's configuration into the device and keeps it there.</summary>
        private void ExeRunSetup(object sender, ExecutedRoutedEventArgs e)
        {
            // A setup without settings skips the import but is still made persistent.
            if (Data.Setup.Settings != null && !Succeeded(Data.Device.ImportSettings(Data.Setup.Settings, false), "Die Konfiguration des Setups wurde nicht in das Gerät übernommen."))
                return;
            // IsConfigWritten is set only after the persistent write succeeds.
            if (Succeeded(Data.Device.WriteConfigPersistent(), "Die Konfiguration wurde im Gerät nicht dauerhaft gespeichert."))
                Data.IsConfigWritten = true;
        }

        private void ExeSaveSetup(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog proposes the name of the loaded setup file.
            var oDialog = new SaveFileDialog { Filter = "Setup|*.UdsSetup", FileName = Path.GetFileName(Data.SetupFilePath) };
            if (oDialog.ShowDialog(this) != true)
                return;
            try
            {
                // The saved file holds the device's current configuration plus the setup, not the
                // bytes of the loaded file.
                using (MemoryStream oStream = WriteSetupFile(Data.Device, Data.Setup))
                    File.WriteAllBytes(oDialog.FileName, oStream.ToArray());
            }
            catch (Exception oException) when (oException is System.IO.IOException || oException is UnauthorizedAccessException)
            {
                MsgBoxCenter.Show(this, oException.Message, Title);
            }
        }

        /// <summary>Flashes the setup's firmware (Intel-HEX) page by page through the boot loader.</summary>
        private void ExeFWFlash(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses the first firmware that has a binary. Without a setup or such a firmware,
            // nothing is flashed.
            SetupFirmware oFirmware = Data.Setup?.FWList.Cast<SetupFirmware>().FirstOrDefault(f => f.Binary != null);
            if (oFirmware == null)
                return;
            using (var oBolo = new UdsBolo(Data.Device))
            {
                // Flash info is read first because PageSize, which splits the image into pages,
                // depends on it.
                oBolo.GetFlashInfo();
                foreach (UdsFWPage oPage in new UdsFirmware(new MemoryStream(oFirmware.Binary), 0, oBolo.PageSize))
                {
                    oBolo.WritePage((ushort)oPage.PageIndex, oPage.PageData);
                    // Each page is read back and compared after writing. The first mismatch
                    // throws, the using block disposes the boot loader, and the exception leaves
                    // the handler.
                    if (!oBolo.ComparePage((ushort)oPage.PageIndex, oPage.PageData))
                        throw new System.IO.IOException(string.Format("Page {0} differs after writing.", oPage.PageIndex));
                }
            }
        }

        private void ExeExtentionFlash(object sender, ExecutedRoutedEventArgs e)
        {
            // A null setup gives an empty sequence, and extensions without a binary are skipped.
            foreach (SetupExtension oExtension in Data.Setup?.EXList ?? Enumerable.Empty<SetupExtension>())
            {
                if (oExtension.Binary != null)
                    Data.Device.WriteExtendedData(new byte[0], oExtension.Binary);
            }
        }

        #endregion
    }
}
