namespace ucCtrl.CmdIf.Protocol
{
    /// <summary>Features a CmdIf protocol may offer, by their ids; none are defined yet.</summary>
    public enum CmdIfFeature : uint
    {
    }
}
