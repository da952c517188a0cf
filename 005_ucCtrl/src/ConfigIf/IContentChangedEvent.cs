using ucCtrl.control;
using ucCtrl.ConfigIf.Data;

namespace ucCtrl.ConfigIf
	{
	/// <summary>
	/// Interface for ContentChanged event sent by ucCtrl modules
	/// </summary>
	public interface IContentChangedEvent : IConfigIfDataEvent, IControlEvent
		{
		/// <summary>
		/// Parsed handle which says what content has changed in the ConfigIf module
		/// </summary>
		IHandle Handle { get; }

		/// <summary>
		/// Shows wether content has changed recursively below the parsed handle
		/// </summary>
		bool Recursive { get; }
		}
	}
