using ucCtrl.control.Data;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// String object analog to ucCtrl.control.data.IIdString, but extended by 'IHandleObject' of 'ElementInfo' and devices properties and folders
	/// </summary>
	public interface IIDString : IString, ICloneable<IString>, IHandleObject, ITagable, INotifyChangedExt, INotifyChanged
		{
		/// <summary>
		/// Informs wether the string is translatable or not
		/// </summary>
		bool IsTranslatable { get; }
		}
	}
