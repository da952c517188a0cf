/*
 * Links one byte of an IpBox address to a text field: Convert reads the byte at ByteIndex, and
 * ConvertBack parses the text, clamps it and writes it into the box's shared array.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ZALLELOR.GUI.Control
{
    internal class IpByteConverter:ConverterBase<IpByteConverter>
    {
        public IpBox Box;
        public int ByteIndex;
       
        public override object Convert(object oValue, Type oTargetType, object oParameter, CultureInfo oCulture)
        {
            return (oValue as byte[])?[ByteIndex];
        }

        public override object ConvertBack(object oValue, Type oTargetType, object oParameter, CultureInfo oCulture)
        {
            var x = 0;
            // A failed parse leaves x at 0, so "abc" stores 0, while "300" is clamped below to
            // 255.
            int.TryParse(oValue as string, out x);
            if (x < 0)
                x = 0;
            if (x > 255)
                x = 255;
            Box.IpAddress[ByteIndex] = (byte) x;
            return Box.IpAddress;
        }
    }
}
