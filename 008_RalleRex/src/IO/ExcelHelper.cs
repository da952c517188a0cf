using System;

using ZALLELOR.Extensions;
using Excel = Microsoft.Office.Interop.Excel;


namespace RalleRex.IO {
	/// <summary>
	/// Hilfsfunktionen zu Excel.
	/// </summary>
	internal static class ExcelHelper {
		/// <summary>
		/// Gibt die entsprechenden Zellenwerte im Blatt als 'A1' zurück.
		/// </summary>
		/// <param name="oSheet"></param>
		/// <param name="nRow"></param>
		/// <param name="nCol"></param>
		/// <returns></returns>
		public static string CellAddress(this Excel.Worksheet oSheet, int nRow, int nCol) {
			// Relative A1 address without dollar signs, e.g. row 2, column 3 gives "C2".
			return oSheet.Cells[nRow, nCol].Address(false, false, Excel.XlReferenceStyle.xlA1);
		}

		/// <summary>
		/// Gibt einen Bereich der entsprechenden Zellen im Blatt als Excel.Range-Objekt zurück.
		/// </summary>
		/// <param name="oSheet"></param>
		/// <param name="nRunRow"></param>
		/// <param name="nRunCol"></param>
		/// <param name="nEndRow"></param>
		/// <param name="nEndCol"></param>
		/// <returns></returns>
		public static Excel.Range GetRange(this Excel.Worksheet oSheet, int nRunRow, int nRunCol, int nEndRow, int nEndCol) {
			string szRun = oSheet.CellAddress(nRunRow, nRunCol);
			string szEnd = oSheet.CellAddress(nEndRow, nEndCol);

			// Both corners are passed as A1 addresses, so the range spans from the start to the
			// end cell.
			return oSheet.Range[szRun, szEnd];
		}

		/// <summary>
		/// Gibt einen Bereich ausgehend von der Startzelle mit den entsprechender Anzahl Zeilen und Spalten zurück.
		/// </summary>
		/// <param name="oSheet"></param>
		/// <param name="nRow"></param>
		/// <param name="nCol"></param>
		/// <param name="nCntRow"></param>
		/// <param name="nCntCol"></param>
		/// <returns></returns>
		public static Excel.Range GetCntRange(this Excel.Worksheet oSheet, int nRow, int nCol, int nCntRow, int nCntCol) {
			// The counts include the start cell, so 3 rows from row 2 end at row 2 + 3 - 1 = 4;
			// counts of zero or less give a range reaching back past the start.
			return oSheet.GetRange(nRow, nCol, nRow + nCntRow - 1, nCol + nCntCol - 1);
		}

		/// <summary>
		/// Fragt ab, ob ein Bereichsnamen vorhanen ist.
		/// </summary>
		/// <param name="oBook"></param>
		/// <param name="szName"></param>
		/// <returns></returns>
		public static bool ExistsNamedRange(this Excel.Workbook oBook, string szName) {
			try {
				// Any COM error while enumerating the names is swallowed and reported as not
				// found.
				foreach(Excel.Name Current in oBook.Names)
					if(Current.Name == szName)
						return true;
			} catch { }
			return false;
		}

		public static Excel.Range GetNamedRange(this Excel.Workbook oBook, string szName) {
			try {
				// Returns null both when the name is absent and when enumeration fails.
				foreach(Excel.Name Current in oBook.Names)
					if(Current.Name == szName)
						return Current.RefersToRange;
			} catch { }
			return null;
		}
	}
}
