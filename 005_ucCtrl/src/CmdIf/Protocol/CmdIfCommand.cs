using System;
using System.IO;
using System.Text;

namespace ucCtrl.CmdIf.Protocol
	{
	/// <summary>
	/// Represents a command in the CmdIf protocol
	/// </summary>
	public class CmdIfCommand
		{
		/// <summary>
		/// Module ID of the command
		/// </summary>
		public byte ModuleID { get; }

		/// <summary>
		/// Function ID of the command
		/// </summary>
		public byte FunctionID { get; }

		/// <summary>
		/// Data buffer containing command parameters
		/// </summary>
		public byte[] Data;

		/// <summary>
		/// Offset in the data buffer where command parameters start
		/// </summary>
		public int Offset;

		/// <summary>
		/// Length of the command parameters in the data buffer
		/// </summary>
		public int Len;

		/// <summary>
		/// Create a new CmdIf command with parameters from a buffer segment
		/// </summary>
		/// <param name="moduleID">Target module ID</param>
		/// <param name="functionID">Target function ID</param>
		/// <param name="data">Buffer containing parameters</param>
		/// <param name="offset">Offset of parameters in buffer</param>
		/// <param name="len">Length of parameters</param>
		public CmdIfCommand(byte moduleID, byte functionID, byte[] data, int offset, int len)
			{
			ModuleID = moduleID;
			FunctionID = functionID;
			// The buffer is stored as given, not copied, and offset and len are not checked
			// against it, so callers must keep the segment unchanged and in range until the
			// command is sent. Commands without parameters carry a null buffer with length 0.
			Data = data;
			Offset = offset;
			Len = len;
			}

		/// <summary>
		/// Create a new CmdIf command with parameters from a complete buffer
		/// </summary>
		/// <param name="moduleID">Target module ID</param>
		/// <param name="functionID">Target function ID</param>
		/// <param name="data">Buffer containing parameters</param>
		public CmdIfCommand(byte moduleID, byte functionID, byte[] data)
			: this(moduleID, functionID, data, 0, data.Length) { }

		/// <summary>
		/// Create a new CmdIf command without parameters
		/// </summary>
		/// <param name="moduleID">Target module ID</param>
		/// <param name="functionID">Target function ID</param>
		public CmdIfCommand(byte moduleID, byte functionID)
			: this(moduleID, functionID, null, 0, 0) { }

		/// <summary>
		/// Create a new CmdIf command with datastream parameters 
		/// </summary>
		/// <param name="moduleID">Target module ID</param>
		/// <param name="functionID">Target function ID</param>
		/// <param name="dataAction">Action to add command data</param>
		public CmdIfCommand(byte moduleID, byte functionID, Action<BinaryWriter> dataAction)
			: this(moduleID, functionID, CreateData(dataAction)) { }


		private static byte[] CreateData(Action<BinaryWriter> dataAction)
			{
			byte[] data;
			using (var dataStream = new MemoryStream())
				{
				// leaveOpen is true so disposing the writer flushes it without closing the stream
				// before ToArray reads it. Encoding.Default is the machine's ANSI code page, so
				// written strings depend on locale.
				using (var writer = new BinaryWriter(dataStream, Encoding.Default, true))
					{
					dataAction(writer);
					}
				// An action that writes nothing yields an empty array, not null.
				data = dataStream.ToArray();
				}

			return data;
			}
		}
	}
