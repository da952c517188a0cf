using System;
using ucCtrl.control.Data;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// The base interface for 'ElementInfo' devices properties and folders
	/// </summary>
	public interface IElement : IHandleObject, ITagable
		{
		/// <summary>
		/// Attributes of the element
		/// </summary>
		IElementAttributes Attributes { get; }

		/// <summary>
		/// Element name
		/// </summary>
		IString Name { get; }

		/// <summary>
		/// Element flags of the element
		/// </summary>
		eElementFlags Flags { get; }

		/// <summary>
		/// Access flags of the element
		/// </summary>
		ushort AccessFlags { get; }

		/// <summary>
		/// CRC value of the properties values in the device
		/// <para>null if the element is a folder, which has no CRC value</para>
		/// </summary>
		uint? CRC { get; }

		/// <summary>
		/// State of the element in the device
		/// </summary>
		ElementState State { get; }
		}
	}
