namespace ucCtrl.ucCtrl.Carriers
{
    /// <summary>What is left of a carrier once it is gone: Carrier.IsSameCarrier tells whose it was.</summary>
    public interface ICarrierHandle
    {
    }
}
