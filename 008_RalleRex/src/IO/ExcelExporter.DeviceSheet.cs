/*
 * Exports one signal into its record block on a device sheet through Excel interop. Header cells
 * get the sensor, channel and axis names, and the description block gets fixed styling. Each
 * sample is then decoded into a row of time, source tag and value, and the rows are written to the
 * sheet together. When there are samples, the value cells are coloured by conditional formats that
 * read the source-tag column, and that column is then hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZALLELOR;
using ZALLELOR.Extensions;
using ZALLELOR.Map;
using ZALLELOR.Win32Api;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel;
using RalleRex.Data;

namespace RalleRex.IO
{
    public sealed partial class ExcelExporter 
    {
        /// <summary>
        /// Reads the target cells from oHelper.RecordRanges and the colours from
        /// oHelper.BackColors, so those ranges must already point at this signal's block. An empty
        /// signal still gets its header and description formatting, but no data rows.
        /// </summary>
        private void WriteMeasuredValuesInTheDeviceSheet(SignalSheetHelper oHelper)
        {
            // Copying the enumerable into a list gives a known count to size the array and lets
            // each sample be read by index.
            List<SignalValue> oMeasuredValues = new List<SignalValue>();
            foreach(SignalValue oMeasuredValue in oHelper.Signal) oMeasuredValues.Add(oMeasuredValue);

            // Each header range is merged before it gets its text, so the name fills the merged
            // area.
            oHelper.RecordRanges.Title.Merge();
            oHelper.RecordRanges.Title.Value2   = oHelper.Signal.SensorName;
            oHelper.RecordRanges.Chanel.Merge();
            oHelper.RecordRanges.Chanel.Value2  = oHelper.Signal.ChanelName;
            oHelper.RecordRanges.Axis.Merge();
            oHelper.RecordRanges.Axis.Value2    = oHelper.Signal.AxisName;

            oHelper.RecordRanges.Description.Font.Bold                  = true;
            oHelper.RecordRanges.Description.HorizontalAlignment        =
                Excel.XlHAlign.xlHAlignCenter;
            oHelper.RecordRanges.Description.Borders.Weight             =
                XlBorderWeight.xlHairline;
            oHelper.RecordRanges.Description.BorderAround
            (
                Excel.XlLineStyle.xlContinuous, 
                Excel.XlBorderWeight.xlMedium,        
                Excel.XlColorIndex.xlColorIndexAutomatic,
                ColorTranslator.ToOle(Color.Black)
            );

            // With no samples the value range is never assigned, and the formatting block below is
            // skipped for the same reason.
            if (oMeasuredValues.Count > 0)
            {
                // One row per sample, with column 0 for the timestamp, column 1 for the source tag
                // and column 2 for the decoded value; the shape must fit RecordRanges.Value for
                // every cell to land.
                object[,] arrayOfValues = new object[oMeasuredValues.Count, 3];
                for (int i = 0; i < oMeasuredValues.Count; i++)
                {
                    SignalValue oMeasuredValue  = oMeasuredValues[i];
                    arrayOfValues[i, 0]         = oMeasuredValue.TimeStamp;
                    string sSource              = "";
                    // A computed sample is tagged CALC whatever its Source is; a measured sample
                    // from a source not listed below keeps the empty tag.
                    if (oMeasuredValue.IsMeasured == false)     sSource = "CALC";
                    else
                    {
                        switch (oMeasuredValue.Source)
                        {
                            case SignalSources.BaseRecord:      sSource = "BASE";       break;
                            case SignalSources.HighRecord:      sSource = "HIGH";       break;
                            case SignalSources.ThenRecord:      sSource = "THEN";       break;
                            case SignalSources.M100Record:      sSource = "M100";       break;
                        }
                    }
                    arrayOfValues[i, 1]         = sSource;

                    // Types with no case below leave null, which writes an empty cell.
                    object oValue = null;
                    switch (oMeasuredValue.Type)
                    {
                        case SignalTypes.Bool: 
                            oValue = oMeasuredValue.Value[0];                           
                            break;
                        case SignalTypes.Bit:
                            // Only the lowest bit of the last byte counts; for example, a last
                            // byte of 0x06 gives 0.
                            oValue = oMeasuredValue.Value[oMeasuredValue.Value.Length - 1] & 0x01;
                            break;
                        case SignalTypes.GpsPoint:
                            oValue = new GeoPoint(oMeasuredValue.Value).ToString(GeoSquare.Formats.Degrees);
                            break;
                        case SignalTypes.Unsigned:
                            ulong? uValue = null;
                            // Any size other than 1, 2, 4 or 8 leaves uValue null, and the cell
                            // then shows "error". The multi-byte reads use BitConverter, so they
                            // follow the machine's byte order.
                            switch (oMeasuredValue.Size)
                            {
                                case 1: uValue = (ulong)oMeasuredValue.Value[0];        break;
                                case 2: uValue = BitConverter.ToUInt16(oMeasuredValue.Value, 0);   break;
                                case 4: uValue = BitConverter.ToUInt32(oMeasuredValue.Value, 0);   break;
                                case 8: uValue = BitConverter.ToUInt64(oMeasuredValue.Value, 0);   break;
                            }
                            if(uValue.HasValue)
                            {
                                BaseUnitInfo oUnit = oHelper.Signal.BaseUnit;
                                // With an identity unit the value is cast back to its stored
                                // width, so Excel gets an integer of that size. Otherwise it
                                // becomes a scaled double; for example, a raw 250 with Multiplier
                                // 1 and Divisor 10 gives 25.0.
                                if(oUnit.Divisor == 1 && oUnit.Multiplier == 1)
                                {
                                    switch(oMeasuredValue.Size)
                                    {
                                        case 1:     oValue = (byte)uValue;      break;
                                        case 2:     oValue = (ushort)uValue;    break;
                                        case 4:     oValue = (uint)uValue;      break;
                                        case 8:     oValue = (ulong)uValue;     break;
                                    }
                                }
                                else
                                    oValue = ((double)uValue * oUnit.Multiplier) / oUnit.Divisor;
                            }
                            else
                                oValue = "error";
                            break;
                        case SignalTypes.Signed:
                            long? iValue = null;
                            switch(oMeasuredValue.Size)
                            {
                                // The sbyte cast sign-extends a single byte, so 0xFF becomes -1
                                // rather than 255.
                                case 1: iValue = (sbyte)oMeasuredValue.Value[0];        break;
                                case 2: iValue = BitConverter.ToInt16(oMeasuredValue.Value, 0);    break;
                                case 4: iValue = BitConverter.ToInt32(oMeasuredValue.Value, 0);    break;
                                case 8: iValue = BitConverter.ToInt64(oMeasuredValue.Value, 0);    break;
                            }
                            if(iValue.HasValue)
                            {
                                BaseUnitInfo oUnit = oHelper.Signal.BaseUnit;
                                if(oUnit.Divisor == 1 && oUnit.Multiplier == 1)
                                {
                                    switch(oMeasuredValue.Size)
                                    {
                                        case 1:     oValue = (sbyte)iValue;     break;
                                        case 2:     oValue = (short)iValue;     break;
                                        case 4:     oValue = (int)iValue;       break;
                                        case 8:     oValue = (long)iValue;      break;
                                    }
                                }
                                else
                                    oValue = ((double)iValue * oUnit.Multiplier) / oUnit.Divisor;
                            }
                            else
                                oValue = "error";
                            break;      
                        
                        // ASCII and UTF8 are decoded the same way.
                        case SignalTypes.ASCII:
                        case SignalTypes.UTF8:
                            oValue = oMeasuredValue.Value.ToUtf8String();                     
                            break;
                        case SignalTypes.TimeStamp:
                            // Only the first four bytes are read as a UInt32 before they are
                            // turned into a time value.
                            oValue = BitConverter.ToUInt32(oMeasuredValue.Value, 0).AsTime();
                            break;
                    }
                    arrayOfValues[i, 2]         = oValue;                 
                }
                // The whole table goes to the sheet in one Value2 assignment instead of one call
                // per cell.
                oHelper.RecordRanges.Value.Value2   = arrayOfValues;
            }
            
            if (oMeasuredValues.Count > 0)
            {
                // The time cells show milliseconds.
                oHelper.RecordRanges.Time.NumberFormat              = "hh:mm:ss.000";

                oHelper.RecordRanges.Value.HorizontalAlignment      = XlHAlign.xlHAlignRight;
                oHelper.RecordRanges.Value.Borders.Weight           = XlBorderWeight.xlHairline;
                oHelper.RecordRanges.Value.BorderAround(
                        Excel.XlLineStyle.xlContinuous,
                        Excel.XlBorderWeight.xlMedium,
                        Excel.XlColorIndex.xlColorIndexAutomatic);

                // The Offset moves the source range up so that it starts in row 1.
                Range rSource                                       = oHelper.RecordRanges.Source.Offset[-(oHelper.RecordRanges.Source.Row - 1)];
                                
                // Address[false, true] keeps the row relative and the column absolute, so each
                // value cell's condition reads the source-tag column and the row follows the cell
                // being formatted.
                string sValue                                       = ((Range)rSource.Cells[1, 1]).Address[false, true];

                // The M100 colour is the default fill. The conditions below override it for BASE,
                // HIGH and THEN rows, so CALC and M100 rows both keep this colour.
                oHelper.RecordRanges.Value.Interior.Color           = oHelper.BackColors.M100;

                // The condition formulas use German-locale syntax, with WENN and semicolon
                // separators. Each one compares the row's source tag with a fixed literal.
                dynamic oCondition                                  = oHelper.RecordRanges.Value.FormatConditions.Add(XlFormatConditionType.xlExpression, XlFormatConditionOperator.xlEqual, "=WENN(" + sValue + "=\"BASE\";WAHR;FALSE)", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                oCondition.Interior.Color                           = oHelper.BackColors.Base;

                oCondition                                          = oHelper.RecordRanges.Value.FormatConditions.Add(XlFormatConditionType.xlExpression, XlFormatConditionOperator.xlEqual, "=WENN(" + sValue + "=\"HIGH\";WAHR;FALSE)", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                oCondition.Interior.Color                           = oHelper.BackColors.High;

                oCondition                                          = oHelper.RecordRanges.Value.FormatConditions.Add(XlFormatConditionType.xlExpression, XlFormatConditionOperator.xlEqual, "=WENN(" + sValue + "=\"THEN\";WAHR;FALSE)", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                oCondition.Interior.Color                           = oHelper.BackColors.Then;

                // The source column is only hidden, not cleared, because the conditional formats
                // still read its values.
                oHelper.RecordRanges.Source.EntireColumn.Hidden = true;
            }            
        }
    }
}
