/*
 * Keeps the spooler's shared collection of Printer objects, finds them by name ignoring case, and
 * starts and stops a status-monitoring worker for each printer. Each operation that reads or
 * changes the collection locks on the collection object itself. Monitor locks are reentrant, so a
 * method that already holds the lock can call the indexer, StartRequest or EndRequest on the same
 * thread. AddPrinter and SetStatusProtocol start a StatusThread through StartRequest, and
 * EndRequest, DelPrinter, AllEndRequest and SetStatusProtocol stop or reconfigure it.
 * SetPrinterStatus stores the status codes reported for a monitored printer and maps them to
 * ready, warning and error flags.
 */
using System.Collections.ObjectModel;
using Fit.Windows.Client.Logging;
using System.Collections;

namespace Fit.Windows.Client.Spooler
{
    public class PrintersManager : SpoolerConstants
    {
        /// <summary>
        /// Spooler used for every existence check by name and passed to StatusThread when
        /// AddPrinter or SetStatusProtocol starts monitoring.
        /// </summary>
        Fit.Windows.Client.Spooler.Spooler _spooler;
        /// <summary>
        /// The printer collection handed in by the caller. The same object is shared, so additions
        /// and removals here are visible to anyone else holding it, and it is also the lock object
        /// for every guarded section in this class.
        /// </summary>
        Collection<Fit.Windows.Client.Spooler.Printer> _colPrintersManage;
        /// <summary>
        /// The ref modifier only affects the caller's variable; the field stores a reference to the
        /// same collection object. Logger is assigned first because the debug call below and every
        /// later method use it.
        /// </summary>
        public PrintersManager(Fit.Windows.Client.Spooler.Spooler spooler, ref Collection<Printer> colPrintersManage, ILogger logger)
        {
            this.Logger = logger;
            string name = "PrinterManage : constructor : ";

            this.Logger.Debug(name);
            this._spooler = spooler;
            this._colPrintersManage = colPrintersManage;
        }
        /// <summary>
        /// Returns the first printer whose name equals sPrinterName under a case-insensitive
        /// current-culture comparison, or null when none matches. For example, an entry named "Lp1"
        /// is found by "LP1". A failure during the scan is logged, and the caller receives a new
        /// System.Exception with no inner exception.
        /// </summary>
        public Printer this[string sPrinterName]
        {
            get
            {
                string name = string.Format("PrinterManage : getPrinter[{0}] : ", sPrinterName);

                lock (this._colPrintersManage)
                {
                    try
                    {
                        foreach (Printer printer in this._colPrintersManage)
                        {
                            if (printer.PrinterName.Equals(sPrinterName,
                                System.StringComparison.CurrentCultureIgnoreCase))
                            {
                                this.Logger.Debug(string.Format("{0}There was a matching Printer", name));

                                return printer;
                            }
                        }
                    }
                    catch (System.Exception exception)
                    {
                        this.Logger.Warn(string.Format("{0}catch Exception!", name),
                            exception);
                        throw new System.Exception();
                    }
                }
                // Reached only after the whole collection was scanned without a match, which
                // includes the empty collection.
                this.Logger.Debug(string.Format("{0}No results were found for Printers", name));

                return null;
            }
        }
        public ILogger Logger { get; set; }

        /// <summary>
        /// Reads Count directly from the shared collection.
        /// </summary>
        internal int GetPrinterCount
        {
            get { return this._colPrintersManage.Count; }
        }

        /// <summary>
        /// Copies the names into a new ArrayList under the lock. Callers can then iterate the copy
        /// while the collection itself changes: DelAllPrinter and AllEndRequest rely on this,
        /// because removing entries while enumerating the collection directly would fail.
        /// </summary>
        internal ArrayList GetPrinterNameList
        {
            get
            {
                string name = "PrinterManage : getPrinterList : ";
                ArrayList list = new ArrayList();
                lock (this._colPrintersManage)
                {
                    try
                    {
                        foreach (Printer printer in this._colPrintersManage)
                        {
                            list.Add(printer.PrinterName);
                        }
                    }
                    catch (System.Exception exception)
                    {
                        this.Logger.Warn(name + "catch Exception!",
                            exception);
                        throw new System.Exception();
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Deletes printers one name at a time from a snapshot of the names, so each DelPrinter
        /// call takes and releases the lock on its own. A printer added by another thread after the
        /// snapshot was taken is not deleted.
        /// </summary>
        internal void DelAllPrinter()
        {
            string name = string.Format("PrinterManage : DelAllPrinter : ");

            this.Logger.Debug(string.Format("{0}Processing Start", name));

            foreach (string printerName in this.GetPrinterNameList)
            {
                this.DelPrinter(printerName);
            }

            this.Logger.Debug(string.Format("{0}Processing End", name));
        }

        /// <summary>
        /// Scans by index for printers whose name matches case-insensitively, stops their
        /// monitoring and removes them. Returns true if a removal happened and false otherwise,
        /// including for an empty collection.
        /// </summary>
        internal bool DelPrinter(string printerName)
        {
            string name = string.Format("PrinterManage : DelPrinter[{0}] : ", printerName);
            bool blnRet = false;
            this.Logger.Debug(string.Format("{0}Processing Start", name));

            lock (this._colPrintersManage)
            {
                try
                {
                    for (int i = 0; i < _colPrintersManage.Count; i++)
                    {
                        if (_colPrintersManage[i].PrinterName.Equals(printerName, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            this.Logger.Debug(string.Format("{0}Printer discovery.", name));

                            // Monitoring is ended if it is requested or if a worker object still
                            // exists. A printer whose IsWatchStatus was cleared by ResetUserStatus
                            // therefore still has its StatusThread told to stop before removal.
                            if (_colPrintersManage[i].IsWatchStatus || _colPrintersManage[i].StatusThread != null)
                            {
                                this.Logger.Debug(string.Format("{0}Down the monitoring thread status.", name));

                                // EndRequest re-enters the lock on this thread and clears
                                // StatusThread. It must run before RemoveAt, because it looks the
                                // printer up by name through the indexer, which would no longer
                                // find it after removal.
                                this.EndRequest(_colPrintersManage[i].PrinterName);
                            }
                            this._colPrintersManage.RemoveAt(i);
                            this.Logger.Debug(string.Format("{0}printer deleted Success.", name));
                            blnRet = true;
                        }
                    }
                }
                catch (System.InvalidCastException exception)
                {
                    this.Logger.Warn(string.Format("{0}catch InvalidCastException!", name),
                        exception);
                    throw new System.InvalidCastException();
                }
                catch (System.Exception exception2)
                {
                    this.Logger.Warn(string.Format("{0}catch Exception!", name),
                        exception2);
                    throw new System.Exception();
                }

                if (!blnRet)
                {
                    this.Logger.Debug(string.Format("{0}printer not found!", name));
                }
            }

            this.Logger.Debug(string.Format("{0}Processing End", name));

            return blnRet;
        }
 
        /// <summary>
        /// Logs every setting of the incoming printer, then adds it unless a printer with the same
        /// name, compared case-insensitively, already exists; in that case it returns with nothing
        /// changed. When IsWatchStatus is set, a status worker is started right away. Unlike most
        /// methods here, failures inside the locked section are only logged and not rethrown.
        /// </summary>
        internal void AddPrinter(Printer printer)
        {
            printer.PrinterName.ToUpper();
            string name = string.Format("PrinterManage : AddPrinter[{0}] : ", printer.PrinterName);

            this.Logger.Debug(string.Format("{0}Processing Start", name));

            this.Logger.Info(string.Format("{0}Added Printer Start.", name));
            this.Logger.Info(string.Format("{0}printProtocol                = [{1}]", name,
                printer.PrintProtocol));
            this.Logger.Info(string.Format("{0}useStatus                    = [{1}]", name,
                printer.IsWatchStatus));
            this.Logger.Info(string.Format("{0}statusProtocol               = [{1}]", name,
                printer.StatusProtocol));
            this.Logger.Info(string.Format("{0}statusIntervalSec            = [{1}](sec)", name,
                printer.StatusIntervalSec));
            this.Logger.Info(string.Format("{0}statusTimeoutSec             = [{1}](sec)", name,
                printer.StatusTimeoutSec));
            this.Logger.Info(string.Format("{0}connectionTimeoutSec         = [{1}](sec)", name,
                printer.ConnectionTimeoutSec));
            this.Logger.Info(string.Format("{0}connectionRetryIntervalSec   = [{1}](sec)", name,
                printer.ConnectionRetryIntervalSec));
            this.Logger.Info(string.Format("{0}tcpTimeoutSecForCommandPhase = [{1}](sec)", name,
                printer.TcpTimeoutSecForCommandPhase));
            this.Logger.Info(string.Format("{0}sendTimeoutSecForDataPhase   = [{1}](sec)", name,
                printer.SendTimeoutSecForDataPhase));
            this.Logger.Info(string.Format("{0}recvTimeoutSecForDataEnd     = [{1}](sec)", name,
                printer.ReceiveTimeoutSecForDataEnd));
            this.Logger.Info(string.Format("{0}usePortRange                 = [{1}]", name,
                printer.IsUsePortRange));
            this.Logger.Info(string.Format("{0}minPortNo                    = [{1}]", name,
                printer.MinPortNo));
            this.Logger.Info(string.Format("{0}maxPortNo                    = [{1}]", name,
                printer.MaxPortNo));
            this.Logger.Info(string.Format("{0}IpAdder                      = [{1}]", name,
                printer.IpAdder.ToString()));
            this.Logger.Info(string.Format("{0}QueueName                    = [{1}]", name,
                printer.QueueName));
            this.Logger.Info(string.Format("{0}OutputDest                   = [{1}]", name,
                printer.OutputDest));

            lock (this._colPrintersManage)
            {
                try
                {
                    // The indexer locks the same object again, which works because Monitor locks
                    // are reentrant for the owning thread. Holding the lock across the check and
                    // the Add keeps two threads from adding the same name.
                    if (this[printer.PrinterName] != null)
                    {
                        this.Logger.Debug(string.Format("{0}printer already exist. skipped.", name));

                        this.Logger.Debug(string.Format("{0}Processing End", name));

                        return;
                    }
                    this._colPrintersManage.Add(printer);

                    this.Logger.Debug(string.Format("{0}Added Printer Success.", name));

                    if (printer.IsWatchStatus)
                    {
                        this.Logger.Debug(string.Format("{0}Printer StatusThread Start.", name));
                        // Called only after Add, because StartRequest finds the printer by name
                        // through the indexer, so the printer must already be in the collection.
                        this.StartRequest(this._spooler, printer.PrinterName);
                    }
                    this.Logger.Debug(string.Format("{0}Printer added.", name));
                }
                catch (System.Exception exception)
                {
                    this.Logger.Warn("Exception.", exception);
                }
            }

            this.Logger.Debug(string.Format("{0}Processing End", name));
        }

        /// <summary>
        /// Answers through the indexer under the lock, so a case-insensitive name match counts as
        /// existing. Returns false for an unknown name or an empty collection.
        /// </summary>
        internal bool ExistsPrinter(string sPrinterName)
        {
            string name = string.Format("PrinterManage : ExistsPrinter[{0}] : ", sPrinterName);

            this.Logger.Debug(string.Format("{0}Processing Start", name));

            lock (this._colPrintersManage)
            {
                try
                {
                    if (this[sPrinterName] != null)
                    {
                        this.Logger.Debug(string.Format("{0}Find Printer to match", name));

                        this.Logger.Debug(string.Format("{0}Processing End", name));

                        return true;
                    }
                    this.Logger.Debug(string.Format("{0}No Matching Printer", name));
                }
                catch (System.Exception exception)
                {
                    this.Logger.Warn(string.Format("{0}catch Exception!", name),
                        exception);
                    throw new System.Exception();
                }
            }

            this.Logger.Debug(string.Format("{0}Processing End", name));

            return false;
        }

        /// <summary>
        /// Clears IsWatchStatus for a printer the spooler knows; for any other name it does
        /// nothing. A running StatusThread is left in place and is ended later by DelPrinter, which
        /// checks StatusThread as well as IsWatchStatus, or by EndRequest. From now on
        /// SetPrinterStatus ignores reports for this printer.
        /// </summary>
        internal void ResetUserStatus(string sPrinterName)
        {
            string name = string.Format("PrinterManage : ResetUserStatus[{0}] : ", sPrinterName);

            this.Logger.Debug(string.Format("{0}Processing Start", name));

            lock (this._colPrintersManage)
            {
                try
                {
                    // Existence is asked of the spooler rather than this collection. If the
                    // indexer below still returns null, the resulting NullReferenceException is
                    // caught and rethrown as a plain Exception.
                    if (!this._spooler.ExistsPrinter(sPrinterName))
                    {
                        this.Logger.Debug(string.Format("{0}No Matching Printer", name));

                        this.Logger.Debug(string.Format("{0}Processing End", name));
                        return;
                    }
                    this[sPrinterName].IsWatchStatus = false;

                    this.Logger.Debug(string.Format("{0}Get completion status of the printer Off", name));
                }
                catch (System.Exception exception)
                {
                    this.Logger.Warn(string.Format("{0}catch Exception!", name),
                        exception);
                    throw new System.Exception();
                }
            }

            this.Logger.Debug(string.Format("{0}Processing End", name));
        }

        /// <summary>
        /// Returns the printer's stored Status, which SetPrinterStatus writes as received, before
        /// its bit masking. Returns StatusCode.PRINTER_STATUS_UNKNOWN when the spooler does not
        /// know the printer.
        /// </summary>
        internal int GetPrinterStatus(string sPrinterName)
        {
            string name = string.Format("PrinterManage : GetPrinterStatus[{0}] : ",
                sPrinterName);

            this.Logger.Debug(string.Format("{0}Processing Start", name));

            lock (this._colPrintersManage)
            {
                try
                {
                    if (!this._spooler.ExistsPrinter(sPrinterName))
                    {
                        this.Logger.Debug(string.Format("{0}No Matching Printer", name));

                        this.Logger.Debug(string.Format("{0}Processing End", name));

                        return StatusCode.PRINTER_STATUS_UNKNOWN;
                    }
                    this.Logger.Debug(string.Format("{0}Acquired the status of the printer", name));
                    return this[sPrinterName].Status;
                }
                catch (System.Exception exception)
                {
                    this.Logger.Warn(string.Format("{0}catch Exception!", name),
                        exception);
                    throw new System.Exception();
                }
            }
        }

        /// <summary>
        /// Creates a StatusThread bound to the printer, the given spooler and this logger, and
        /// stores it on the printer. It then runs RunThred on a new System.Threading.Thread, which
        /// is a foreground thread by default. The Thread object is not kept, so stopping goes
        /// through the stored StatusThread's EndRequest. Any StatusThread already on the printer is
        /// overwritten. In this class the method is called only from AddPrinter after a fresh add
        /// and from SetStatusProtocol when StatusThread is null.
        /// </summary>
        public void StartRequest(Spooler spooler,string sPrinterName)
        {
            string name = string.Format("PrinterManage : StartRequest[{0}] : ",
                sPrinterName);

            this.Logger.Debug(string.Format("{0}Processing Start", name));

            lock (this._colPrintersManage)
            {
                try
                {
                    // The existence check uses the field _spooler, while the new StatusThread
                    // receives the spooler argument; both callers in this class pass _spooler.
                    if (!this._spooler.ExistsPrinter(sPrinterName))
                    {
                        this.Logger.Debug(string.Format("{0}No Matching Printer", name));
                        this.Logger.Debug(string.Format("{0}Processing End", name));

                        return;
                    }
                    this[sPrinterName].StatusThread = 
                        new StatusThread(this[sPrinterName], spooler, this.Logger);
                    new System.Threading.Thread(this[sPrinterName].StatusThread.RunThred)
                        .Start();

                    this.Logger.Debug(string.Format("{0}Start PrinterStatusThread",
                        name));
                }
                catch (System.Exception exception)
                {
                    this.Logger.Warn(string.Format("{0}catch Exception!", name),
                        exception);
                    throw new System.Exception();
                }
            }

            this.Logger.Debug(string.Format("{0}Processing End", name));
        }

        /// <summary>
        /// Asks the printer's StatusThread, if any, to end, then clears the reference in every
        /// case. Later StartRequest or SetStatusProtocol calls then see no worker and may start a
        /// fresh one. IsWatchStatus is not changed, and unknown names are ignored.
        /// </summary>
        public void EndRequest(string sPrinterName)
        {
            string name = string.Format("PrinterManage : EndRequest[{0}] : ",
                sPrinterName);

            this.Logger.Debug(string.Format("{0}Processing Start", name));

            lock (this._colPrintersManage)
            {
                try
                {
                    if (!this._spooler.ExistsPrinter(sPrinterName))
                    {
                        this.Logger.Debug(string.Format("{0}No Matching Printer", name));

                        this.Logger.Debug(string.Format("{0}Processing End", name));

                        return;
                    }
                    if (this[sPrinterName].StatusThread != null)
                    {
                        this[sPrinterName].StatusThread.EndRequest();
                        this.Logger.Debug(string.Format("{0}EndRequest Success!", name));
                    }
                    this[sPrinterName].StatusThread = null;
                }
                catch (System.Exception exception)
                {
                    this.Logger.Warn(string.Format("{0}catch Exception!", name),
                        exception);
                    throw new System.Exception();
                }
            }

            this.Logger.Debug(string.Format("{0}Processing End", name));
        }

        /// <summary>
        /// Ends monitoring for each printer in a snapshot of the names; the printers stay in the
        /// collection. Each EndRequest takes the lock separately, so the lock is not held across
        /// the whole pass.
        /// </summary>
        public void AllEndRequest()
        {
            string name = "PrinterManage : AllEndRequest : ";

            this.Logger.Debug(string.Format("{0}Processing End", name));

            this.Logger.Debug(string.Format("{0}Stop AllStatusRequest Start.", name));

            foreach (string printerName in this.GetPrinterNameList)
            {
                this.Logger.Debug(string.Format("{0}Stop StatusRequest[PrtName={1}]",
                    name, printerName));

                this.EndRequest(printerName);
            }

            this.Logger.Debug(string.Format("{0}Stop AllStatusRequest End.", name));
            this.Logger.Debug(string.Format("{0}Processing End", name));
        }

        /// <summary>
        /// Records a status report only for a printer the spooler knows and that is monitored; any
        /// other call is ignored. The raw status is stored as given, then masked and classified
        /// into the IsReady, IsWarning and IsError flags.
        /// </summary>
        public void SetPrinterStatus(bool printing,int status, string sPrinterName)
        {
            string name = string.Format("PrinterManage : SetPrinterStatus[PrinterName={0}] : ",
                sPrinterName);

            this.Logger.Debug(string.Format("{0}Processing start", name));

            lock (this._colPrintersManage)
            {
                try
                {
                    if (!this._spooler.ExistsPrinter(sPrinterName))
                    {
                        this.Logger.Debug(string.Format("{0}No Matching Printer", name));

                        this.Logger.Debug(string.Format("{0}Processing End", name));

                        return;
                    }
                    if (!this[sPrinterName].IsWatchStatus)
                    {
                        this.Logger.Debug(string.Format("{0}Not Monitoring!", name));

                        this.Logger.Debug(string.Format("{0}Processing End",name));

                        return;
                    }

                    // IsPrinting, Status and the flags are all written under the lock, so a reader
                    // that also takes the lock sees them together.
                    this[sPrinterName].IsPrinting = printing;
                    this.Logger.Debug(string.Format("{0}printer set Printeing = {1}",
                        name, printing));

                    this[sPrinterName].Status = status;
                    this.Logger.Debug(string.Format("{0}printer set Status = {1}",
                        name, status));

                    // Keeps only the low 15 bits, so the sign bit and every bit above bit 14 are
                    // ignored for classification, and the result always lies between 0 and 32767.
                    // For example, 32778 becomes 10 and is classed as a warning, while -1 becomes
                    // 32767 and is classed as an error.
                    status &= 32767;

                    // 0 to 9 means ready with no warning or error; a masked status of 5 lands
                    // here.
                    if (status < 10)
                    {
                        this[sPrinterName].IsReady = true;
                        this[sPrinterName].IsError = false;
                        this[sPrinterName].IsWarning = false;
                        this.Logger.Debug(string.Format("{0}Set No Abnormalities",name));
                    }
                    else if (status < 20)
                    {
                        // 10 to 19 means still ready, but flagged as a warning.
                        this[sPrinterName].IsReady = true;
                        this[sPrinterName].IsError = false;
                        this[sPrinterName].IsWarning = true;
                        this.Logger.Debug(string.Format("{0}Set There Alert", name));
                    }
                    else
                    {
                        // 20 and above means not ready and in error. The warning flag is cleared,
                        // so this method never sets warning and error together.
                        this[sPrinterName].IsReady = false;
                        this[sPrinterName].IsError = true;
                        this[sPrinterName].IsWarning = false;
                        this.Logger.Debug(string.Format("{0}Set With Errors.", name));

                    }
                }
                catch (System.Exception exception)
                {
                    this.Logger.Warn(string.Format("{0}catch Exception!", name),
                        exception);
                    throw new System.Exception();
                }
            }
            this.Logger.Debug(string.Format("{0}Processing End", name));
        }

        /// <summary>
        /// Updates a printer's status protocol, interval and timeout, works out again whether it
        /// should be monitored, then starts, reconfigures or ends its StatusThread to match. If all
        /// three values equal the stored ones, it returns before changing anything, so a repeated
        /// call does not restart or reconfigure the worker.
        /// </summary>
        public void SetStatusProtocol(int iStatusProtocol,int iIntervalSec,
            int iTimeoutSec, string sPrinterName)
        {
            string name = string.Format("PrinterManage : SetStatusProtocol[PrinterName={0}] : ",
                sPrinterName);

            this.Logger.Debug(string.Format("{0}Processing Start", name));

            lock (this._colPrintersManage)
            {
                try
                {
                    if (!this._spooler.ExistsPrinter(sPrinterName))
                    {
                        this.Logger.Debug(string.Format("{0}No Matching Printer", name));
                        this.Logger.Debug(string.Format("{0}Processing End", name));
                        return;
                    }

                    this.Logger.Debug(string.Format("{0}entry.", name));

                    if (this[sPrinterName].StatusProtocol == iStatusProtocol
                        && this[sPrinterName].StatusIntervalSec == iIntervalSec
                        && this[sPrinterName].StatusTimeoutSec == iTimeoutSec)
                    {
                        this.Logger.Debug(string.Format("{0}There was no status change",
                            name));

                        this.Logger.Debug(string.Format("{0}Processing End", name));

                        return;
                    }

                     this[sPrinterName].StatusProtocol = iStatusProtocol;
                    this.Logger.Debug(string.Format("{0}StatusProtocol = {1}",
                        name, iStatusProtocol));

                     this[sPrinterName].StatusIntervalSec = iIntervalSec;
                    this.Logger.Debug(string.Format("{0}StatusIntervalSec = {1}",
                        name, iIntervalSec));

                     this[sPrinterName].StatusTimeoutSec = iTimeoutSec;
                    this.Logger.Debug(string.Format("{0}StatusTimeoutSec = {1}",
                        name, iTimeoutSec));

                    // Monitoring is off when the status protocol is the not-use value, or when the
                    // print protocol is image, Windows spooler or trash, whatever the status
                    // protocol. Any other combination turns monitoring on.
                    if (iStatusProtocol == PrinterConstants.STATUS_PROTOCOL_NOT_USE)
                    {
                         this[sPrinterName].IsWatchStatus = false;
                        this.Logger.Debug(string.Format("{0}Do not monitor the status.",
                            name));
                    }
                    else if ((this[sPrinterName].PrintProtocol == PrinterConstants.PRINT_PROTOCOL_IMAGE) ||
                        (this[sPrinterName].PrintProtocol == PrinterConstants.PRINT_PROTOCOL_WIN_SPOOLER) ||
                        (this[sPrinterName].PrintProtocol == PrinterConstants.PRINT_PROTOCOL_TRASH))
                    {
                         this[sPrinterName].IsWatchStatus = false;

                        this.Logger.Debug(string.Format("{0}Without status monitoring.",
                            name));
                    }
                    else
                    {
                         this[sPrinterName].IsWatchStatus = true;

                        this.Logger.Debug(string.Format("{0}Status monitoring.", name));
                    }

                    // Matches the worker to the new flag. With no worker and monitoring on,
                    // StartRequest starts one; an existing worker with monitoring on gets the new
                    // values in place. An existing worker with monitoring off is ended, which also
                    // clears StatusThread. With no worker and monitoring off, nothing happens.
                    if ( this[sPrinterName].StatusThread == null)
                    {
                        if (this[sPrinterName].IsWatchStatus)
                        {
                            this.StartRequest(this._spooler, sPrinterName);
                            this.Logger.Debug(string.Format("{0}Start getting status." ,
                                name));
                        }
                    }
                    else if (this[sPrinterName].IsWatchStatus)
                    {
                        // The running worker is reused rather than restarted, so the new protocol,
                        // interval and timeout take effect through StatusThread.SetStatusProtocol.
                        this[sPrinterName].StatusThread.SetStatusProtocol(iStatusProtocol,
                            iIntervalSec, iTimeoutSec);
                        this.Logger.Debug(string.Format("{0}Parameter Change.", name));
                    }
                    else
                    {
                        this.EndRequest(  this[sPrinterName].PrinterName);
                        this.Logger.Debug(string.Format("{0}Status acquisition request to terminate.",
                                name));

                    }
                }
                catch (System.Exception exception)
                {
                    this.Logger.Warn(string.Format("{0}catch Exception!", name),
                        exception);
                    throw new System.Exception();
                }
            }

            this.Logger.Debug(string.Format("{0}Processing End", name));
        }
    }
}
