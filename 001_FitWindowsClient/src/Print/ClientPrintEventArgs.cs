/*
 * Carries the outcome of one print run back to the caller: status, result code, exception, spooler
 * job ID, printer, API error details and document name, plus running totals of pages and bytes.
 * Pages are recorded one at a time through AddPrintedPage, which folds them into a compact range
 * string such as "1-3,5" instead of keeping a list.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Fit.Windows.Client.Print
{
    public class ClientPrintEventArgs : EventArgs
    {
        public ResultStatus ResultStatus { get; internal set; }
        public int ResultCode { get; internal set; }
        public Exception Exception { get; internal set; }
        public int PrintJobID { get; internal set; }
        public string PrinterName { get; internal set; }
        public IDictionary ApiErrorInfo { get; internal set; }
        public string DocumentName { get; internal set; }

        /// <summary>
        /// Page text built so far; a trailing '-' marks an open range whose end is held in
        /// _LastPageNumber and is appended only when the property is read.
        /// </summary>
        private string _PrintedPage = null;
        public string PrintedPage
        {
            get
            {
                if (!string.IsNullOrEmpty(_PrintedPage)
                        && _PrintedPage[_PrintedPage.Length - 1] == '-')
                {
                    return string.Format("{0}{1}", _PrintedPage, _LastPageNumber);
                }
                else
                {
                    return _PrintedPage;
                }
            }
        }
        public int PrintedPageCount { get; internal set; }
        public long PrintedSize { get; internal set; }


        int _LastPageNumber;
        /// <summary>
        /// Counts every call, so PrintedPageCount also counts repeated pages.
        /// </summary>
        internal void AddPrintedPage(int pageNumber)
        {
            if (string.IsNullOrEmpty(_PrintedPage))
            {
                _PrintedPage = Convert.ToString(pageNumber);
            }
            else
            {
                // Pages one apart in either direction extend a range. Calls with 1, 2, 3 store
                // "1-", which reads as "1-3"; a call with 5 then closes it to "1-3" and appends
                // ",5". A repeated page is not adjacent, so 4 then 4 gives "4,4".
                if (pageNumber - 1 == _LastPageNumber || pageNumber + 1 == _LastPageNumber)
                {
                    if (_PrintedPage[_PrintedPage.Length - 1] != '-')
                    {
                        _PrintedPage = string.Format("{0}-", _PrintedPage);
                    }
                }
                else
                {
                    if (_PrintedPage[_PrintedPage.Length - 1] == '-')
                    {
                        _PrintedPage = string.Format("{0}{1}", _PrintedPage, _LastPageNumber);
                    }
                    _PrintedPage = string.Format("{0},{1}", _PrintedPage, pageNumber);
                }
            }
            _LastPageNumber = pageNumber;
            PrintedPageCount++;
        }
    }
}
