using System;
using System.Collections.Generic;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// A handle is an object to identify any IO bahevior with the device
	/// </summary>
	public interface IHandle : IEqualityComparer<IHandle>, IEquatable<IHandle>, ICloneable<IHandle>
		{
		/// <summary>
		/// ID of the handle
		/// </summary>
		uint ID { get; }

		/// <summary>
		/// Query wether the handle seems to be a valid handle or not
		/// </summary>
		bool IsValid { get; }

		/// <summary>
		/// Query wether the handle is empty or not
		/// </summary>
		bool IsNone { get; }

		/// <summary>
		/// Byte array representation of the handles raw byte array representation
		/// </summary>
		byte[] ToArray();

		/// <summary>
		/// String title of the handle, which server as its ID string
		/// </summary>
		string Title { get; }

		/// <summary>
		/// Query of a handle which only carries the group of the how handle
		/// <para>Groups are the higher 7 bits of a device handle</para>
		/// </summary>
		/// <returns>Group handle</returns>
		IHandle GetGroupHandle();

		/// <summary>
		/// Query of a handle which only carries the module information of the how handle
		/// <para>Modules are the higher 4 bits of a device handle</para>
		/// </summary>
		/// <returns>Module handle</returns>
		IHandle GetModuleHandle();


		/// <summary>
		/// Query wether the handle is module handle or not
		/// </summary>
		/// <returns>true if its a module handle, falsie if not</returns>
		bool IsModule();

		/// <summary>
		/// Query wether the handle is node handle or not
		/// </summary>
		/// <returns>true if its a node handle, falsie if not</returns>
		bool IsNode();

		/// <summary>
		/// Query wether the handle is dir handle or not
		/// </summary>
		/// <returns>true if its a dir handle, falsie if not</returns>
		bool IsDir();
		}
	}
