using System.Collections.Generic;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Fodlder interface
	/// </summary>
	public interface IFolder : IElement, ICloneable<IFolder>
		{
		/// <summary>
		/// Counts the nesting depth of the folder in the device
		/// </summary>
		byte Level { get; }

		/// <summary>
		/// Memory extension of folder as received from the device
		/// </summary>
		ulong Extension { get; }

		/// <summary>
		/// Query wether the folder is the root folder or not
		/// </summary>
		bool IsRoot { get; }

		/// <summary>
		/// Properties contained in this folder
		/// </summary>
		IList<IProperty> Properties { get; }

		/// <summary>
		/// Copies attributes and infos into another folder which was parsed from the same device before
		/// </summary>
		/// <param name="other">Toher folder to copy from</param>
		void CopyFromOther(IFolder other);
		}
	}
