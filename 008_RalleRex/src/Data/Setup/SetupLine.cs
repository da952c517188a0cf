/*
 * Marks each setup line as either a property line or a free-text line.
 */
using ZALLELOR;
using System;

namespace RalleRex.Data.Setup
{
    public interface ISetupLine
    {
        LineTypes Type { get; }
    }

    public enum LineTypes : byte
    {
        Property = 0,
        FreeText = 1,
    }
}
