using System.Collections.Generic;
using ucCtrl.control.Data;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// A group of directly controllable settings
	/// </summary>
	public interface IDirectSettingGroup : ICloneable<IDirectSettingGroup>
		{
		/// <summary>
		/// Name of the group
		/// </summary>
		IString Name { get; }

		/// <summary>
		/// List of settings in the group
		/// </summary>
		IEnumerable<IDirectSettingPage> Pages { get; }
		}
	}
