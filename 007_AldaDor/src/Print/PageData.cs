/*
 * Holds the values that one printed report page binds to: page number and count, title, serial
 * number, firmware strings and print time, plus the running assembly's version and file date.
 * Every setter raises PropertyChanged with the property's name, so bound elements refresh when a
 * value is assigned. ReportBase.XpsSave creates one instance per page, copies its own header
 * values into it and sets it as that page's DataContext.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace AldaDor.Print
{
    public class PageData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged on the calling thread; with no subscribers the null-conditional
        /// call does nothing. Unlike ReportBase, nothing is marshalled to a dispatcher, so setters
        /// used from another thread raise the event there.
        /// </summary>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(szPropertyName));
        }

        #region [Properties]

        /// <summary>
        /// Read once, when the instance is constructed. AppVersion formats it with
        /// Version.ToString, which for an assembly version gives four dot-separated numbers such as
        /// 1.2.3.4.
        /// </summary>
        private Version mAppVersion = Assembly.GetExecutingAssembly().GetName().Version;
        public string AppVersion => mAppVersion.ToString();

        public string AppDate
        {
            get
            {
                // Recomputed on every get from the last-write time of the executing assembly's
                // file, in local time.
                FileInfo oFileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
                // The pattern puts the day, the full month name in the current culture and the
                // four-digit year between dots.
                return (oFileInfo.LastWriteTime.ToString("dd.MMMM.yyyy"));
            }
        }

        /// <summary>
        /// Page number and count both default to 1, so an instance that is never filled in binds as
        /// page 1 of 1.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mPageNumber = 1;
        public int PageNumber
        {
            get { return mPageNumber; }
            set
            {
                mPageNumber = value;
                // Setters notify even when the new value equals the old one.
                NotifyPropertyChanged("PageNumber");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mPageCount = 1;
        public int PageCount
        {
            get { return mPageCount; }
            set
            {
                mPageCount = value;
                NotifyPropertyChanged("PageCount");
            }
        }

        /// <summary>
        /// The default texts come from resources; XpsSave overwrites all of them with the report's
        /// own values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mDocumentTitle = RES.Strings.PrintDataReportTitle;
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

        /// <summary>
        /// Empty until assigned, unlike the other strings, which start from a resource text.
        /// </summary>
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

        #endregion
    }
}
