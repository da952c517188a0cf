using ucCtrl.ucCtrl.Carriers;

namespace ucCtrl.ucCtrl
{
  /// <summary>Platform independent representation of a specific ucCtrlDevice handle.</summary>
  /// <remarks>Each ucCtrlDevice handle wraps the carrier it was created from.</remarks>
  public class DeviceHandle
  {
    /// <summary>
    /// The device handle's text is the carrier's own ToString result.
    /// </summary>
    private readonly Carrier _carrier;

    ///<inheritdoc/>
    public override string ToString()
    {
      return _carrier.ToString();
    }

    /// <summary>Creates a device handle for a given carrier.</summary>
    /// <param name="carrier">Carrier of the device.</param>
    public DeviceHandle(Carrier carrier)
    {
      _carrier = carrier;
    }
  }
}
