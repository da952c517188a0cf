using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace AldaDor.Print
{
    /// <summary>
    /// One A4 page of a report: a header bound to the report's <see cref="PageData"/> (title,
    /// page number, serial number, firmware, print time) and the PrintPanel that takes the report
    /// items from top to bottom.
    /// </summary>
    public class ReportPage
    {
        private const double PageWidth = 96 * 8.27;
        private const double PageHeight = 96 * 11.69;
        private const double PageMargin = 48;

        private readonly Grid mHeader = new Grid { Margin = new Thickness(0, 0, 0, 8) };

        public FixedPage FixPage { get; } = new FixedPage { Width = PageWidth, Height = PageHeight };

        public StackPanel PrintPanel { get; } = new StackPanel { Width = PageWidth - 2 * PageMargin };

        /// <summary>
        /// The page content that holds FixPage in the last written document. Setting null frees
        /// the page, so that the next document can take it.
        /// </summary>
        public PageContent Content
        {
            get { return LogicalTreeHelper.GetParent(FixPage) as PageContent; }
            set
            {
                PageContent oContent = Content;
                if (oContent != null && oContent != value)
                    oContent.Child = null;
            }
        }

        public ReportPage()
        {
            mHeader.ColumnDefinitions.Add(new ColumnDefinition());
            mHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            AddHeaderText("DocumentTitle", null, 0, 0, 16);
            AddHeaderText("PageNumber", "{0}", 0, 1, 10, "PageCount");
            AddHeaderText("SerialNumber", null, 1, 0, 10);
            AddHeaderText("PrintTime", null, 1, 1, 10);
            AddHeaderText("FWVersion", null, 2, 0, 10);
            AddHeaderText("FWTime", null, 2, 1, 10);

            var oPanel = new StackPanel { Margin = new Thickness(PageMargin) };
            oPanel.Children.Add(mHeader);
            oPanel.Children.Add(PrintPanel);
            FixPage.Children.Add(oPanel);
        }

        private void AddHeaderText(string szPath, string szFormat, int nRow, int nColumn, double dFontSize, string szCountPath = null)
        {
            while (mHeader.RowDefinitions.Count <= nRow)
                mHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var oText = new TextBlock { FontSize = dFontSize, HorizontalAlignment = nColumn == 0 ? HorizontalAlignment.Left : HorizontalAlignment.Right };
            if (szCountPath == null)
                oText.SetBinding(TextBlock.TextProperty, new Binding(szPath) { StringFormat = szFormat });
            else
            {
                var oBinding = new MultiBinding { StringFormat = "{0} / {1}" };
                oBinding.Bindings.Add(new Binding(szPath));
                oBinding.Bindings.Add(new Binding(szCountPath));
                oText.SetBinding(TextBlock.TextProperty, oBinding);
            }
            Grid.SetRow(oText, nRow);
            Grid.SetColumn(oText, nColumn);
            mHeader.Children.Add(oText);
        }

        public void Add(UIElement oItem)
        {
            PrintPanel.Children.Add(oItem);
        }

        /// <summary>True when the item still fits below what the page already holds.</summary>
        public bool EnoughSpace(UIElement oItem)
        {
            var oAvailable = new Size(PrintPanel.Width, double.PositiveInfinity);
            mHeader.Measure(oAvailable);
            PrintPanel.Measure(oAvailable);
            oItem.Measure(oAvailable);
            return mHeader.DesiredSize.Height + PrintPanel.DesiredSize.Height + oItem.DesiredSize.Height <= PageHeight - 2 * PageMargin;
        }
    }
}
