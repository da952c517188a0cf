using System;
using System.Globalization;
using AldaDor;
using RalleRex.Data;
using Xunit;

namespace Tests
{
    /// <summary>007's value converters (PropertyControl.GetConverter picks them by view type; the control itself is WPF) and its string resources.</summary>
    public class ConverterTests
    {
        /// <summary>
        /// EditType defaults to TextBox, which the numeric and version tests rely on.
        /// </summary>
        static Property MakeProperty(Property.DataTypes eData, Property.ViewTypes eView, Property.EditTypes eEdit = Property.EditTypes.TextBox)
        {
            return new Property { DataType = eData, ViewType = eView, EditType = eEdit };
        }

        [Fact]
        public void NumericValuesShowInTheirBaseAndParseBack()
        {
            var oHex = new NumericConverter(MakeProperty(Property.DataTypes.UInt16, Property.ViewTypes.Hexadecimal));
            // Hex is zero-padded to the width of the data type: 4 digits for UInt16, 8 binary
            // digits for UInt8.
            Assert.Equal("001F", oHex.Convert((ushort)0x1F, typeof(string), null, CultureInfo.InvariantCulture));
            // ConvertBack must give the data type itself (ushort). A boxed int would not equal the
            // expected ushort.
            Assert.Equal((ushort)0x1F, oHex.ConvertBack("001F", typeof(object), null, CultureInfo.InvariantCulture));

            var oBinary = new NumericConverter(MakeProperty(Property.DataTypes.UInt8, Property.ViewTypes.Binary));
            Assert.Equal("00000101", oBinary.Convert((byte)5, typeof(string), null, CultureInfo.InvariantCulture));
            var oDecimal = new NumericConverter(MakeProperty(Property.DataTypes.Int32, Property.ViewTypes.Decimal));
            Assert.Equal("-42", oDecimal.Convert(-42, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal(-42, oDecimal.ConvertBack("-42", typeof(object), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void DeviceTimesCountSecondsSince2000()
        {
            var oConverter = new TimeConverter(MakeProperty(Property.DataTypes.UInt32, Property.ViewTypes.Clock, Property.EditTypes.Time));
            // 86400 seconds is one day after 2000-01-01 UTC. The converter gives local time, so
            // the check is done in UTC.
            var oLocal = (DateTime)oConverter.Convert(86400u, typeof(object), null, CultureInfo.InvariantCulture);
            Assert.Equal(new DateTime(2000, 1, 2, 0, 0, 0, DateTimeKind.Utc), oLocal.ToUniversalTime());
            // Converting back must give the same seconds, so the round trip loses nothing.
            Assert.Equal(86400u, oConverter.ConvertBack(oLocal, typeof(object), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void VersionsShowAsText()
        {
            var oConverter = new VersionConverter(MakeProperty(Property.DataTypes.Version, Property.ViewTypes.Version));
            var oVersion = new ZALLELOR.Version("UDS 2.1.7");
            // The converter works on the version's bytes, not on the Version object.
            Assert.Equal("UDS 2.1.7", oConverter.Convert(oVersion.ToArray(), typeof(string), null, CultureInfo.InvariantCulture));
            var oBack = (ZALLELOR.Version)oConverter.ConvertBack("UDS 2.1.8", typeof(object), null, CultureInfo.InvariantCulture);
            // The release is parsed from the text: 8 from "2.1.8".
            Assert.Equal(8u, oBack.Release);
        }

        [Fact]
        public void AldaDorsStringsAreFoundForItsReportsAndTimeEditors()
        {
            // ReportBase and TimeItem take their texts from them when they are created.
            Assert.Equal("n/a", AldaDor.RES.Strings.PrintReportNotAvailable);
        }
    }
}
