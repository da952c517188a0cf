/*
 * Observable list of GeoPoint values. GetIncloseGeoRect passes each point to WarpUp on a new
 * GeoRect and returns that GeoRect.
 */
using System.Collections.ObjectModel;

namespace ZALLELOR.Map
{
    public class GeoPointCollection : ObservableCollection<GeoPoint>
    {
		#region Instance Methods

		public GeoPointCollection()
        {
        }

		public GeoRect GetIncloseGeoRect()
		{
			var tmp_oGeoRect = new GeoRect();
			foreach (var oPoint in this)
                tmp_oGeoRect.WarpUp(oPoint);
			return tmp_oGeoRect;
		}




		#endregion Instance Methods
	}
}
