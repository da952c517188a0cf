using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Type safe attributes collection for accessing property attributes received from a device
	/// </summary>
	public interface IPropertyAttributes : IElementAttributes, ICloneable<IPropertyAttributes>
		{
		/// <summary>
		/// Value extension of the element, as received from the device
		/// </summary>
		ulong ValueExt { get; }

		/// <summary>
		/// Multiplier value
		/// </summary>
		ushort Mul { get; }

		/// <summary>
		/// Divisor value
		/// </summary>
		ushort Div { get; }

		/// <summary>
		/// Fractial precision digits
		/// </summary>
		byte Precision { get; }
		}
	}
