using ucCtrl.control.Data;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Describes a ucConfigIF 'ElementInfo' of a ucCtrl property of a device
	/// </summary>
	public interface IProperty : IElement, ICloneable<IProperty>
		{
		/// <summary>
		/// Attributes of the property
		/// </summary>
		IPropertyAttributes PAttributes { get; }

		/// <summary>
		/// Data type of the property
		/// </summary>
		eDataType DataType { get; }

		/// <summary>
		/// Edit type of the property
		/// </summary>
		eEditType EditType { get; }

		/// <summary>
		/// View type of the property
		/// </summary>
		eViewType ViewType { get; }

		/// <summary>
		/// multiplier value
		/// </summary>
		ushort Multiplier { get; }

		/// <summary>
		/// divisor value
		/// </summary>
		ushort Divisor { get; }

		/// <summary>
		/// Shown fraction digits
		/// </summary>
		byte Precision { get; }

		/// <summary>
		/// Original bytes of the memory extension in ucCtrl
		/// </summary>
		byte[] MemoryExtensionRaw { get; }

		/// <summary>
		/// Original bytes of the value extension in ucCtrl
		/// </summary>
		byte[] ValueExtensionRaw { get; }

		/// <summary>
		/// Unit text of the property
		/// </summary>
		IString Unit { get; }

		/// <summary>
		/// Array of strings to choose from a predefined amount
		/// </summary>
		IString[] ComboValues { get; }

		/// <summary>
		/// Copies attributes and infos into another folder which was parsed from the same device before
		/// </summary>
		/// <param name="other">Toher folder to copy from</param>
		void CopyFromOther(IProperty other);

		/// <summary>
		/// Sets the current value of this property
		/// </summary>
		/// <param name="valueBytes">raw value of the property</param>
		void SetPropertyValue(byte[] valueBytes);

		/// <summary>
		/// Current value of this property
		/// </summary>
		byte[] Value { get; }
		}
	}
