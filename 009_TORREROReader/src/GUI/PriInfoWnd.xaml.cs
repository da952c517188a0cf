/*
 * Window for entering the extended info held in Info for the given UdsDevice. The window is its
 * own DataContext, so XAML binds straight to Info and Device. On load the permission serial number
 * goes into Info.DongleID. A one-second timer keeps the system-time label current until Dispose
 * stops it. Save reads the device's current time and mileage into Info and closes with
 * DialogResult true; Cancel closes with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

using RalleRex;
using RalleRex.Data;
using static RalleRex.Data.Handles;
using RalleRex.IO;
using MelneZa;
using ZALLELOR.Extensions;

namespace TORREROReader.GUI
{
    /// <summary>PRIINFO 属性输入窗口</summary>
    public partial class PriInfoWnd : Window, IDisposable
    {
        #region 私有变量
        /// <summary>
        /// Set on the first Dispose so later calls do nothing.
        /// </summary>
        private bool disposedValue;
        /// <summary>
        /// Interval is 1000 ms; Elapsed is raised on a thread-pool thread, not the UI thread.
        /// </summary>
        private System.Timers.Timer SysTimer = new System.Timers.Timer(1000);
        /// <summary>名称：Info  类型：PriExtendedInfo  描述：修改生产信息调试记录文件,延伸信息</summary>
        public static readonly DependencyProperty InfoProperty = DependencyProperty.Register(
            "Info", typeof(PriExtendedInfo), typeof(PriInfoWnd),
            new UIPropertyMetadata(new PriExtendedInfo()));
        /// <summary>名称：Device  类型：UdsDevice  描述：UDS设备对象</summary>
        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register(
            "Device", typeof(UdsDevice), typeof(PriInfoWnd),
            new UIPropertyMetadata(null));
        #endregion

        /// <summary>延伸信息</summary>
        public PriExtendedInfo Info
        {
            get { return (PriExtendedInfo)GetValue(InfoProperty); }
            set { SetValue(InfoProperty, value); }
        }

        /// <summary>UDS设备对象</summary>
        public UdsDevice Device
        {
            get { return (UdsDevice)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }

        public PriInfoWnd(UdsDevice oDevice) 
        {
            InitializeComponent();
                      
            // The label is filled at once because the timer's first tick comes only after one
            // second.
            lbShowSysTime.Content = DateTime.Now.ToString("G");

            SysTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerElapsed);
            SysTimer.Enabled = true;
            Device = oDevice;
            // A fresh instance per window, because the metadata default object would otherwise be
            // shared by every PriInfoWnd.
            Info = new PriExtendedInfo();
            // Bindings in the XAML resolve against this window's Info and Device properties.
            this.DataContext = this;
        }
        #region Dispose
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The timer is released only on an explicit Dispose call with disposing true.
                if (disposing)
                {
                    // 释放托管资源
                    SysTimer.Dispose();
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
            Dispose(disposing: true);
        }
        #endregion
        #region XAML events

        /// <summary>加载窗体事件</summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // ReadPermission fills this object; only its SerialNo is used below.
            Permission oPermission = new Permission(0, "SerialNumberRead", null);
            RightsExaminer oExaminer = new RightsExaminer(new SentinelHlMax());
            oExaminer.ReadPermission(oPermission);

            // With no serial number, DongleID keeps its default and the label is left unchanged.
            if (oPermission.SerialNo.HasValue)
            {
                Info.DongleID = ((int)oPermission.SerialNo.Value);
                lbShowDongleID.Content = Info.DongleID;
            }
        }

        /// <summary>窗体渲染事件</summary>
        private void OnContentRendered(object sender, EventArgs e)
        {
            // Runs after rendering so the focus call takes effect; SelectAll lets typing replace
            // existing text.
            tbReviser.Focus();
            tbReviser.SelectAll();
        }
        /// <summary>系统时间刷新</summary>
        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Invoke runs synchronously on the UI thread, which owns the label; the timer thread
            // waits until the update is done.
            Dispatcher.Invoke(()=> 
            { 
                lbShowSysTime.Content = DateTime.Now.ToString("G"); 
            });
        }
        /// <summary>调整系统时间事件触发</summary>
        private void OnSystemTime(object sender, RoutedEventArgs e) => Process.Start("timedate.cpl");

        /// <summary>保存信息</summary>
        private void OnSave(object sender, RoutedEventArgs e)
        {
            // Called first so the handle lookups below use current setting info.
            Device.GetSettingInfo(true);

            //获取时间信息
            uint? uiHandle = Device.SettingInfo.Handles[IDs.CurrentTime];
            // A missing handle skips the time read and leaves DeviceTime as it was.
            if (uiHandle.HasValue)
            {
                Property oPropertyTime = Device.GetProperty(uiHandle.Value, false, true);
                if (oPropertyTime != null)
                {
                    // The "as uint?" cast yields null when the value is not a uint, which also
                    // leaves DeviceTime unchanged.
                    uint? uiTime = Device.GetValue(oPropertyTime, false) as uint?;
                    if (uiTime.HasValue)
                    {
                        // The value counts seconds from BaseTime, e.g. 3600 gives BaseTime plus
                        // one hour.
                        Info.DeviceTime = UdsDevice.BaseTime + TimeSpan.FromSeconds(uiTime.Value);
                    }
                }
            }
            //获取里程信息
            uiHandle = Device.SettingInfo.Handles[IDs.Mileage];
            if (uiHandle.HasValue)
            {
                Property oPropertyMileage = Device.GetProperty(uiHandle.Value, false, true);
                if (oPropertyMileage != null)
                {
                    // Unlike the time read, this call passes true as the second argument.
                    uint? uiMileage = Device.GetValue(oPropertyMileage, true) as uint?;
                    if (uiMileage.HasValue)
                    {
                        Info.DeviceMileage = uiMileage.Value;
                    }
                }
            }
            // Reached even when time or mileage could not be read; it closes the dialog and
            // ShowDialog returns true.
            DialogResult = true;
        }

        /// <summary>退出窗口</summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Closes the dialog; ShowDialog returns false.
            DialogResult = false;
        }

        /// <summary>过滤特殊字符,出现特殊字符则不让输入</summary>
        private void OnTextInputSpeedoMileage(object sender, TextCompositionEventArgs e)
        {
            // Marking the input handled drops any text that IsDecString rejects before it reaches
            // the box.
            if (!(e.Text.IsDecString()))
            {
                e.Handled = true;
            }
        }

        /// <summary>得到焦点时所有文字全选</summary>
        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Only TextBox senders are selected; other senders are ignored.
            if (sender is TextBox oTxt)
            {
                oTxt.SelectAll();
            }
        }
        #endregion
    }
}
