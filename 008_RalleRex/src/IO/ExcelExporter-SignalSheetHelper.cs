/*
 * Maps one signal's data onto an Excel workbook. The signal gets its own worksheet, and a
 * three-column block on a shared device sheet is chosen by the signal's index. SignalSheetHelper
 * holds the Excel objects and copies the signal's values. It then builds NamesHelper,
 * RecordRangesHelper and RangesHelper in that order, because both range helpers read Names while
 * their constructors attach workbook names to cell ranges. The outer class also provides A1
 * address helpers and linear lookups over the workbook's defined names, and BackColorHelper
 * supplies fill colours in the integer form Excel expects.
 */
using Microsoft.Office.Interop.Excel;
using ZALLELOR.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO.Compression;
using System.Reflection;

namespace RalleRex.IO
{
    public sealed partial class ExcelExporter
    {
        partial class SignalSheetHelper
        {
            /// <summary>
            /// The attribute keeps this list out of debugger variable views; it is created empty
            /// when the helper is constructed.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private List<Data.SignalValue> mSignalData = new List<Data.SignalValue> ();
            /// <summary>
            /// Starts as an empty string, not null.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string mSheetName = string.Empty;

            /// <summary>
            /// A public field, so every helper has its own colour set and changing one helper's
            /// colours leaves the others untouched.
            /// </summary>
            public BackColorHelper BackColors = new BackColorHelper();


            /// <summary>
            /// The order of the steps matters: the Excel objects and signal index are stored first,
            /// then the values are copied, and only then are the helpers created. This is because
            /// the helper constructors immediately evaluate ranges that read Sheet, Device and
            /// SignalIndex.
            /// </summary>
            public SignalSheetHelper (Application oExcel, Workbook oBook, Worksheet oDevice, Worksheet oSheet, Data.Signal oSignal, int nSignalIndex)
            {
                this.Excel = oExcel;
                this.Book = oBook;
                this.Device = oDevice;
                this.Sheet = oSheet;
                this.Signal = oSignal;
                this.SignalIndex = nSignalIndex;
                // Copies the values one by one in the signal's enumeration order, so later changes
                // to the Signal collection are not reflected in SignalData.
                foreach (var oSignalValue in this.Signal)
                {
                    this.SignalData.Add (oSignalValue);
                }
                // Names must be assigned before RecordRanges and Ranges, whose constructors
                // dereference Helper.Names to name their ranges; swapping these lines would hit a
                // null Names.
                this.Names = new NamesHelper (this);
                this.RecordRanges = new RecordRangesHelper (this);
                this.Ranges = new RangesHelper (this);
            }

            /// <summary>
            /// Builds a sheet name from szName via ToLetterAndDigit. Results longer than 31
            /// characters are cut to 27, while results of 28 to 31 characters are kept whole; a
            /// 40-character result becomes its first 27. An empty result falls back to a name built
            /// from the sheet's index.
            /// </summary>
            private string MakeSafetySheetName (Worksheet oSheet, string szName)
            {
                string szResult = szName.ToLetterAndDigit ();
                if (szResult.Length > 31)
                {
                    szResult = szResult.Substring (0, 27);
                }
                // Checked after the length cut so that an input with nothing left still gets a
                // name; for a sheet with Index 3 this yields "GenericName3".
                if (szResult.Length == 0)
                {
                    szResult = $"GenericName{oSheet.Index}";
                }
                return szResult;
            }


            /// <summary>
            /// Rows and columns are 1-based. Both absolute flags are false and the style is A1, so
            /// row 28, column 2 gives the relative address "B28" without dollar signs.
            /// </summary>
            public string CellAddress (int nRow, int nCol)
            {
                return Sheet.Cells[nRow, nCol].Address[false, false, XlReferenceStyle.xlA1, Missing.Value, Missing.Value];
            }

            /// <summary>
            /// Takes two opposite corners and builds the range on Sheet from their A1 addresses;
            /// (28, 2, 32, 3) gives B28:C32.
            /// </summary>
            public Range GetRange (int nRunRow, int nRunCol, int nEndRow, int nEndCol)
            {
                return (Range)Sheet.Range[CellAddress (nRunRow, nRunCol), CellAddress (nEndRow, nEndCol)];
            }

            /// <summary>
            /// Takes a start cell plus row and column counts, so the end cell is start + count - 1.
            /// For example, (28, 2, 5, 2) ends at row 32, column 3, which is B28:C32. A count of
            /// zero puts the end one row or column before the start.
            /// </summary>
            public Range GetCntRange (int nRow, int nCol, int nCntRow, int nCntCol)
            {
                return (Range)Sheet.Range[CellAddress (nRow, nCol), CellAddress (nRow + nCntRow - 1, nCol + nCntCol - 1)];
            }

            /// <summary>
            /// Scans Book.Names in order and stops at the first exact, case-sensitive string match
            /// with Name. If no name matches, or the scan throws, the result is false.
            /// </summary>
            public bool ExistsNamedRange (string szName)
            {
                try
                {
                    foreach (Name oName in Book.Names)
                    {
                        if (oName.Name == szName)
                        {
                            return true;
                        }
                    }
                }
                catch
                {
                    /* jen pro prípad, kdyby velikost kolekce nesouhlasila s tím co je v ní 
                     * (nemelo by se to stát!!!)
                     */
                }
                return false;
            }

            /// <summary>
            /// Same scan as ExistsNamedRange, but returns the matched name's RefersToRange. Any
            /// exception during the scan, including one raised while reading RefersToRange, is
            /// swallowed, and the method then returns null, just as it does when no name matches.
            /// </summary>
            public Range GetNamedRange (string szName)
            {
                try
                {
                    foreach (Name oName in Book.Names)
                    {
                        if (oName.Name == szName)
                        {
                            return oName.RefersToRange;
                        }
                    }
                }
                catch
                {
                    /* jen pro prípad, kdyby velikost kolekce nesouhlasila s tím co je v ní 
                     * (nemelo by se to stát!!!)
                     */
                }
                return null;
            }


            /// <summary>
            /// Produces the workbook name strings for this signal by appending a fixed two-letter
            /// suffix to Helper.SheetName. With a sheet name of "Sig1", BaseValue is "Sig1BV" and
            /// LineData is "Sig1LD".
            /// </summary>
            public class NamesHelper
            {
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                SignalSheetHelper Helper;

                /// <summary>
                /// The suffixes must stay distinct from one another, because two properties sharing
                /// a suffix would produce the same workbook name for different ranges.
                /// </summary>
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtScrollFirst = "SF";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtScrollCount = "SC";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtItemFirst = "IF";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtItemCount = "IC";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtItemsTime = "IT";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtItemsData = "ID";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtValueFirst = "VF";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtValueLast = "VL";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtBaseValue = "BV";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtHighValue = "HV";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtThenValue = "TV";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtM100Value = "MV";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtLineValue = "LV";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtBaseTime = "BT";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtHighTime = "HT";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtThenTime = "TT";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtM100Time = "MT";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtLineTime = "LT";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtBaseData = "BD";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtHighData = "HD";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtThenData = "TD";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtM100Data = "MD";
                [DebuggerBrowsable (DebuggerBrowsableState.Never)]
                const string ExtLineData = "LD";


                public NamesHelper (SignalSheetHelper oHelper)
                {
                    Helper = oHelper;
                }

                /// <summary>
                /// Each property is recomputed on every read, so the names always follow the
                /// current SheetName rather than the value it had when the helper was built.
                /// </summary>
                public string ScrollFirst => Helper.SheetName + ExtScrollFirst;
                public string ScrollCount => Helper.SheetName + ExtScrollCount;
                public string ItemFirst => Helper.SheetName + ExtItemFirst;
                public string ItemCount => Helper.SheetName + ExtItemCount;
                public string ItemsTime => Helper.SheetName + ExtItemsTime;
                public string ItemsData => Helper.SheetName + ExtItemsData;
                public string ValueFirst => Helper.SheetName + ExtValueFirst;
                public string ValueLast => Helper.SheetName + ExtValueLast;
                public string BaseValue => Helper.SheetName + ExtBaseValue;
                public string HighValue => Helper.SheetName + ExtHighValue;
                public string ThenValue => Helper.SheetName + ExtThenValue;
                public string M100Value => Helper.SheetName + ExtM100Value;
                public string LineValue => Helper.SheetName + ExtLineValue;
                public string BaseTime => Helper.SheetName + ExtBaseTime;
                public string HighTime => Helper.SheetName + ExtHighTime;
                public string ThenTime => Helper.SheetName + ExtThenTime;
                public string M100Time => Helper.SheetName + ExtM100Time;
                public string LineTime => Helper.SheetName + ExtLineTime;
                public string BaseData => Helper.SheetName + ExtBaseData;
                public string HighData => Helper.SheetName + ExtHighData;
                public string ThenData => Helper.SheetName + ExtThenData;
                public string M100Data => Helper.SheetName + ExtM100Data;
                public string LineData => Helper.SheetName + ExtLineData;
            }



            /// <summary>
            /// ColorTranslator.ToOle packs the colour as blue, green and red bytes from high to
            /// low. White becomes 16777215, and Base (204, 255, 204) becomes 204*65536 + 255*256 +
            /// 204 = 13434828.
            /// </summary>
            public class BackColorHelper
            {
                public int Sheet = ColorTranslator.ToOle (Color.White);
                public int Base = ColorTranslator.ToOle (Color.FromArgb (204, 255, 204));
                public int High = ColorTranslator.ToOle (Color.FromArgb (255, 204, 152));
                public int Then = ColorTranslator.ToOle (Color.FromArgb (204, 255, 255));
                public int M100 = ColorTranslator.ToOle (Color.FromArgb (255, 255, 204));

                public BackColorHelper ()
                {
                }
            }



            /// <summary>
            /// Describes the fixed layout of the signal sheet. Each getter builds a fresh Range
            /// from Helper.Sheet on every read. The constructor attaches workbook names to the item
            /// cells and to the Base, High, Then and M100 value, time and data ranges, so the
            /// record counts must already be available when it runs.
            /// </summary>
            public class RangesHelper
            {
                SignalSheetHelper Helper;

                public RangesHelper (SignalSheetHelper oHelper)
                {
                    Helper = oHelper;

                    /// navázání jména definovaného v listu se skutečnou bunkou
                    ItemFirst.Name = Helper.Names.ItemFirst;
                    ItemCount.Name = Helper.Names.ItemCount;

                    // All four blocks are named unconditionally, even when a block's record count
                    // is zero.
                    BaseValue.Name = Helper.Names.BaseValue;
                    HighValue.Name = Helper.Names.HighValue;
                    ThenValue.Name = Helper.Names.ThenValue;
                    M100Value.Name = Helper.Names.M100Value;

                    BaseTime.Name = Helper.Names.BaseTime;
                    HighTime.Name = Helper.Names.HighTime;
                    ThenTime.Name = Helper.Names.ThenTime;
                    M100Time.Name = Helper.Names.M100Time;

                    BaseData.Name = Helper.Names.BaseData;
                    HighData.Name = Helper.Names.HighData;
                    ThenData.Name = Helper.Names.ThenData;
                    M100Data.Name = Helper.Names.M100Data;
                }


                /// <summary>
                /// Layout rows are fixed: the scroll rows are E2:N2 and E3:N3, and the chart area
                /// is B5:O25. The titles are in column B (2), the item inputs in column C (3), and
                /// the displayed values in column O (15), all on rows 2 and 3.
                /// </summary>
                public Range ScrollFirst => (Range)Helper.Sheet.Range["E2:N2"];
                public Range ScrollCount => (Range)Helper.Sheet.Range["E3:N3"];
                public Range CrashChart => (Range)Helper.Sheet.Range["B5:O25"];
                public Range ItemFirstTitle => (Range)Helper.Sheet.Cells[2, 2];
                public Range ItemCountTitle => (Range)Helper.Sheet.Cells[3, 2];
                public Range ItemFirstValue => (Range)Helper.Sheet.Cells[2, 15];
                public Range ItemCountValue => (Range)Helper.Sheet.Cells[3, 15];
                public Range ItemFirst => (Range)Helper.Sheet.Cells[2, 3];
                public Range ItemCount => (Range)Helper.Sheet.Cells[3, 3];
                public Range BaseTitle => Helper.GetRange (27, 2, 27, 3);
                public Range HighTitle => Helper.GetRange (27, 5, 27, 6);
                public Range ThenTitle => Helper.GetRange (27, 8, 27, 9);
                public Range M100Title => Helper.GetRange (27, 11, 27, 12);
                /// <summary>
                /// Records start on row 28 and run for the block's record count. With
                /// BaseRecordCount 5, BaseValue is B28:C32; a count of zero makes the end row 27.
                /// </summary>
                public Range BaseValue => Helper.GetRange (28, 2, 28 + Helper.BaseRecordCount - 1, 3);
                public Range HighValue => Helper.GetRange (28, 5, 28 + Helper.HighRecordCount - 1, 6);
                public Range ThenValue => Helper.GetRange (28, 8, 28 + Helper.ThenRecordCount - 1, 9);
                public Range M100Value => Helper.GetRange (28, 11, 28 + Helper.M100RecordCount - 1, 12);
                public Range LineValue
                {
                    get
                    {
                        // Always starts from the Base name and adds the High, Then and M100 names
                        // only when their counts are positive, joining them with ";". With counts
                        // High 0, Then 4 and M100 0, the reference is the BaseValue name followed
                        // by the ThenValue name. These names only resolve after the constructor
                        // has attached them.
                        string szLineValue = Helper.Names.BaseValue;
                        if (Helper.HighRecordCount > 0)
                        {
                            szLineValue += ";" + Helper.Names.HighValue;
                        }
                        if (Helper.ThenRecordCount > 0)
                        {
                            szLineValue += ";" + Helper.Names.ThenValue;
                        }
                        if (Helper.M100RecordCount > 0)
                        {
                            szLineValue += ";" + Helper.Names.M100Value;
                        }
                        return (Range)Helper.Sheet.Range[szLineValue];
                    }
                }
                /// <summary>
                /// The time ranges are the first column of each two-column block (B, E, H, K),
                /// using the same record-count row span as the matching value range.
                /// </summary>
                public Range BaseTime => Helper.GetRange (28, 2, 28 + Helper.BaseRecordCount - 1, 2);
                public Range HighTime => Helper.GetRange (28, 5, 28 + Helper.HighRecordCount - 1, 5);
                public Range ThenTime => Helper.GetRange (28, 8, 28 + Helper.ThenRecordCount - 1, 8);
                public Range M100Time => Helper.GetRange (28, 11, 28 + Helper.M100RecordCount - 1, 11);
                public Range LineTime
                {
                    get
                    {
                        string szLineTime = Helper.Names.BaseTime;
                        if (Helper.HighRecordCount > 0)
                        {
                            szLineTime += ";" + Helper.Names.HighTime;
                        }
                        if (Helper.ThenRecordCount > 0)
                        {
                            szLineTime += ";" + Helper.Names.ThenTime;
                        }
                        if (Helper.M100RecordCount > 0)
                        {
                            szLineTime += ";" + Helper.Names.M100Time;
                        }
                        return (Range)Helper.Sheet.Range[szLineTime];
                    }
                }
                /// <summary>
                /// The data ranges are the second column of each block (C, F, I, L). LineData below
                /// combines them by name in the same way as LineValue.
                /// </summary>
                public Range BaseData => Helper.GetRange (28, 3, 28 + Helper.BaseRecordCount - 1, 3);
                public Range HighData => Helper.GetRange (28, 6, 28 + Helper.HighRecordCount - 1, 6);
                public Range ThenData => Helper.GetRange (28, 9, 28 + Helper.ThenRecordCount - 1, 9);
                public Range M100Data => Helper.GetRange (28, 12, 28 + Helper.M100RecordCount - 1, 12);
                public Range LineData
                {
                    get
                    {
                        string szLineData = Helper.Names.BaseData;
                        if (Helper.HighRecordCount > 0)
                        {
                            szLineData += ";" + Helper.Names.HighData;
                        }
                        if (Helper.ThenRecordCount > 0)
                        {
                            szLineData += ";" + Helper.Names.ThenData;
                        }
                        if (Helper.M100RecordCount > 0)
                        {
                            szLineData += ";" + Helper.Names.M100Data;
                        }
                        return (Range)Helper.Sheet.Range[szLineData];
                    }
                }
            }


            /// <summary>
            /// Describes this signal's column block on the device sheet. The constructor names
            /// Value, Time and Data with the Line names, so those workbook names point at the
            /// device sheet rather than the signal sheet. The field initialisers run before the
            /// constructor body, so the layout constants are set when these ranges are first
            /// evaluated.
            /// </summary>
            public class RecordRangesHelper
            {
                SignalSheetHelper Helper;

                /// <summary>
                /// Recomputed on each read, so every signal takes three columns starting at column
                /// 5 (E). SignalIndex 2 gives an offset of 6, so its block starts at column 11 (K)
                /// and spans K to M.
                /// </summary>
                int ColOffset => Helper.SignalIndex * 3;
                /// <summary>
                /// Row 10 is the block's title row; rows 11 and 12 follow for channel and axis, and
                /// the records begin at row 13.
                /// </summary>
                int RowFirst = 10;
                int ColFirst = 5;
                int ColCount = 3;


                public RecordRangesHelper (SignalSheetHelper oHelper)
                {
                    Helper = oHelper;
                    Value.Name = Helper.Names.LineValue;
                    Time.Name = Helper.Names.LineTime;
                    Data.Name = Helper.Names.LineData;
                }


                /// <summary>
                /// Each range is built on Helper.Device by passing ExcelHelper.GetCntRange a start
                /// row and column plus row and column counts; the title uses a count of 1 row and 3
                /// columns.
                /// </summary>
                public Range Title => ExcelHelper.GetCntRange (Helper.Device, RowFirst, ColFirst + ColOffset, 1, ColCount);
                public Range Chanel => ExcelHelper.GetCntRange (Helper.Device, RowFirst + 1, ColFirst + ColOffset, 1, ColCount);
                public Range Axis => ExcelHelper.GetCntRange (Helper.Device, RowFirst + 2, ColFirst + ColOffset, 1, ColCount);
                /// <summary>
                /// Spans rows 10 to 12, covering the title, channel and axis rows together across
                /// the block's three columns.
                /// </summary>
                public Range Description => ExcelHelper.GetCntRange (Helper.Device, RowFirst, ColFirst + ColOffset, 3, ColCount);
                /// <summary>
                /// Record rows start at RowFirst + 3 = 13. With SignalIndex 1 and
                /// MeasuredValuesCount 100, the arguments are row 13, column 8 (H), 100 rows and 3
                /// columns. Time, Source and Data take the block's first, second and third column
                /// over the same rows.
                /// </summary>
                public Range Value => ExcelHelper.GetCntRange (Helper.Device, RowFirst + 3, ColFirst + ColOffset, Helper.MeasuredValuesCount, ColCount);
                public Range Time => ExcelHelper.GetCntRange (Helper.Device, RowFirst + 3, ColFirst + ColOffset, Helper.MeasuredValuesCount, 1);
                public Range Source => ExcelHelper.GetCntRange (Helper.Device, RowFirst + 3, ColFirst + 1 + ColOffset, Helper.MeasuredValuesCount, 1);
                public Range Data => ExcelHelper.GetCntRange (Helper.Device, RowFirst + 3, ColFirst + 2 + ColOffset, Helper.MeasuredValuesCount, 1);
            }
        }
    }
}
