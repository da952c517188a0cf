using System.Collections.Generic;
using ucCtrl.control;
using ucCtrl.ConfigIf.Data;

namespace ucCtrl.ConfigIf
	{
	/// <summary>
	/// Interface for HandlesChanged event sent by ucCtrl modules
	/// </summary>
	public interface IHandlesChangedEvent : IConfigIfDataEvent, IControlEvent
		{
		/// <summary>
		/// List of handles to be checked again
		/// </summary>
		IEnumerable<IHandle> Handles { get; }
		}
	}
