/*
 * Adds two parts of an Excel export through COM interop: a scatter-line chart on a signal sheet,
 * and a worksheet appended at the end that lists device information. The chart is drawn only when
 * the sheet helper reports both the time and data named ranges, and its series refers to them by
 * workbook-qualified formulas. The info sheet is filled row by row. Each group gets a merged bold
 * title row, a bordered block of key/value rows and then a blank spacer row.
 */
using System;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;

using RalleRex.Data;

namespace RalleRex.IO
{
    /// <summary>
    /// A convenient wrapper for Excel export including all available device processing information.
    /// </summary>
    public sealed partial class ExcelExporter
    {
        #region internal helper methods (Excel)

        // Create an Excel Chart showing the crash for the specified signal sheet.
        private void CreateRecordChart(SignalSheetHelper oHelper)
        {
            // Without both named ranges the series formulas would have nothing to refer to, so no
            // chart is added.
            if (!(oHelper.ExistsNamedRange(oHelper.Names.ItemsTime) && oHelper.ExistsNamedRange(oHelper.Names.ItemsData)))
                return;

            dynamic oChartObjects = (Excel.ChartObjects)oHelper.Sheet.ChartObjects();

            // The chart takes its position and size from the helper's CrashChart range.
            dynamic oChartObject = (Excel.ChartObject)oChartObjects.
                Add(
                    oHelper.Ranges.CrashChart.Left,
                    oHelper.Ranges.CrashChart.Top,
                    oHelper.Ranges.CrashChart.Width,
                    oHelper.Ranges.CrashChart.Height);

            dynamic oChart = oChartObject.Chart;
            dynamic oSeries = oChart.SeriesCollection().NewSeries();

            // Builds formulas such as "=BookName!RangeName", which refer to the named ranges
            // through the workbook.
            oSeries.XValues = "=" + oHelper.Book.Name + "!" + oHelper.Names.ItemsTime;
            oSeries.Values = "=" + oHelper.Book.Name + "!" + oHelper.Names.ItemsData;
            oSeries.ChartType = Excel.XlChartType.xlXYScatterLines;

            // Only cosmetic styling follows, and any COM error in it is swallowed so the chart is
            // still kept.
            try
            {
                oChartObject.Border.Color = ColorTranslator.ToOle(Color.Black);
                oChartObject.Interior.Color = ColorTranslator.ToOle(Color.White);

                oChart.HasTitle = false;
                oChart.HasLegend = false;

                oChart.PlotArea.Interior.Color = ColorTranslator.ToOle(Color.White);

                // Despite its name, this variable holds the primary value axis, and its major
                // gridlines are drawn dotted in light grey.
                dynamic oMajorGridlines = oChart.Axes(Excel.XlAxisType.xlValue, Excel.XlAxisGroup.xlPrimary);

                int iColor = ColorTranslator.ToOle(Color.FromArgb(0xDD, 0xDD, 0xDD));
                oMajorGridlines.MajorGridlines.Border.LineStyle = Excel.XlLineStyle.xlDot;
                oMajorGridlines.MajorGridlines.Border.Color = iColor;
                oChart.PlotArea.Border.Color = iColor;

                oSeries.MarkerBackgroundColor = ColorTranslator.ToOle(Color.White);
            }
            catch { }
        }

        // Create worksheet and fill it with all Device-related information.
        private Excel.Worksheet CreateDeviceInfoSheet(Excel.Application oExcel, Excel.Workbook oBook, StringGroups oDeviceInfos)
        {
            // Passing Missing for Before and Count, with the last sheet as After, appends one
            // sheet at the end.
            dynamic oSheet = oBook.Worksheets.Add(System.Reflection.Missing.Value, oBook.Sheets[oBook.Sheets.Count], System.Reflection.Missing.Value);

            oSheet.Cells.Interior.Color = ColorTranslator.ToOle(Color.White);
            oSheet.Name = "Geräteinformation";

            // A narrow column A and a short row 1 act as a margin, so content starts at B2.
            oSheet.Cells[1, 1].ColumnWidth = 0.83;
            oSheet.Cells[1, 1].RowHeight = 7.5;

            // cRow is the last row used and grows before each write. With two groups of two values
            // each, titles land on rows 2 and 6, values on rows 3–4 and 7–8, and rows 5 and 9 stay
            // blank.
            int cRow = 1;

            foreach (StringGroup oGroup in oDeviceInfos)
            {
                cRow++;

                dynamic oGroupCell = oSheet.Cells[cRow, 2],
                        oGroupCell1 = oSheet.Cells[cRow, 3],
                        oGroupRange = oSheet.Range[oGroupCell, oGroupCell1];

                oGroupRange.Merge();
                oGroupRange.Font.Size = 14;
                oGroupRange.Font.Bold = true;
                oGroupRange.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                oGroupRange.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlMedium, Excel.XlColorIndex.xlColorIndexAutomatic);
                oGroupRange.Value2 = oGroup.Name;

                dynamic oBottomLeftHeaderCell = oSheet.Cells[cRow + 1, 2];

                foreach (StringInfo oInfo in oGroup.Values)
                {
                    cRow++;

                    oSheet.Cells[cRow, 2] = oInfo.Key;
                    oSheet.Cells[cRow, 3] = oInfo.Value;
                }

                dynamic oBottomRightCellRange = oSheet.Cells[cRow, 3],
                        oGroupAreaRange = oSheet.Range[oBottomLeftHeaderCell, oBottomRightCellRange];

                oGroupAreaRange.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlMedium, Excel.XlColorIndex.xlColorIndexAutomatic);

                // Leaves one blank row between group blocks.
                cRow++;
            }

            ((Excel.Worksheet)oSheet).Range["C:C"].HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
            ((Excel.Worksheet)oSheet).Range["B:C"].EntireColumn.AutoFit();

            return oSheet;
        }
        #endregion
    }
}
