/*
 * Keeps the list of print jobs shared with the caller through a ref Collection<Job>, and
 * serialises access by locking that collection object. Lookups by document number or by
 * case-insensitive document name go through the two indexers, which the existence checks, printing
 * and deletion methods all reuse. Because C# locks are reentrant, a method already holding the
 * lock can call an indexer that locks again. Print marks a job as printing and starts its
 * LprThread on a new thread. Cancelling interrupts that thread, waits until IsPrinting turns
 * false, closes the document stream and removes the job.
 */
using System;
using System.Collections;
using System.Threading;
using Fit.Windows.Client.Logging;
using System.Collections.ObjectModel;

namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// share-mem  はshareMemAllを使用しているためリストは不要
    /// </summary>
    public class JobsManager : SpoolerConstants
    {
        public ILogger Logger { get; private set; }

        /// <summary>
        /// Used for the spooler's own job lookups in DelJob, ClearPrinteing, Print and PrintCancel,
        /// and for the printer check in CancelJob.
        /// </summary>
        private Spooler _Spooler;
        /// <summary>
        /// The same collection instance the caller passed by ref, so additions and removals here
        /// are seen by the caller. It also serves as the lock object for every guarded section.
        /// </summary>
        private Collection<Job> _colJobsManager;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="spooler">各色情報</param>
        /// <param name="colJobsManager">Printers管理</param>
        /// <param name="logger">ロガー</param>
        public JobsManager(Spooler spooler, ref Collection<Job> colJobsManager, ILogger logger)
        {
            // Stored without a null check; a null logger throws at the next line.
            Logger = logger;

            /* 各種定義情報取得 */
            string sMethodname = "JobsManage : constructor : ";
            Logger.Debug(sMethodname);

            /* メンバ変数初期化 */
            this._Spooler = spooler;
            this._colJobsManager = colJobsManager;

        }

        /// <summary>
        /// ドキュメント番号を指定して、ジョブを取得する
        /// </summary>
        public Job this[int docNo]
        {
            get
            {
                return this.GetJob(docNo);
            }
        }

        /// <summary>
        /// ドキュメント名を指定して、ジョブを取得する
        /// </summary>
        public Job this[string sDocName]
        {
            get
            {
                return this.GetJob(sDocName);
            }
        }

        /// <summary>
        /// ジョブ名のリストを取得する
        /// </summary>
        internal ArrayList GetJobNameList
        {
            get
            {
                ArrayList sReturn = new ArrayList();
                // Builds a fresh ArrayList of names without taking the lock. DelAllJob and
                // PrintInterrupt iterate this copy, so they can delete or look up jobs while
                // looping.
                foreach (Job job in this._colJobsManager)
                {
                    sReturn.Add(job.DocName);
                }
                return sReturn;

            }
        }

        /// <summary>
        /// ジョブ数を取得する
        /// </summary>
        internal int GetJobCount
        {
            get
            {
                return this._colJobsManager.Count;
            }
        }

        /// <summary>
        /// ドキュメント番号を指定して、ジョブを取得する
        /// </summary>
        /// <param name="docNo">ドキュメント番号</param>
        /// <returns>Job</returns>
        private Job GetJob(int docNo)
        {
            /* 各種定義情報取得 */
            string sMethodname = string.Format("JobsManager : GetJob[(No.{0})] : ", docNo);

            // The first job whose DocNo equals docNo is returned. Null is returned when none
            // matches, including on an empty collection.
            lock (this._colJobsManager)
            {
                try
                {
                    foreach (Job job in _colJobsManager)
                    {
                        if (job.DocNo == docNo)
                        {
                            Logger.Debug(string.Format("{0}Job matches found.", sMethodname));
                            return job;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Warn(string.Format("{0}Catch Exception!", sMethodname), e);
                    throw new System.Exception();
                }
            }

            Logger.Debug(string.Format("{0}Job matching was not", sMethodname));
            return null;
        }

        /// <summary>
        /// ドキュメント名を指定して、ジョブを取得する
        /// </summary>
        /// <param name="sDocName">ドキュメント名</param>
        /// <returns>Job</returns>
        private Job GetJob(string sDocName)
        {
            /* 各種定義情報取得 */
            string sMethodname = string.Format("JobsManager : GetJob[(Name.{0})] : ", sDocName);
            lock (this._colJobsManager)
            {
                try
                {
                    foreach (Job job in this._colJobsManager)
                    {
                        // Names compare ignoring case under the current culture, so "Report" and
                        // "REPORT" find the same job. The first match in insertion order is
                        // returned.
                        if (job.DocName.Equals(sDocName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            Logger.Debug(string.Format("{0}Job matches found.", sMethodname));
                            return job;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Logger.Warn(string.Format("{0}Catch Exception!", sMethodname), e);
                    throw e;
                }
            }

            Logger.Debug(string.Format("{0}Job matching was not", sMethodname));
            return null;
        }

        /// <summary>
        /// ジョブを登録する
        /// </summary>
        /// <param name="job"></param>
        internal void AddJob(Job job)
        {
            /* 各種定義情報取得 */
            string sMethodname = string.Format("JobsManager : AddJob[DocName={0}/DocNo={1}] : ", job.DocName, job.DocNo);

            Logger.Debug(string.Format("{0}Processing Start", sMethodname));
            Logger.Info(string.Format("{0}DocName          = [{1}]", sMethodname, job.DocName));
            Logger.Info(string.Format("{0}UserName         = [{1}]", sMethodname, job.UserName));
            Logger.Info(string.Format("{0}TrackID          = [{1}]", sMethodname, job.TrackID));

            lock (this._colJobsManager)
            {
                try
                {
                    // The job is refused only when both its number and its name are already
                    // registered; a new job sharing just the number or just the name is added.
                    // Both checks lock again on the same collection, which the reentrant lock
                    // allows.
                    if (ExistsJob(job.DocNo) && ExistsJob(job.DocName))
                    {
                        throw new System.Exception(string.Format("{0}Same name and same number Exists", sMethodname));
                    }

                    /* DocNoマイナス値チェックの追加 */
                    if (job.DocNo <= -1)
                    {
                        // Rejects DocNo -1 and below. A DocNo of 0, which Job produces for an
                        // unparseable number, is accepted.
                        throw new System.Exception(string.Format("{0}DocNo is Negative value", sMethodname));
                    }

                    /* ジョブを登録 */
                    _colJobsManager.Add(job);
                    Logger.Debug(string.Format("{0}Job added successfully", sMethodname));

                }
                catch (System.Exception e)
                {
                    // Both rejections land here and are only logged at Warn level. AddJob
                    // therefore returns normally, and the caller cannot tell whether the job was
                    // added.
                    Logger.Warn(string.Format("{0}Catch Exception!", sMethodname), e);
                }
            }
            Logger.Debug(string.Format("{0}Processing End", sMethodname));
        }

        /// <summary>
        /// すべてのジョブを削除する
        /// </summary>
        /// <returns>true:削除成功　false:削除失敗</returns>
        internal bool DelAllJob()
        {
            /* 各種定義情報取得 */
            string sMethodname = string.Format("JobsManager : DelAllJob : ");
            Logger.Debug(string.Format("{0}Processing Start", sMethodname));

            // Stays false when there are no jobs; otherwise it ends holding only the result of the
            // last DelJob call.
            bool bReturn = false;

            //登録ジョブの２つ以上を同時に削除するためListに移し替え
            Job job = null;
            int iDocNoId = 0;
            // Iterates the snapshot from GetJobNameList, so removing jobs from the live collection
            // inside the loop does not disturb the enumeration.
            foreach (string p_sJobName in this.GetJobNameList)
            {
                // Looks the job up again by name and then deletes it by number. With several jobs
                // of the same name, each pass finds the first one still registered.
                job = this.GetJob(p_sJobName);
                iDocNoId = job.DocNo;
                Logger.Debug(string.Format("{0}TargetDocNo={1}/DocName={2}", sMethodname, iDocNoId, job.DocName));

                bReturn = DelJob(iDocNoId);
                if (bReturn)
                {
                    Logger.Debug(string.Format("{0}Delete all completed Job", sMethodname));
                }
                else
                {
                    Logger.Debug(string.Format("{0}Job failed to remove all", sMethodname));

                }
            }

            Logger.Debug(string.Format("{0}Processing End", sMethodname));

            return bReturn;
        }

        /// <summary>
        /// ジョブを削除する
        /// </summary>
        /// <param name="iDocNo">DocNo</param>
        /// <returns>true:削除成功　false:削除失敗</returns>
        internal bool DelJob(int iDocNo)
        {
            string sMethodname = "JobsManager : DelJob : ";

            /* ジョブ情報取得 */
            Job job = this._Spooler._jobsManage[iDocNo];


            /* 各種定義情報取得 */
            Logger.Debug(string.Format("{0}Processing Start", sMethodname));
            Logger.Debug(string.Format("{0}Delete No.{1}({2})", sMethodname, iDocNo, this[iDocNo].DocName));
            /* 印刷中か判定 */
            if (job.IsPrinting)
            {
                /* Thread動作不正が判明のため、変更 */
                Logger.Debug(string.Format("{0}Delete No.{1}/DocName={2} Print interruption", sMethodname, iDocNo, job.DocName));
                // Interrupts the job's LprThread through PrintCancel. The loop below then polls
                // until ClearPrinteing sets IsPrinting to false.
                PrintCancel(job.DocNo); /* 印刷中断処理 */

                /* 印刷スレッドの処理が完全に完了するまで待つ */
                while (job.IsPrinting)
                {
                    try
                    {
                        Logger.Debug(string.Format("{0}ThreadSleep = {1}", sMethodname, 200));
                        // The wait runs with no lock held. ClearPrinteing needs the collection
                        // lock to clear the flag, so holding it here would keep the loop from ever
                        // ending.
                        Thread.Sleep(200);
                    }
                    catch (ThreadInterruptedException e)
                    {
                        Logger.Warn(string.Format("{0}catch ThreadInterruptedException", sMethodname), e);
                        throw e;
                    }
                    catch (Exception e)
                    {
                        Util.ExceptionLog.detailLog(Logger,e);
                        throw e;
                    }
                }
            }

            /* 紐付くドキュメントストリームを閉じて、破棄 */
            if (job.DocStream != null)
            {
                /* 閉じられたストリームを参照しているため、変更 */
                Logger.Debug(string.Format("{0}DocStream is not empty", sMethodname));
                try
                {
                    // Runs only after the wait above, so a job that was printing already has
                    // IsPrinting false before its stream is closed and disposed. An IOException is
                    // logged and rethrown before the removal step, so the job stays registered.
                    job.DocStream.Close();
                    job.DocStream.Dispose();
                    Logger.Debug(string.Format("{0}DocStream Closed.", sMethodname));
                }
                catch (System.IO.IOException ioe)
                {
                    Logger.Warn(string.Format("{0}catch IOException", sMethodname), ioe);
                    throw ioe;
                }
            }

            lock (this._colJobsManager)
            {
                try
                {
                    // With an empty collection, the stream has already been closed by this point
                    // but false is returned.
                    if (this._colJobsManager.Count == 0)
                    {
                        Logger.Debug(string.Format("{0}Job is not registered", sMethodname));
                        Logger.Debug(string.Format("{0}Processing End", sMethodname));
                        return false;
                    }

                    /* 登録ジョブをHashtableから検索し、ジョブを削除する */
                    for (int i = 0; i < _colJobsManager.Count; i++)
                    {
                        // Removes only the first job with this DocNo and returns true at once.
                        // Because the method returns right after RemoveAt, the shifted indexes are
                        // never visited.
                        if (_colJobsManager[i].DocNo == iDocNo)
                        {
                            _colJobsManager.RemoveAt(i); /* Jobの削除 */

                            Logger.Debug(string.Format("{0}Deletion success of Job", sMethodname));
                            Logger.Debug(string.Format("{0}Processing End", sMethodname));
                            return true;
                        }
                    }

                }
                catch (System.Exception e)
                {
                    Logger.Warn(string.Format("{0}Catch Exception!", sMethodname), e);
                    throw e;
                }
                // Reached when no job carries iDocNo by the time the lock is taken.
                Logger.Debug(string.Format("{0}Deletion failure of Job", sMethodname));
                Logger.Debug(string.Format("{0}Processing End", sMethodname));
                return false;
            }
        }

        /// <summary>
        /// ジョブをキャンセルする
        /// </summary>
        /// <param name="iDocNo">DocNo</param>
        /// <param name="sPrinterName">PrinterName</param>
        /// <returns>true:取り消し成功　false：取り消し失敗</returns>
        internal bool CancelJob(int iDocNo, string sPrinterName)
        {
            bool bReturn = false;
            string sMethodname = string.Format("JobsManager : CancelJob[DocNo={1}/PrinterName={0}] : ", sPrinterName, iDocNo);
            Logger.Debug(string.Format("{0}Processing Start", sMethodname));

            // The printer name is checked first; an unknown printer returns false without touching
            // the jobs.
            if (!this._Spooler._printersManage.ExistsPrinter(sPrinterName))
            {
                Logger.Debug(string.Format("{0}Deleted printer doesn't exist.", sMethodname));
                Logger.Debug(string.Format("{0}Processing End", sMethodname));
                return bReturn;
            }

            // No jobs lock is held here: DelJob waits for the print thread, which needs that lock
            // in ClearPrinteing before it can end.
            {
                try
                {
                    // A missing job yields false. An existing one is deleted through DelJob, whose
                    // result is not used, so true is returned even when DelJob finds nothing to
                    // remove.
                    if (this[iDocNo] == null)
                    {
                        Logger.Debug(string.Format("{0}Job doesn't exist.", sMethodname));
                        bReturn = false;
                    }
                    else
                    {
                        /* ジョブを取り消す */
                        DelJob(iDocNo);
                        Logger.Debug(string.Format("{0}Job Cancel Success!", sMethodname));
                        bReturn = true;
                    }
                }
                catch (Exception e)
                {
                    Logger.Warn(string.Format("{0}Catch Exception!", sMethodname), e);
                    throw e;
                }
                Logger.Debug(string.Format("{0}Processing End", sMethodname));
                return bReturn;
            }
        }

        /// <summary>
        /// ジョブの存在を確認する
        /// </summary>
        /// <param name="iDocNo"></param>
        /// <returns>true:ジョブが存在する   false:ジョブが存在しない</returns>
        internal bool ExistsJob(int iDocNo)
        {
            string sMethodname = string.Format("JobsManager : ExistsJob[DocNo = {0}] : ", iDocNo);
            Logger.Debug(string.Format("{0}Processing Start", sMethodname));
            lock (this._colJobsManager)
            {
                try
                {
                    // The indexer takes the same lock again, which the reentrant lock allows. Any
                    // exception from the lookup is logged and replaced by a plain Exception.
                    if (this[iDocNo] != null)
                    {
                        Logger.Debug(string.Format("{0}Job existed. ", sMethodname));
                        Logger.Debug(string.Format("{0}Processing End", sMethodname));
                        return true;
                    }

                    Logger.Debug(string.Format("{0}Job did not exist. ", sMethodname));
                    Logger.Debug(string.Format("{0}Processing End", sMethodname));
                    return false;

                }
                catch (Exception e)
                {
                    Logger.Warn(string.Format("{0}Catch Exception!", sMethodname), e);
                    throw new System.Exception();
                }

            }

        }

        /// <summary>
        /// ジョブの存在を確認する
        /// </summary>
        /// <param name="sDocName">DocName</param>
        /// <returns>true:ジョブが存在する　false:ジョブが存在しない</returns>
        internal bool ExistsJob(string sDocName)
        {
            string sMethodname = string.Format("JobsManager : ExistsJob[DocName={0}] : ", sDocName);
            Logger.Debug(string.Format("{0}Processing Start", sMethodname));

            lock (_colJobsManager)
            {
                try
                {
                    // Matches names case-insensitively, as GetJob(string) does.
                    if (this[sDocName] != null)
                    {
                        Logger.Debug(string.Format("{0}Job existed.", sMethodname));
                        Logger.Debug(string.Format("{0}Processing End", sMethodname));
                        return true;
                    }

                    Logger.Debug(string.Format("{0}Job did not exist.", sMethodname));
                    Logger.Debug(string.Format("{0}Processing End", sMethodname));
                    return false;

                }
                catch (Exception e)
                {
                    Logger.Warn(string.Format("{0}Catch Exception!", sMethodname), e);
                    throw new System.Exception();
                }
            }
        }

        /// <summary>
        /// ジョブの印刷を停止する
        /// </summary>
        /// <param name="iDocNo">DocNo</param>
        internal void ClearPrinteing(int iDocNo)
        {
            /* 各種定義情報取得 */
            string sMethodname = string.Format("JobsManager : ClearPrinteing[DocNo={0}] : ", iDocNo);
            Logger.Debug(string.Format("{0}Processing Start", sMethodname));

            lock (_colJobsManager)
            {
                try
                {
                    // Existence is checked through the Spooler; the flag is then cleared while
                    // this method still holds the collection lock.
                    if (!this._Spooler.ExistsJob(iDocNo))
                    {
                        Logger.Debug(string.Format("{0}Job did not exist.", sMethodname));
                        Logger.Debug(string.Format("{0}Processing End", sMethodname));
                        return;
                    }
                    else
                    {
                        // Clearing IsPrinting on the next line is what lets the polling loop in
                        // DelJob finish.
                        Logger.Debug(string.Format("{0}Job existed.", sMethodname));
                        /* ジョブ情報取得 */
                        this[iDocNo].IsPrinting = false; /* 印刷停止 → ジョブの削除はスレッドにて */
                    }
                }
                catch (System.Exception e)
                {
                    Logger.Warn(string.Format("{0}Catch Exception!", sMethodname), e);
                    throw new System.Exception();
                }
            }
            /* ↑スレッドストップは呼び出した側で実行中 */
            Logger.Debug(string.Format("{0}Processing End", sMethodname));
        }

        /// <summary>
        /// 印刷を実行する
        /// </summary>
        /// <param name="spooler"></param>
        /// <param name="printer">Printer</param>
        /// <param name="iDocNo">DccNo</param>
        internal void Print(Spooler spooler, Printer printer, int iDocNo)
        {
            string sMethodname = string.Format("JobsManager : Print[PrinterName={0}({1})/DocNo={2}] : ", printer.PrinterName, printer.IpAdder.ToString(), iDocNo);

            Logger.Debug(string.Format("{0}Processing start", sMethodname));
            // Does nothing when the spooler reports no job with this number.
            if (!this._Spooler.ExistsJob(iDocNo))
            {
                Logger.Debug(string.Format("{0}Job did not exist.", sMethodname));
                Logger.Debug(string.Format("{0}Processing End", sMethodname));
                return;
            }


            // IsPrinting is set before the thread object exists, so PrintCancel can see a printing
            // job whose LprThread is still null. That is why PrintCancel polls for the thread.
            this[iDocNo].IsPrinting = true;
            Logger.Debug(string.Format("{0}Status change of printer", sMethodname));
            // Each this[iDocNo] is a separate locked lookup. The thread object is stored on the
            // job before it starts, so PrintCancel and PrintInterrupt can reach it.
            this[iDocNo].LprThread = new LprThread(spooler, printer, this[iDocNo], Logger, _Spooler.Encode);
            Logger.Debug(string.Format("{0}StartLprThread!", sMethodname));
            // RunThread runs on a new foreground Thread, and Print returns without waiting for it.
            new System.Threading.Thread(this[iDocNo].LprThread.RunThread).Start(); /* ← スレッドを起動 */
            // Set only after Start, so PrintInterrupt skips a job whose thread has started but has
            // not yet reached this line.
            this[iDocNo].IsStartingThread = true;
            Logger.Debug(string.Format("{0}State change Thread start.", sMethodname));
            Logger.Debug(string.Format("{0}Processing End", sMethodname));
        }

        /// <summary>
        /// すべてのジョブの印刷を中止する
        /// </summary>
        internal void PrintInterrupt()
        {
            string sMethodname = string.Format("JobsManager : PrintInterrupt : ");
            Logger.Debug(string.Format("{0}Processing Start", sMethodname));

            // Walks a name snapshot and interrupts the LprThread of every job whose thread was
            // started. Jobs are not removed here.
            foreach (string jobName in GetJobNameList)
            {
                Logger.Debug(string.Format("{0}Finding the thread that was started", sMethodname));
                if (this[jobName].IsStartingThread)
                {
                    Logger.Debug(string.Format("{0}Stop processing Thread", sMethodname));
                    this[jobName].LprThread.Interrupt();
                }
            }
            Logger.Debug(string.Format("{0}Processing End", sMethodname));
        }

        /// <summary>
        /// 印刷を中止する
        /// </summary>
        /// <param name="iDocNo">DocNo</param>
        internal void PrintCancel(int iDocNo)
        {
            string sMethodname = string.Format("JobsManager : PrintCancel[DocNo={0}] : ", iDocNo);
            Logger.Debug(string.Format("{0}Processing Start", sMethodname));

            if (!this._Spooler.ExistsJob(iDocNo))
            {
                Logger.Debug(string.Format("{0}Job did not exist", sMethodname));
                Logger.Debug(string.Format("{0}Processing End", sMethodname));
                return;
            }

            // A job that is not printing is left alone; the method returns without touching its
            // thread.
            if (!this[iDocNo].IsPrinting)
            {
                {
                    Logger.Debug(string.Format("{0}It is printing.", sMethodname));
                    Logger.Debug(string.Format("{0}Processing End", sMethodname));
                    return;
                }
            }
            
            // Covers the gap in Print between setting IsPrinting and assigning LprThread, polling
            // every 200 ms until the thread object is set.
            while (this[iDocNo].LprThread == null)
            {
                try
                {
                    Logger.Debug(string.Format("{0}ThreadSleep={1}", sMethodname, 200));
                    Thread.Sleep(200);
                }
                catch (ThreadInterruptedException e)
                {
                    Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", sMethodname), e);
                    // An interrupt during the wait is logged and rethrown as a new
                    // ThreadInterruptedException.
                    throw new ThreadInterruptedException();
                }
            }
            /* 印刷を中止する */
            this[iDocNo].LprThread.Interrupt();
            Logger.Debug(string.Format("{0}print is canceled.", sMethodname));
            Logger.Debug(string.Format("{0}Processing End", sMethodname));
        }
    }
}
