/*
 * Stores optional 32-bit values keyed by a byte-sized ID in a list kept sorted by ID, so lookups
 * can use a binary search; the indexer reads null for IDs never set. Two observable collections of
 * StringInfo and ValueInfo items are declared as well.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections.ObjectModel;

namespace RalleRex.Data
{
	public sealed class Handles
	{
		public enum IDs : byte
		{
			SerialNo = 0,
			DeviceType = 1,
			HWVersion = 2,
			FWVersion = 3,
			SetupStatus = 4,
			CurrentDate = 5,
			CurrentTime = 6,
			Mileage = 7,
			FWDate = 8,
			FWTime = 9,
			LicensePlate = 10,
			VehicleIdentNumber = 11,
			FactoryDate = 12,
			FeatureMask = 13,
			CurrentDongleID = 14,
			PersonalDataID = 15,
		}
        /// <summary>
        /// Setting null stores a pair with a null value rather than removing the ID, so the getter
        /// returns null either way.
        /// </summary>
        public uint? this[IDs eID] 
		{ 
			get
			{
				 int nIndex = IndexOf(eID);

				 if (nIndex >= 0)
                    return KeyPairs[nIndex].Value;

				 return null;
			}
			set
			{
				int nIndex = IndexOf(eID);

				// A negative result is the complement of the insertion point, so ~nIndex recovers
				// it and inserting there keeps the list sorted; an empty list gives ~0, so the
				// pair goes to index 0.
				if(nIndex < 0)
					KeyPairs.Insert(~nIndex,  new KeyValuePair<IDs, uint?>(eID, value));
				else
					KeyPairs[nIndex] =  new KeyValuePair<IDs, uint?>(eID, value);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<KeyValuePair<IDs, uint?>> KeyPairs = new List<KeyValuePair<IDs, uint?>>();

		/// <summary>
		/// Returns the index of eID, or the bitwise complement of where it belongs. The upper bound
		/// is capped at eID+1 because IDs are distinct, sorted and non-negative, so the pair at
		/// index i has an ID of at least i; ID 3, for example, can only sit at indexes 0 to 3.
		/// </summary>
		private int IndexOf(IDs eID)
		{
			int nLeft = 0;
			int nRight = Math.Min(KeyPairs.Count, (int)eID +1);

			
			while(nLeft < nRight) 
			{
				int nMiddle = ((nRight - nLeft) / 2) + nLeft;

				KeyValuePair<IDs, uint?> keyValuePair = KeyPairs[nMiddle];

                if (keyValuePair.Key == eID)
                    return nMiddle;
                else if (keyValuePair.Key < eID)
                    nLeft = nMiddle + 1;
                else
                    nRight = nMiddle;

                // A closed window without a match leaves nLeft at the insertion point; the return
                // after the loop is reached only when the window starts empty, that is, for an
                // empty list.
                if (nLeft == nRight)
                    return ~nLeft;
            }

			return ~KeyPairs.Count;
		}
	} 

	[DebuggerDisplay("{StringGroups,nq} ({Count})", Type = "{GetType().Name,nq}")]
	public sealed class StringInfos : ObservableCollection<StringInfo>
	{

	}

	[DebuggerDisplay("{ValueInfos,nq} ({Count})", Type = "{GetType().Name,nq}")]
	public sealed class ValueInfos : ObservableCollection<ValueInfo>
	{

	}
}
