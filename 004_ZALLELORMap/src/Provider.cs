using System;

namespace ZALLELOR.Map {
	// **********************************************************************************************
	// 맵을 제공하는 제공자 인터페이스.
	public interface IProvider : IDisposable {
		// 외부 인터페이스.
		bool IsTileNeeded(TileData oMapTile);
		/// <summary>
		/// Overloads taking TileData use its zoom and tile numbers in place of the separate
		/// arguments.
		/// </summary>
		bool IsTileNeeded(int nZoom, int nX, int nY);

		bool IsAvailable(TileData oMapTile);
		bool IsAvailable(int nZoom, int nX, int nY);

		/// <summary>
		/// nTimeOut bounds how long the caller blocks waiting for the tile.
		/// </summary>
		TileData GetMapTile(TileData oMapTile, int nTimeOut);
		TileData GetMapTile(int nZoom, int nX, int nY, int nTimeOut);

		// 호출자 쓰레드에서 생산자 쓰레드로 요청 후 기다리지 않고 즉시 리턴한다.
		void GetMapTileAsync(TileData oMapTile, MapProvidedDelegate farDelegate);
		void GetMapTileAsync(int nZoom, int nX, int nY, MapProvidedDelegate farDelegate);

		void CancelAllRequests();
	}

	// 제공자에서 타일 제공을 요청할 경우 사용하는 Delegation 형
	public delegate void MapProvidedDelegate(TileData oTileData);
}
