/*
 * Observable list of BinFile items; the debugger view shows its count.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using ZALLELOR.Exceptions;

namespace RalleRex.Data
{
    [Serializable]
    [DebuggerDisplay("Dateien (Count = {Count})", Type = "{GetType().Name,nq}")]
    public sealed class BinFileList : ObservableCollection<BinFile>
    {
    }
}
