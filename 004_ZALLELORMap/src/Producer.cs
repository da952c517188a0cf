using System;

namespace ZALLELOR.Map {
	// **********************************************************************************************
	// 맵을 생산하는 생산자 인터페이스.
	public interface IProducer : IDisposable {
		// 외부 인터페이스
		bool IsAvailable(int nZoom, int nX, int nY);
		TileData GetMapTile(int nZoom, int nX, int nY);
		/// <summary>
		/// Returns without waiting; the delegate receives the produced tile later.
		/// </summary>
		void GetMapTileAsync(int nZoom, int nX, int nY, MapProducedDelegate farDelegate);
		void CancelAllRequests();
	}

	// 생산자에서 타일 생성을 요청할 때 사용하는 Delegation 형.
	public delegate void MapProducedDelegate(TileData oTileData);
}
