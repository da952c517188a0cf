/*
 * Defines the exceptions the library raises for device, shell, I/O and protocol failures, all
 * derived from one abstract base that records the managed thread id at construction. Callers can
 * use IsFromThisThread to tell whether an exception was created on the thread now handling it. The
 * protocol exceptions build their messages by filling format strings from ProtocolError with the
 * offending command byte, lengths, handle or enum value.
 */
#region using

using System;
using System.Runtime.InteropServices;
using System.Threading;

using RalleRex.Protocol;
using RalleRex.Strings;

#endregion using

namespace RalleRex
{
	public abstract class AsyncException : Exception
	{
		/// <summary>
		/// Holds the managed thread id of the thread that constructed the exception, which is not
		/// necessarily the thread that later catches it.
		/// </summary>
		public int ThreadId { get; private set; }

		public AsyncException(String szMessage)
			: base(szMessage)
		{
			ThreadId = Thread.CurrentThread.ManagedThreadId;
		}

		/// <summary>
		/// Returns true only when called on the same managed thread that ran the constructor.
		/// </summary>
		public bool IsFromThisThread()
		{
			return (Thread.CurrentThread.ManagedThreadId == this.ThreadId);
		}
	}

	/// <summary>
	/// Device Error
	/// </summary>
	public class DeviceException : AsyncException
	{
	  public DeviceException(UdsError oError)
			: base(oError.ToString())
		{
			// The message is already the error's ToString, so the error object is kept here for
			// callers that need the structured value.
			this.Error = oError;
		}
		public UdsError Error { get; private set; }
	}

	/// <summary>
	/// Beschreibt ein Shell-Error
	/// </summary>
	public class ShellException : AsyncException
	{
		public UdsDevice Device { get; private set; }

		public ShellException(UdsDevice oDevice, string szMessage)
			: base(szMessage)
		{
			Device = oDevice;
		}
	}

	/// <summary>
	/// Beschreibt ein Eingabe-/Ausgabe-Error
	/// </summary>
	public class IOException : AsyncException
	{
		public IOException(string szMessage)
			: base(szMessage)
		{
		}		
	}

	/// <summary>
	/// Beschreibt ein Protokoll-Error
	/// </summary>
	public class ProtocolException : AsyncException
	{
		public ProtocolException(string szMessage)
			: base(szMessage)
		{
		}
	}
	
	/// <summary>
	/// Ende einer aufzählung
	/// </summary>
	public class EndOfElementsException : ProtocolException
	{
		public EndOfElementsException(string szMessage)
			: base(szMessage)
		{
		}
	}

	public class EnumConvertException : ProtocolException
	{
		public EnumConvertException(Type oType, Enum eSoll)
			: base(CreateMessage(oType, eSoll))
		{
		}

		public EnumConvertException(Type oType, int nSoll)
			: base(CreateMessage(oType, nSoll))
		{
		}

		private static string CreateMessage(Type oType, Enum eSoll)
		{
			// The width comes from the enum's underlying type: for an int-backed enum
			// Marshal.SizeOf gives 4 bytes, so the text is padded to 8 characters.
			// Enum.GetUnderlyingType throws ArgumentException if oType is not an enum type.
			int nSize = Marshal.SizeOf(Enum.GetUnderlyingType(oType));
			string szSoll = Convert.ToString(eSoll).PadLeft(nSize << 1, '0').ToUpper();
			return String.Format(ProtocolError.ProtocolEnumConvertException, szSoll, oType.FullName);
		}

		private static string CreateMessage(Type oType, int nSoll)
		{
			int nSize = Marshal.SizeOf(Enum.GetUnderlyingType(oType));
			// With nSoll = 5 and an int-backed enum, Convert.ToString gives decimal "5", which is
			// padded to "00000005".
			string szSoll = Convert.ToString(nSoll).PadLeft(nSize << 1, '0').ToUpper();
			return String.Format(ProtocolError.ProtocolEnumConvertException, szSoll, oType.FullName);
		}
	}

	/// <summary>
	/// Empfangsdaten für gesendete Kommandos ungültig
	/// </summary>
	public class AnswerNullException : ProtocolException
	{
		public AnswerNullException(byte byCommand)
			: base(CreateMessage(byCommand))
		{
		}

		private static string CreateMessage(byte byCommand)
		{
			return String.Format(ProtocolError.ProtocolAnswerNullException, byCommand);
		}
	}

	/// <summary>
	/// Emfangene Antwort zu kurz
	/// </summary>
	public class AnswerLengthException : ProtocolException
	{
		public AnswerLengthException(byte byCommand, int nIst, int nSoll)
			: base(CreateMessage(byCommand, nIst, nSoll))
		{
		}

		private static string CreateMessage(byte byCommand, int nIst, int nSoll)
		{
			// The format arguments are passed in the order actual length, expected length, command
			// byte, which differs from the constructor's parameter order.
			return String.Format(ProtocolError.ProtocolAnswerLengthException, nIst, nSoll, byCommand);
		}
	}

	/// <summary>
	/// Kommandocode ungültig
	/// </summary>
	public class InvalidCommandException : ProtocolException
	{
		public InvalidCommandException(byte bySoll, byte byIst)
			: base(CreateMessage(bySoll, byIst))
		{
		}

		private static string CreateMessage(byte bySoll, byte byIst)
		{
			// Here the expected code is argument 0 and the received code is argument 1.
			return String.Format(ProtocolError.ProtocolInvalidCommandException, bySoll, byIst);
		}
	}

	/// <summary>
	/// Handle ungültig
	/// </summary>
	public class InvalidHandleException : ProtocolException
	{
		public InvalidHandleException(UInt32 nHandle)
			: base(CreateMessage(nHandle))
		{
		}

		private static string CreateMessage(UInt32 nHandle)
		{
			return String.Format(ProtocolError.ProtocolInvalidHandleException, nHandle);
		}
	}
}
