using System;
using System.Collections.ObjectModel;


namespace RalleRex.Data
  {
  /// <summary>
  /// Stellt eine Liste von Langzeitprotokollen dar.
  /// </summary>
  [Serializable]
  [System.Diagnostics.DebuggerDisplay("Langzeitprotokolle (Count = {Count})", Type = "{GetType().Name,nq}")]
  public sealed class LongTermLogList : ObservableCollection<LongTermLog>
    {
    #region public
    /// <summary>
    /// Ersetzt ein Langzeitprotokoll.
    /// </summary>
    /// <param name="nIndex">Index.</param>
    /// <param name="oLongTermLog">Langzeitprotokoll.</param>
    public void Set(int nIndex, LongTermLog oLongTermLog)
      {
      // Removing and then inserting raises two collection change notifications instead of one
      // replace notification.
      RemoveAt(nIndex);
      Insert(nIndex, oLongTermLog);
      }

    /// <summary>
    /// Gibt den Indes eines LongTermLog-Elementes innerhalb der Liste zurück.
    /// </summary>
    public Int32 IndexOf(LongTermLog oLongTermLog)
      {
      // Matches by IsSameLongTermLog instead of Equals, so a newly read object that describes the
      // same log is found. Returns -1 if there is no match.
      for (int i = 0; i < Count; i++)
        {
        if (this[i].IsSameLongTermLog(oLongTermLog))
          return i;
        }
      return -1;
      }

    /// <summary>
    /// Führt die Gemeinsamen Items beider Listen zusammen.
    /// Ist ein Item nicht Bestandteil der anderen Liste wir es aus diese entfernt.
    /// Ist ein Item exclusiv in der anderen Liste, so wir es der eigenen Liste hinzugefügt.
    /// </summary>
    public void Merge(LongTermLogList oLongTermLogs)
      {
      // Merging a list with itself would change nothing, so it returns early.
      if (this.Equals(oLongTermLogs)) return;

      // Alle Elemente, die nicht in der anderen Liste enthalten sin aus dieser entfernen.

      for (int i = Count - 1; i >= 0; i--)
        {
        // Runs backwards so that removing an item does not shift the indices still to be visited.
        LongTermLog oLongTermLog = this[i];
        int nIndex = oLongTermLogs.IndexOf(oLongTermLog);
        if (nIndex < 0)
          Remove(oLongTermLog);
        }

      // Objekte exclusiv in der anderen Liste der eigenen hinzufügen.

      foreach (LongTermLog oLongTermLog in oLongTermLogs)
        {
        // A log found in both lists is replaced by the other list's object, so this list takes on
        // the newly read data while keeping its position.
        int nIndex = IndexOf(oLongTermLog);
        if (nIndex >= 0)
          Set(nIndex, oLongTermLog);
        else
          Add(oLongTermLog);
        }
      }
    #endregion public
    }
  }
