/*
 * ToArray gives the copy its own arrays; WorstSeverity is carried over.
 */
using System.Linq;

namespace ucCtrl.ucCtrl.Features
{
    public partial class DeviceErrorFeatureData
    {
        public DeviceErrorFeatureData Clone() => new DeviceErrorFeatureData(_allErrors.ToArray(), _errors.ToArray(), WorstSeverity);
    }
}
