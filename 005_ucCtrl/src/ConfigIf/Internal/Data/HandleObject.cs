using ucCtrl.ConfigIf.Data;

namespace ucCtrl.ConfigIf.Internal.Data
{
    /// <summary>An object of the settings tree, known by its handle.</summary>
    public abstract class HandleObject : IHandleObject
    {
        public UInt32Handle Handle { get; protected set; }
        IHandle IHandleObject.Handle => Handle;

        protected HandleObject(UInt32Handle handle)
        {
            Handle = handle;
        }
    }
}
