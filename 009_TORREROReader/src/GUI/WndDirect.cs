/*
 * Builds a window for one setting: a vertical stack holding one PropertyControl per property the
 * device returns for that setting, placed in a scroll viewer whose bar appears only when the
 * content overflows. The width is fixed at 600 and the height follows the content.
 */
using System.Windows;
using System.Windows.Controls;
using AldaDor;
using RalleRex;
using RalleRex.Data;

namespace TORREROReader.GUI
{
    /// <summary>
    /// A direct page: the properties of one device setting, each in a property control.
    /// </summary>
    public class WndDirect : Window
    {
        public string Caption
        {
            get { return Title; }
            set { Title = value; }
        }

        public WndDirect(UdsDevice oDevice, Setting oSetting)
        {
            Caption = oSetting?.Title ?? "";
            Width = 600;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var oPanel = new StackPanel { Margin = new Thickness(10) };
            // With a null setting the device is never asked for properties, so the window shows an
            // empty panel under a blank title.
            if (oSetting != null)
            {
                foreach (Property oProperty in oDevice.GetProperties(oSetting))
                    oPanel.Children.Add(new PropertyControl { Device = oDevice, PropertyData = oProperty });
            }
            Content = new ScrollViewer { Content = oPanel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }
    }
}
