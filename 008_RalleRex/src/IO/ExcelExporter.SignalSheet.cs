/*
 * Builds the worksheet for one signal in the Excel export. It lays out the sheet's grid, a color
 * legend and a sampling and memory-size summary, then passes the shared helper to the
 * measured-value writers. Next it defines workbook names that cut a movable window out of the time
 * row, and links two scroll bars to the cells that set that window. The helper carries all state
 * the steps share: the workbook, sheet, application, colors, cell ranges and name strings. The
 * chart is built last, once the names and config cells exist.
 */
#region Using

using Excel = Microsoft.Office.Interop.Excel;
using Reflection = System.Reflection;
using System;
using RalleRex.Data;
using RalleRex.Strings;

#endregion

namespace RalleRex.IO
{
	public sealed partial class ExcelExporter
	{
		/// <summary>
		/// Fills the helper's sheet in place and returns the same helper instance.
		/// </summary>
		private SignalSheetHelper CreateSignalSheet(
			SignalSheetHelper oHelper)
		{
			oHelper.Sheet.Name = oHelper.SheetName;
			
			// colors
			oHelper.Sheet.Cells.Interior.Color = oHelper.BackColors.Sheet;
			
			// columns
			oHelper.Sheet.Cells[1, 1].ColumnWidth = 0.83;
			// Columns 1, 4, 7, 10 and 13 are thin spacers between the wide column pairs 2-3, 5-6,
			// 8-9, 11-12 and 14-15 set below.
			oHelper.Sheet.Cells[1, 4].ColumnWidth = 0.83;
			oHelper.Sheet.Cells[1, 7].ColumnWidth = 0.83;
			oHelper.Sheet.Cells[1, 10].ColumnWidth = 0.83;
			oHelper.Sheet.Cells[1, 13].ColumnWidth = 0.83;
			
			// rows
			oHelper.Sheet.Cells[1, 1].RowHeight = 7.5;
			// Rows 1, 4 and 26 are thin spacer rows.
			oHelper.Sheet.Cells[4, 1].RowHeight = 7.5;
			oHelper.Sheet.Cells[26, 1].RowHeight = 7.5;
			
			// timestamp and date
			oHelper.Sheet.Cells[1, 2].ColumnWidth = 15.71;
			oHelper.Sheet.Cells[1, 3].ColumnWidth = 15.71;
			oHelper.Sheet.Cells[1, 5].ColumnWidth = 15.71;
			oHelper.Sheet.Cells[1, 6].ColumnWidth = 15.71;
			oHelper.Sheet.Cells[1, 8].ColumnWidth = 15.71;
			oHelper.Sheet.Cells[1, 9].ColumnWidth = 15.71;
			oHelper.Sheet.Cells[1, 11].ColumnWidth = 15.71;
			oHelper.Sheet.Cells[1, 12].ColumnWidth = 15.71;
			oHelper.Sheet.Cells[1, 14].ColumnWidth = 15.71;
			oHelper.Sheet.Cells[1, 15].ColumnWidth = 15.71;
			
			// freeze panes
			oHelper.Sheet.Select();
			// SplitRow and FreezePanes act on the active window, so the sheet is selected first;
			// splitting at row 27 keeps rows 1 to 27 fixed while the rows below scroll.
			oHelper.Excel.ActiveWindow.SplitRow = 27;
			oHelper.Excel.ActiveWindow.FreezePanes = true;
			
			// legend
			Excel.Range cLegend = oHelper.Sheet.Range["N28:O28", Type.Missing];
			
			// Each legend row merges N and O and is filled with the color used for one source:
			// Base, High, Then or M100.
			cLegend.Merge();
			cLegend.Value2 = Global.ExcelFormatLegendeBase;
			cLegend.Interior.Color = oHelper.BackColors.Base;

			cLegend = oHelper.Sheet.Range["N29:O29", Type.Missing];
			cLegend.Merge();
			cLegend.Value2 = Global.ExcelFormatLegendeHigh;
			cLegend.Interior.Color = oHelper.BackColors.High;

			cLegend = oHelper.Sheet.Range["N30:O30", Type.Missing];
			cLegend.Merge();
			cLegend.Value2 = Global.ExcelFormatLegendeThen;
			cLegend.Interior.Color = oHelper.BackColors.Then;

			cLegend = oHelper.Sheet.Range["N31:O31", Type.Missing];
			cLegend.Merge();
			cLegend.Value2 = Global.ExcelFormatLegendeM100;
			cLegend.Interior.Color = oHelper.BackColors.M100;

			// The whole legend block gets centered text, hairline inner borders and a medium outer
			// frame.
			cLegend = oHelper.Sheet.Range["N28:O31", Type.Missing];
			cLegend.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
			cLegend.Borders.Weight = Excel.XlBorderWeight.xlHairline;
			cLegend.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlMedium);
			
			// intro
			oHelper.Sheet.Range["N33:O38", Reflection.Missing.Value].Value2 = new object[6, 2]
				{
					{ Global.ExcelInfoTitleSampleBase, oHelper.Signal.BaseRecord.Sampling.ToString("mm\\:ss\\.fff") },
					{ Global.ExcelInfoTitleSampleHigh, oHelper.Signal.HighRecord.Sampling.ToString("mm\\:ss\\.fff") },
					{ Global.ExcelInfoTitleSampleThen, oHelper.Signal.ThenRecord.Sampling.ToString("mm\\:ss\\.fff") },
					{ Global.ExcelInfoTitleMemSizeBase, oHelper.Signal.BaseRecord.MemorySize },
					{ Global.ExcelInfoTitleMemSizeHigh, oHelper.Signal.HighRecord.MemorySize },
					{ Global.ExcelInfoTitleMemSizeThen, oHelper.Signal.ThenRecord.MemorySize },
				};
			// The 6x2 array fills N33:O38 row by row, with titles in N and values in O; all six
			// rows are left-aligned first, then column O is switched to right alignment.
			oHelper.Sheet.Range["N33:O38", Reflection.Missing.Value].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
			// Column O holds both sampling times and memory sizes; only the sampling times get the
			// time format.
			oHelper.Sheet.Range["O33:O35", Reflection.Missing.Value].NumberFormat = "mm:ss.000";
			oHelper.Sheet.Range["O33:O38", Reflection.Missing.Value].HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
			
			// signal headers
			WriteMeasuredValuesInTheDeviceSheet(oHelper);
			// After the device values, one block is written per source, in the order Base, High,
			// Then, M100.
			WriteMeasuredValuesInTheSignalSheet(oHelper, SignalSources.BaseRecord);
			WriteMeasuredValuesInTheSignalSheet(oHelper, SignalSources.HighRecord);
			WriteMeasuredValuesInTheSignalSheet(oHelper, SignalSources.ThenRecord);
			WriteMeasuredValuesInTheSignalSheet(oHelper, SignalSources.M100Record);
			
			// names
			oHelper.Book.Names.Add(
				Name: oHelper.Names.ItemsTime,
				RefersTo: string.Format("=BEREICH.VERSCHIEBEN({0}!{1};{0}!{2};0;{0}!{3};1)",
				new object[]
				{
					oHelper.Book.Name, oHelper.Names.LineTime, oHelper.Names.ItemFirst,
					oHelper.Names.ItemCount
				}));
			// BEREICH.VERSCHIEBEN is the German name of OFFSET and takes semicolon separators.
			// ItemsTime, defined above, is a one-column window ItemCount cells tall, starting
			// ItemFirst rows below LineTime; with ItemFirst 5 and ItemCount 3 it covers offsets 5
			// to 7. ItemsData shifts that window by the row and column distance between the data
			// and time ranges, and leaves height and width empty so it keeps the same size.
			oHelper.Book.Names.Add(
				Name: oHelper.Names.ItemsData,
				RefersTo: string.Format("=BEREICH.VERSCHIEBEN({0}!{1};{2};{3};;)",
				new object[]
				{
					oHelper.Book.Name, oHelper.Names.ItemsTime,
					(oHelper.RecordRanges.Data.Row - oHelper.RecordRanges.Time.Row),
					(oHelper.RecordRanges.Data.Column - oHelper.RecordRanges.Time.Column)
				}));
			// ValueFirst is the single cell at offset ItemFirst, which is the first cell of the
			// window.
			oHelper.Book.Names.Add(
				Name: oHelper.Names.ValueFirst,
				RefersTo: string.Format("=BEREICH.VERSCHIEBEN({0}!{1};{0}!{2};0;1;1)",
					oHelper.Book.Name, oHelper.Names.LineTime,
					oHelper.Names.ItemFirst));
			// ValueLast is at offset ItemFirst+ItemCount-1; with 5 and 3 that is 7, the last cell
			// of ItemsTime.
			oHelper.Book.Names.Add(
				Name: oHelper.Names.ValueLast,
				RefersTo: string.Format("=BEREICH.VERSCHIEBEN({0}!{1};{0}!{2}+{0}!{3}-1;0;1;1)",
					oHelper.Book.Name, oHelper.Names.LineTime,
					oHelper.Names.ItemFirst, oHelper.Names.ItemCount));
			
			// config
			oHelper.Ranges.ItemFirst.Value2 = 0;
			// The window starts at offset 0 and spans every measured value.
			oHelper.Ranges.ItemCount.Value2 = oHelper.MeasuredValuesCount;
			oHelper.Ranges.ItemFirstTitle.Value2 = Global.ExcelInfoTitleDataOffset;
			oHelper.Ranges.ItemCountTitle.Value2 = Global.ExcelInfoTitleDataRange;
			
			// scroll bars
			Excel.Range cFirst = oHelper.Ranges.ScrollFirst;
			// Places an ActiveX Forms scroll bar exactly over the bounds of the ScrollFirst cell.
			var oShape = oHelper.Sheet.Shapes.AddOLEObject(
				"Forms.ScrollBar.1",
				Reflection.Missing.Value, Reflection.Missing.Value, Reflection.Missing.Value,
				Reflection.Missing.Value, Reflection.Missing.Value, Reflection.Missing.Value,
				cFirst.Left, cFirst.Top,
				cFirst.Width, cFirst.Height);
			oShape.Name = oHelper.Names.ScrollFirst;
			// The shape is renamed first because the OLE object is then looked up by that name.
			// Its properties are late-bound, so they are set through dynamic. LinkedCell makes
			// scrolling rewrite ItemFirst, which moves every named window.
			dynamic oFirst = oHelper.Sheet.OLEObjects(oHelper.Names.ScrollFirst).Object;
			oFirst.LinkedCell = oHelper.Ranges.ItemFirst.Name;
			oFirst.Max = oHelper.MeasuredValuesCount;
			
			Excel.Range cCount = oHelper.Ranges.ScrollCount;
			oShape = oHelper.Sheet.Shapes.AddOLEObject(
				"Forms.ScrollBar.1",
				Reflection.Missing.Value, Reflection.Missing.Value, Reflection.Missing.Value,
				Reflection.Missing.Value, Reflection.Missing.Value, Reflection.Missing.Value,
				cCount.Left, cCount.Top,
				cCount.Width, cCount.Height);
			oShape.Name = oHelper.Names.ScrollCount;
			dynamic oCount = oHelper.Sheet.OLEObjects(oHelper.Names.ScrollCount).Object;
			oCount.LinkedCell = oHelper.Ranges.ItemCount.Name;
			// A minimum of 1 keeps the window from ever being empty.
			oCount.Min = 1;
			oCount.Max = oHelper.MeasuredValuesCount;
			
			// signal
			oHelper.Ranges.ItemFirstValue.HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
			// These cells show the timestamps of the first and last values in the current window.
			oHelper.Ranges.ItemFirstValue.NumberFormat = "hh:mm:ss.000";
			oHelper.Ranges.ItemFirstValue.Value2 = string.Concat("=",
				oHelper.Book.Name, "!", oHelper.Names.ValueFirst);
			
			oHelper.Ranges.ItemCountValue.HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
			oHelper.Ranges.ItemCountValue.NumberFormat = "hh:mm:ss.000";
			oHelper.Ranges.ItemCountValue.Value2 = string.Concat("=",
				oHelper.Book.Name, "!", oHelper.Names.ValueLast);
			
			// chart
			CreateRecordChart(oHelper);

			// Returns the same helper that was passed in, now holding the finished sheet.
			return oHelper;
		}
	}
}
