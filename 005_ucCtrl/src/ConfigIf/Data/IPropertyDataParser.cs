using System.IO;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Parses property data
	/// </summary>
	public interface IPropertyDataParser
		{
		/// <summary>
		/// Parses element type data, according to the eElementType value of the ElementFlags
		/// </summary>
		/// <param name="reader">Stream reader over the byte array of the property data</param>
		/// <returns>PropertyData object which holds more knowledge about bytes structure of the property data</returns>
		PropertyData Parse(BinaryReader reader);
		}
	}
