/*
 * An observable list of MapPolyline items that raises change notifications.
 */
using System.Collections.ObjectModel;

namespace ZALLELOR.Map
{
    public class PolylineCollection : ObservableCollection<MapPolyline> {}
}
