/*
 * Builds a printable listing of a setting tree. CreateReport clears the pages, then walks
 * depth-first from the Setting property and hands one panel per non-root node to AddToReport. Each
 * panel stacks a gray header row (handle, path, flags, access right, CRC), a light column-heading
 * row and one row per property of that node. NewPage puts a legend for the flag letters and the
 * access-right bytes onto the page it receives. If Setting is null when CreateReport runs, the
 * pages are cleared and nothing is added.
 */
using System;
using System.Diagnostics;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using RalleRex.Data;
using AldaDor.RES;

namespace AldaDor.Print
{
    /// <summary>
    /// The only input is the Setting root; every layout element is built in code from fixed column
    /// widths, without templates or styles.
    /// </summary>
    public class ConfigReport : ReportBase
    {
        #region " Constructor "
        /// <summary>
        /// Only the document title is set here; Setting has to be assigned separately before the
        /// report is created.
        /// </summary>
        public ConfigReport()
        {
            // Titel setzen.
            DocumentTitle = Strings.PrintConfigReportTitle;
        }
        #endregion

        #region " Overrides "
        /// <summary>
        /// Report erzeugen.
        /// </summary>
        protected override void CreateReport()
        {
            // Seiten aufräumen.
            Pages.Clear();

            // SettingInfos rekursiv holen.
            CreateSettingInfoRecursive(Setting);
        }

        /// <summary>
        /// Neue Seite mit bestimmtem Inhalt anhängen.
        /// </summary>
        /// <param name="oNewPage">Neue Seite</param>
        protected override void NewPage(ReportPage oNewPage)
        {
            // Viertel Seite (übrig von der Überschrift)
            StackPanel oQPanel = new StackPanel() { Margin = new Thickness(3, 5, 3, 3) };
            // The panel is attached to the page first and filled afterwards; the legend texts are
            // literal English strings, while the title comes from Strings.
            oNewPage.Add(oQPanel);
            #region " 1. Legend "
            // Überschrift
            TextBlock oLegend = new TextBlock() { Text = "Legende:", FontSize = 10, FontWeight = FontWeights.Bold };
            oQPanel.Children.Add(oLegend);
            // Erklärung
            TextBlock oExplain = new TextBlock() { Text = "Flags: r = read only, w = write only, h = hidden, c = CRC possible, s = auto save, e = expanded", FontSize = 10, Margin = new Thickness(20, 0, 3, 0), TextWrapping = TextWrapping.Wrap };
            // The list covers the letters of both row kinds: setting header rows show r, w, h, e,
            // c and property rows show r, w, h, s, c.
            oQPanel.Children.Add(oExplain);
            // Erklärung
            TextBlock oExplain2 = new TextBlock() { Text = "Access right: high byte = write, low byte = show", FontSize = 10, Margin = new Thickness(20, 0, 3, 0), TextWrapping = TextWrapping.Wrap };
            // Access rights print as four hex digits split in two, so a right of 0x0102 appears as
            // "01 02", where 01 is the write byte and 02 the show byte.
            oQPanel.Children.Add(oExplain2);
            #endregion
        }
        #endregion

        #region " Public "
        /// <summary>
        /// Setting als root Setting.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Setting mSetting;
        /// <summary>
        /// The setter only stores the node and raises the change notification; it does not rebuild
        /// any pages.
        /// </summary>
        public Setting Setting { get { return mSetting; } set { mSetting = value; NotifyPropertyChanged("Setting"); } }
        #endregion

        #region " Privates "
        /// <summary>
        /// Liest den Baum durch und baut die Controls
        /// </summary>
        /// <param name="oSetting">Root Node</param>
        private void CreateSettingInfoRecursive(Setting oSetting)
        {
            // null?
            if (null == oSetting) return;

            // Name/Titel im Info Bereich einfügen.
            // Root-Knoten überspringen, da dieser schon als Überschrift verwendet wurde.
            if (!oSetting.IsRoot) {
                // Header-Info für Setting.
                AddToReport(CreateSettingInfo(oSetting));
            }

            // Sub-Folder-Knoten durchlaufen.
            foreach (var oFolder in oSetting.SubFolder) {
                // Pre-order recursion: a folder's panel is added before those of its sub-folders,
                // and siblings keep the order of SubFolder; recursion depth equals the depth of
                // the tree.
                CreateSettingInfoRecursive(oFolder);
            }
        }

        /// <summary>
        /// Builds the block for one node: a header row for the node itself, a column-heading row
        /// and one row per property, stacked in a single panel; returns null only for a null node,
        /// which the recursive walker never passes.
        /// </summary>
        private UIElement CreateSettingInfo(Setting oSetting)
        {
            if (null == oSetting) return null;

            // Aktuelle Seite holen.
            ReportPage oPage = GetCurrentPage();

            // The width follows the current page's print panel, which lets the star-sized title
            // column in each grid take whatever space the fixed columns leave.
            StackPanel oSettingPanel = new StackPanel() { Width = oPage.PrintPanel.Width, Margin = new Thickness(0, 5, 0, 5) };

            #region " 1. Info "
            // Widths are WPF device-independent units. Despite their names, the FlagR to FlagE
            // widths size the Unit, DataType, EditType, ViewType, Multi, Divi and format columns
            // of the property grids. The fixed widths there add up to 480, so on a 700-wide panel
            // the title column gets 700 minus 480 minus the border and grid margins (12), which is
            // 208.
            double oColWidthHandle = 50;
            double oColWidthFlagR = 30;
            double oColWidthFlagW = 60;
            double oColWidthFlagH = 60;
            double oColWidthFlagA = 65;
            double oColWidthFlagC = 30;
            double oColWidthFlagS = 30;
            double oColWidthFlagE = 30;
            double oColWidthFlag = 40;
            double oColWidthAccessRight = 35;
            double oColWidthCrc = 50;
            // This one size is used for every text in the block, not only the CRC cells.
            double oCrcFontSize = 10;
            // Both brushes are reassigned for each section below, so each section sets its colors
            // before creating its border.
            Brush oBackground = Brushes.Gray;
            Brush oForeground = Brushes.White;
            // Info-Box
            Border oBorder = new Border() { BorderThickness = new Thickness(0), Margin = new Thickness(4, 0, 4, 0), Background = oBackground };
            // Das Stack Panel enthält ein Grid für die Daten-Info.
            Grid oInfoGrid = new Grid() { Margin = new Thickness(2, 0, 2, 1) };
            // The header grid starts with the handle width and ends with the flag, access-right
            // and CRC widths of the property grids; since the horizontal margins are equal, its
            // flags, right and CRC cells line up over the matching property columns.
            oInfoGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthHandle) });
            oInfoGrid.ColumnDefinitions.Add(new ColumnDefinition());
            oInfoGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlag) });
            oInfoGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthAccessRight) });
            oInfoGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthCrc) });

            // Handle.
            TextBlock oHandle = new TextBlock() { Text = String.Format("{0:X8}", oSetting.Handle), FontSize = oCrcFontSize, Foreground = oForeground };
            // X8 pads the handle to eight upper-case hex digits, e.g. 0x1A2B prints as 00001A2B.
            Grid.SetColumn(oHandle, 0);
            oInfoGrid.Children.Add(oHandle);
            // Tital
            TextBlock oTitel = new TextBlock() { Text = oSetting.GetPath(), FontSize = oCrcFontSize, Foreground = oForeground, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 4, 0) };
            // The header shows the full path from GetPath, not just the node title, in the
            // star-sized column.
            Grid.SetColumn(oTitel, 1);
            oInfoGrid.Children.Add(oTitel);
            // Flags
            UniformGrid oFlags = new UniformGrid() { HorizontalAlignment = HorizontalAlignment.Left, Rows = 1, Margin = new Thickness(0, 0, 4, 0) };
            // UniformGrid with one row gives the five letters equal slots; an unset flag keeps its
            // slot with empty text, so a read-only node with CRC possible shows "r" in the first
            // slot and "c" in the fifth, with the slots between empty.
            oFlags.Children.Add(new TextBlock() { Text = oSetting.IsReadOnly ? "r" : "", FontSize = oCrcFontSize, Foreground = oForeground });
            oFlags.Children.Add(new TextBlock() { Text = oSetting.IsWriteOnly ? "w" : "", FontSize = oCrcFontSize, Foreground = oForeground });
            oFlags.Children.Add(new TextBlock() { Text = oSetting.IsHidden ? "h" : "", FontSize = oCrcFontSize, Foreground = oForeground });
            // The fourth slot holds "e" here, where property rows put "s".
            oFlags.Children.Add(new TextBlock() { Text = oSetting.IsExpanded ? "e" : "", FontSize = oCrcFontSize, Foreground = oForeground });
            oFlags.Children.Add(new TextBlock() { Text = oSetting.IsCrcPossible ? "c" : "", FontSize = oCrcFontSize, Foreground = oForeground });
            Grid.SetColumn(oFlags, 2);
            oInfoGrid.Children.Add(oFlags);
            // Access Right.
            TextBlock oAccessRight = new TextBlock() { Text = string.Format("{0:X4}",oSetting.Right).Insert(2," "), FontSize = oCrcFontSize, Foreground = oForeground };
            // X4 gives four hex digits and Insert(2, " ") splits them into the high and low byte,
            // e.g. 0x0305 becomes "03 05".
            Grid.SetColumn(oAccessRight, 3);
            oInfoGrid.Children.Add(oAccessRight);
            // CRC
            TextBlock oCrc = new TextBlock() { Text = oSetting.CRC == null ? "" : String.Format("{0:X8}", oSetting.CRC), FontSize = oCrcFontSize, Foreground = oForeground };
            // A null CRC leaves the cell empty; otherwise the value prints as eight hex digits
            // like the handle.
            Grid.SetColumn(oCrc, 4);
            oInfoGrid.Children.Add(oCrc);
            // Grid der Box hinzufügen.
            oBorder.Child = oInfoGrid;
            // Panel hinzufügen.
            oSettingPanel.Children.Add(oBorder);
            #endregion

            #region " 2. Info "
            // Farbe
            oBackground = Brushes.Gainsboro;
            // Second section: a single heading row in black on Gainsboro, carrying no data.
            oForeground = Brushes.Black;
            // Info-Box
            oBorder = new Border() { BorderThickness = new Thickness(0), Margin = new Thickness(4, 0, 4, 1), Background = oBackground };
            // Das Stack Panel enthält ein Grid für die Daten-Info.
            Grid oPropertyGrid = new Grid() { Margin = new Thickness(2, 0, 2, 1) };
            // Same twelve columns in the same order as the property rows below, so each heading
            // sits over its values.
            oPropertyGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthHandle) });
            oPropertyGrid.ColumnDefinitions.Add(new ColumnDefinition());
            oPropertyGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagR) });
            oPropertyGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagW) });
            oPropertyGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagH) });
            oPropertyGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagA) });
            oPropertyGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagC) });
            oPropertyGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagS) });
            oPropertyGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagE) });
            oPropertyGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlag) });
            oPropertyGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthAccessRight) });
            oPropertyGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthCrc) });

            // Handle.
            TextBlock oHHandle = new TextBlock() { Text = "Handle", FontSize = oCrcFontSize, Foreground = oForeground };
            // Column indices 0 to 11 here must match the indices the property rows use for the
            // same values.
            Grid.SetColumn(oHHandle, 0);
            oPropertyGrid.Children.Add(oHHandle);
            // Titel
            TextBlock oHTitel = new TextBlock() { Text = "Title", FontSize = oCrcFontSize, Foreground = oForeground };
            Grid.SetColumn(oHTitel, 1);
            oPropertyGrid.Children.Add(oHTitel);
            // Unit
            TextBlock oHUnit = new TextBlock() { Text = "Unit", FontSize = oCrcFontSize, Foreground = oForeground };
            Grid.SetColumn(oHUnit, 2);
            oPropertyGrid.Children.Add(oHUnit);
            // DataType
            TextBlock oHDataType = new TextBlock() { Text = "DataType", FontSize = oCrcFontSize, Foreground = oForeground };
            Grid.SetColumn(oHDataType, 3);
            oPropertyGrid.Children.Add(oHDataType);
            // EditType
            TextBlock oHEditType = new TextBlock() { Text = "EditType", FontSize = oCrcFontSize, Foreground = oForeground };
            Grid.SetColumn(oHEditType, 4);
            oPropertyGrid.Children.Add(oHEditType);
            // ViewType
            TextBlock oHViewType = new TextBlock() { Text = "ViewType", FontSize = oCrcFontSize, Foreground = oForeground };
            Grid.SetColumn(oHViewType, 5);
            oPropertyGrid.Children.Add(oHViewType);
            // Multiplier
            TextBlock oHMultiplier = new TextBlock() { Text = "Multi", FontSize = oCrcFontSize, Foreground = oForeground };
            Grid.SetColumn(oHMultiplier, 6);
            oPropertyGrid.Children.Add(oHMultiplier);
            // Divisor
            TextBlock oHDivisor = new TextBlock() { Text = "Divi", FontSize = oCrcFontSize, Foreground = oForeground };
            Grid.SetColumn(oHDivisor, 7);
            oPropertyGrid.Children.Add(oHDivisor);
            // Format
            TextBlock oHFormat = new TextBlock() { Text = "0,xx", FontSize = oCrcFontSize, Foreground = oForeground };
            // "0,xx" heads the Format column.
            Grid.SetColumn(oHFormat, 8);
            oPropertyGrid.Children.Add(oHFormat);
            // Flags
            TextBlock oHFlags = new TextBlock() { Text = "Flags", FontSize = oCrcFontSize, Foreground = oForeground };
            Grid.SetColumn(oHFlags, 9);
            oPropertyGrid.Children.Add(oHFlags);
            // Access Right.
            TextBlock oHAccessRight = new TextBlock() { Text = "Right", FontSize = oCrcFontSize, Foreground = oForeground };
            Grid.SetColumn(oHAccessRight, 10);
            oPropertyGrid.Children.Add(oHAccessRight);
            // CRC
            TextBlock oHCrc = new TextBlock() { Text = "CRC", FontSize = oCrcFontSize, Foreground = oForeground };
            Grid.SetColumn(oHCrc, 11);
            oPropertyGrid.Children.Add(oHCrc);
            // Grid der Box hinzufügen.
            oBorder.Child = oPropertyGrid;
            // Panel hinzufügen.
            oSettingPanel.Children.Add(oBorder);
            #endregion

            #region " 3. Info "
            // Alle Properties des aktuellen Settings ....
            StackPanel oListPanel = new StackPanel();
            // One row per property in the order of Properties; a node without properties still
            // gets its header and heading rows plus an empty list panel.
            foreach (var oProperty in oSetting.Properties) {
                // Farbe
                oBackground = Brushes.AliceBlue;
                // Action?
                if (oProperty.EditType == Property.EditTypes.Button) {
                    // Properties edited as a button get a SeaShell background instead of
                    // AliceBlue, setting them apart from value rows.
                    oBackground = Brushes.SeaShell;
                }
                // Info-Box
                oBorder = new Border() { CornerRadius = new CornerRadius(2), BorderThickness = new Thickness(0), Margin = new Thickness(4, 1, 4, 1), Background = oBackground };
                // Das Stack Panel enthält ein Grid für die Daten-Info.
                Grid oItemGrid = new Grid() { Margin = new Thickness(2, 0, 2, 0) };
                // A fresh grid per row with the same widths as the heading grid keeps the columns
                // aligned from row to row.
                oItemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthHandle) });
                oItemGrid.ColumnDefinitions.Add(new ColumnDefinition());
                oItemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagR) });
                oItemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagW) });
                oItemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagH) });
                oItemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagA) });
                oItemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagC) });
                oItemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagS) });
                oItemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlagE) });
                oItemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthFlag) });
                oItemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthAccessRight) });
                oItemGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(oColWidthCrc) });

                // Handle.
                TextBlock oPHandle = new TextBlock() { Text = String.Format("{0:X8}", oProperty.Handle), FontSize = oCrcFontSize };
                // Same eight-digit hex form as the node handle in the header row.
                Grid.SetColumn(oPHandle, 0);
                oItemGrid.Children.Add(oPHandle);
                // Tital
                TextBlock oPTitel = new TextBlock() { Text = oProperty.Title, FontSize = oCrcFontSize, Margin = new Thickness(0, 0, 4, 0) };
                // The title here is the property's own title, not a path.
                Grid.SetColumn(oPTitel, 1);
                oItemGrid.Children.Add(oPTitel);
                // Unit
                TextBlock oUnit = new TextBlock() { Text = oProperty.Unit, FontSize = oCrcFontSize };
                Grid.SetColumn(oUnit, 2);
                oItemGrid.Children.Add(oUnit);
                // DataType
                TextBlock oDataType = new TextBlock() { Text = oProperty.DataType.ToString(), FontSize = oCrcFontSize };
                Grid.SetColumn(oDataType, 3);
                oItemGrid.Children.Add(oDataType);
                // EditType
                TextBlock oEditType = new TextBlock() { Text = oProperty.EditType.ToString(), FontSize = oCrcFontSize };
                // EditType is a Property.EditTypes value, so ToString prints the member name, e.g.
                // Button.
                Grid.SetColumn(oEditType, 4);
                oItemGrid.Children.Add(oEditType);
                // ViewType
                TextBlock oViewType = new TextBlock() { Text = oProperty.ViewType.ToString(), FontSize = oCrcFontSize };
                Grid.SetColumn(oViewType, 5);
                oItemGrid.Children.Add(oViewType);
                // Multiplier
                TextBlock oMultiplier = new TextBlock() { Text = String.Format("{0}", oProperty.Multiplier), FontSize = oCrcFontSize };
                // Formatting through "{0}" renders a null value as empty text rather than
                // throwing.
                Grid.SetColumn(oMultiplier, 6);
                oItemGrid.Children.Add(oMultiplier);
                // Divisor
                TextBlock oDivisor = new TextBlock() { Text = String.Format("{0}", oProperty.Divisor), FontSize = oCrcFontSize };
                Grid.SetColumn(oDivisor, 7);
                oItemGrid.Children.Add(oDivisor);
                // Format
                TextBlock oFormat = new TextBlock() { Text = String.Format("{0}", oProperty.Format), FontSize = oCrcFontSize };
                Grid.SetColumn(oFormat, 8);
                oItemGrid.Children.Add(oFormat);
                // Flags
                UniformGrid oPFlags = new UniformGrid() { HorizontalAlignment = HorizontalAlignment.Left, Rows = 1, Margin = new Thickness(0, 0, 4, 0) };
                // Same one-row flag layout as the header; the fourth slot shows "s" for auto save,
                // matching the legend.
                oPFlags.Children.Add(new TextBlock() { Text = oProperty.IsReadOnly ? "r" : "", FontSize = oCrcFontSize });
                oPFlags.Children.Add(new TextBlock() { Text = oProperty.IsWriteOnly ? "w" : "", FontSize = oCrcFontSize });
                oPFlags.Children.Add(new TextBlock() { Text = oProperty.IsHidden ? "h" : "", FontSize = oCrcFontSize });
                oPFlags.Children.Add(new TextBlock() { Text = oProperty.IsAutoSave ? "s" : "", FontSize = oCrcFontSize });
                oPFlags.Children.Add(new TextBlock() { Text = oProperty.IsCrcPossible ? "c" : "", FontSize = oCrcFontSize });
                Grid.SetColumn(oPFlags, 9);
                oItemGrid.Children.Add(oPFlags);
                // Access Right.
                TextBlock oPAccessRight = new TextBlock() { Text = String.Format("{0:X4}", oProperty.Right).Insert(2, " "), FontSize = oCrcFontSize };
                // Same high/low byte split as in the header row.
                Grid.SetColumn(oPAccessRight, 10);
                oItemGrid.Children.Add(oPAccessRight);
                // CRC
                TextBlock oPCrc = new TextBlock() { Text = oProperty.CRC == null ? "" : String.Format("{0:X8}", oProperty.CRC), FontSize = oCrcFontSize };
                // A null CRC gives an empty cell, as for the node itself.
                Grid.SetColumn(oPCrc, 11);
                oItemGrid.Children.Add(oPCrc);
                // Grid der Box hinzufügen.
                oBorder.Child = oItemGrid;
                // Panel hinzufügen.
                oListPanel.Children.Add(oBorder);
            }
            // The list panel is added after the loop, so the property rows follow the heading row.
            oSettingPanel.Children.Add(oListPanel);
            #endregion

            // The whole block comes back as one element for AddToReport to place.
            return oSettingPanel;
        }
        #endregion
    }
}
