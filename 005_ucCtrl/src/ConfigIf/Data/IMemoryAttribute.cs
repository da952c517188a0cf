using System;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// An attribute which contains bits or bytes of an elements memory extension
	/// </summary>
	public interface IMemoryAttribute : IAttribute, ICloneable<IAttribute>, IEquatable<IAttribute>, IEquatable<IMemoryAttribute>
		{
		/// <summary>
		/// Modifies the bits of the memory extension which this attribute parsed from
		/// </summary>
		void ModifyMemoryExt(ref ulong memExt);
		}
	}
