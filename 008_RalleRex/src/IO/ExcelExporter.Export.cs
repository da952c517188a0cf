/*
 * Exports recorded measurement data to Excel through COM automation. Each public Export overload
 * starts an Excel instance, shows it with screen updating off, and builds a workbook through the
 * Create… helpers. It then selects the first sheet and turns updating back on. If anything fails,
 * it quits that instance and rethrows. A long-term log gets one sheet per run record, each with a
 * header block, a two-row caption and a value grid written in one array assignment. A Record gets
 * one sheet per signal, and a SignalSheetHelper carries the Excel objects, the signal and its
 * index to CreateSignalSheet.
 */
using Microsoft.Office.Interop.Excel;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;

namespace RalleRex.IO
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.Linq;
	using System.Runtime.InteropServices;
	using Data;

	public sealed partial class ExcelExporter
	{
		/// <summary>
		/// Appends a sheet after the current last sheet and fills it with one run of the log. Rows
		/// 2–5 hold the run header, rows 7–8 the signal and axis captions, and rows from 9 one line
		/// per data set.
		/// </summary>
		private Worksheet CreateLongTermLogSheet(Application oExcel, Workbook oBook, LongTermLog oLongTermLog, LtlRecord oRecord)
		{
			Worksheet oSheet = oBook.Worksheets.Add(System.Type.Missing, oBook.Sheets[oBook.Sheets.Count], System.Type.Missing, System.Type.Missing);

			// Zellen weiss markieren.
			oSheet.Cells.Interior.Color = ColorTranslator.ToOle(Color.White);

			const int FIRST_DATA_ROW = 8;

			// Spaltenbreiten anpassen.
			oSheet.Cells[1, 1].ColumnWidth = 0.83;
			oSheet.Cells[1, 1].RowHeight = 7.5;
			oSheet.Range["B1:Z1"].ColumnWidth = 15;

			// Zeilen bis zur ersten Datenzeile werden eingefroren.
			oSheet.Select();
			// ActiveWindow acts on the active sheet, so the Select above must come first; SplitRow
			// 8 freezes rows 1–8, which keeps the header and captions visible when scrolling.
			oExcel.ActiveWindow.SplitRow = FIRST_DATA_ROW;
			oExcel.ActiveWindow.FreezePanes = true;

			// Dynamischer Array mit 2 Spalten und 4 Zeilen.
			const int MAX_COLUMNS = 2, MAX_ROWS = 4;
			object[,] rgoRunData = new object[MAX_ROWS, MAX_COLUMNS];
			rgoRunData[0, 0] = "TimeStamp";
			rgoRunData[0, 1] = oRecord.RunTimeStamp.ToString("g");
			rgoRunData[1, 0] = "Distance";
			rgoRunData[1, 1] = oRecord.RunDistance;
			rgoRunData[2, 0] = "FahrerID";
			rgoRunData[2, 1] = oRecord.DriverID;
			rgoRunData[3, 0] = "Fahrername";
			rgoRunData[3, 1] = oRecord.DriverName;

			Range oHeaderFirstCell, oHeaderLastCell;

			// Kopfdaten in die Zelle B2 einsetzen.
			oHeaderFirstCell = oSheet.Cells[2, 2];
			// Offset[3, 1] from B2 is C5, so the 4×2 array fills exactly B2:C5 in a single Value2
			// assignment.
			oHeaderLastCell = oHeaderFirstCell.Offset[MAX_ROWS - 1, MAX_COLUMNS - 1];
			Range oHeaderRange = oSheet.Range[oHeaderFirstCell, oHeaderLastCell];

			oHeaderRange.Value2 = rgoRunData;
			oHeaderRange.HorizontalAlignment = XlHAlign.xlHAlignLeft;

			// Column cursor for the captions: it starts at column C, right of the time column B,
			// and moves one column per axis name.
			int oValueCount = 3;
			int oRowIndex = FIRST_DATA_ROW - 1;

			// Spaltenbeschriftungen anzeigen.
			Range oSignalTitlesFirstCell, oSignalTitlesLastCell;
			oSignalTitlesFirstCell = oSheet.Cells[oRowIndex, oValueCount];
			oSignalTitlesLastCell = oSheet.Cells[oRowIndex, oValueCount];
			Range oSignalTitlesRange = oSheet.Range[oSignalTitlesFirstCell, oSignalTitlesLastCell];

			// Rahmen um die Signalbezeichnungen
			foreach (LtlSignal oSignal in oLongTermLog.Signals)
			{
				// Signals with no axes get no caption columns.
				if (oSignal.AxisCount > 0)
				{
					Range oSignalTitleRange = oSheet.Cells[oRowIndex, oValueCount]; // Erste Zelle
					// The signal name is merged over as many cells in row 7 as the signal has
					// axes. Example: 2 axes at column C merge C7:D7, the axis names go to C8 and
					// D8, and the next signal starts at E.
					oSignalTitleRange = oSheet.Range[oSignalTitleRange, oSignalTitleRange.Offset[0, oSignal.AxisCount - 1]];
					oSignalTitleRange.Merge();
					oSignalTitleRange.Value = oSignal.SignalName;

					foreach (string oCapiontTitle in oSignal.AxisNames)
					{

						Range oTitle = oSheet.Cells[oRowIndex + 1, oValueCount++];
						oTitle.Value = oCapiontTitle;

						oTitle.BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlHairline, XlColorIndex.xlColorIndexAutomatic, System.Type.Missing);
					}

					// Unterer Rahmen für die Signalbezeichnungen.
					Range oLastTitle = oSignalTitleRange.Offset[1, 0];
					// Offset[1, 0] moves the merged range one row down, so the thin frame encloses
					// both the signal name and its axis names.
					oSheet.Range[oSignalTitleRange, oLastTitle].BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, System.Type.Missing);
				}
			}

			// Spaltenbeschriftungen zentrieren.
			Range oStampFirstCell, oStampLastCell;
			oStampFirstCell = oSheet.Cells[FIRST_DATA_ROW - 1, 3];
			// The cursor has already moved past the last caption column, so oValueCount - 1 is the
			// rightmost used column.
			oStampLastCell = oSheet.Cells[FIRST_DATA_ROW, oValueCount - 1];
			oSheet.Range[oStampFirstCell, oStampLastCell].HorizontalAlignment = XlHAlign.xlHAlignCenter;


			// Dynamischer Array aus Messwerten aufbauen...
			int oColumns = oLongTermLog.Signals.GetValueCount() + 1;
			int oRows = oRecord.DataSets.Count;
			object[,] rgoValues = new object[oRows, oColumns];
			DateTime oTmpTimeStamp = oRecord.RunTimeStamp;
			int i = 0, j = 0;
			foreach (LtlDataSet oDataSet in oRecord.DataSets)
			{
				// Uhrzeiten einsetzen...
				object[] rgoCurrentValues = oLongTermLog.Signals.ExcelListFromDataSet(oDataSet.Data, 0);
				// Each row's time is RunTimeStamp plus one Header.Intervall per earlier row.
				// Example: start 10:00:00 with a 5 s interval gives 10:00:00, 10:00:05, 10:00:10.
				rgoValues[i, j++] = oTmpTimeStamp.ToString(@"HH:mm:ss");
				oTmpTimeStamp += oLongTermLog.Header.Intervall;

				// Messwerte einsetzen...
				foreach (object oRowValue in rgoCurrentValues)
				{
					// ExcelListFromDataSet must not return more values than GetValueCount,
					// otherwise this write runs past the array's width and throws.
					rgoValues[i, j++] = oRowValue;
				}
				j = 0;	// Zurücksetzen auf erste Spalte
				i++;		// Zeile weiterspringen
			}

			// With no data sets, Offset[oRows - 1, …] would be Offset[-1, …] and point above the
			// first data row, so the sheet is returned with only header and captions.
			if (oRows == 0)
			{
				return oSheet;
			}

			Range oFirstDataCell, oLastDataCell;
			// Data starts one row below FIRST_DATA_ROW (row 9), in column B, under the captions.
			oFirstDataCell = oSheet.Cells[FIRST_DATA_ROW + 1, 2];
			oLastDataCell = oFirstDataCell.Offset[oRows - 1, oColumns - 1];
			Range oDataRange = oSheet.Range[oFirstDataCell, oLastDataCell];

			// Dynamischen Array als Rangewert zuweisen.
			oDataRange.Value2 = rgoValues;
			oDataRange.HorizontalAlignment = XlHAlign.xlHAlignCenter;
			return oSheet;
		}

		/// <summary>
		/// Builds a workbook for a Record: the default record book, then one appended sheet per
		/// signal.
		/// </summary>
		public void Export(Record oRecord)
		{
			Application oExcel = null;
			try
			{
				// Excel-Automation starten
				// ------------------------
				Type oExcelType = Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
				// The COM class is created from its CLSID and cast to the interop Application.
				oExcel = (Application)Activator.CreateInstance(oExcelType);

				// Excel sichtbar machen und das Aktualisieren der Anzeige solange aussetzen, bis alle Werte eingegeben wurden
				// ---------------------------------------------------------------------------------------------------------
				oExcel.Visible = true;
				// Updating stays off while cells are written, so the visible window does not
				// redraw after each change; it is turned back on only on success.
				oExcel.ScreenUpdating = false;

				// Arbeitsmappe anlegen und in den Excel-Automation eintragen.
				Workbook oBook = CreateDefaultRecordBook(oExcel, oRecord);

				// The first sheet of the default book is passed to every signal helper as the
				// device sheet.
				Worksheet oDeviceSheet = oBook.Sheets[1];

				int oSignal = 0, oSignalCount = oRecord.Signals.Count;
				for (; oSignal < oSignalCount; oSignal++)
				{
					Signal oCurrentSignalRecord = oRecord.Signals[oSignal];
					// Each signal sheet is added after the current last sheet, so sheets follow
					// the order of oRecord.Signals.
					Worksheet oCurrentSignalSheet = oBook.Worksheets.Add(System.Type.Missing, oBook.Sheets[oBook.Sheets.Count], System.Type.Missing, System.Type.Missing);

					// oSignal is the signal's position in oRecord.Signals and becomes the helper's
					// SignalIndex.
					SignalSheetHelper oHelper = new SignalSheetHelper(oExcel, oBook, oDeviceSheet, oCurrentSignalSheet, oCurrentSignalRecord, oSignal);

					// Tabellenblatt dem Signal entsprechend aufbauen
					CreateSignalSheet(oHelper);
				}

				// Bereit zeigen.
				oDeviceSheet.Select();
				oExcel.Visible = true;
				oExcel.ScreenUpdating = true;
			}
			catch (Exception)
			{
				if (oExcel != null)
				{
					// Quits the instance started above so a half-built workbook is not left open,
					// then rethrows the original exception.
					oExcel.Quit();
				}

				throw;
			}
		}

		/// <summary>
		/// Exportiert die Signale der Geschwindigkeitsstatistik in eine Tabelle.
		/// </summary>
		/// <param name="oStatistic">Geschwindigkeitsstatistik.</param>
		public void Export(Statistic oStatistic)
		{
			Application oExcel = null;
			try
			{
				// Excel-Automation starten.
				Type oExcelType = Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
				oExcel = (Application)Activator.CreateInstance(oExcelType);

				// Excel sichtbar machen und das Aktualisieren der Anzeige solange aussetzen, bis alle Werte eingegeben wurden.
				oExcel.Visible = true;
				oExcel.ScreenUpdating = false;

				// Standard-Arbeitsmappe anlegen und in den Excel-Automation eintragen.
				Workbook oBook = CreateDefaultStatisticBook(oExcel);

				// Schreibzugriff auf erstes Tabellenblatt.
				Worksheet oSheet = oBook.Sheets[1];

				// Inhalt der Statistik in das Tabellenblatt schreiben.
				WriteStatisticInTheSheet(oBook, oSheet, oSheet.Cells[2, 2], oStatistic);

				// Bereit zeigen.
				oSheet.Select();
				oExcel.Visible = true;
				oExcel.ScreenUpdating = true;
			}
			catch (Exception)
			{
				if (oExcel != null)
				{
					oExcel.Quit();
				}

				throw;
			}
		}

		/// <summary>
		/// Builds a workbook for a long-term log: the default log book, an optional device-info
		/// sheet when oDeviceInfos is not null, then one sheet per record.
		/// </summary>
		public void Export(StringGroups oDeviceInfos, LongTermLog oLongTermLog)
		{
			Application oExcel = null;
			try
			{
				// Excel-Automation starten
				// ------------------------
				Type oExcelType = Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
				oExcel = (Application)Activator.CreateInstance(oExcelType);

				// Excel sichtbar machen und das Aktualisieren der Anzeige solange aussetzen, bis alle Werte eingegeben wurden
				// ---------------------------------------------------------------------------------------------------------
				oExcel.Visible = true;
				oExcel.ScreenUpdating = false;

				// Neue Arbeitsmappe erzeugen.
				Workbook oBook = CreateDefaultLongTermLogBook(oExcel, oLongTermLog);

				// Optional das Tabellenblatt mit den Geräteinformationen erstellen.
				if (oDeviceInfos != null)
				{
					CreateDeviceInfoSheet(oExcel, oBook, oDeviceInfos);
				}

				// Alle Messfahrten werden in einzelne Tabellenblätter dargestellt.
				int iSheetNum = 0;
				foreach (LtlRecord oRecord in oLongTermLog.Records)
				{
					Worksheet oSheet = CreateLongTermLogSheet(oExcel, oBook, oLongTermLog, oRecord);
					// Prefix increment numbers the sheets from 1: "Aufzeichnung 1", "Aufzeichnung
					// 2", and so on in record order.
					oSheet.Name = "Aufzeichnung " + ++iSheetNum;
				}

				// Erstes Tabellenblatt anzeigen.
				if (oBook != null && oBook.Sheets.Count > 0)
				{
					// Selecting sheet 1 leaves the workbook showing its first sheet rather than
					// the last record sheet added.
					oBook.Sheets[1].Select();
				}

				// Bereit zeigen.
				oExcel.Visible = true;
				oExcel.ScreenUpdating = true;
			}
			catch (Exception)
			{
				if (oExcel != null)
				{
					oExcel.Quit();
				}

				throw;
			}
		}

		#region SignalSheetHelper Implementation

		private partial class SignalSheetHelper
		{
			public NamesHelper Names;
			public RangesHelper Ranges;
			public RecordRangesHelper RecordRanges;

			#region Accessors

			public Signal Signal
			{
				get { return mSignal; }
				set { mSignal = value; }
			}

			public int SignalIndex
			{
				get { return mSignalIndex; }
				set { mSignalIndex = value; }
			}

			public List<SignalValue> SignalData
			{
				get { return mSignalData; }
				set { mSignalData = value; }
			}

			/// <summary>
			/// This and the other record counts below read through Signal, so Signal must be set
			/// before any of them is used.
			/// </summary>
			public int BaseRecordCount
			{
				get { return Signal.BaseRecord.Data.Count; }
			}

			public int HighRecordCount
			{
				get { return Signal.HighRecord.Data.Count; }
			}

			public int ThenRecordCount
			{
				get { return Signal.ThenRecord.Data.Count; }
			}

			public int M100RecordCount
			{
				get { return Signal.M100Record.Data.Count; }
			}

			public int MeasuredValuesCount
			{
				get { return SignalData.Count; }
			}

			/// <summary>
			/// Hidden from debugger variable windows, like the backing fields below, so inspecting
			/// the helper does not expand the COM objects.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Application Excel
			{
				get { return mExcel; }
				set { mExcel = value; }
			}

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Workbook Book
			{
				get { return mBook; }
				set { mBook = value; }
			}

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Worksheet Sheet
			{
				get { return mSheet; }
				set { mSheet = value; }
			}

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Worksheet Device
			{
				get { return mDevice; }
				set { mDevice = value; }
			}

			public string SheetName
			{
				// The name is computed only when the stored name equals string.Empty; any other
				// stored value, including null, is returned as it is.
				get { return mSheetName == string.Empty ? MakeSafetySheetName(Sheet, Signal.Title) : mSheetName; }
				set { mSheetName = value; }
			}

			#endregion

			#region Member Variables

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Signal mSignal;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private int mSignalIndex;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Application mExcel;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Workbook mBook;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Worksheet mSheet;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Worksheet mDevice;

			#endregion
		}

		#endregion
	}
}
