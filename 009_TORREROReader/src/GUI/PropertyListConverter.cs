/*
 * Multi-value converter that builds a Property list for a UdsDevice from an array of IDs. It
 * expects values[0] as IDs[] and values[1] as the device. After refreshing setting info, it
 * resolves each ID to a handle and property and reads that property's value. The result keeps the
 * order of the IDs and skips IDs without a handle or property. Missing or wrongly typed inputs
 * give an empty collection, never null.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using RalleRex;
using RalleRex.Data;
using static RalleRex.Data.Handles;
using ZALLELOR.GUI;

namespace TORREROReader.GUI
{
    public class PropertyListConverter : ConverterBase<PropertyListConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Collection<Property> oPropList = new Collection<Property>();

            if (values != null && values.Length >= 2)
            {
                IDs[] aIDs = values[0] as IDs[];

                UdsDevice oDevice = values[1] as UdsDevice;

                if (aIDs != null && oDevice != null)
                {
                    oDevice.GetSettingInfo(true);

                    foreach (IDs eID in aIDs)
                    {
                        uint? uiHandle = oDevice.SettingInfo.Handles[eID];

                        if (uiHandle.HasValue)
                        {
                            Property oProperty = oDevice.GetProperty(uiHandle.Value, false, true);

                            if (oProperty != null)
                            {
                                // The returned value is ignored; the call is made before the
                                // property is added.
                                oDevice.GetValue(oProperty, false);

                                oPropList.Add(oProperty);
                            }
                        }
                    }
                }
            }

            return oPropList;
        }
    }
}
