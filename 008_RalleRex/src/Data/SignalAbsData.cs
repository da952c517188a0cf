using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections;
using System.Linq;
using System.Diagnostics;

namespace RalleRex.Data
{
  /// <summary>Abstract signal data</summary>
  [Serializable, DebuggerDisplay(@"{RunRecord.ToString(""dd.MM.yyyy hh:mm:ss,ffff""),nq} - {(EndRecord - RunRecord).ToString(""G""),nq}", Type = @"{GetType().Name,nq}")]
  public sealed class SignalAbsData : INotifyPropertyChanged, IEnumerable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] SignalTypes mType;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] int mDataSize = 0;

    /// <summary>Occurs when property is added, changes or deleted from the <see cref="ObservableCollection{T}"/></summary>
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Raise <see cref="PropertyChanged"/> event</summary>
    /// <param name="szPropertyName">The property name</param>
    public void NotifyPropertyChanged(string szPropertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(szPropertyName));
    }

    /// <summary>Return an enumerator that iterates through data collection</summary>
    public IEnumerator GetEnumerator()
    {
      // Count is read once before iterating, so items added while enumerating are not yielded.
      for (int nSize = Data.Count, nIndex = 0; nIndex < nSize; nIndex++)
      {
        SignalValue oCurrent = Data[nIndex];
        yield return oCurrent;
      }
    }

    /// <summary>Get the record run time</summary>
    [DebuggerDisplay(@"{RunRecord.ToString(""dd.MM.yyyy hh:mm:ss,ffff""),nq}", Type = @"{RunRecord.GetType().Name,nq}")]
    public DateTime RunRecord
    {
      // Empty data gives DateTime.MinValue; otherwise the first item is the run time, so Data is
      // taken to be in time order.
      get { return Data.Count <= 0 ? DateTime.MinValue : Data[0].TimeStamp; }
    }

    /// <summary>Get the record end time</summary>
    [DebuggerDisplay(@"{EndRecord.ToString(""dd.MM.yyyy hh:mm:ss,ffff""),nq}", Type = @"{EndRecord.GetType().Name,nq}")]
    public DateTime EndRecord
    {
      get { return Data.Count <= 0 ? DateTime.MinValue : Data[Data.Count - 1].TimeStamp; }
    }

    [DebuggerDisplay(@"{Type}", Type = @"{Type.GetType().Name,nq}")]
    /// <summary>Get signal data value type <see cref="SignalTypes"/></summary>
    public SignalTypes Type
    {
      get { return mType; }
      internal set { mType = value; NotifyPropertyChanged(@"Type"); }
    }

    /// <summary>Get the value data size</summary>
    public int DataSize
    {
      get { return mDataSize; }
      internal set { mDataSize = value; NotifyPropertyChanged(@"DataSize"); }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] ObservableCollection<SignalValue> mData = new ObservableCollection<SignalValue>();
    /// <summary>Get the collection of <see cref="SignalValue"/> associated with signal</summary>
    public ObservableCollection<SignalValue> Data
    {
      get { return mData; }
      internal set { mData = value; NotifyPropertyChanged(@"Data"); NotifyPropertyChanged(@"RunRecord"); NotifyPropertyChanged(@"EndRecord"); }
    }

    /// <summary>Create an instance</summary>
    public SignalAbsData()
    {
      // Keeps RunRecord and EndRecord notifications in step with adds and removals on the
      // collection created here.
      Data.CollectionChanged += Data_CollectionChanged;
    }

    private void Data_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      NotifyPropertyChanged(@"RunRecord");
      NotifyPropertyChanged(@"EndRecord");
    }

    /// <summary>Get the interpolated collection</summary>
    /// <param name="oRun">The run time to get interpolated data</param>
    /// <param name="oEnd">The end time to get interpolated data</param>
    /// <param name="oSpan">The interpolotion time span (sample time)</param>
    /// <returns>An <see cref="Array"/> of <see cref="SignalValue"/> or null</returns>
    public SignalValue[] GetInterpolated(DateTime oRun, DateTime oEnd, TimeSpan oSpan)
    {
      List<SignalValue> aoList = new List<SignalValue>();

      // oSpan must be positive, or the fill loops never reach oEnd. Example: run 0 ms, end 40 ms,
      // span 10 ms and one sample at 20 ms give fillers at 0 and 10, the sample at 20, then a
      // filler at 30 holding the sample's value.
      SignalValue oInterpolated = new SignalValue() { TimeStamp = oRun, Type = SignalTypes.Empty, Size = DataSize, IsMeasured = false };

      foreach (SignalValue oData in this)
      {
        // Emits empty, unmeasured fillers at each grid step before the sample, never at or past
        // oEnd.
        while ((oInterpolated.TimeStamp < oData.TimeStamp) && (oInterpolated.TimeStamp < oEnd))
        {
          aoList.Add(oInterpolated.Clone());
          oInterpolated.TimeStamp += oSpan;
        }

        // A sample exactly at oEnd is still kept; later samples end the scan.
        if (oEnd < oData.TimeStamp)
          break;

        // Samples before oRun are skipped and do not set the carried value.
        if (oRun <= oData.TimeStamp)
        {
          aoList.Add(oData);
          DateTime oLastTime = oInterpolated.TimeStamp = oInterpolated.TimeStamp + oSpan;
          // Later fillers repeat the last sample's values but are flagged as not measured.
          oInterpolated = oData.Clone();
          oInterpolated.IsMeasured = false;
          oInterpolated.TimeStamp = oLastTime;
        }
      }

      // Pads after the last kept sample up to, but not including, oEnd.
      while (oInterpolated.TimeStamp < oEnd)
      {
        aoList.Add(oInterpolated.Clone());
        oInterpolated.TimeStamp += oSpan;
      }

      // Always returns an array, never null.
      return aoList.ToArray();
    }
  }
}
