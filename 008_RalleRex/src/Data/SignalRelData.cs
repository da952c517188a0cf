using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace RalleRex.Data
{
  /// <summary>
  /// Signal data with relative time stamps: the values follow each other at the Sampling interval
  /// from RunRecord on. The twin of <see cref="SignalAbsData"/>, whose values carry their own time.
  /// </summary>
  [Serializable, DebuggerDisplay(@"{RunRecord.ToString(""dd.MM.yyyy hh:mm:ss,ffff""),nq} - {Data.Count} x {Sampling}", Type = @"{GetType().Name,nq}")]
  public sealed class SignalRelData : IEnumerable
  {
    /// <summary>The time of the first value</summary>
    public DateTime RunRecord { get; internal set; }

    /// <summary>The time of the last value</summary>
    public DateTime EndRecord
    {
      get { return Data.Count <= 0 ? RunRecord : RunRecord + TimeSpan.FromTicks(Sampling.Ticks * (Data.Count - 1)); }
    }

    /// <summary>The time between two values</summary>
    public TimeSpan Sampling { get; internal set; }

    /// <summary>The value type</summary>
    public SignalTypes Type { get; internal set; }

    /// <summary>The size of one value in bytes</summary>
    public int DataSize { get; internal set; }

    /// <summary>The record part these values come from</summary>
    public SignalSources Source { get; internal set; }

    /// <summary>The raw values, one array each</summary>
    public Collection<byte[]> Data { get; } = new Collection<byte[]>();

    /// <summary>The bytes the values take in the device memory</summary>
    public int MemorySize
    {
      get { return Data.Count * DataSize; }
    }

    /// <summary>Enumerates the values as <see cref="SignalValue"/> with their time stamps</summary>
    public IEnumerator GetEnumerator()
    {
      for (int nIndex = 0; nIndex < Data.Count; nIndex++)
      {
        yield return new SignalValue
        {
          TimeStamp = RunRecord + TimeSpan.FromTicks(Sampling.Ticks * nIndex),
          Type = Type,
          Size = DataSize,
          Value = Data[nIndex],
          Source = Source
        };
      }
    }
  }
}
