using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Object to access with the result of reading properties
	/// </summary>
	public interface IPropertyInfo : IInfo, ICloneable<IPropertyInfo>
		{
		/// <summary>
		/// Parsed element of an element info
		/// </summary>
		IProperty Property { get; set; }
		}
	}
