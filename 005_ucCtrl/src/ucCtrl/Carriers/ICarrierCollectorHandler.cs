/*
 * Async callbacks when a carrier is added, given the Carrier, or removed, given its handle.
 */
using System.Threading.Tasks;

namespace ucCtrl.ucCtrl.Carriers
{
    public interface ICarrierCollectorHandler
    {
        Task CarrierAddedAsync(Carrier oHandle);
        Task CarrierRemovedAsync(ICarrierHandle carrierHandle);
    }
}
