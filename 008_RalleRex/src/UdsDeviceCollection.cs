/*
 * Holds UdsDevice objects and raises change notifications whenever the list is modified.
 */
using System.Collections.ObjectModel;

namespace RalleRex
{
  public sealed class UdsDeviceCollection : ObservableCollection<UdsDevice>
  {
    #region Construct
    public UdsDeviceCollection() { }
    #endregion
  }
}
