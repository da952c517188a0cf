using System.Collections.Generic;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// A node in a device ElementInfo tree
	/// </summary>
	public interface ITreeNode : ICloneable<ITreeNode>
		{
		/// <summary>
		/// Parsed Folder of a device
		/// </summary>
		IFolder Folder { get; set; }

		/// <summary>
		/// List of child element information trees
		/// </summary>
		IList<ITreeNode> Children { get; }
		}
	}
