using System.Collections.Generic;
using ucCtrl.control;
using ucCtrl.ConfigIf.Data;

namespace ucCtrl.ConfigIf
	{
	/// <summary>
	/// ConfigIf property data
	/// </summary>
	public interface IPropertyData
		{
		/// <summary>
		/// Handle object
		/// </summary>
		IHandle Handle { get; }

		/// <summary>
		/// property data
		/// </summary>
		byte[] Data { get; }
		}

	/// <summary>
	/// Interface for PropertyDatasChanged event sent by ucCtrl modules
	/// </summary>
	public interface IPropertyDatasChangedEvent : IConfigIfDataEvent, IControlEvent
		{
		/// <summary>
		/// List of handles and new bytes
		/// </summary>
		IEnumerable<IPropertyData> PropertyDatasGet();
		}
	}
