/*
 * Builds Excel content through COM interop for a long-term log and for statistic and signal
 * sheets. One method creates a workbook cut down to a single sheet and fills it with a key/value
 * header block at B2, column titles on row 7 with the panes frozen there, and one row per signal
 * below. It returns the workbook to the caller. A second method lays a statistic table out from
 * the top-left cell of a range the caller passes in. The third decodes one of four record sets of
 * a signal into time/value pairs and writes them into ranges prepared in a helper object. Each
 * data block is built as a two-dimensional object array and assigned to Value2 in one call, not
 * cell by cell.
 */
using ZALLELOR.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Reflection;
using RalleRex.Data;

namespace RalleRex.IO
{
    public sealed partial class ExcelExporter
    {
        /// <summary>
        /// Fills the sheet from top to bottom: a header block on rows 2–5, column titles on row
        /// iFirstRow, and signal rows below it. The row indices used further down depend on
        /// iFirstRow.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Workbook CreateDefaultLongTermLogBook(
            Microsoft.Office.Interop.Excel.Application oExcel,
            LongTermLog oLongTermLog)
        {
            Microsoft.Office.Interop.Excel.Workbook oBook
                = oExcel.Workbooks.Add(Type.Missing);

            // Deletes every sheet except the active one, so the workbook ends up with a single
            // sheet however many default sheets Excel adds.
            foreach (Microsoft.Office.Interop.Excel.Worksheet oSheet in oBook.Worksheets)
            {
                if (oSheet != oBook.ActiveSheet)
                {
                    oSheet.Delete();
                }
            }

            Microsoft.Office.Interop.Excel.Worksheet oWorksheet
                = oBook.ActiveSheet;

            oWorksheet.Name = "LongTermLog";

            // Fills every cell white, so no gridlines show on the sheet.
            oWorksheet.Cells.Interior.Color
                = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.White);

            // Row of the signal column titles. The signal rows start one row below it and the
            // frozen-pane split uses the same value, so changing it moves all three together.
            int iFirstRow = 7;

            // A narrow column A and a short row 1 leave a small margin, which is why every block
            // starts at column B.
            oWorksheet.Cells[1, 1].ColumnWidth = 0.83;
            oWorksheet.Cells[1, 1].RowHeight = 7.5;

            (oWorksheet as Microsoft.Office.Interop.Excel._Worksheet).Range["B1:K1"].ColumnWidth = 15d;

            (oWorksheet as Microsoft.Office.Interop.Excel._Worksheet).Select();

            // With the value 7, rows 1–7 stay fixed, so the header block and the column titles
            // remain visible while scrolling. ActiveWindow acts on the active sheet, which is why
            // the sheet is selected first.
            oExcel.ActiveWindow.SplitRow = iFirstRow;
            oExcel.ActiveWindow.FreezePanes = true;

            // Four rows by two columns: a label, then its value. The apostrophe before the
            // interval makes Excel keep "mm:ss.fff" as text instead of parsing it as a time.
            object[,] oData = new object[,]
            {
                { "Version", oLongTermLog.Header.Version.ToString() },
                { "HasOverflow", oLongTermLog.Header.IsOverflow },
                { "BufferAddr", "0x" + oLongTermLog.Header.BufferAddr.ToHexString() },
                { "Intervall", "'" + oLongTermLog.Header.Intervall.ToString(@"mm\:ss\.fff") },
            };

            // Offsetting by (rows - 1, columns - 1) gives the bottom-right corner. For this 4×2
            // array the range is B2:C5, so the range always has the same size as the array.
            Microsoft.Office.Interop.Excel.Range oFrom = oWorksheet.Cells[2, 2], oTo = oFrom.Offset[oData.GetLength(0) - 1, oData.GetLength(1) - 1];
            Microsoft.Office.Interop.Excel.Range oHeader = oWorksheet.Range[oFrom, oTo];

            oHeader.Value2 = oData;
            oHeader.HorizontalAlignment
                = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;

            // One row of ten titles. The signal array uses the same ten columns in the same order,
            // so a title and its data column must be changed together.
            oData = new object[1, 10]
            {
                {
                    "ID", "Sensorname", "Signalname", "Einheit", "Factor", "Divisor",
                    "Datentyp", "Datentypgröße", "Anzahl der Achsen", "Achsennamen"
                },
            };

            // With iFirstRow = 7 this is B7:K7, the same ten columns that were set to width 15
            // above.
            oFrom = oWorksheet.Cells[iFirstRow, 2];
            oTo = oFrom.Offset[oData.GetLength(0) - 1, oData.GetLength(1) - 1];
            oHeader = oWorksheet.Range[oFrom, oTo];

            oHeader.Value2 = oData;
            oHeader.HorizontalAlignment
                = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;

            // One row per signal, with the ten columns in the title order.
            oData = new object[oLongTermLog.Signals.Count, 10];

            for (int iSignal = 0; iSignal < oLongTermLog.Signals.Count; iSignal++)
            {
                LtlSignal oSignal = oLongTermLog.Signals[iSignal];

                // Combines the source and signal IDs, each cast to byte and printed in hex, into
                // one text of the form "0x.. - 0x..".
                oData[iSignal, 0] = "0x" + ((byte)oSignal.SourceID.ExtendedValue()).ToHexString() + " - 0x" + ((byte)oSignal.SignalID.ExtendedValue()).ToHexString();
                oData[iSignal, 1] = oSignal.SensorName;
                oData[iSignal, 2] = oSignal.SignalName;
                oData[iSignal, 3] = oSignal.Unit;
                oData[iSignal, 4] = oSignal.SIFactor;
                oData[iSignal, 5] = oSignal.SIDevisor;
                oData[iSignal, 6] = oSignal.SignalType;
                oData[iSignal, 7] = oSignal.TypeSize;
                oData[iSignal, 8] = oSignal.AxisCount;
                // Joins the axis names with ";" and puts no separator before the first name. For
                // X, Y, Z this gives "X;Y;Z"; with no axis names the cell stays empty.
                string sAxisNames = "";
                foreach (string sAxisName in oSignal.AxisNames)
                {
                    if (sAxisNames.Length > 0)
                    {
                        sAxisNames += ";";
                    }
                    sAxisNames += sAxisName;
                }
                oData[iSignal, 9] = sAxisNames;
            }
            // The data starts one row below the titles. With three signals the offset is (2, 9),
            // so the range is B8:K10.
            oFrom = oWorksheet.Cells[iFirstRow + 1, 2];
            oTo = oFrom.Offset[oLongTermLog.Signals.Count - 1, oData.GetLength(1) - 1];
            oHeader = oWorksheet.Range[oFrom, oTo];

            oHeader.Value2 = oData;
            oHeader.HorizontalAlignment
                = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;

            return oBook;
        }

        /// <summary>
        /// Writes a statistic table whose header row is the top-left cell of oRunData. It makes
        /// three passes: header cells, then entry rows, then formatting for each column over the
        /// rows that were filled.
        /// </summary>
        private void WriteStatisticInTheSheet(
            Microsoft.Office.Interop.Excel.Workbook oBook,
            Microsoft.Office.Interop.Excel.Worksheet oSheet,
            Microsoft.Office.Interop.Excel.Range oRunData,
            Statistic oStatistic)
        {
            oSheet.Cells[1, 1].ColumnWidth = 0.83;
            oSheet.Cells[1, 1].RowHeight = 7.5;

            // The column counter moves right with each header or value, and the row counter moves
            // down with each entry. After the entry loop iFirstRow therefore holds the last data
            // row, which the formatting pass uses.
            int iFirstColumn = oRunData.Column;
            int iFirstRow = oRunData.Row;

            foreach (StatisticValueHeader oHeader in oStatistic.Header.ValueHeaders)
            {
                Microsoft.Office.Interop.Excel.Range oHeaderCell =
                    oSheet.Cells[iFirstRow, iFirstColumn++];
                string sTitle = oHeader.Title;
                // Adds the unit in brackets only when it is non-empty, for example "Speed [km/h]";
                // otherwise the title stays as it is.
                if (oHeader.Unit != null && oHeader.Unit.Length > 0)
                {
                    sTitle = string.Format("{0} [{1}]", sTitle, oHeader.Unit);
                }
                oHeaderCell.Value2 = sTitle;
                oHeaderCell.Font.Bold = true;
                oHeaderCell.HorizontalAlignment
                    = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                oHeaderCell.BorderAround(
                    Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous,
                    Microsoft.Office.Interop.Excel.XlBorderWeight.xlMedium,
                    Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic,
                    Type.Missing);
            }

            // Each entry goes on the next row, and its values are placed by position from the
            // start column. The n-th value lands under the n-th header.
            foreach (StatisticEntry oEntry in oStatistic.Entrys)
            {
                iFirstColumn = oRunData.Column;
                iFirstRow++;

                foreach (StatisticValue oStatValue in oEntry.Values)
                {
                    Microsoft.Office.Interop.Excel.Range oValue
                        = oSheet.Cells[iFirstRow, iFirstColumn++];

                    // Version values are written as strings and GPS points as degree/minute/second
                    // text. Every other value type is passed to Excel unchanged.
                    switch (oStatValue.Header.StatisticType)
                    {
                        case StatisticTypes.Version:
                            oValue.Value2 = oStatValue.Value.ToString();
                            break;
                        case StatisticTypes.GpsPosition:
                            oValue.Value2 = ((ZALLELOR.Map.GeoPoint)oStatValue.Value).ToString(ZALLELOR.Map.GeoSquare.Formats.DegreeMinutesSeconds);
                            break;
                        default:
                            oValue.Value2 = oStatValue.Value;
                            break;
                    }
                }
            }

            // Resets the column and formats each column from the row below the header down to the
            // last entry row. With the header on row 3 and five entries, that is rows 4–8.
            iFirstColumn = oRunData.Column;
            foreach (StatisticValueHeader oHeader in oStatistic.Header.ValueHeaders)
            {
                Microsoft.Office.Interop.Excel.Range oHeaderCell =
                    oSheet.Range[
                        ExcelHelper.CellAddress(oSheet, oRunData.Row + 1, iFirstColumn),
                        ExcelHelper.CellAddress(oSheet, iFirstRow, iFirstColumn++)];

                // Only timestamp columns get a date-time number format; the other columns keep
                // Excel's default.
                if (oHeader.StatisticType == StatisticTypes.TimeStamp)
                {
                    oHeaderCell.NumberFormat = "dd.MM.YYYY hh:mm:ss.000";
                }

                oHeaderCell.HorizontalAlignment
                    = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight;
                // Hairline borders inside the column and a medium outline around it. AutoFit runs
                // last, so the width fits both the header and the values already written.
                oHeaderCell.Borders.Weight
                    = Microsoft.Office.Interop.Excel.XlBorderWeight.xlHairline;
                oHeaderCell.BorderAround(
                    Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous,
                    Microsoft.Office.Interop.Excel.XlBorderWeight.xlMedium,
                    Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic,
                    Type.Missing);
                oHeaderCell.EntireColumn.AutoFit();
            }
        }

        /// <summary>
        /// Ausgabe der Datensätze Base, High, Then und M100.
        /// </summary>
        /// <param name="oHelper">Hilfsklasse mit Signal, Sheet and Bereiche (Ranges).</param>
        /// <param name="eSignalSources">Bezeichnung Signalquelle (Base, High, Then, 100)</param>
        private void WriteMeasuredValuesInTheSignalSheet(SignalSheetHelper oHelper, SignalSources eSignalSources)
        {
            // All three ranges are assigned in the switch below. Its default case throws, so the
            // ranges are always set before use.
            Microsoft.Office.Interop.Excel.Range oTimeRange;
            Microsoft.Office.Interop.Excel.Range oLabelRange;
            Microsoft.Office.Interop.Excel.Range oValueRange;
            int iColor = 0;
            string sTitle = "";
            object[,] oData = new object[0, 0];

            // Copies the chosen record set into a list, so the code after the switch can count and
            // index all four sources in the same way.
            List<SignalValue> oSignalValues = new List<SignalValue>();

            switch (eSignalSources)
            {
                case SignalSources.BaseRecord:
                    sTitle = Strings.Global.ExcelDataTitleBase;
                    iColor = oHelper.BackColors.Base;

                    oTimeRange = oHelper.Ranges.BaseTime;
                    oLabelRange = oHelper.Ranges.BaseTitle;
                    oValueRange = oHelper.Ranges.BaseValue;

                    foreach (SignalValue oSignalValue in oHelper.Signal.BaseRecord)
                    {
                        oSignalValues.Add(oSignalValue);
                    }
                    break;

                case SignalSources.HighRecord:
                    sTitle = Strings.Global.ExcelDataTitleHigh;
                    iColor = oHelper.BackColors.High;

                    oTimeRange = oHelper.Ranges.HighTime;
                    oLabelRange = oHelper.Ranges.HighTitle;
                    oValueRange = oHelper.Ranges.HighValue;

                    foreach (SignalValue oSignalValue in oHelper.Signal.HighRecord)
                    {
                        oSignalValues.Add(oSignalValue);
                    }
                    break;

                case SignalSources.ThenRecord:
                    sTitle = Strings.Global.ExcelDataTitleThen;
                    iColor = oHelper.BackColors.Then;

                    oTimeRange = oHelper.Ranges.ThenTime;
                    oLabelRange = oHelper.Ranges.ThenTitle;
                    oValueRange = oHelper.Ranges.ThenValue;

                    foreach (SignalValue oSignalValue in oHelper.Signal.ThenRecord)
                    {
                        oSignalValues.Add(oSignalValue);
                    }
                    break;

                case SignalSources.M100Record:
                    sTitle = Strings.Global.ExcelDataTitleM100;
                    iColor = oHelper.BackColors.M100;

                    oTimeRange = oHelper.Ranges.M100Time;
                    oLabelRange = oHelper.Ranges.M100Title;
                    oValueRange = oHelper.Ranges.M100Value;

                    foreach (SignalValue oSignalValue in oHelper.Signal.M100Record)
                    {
                        oSignalValues.Add(oSignalValue);
                    }
                    break;

                // Any other source throws before anything is written to the sheet.
                default:
                    throw new Exception(Strings.IOError.ExcelDataUndefinedSource);
            }

            // The title range is merged and styled whether or not there are values, so the next
            // block can overwrite its text and colors.
            oLabelRange.Merge(Type.Missing);
            oLabelRange.Value2 = sTitle;
            oLabelRange.Font.Bold = true;
            oLabelRange.Font.Size = 12;
            oLabelRange.HorizontalAlignment
                = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            oLabelRange.BorderAround(
                Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous,
                Microsoft.Office.Interop.Excel.XlBorderWeight.xlMedium,
                Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic,
                ColorTranslator.ToOle(Color.Black));

            // For an empty record set the title is replaced by dark red text reading "fehlerhafte
            // Daten" with a crisscross pattern. No values or value formatting are written
            // afterwards.
            if (oSignalValues.Count <= 0)
            {
                int iColorValue = ColorTranslator.ToOle(Color.FromArgb(128, 0, 0));
                oLabelRange.Value2 = "fehlerhafte Daten";
                oLabelRange.Font.Color = iColorValue;
                oLabelRange.Borders.Color = iColorValue;
                oLabelRange.Interior.Color
                    = ColorTranslator.ToOle(Color.FromArgb(255, 255, 255));
                oLabelRange.Interior.Pattern
                    = Microsoft.Office.Interop.Excel.XlPattern.xlPatternCrissCross;
                oLabelRange.Interior.PatternColor
                    = ColorTranslator.ToOle(Color.FromArgb(255, 224, 160));
            }

            if (oSignalValues.Count > 0)
            {
                // Column 0 holds the timestamp and column 1 the decoded value. The whole array is
                // written to oValueRange in a single assignment.
                oData = new object[oSignalValues.Count, 2];

                for (int i = 0; i < oSignalValues.Count; i++)
                {
                    SignalValue oSignalValue = oSignalValues[i];

                    oData[i, 0] = oSignalValue.TimeStamp;

                    object oSignalData = null;
                    switch (oSignalValue.Type)
                    {
                        case SignalTypes.Bool:
                            // Bool takes the first byte as it is.
                            oSignalData = oSignalValue.Value[0];
                            break;
                        case SignalTypes.Bit:
                            // Bit takes only the lowest bit of the last byte. For example, {0x00,
                            // 0x03} gives 1.
                            oSignalData = oSignalValue.Value[oSignalValue.Value.Length - 1] & 0x01;
                            break;
                        // Size chooses the integer width. BitConverter reads from offset 0 in
                        // machine byte order, so on little-endian systems Size 2 with {0xFE, 0xFF}
                        // gives -2.
                        case SignalTypes.Signed:
                            switch (oSignalValue.Size)
                            {
                                case 3:
                                    break;
                                case 1:
                                    // Casting to sbyte reads the byte as signed, so 0xFF becomes
                                    // -1.
                                    oSignalData = (sbyte)oSignalValue.Value[0];
                                    break;
                                case 2:
                                    oSignalData = BitConverter.ToInt16(oSignalValue.Value, 0);
                                    break;
                                case 4:
                                    oSignalData = BitConverter.ToInt32(oSignalValue.Value, 0);
                                    break;
                                case 8:
                                    oSignalData = BitConverter.ToInt64(oSignalValue.Value, 0);
                                    break;
                            }
                            break;
                        case SignalTypes.Unsigned:
                            // Same width selection as for signed values, but read as unsigned.
                            // {0xFE, 0xFF} with Size 2 gives 65534 on little-endian systems.
                            switch (oSignalValue.Size)
                            {
                                case 3:
                                    break;
                                case 1:
                                    oSignalData = oSignalValue.Value[0];
                                    break;
                                case 2:
                                    oSignalData = BitConverter.ToUInt16(oSignalValue.Value, 0);
                                    break;
                                case 4:
                                    oSignalData = BitConverter.ToUInt32(oSignalValue.Value, 0);
                                    break;
                                case 8:
                                    oSignalData = BitConverter.ToUInt64(oSignalValue.Value, 0);
                                    break;
                            }
                            break;
                        case SignalTypes.ASCII:
                        // ASCII and UTF8 share the same decoding to a string.
                        case SignalTypes.UTF8:
                            oSignalData = oSignalValue.Value.ToUtf8String(false);
                            break;
                        case SignalTypes.GpsPoint:
                            // The raw bytes are turned into a GeoPoint and written as
                            // degree/minute/second text, the same format the statistic sheet uses.
                            oSignalData = new ZALLELOR.Map.GeoPoint(oSignalValue.Value).ToString(ZALLELOR.Map.GeoSquare.Formats.DegreeMinutesSeconds);
                            break;
                        case SignalTypes.TimeStamp:
                            // Reads four bytes as UInt32 and converts them with AsTime.
                            oSignalData = BitConverter.ToUInt32(oSignalValue.Value, 0).AsTime();
                            break;
                    }
                    // A type not covered by the switch leaves null here, which gives an empty
                    // cell.
                    oData[i, 1] = oSignalData;
                }
                oValueRange.Value2 = oData;
            }

            // Formatting is applied only when values were written. The time column shows time of
            // day with milliseconds, and the value range gets this record set's back color.
            if (oSignalValues.Count > 0)
            {
                oTimeRange.NumberFormat = "hh:mm:ss.000";

                oValueRange.Interior.Color = iColor;

                oValueRange.HorizontalAlignment
                    = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight;
                oValueRange.Borders.Weight
                    = Microsoft.Office.Interop.Excel.XlBorderWeight.xlHairline;
                oValueRange.BorderAround(
                    Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous,
                    Microsoft.Office.Interop.Excel.XlBorderWeight.xlMedium,
                    Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic,
                    Type.Missing);
            }
        }
    }
}
