/*
 * Wraps the bounded Fifo base so that each change to its contents raises INotifyCollectionChanged
 * and INotifyPropertyChanged events for bound views. Each mutating method reads the affected item
 * and the IsOverflow flag before calling the base, then compares afterwards to pick which
 * notifications to send. None of these methods override the base, so a call through a Fifo-typed
 * reference raises no events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ZALLELOR.Arrays {
  [System.Diagnostics.DebuggerDisplay ("ObservableFifo<{typeof(T).Name,nq}> {Count,nq}/{MaxSize,nq}", Type="{GetType().Name,nq}")]
  public class ObservableFifo<T> : Fifo<T>, INotifyCollectionChanged, INotifyPropertyChanged {
    public event PropertyChangedEventHandler PropertyChanged;
    public void NotifyPropertyChanged (string szPropertyName) {
      if (PropertyChanged != null) {
        PropertyChanged (this, new PropertyChangedEventArgs (szPropertyName));
      }
    }

    public event NotifyCollectionChangedEventHandler CollectionChanged;
    public void NotifyCollectionChanged (NotifyCollectionChangedEventArgs oEventArgs) {
      if (CollectionChanged != null) {
        CollectionChanged (this, oEventArgs);
      }
    }

    public ObservableFifo (int nSize) : base (nSize) {
    }
    public void Add (T oValue) {
      bool bOldIsOver = IsOverflow;
      // The front item must be read before base.Add, because an overflowing add evicts it, and
      // this captured value is what the Remove event at index 0 reports.
      T oOldObj = Count > 0 ? GetAt (0) : default (T);
      base.Add (oValue);
      // A Count change is announced only when IsOverflow is false after the add; while it is set,
      // listeners get a Remove/Add pair instead.
      if (IsOverflow) {
        if (bOldIsOver != IsOverflow) {
          NotifyPropertyChanged ("IsOverflow");
        }
        NotifyCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Remove, oOldObj, 0));
      } else {
        NotifyPropertyChanged ("Count");
      }
      // The new item sits at the last position: in a full fifo of size 3, Count stays 3 and the
      // Add index is 2.
      NotifyCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Add, oValue, Count - 1));
    }
    public void Add (IEnumerable<T> aValues) {
      bool bOldIsOver = IsOverflow;
      List<T> aOldItems = new List<T> ();
      // Copying the input enumerates it once and gives the list reported as NewItems.
      List<T> aNewItems = new List<T> (aValues);
      foreach (T oValue in aNewItems) {
        T oOldObj = Count > 0 ? GetAt (0) : default (T);
        base.Add (oValue);
        if (IsOverflow) {
          aOldItems.Add (oOldObj);
        }
      }
      if (IsOverflow) {
        if (bOldIsOver != IsOverflow) {
          NotifyPropertyChanged ("IsOverflow");
        }
        // A batch that dropped any items is reported as a Reset, since items left the front and
        // new values joined the end.
        NotifyCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Reset));
      } else {
        NotifyPropertyChanged ("Count");
        // The start index is where the batch begins: with Count 2 and three items added, Count
        // becomes 5 and the index is 2.
        NotifyCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Add, aNewItems, Count - aNewItems.Count));
      }
    }
    public void SetAt (int nIndex, T oValue) {
      // The old value is read first so the Replace event can carry it as OldItems.
      T oOldValue = GetAt (nIndex);
      base.SetAt (nIndex, oValue);
      NotifyCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Replace, oValue, oOldValue, nIndex));
    }
    public new void Clear () {
      bool bOldIsOver = IsOverflow;
      base.Clear ();
      if (bOldIsOver != IsOverflow) {
        NotifyPropertyChanged ("IsOverflow");
      }
      NotifyPropertyChanged ("Count");
      // Reset tells listeners to reload everything rather than expecting per-item removals.
      NotifyCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Reset));
    }
    public new void RemoveFirst () {
      // On an empty fifo nothing changes and no event is raised.
      if (Count > 0) {
        T oOldObj = GetAt (0);
        bool bOldIsOver = IsOverflow;
        base.RemoveFirst ();
        if (bOldIsOver != IsOverflow) {
          NotifyPropertyChanged ("IsOverflow");
        }
        NotifyPropertyChanged ("Count");
        NotifyCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Remove, oOldObj, 0));
      }
    }
    public new void RemoveLast () {
      if (Count > 0) {
        // The index is taken before removal, since Count drops afterwards and the event must name
        // the old position.
        int nLastIndex = Count - 1;
        T oOldObj = GetAt (nLastIndex);
        bool bOldIsOver = IsOverflow;
        base.RemoveLast ();
        if (bOldIsOver != IsOverflow) {
          NotifyPropertyChanged ("IsOverflow");
        }
        NotifyPropertyChanged ("Count");
        NotifyCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Remove, oOldObj, nLastIndex));
      }
    }
  }
}
