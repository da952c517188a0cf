namespace ZALLELOR.IO.File
{
    /// <summary>
    /// A flash image divided into pages of PageSize bytes.
    /// </summary>
    public interface IFlashData
    {
        string FileName { get; }
        byte InitialByte { get; }
        byte[] Data { get; }
        uint PageSize { get; }
        uint FirstPage { get; }
        uint LastPage { get; }
        byte[] GetPage(uint nPage);
    }
}
