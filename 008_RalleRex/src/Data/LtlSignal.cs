/*
 * Decodes one signal description from a fixed-size packed binary header. FromStream reads
 * HeaderSize bytes at the stream's current position and passes them to FromByteArray, which
 * converts them into the private tagHeader struct. The public properties decode that stored header
 * each time they are read, and ValueType passes the decoded source and signal IDs to LtlConverter.
 */
using ZALLELOR.Extensions;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using LanmeNix;


namespace RalleRex.Data
  {
  /// <summary>
  /// Beschreibt einen LZP-Signaltypen, der aus einem LZP extrahiert wurde.
  /// </summary>
  [DebuggerDisplay("{SensorName,nq}/{SignalName,nq}", Type = "{GetType().Name,nq}")]
  public class LtlSignal
    {
    private tagHeader RawHeader;

    #region public
    /// <summary>
    /// The signal ID uses only the low seven bits of wSignalID, and the source ID uses bits 8 to
    /// 15. For example, 0x0281 gives signal 0x01 and source 0x02. Bit 7 feeds neither property.
    /// </summary>
    public SignalIDs SignalID { get { return (RawHeader.wSignalID & 0x7F).AsExtValue<SignalIDs>(); } }
    public SourceIDs SourceID { get { return ((RawHeader.wSignalID >> 8) & 0xFF).AsExtValue<SourceIDs>(); } }
    public int SIFactor { get { return RawHeader.wSIFactor; } }
    public int SIDevisor { get { return RawHeader.wSIDevisor; } }
    public SignalTypes SignalType { get { return RawHeader.bySignalType.AsExtValue<SignalTypes>(); } }
    public int TypeSize { get { return RawHeader.byTypeSize; } }
    public int AxisCount { get { return RawHeader.byAxisCount; } }
    public BaseUnits Unit
      {
      get
        {
        BaseUnits eUnits = BaseUnits.Unknown;
        try
          {
          // Any exception from the conversion is swallowed, so an unknown unit byte yields
          // BaseUnits.Unknown.
          eUnits = BaseUnitInfo.ConvertEnum(RawHeader.byUnit);
          }
        catch { }
        return eUnits;
        }
      }
    public string SensorName { get { return RawHeader.szSensorName; } }
    public string SignalName { get { return RawHeader.szSignalName; } }
    /// <summary>
    /// Axis names are stored as one semicolon-separated string, so "X;Y;Z" yields three entries.
    /// </summary>
    public string[] AxisNames { get { return RawHeader.szAxisNames.Split(';'); } }
    public ValueTypes ValueType { get { return LtlConverter.ToValueTypes(SourceID, SignalID); } }
    #endregion public

    #region private
    private LtlSignal() { }
    /// <summary>
    /// Ein Signal wird durch seine Headerinformationen beschrieben. Diese Methode extrahiert einen solchen.
    /// </summary>
    public static LtlSignal FromStream(FileStream oStream)
      {
      // Lese Header ab der aktuellen Position des Streams.
      byte[] aHeaderInfo = new byte[HeaderSize];
      // Reading advances the stream, so repeated calls read consecutive headers.
      oStream.Read(aHeaderInfo, 0, aHeaderInfo.Length);

      return LtlSignal.FromByteArray(aHeaderInfo, 0);
      }
    public static LtlSignal FromByteArray(byte[] aData, int nPosition)
      {
      return new LtlSignal()
        {
        RawHeader = aData.ByteArrayToStruct<tagHeader>(nPosition)
        };
      }
    #endregion private

    #region private structs
    /// <summary>
    /// Pack = 1 removes padding, so ten bytes of numeric fields are followed directly by three
    /// 16-character text fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct tagHeader
      {
      public UInt16 wSignalID;
      public UInt16 wSIFactor;
      public UInt16 wSIDevisor;
      public Byte bySignalType;
      public Byte byTypeSize;
      public Byte byAxisCount;
      public Byte byUnit;
      [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
      public string szSensorName;
      [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
      public string szSignalName;
      [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
      public string szAxisNames;
      }

    /// <summary>
    /// HeaderSize is derived from the marshaled layout, so changing any field of tagHeader changes
    /// how many bytes FromStream reads.
    /// </summary>
    public static readonly int HeaderSize = Marshal.SizeOf(typeof(tagHeader));
    #endregion private structs
    }
  }
