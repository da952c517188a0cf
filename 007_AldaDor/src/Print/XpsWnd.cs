/*
 * Opens an XPS file read-only and shows its pages in a document viewer window centered on its
 * owner, titled with the file name without extension.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps.Packaging;

namespace AldaDor.Print
{
    /// <summary>
    /// Shows an XPS document (a report's preview) in a document viewer.
    /// </summary>
    public class XpsWnd : Window
    {
        public XpsWnd(string szXpsPath)
        {
            Title = Path.GetFileNameWithoutExtension(szXpsPath);
            Width = 900;
            Height = 1000;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var oDocument = new XpsDocument(szXpsPath, FileAccess.Read);
            Content = new DocumentViewer { Document = oDocument.GetFixedDocumentSequence() };
            // The viewer reads pages from the open package, so it is closed only once the window
            // has closed.
            Closed += (s, e) => oDocument.Close();
        }
    }
}
