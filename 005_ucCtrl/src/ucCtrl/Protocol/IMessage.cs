namespace ucCtrl.ucCtrl.Protocol
{
    /// <summary>A message read from the device: an answer, an error or an event.</summary>
    public interface IMessage
    {
    }

    /// <summary>A message that ends a request: an answer or an error.</summary>
    public interface IResponse : IMessage
    {
    }

    /// <summary>The protocol of the device's module, as the device hands it its errors and events.</summary>
    public interface IModuleProtocolHandle : IModuleProtocol, IProtocolHandle
    {
    }

    /// <summary>The protocol of the device's application, as the device hands it its errors and events.</summary>
    public interface IApplicationProtocolHandle : IApplicationProtocol, IProtocolHandle
    {
    }
}
