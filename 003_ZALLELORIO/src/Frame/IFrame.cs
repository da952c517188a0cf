namespace ZALLELOR.IO.Frame
{
    /// <summary>
    /// A frame format: wraps a message for the carrier and takes messages out of received bytes.
    /// </summary>
    public interface IFrame
    {
        byte[] MakeFrame(byte[] aMessage);
        byte[] ExtractFrame(byte[] aData, ref int nCount, bool bRemove);
        byte[] ExtractMsg(byte[] aFrame);
        byte[] ExtractMsg(byte[] aData, ref int nCount, bool bRemove);
    }
}
