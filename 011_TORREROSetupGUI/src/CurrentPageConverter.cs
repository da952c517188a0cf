/*
 * A multi-value converter that picks one SetupPage from a page list by index, with values[0] as
 * the ObservableCollection<SetupPage> and values[1] as the int index.
 */
using ZALLELOR.GUI;
using System;
using System.Collections.ObjectModel;
using RalleRex.Data.Setup;

namespace TORREROSetup.GUI
{
    public class CurrentPageConverter : ConverterBase<CurrentPageConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (values.Length < 2)
                {
                    return "";
                }

                if (!(values[1] is int))
                {
                    return "";
                }

                int iPage = (int)values[1];
                ObservableCollection<SetupPage> oPageList = values[0] as ObservableCollection<SetupPage>;

                // An index equal to Count is rejected, so 2 pages with index 2 gives "". A
                // negative index passes this check, throws in the indexer, and the catch turns it
                // into "".
                if ((null == oPageList) || (iPage >= oPageList.Count))
                {
                    return "";
                }

                return oPageList[iPage];
            }
            catch
            {
                /* Do nothing */
            }
            return "";
        }
    }
}
