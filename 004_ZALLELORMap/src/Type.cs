/*
 * Declares the map's redraw, pushpin, zoom and position delegate types and the internal ranking of
 * layer kinds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace ZALLELOR.Map {
	// ************************************************************************************************
	public delegate void RedrawnEventHandler(object oSender, double dZoom, GeoPoint oTopLeft);
	public delegate void RedrawingEventHandler(object oSender);
	public delegate void PushpinMovedDelegate(MapPanel oMapPanel, MapPushpin oPushpin);

	internal delegate void ZoomChangedEventHandler(object oSender, ZoomChangedEventArgs oArgs);
	internal delegate void PositionChangedEventHandler(object oSender, PositionChangedEventArgs oArgs);
	internal delegate void RedrawNeededEventHandler(object oSender);	// 맵에 변경이 생겼음을 알려주는 Delegation 형.

	/// <summary>
	/// Values rank layer kinds from the base map at -1 through polygons, polylines, Lizence,
	/// pushpins and the scale box to info text at 5.
	/// </summary>
	internal enum LayerLevels {
		Map = -1,
		Polygon = 0,
		Polyline = 1,
		Lizence = 2,
		Pushpin = 3,
		ScaleRect = 4,
		InfoText = 5
	}
}
