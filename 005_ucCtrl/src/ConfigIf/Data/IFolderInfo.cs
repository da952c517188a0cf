using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Object to access with the result of reading folder info
	/// </summary>
	public interface IFolderInfo : IInfo, ICloneable<IFolderInfo>
		{
		/// <summary>
		/// Parsed folder of an element info
		/// </summary>
		IFolder Folder { get; }
		}
	}
