namespace ZALLELOR.IO
{
    public enum ShakeResults
    {
        Undefined,
        Success,
        Error,
        MutexTimeOut,
        ReceiveError,
        ReceiveTimeOut,
    }

    /// <summary>
    /// The kind of a received message, as the device protocol declares it.
    /// </summary>
    public enum MessageTypes
    {
        Undefined,
        Answer,
        Error,
        Wait,
        Event,
        Debug,
        Control,
    }

    /// <summary>
    /// Declares the kind of a received message; aRequest is null for a message that no request
    /// waits for.
    /// </summary>
    public delegate MessageTypes DeclareDataTypeDelegate(byte[] aRequest, byte[] aMessage);

    /// <summary>
    /// Checks the data received on the data cable against the request and its answer.
    /// </summary>
    public delegate bool VerifyReceiveDataDelegate(byte[] aRequest, byte[] aAnswer, byte[] aReceiveData);

    public delegate void IncomingRawDataDelegate(byte[] aData);
    public delegate void IncomingErrorMessageDelegate(byte[] aMessage);
    public delegate void IncomingEventMessageDelegate(byte[] aMessage);
    public delegate void IncomingDebugMessageDelegate(byte[] aMessage);
    public delegate void IncomingControlMessageDelegate(byte[] aMessage);
}
