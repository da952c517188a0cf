using System.Collections.Generic;
using ucCtrl.control.Data;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// A group of string items, describing some device info
	/// </summary>
	public interface IDeviceInfoGroup : ICloneable<IDeviceInfoGroup>
		{
		/// <summary>
		/// Name of the group
		/// </summary>
		IString Name { get; }

		/// <summary>
		/// List of items in the group
		/// </summary>
		IEnumerable<IDeviceInfoStringItem> Items { get; }
		}
	}
