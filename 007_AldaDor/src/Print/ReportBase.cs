/*
 * Base for paged reports that a subclass builds from WPF elements and that can be saved, printed
 * or previewed as XPS. A subclass implements CreateReport and calls AddToReport, which puts each
 * element on the last page or starts a new page when ReportPage.EnoughSpace says it does not fit;
 * NewPage lets the subclass prepare each fresh page. XpsSave calls CreateReport and then writes
 * every page into its own FixedDocument, bound to a PageData that carries the page number and this
 * report's header values. Print, PrintToDefaultPrinter, PrintWithSelectDialog and PreView all
 * first save to an XPS file in the temp folder, named after the current time down to milliseconds,
 * and then pass that file on. Header setters raise change notifications, marshalled to
 * NotifyDispatcher when one is set.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.IO;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Diagnostics;
using System.Printing;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Linq.Expressions;
using System.Reflection;

namespace AldaDor.Print
{
    public abstract class ReportBase : INotifyPropertyChanged
    {
        #region [Properties]

        /// <summary>
        /// When this field is null, notifications are raised on whichever thread sets the property.
        /// </summary>
        [NonSerialized]
        public Dispatcher NotifyDispatcher;

        public event PropertyChangedEventHandler PropertyChanged;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mDocumentTitle = RES.Strings.PrintReportDefaultTitle;
        public string DocumentTitle
        {
            get { return mDocumentTitle; }
            set
            {
                mDocumentTitle = value;
                NotifyPropertyChanged("DocumentTitle");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mSerialNumber = RES.Strings.PrintReportNotAvailable;
        public string SerialNumber
        {
            get { return mSerialNumber; }
            set
            {
                mSerialNumber = value;
                NotifyPropertyChanged("SerialNumber");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mFWVersion = RES.Strings.PrintReportNotAvailable;
        public string FWVersion
        {
            get { return mFWVersion; }
            set
            {
                mFWVersion = value;
                NotifyPropertyChanged("FWVersion");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mFWTime = RES.Strings.PrintReportNotAvailable;
        public string FWTime
        {
            get { return mFWTime; }
            set
            {
                mFWTime = value;
                NotifyPropertyChanged("FWTime");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mPrintTime = "";
        public string PrintTime
        {
            get { return mPrintTime; }
            set
            {
                mPrintTime = value;
                NotifyPropertyChanged("PrintTime");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<ReportPage> mPages = new List<ReportPage>();
        /// <summary>
        /// Pages in output order; the last entry is the current page that AddToReport fills. The
        /// property returns the list object itself, so callers share it rather than getting a copy.
        /// </summary>
        public List<ReportPage> Pages { get { return mPages; } }


        #endregion

        #region [Constructor]

        public ReportBase()
        {
            // Captures the construction time as text in the current culture's default format;
            // XpsSave copies this text into every page's PageData.
            PrintTime = DateTime.Now.ToString();
        }

        #endregion

        #region [Interface]

        public void NotifyPropertyChanged(string szPropertyName)
        {
            // With no subscribers, nothing is raised and nothing is marshalled.
            if (PropertyChanged == null)
                return;
            // If this property was updated on a thread other than the dispatcher, marshall back to dispatcher thread
            if ((NotifyDispatcher != null) && (!NotifyDispatcher.CheckAccess()))
            {
                // Dispatcher.Invoke is synchronous, so the setter's caller waits until the
                // handlers have run on the dispatcher thread; inside that call CheckAccess
                // succeeds and the event is raised.
                NotifyDispatcher.Invoke(new Action(() => NotifyPropertyChanged(szPropertyName)));
                return;
            }
            // Safe to send property notification
            PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
        }

        /// <summary>
        /// Marshals once for the whole batch and then raises one event per name, in array order.
        /// </summary>
        public void NotifyPropertyChanged(string[] aPropertyNames)
        {
            if (PropertyChanged == null)
                return;
            // If this property was updated on a thread other than the dispatcher, marshall back to dispatcher thread
            if ((NotifyDispatcher != null) && (!NotifyDispatcher.CheckAccess()))
            {
                NotifyDispatcher.Invoke(new Action(() => NotifyPropertyChanged(aPropertyNames)));
                return;
            }
            // Safe to send property notification
            foreach (string szPropertyName in aPropertyNames)
                PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
        }

        /// <summary>
        /// Takes the property name from a lambda such as () =&gt; SerialNumber. For a value-type
        /// property the body is a UnaryExpression that converts it to object, so its operand is
        /// unwrapped. A field, a method call or any other body yields no PropertyInfo, and then no
        /// event is raised.
        /// </summary>
        protected void NotifyPropertyChanged(Expression<Func<object>> oExpression)
        {
            MemberExpression oMemberExpression = oExpression.Body as MemberExpression;
            UnaryExpression oUnaryExpression = oExpression.Body as UnaryExpression;
            oMemberExpression = oMemberExpression ?? oUnaryExpression?.Operand as MemberExpression;
            if (oMemberExpression != null)
            { 
                PropertyInfo oPropertyInfo = oMemberExpression.Member as PropertyInfo;
                if (oPropertyInfo != null)
                    NotifyPropertyChanged(oPropertyInfo.Name);
            }
        }

        /// <summary>
        /// Overwrites szFilePath and puts each page in its own FixedDocument under one
        /// FixedDocumentSequence. With three pages, for example, the sequence holds three document
        /// references, each with one page.
        /// </summary>
        public void XpsSave(string szFilePath)
        {
            // Create report
            CreateReport();
            // Delete output file
            if (File.Exists(szFilePath))
                File.Delete(szFilePath);
            // Create Xps document
            using (XpsDocument oXpsDocument = new XpsDocument(szFilePath, FileAccess.Write))
            {
                // Create XpsWriter
                XpsDocumentWriter oXpsDocumentWriter = XpsDocument.CreateXpsDocumentWriter(oXpsDocument);
                // Create fixed document sequence
                FixedDocumentSequence oFixedDocumentSequence = new FixedDocumentSequence();
                // Create pages
                for (int nPageIndex = 0; nPageIndex < Pages.Count; nPageIndex++)
                {
                    // Create document reference
                    DocumentReference oDocumentReference = new DocumentReference();
                    // Create document
                    FixedDocument oFixedDocument = new FixedDocument();
                    // Create page content
                    PageContent oPageContent = new PageContent();
                    // Get actual page
                    ReportPage oReportPage = Pages[nPageIndex];
                    // Reset page content
                    oReportPage.Content = null;
                    // Create page content
                    PageData oPageData = new PageData()
                    {
                        PageNumber = nPageIndex + 1,
                        PageCount = Pages.Count,
                        DocumentTitle = this.DocumentTitle,
                        SerialNumber = this.SerialNumber,
                        FWVersion = this.FWVersion,
                        FWTime = this.FWTime,
                        PrintTime = this.PrintTime
                    };
                    // Add actual page
                    FixedPage oActualPage = oReportPage.FixPage;
                    // Each page binds to its own PageData. For index 0 of three pages it shows
                    // PageNumber 1 and PageCount 3, and the header values are copied from this
                    // report as they stand while the file is being saved.
                    oActualPage.DataContext = oPageData;
                    // Runs layout with the new DataContext before the page is placed in its
                    // PageContent and written.
                    oActualPage.UpdateLayout();
                    oPageContent.BeginInit();
                    ((IAddChild)oPageContent).AddChild(oActualPage);
                    oPageContent.EndInit();
                    ((IAddChild)oFixedDocument).AddChild(oPageContent);
                    // Add document to document reference
                    oDocumentReference.BeginInit();
                    // Attaches the FixedDocument built in memory directly, rather than referring
                    // to it through a Source URI.
                    oDocumentReference.SetDocument(oFixedDocument);
                    oDocumentReference.EndInit();
                    // Add document reference to fixed document sequence
                    ((IAddChild)oFixedDocumentSequence).AddChild(oDocumentReference);
                }
                // Write document sequence
                oXpsDocumentWriter.Write(oFixedDocumentSequence);
            }
        }

        /// <summary>
        /// Saves to a temp file, queues it with PrintQueue.AddJob under the resource job title, and
        /// deletes the file once AddJob returns.
        /// </summary>
        public void Print(PrintQueue oPrintQueue)
        {
            string szJobTitle = string.Format(RES.Strings.PrintJobTitle);
            // Get temp file path
            string szTempFilePath = Path.Combine(Path.GetTempPath(), string.Format("{0}.xps", DateTime.Now.ToString("yyyyMMddHHmmssfff")));
            // Delete output file
            if (File.Exists(szTempFilePath))
                File.Delete(szTempFilePath);
            // Save report
            XpsSave(szTempFilePath);
            // Print document
            oPrintQueue.AddJob(szJobTitle, szTempFilePath, false);
            // Delete temp file
            File.Delete(szTempFilePath);
        }

        /// <summary>
        /// The PrintDialog is never shown, so output goes straight to oPrintQueue. The saved XPS is
        /// read back and its whole DocumentPaginator is printed, with the temp file name as the job
        /// description.
        /// </summary>
        public void PrintToDefaultPrinter(PrintQueue oPrintQueue)
        {
            // Print dialog
            PrintDialog oPrintDialog = new PrintDialog();
            oPrintDialog.PrintQueue = oPrintQueue;
            // With no ShowDialog call, these two settings are never shown to the user.
            oPrintDialog.PageRangeSelection = PageRangeSelection.AllPages;
            oPrintDialog.UserPageRangeEnabled = true;
            // Document name
            string szJobTitle = string.Format(RES.Strings.PrintJobTitle);
            // Get temp file path
            string szTempFilePath = Path.Combine(Path.GetTempPath(), string.Format("{0}.xps", DateTime.Now.ToString("yyyyMMddHHmmssfff")));
            // Delete output file
            if (File.Exists(szTempFilePath))
                File.Delete(szTempFilePath);
            // Save report
            XpsSave(szTempFilePath);
            // Get file info
            FileInfo oFileInfo = new FileInfo(szTempFilePath);
            // Open temp document
            XpsDocument oXpsDocument = new XpsDocument(szTempFilePath, FileAccess.ReadWrite);
            // Get fixdoc sequence
            FixedDocumentSequence oFixedDocumentSequence = oXpsDocument.GetFixedDocumentSequence();
            // Start printing
            oPrintDialog.PrintDocument(oFixedDocumentSequence.DocumentPaginator, oFileInfo.Name);
        }

        /// <summary>
        /// Works like PrintToDefaultPrinter, but the caller's dialog supplies the printer, so a
        /// queue the user picked in that dialog beforehand is used.
        /// </summary>
        public void PrintWithSelectDialog(PrintDialog oPrintDialog)
        {
            // Resets the selection to all pages, replacing whatever range the caller's dialog
            // held.
            oPrintDialog.PageRangeSelection = PageRangeSelection.AllPages;
            oPrintDialog.UserPageRangeEnabled = true;
            // Document name
            string szJobTitle = string.Format(RES.Strings.PrintJobTitle);
            // Get temp file path
            string szTempFilePath = Path.Combine(Path.GetTempPath(), string.Format("{0}.xps", DateTime.Now.ToString("yyyyMMddHHmmssfff")));
            // Delete output file
            if (File.Exists(szTempFilePath))
                File.Delete(szTempFilePath);
            // Save report
            XpsSave(szTempFilePath);
            // Get file info
            FileInfo oFileInfo = new FileInfo(szTempFilePath);
            // Open temp document
            XpsDocument oXpsDocument = new XpsDocument(szTempFilePath, FileAccess.ReadWrite);
            // Get fixdoc sequence
            FixedDocumentSequence oFixedDocumentSequence = oXpsDocument.GetFixedDocumentSequence();
            // Start printing
            oPrintDialog.PrintDocument(oFixedDocumentSequence.DocumentPaginator, oFileInfo.Name);
        }

        /// <summary>
        /// Saves the report to a temp XPS file and shows it in an XpsWnd owned by oOwner, with a
        /// wait cursor while the document is built.
        /// </summary>
        public void PreView(Window oOwner)
        {
            // Get temp file path
            string szTempFilePath = Path.Combine(Path.GetTempPath(), string.Format("{0}.xps", DateTime.Now.ToString("yyyyMMddHHmmssfff")));
            // Delete output file
            if (File.Exists(szTempFilePath))
                File.Delete(szTempFilePath);
            // Save report
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            XpsSave(szTempFilePath);
            XpsWnd oXpsWnd = new XpsWnd(szTempFilePath);
            oXpsWnd.Owner = oOwner;
            // The cursor override is cleared before ShowDialog, which blocks until the preview
            // closes, so the preview is not shown with a wait cursor.
            Mouse.OverrideCursor = null;
            // After the window closes, the file is kept and only marked Temporary.
            oXpsWnd.ShowDialog();
            // Mark temp file as temporary
            File.SetAttributes(szTempFilePath, FileAttributes.Temporary);
        }

        #endregion

        #region [Protected]

        /// <summary>
        /// NewPage runs before the page is added, so while it runs Pages does not yet contain the
        /// new page and GetCurrentPage returns the previous one.
        /// </summary>
        protected ReportPage CreateNewPage()
        {
            ReportPage oNewPage = new ReportPage();
            NewPage(oNewPage);
            Pages.Add(oNewPage);
            return (oNewPage);
        }

        /// <summary>
        /// Hook that lets subclasses prepare each new page before it joins Pages; the base version
        /// does nothing.
        /// </summary>
        protected virtual void NewPage(ReportPage oNewPage)
        {
            // Do nothing
        }

        /// <summary>
        /// Returns the last page and creates the first one on demand, so the first AddToReport
        /// always has a page to use.
        /// </summary>
        protected ReportPage GetCurrentPage()
        {
            if (Pages.Count > 0)
                return (Pages[Pages.Count - 1]);
            // Create new page
            return (CreateNewPage());
        }

        /// <summary>
        /// Null items are ignored. When the current page reports too little space, the item goes on
        /// a new page without a second check, so an item that is too large for an empty page still
        /// ends up alone on one page.
        /// </summary>
        protected void AddToReport(UIElement oItem)
        {
            // Validate new item
            if (oItem == null)
                return;
            // Get current page
            ReportPage oPage = GetCurrentPage();
            // Do we have enough space?
            if (!oPage.EnoughSpace(oItem))
                oPage = CreateNewPage();
            // Add item to current page
            oPage.Add(oItem);
        }

        #endregion

        /// <summary>
        /// Runs at the start of every XpsSave; implementations fill Pages through AddToReport or
        /// CreateNewPage.
        /// </summary>
        protected abstract void CreateReport();
    }
}
