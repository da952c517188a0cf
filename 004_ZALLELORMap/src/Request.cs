using System.Collections.ObjectModel;

namespace ZALLELOR.Map {
	// **********************************************************************************************

	public sealed class RequestMutex {
		// Request List의 동기화 방식.
		private class Request {
			public int Zoom;
			public int X;
			public int Y;
			/// <summary>
			/// Held by the first thread that asked for this tile; other threads wait on it to learn
			/// when the tile is done.
			/// </summary>
			public System.Threading.Mutex Mutex = new System.Threading.Mutex();
			public bool IsCanceled;
		}
		private System.Threading.Mutex						Mutex = new System.Threading.Mutex();
		private Collection<RequestMutex.Request>			Requests = new Collection<RequestMutex.Request>();

		public enum WaitResult {
			TimeOut,
			Locked,
			Released,
			Canceled,
		}

		public RequestMutex() {
		}

		// -------------------------------------------------------------------
		// WaitOfRequest()
		// -------------------------------------------------------------------
		public WaitResult WaitOfRequest(int nZoom, int nX, int nY) {
			return this.WaitOfRequest(nZoom, nX, nY, -1);
		}
		public WaitResult WaitOfRequest(int nZoom, int nX, int nY, int nTimeOut) {
			// The list lock timing out is reported as TimeOut, so callers never mistake it for
			// ownership of the tile.
			if(this.Mutex.WaitOne(nTimeOut) == false) {
				return WaitResult.TimeOut;
			}

			RequestMutex.Request oRequestToWait = null;
			try {
				oRequestToWait = this.GetRequest(nZoom, nX, nY);
				if(oRequestToWait == null) {
					oRequestToWait = this.AddRequest(nZoom, nX, nY);
					// 이 요청은 새로 생성하여 요청한 것이므로 뮤텍스를 Lock해서 대신 처리해 주어야 한다.
					if(oRequestToWait.Mutex.WaitOne(nTimeOut) == false) {
						this.Requests.Remove(oRequestToWait);
						return WaitResult.TimeOut;
					}
					return WaitResult.Locked;	// 해당 요청(Mutex)정보를 입력 워커가 Lock한 채 리턴합니다. 따라서 요청한 워커는 RequestMutex.Release() API로 Unlock해 주어야 한다.
				}
			} finally {
				this.Mutex.ReleaseMutex();
			}

			// 이 곳에 도달했다는 것은 현재처럼 이미 요청 중이라는 의미.
			if(oRequestToWait != null) {
				// A waiter acquires and at once releases the per-tile mutex purely to block until
				// the owner lets go.
				if(oRequestToWait.Mutex.WaitOne(nTimeOut) == false) {
					return WaitResult.TimeOut;
				}
				oRequestToWait.Mutex.ReleaseMutex();
				if(oRequestToWait.IsCanceled == false) {
					return WaitResult.Released;
				} else {
					return WaitResult.Canceled;
				}
			}

			return WaitResult.Locked;
		}

		public void Release(int nZoom, int nX, int nY) {
			if(this.Mutex.WaitOne() == false) {
				return;
			}

			try {
				RequestMutex.Request oRequest = this.GetRequest(nZoom, nX, nY);
				if(oRequest != null) {
					// Throws if the calling thread does not own this tile's mutex.
					oRequest.Mutex.ReleaseMutex();
					this.Requests.Remove(oRequest);	// 리스트에서 완전히 Unlock하여 해제한다!
				}
			} finally {
				this.Mutex.ReleaseMutex();
			}
		}

		// -------------------------------------------------------------------
		// 모든 요청을 취소 처리한다.
		// -------------------------------------------------------------------
		public void CancelAllRequests() {
			if(this.Mutex.WaitOne() == false) {
				return;
			}

			try {
				// Marks every request canceled and releases the tile mutexes this thread owns; requests
				// held by other workers stay listed until their owner's Release(). Waiters then see Canceled.
				for(int i = this.Requests.Count - 1; i >= 0; i--) {
					RequestMutex.Request oRequest = this.Requests[i];
					oRequest.IsCanceled = true;
					try {
						oRequest.Mutex.ReleaseMutex();
						this.Requests.RemoveAt(i);
					} catch(System.ApplicationException) {
						// Owned by another worker, which unlocks and removes it in Release().
					}
				}
			} finally {
				this.Mutex.ReleaseMutex();
			}
		}

		// -------------------------------------------------------------------
		private Request AddRequest(int nZoom, int nX, int nY) {
			RequestMutex.Request oRequest = new RequestMutex.Request();
			oRequest.Zoom = nZoom;
			oRequest.X = nX;
			oRequest.Y = nY;
			this.Requests.Add(oRequest);
			return oRequest;
		}

		private RequestMutex.Request GetRequest(int nZoom, int nX, int nY) {
			foreach(RequestMutex.Request oRequest in this.Requests) {
				if(oRequest.Zoom == nZoom && oRequest.X == nX && oRequest.Y == nY) {
					return oRequest;
				}
			}
			return null;	// 해당 요청을 찾지 못했다.
		}

		private void RemoveRequest(int nZoom, int nX, int nY) {
			foreach(RequestMutex.Request oRequest in this.Requests) {
				if(oRequest.Zoom == nZoom && oRequest.X == nX && oRequest.Y == nY) {
					this.Requests.Remove(oRequest);
					return;
				}
			}
		}
	}
}
