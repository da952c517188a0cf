namespace ZALLELOR.Map {
	// **********************************************************************************************
	public interface IRender {
		// 주어진 줌 레벨 및 타일 번호의 맵 타일을 렌더링한다.
		TileData RenderMapTile(int nZoom, int nX, int nY);
	}
}
