using System;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// An attribute which contains bits or bytes of an elements value extension
	/// </summary>
	public interface IValueAttribute : IAttribute, ICloneable<IAttribute>, IEquatable<IAttribute>, IEquatable<IValueAttribute>
		{
		/// <summary>
		/// Modifies the bits of the value extension which this attribute parsed from
		/// </summary>
		void ModifyValueExt(ref ulong valExt);
		}
	}
