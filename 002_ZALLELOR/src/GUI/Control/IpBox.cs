using System.Windows.Controls;
using System.Windows.Data;

namespace ZALLELOR.GUI.Control
{
    /// <summary>
    /// Four text boxes, one for each byte of an IPv4 address.
    /// </summary>
    public class IpBox : UserControl
    {
        public byte[] IpAddress { get; set; } = new byte[4];

        public IpBox()
        {
            var oPanel = new StackPanel { Orientation = Orientation.Horizontal };
            for (int nIndex = 0; nIndex < 4; nIndex++)
            {
                var oBox = new TextBox { Width = 32 };
                oBox.SetBinding(TextBox.TextProperty, new Binding(nameof(IpAddress))
                {
                    Source = this,
                    Converter = new IpByteConverter { Box = this, ByteIndex = nIndex }
                });
                oPanel.Children.Add(oBox);
            }
            Content = oPanel;
        }
    }
}
