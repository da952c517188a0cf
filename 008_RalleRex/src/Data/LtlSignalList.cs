/*
 * Holds LTL signal descriptions and decodes raw records laid out by them. Bool signals are kept
 * apart from the others and always enumerate first, matching the record layout the decoders
 * expect: every Bool axis packed as one bit into leading bytes, then each other axis's TypeSize
 * bytes in signal order. Add keeps DataSetSize, the byte length of that layout, current.
 * SplitValues cuts a record into one byte array per axis for the List overloads; the byte-array
 * overloads decode straight from the record. Value lists keep native integer types, while Excel
 * lists widen integers and turn points into text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

using ZALLELOR;
using ZALLELOR.Map;
using ZALLELOR.Extensions;
using System.Collections.ObjectModel;

namespace RalleRex.Data
{
	/// <summary>
	/// Exposes a public generic GetEnumerator besides the non-generic interface, so foreach inside
	/// the class yields typed LtlSignal items.
	/// </summary>
	public class LtlSignalList : IEnumerable
	{
		public IEnumerator<LtlSignal> GetEnumerator()
		{
			// Goes through the indexer, so Bool signals come out before all others regardless of
			// the order they were added; within each group, Add order is kept.
			for(int nIndex = 0; nIndex < Count; ++nIndex)
				yield return this[nIndex];		
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public int Count { get { return BitSignals.Count + ByteSignals.Count; } }
		
		/// <summary>
		/// Indexes 0 to BitSignals.Count-1 address Bool signals and higher ones the rest; with 3
		/// Bool signals, index 3 is the first non-Bool signal. Out-of-range indexes throw from the
		/// underlying collection.
		/// </summary>
		public LtlSignal this[int nIndex] 
		{ 
			get 
			{
				if(nIndex < BitSignals.Count)
					return BitSignals[nIndex];
				else
					return ByteSignals[nIndex - BitSignals.Count];
			} 
		} 

		/// <summary>
		/// Byte length of one record for the current signals; it is set only by RefreshDataSetSize
		/// and stays 0 until the first Add.
		/// </summary>
		public int DataSetSize { get; private set; }

		private Collection<LtlSignal> BitSignals = new Collection<LtlSignal>();

		private Collection<LtlSignal> ByteSignals = new Collection<LtlSignal>();


		/// <summary>
		/// Every signal whose type is not Bool, including Empty or unknown types, goes to the byte
		/// group. DataSetSize is recomputed after each call, and there is no way to remove signals.
		/// </summary>
		public void Add(LtlSignal oSignalHeader)
		{

			if(oSignalHeader.SignalType == SignalTypes.Bool)
				BitSignals.Add(oSignalHeader);
			else
				ByteSignals.Add(oSignalHeader);

			RefreshDataSetSize();
		}

		/// <summary>
		/// Bool axes need one bit each and other axes TypeSize bytes each. Example: 10 Bool axes
		/// and one 2-byte signal with 3 axes give 1 full bit byte, 1 padding byte and 6 value
		/// bytes, so 8 bytes.
		/// </summary>
		private void RefreshDataSetSize()
		{
			int nBits = 0;
			int nBytes = 0;

			foreach(LtlSignal oSignal in this)
			{
                if (oSignal.SignalType == SignalTypes.Bool)
					nBits += oSignal.AxisCount;
				else
					nBytes += oSignal.TypeSize * oSignal.AxisCount;
			}

			int nBitBytes = nBits / 8;
			int nBitBits = nBits % 8;
			// A partly used last bit byte still takes a whole byte.
			int nPadd = (nBitBits == 0 ? 0 : 1);

			DataSetSize = nBitBytes + nPadd + nBytes;
		}

		/// <summary>
		/// Number of values one record yields, one per axis of every signal; it also equals the
		/// count of arrays SplitValues returns and the entries the List overloads read.
		/// </summary>
		public int GetValueCount()
		{
			int nResult = 0;
				
			foreach(LtlSignal oSignal in this)
			{
				nResult += oSignal.AxisCount;
			}

			return nResult;
		}
		
		/// <summary>
		/// Returns one byte array per axis in enumeration order: a Bool axis becomes a single byte
		/// holding 1 or 0, any other axis the TypeSize bytes at the byte cursor. aDataSet needs
		/// DataSetSize bytes from nStartPosition, or reads run past its end.
		/// </summary>
		public List<byte[]> SplitValues(byte[] aDataSet, int nStartPosition) 
		{
			List<byte[]> oResult = new List<byte[]>();
			int nBitCount = 0;

			// Both cursors start at the same byte. nBitsPosition walks the packed Bool bytes, and
			// nBytesPosition is pushed one byte ahead whenever a new bit byte opens, so after the
			// Bool signals it points just past them. Example: 10 Bool axes from position 0 use
			// bytes 0 and 1, and the first other value is read at 2.
			int nBitsPosition = nStartPosition;
			int nBytesPosition = nStartPosition;

			foreach(LtlSignal oSignal in this) 
			{
				for(int nAxisIndex = 0; nAxisIndex < oSignal.AxisCount; ++nAxisIndex) 
				{
					// After eight bits the next bit byte starts. The check runs for every axis, so
					// when the Bool axes fill whole bytes exactly the bit cursor still steps once
					// on the next axis, moving a cursor that is no longer read.
					if(nBitCount >= 8) 
					{
						nBitCount = 0;
						++nBitsPosition;
					}

                    if (oSignal.SignalType == SignalTypes.Bool)
                    {
                        // The first bit of each bit byte reserves that byte by moving the byte
                        // cursor past it.
                        if (nBitCount == 0)
                            ++nBytesPosition;

                        oResult.Add(new byte[1] { ((aDataSet[nBitsPosition].IsBit(nBitCount++)) ? (byte)1 : (byte)0) });
                    }
                    else
                    {
                        // The byte cursor then moves past the TypeSize bytes just taken.
                        oResult.Add(aDataSet.SubArray<byte>(nBytesPosition, oSignal.TypeSize));
                        nBytesPosition += oSignal.TypeSize;
                    }
				}
			}

			return oResult;
		}

        /// <summary>
        /// The two-argument call resolves to the byte-array overload, decoding the set's Data from
        /// its first byte.
        /// </summary>
        public object[] ValueListFromDataSet(LtlDataSet oDataSet)
        {
            return ValueListFromDataSet(oDataSet.Data, 0);
        }
		/// <summary>
		/// Decodes the per-axis arrays made by SplitValues. Entries are consumed strictly in signal
		/// and axis order, so the list needs at least GetValueCount entries, or indexing throws.
		/// Bool gives bool, points give GeoPoint, strings and timestamps go through their extension
		/// methods, Empty gives an empty string and an unknown type the text "error".
		/// </summary>
		public object[] ValueListFromDataSet(List<byte[]> oDataSet)
		{
			int nLtlDataSetIndex = 0;
			List<object> oResult = new List<object>();

			foreach(LtlSignal oSignal in this) 
			{    
				// The list index moves with every axis whatever the signal type, which keeps it
				// aligned with the output of SplitValues.
				for(int nAxisIndex = 0; nAxisIndex < oSignal.AxisCount; ++nAxisIndex, ++nLtlDataSetIndex) 
				{
					byte[] nData = oDataSet[nLtlDataSetIndex];

					switch(oSignal.SignalType) 
					{
						case SignalTypes.Bool:
						{
							oResult.Add(nData[0] == 0 ? false : true);
							break;
						}
						case SignalTypes.GpsPoint:
						{
							oResult.Add(new GeoPoint(nData));
							break;
						}
						case SignalTypes.Unsigned:
						{
							// Only widths of 1, 2, 4 and 8 bytes are read, in the machine's byte
							// order as BitConverter does; width 3 or any other leaves the value
							// null, which is reported as "error".
							ulong? nValue = null;
							switch(oSignal.TypeSize) 
							{
								case 1: nValue = (ulong)nData[0]; break;
								case 2: nValue = (ulong)BitConverter.ToUInt16(nData, 0); break;
								case 4: nValue = (ulong)BitConverter.ToUInt32(nData, 0); break;
								case 8: nValue = BitConverter.ToUInt64(nData, 0); break;
								case 3: break;
							}	


							if(nValue != null) 
							{
                                // With factor and divisor both 1 the raw value is returned at its
                                // own width (byte, UInt16, UInt32 or UInt64); otherwise it becomes
                                // a double, value × SIFactor ÷ SIDevisor, so raw 250 with factor 1
                                // and divisor 10 gives 25.0.
                                if (oSignal.SIDevisor == 1 && oSignal.SIFactor == 1)
                                {
                                    switch (oSignal.TypeSize)
                                    {
                                        case 3: break;
                                        case 1: oResult.Add((byte)nValue.Value); break;
                                        case 2: oResult.Add((UInt16)nValue.Value); break;
                                        case 4: oResult.Add((UInt32)nValue.Value); break;
                                        case 8: oResult.Add((UInt64)nValue.Value); break;
                                    }
                                }
                                else
                                    oResult.Add(((double)nValue.Value * oSignal.SIFactor) / oSignal.SIDevisor);
                            }
							else
								oResult.Add("error");
                    
							break;
						}
						case SignalTypes.Signed:
						{
							long? nValue = null;
							switch(oSignal.TypeSize) 
							{
								// Casting the single byte through sbyte keeps its sign, so 0xFF
								// becomes -1 rather than 255.
								case 1: nValue = (sbyte)nData[0]; break;
								case 2: nValue = BitConverter.ToInt16(nData, 0); break;
								case 4: nValue = BitConverter.ToInt32(nData, 0); break;
								case 8: nValue = BitConverter.ToInt64(nData, 0); break;
								case 3: break;
							}

							if(nValue != null) 
							{
                                if (oSignal.SIDevisor == 1 && oSignal.SIFactor == 1)
                                {
                                    switch (oSignal.TypeSize)
                                    {
                                        case 3: break;
                                        case 1: oResult.Add((sbyte)nValue.Value); break;
                                        case 2: oResult.Add((Int16)nValue.Value); break;
                                        case 4: oResult.Add((Int32)nValue.Value); break;
                                        case 8: oResult.Add(nValue.Value); break;
                                    }
                                }
                                else
                                    oResult.Add(((double)nValue.Value * oSignal.SIFactor) / oSignal.SIDevisor);
                            }
							else
								oResult.Add("error");
                    
							break;
						}
						case SignalTypes.ASCII:
						case SignalTypes.UTF8:
						{
							// ASCII and UTF8 share one conversion of the whole array.
							oResult.Add(nData.ToUtf8String(true));
							break;
						}
						case SignalTypes.TimeStamp:
						{
							// Timestamps are read as a 32-bit unsigned number from the first four
							// bytes and converted by AsTime.
							oResult.Add(BitConverter.ToUInt32(nData, 0).AsTime());
							break;
						}
						case SignalTypes.Empty:
						{
							oResult.Add("");
							break;    
						}
						default:
							oResult.Add("error");
							break;
					} //End switch
				} //End for
			} //End foreach

			return oResult.ToArray();
		}

		/// <summary>
		/// Decodes one record directly, with the cursor scheme of SplitValues and the value types
		/// of the List overload. Each non-Bool case moves the byte cursor itself, so how far a case
		/// advances decides where every later value is read.
		/// </summary>
		public object[] ValueListFromDataSet(byte[] aDataSet, int nStartPosition)
		{
			List<object> oResult = new List<object>();
			int nBitCount = 0;

			int nBitsPosition = nStartPosition;
			int nBytesPosition = nStartPosition;

			foreach(LtlSignal oSignal in this) 
			{
				for(int nAxisIndex = 0; nAxisIndex < oSignal.AxisCount; ++nAxisIndex) 
				{
					if(nBitCount >= 8) 
					{
						nBitCount = 0;
						++nBitsPosition;
					}

                    SignalTypes nType = oSignal.SignalType;

					switch(nType) 
					{
						case SignalTypes.Bool: 
						{
							if(nBitCount == 0)
								++nBytesPosition;

							// IsBit tests bit nBitCount of the current bit byte; the counter is
							// incremented after use.
							oResult.Add((aDataSet[nBitsPosition].IsBit(nBitCount++) ? true : false));
							break;
						}
						case SignalTypes.GpsPoint: 
						{
							oResult.Add(new GeoPoint(aDataSet, nBytesPosition));

							nBytesPosition += oSignal.TypeSize;
							break;
						}
						case SignalTypes.Unsigned:
						{
							ulong? nValue = null;
							switch(oSignal.TypeSize) 
							{
								case 1: nValue = (ulong)aDataSet[nBytesPosition]; break;
								case 2: nValue = (ulong)BitConverter.ToUInt16(aDataSet, nBytesPosition); break;
								case 4: nValue = (ulong)BitConverter.ToUInt32(aDataSet, nBytesPosition); break;
								case 8: nValue = BitConverter.ToUInt64(aDataSet, nBytesPosition); break;
								// Width 3 yields "error", yet the cursor below still moves by
								// TypeSize, so later values keep their place.
								case 3: break;
							}

							if(nValue != null) 
							{
                                if (oSignal.SIDevisor == 1 && oSignal.SIFactor == 1)
                                {
                                    switch (oSignal.TypeSize)
                                    {
                                        case 3: break;
                                        case 1: oResult.Add((byte)nValue.Value); break;
                                        case 2: oResult.Add((UInt16)nValue.Value); break;
                                        case 4: oResult.Add((UInt32)nValue.Value); break;
                                        case 8: oResult.Add((UInt64)nValue.Value); break;
                                    }
                                }
                                else
                                    oResult.Add(((double)nValue.Value * oSignal.SIFactor) / oSignal.SIDevisor);
                            }
							else
								oResult.Add("error");
                    
							nBytesPosition += oSignal.TypeSize;
							break;
						}
						case SignalTypes.Signed:
						{
							long? nValue = null;
							switch(oSignal.TypeSize) 
							{
								case 1: nValue = (sbyte)aDataSet[nBytesPosition]; break;
								case 2: nValue = BitConverter.ToInt16(aDataSet, nBytesPosition); break;
								case 4: nValue = BitConverter.ToInt32(aDataSet, nBytesPosition); break;
								case 8: nValue = BitConverter.ToInt64(aDataSet, nBytesPosition); break;
								case 3: break;
							}
							if(nValue != null) 
							{
                                if (oSignal.SIDevisor == 1 && oSignal.SIFactor == 1)
                                {
                                    switch (oSignal.TypeSize)
                                    {
                                        case 3: break;
                                        case 1: oResult.Add((sbyte)nValue.Value); break;
                                        case 2: oResult.Add((Int16)nValue.Value); break;
                                        case 4: oResult.Add((Int32)nValue.Value); break;
                                        case 8: oResult.Add(nValue.Value); break;
                                    }
                                }
                                else
                                    oResult.Add(((double)nValue.Value * oSignal.SIFactor) / oSignal.SIDevisor);
                            }
							else
								oResult.Add("error");
							
							nBytesPosition += oSignal.TypeSize;
							break;
						}
						case SignalTypes.ASCII:
						case SignalTypes.UTF8:
						{
							oResult.Add(aDataSet.SubArray<byte>(nBytesPosition, oSignal.TypeSize).ToUtf8String(true));
							nBytesPosition += oSignal.TypeSize;

							break;
						}
						case SignalTypes.TimeStamp:
						{
							// The cursor moves by four, the width read, whatever TypeSize holds.
							oResult.Add(BitConverter.ToUInt32(aDataSet, nBytesPosition).AsTime());
							nBytesPosition += 4;

							break;
						}
						case SignalTypes.Empty:
						{
							// Empty signals and unknown types add a value but move no cursor.
							oResult.Add("");
							break;    
						}
						default:
							oResult.Add("error");
							break;
					} //End switch
				} //End for
			} //End foreach

			return oResult.ToArray();
		}

		/// <summary>
		/// Walks the arrays like the List overload of ValueListFromDataSet, but shapes values for
		/// spreadsheet output: Bool gives the stored byte, points become decimal-format text, and
		/// unscaled integers are widened to ulong or long instead of keeping their width.
		/// </summary>
		public object[] ExcelListFromDataSet(List<byte[]> oDataSet)
		{
			int nLtlDataSetIndex = 0;
			List<object> oResult = new List<object>();

			foreach(LtlSignal oSignal in this) 
			{    
				for(int nAxisIndex = 0; nAxisIndex < oSignal.AxisCount; ++nAxisIndex, ++nLtlDataSetIndex) 
				{
					byte[] nData = oDataSet[nLtlDataSetIndex];

                    switch (oSignal.SignalType)
                    {
                        case SignalTypes.Bool:
                            {
                                // The byte from SplitValues, 1 or 0, is passed through unchanged.
                                oResult.Add((nData[0]));
                                break;
                            }
                        case SignalTypes.GpsPoint:
                            {
                                GeoPoint oPoint = new GeoPoint(nData);
                                oResult.Add(oPoint.ToString(GeoSquare.Formats.Decimal));
                                break;
                            }
                        case SignalTypes.Unsigned:
                            {
                                ulong? nValue = null;
                                switch (oSignal.TypeSize)
                                {
                                    case 1: nValue = (ulong)nData[0]; break;
                                    case 2: nValue = (ulong)BitConverter.ToUInt16(nData, 0); break;
                                    case 4: nValue = (ulong)BitConverter.ToUInt32(nData, 0); break;
                                    case 8: nValue = BitConverter.ToUInt64(nData, 0); break;
                                    case 3: break;
                                }


                                if (nValue != null)
                                {
                                    // Unscaled values stay ulong whatever the width; scaled ones
                                    // become doubles as in the value list.
                                    if (oSignal.SIDevisor == 1 && oSignal.SIFactor == 1)
                                        oResult.Add(nValue.Value);
                                    else
                                        oResult.Add(((double)nValue.Value * oSignal.SIFactor) / oSignal.SIDevisor);
                                }
                                else
                                    oResult.Add("error");

                                break;
                            }
                        case SignalTypes.Signed:
                            {
                                long? nValue = null;
                                switch (oSignal.TypeSize)
                                {
                                    case 1: nValue = (sbyte)nData[0]; break;
                                    case 2: nValue = BitConverter.ToInt16(nData, 0); break;
                                    case 4: nValue = BitConverter.ToInt32(nData, 0); break;
                                    case 8: nValue = BitConverter.ToInt64(nData, 0); break;
                                    case 3: break;
                                }

                                if (nValue != null)
                                {
                                    if (oSignal.SIDevisor == 1 && oSignal.SIFactor == 1)
                                        oResult.Add(nValue.Value);
                                    else
                                        oResult.Add(((double)nValue.Value * oSignal.SIFactor) / oSignal.SIDevisor);
                                }
                                else
                                    oResult.Add("error");

                                break;
                            }
                        case SignalTypes.ASCII:
                        case SignalTypes.UTF8:
                            {
                                oResult.Add(nData.ToUtf8String(true));
                                break;
                            }
                        case SignalTypes.TimeStamp:
                            {
                                oResult.Add(BitConverter.ToUInt32(nData, 0).AsTime());
                                break;
                            }
                        case SignalTypes.Empty:
                            {
                                oResult.Add("");
                                break;
                            }
                        default:
                            oResult.Add("error");
                            break;
                    } //End switch
				} //End for
			} //End foreach

			return oResult.ToArray();
		}

		/// <summary>
		/// Byte-array counterpart of the List overload, using the cursor scheme of SplitValues;
		/// Bool axes give the int 1 or 0.
		/// </summary>
		public object[] ExcelListFromDataSet(byte[] aDataSet, int nStartPosition)
		{
			List<object> oResult = new List<object>();
			int nBitCount = 0;

			int nBitsPosition = nStartPosition;
			int nBytesPosition = nStartPosition;

			foreach(LtlSignal oSignal in this) 
			{
				for(int nAxisIndex = 0; nAxisIndex < oSignal.AxisCount; ++nAxisIndex) 
				{
					if(nBitCount >= 8) 
					{
						nBitCount = 0;
						++nBitsPosition;
					}

                    SignalTypes nType = oSignal.SignalType;

					switch(nType) 
					{
						case SignalTypes.Bool: 
						{
							if(nBitCount == 0)
								++nBytesPosition;

                            oResult.Add(aDataSet[nBitsPosition].IsBit(nBitCount++) ? 1 : 0);
                            break;
						}
						case SignalTypes.GpsPoint: 
						{
							GeoPoint oPoint = new GeoPoint(aDataSet, nBytesPosition);

							oResult.Add(oPoint.ToString(GeoSquare.Formats.Decimal));

							nBytesPosition += oSignal.TypeSize;
							break;
						}
						case SignalTypes.Unsigned:
						{
							ulong? nValue = null;
							switch(oSignal.TypeSize) 
							{
								case 1: nValue = (ulong)aDataSet[nBytesPosition]; break;
								case 2: nValue = (ulong)BitConverter.ToUInt16(aDataSet, nBytesPosition); break;
								case 4: nValue = (ulong)BitConverter.ToUInt32(aDataSet, nBytesPosition); break;
								case 8: nValue = BitConverter.ToUInt64(aDataSet, nBytesPosition); break;
								case 3: break;
							}

							if(nValue != null) 
							{
                                if (oSignal.SIDevisor == 1 && oSignal.SIFactor == 1)
                                    oResult.Add(nValue.Value);
                                else
                                    oResult.Add(((double)nValue.Value * oSignal.SIFactor) / oSignal.SIDevisor);
                            }
                            else
                                oResult.Add("error");

                            nBytesPosition += oSignal.TypeSize;
							break;
						}
						case SignalTypes.Signed:
						{
							long? nValue = null;
							switch(oSignal.TypeSize) 
							{
								case 1: nValue = (sbyte)aDataSet[nBytesPosition]; break;
								case 2: nValue = BitConverter.ToInt16(aDataSet, nBytesPosition); break;
								case 4: nValue = BitConverter.ToInt32(aDataSet, nBytesPosition); break;
								case 8: nValue = BitConverter.ToInt64(aDataSet, nBytesPosition); break;
								case 3: break;
							}
							if(nValue != null) 
							{
                                if (oSignal.SIDevisor == 1 && oSignal.SIFactor == 1)
                                    oResult.Add(nValue.Value);
                                else
                                    oResult.Add(((double)nValue.Value * oSignal.SIFactor) / oSignal.SIDevisor);
                            }
							else
								oResult.Add("error");
							
							nBytesPosition += oSignal.TypeSize;
							break;
						}
						case SignalTypes.ASCII:
						case SignalTypes.UTF8:
						{
							oResult.Add(aDataSet.SubArray<byte>(nBytesPosition, oSignal.TypeSize).ToUtf8String(true));
							nBytesPosition += oSignal.TypeSize;

							break;
						}
						case SignalTypes.TimeStamp:
						{
							oResult.Add(BitConverter.ToUInt32(aDataSet, nBytesPosition).AsTime());
							// Here the cursor moves by TypeSize after the four-byte read, not by a
							// fixed four.
							nBytesPosition += oSignal.TypeSize;

							break;
						}
        				case SignalTypes.Empty:
						{
							oResult.Add("");
							// Empty signals and unknown types move no cursor.
							break;    
						}
						default:
							oResult.Add("error");
							break;
					} //End switch
				} //End for
			} //End foreach

			return oResult.ToArray();
		}

	}
}
