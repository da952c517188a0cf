using Microsoft.Office.Interop.Excel;
using System;
using System.Linq;
using RalleRex.Data;
using RalleRex.Strings;

namespace RalleRex.IO
{
    public sealed partial class ExcelExporter
    {
        private Workbook CreateDefaultRecordBook(Application oExcel, Record oRecord)
        {
            // create new file by default template
            var oBook = oExcel.Workbooks.Add();

            // delete every page except the active one (created by default template)
            foreach (Worksheet oPage in oBook.Worksheets)
            {
                // The active sheet is the one that gets renamed and filled below, so it must
                // survive the deletion.
                if (oPage == oBook.ActiveSheet)
                    continue;

                oPage.Delete();
            }

            // rename page
            // and make it base white
            // and set cell widths and heights globaly
            var oBasePage = (Worksheet)oBook.ActiveSheet;
            oBasePage.Name = Global.ExcelDevicePageName;
            oBasePage.Cells.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.White);
            // Columns A and D and row 1 are kept narrow so they act as margins around the B2:C11
            // block.
            oBasePage.Cells[1, 1].ColumnWidth = .83;
            oBasePage.Cells[1, 4].ColumnWidth = .83;
            oBasePage.Cells[1, 1].RowHeight = 7.50;
            oBasePage.Cells[1, 2].EntireColumn.AutoFit();
            oBasePage.Cells[1, 3].EntireColumn.AutoFit();
            oBasePage.Select();

            // make title row visible while scrooling window
            oExcel.ActiveWindow.SplitRow = 12;
            // SplitRow must be set before FreezePanes, because freezing uses the current split
            // position; this keeps the first 12 rows, the title area and the info block above it,
            // fixed while scrolling.
            oExcel.ActiveWindow.FreezePanes = true;

            // add bulk of default rows
            var rDeviceBase = oBasePage.Range["B2:C11"];
            // Each row is a title in column B and a value in column C, and the ten rows must match
            // the ten rows of B2:C11. Time values get a leading apostrophe so Excel stores them as
            // text instead of turning them into dates or numbers.
            var aoDeviceBase = new object[,]
            {
                { Global.ExcelInfoTitleBaseClock, "'" + oRecord.Header.BaseClock.ToString(@"mm\:ss\.fff") },
                { Global.ExcelInfoTitleFirmwareVersion, oRecord.Header.FwVersion.ToString() },
                { Global.ExcelInfoTitleSerialNumber, oRecord.Header.SerialNumber },
                { Global.ExcelInfoTitleSignalCount, oRecord.Header.SignalCount },
                { Global.ExcelInfoTitleBaseTime, "'" + oRecord.Header.BaseTime.ToString(@"mm\:ss\.fff") },
                { Global.ExcelInfoTitleHighTime, "'" + oRecord.Header.HighTime.ToString(@"mm\:ss\.fff") },
                { Global.ExcelInfoTitleThenTime, "'" + oRecord.Header.ThenTime.ToString(@"mm\:ss\.fff") },
                { Global.ExcelInfoTitleEventTime, "'" + oRecord.Header.EventTime.ToString("dd.MM.yyyy HH:mm:ss,fff") },
                { Global.ExcelInfoTitleDistance, oRecord.Header.CrashDistance },
                { Global.ExcelInfoTitlePrioInit, oRecord.Header.CrashPriority }
            };
            // Writing the whole 2D array through Value2 fills the range in one interop call
            // instead of ten cell writes.
            rDeviceBase.Value2 = aoDeviceBase;
            rDeviceBase.HorizontalAlignment = XlHAlign.xlHAlignLeft;
            rDeviceBase.EntireColumn.AutoFit();
            // Only the value column is aligned right, after the whole block was set left.
            oBasePage.Range["C2:C11"].HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight;

            // return built workbook
            return oBook;
        }
        private Workbook CreateDefaultStatisticBook(Application oExcel)
        {
            // create new file by default template
            var oBook = oExcel.Workbooks.Add();

            // delete every page except the active one (created by default template)
            foreach (Worksheet oPage in oBook.Worksheets)
            {
                if (oPage == oBook.ActiveSheet)
                    continue;

                oPage.Delete();
            }

            // rename page
            // and make it base white
            // and set cell widths and heights globaly
            var oBasePage = (Worksheet)oBook.ActiveSheet;
            oBasePage.Name = Strings.Global.ExcelStatisticPageName;
            oBasePage.Cells.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.White);
            oBasePage.Cells[1, 1].ColumnWidth = .83;
            oBasePage.Cells[1, 1].RowHeight = 7.50;
            oBasePage.Select();

            // make title row visible while scrooling window
            oExcel.ActiveWindow.SplitRow = 2;
            oExcel.ActiveWindow.FreezePanes = true;

            // return built workbook
            return oBook;
        }
    }
}
