using System;
using System.Collections.Generic;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Type safe attributes collection for accessing element attributes received from a device
	/// </summary>
	public interface IElementAttributes : IEnumerable<IAttribute>, IEquatable<IElementAttributes>
		{
		/// <summary>
		/// Memory extension of the element, as received from the device
		/// </summary>
		ulong Ext { get; }

		/// <summary>
		/// Returns the attribute of the given type or null if not there
		/// </summary>
		/// <typeparam name="T">Attribute type to get</typeparam>
		/// <returns>attribute if found, otherwise null</returns>
		T Get<T>() where T : IAttribute;

		/// <summary>
		/// Returns the attribute of the given type or a default one if it if was not there at all
		/// </summary>
		/// <typeparam name="T">Attribute type to get</typeparam>
		T GetOrDefault<T>() where T : IAttribute;
		}
	}
