/*
 * Dialog bound to AppData that opens WndDirect pages for the open device. It reports on cancel
 * whether any page returned true.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using RalleRex.Data;
using TORREROReader.DAT;
using RalleRex.IO;

namespace TORREROReader.GUI
{
    /// <summary>
    /// 添加或删除相关测试被点击
    /// </summary>
    public partial class WndTestSelect : Window
    {
        private bool IsDevInfoChanged;
        public AppData Data { get; set; }
        public WndTestSelect(AppData oData)
        {
            Data = oData;
            InitializeComponent();
            this.DataContext = Data;
        }
        /// <summary>
        /// Returns true to the caller if any WndDirect opened here returned true; otherwise false.
        /// </summary>
        private void OnClickCancel(object sender, RoutedEventArgs e) => DialogResult = IsDevInfoChanged;
        /// <summary>
        /// The command is enabled only while the device is open.
        /// </summary>
        private void CanDirectPage(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = this.Data.IsDeviceOpen;
        #region 跳转到相应的方法

        private void ExeDirectPage(object sender, ExecutedRoutedEventArgs e)
        {
            DirectPage oDirect = e.Parameter as DirectPage;
            // A parameter that is not a DirectPage is ignored.
            if (oDirect == null) { return; }
            // The page's setting is read from the device by its handle before the child window is
            // built.
            Setting oSetting = Data.Device.ReadSetting(oDirect.Handle, true, true);
            WndDirect oDirectOpen = new WndDirect(Data.Device, oSetting) { Owner = this };
            if (oDirect.Title != null)
            {
                oDirectOpen.Caption = oDirect.Title;
            }
            // The flag is only ever set, never reset, so one confirmed page is enough.
            if (oDirectOpen.ShowDialog() == true) { IsDevInfoChanged = true; }
        }
        #endregion
    }
}
