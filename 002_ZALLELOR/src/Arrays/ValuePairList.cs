using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace ZALLELOR.Arrays
{
   /// <summary>
   /// Eine Liste von Wert(int)-Paaren. Wert(int)-Paare sind Werte-Touple von zwei Zahlen
   /// </summary>
   public sealed class ValuePairList
   {
      /// <summary>
      /// Legt fest, ob Werte welche nicht vorhanden sind 
      /// erstellt und mit 0 initialisiert werden
      /// </summary>
      public bool AutoCreate
      {
         get { return mAutoCreate; }
         set { mAutoCreate = value; }
      }
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private bool mAutoCreate;

      /// <summary>
      /// Indexer, Zugriff auf die Werte durch den Schlüssel.
      /// Bei Zuweisung von null wird der Wert gelöscht.
      /// Bei Lesen von nicht vorhandenen Werten wird null geliefert.
      /// 
      /// Wenn die Eigenschaft AutoCreate den Wert true hat, so 
      /// werden fehlende werte automatisch durch 0 ersetzt.
      /// </summary>
      /// <param name="nID">Schlüssel des Eintrages</param>
      /// <returns>null = Eintrag nicht vorhanden!</returns>
      public int? this[int nID]
      {
         get 
         { 
            // With AutoCreate on, reading a missing key inserts a 0 entry, so this getter changes
            // the list.
            int nIdx= IndexOf(nID);
            if(nIdx<0)
            {
               if(AutoCreate)  // AutoCreate?
               {
                  // ~nIdx is the insertion point from IndexOf, which keeps the keys in ascending
                  // order.
                  KeyPairs.Insert(~nIdx, new KeyValuePair<int,int>(nID,0));
                  return 0;
               }
               return null;
            }

            return KeyPairs[nIdx].Value;
         }
         set
         {
            int nIdx= IndexOf(nID);
            if(nIdx<0)
            {
               // Assigning null to a missing key does nothing; assigning null to an existing key
               // removes it.
               if(value!=null)   // Wenn es nicht vorhanden ist einen Wert zuweisen...
               {
                  KeyPairs.Insert(~nIdx, new KeyValuePair<int,int>(nID,value.Value));
               }
            } else
            {
               if(value==null)
               {
                  KeyPairs.RemoveAt(nIdx);
               } else
               {
                  KeyPairs[nIdx]= new KeyValuePair<int,int>(nID,value.Value);
               }
            }
         }
      }

      /// <summary>
      /// Binary search over the sorted keys. It returns the index of the key, or the bitwise
      /// complement of the insertion point: keys {2, 5, 9} and search 6 give ~2.
      /// </summary>
      private int IndexOf(int nID)
      {
         int begin = 0; 
         // The cap relies on the keys being distinct and non-negative: key nID then cannot sit
         // beyond index nID.
         int end = Math.Min(KeyPairs.Count, nID+1);

         while(begin< end)
         {
            int mid = ((end - begin) /2) + begin;
            var kp = KeyPairs[mid];

            if(kp.Key == nID)
            {
               return mid;
            }
            
            if(kp.Key < nID)
            {
               begin = mid + 1;
            } else
            {
               end = mid;
            }

            if(begin == end)
            {
               return ~begin;
            }
         }

         return ~KeyPairs.Count;
      }

      private List<KeyValuePair<int, int> > KeyPairs= new List<KeyValuePair<int, int> >();
   }
}
