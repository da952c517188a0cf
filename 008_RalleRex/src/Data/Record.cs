using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using ZALLELOR.Extensions;

namespace RalleRex.Data
{
  /// <summary>
  /// One record (crash event) of the device: the info the device lists for it and, once read, its
  /// raw data with the 128-byte <see cref="RecordHeader"/> and the signals.
  /// </summary>
  /// <remarks>
  /// Raw layout after the header, at the offsets the header gives (from the start of the record):
  /// SignalCount fixed signal headers at SignalFixHeaderOffset, SignalCount variable signal headers
  /// (the names) at SignalVarHeaderOffset and, when Meter100HeaderOffset is not 0, SignalCount
  /// 100 m headers there. A signal's values lie at the header's DataOffset plus the signal's own
  /// offset: the base, the high and the then values, DataSize bytes each. The base values start
  /// BaseTime before the event, the high values HighTime before it, the then values at the event;
  /// each part has its own sampling in BaseClock steps. A 100 m value is a time stamp (seconds
  /// since 2000-01-01) followed by the value.
  /// </remarks>
  [Serializable, DebuggerDisplay(@"{GroupName,nq} {EventTime}", Type = @"{GetType().Name,nq}")]
  public sealed class Record : INotifyPropertyChanged
  {
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged(string szPropertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(szPropertyName));
    }

    /// <summary>The memory the record is in</summary>
    public byte MemoryIndex { get; set; }
    /// <summary>The index the record was requested with</summary>
    public ushort RequestIndex { get; set; }
    public DateTime EventTime { get; set; }
    public uint CrashDistance { get; set; }
    public byte CrashForceOriginal { get; set; }
    public byte CrashForceActual { get; set; }
    public string GroupName { get; set; } = "";
    public bool IsRevaluated { get; set; }

    public RecordHeader Header { get; private set; } = new RecordHeader();
    public List<Signal> Signals { get; private set; } = new List<Signal>();

    /// <summary>The raw data as the device sent it</summary>
    public byte[] RawData { get; private set; } = new byte[0];

    private bool mIsDataInterpreted;
    public bool IsDataInterpreted
    {
      get { return mIsDataInterpreted; }
      private set { mIsDataInterpreted = value; NotifyPropertyChanged(nameof(IsDataInterpreted)); }
    }

    /// <summary>Two entries are the same record when they stand for the same event in the same memory.</summary>
    public bool IsSameRecord(Record oRecord)
    {
      return oRecord != null
        && MemoryIndex == oRecord.MemoryIndex
        && EventTime == oRecord.EventTime
        && CrashDistance == oRecord.CrashDistance;
    }

    /// <summary>Takes the raw data; it is interpreted by InterpretRawData.</summary>
    public void SetFromByteArray(byte[] aData)
    {
      IsDataInterpreted = false;
      RawData = aData;
    }

    /// <summary>
    /// Parses the raw data into the header and the signals. A header that isn't valid throws
    /// InvalidDataException. A signal that can't be read is reported to OnFailedToInterpretSignal
    /// and left out; without that handler it throws too.
    /// </summary>
    public void InterpretRawData(FailedToInterpretDataDelegate OnFailedToInterpretHeader, FailedToInterpretDataDelegate OnFailedToInterpretSignal)
    {
      var oHeader = new RecordHeader();
      oHeader.SetFromByteArray(RawData, OnFailedToInterpretHeader);
      var oSignals = new List<Signal>();
      for (int nSignal = 0; nSignal < oHeader.SignalCount; nSignal++)
      {
        try
        {
          oSignals.Add(ReadSignal(oHeader, nSignal));
        }
        catch (Exception oException) when (OnFailedToInterpretSignal != null && (oException is InvalidDataException || oException is ArgumentException || oException is IndexOutOfRangeException))
        {
          OnFailedToInterpretSignal(oException.Message);
        }
      }
      Header = oHeader;
      Signals = oSignals;
      IsDataInterpreted = true;
    }

    private Signal ReadSignal(RecordHeader oHeader, int nSignal)
    {
      SignalFixHeader tFix = ReadStruct<SignalFixHeader>(oHeader.SignalFixHeaderOffset, nSignal, HeaderTypes.SignalFix);
      SignalVarHeader tVar = ReadStruct<SignalVarHeader>(oHeader.SignalVarHeaderOffset, nSignal, HeaderTypes.SignalVar);

      var oSignal = new Signal
      {
        SignalID = tFix.SignalID,
        BaseUnit = new BaseUnitInfo { BaseUnit = BaseUnitInfo.ConvertEnum(tFix.Unit), Divisor = tFix.Divisor, Multiplier = tFix.Multiplier },
        AxisIndex = tFix.AxisIndex,
        SensorName = tVar.SensorName,
        ChanelName = tVar.ChanelName,
        AxisName = tVar.AxisName,
      };
      var eType = (SignalTypes)tFix.SignalType;
      int nPosition = oHeader.DataOffset + (int)tFix.DataOffset;
      nPosition = ReadValues(oSignal.BaseRecord, eType, tFix.DataSize, oHeader.EventTime - oHeader.BaseTime, tFix.BaseSampling, tFix.BaseCount, oHeader, nPosition);
      nPosition = ReadValues(oSignal.HighRecord, eType, tFix.DataSize, oHeader.EventTime - oHeader.HighTime, tFix.HighSampling, tFix.HighCount, oHeader, nPosition);
      ReadValues(oSignal.ThenRecord, eType, tFix.DataSize, oHeader.EventTime, tFix.ThenSampling, tFix.ThenCount, oHeader, nPosition);

      oSignal.M100Record.Type = eType;
      oSignal.M100Record.DataSize = tFix.DataSize;
      if (oHeader.Meter100HeaderOffset != 0)
      {
        M100Header tM100 = ReadStruct<M100Header>(oHeader.Meter100HeaderOffset, nSignal, HeaderTypes.M100);
        int nM100Position = oHeader.DataOffset + (int)tM100.DataOffset;
        for (int nValue = 0; nValue < tM100.Count; nValue++, nM100Position += 4 + tFix.DataSize)
        {
          oSignal.M100Record.Data.Add(new SignalValue
          {
            TimeStamp = RawData.ToUI32(nM100Position).AsTime(),
            Type = eType,
            Size = tFix.DataSize,
            Value = CheckedSubArray(nM100Position + 4, tFix.DataSize),
            Source = SignalSources.M100Record
          });
        }
      }
      return oSignal;
    }

    private int ReadValues(SignalRelData oData, SignalTypes eType, int nDataSize, DateTime oRunRecord, int nSampling, int nCount, RecordHeader oHeader, int nPosition)
    {
      oData.Type = eType;
      oData.DataSize = nDataSize;
      oData.RunRecord = oRunRecord;
      oData.Sampling = TimeSpan.FromTicks(oHeader.BaseClock.Ticks * nSampling);
      for (int nValue = 0; nValue < nCount; nValue++, nPosition += nDataSize)
        oData.Data.Add(CheckedSubArray(nPosition, nDataSize));
      return nPosition;
    }

    private T ReadStruct<T>(int nOffset, int nIndex, HeaderTypes eType)
    {
      int nSize = Marshal.SizeOf(typeof(T));
      int nPosition = nOffset + nIndex * nSize;
      CheckedSubArray(nPosition, nSize);
      if ((HeaderTypes)(RawData[nPosition] & 0xF0) != eType)
        throw new InvalidDataException(Strings.DataError.RecRawDataGlobHeadType);
      return RawData.ByteArrayToStruct<T>(nPosition);
    }

    private byte[] CheckedSubArray(int nPosition, int nLength)
    {
      if (nPosition < 0 || nLength < 0 || nPosition + nLength > RawData.Length)
        throw new InvalidDataException(Strings.IOError.SectorContentLengthGreater);
      return RawData.SubArray(nPosition, nLength);
    }

    /// <summary>Fixed part of a signal header (27 bytes).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct SignalFixHeader
    {
      public byte Type;
      public byte SignalID;
      public byte SignalType;
      public byte DataSize;
      public byte Unit;
      public ushort Divisor;
      public ushort Multiplier;
      public ushort AxisIndex;
      public ushort BaseSampling;
      public ushort HighSampling;
      public ushort ThenSampling;
      public ushort BaseCount;
      public ushort HighCount;
      public ushort ThenCount;
      public uint DataOffset;
    }

    /// <summary>Variable part of a signal header: its names (49 bytes).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct SignalVarHeader
    {
      public byte Type;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
      public string SensorName;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
      public string ChanelName;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
      public string AxisName;
    }

    /// <summary>100 m header of a signal (7 bytes).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct M100Header
    {
      public byte Type;
      public ushort Count;
      public uint DataOffset;
    }
  }
}
