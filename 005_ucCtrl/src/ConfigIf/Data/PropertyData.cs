namespace ucCtrl.ConfigIf.Data
{
    /// <summary>The raw value of a property, by its handle.</summary>
    public class PropertyData : IPropertyData
    {
        public IHandle Handle { get; }
        public byte[] Data { get; }

        public PropertyData(IHandle handle, byte[] data)
        {
            Handle = handle;
            Data = data;
        }
    }
}
