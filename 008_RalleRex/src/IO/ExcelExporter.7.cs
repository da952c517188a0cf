using Microsoft.Office.Interop.Excel;
using RalleRex.IO;
using Excel = Microsoft.Office.Interop.Excel;
using Data = RalleRex.Data;
using Strings = RalleRex.Strings;

namespace RalleRex.IO
{
    public sealed partial class ExcelExporter
    {

    }
}
