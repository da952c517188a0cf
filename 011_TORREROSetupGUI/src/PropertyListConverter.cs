/*
 * A multi-value converter that asks the bound UdsDevice, values[1], for the properties of the
 * bound SetupPage, values[0], by calling GetProperties with true.
 */
using ZALLELOR.GUI;
using System;
using System.Collections.ObjectModel;
using RalleRex;
using RalleRex.Data;
using RalleRex.Data.Setup;

namespace TORREROSetup.GUI
{
    public class PropertyListConverter : ConverterBase<PropertyListConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // It starts with an empty collection, so null, short or wrong-typed input yields an
            // empty list rather than null or an exception.
            Collection<Property> oList = new Collection<Property>();
            if ((null != values) && (values.Length >= 2))
            {
                SetupPage oPage = values[0] as SetupPage;    
                UdsDevice oDevice = values[1] as UdsDevice;
                if ((null != oPage) && (null != oDevice))
                {
                    oList = oDevice.GetProperties(oPage, true);
                }
            }
            return oList;
        }
    }
}
