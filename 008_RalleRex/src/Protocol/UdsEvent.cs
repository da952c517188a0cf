/*
 * Defines the event record a device reports, made of an id, raw payload bytes and a handled flag,
 * and a first-in-first-out buffer, sized by a maximum count, that queues such events across
 * threads. The buffer guards adding, clearing and removing the oldest entry with one shared Mutex
 * and a two-second wait, and throws when the lock cannot be taken in time. Producers call Add, and
 * consumers call ExtractFirst until it returns null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using ZALLELOR;
using ZALLELOR.Arrays;
using ZALLELOR.Extensions;
using ZALLELOR.Globalization;

namespace RalleRex.Protocol
{
  [DebuggerDisplay("{EventID,nq}", Type = "{GetType().Name,nq}")]
  public sealed class UdsEvent
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    EventIds mEventID= EventIds.InvalidEvent;
    public EventIds EventID
    {
      get { return mEventID; }
      internal set { mEventID = value; }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    byte[] mEventData = new byte[0];
    public byte[] EventData 
    { 
      get { return mEventData; }
      internal set { mEventData = value; }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool mIsHandled= false;
    public bool IsHandled 
    {
      get { return mIsHandled; }
      set 
      {
        mIsHandled = value;
      }
    }
 
    #region Construct
    internal UdsEvent(EventIds eEventID)
    {
      EventID = eEventID;
    }
    #endregion

    public enum EventIds : int 
    {
      InvalidEvent = 0,
      ChangeServiceMode = 1,
      InProcess = 2,
      GlobalError = 3,
      ConfigStatusChange = 4,
      ValueChange = 5,
      PropertyChange = 6,
      DirectoryChange = 7,
      ContentChange = 8,
    }

  }

  /// <summary>
  /// Add and Clear are declared with new, so the locking versions run only when called through an
  /// EventFifo reference; calls through a Fifo&lt;UdsEvent&gt; reference reach the base methods
  /// directly.
  /// </summary>
  sealed class EventFifo : Fifo<UdsEvent>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    Mutex mMutex = new Mutex();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    TimeSpan mTimeOut = TimeSpan.FromSeconds(2);

    /// <summary>
    /// Utility class für den Event Buffer aus <see cref="T:UdsDevice"/> zu implementieren.
    /// </summary>
    public EventFifo(int nMaxCount)
      : base(nMaxCount)
    {
    }

    public new void Add(UdsEvent oEvent)
    {
      // Waits at most mTimeOut, two seconds; on failure the exception message carries the event id
      // and its data so the dropped event can be identified.
      if (mMutex.WaitOne(mTimeOut))
      {
        try
        {
          base.Add(oEvent);
        }
        finally
        {
          // Released in finally so an exception from base.Add does not leave the mutex held and
          // make every later caller time out.
          mMutex.ReleaseMutex();
        }
      }
      else
        throw new Exception(
          string.Format(Strings.ProtocolError.EventFifoAddMutexTimeOut, mTimeOut.TotalMilliseconds,
                        oEvent.EventID, oEvent.EventData.ToAsciiArray())
        );
    }
    public new void Clear()
    {
      if (mMutex.WaitOne(mTimeOut))
      {
        try
        {
          base.Clear();
        }
        finally
        {
          mMutex.ReleaseMutex();
        }
      }
      else
        throw new Exception(
          string.Format(Strings.ProtocolError.EventFifoMutexTimeOut, mTimeOut.TotalMilliseconds)
        );
    }

    public UdsEvent ExtractFirst()
    {
      UdsEvent oEvent = null;
      // An empty buffer returns null without taking the lock.
      if (base.Count > 0)
      {
        if (mMutex.WaitOne(mTimeOut))
        {
          try
          {
            oEvent = base.GetAt(0);
            // Reading the head and removing it under one lock keeps a concurrent Add or Clear from
            // changing the buffer between the two steps.
            base.RemoveFirst();
          }
          finally
          {
            mMutex.ReleaseMutex();
          }
        }
        else
          throw new Exception(
            string.Format(Strings.ProtocolError.EventFifoMutexTimeOut, mTimeOut.TotalMilliseconds)
          );
      }
      return oEvent;
    }
    IEnumerator<UdsEvent> GetEnumerator()
    {
      return null;
    }
    UdsEvent GetAt(int nIndex)
    {
      return null;
    }
    void SetAt(int nIndex, UdsEvent oValue)
    {
    }
  }
}
