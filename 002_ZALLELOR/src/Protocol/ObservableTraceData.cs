/*
 * Buffers trace lines written from any thread and publishes them in batches to observers such as a
 * bound list view. Add and its typed helpers append to a cache under a shared mutex. A background
 * thread started by the constructor wakes every RefreshTime and, when the cache holds lines, moves
 * them into the main list, on the Dispatcher thread if one is set. After each move it raises Count
 * or IsOverflow changes and a Reset collection change. Enumeration copies the main list under the
 * same mutex, so readers get a snapshot.
 */
using ZALLELOR.Arrays;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace ZALLELOR.Protocol
{
	public class ObservableTraceData : IDisposable, IEnumerable<TraceLine>, INotifyCollectionChanged, INotifyPropertyChanged
	{
		/// <summary>
		/// Cleared by Dispose to end the refresh loop, including its wait between passes.
		/// </summary>
		private bool IsContinueRefresh = true;
		private TraceData Lines;
		private TraceData LineCache;
		private Thread RefreshTask;
		/// <summary>
		/// Guards Lines and LineCache together; a caller waits at most MutexTimeOut and on timeout
		/// skips its work, and all callers but SaveToStream then increment MutexTimeOutCount.
		/// </summary>
		private Mutex TransferMutex = new Mutex();
		private TimeSpan MutexTimeOut = TimeSpan.FromMilliseconds(1000.0);
		private uint MutexTimeOutCount = 0;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TimeSpan mRefreshTime = TimeSpan.FromMilliseconds(200.0);
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Threading.Dispatcher mDispatcher;
		/// <summary>
		/// Running indent level kept per managed thread id, so each thread's nesting is tracked
		/// separately.
		/// </summary>
		private ZALLELOR.Arrays.ValuePairList IndentList = new ValuePairList() { AutoCreate = true };

		public void Dispose()
		{
			try
			{
				IsContinueRefresh = false;
				if (RefreshTask != null)
				{
					// Gives the loop up to a second to see the cleared flag and leave its wait;
					// only then is the thread aborted.
					if (!RefreshTask.Join(1000))
					{
						RefreshTask.Abort();
					}
					RefreshTask = null;
				}
			}
			catch (Exception)
			{
			}
		}

		public ObservableTraceData()
		{
			Lines = new TraceData();
			LineCache = new TraceData();
			RefreshTask = new Thread(TRefresh) { Name = "Refresh Trace async" };
			RefreshTask.Start();
		}

		public ObservableTraceData(int nSize)
		{
			Lines = new TraceData(nSize);
			LineCache = new TraceData(nSize);
			RefreshTask = new Thread(TRefresh) { Name = "Refresh Trace async" };
			RefreshTask.Start();
		}

		private void TRefresh()
		{
			try
			{
				while (IsContinueRefresh)
				{
					try
					{
						// Skips the move and its events when nothing was added since the last
						// pass.
						if (LineCache.Count > 0)
						{
							// With a Dispatcher set, the move and the events it raises run on that
							// thread, so bound UI controls get them on their own thread.
							if (Dispatcher != null)
							{
								TransferLinesOnDispatcher();
							}
							else
							{
								TransferLines();
							}
						}
					}
					catch (ThreadAbortException)
					{
						break;
					}
					catch (Exception)
					{
					}

					// Waits out RefreshTime in 1 ms steps rather than one sleep, so Dispose is
					// noticed within about a millisecond instead of up to the full 200 ms default.
					var oTaskStart = DateTime.Now;
					while (IsContinueRefresh && DateTime.Now < oTaskStart + mRefreshTime)
					{
						Thread.Sleep(1);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Transfers the cached lines on the Dispatcher's thread, waiting at most a second.
		/// </summary>
		private void TransferLinesOnDispatcher()
		{
			Dispatcher.Invoke(
				new Action(
					() =>
					{
						TransferLines();
					}),
				TimeSpan.FromSeconds(1),
				null
			);
		}

		private void TransferLines()
		{
			bool bLinesChanged = false;
			// Read before the merge so that IsOverflow is raised only on the pass where it
			// changes: false before and true after raises it, true both times raises nothing but
			// Reset.
			bool bLinesIsOverflow = Lines.IsOverflow;

			if (TransferMutex.WaitOne(MutexTimeOut))
			{
				try
				{
					Lines.Add(LineCache);
					LineCache.Clear();
					bLinesChanged = true;
				}
				finally
				{
					TransferMutex.ReleaseMutex();
				}
			}
			else
			{
				MutexTimeOutCount++;
			}

			if (bLinesChanged)
			{
				// Reset is sent rather than per-item events, so listeners re-read the whole list
				// through GetEnumerator.
				switch (Lines.Type)
				{
					case TraceData.Types.Fifo:
						if (Lines.IsOverflow)
						{
							if (bLinesIsOverflow != Lines.IsOverflow)
							{
								NotifyPropertyChanged("IsOverflow");
							}
						}
						else
						{
							NotifyPropertyChanged("Count");
						}
						NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
						break;

					case TraceData.Types.Collection:
						NotifyPropertyChanged("Count");
						NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
						break;

					default:
						throw new NotImplementedException();
				}
			}
		}

		#region Interface
		public IEnumerator<TraceLine> GetEnumerator()
		{
			// Copies under the mutex and yields only after releasing it, so a slow consumer does
			// not hold off Add or the transfer; on timeout the enumeration is empty.
			var oSnapshot = new List<TraceLine>();
			if (TransferMutex.WaitOne(MutexTimeOut))
			{
				try
				{
					int nIndex = 0;
					while (nIndex < Lines.Count)
					{
						oSnapshot.Add(Lines[nIndex++]);
					}
				}
				finally
				{
					TransferMutex.ReleaseMutex();
				}
			}
			else
			{
				MutexTimeOutCount++;
			}
			foreach (var oLine in oSnapshot)
			{
				yield return oLine;
			}
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#region PropertyChanged
		/// <summary>
		/// Occurring if set any property.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Notify all listeners (e.g. the GUI) about a changed property.
		/// </summary>
		public void NotifyPropertyChanged(string szPropertyName)
		{
			// only send the changed event if any event listener wants it
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
			}
		}
		#endregion PropertyChanged

		#region CollectionChanged
		public event NotifyCollectionChangedEventHandler CollectionChanged;
		public void NotifyCollectionChanged(NotifyCollectionChangedEventArgs oEventArgs)
		{
			// only send the changed event if any event listener wants it
			if (CollectionChanged != null)
			{
				CollectionChanged(this, oEventArgs);
			}
		}
		#endregion

		public TimeSpan RefreshTime
		{
			get { return mRefreshTime; }
			set { mRefreshTime = value; }
		}
		public System.Windows.Threading.Dispatcher Dispatcher
		{
			get { return mDispatcher; }
			set { mDispatcher = value; }
		}
		#endregion // Interface

		#region operator
		#region operator []
		/// <summary>
		/// Reaches only lines already moved out of the cache, as does Count.
		/// </summary>
		public TraceLine this[int nIndex]
		{
			get { return Lines[nIndex]; }
			set { Lines[nIndex] = value; }
		}
		#endregion // operator []
		#endregion // operator

		#region Properties
		public int Count { get { return Lines.Count; } }

		#endregion // Properties

		#region add packet(s)
		public void Add(TraceLine oTraceLine, int nIndentThis = 0, int nIndentAfter = 0)
		{
			if (TransferMutex.WaitOne(MutexTimeOut))
			{
				try
				{
					int nThreadProcessId = Thread.CurrentThread.ManagedThreadId;

					// nIndentThis shifts this thread's indent before the line is stamped and
					// nIndentAfter after it; an opening line with (0, 1) and a closing line with
					// (-1, 0) stamp 0 and 0 and indent the lines between by one.
					IndentList[nThreadProcessId] = IndentList[nThreadProcessId] + nIndentThis;
					// Handle counts cached lines too, so with 10 moved and 3 cached the new line
					// gets 13; Clear empties both, so handles restart at 0.
					oTraceLine.Indent = IndentList[nThreadProcessId] ?? 0; oTraceLine.Handle = (uint)(Lines.Count + LineCache.Count); LineCache.Add(oTraceLine);
					IndentList[nThreadProcessId] = IndentList[nThreadProcessId] + nIndentAfter;
				}
				finally
				{
					TransferMutex.ReleaseMutex();
				}
			}
			else
			{
				MutexTimeOutCount++;
			}
		}

		public void Clear()
		{
			if (TransferMutex.WaitOne(MutexTimeOut))
			{
				try
				{
					Lines.Clear();
					LineCache.Clear();
				}
				finally
				{
					TransferMutex.ReleaseMutex();
				}
			}
			else
			{
				MutexTimeOutCount++;
			}
			// Reset is raised only when a Dispatcher is set, and then on its thread.
			if (Dispatcher != null)
			{
				Dispatcher.Invoke(
					new Action(
						() =>
						{
							NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
						}),
					TimeSpan.FromSeconds(1),
					null
				);
			}
		}

		public void AddErrorCritical(string szError, int nIndentThis = 0, int nIndentAfter = 0)
		{
			Add(TraceLine.ErrorCritical(szError), nIndentThis, nIndentAfter);
		}

		public void AddErrorHandled(string szError, int nIndentThis = 0, int nIndentAfter = 0)
		{
			Add(TraceLine.ErrorHandled(szError), nIndentThis, nIndentAfter);
		}

		public void AddInformation(string szInformation, int nIndentThis = 0, int nIndentAfter = 0)
		{
			Add(TraceLine.Information(szInformation), nIndentThis, nIndentAfter);
		}

		public void AddReceivedData(byte[] abyReceivedData, int nIndentThis = 0, int nIndentAfter = 0)
		{
			Add(TraceLine.ReceivedData(abyReceivedData), nIndentThis, nIndentAfter);
		}

		public void AddTransmitData(byte[] abyTransmitData, int nIndentThis = 0, int nIndentAfter = 0)
		{
			Add(TraceLine.TransmitData(abyTransmitData), nIndentThis, nIndentAfter);
		}

		public void AddCustomer(object oObject, int nIndentThis = 0, int nIndentAfter = 0)
		{
			Add(TraceLine.Customer(oObject), nIndentThis, nIndentAfter);
		}
		#endregion // add packet(s)

		#region save
		public void SaveToStream(Stream oStream, TraceTypes eTypes)
		{
			// Pending lines are moved on the Dispatcher before this thread takes the mutex, since
			// the dispatched TransferLines would otherwise wait on a mutex held here until its
			// timeout; without a Dispatcher, TransferLines runs below under the held mutex, which
			// a Mutex allows for its owning thread.
			if (Dispatcher != null)
			{
				TransferLinesOnDispatcher();
			}
			if (TransferMutex.WaitOne(MutexTimeOut))
			{
				try
				{
					if (Dispatcher == null)
					{
						TransferLines();
					}
					Lines.SaveToStream(oStream, eTypes);
				}
				finally
				{
					TransferMutex.ReleaseMutex();
				}
			}
		}
		#endregion // save
	}
}
