namespace ucCtrl.ConfigIf
{
    /// <summary>An event about the data of the ConfigIf module.</summary>
    public interface IConfigIfDataEvent
    {
    }
}
