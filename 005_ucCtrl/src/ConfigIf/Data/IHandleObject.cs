using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Base interface for 'ElementInfo' and devices properties and folders
	/// </summary>
	public interface IHandleObject : ITagable
		{
		/// <summary>
		/// Handle object to access this object
		/// </summary>
		IHandle Handle { get; }
		}
	}
