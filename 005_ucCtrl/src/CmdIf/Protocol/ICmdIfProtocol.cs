using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.Data;
using SEE;

namespace ucCtrl.CmdIf.Protocol
	{
	/// <summary>
	/// Provides access to the Module Protocol which uses the CmdIf protocol
	/// </summary>
	public interface ICmdIfProtocol : IModuleProtocol, IProtocol
		{
		/// <summary>
		/// List of features which this module (does/might) implements
		/// </summary>
		IEnumerable<CmdIfFeature> ModuleFeatures { get; }

		/// <summary>
		/// Query wether a module implements a certain feature
		/// </summary>
		/// <param name="feature">Query feature</param>
		/// <returns>True if the feature is listed as possible feature</returns>
		bool HasFeature(CmdIfFeature feature);

		/// <summary>
		/// create a new ucCtrl-Request based on a CmdIf command
		/// </summary>
		/// <param name="cmd">Command to be transformed into a request</param>
		/// <returns>The created request</returns>
		ucCtrlRequest CreateRequest(CmdIfCommand cmd);

		/// <summary>
		/// Send a cmdifcommand async
		/// </summary>
		/// <param name="cmd">command to send</param>
		/// <returns>response of the command</returns>
		Task<IResponse> ExecuteAsync(CmdIfCommand cmd);

		/// <summary>
		/// Send a command async, without waiting for the response
		/// </summary>
		/// <param name="cmd">Command to send</param>
		/// <returns>awaitable task</returns>
		Task SendAsync(CmdIfCommand cmd);

		/// <summary>
		/// Call a CmdIf module function without parameters, asynchronously as task
		/// </summary>
		/// <param name="module">Module ID</param>
		/// <param name="function">Function ID</param>
		/// <returns>Awaitable SysAnswer</returns>
		Task<SysAnswer> CallAsync(byte module, byte function);

		/// <summary>
		/// Call a CmdIf module function with parameters, asynchronously as task
		/// </summary>
		/// <param name="cmd">Module and function to send, including buffer for params</param>
		/// <returns>Awaitable SysAnswer</returns>
		Task<SysAnswer> CallAsync(CmdIfCommand cmd);

		/// <summary>
		/// Call a CmdIf command asynchronously as task and expect a result from an answer reader function
		/// </summary>
		/// <typeparam name="T">Type of the result expected from the answer function</typeparam>
		/// <param name="cmd">CmdIf Command to send</param>
		/// <param name="func">Function which reads the expected result from the answer buffer</param>
		/// <returns>Awaitable expected type</returns>
		Task<T> CallAsync<T>(CmdIfCommand cmd, Func<BinaryReader, T> func);

		/// <summary>
		/// Call a CmdIf command asynchronously as task and gets either the expected result from the answer ruffer, or some default value if the module does not answer
		/// </summary>
		/// <param name="cmd">CmdIf Command to send</param>
		/// <param name="func">Function which reads the expected result from the answer buffer</param>
		/// <returns>Awaitable expected result or default value</returns>
		Task<T> CallOrDefaultAsync<T>(CmdIfCommand cmd, Func<BinaryReader, T> func);

		/// <summary>
		/// Transfers some given data in a splitted order to or from the device depending on "Read" or "Write"
		/// </summary>
		/// <param name="cmd">command which controls the data transfer</param>
		/// <param name="stream">stream where the data is transfered to or from, depending on "Read" or "Write"</param>
		/// <param name="Read">Transfer read data if true, or are write data if false</param>
		/// <param name="RetryCount">counts how many failed answers will be accepted before DataTransferException is thrown</param>
		/// <returns>interface to the ucCtrl DataTransfer object</returns>
		IucCtrlDataTransfer RequestDataAsync(CmdIfCommand cmd, Stream stream, bool Read, uint RetryCount = 0);

		/// <summary>
		/// Fires a request to cmd and let cmd write the answer in given stream
		/// </summary>
		/// <param name="cmd">Command to send</param>
		/// <param name="stream">Stream to write the answer in</param>
		/// <param name="action">callback for progress reports</param>
		/// <returns>SysAnswer code</returns>
		Task<SysAnswer> RequestReadAsync(CmdIfCommand cmd, Stream stream, IAction action = null);

		/// <summary>
		/// Fires a request to a module and let it write the answer in given stream, but reads a given type from it at the end, and returns it
		/// </summary>
		/// <typeparam name="T">Expected response type</typeparam>
		/// <param name="cmd">Command to send</param>
		/// <param name="func">function which reads the expected response type</param>
		/// <param name="action">callback for progress reports</param>
		Task<T> RequestReadAsync<T>(CmdIfCommand cmd, Func<SysAnswer, BinaryReader, T> func, IAction action = null);

		/// <summary>
		/// Fires a request to a module which reads the data from the given stream and reports of success or failure
		/// </summary>
		/// <param name="cmd">Command to send</param>
		/// <param name="stream">stream containing the data to send</param>
		/// <param name="action">callback for progress reports</param>
		/// <returns>SysAnswer code</returns>
		Task<SysAnswer> RequestWriteAsync(CmdIfCommand cmd, Stream stream, IAction action = null);

		/// <summary>
		/// Fires a request to a module which writes to the remote stream, using the writer delegate and reports of success or failure
		/// </summary>
		/// <param name="cmd">Command to send</param>
		/// <param name="func">stream writer</param>
		/// <param name="action">callback for progress reports</param>
		/// <returns>SysAnswer code</returns>
		Task<SysAnswer> RequestWriteAsync(CmdIfCommand cmd, Action<BinaryWriter> func, IAction action = null);

		/// <summary>
		/// Fires a request to a module which writes first to the remote stream, then reads from it and reports of success or failure
		/// </summary>
		/// <param name="cmd">Command to send</param>
		/// <param name="streamOut">stream to write</param>
		/// <param name="streamIn">stream to read</param>
		Task<SysAnswer> RequestIOAsync(CmdIfCommand cmd, Stream streamOut, Stream streamIn);
		}
	}
