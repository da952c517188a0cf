/*
 * Holds ICarrier items in an ObservableCollection, which raises change notifications whenever
 * items are added, removed or replaced.
 */
using System.Collections.ObjectModel;

namespace ZALLELOR.IO.Carrier
{
    public class CarrierCollection : ObservableCollection<ICarrier>
    {
    }
}
