/*
 * Builds a printable WPF report for a device out of stacked panels: grouped key/value strings, a
 * table of records, statistic counts, settings with their properties, and a list of setup files.
 * CreateReport drives the build. It clears the pages, checks each flag in Sections in a fixed
 * order, builds a panel with the matching Create helper and passes each result to AddToReport.
 * Every helper sizes its panel to the print panel of the page returned by GetCurrentPage at that
 * moment, so panels follow the page state the base class holds. The options IsShowHandles,
 * IsShowReadOnly and IsSettingRecursive are read during the build, and NewPage puts PageHeader at
 * the top of each page it is given.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using AldaDor.RES;
using RalleRex;
using RalleRex.Data;

namespace AldaDor.Print
{
    public class DeviceReport : ReportBase
    {
        #region Members
        /// <summary>
        /// Defaults to device string infos plus settings; records, statistics and setup memory
        /// appear only when their flags are added.
        /// </summary>
        private ReportSections mSections = ReportSections.StringInfos | ReportSections.Settings;
        private bool mIsShowHandles;
        private bool mIsSettingRecursive;
        /// <summary>
        /// Read-only properties are shown unless this is turned off; write-only properties are
        /// never shown, whatever this holds.
        /// </summary>
        private bool mIsShowReadOnly = true;
        private string mPageHeader;
        private UdsDevice mDevice;
        private RecordList mRecords;
        private StatisticList mStatistics;
        private Setting mSetting;
        #endregion

        #region Property


        /// <summary>
        /// Each setter below raises change notification on every assignment, even when the new
        /// value equals the old one, because none of them compares values first.
        /// </summary>
        public virtual ReportSections Sections
        {
            get { return mSections; }
            set
            {
                mSections = value;
                NotifyPropertyChanged(() => Sections);
            }
        }


        public bool IsShowHandles
        {
            get { return mIsShowHandles; }
            set
            {
                mIsShowHandles = value;
                NotifyPropertyChanged("IsShowHandles");
            }
        }


        public bool IsShowReadOnly
        {
            get { return mIsShowReadOnly; }
            set
            {
                mIsShowReadOnly = value;
                NotifyPropertyChanged("IsShowReadOnly");
            }
        }


        public bool IsSettingRecursive
        {
            get { return mIsSettingRecursive; }
            set
            {
                mIsSettingRecursive = value;
                NotifyPropertyChanged("IsSettingRecursive");
            }
        }


        public string PageHeader
        {
            get { return mPageHeader; }
            set
            {
                mPageHeader = value;
                NotifyPropertyChanged("PageHeader");
            }
        }


        public UdsDevice Device
        {
            get { return mDevice; }
            set
            {
                mDevice = value;
                NotifyPropertyChanged("Device");
            }
        }


        public RecordList Records
        {
            get { return mRecords; }
            set
            {
                mRecords = value;
                NotifyPropertyChanged("Records");
            }
        }


        public StatisticList Statistics
        {
            get
            {
                return mStatistics;
            }
            set
            {
                mStatistics = value;
                NotifyPropertyChanged("Statistics");
            }
        }

        public Setting Setting
        {
            get { return mSetting; }
            set
            {
                mSetting = value;
                NotifyPropertyChanged("Setting");
            }
        }
        #endregion

        #region Constructor
        //*********************************************************//

        public DeviceReport()
        {
            // The same resource string also opens every device info section header in
            // CreateDeviceInfo.
            DocumentTitle = Strings.PrintDeviceReportTitle;
        }
        #endregion


        //*********************************************************//

        protected override void CreateReport()
        {
            // Pages are emptied first so each build starts from nothing instead of appending to
            // pages from an earlier run.
            Pages.Clear();
            // Sections are tested one flag at a time, so the printed order is always string infos,
            // records, statistics, settings, then setup memory, whatever order the flags were
            // combined in.
            if (Sections.HasFlag(ReportSections.StringInfos))
            {
                if (Device != null && Device.StringInfos != null)
                {
                    // Each string group gets its own section, so a device with three groups adds
                    // three panels.
                    foreach (StringGroup oGroup in Device.StringInfos)
                    {
                        AddToReport(CreateDeviceInfo(oGroup));
                    }
                }
            }

            if (Sections.HasFlag(ReportSections.Records))
            {
                // Records may be null here; CreateRecordsInfo then returns null, and that null is
                // what gets passed on.
                AddToReport(CreateRecordsInfo(Records));
            }

            if (Sections.HasFlag(ReportSections.Statistics))
            {
                AddToReport(CreateStatisticsInfo(Statistics));
            }
            if (Sections.HasFlag(ReportSections.Settings))
            {
                // In recursive mode the helper adds one panel per setting in the tree by itself;
                // otherwise only the single given setting is printed.
                if (IsSettingRecursive)
                {
                    CreateSettingInfoRecursive(Setting);
                }
                else
                {
                    AddToReport(CreateSettingInfo(Setting));
                }
            }
            if (Sections.HasFlag(ReportSections.SetupMemory))
            {
                // The memory view is built from the current Device on every run, so its setup file
                // list reflects the device at build time.
                DeviceMemory deviceMemory = new DeviceMemory(Device);
                AddToReport(CreateSetupInfo(deviceMemory));
            }
        }


        //*********************************************************//

        protected override void NewPage(ReportPage oNewPage)
        {
            // A null header adds nothing to the page; any other string, including an empty one,
            // adds a wrapping text block.
            if (PageHeader != null)
            {
                var tbox = new TextBlock()
                {
                    Text = PageHeader,
                    Margin = new Thickness(3, 10, 3, 3),
                    TextWrapping = TextWrapping.Wrap,
                };
                oNewPage.Add(tbox);
            }
        }



        private UIElement CreateDeviceInfo(StringGroup oGroup)
        {
            ReportPage currentPage = GetCurrentPage();

            // The panel width is taken from the current page's print panel, so the section matches
            // the printable width of the page it starts on.
            StackPanel oPanel = new StackPanel() { Width = currentPage.PrintPanel.Width, Margin = new Thickness(0, 5, 0, 5) };

            // The group name is appended directly after the title with no separator, so any
            // spacing must come from the strings themselves.
            Label labelHeader = new Label() { Content = Strings.PrintDeviceReportTitle + oGroup.Name, FontWeight = FontWeights.Bold, FontSize = 16 };

            oPanel.Children.Add(labelHeader);

            // Two columns filled row by row: five strings give three rows, the last holding one
            // cell.
            var oGrid = new UniformGrid() { Columns = 2 };

            foreach (var oInfoString in oGroup.Values)
            {
                Border oContainer = new Border() { CornerRadius = new CornerRadius(2), BorderThickness = new Thickness(0), Margin = new Thickness(4, 1, 4, 1), Background = Brushes.AliceBlue };

                // The key and value share the grid's single cell and are aligned to opposite
                // edges, so they sit on one line at left and right.
                Grid oItem = new Grid();
                TextBlock tboxInfoKey = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(3, 1, 3, 1), FontSize = 10, Text = oInfoString.Key }; ;
                oItem.Children.Add(tboxInfoKey);

                TextBlock tboxInfoValue = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(3, 1, 3, 1), FontSize = 10, Text = oInfoString.Value }; ;
                oItem.Children.Add(tboxInfoValue);

                oContainer.Child = oItem;

                oGrid.Children.Add(oContainer);
            }

            oPanel.Children.Add(oGrid);

            return oPanel;
        }



        private UIElement CreateRecordsInfo(RecordList oRecords)
        {
            // A null list produces no section, signalled by returning null.
            if (oRecords == null)
            {
                return null;
            }

            ReportPage currentPage = GetCurrentPage();

            StackPanel oPanel = new StackPanel() { Width = currentPage.PrintPanel.Width, Margin = new Thickness(0, 5, 0, 5) };

            Label labelHeader = new Label() { Content = Strings.PrintDeviceReportRecords, FontWeight = FontWeights.Bold, FontSize = 16 };

            oPanel.Children.Add(labelHeader);

            foreach (var oRecord in oRecords)
            {
                Border oContainer = new Border() { CornerRadius = new CornerRadius(2), BorderThickness = new Thickness(0), Margin = new Thickness(4, 1, 4, 1), Background = Brushes.AliceBlue };

                Grid oItem = new Grid();

                // The first column is star-sized and takes whatever width remains after the fixed
                // 150 + 100 + 100 + 100 = 450 units of the other four, so the group name gets the
                // flexible space.
                oItem.ColumnDefinitions.Add(new ColumnDefinition());
                oItem.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(150) });
                oItem.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });
                oItem.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });
                oItem.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });

                double fontSize = 10;
                Thickness margin = new Thickness(3, 1, 3, 1);

                TextBlock tboxInfoKey = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, Margin = margin, FontSize = fontSize, Text = oRecord.GroupName };
                oItem.Children.Add(tboxInfoKey);

                // Time and the three numeric values use their default ToString, so their format
                // follows the current culture.
                TextBlock tboxEventTime = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = margin, FontSize = fontSize, Text = oRecord.EventTime.ToString() };
                Grid.SetColumn(tboxEventTime, 1);
                oItem.Children.Add(tboxEventTime);

                TextBlock tboxCrashDistance = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = margin, FontSize = fontSize, Text = oRecord.CrashDistance.ToString() };
                Grid.SetColumn(tboxCrashDistance, 2);
                oItem.Children.Add(tboxCrashDistance);

                TextBlock tboxCrashForceOriginal = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = margin, FontSize = fontSize, Text = oRecord.CrashForceOriginal.ToString() };
                Grid.SetColumn(tboxCrashForceOriginal, 3);
                oItem.Children.Add(tboxCrashForceOriginal);

                TextBlock tboxCrashForceActual = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = margin, FontSize = fontSize, Text = oRecord.CrashForceActual.ToString() };
                Grid.SetColumn(tboxCrashForceActual, 4);
                oItem.Children.Add(tboxCrashForceActual);

                oContainer.Child = oItem;

                // Records are added straight to the panel, one row per record, with no grid
                // wrapping them, so they stack in list order.
                oPanel.Children.Add(oContainer);
            }

            return oPanel;
        }


        private UIElement CreateStatisticsInfo(StatisticList oStatistics)
        {
            if (oStatistics == null)
            {
                return null;
            }

            ReportPage currentPage = GetCurrentPage();

            StackPanel panel = new StackPanel() { Width = currentPage.PrintPanel.Width, Margin = new Thickness(0, 5, 0, 5) };

            Label labelHeader = new Label() { Content = Strings.PrintDeviceReportStatistics, FontWeight = FontWeights.Bold, FontSize = 16 };

            panel.Children.Add(labelHeader);

            // Three columns: seven statistics give three rows, the last with a single entry.
            var oGrid = new UniformGrid() { Columns = 3 };

            foreach (var item in oStatistics)
            {
                Border container = new Border() { CornerRadius = new CornerRadius(2), BorderThickness = new Thickness(0), Margin = new Thickness(4, 1, 4, 1), Background = Brushes.AliceBlue };

                Grid oItem = new Grid();
                TextBlock tboxInfoKey = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(3, 1, 3, 1), FontSize = 10, Text = item.Name }; ;
                oItem.Children.Add(tboxInfoKey);

                TextBlock tboxInfoValue = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(3, 1, 3, 1), FontSize = 10, Text = item.ItemCount.ToString() }; ;
                oItem.Children.Add(tboxInfoValue);

                container.Child = oItem;

                oGrid.Children.Add(container);
            }

            panel.Children.Add(oGrid);

            return panel;
        }


        private UIElement CreateSettingInfo(Setting oSetting)
        {
            // Null, write-only and hidden settings yield no section; the recursive walk applies
            // the same test so it can also skip their children.
            if (oSetting == null || oSetting.IsWriteOnly || oSetting.IsHidden)
            {
                return null;
            }

            ReportPage currentPage = GetCurrentPage();
            StackPanel panel = new StackPanel() { Width = currentPage.PrintPanel.Width, Margin = new Thickness(0, 5, 0, 5) };

            // The header row and the CRC label share this grid's one cell, so the CRC sits at the
            // right edge of the same line as the header.
            Grid oGrid = new Grid();


            StackPanel oPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left };

            string szAddon = "";
            if (IsShowHandles)
            {
                // The handle is shown as eight hex digits, zero-padded: a handle of 255 becomes
                // "[0x000000FF] ".
                szAddon = string.Format("[0x{0:X8}] ", oSetting.Handle);
            }
            Label labelHeader = new Label() { Content = szAddon + Strings.PrintDeviceReportConfig, FontWeight = FontWeights.Bold, FontSize = 16 };

            oPanel.Children.Add(labelHeader);

            TextBlock labelPath = new TextBlock() { Text = oSetting.GetPath() };
            // The path copies the header label's padding with one extra unit at the bottom and is
            // bottom-aligned, so the smaller path text sits at the bottom of the bold header line.
            labelPath.Padding = new Thickness(labelHeader.Padding.Left, labelHeader.Padding.Top, labelHeader.Padding.Right, labelHeader.Padding.Bottom + 1);
            labelPath.VerticalAlignment = VerticalAlignment.Bottom;
            oPanel.Children.Add(labelPath);

            oGrid.Children.Add(oPanel);

            // The CRC is printed only when it has a value, as "0x" plus eight hex digits.
            if (oSetting.CRC != null)
            {
                string szCRC = "0x" + oSetting.CRC.Value.ToString("X8");
                Label labelCrc = new Label() { Content = szCRC, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom, FontSize = 8, Margin = new Thickness(0, 0, 0, 2) };
                oGrid.Children.Add(labelCrc);
            }


            panel.Children.Add(oGrid);



            var oGrid2 = new UniformGrid() { Columns = 2 };
            // Properties are filtered in order: write-only always dropped, read-only dropped only
            // when IsShowReadOnly is false, and GPS map editors always dropped.
            foreach (var oProperty in oSetting.Properties)
            {
                if (oProperty.IsWriteOnly)
                {
                    continue;
                }
                if (!IsShowReadOnly && oProperty.IsReadOnly)
                {
                    continue;
                }
                if (oProperty.EditType == Property.EditTypes.GpsMap)
                {
                    continue;
                }

                // Read-only properties start from SeaShell and editable ones from AliceBlue; for
                // every edit type except CheckBox the end colour equals the start, so the
                // background is plain.
                var colorFrom = Colors.AliceBlue;
                if (oProperty.IsReadOnly)
                {
                    colorFrom = Colors.SeaShell;
                }
                Color colorTo = colorFrom;
                switch (oProperty.EditType)
                {
                    case Property.EditTypes.CheckBox:
                        {
                            // Check boxes are coloured by state: LightCoral
                            // when off or null, GreenYellow when on.
                            colorTo = Colors.LightCoral;
                            if (oProperty.Value != null)
                            {
                                // A value that Convert.ToBoolean cannot interpret throws here
                                // rather than falling back to LightCoral.
                                if (Convert.ToBoolean(oProperty.Value))
                                {
                                    colorTo = Colors.GreenYellow;
                                }
                            }
                        }
                        break;
                }

                // Angle 0 runs the gradient left to right; the extra stop at 0.8 keeps the start
                // colour solid over the first 80% and blends to the end colour only in the last
                // 20%, giving check boxes a coloured strip at their right edge.
                LinearGradientBrush oTBrush = new LinearGradientBrush(colorFrom, colorTo, 0.0);
                oTBrush.GradientStops.Add(new GradientStop(colorFrom, 0.8));

                Border oContainer = new Border() { CornerRadius = new CornerRadius(2), BorderThickness = new Thickness(0), Margin = new Thickness(4, 1, 4, 1), Background = oTBrush };

                Grid oItem = new Grid();
                StackPanel oPanelItemText = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(3, 1, 3, 1) };

                string szItemAddon = "";
                if (IsShowHandles)
                {
                    szItemAddon = string.Format("[0x{0:X8}] ", oProperty.Handle);
                }
                TextBlock labelPropTitle = new TextBlock() { FontSize = 10, Text = szItemAddon + oProperty.Title };
                oPanelItemText.Children.Add(labelPropTitle);

                oItem.Children.Add(oPanelItemText);

                // A null value leaves the cell with only the title, with no prefix, value or unit.
                if (oProperty.Value != null)
                {
                    StackPanel oValueItem = new StackPanel() { Margin = new Thickness(3, 1, 3, 1), Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };

                    // Octal and hexadecimal views put a separate "oct" or "0x" block before the
                    // value; the converted text itself carries no prefix.
                    switch (oProperty.ViewType)
                    {
                        case Property.ViewTypes.Octal:
                            {
                                TextBlock labelPropOct = new TextBlock() { Margin = new Thickness(0, 1, 0, 1), FontSize = 10, Text = "oct" };
                                oValueItem.Children.Add(labelPropOct);
                            }
                            break;
                        case Property.ViewTypes.Hexadecimal:
                            {
                                TextBlock labelPropHex = new TextBlock() { Margin = new Thickness(0, 1, 0, 1), FontSize = 10, Text = "0x" };
                                oValueItem.Children.Add(labelPropHex);
                            }
                            break;
                    }
                    TextBlock labelPropValue = new TextBlock() { Margin = new Thickness(0, 1, 0, 1), FontSize = 10, Text = ValueToString(oProperty) };
                    oValueItem.Children.Add(labelPropValue);

                    // The unit is appended with a small left gap only when it is non-empty.
                    if (oProperty.Unit.Length > 0)
                    {
                        TextBlock tboxUnit = new TextBlock() { Margin = new Thickness(2, 1, 0, 1), FontSize = 10, Text = oProperty.Unit };
                        oValueItem.Children.Add(tboxUnit);
                    }

                    oItem.Children.Add(oValueItem);
                }

                oContainer.Child = oItem;

                oGrid2.Children.Add(oContainer);
            }

            panel.Children.Add(oGrid2);

            return panel;
        }


        /// <summary>
        /// Walks the tree depth first, adding each setting's panel before those of its subfolders;
        /// a hidden or write-only setting returns before recursing, so its whole subtree is left
        /// out.
        /// </summary>
        private void CreateSettingInfoRecursive(Setting oSetting)
        {
            if (oSetting == null || oSetting.IsWriteOnly || oSetting.IsHidden)
            {
                return;
            }

            AddToReport(CreateSettingInfo(oSetting));

            foreach (var subSetting in oSetting.SubFolder)
            {
                CreateSettingInfoRecursive(subSetting);
            }
        }


        /// <summary>
        /// Formats a value with the same converter PropertyControl returns for the property,
        /// passing no parameter and the current UI culture, so printed values use the culture of
        /// the calling thread.
        /// </summary>
        private string ValueToString(Property oProperty)
        {
            if (oProperty == null || oProperty.Value == null)
            {
                return "";
            }

            // ToString is called on the converter's result, so the text is whatever that object's
            // string form is.
            return PropertyControl.GetConverter(oProperty).Convert(oProperty.Value, typeof(string), null, System.Threading.Thread.CurrentThread.CurrentUICulture).ToString();
        }


        /// <summary>
        /// Pairs a setup file path with its last write time, read once in the constructor, so
        /// sorting compares times that were fixed at creation instead of reading the file system
        /// again.
        /// </summary>
        private class SetupFileInfo
        {
            public DateTime FileTime
            {
                get;
                private set;
            }

            public string FilePath
            {
                get;
                private set;
            }

            public string FileName
            {
                get
                {
                    // The name is the file name without directory or extension: "dir/setup1.cfg"
                    // gives "setup1".
                    return Path.GetFileNameWithoutExtension(FilePath);
                }
            }

            public SetupFileInfo(string szSetupFile)
            {
                FilePath = szSetupFile;
                FileTime = File.GetLastWriteTime(FilePath);
            }
        }


        private UIElement CreateSetupInfo(DeviceMemory oMemory)
        {
            if (oMemory == null)
            {
                return null;
            }

            ReportPage currentPage = GetCurrentPage();

            // One SetupFileInfo is built per path, so every file's write time is read before
            // sorting starts.
            var sortedSetups = Array.ConvertAll(oMemory.SetupFiles, sz => new SetupFileInfo(sz));
            // Sorted by write time, oldest first; Array.Sort is not stable, so files with equal
            // times may come out in any order.
            Array.Sort(sortedSetups, (o1, o2) =>
            {
                if (o1.FileTime < o2.FileTime)
                {
                    return -1;
                }
                else if (o1.FileTime > o2.FileTime)
                {
                    return 1;
                }
                return 0;
            });

            StackPanel panel = new StackPanel() { Width = currentPage.PrintPanel.Width, Margin = new Thickness(0, 5, 0, 5) };

            Label labelHeader = new Label() { Content = Strings.PrintDeviceReportSetups, FontWeight = FontWeights.Bold, FontSize = 16 };

            panel.Children.Add(labelHeader);

            foreach (var oInfo in sortedSetups)
            {
                Border container = new Border() { CornerRadius = new CornerRadius(2), BorderThickness = new Thickness(0), Margin = new Thickness(4, 1, 4, 1), Background = Brushes.AliceBlue };

                Grid grid = new Grid();

                // The time and name share one grid cell, with the time aligned right and the name
                // aligned left, so each file takes one line.
                TextBlock tboxFileTime = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(3, 1, 3, 1), FontSize = 10, Text = oInfo.FileTime.ToString() };
                grid.Children.Add(tboxFileTime);

                TextBlock tboxFileName = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(3, 1, 3, 1), FontSize = 10, Text = oInfo.FileName }; ;
                grid.Children.Add(tboxFileName);

                container.Child = grid;

                panel.Children.Add(container);
            }

            return panel;
        }
    }
}
