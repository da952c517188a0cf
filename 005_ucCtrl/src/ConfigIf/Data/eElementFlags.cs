using System;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Flags which describe attributes of ucCtrl ConfigIf properties of a device
	/// </summary>
	[Flags]
	public enum eElementFlags : byte
		{
		/// <summary>
		/// No flags set
		/// </summary>
		Default = 0,

		/// <summary>
		/// Set if the property cannot be changed, only read from the device
		/// </summary>
		ReadOnly = 0x01,

		/// <summary>
		/// Set if the property can only be changed
		/// </summary>
		WriteOnly = 0x02,

		/// <summary>
		/// Set if the property should or cannot be displayed in the UI
		/// </summary>
		Hidden = 0x04,

		/// <summary>
		/// This is a folder, if set, else its a property
		/// </summary>
		Collapse = 0x08,

		/// <summary>
		/// Force auto saving if data is changed
		/// </summary>
		Autosave = 0x10,

		/// <summary>
		/// Error installed
		/// </summary>
		HasError = 0x20,

		/// <summary>
		/// Unused flag
		/// </summary>
		Unused = 0x40,

		/// <summary>
		/// CRC supported
		/// </summary>
		CrcPossible = 0x80,
		}
	}
