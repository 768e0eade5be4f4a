/*
 * Renders print-preview images from print data kept on disk. The cache entry for a management
 * number holds the data file's path rather than its bytes. CreatePreviewImageData caches that
 * path, parses page 1 from the file and returns its image, page count and paper info.
 * GetPreviewImageData reopens the cached path to render a requested page. Image drawing, cache
 * expiry and file deletion come from the Rendering base.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Caching;
using System.Runtime.InteropServices;
using System.Threading;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Util;
using Fit.Windows.Data;
using Fit.Windows.Data.Types;
using Module.Data;
using Module.Setting;

namespace Module.Rendering
{
    /// <summary>
    /// ファイルキャッシュレンダリングモジュール
    /// </summary>
    public class FileRendering : Rendering
    {
        /// <summary>排他制御取得開始リトライ回数</summary>
        private const int C_RETRY_COUNT = 10;

        /// <summary>ロックオブジェクト</summary>
        private static object LockObject = new Object();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="settings">設定情報</param>
        /// <param name="logger">ロガー情報</param>
        public FileRendering(Settings settings, ILogger logger, string name)
            : base(settings, logger, name)
        {
        }

        /// <summary>
        /// プレビューイメージ生成
        /// </summary>
        /// <returns>応答結果</returns>
        public override ResponseData CreatePreviewImageData(Stream stream, string dataPath)
        {
            ResponseData ret = new ResponseData();

            PrintDataParser parser = null;
            IPrintData[] datas = null;

            try
            {
                // A negative configured lifetime throws here and ends as Rendering_Error.
                TimeSpan cacheTime = GetCacheTime(Settings.GetProperty<int>(Constants.C_PROPERTY_CACHE_TIME));

                // Caches the path under ManageNum before the file is opened, so an entry exists
                // even if parsing then fails.
                CacheInMemory(ManageNum, dataPath, cacheTime);

                using (FileStream fs = new FileStream(dataPath, FileMode.Open))
                {
                    parser = new PrintDataParser(fs, Logger);

                    // Raw data cannot be previewed and is reported as Rendering_InvalidData.
                    if (parser.Type == DataType.RawData) { throw new InvalidPrintDataException("print data not to be previewed"); }

                    datas = parser.DoParse(1);

                    // The page count is read inside the using block because getMaxPage rewinds and
                    // re-reads fs, and fs closes when the block ends.
                    if (datas == null || datas.Length == 0) { throw new InvalidPrintDataException("no print data"); }

                    // 最大ページ数取得
                    ret.maxpage = getMaxPage(fs);
                }

                Emf emfdata = (Emf)datas[0];

                // The key <ManageNum>_1 names the debug PNG that is written when preview-image
                // output is enabled.
                string keyinfo = ManageNum + "_1";
                ret.image = CreateImageData(emfdata.DataType, emfdata.Header.Resolution, emfdata.PrintData, keyinfo);
                ret.paperinfo = GetPaperInfo(emfdata);
                ret.status = StatusCode.Success;
            }
            catch (Exception ex)
            {
                // Only InvalidPrintDataException maps to invalid data. File-open, cast and drawing
                // errors all become Rendering_Error.
                if (ex is InvalidPrintDataException)
                {
                    ret.status = StatusCode.Rendering_InvalidData;
                }
                else
                {
                    ret.status = StatusCode.Rendering_Error;
                }
                ret.statusmessage = ex.Message;

                Logger.Warn("create preview image data error");
                ExceptionLog.detailLog(Logger, ex);
            }
            finally
            {
                // Only the first parsed item is disposed, whether or not rendering succeeded.
                if (datas != null && datas.Length != 0) { datas[0].Dispose(); }
                if (parser != null)
                {
                    parser.Close();
                    parser = null;
                }
            }
            return ret;
        }


        /// <summary>
        /// プレビューイメージのページ番号指定の再取得
        /// </summary>
        /// <returns>応答結果</returns>
        public override ResponseData GetPreviewImageData(int pageNum)
        {
            ResponseData ret = new ResponseData();

            PrintDataParser parser = null;
            IPrintData[] datas = null;

            try
            {
                // Pages are numbered from 1, so zero or a negative number yields Rendering_Error.
                if (pageNum <= 0) { throw new Exception("pageNum is invalid value"); }

                // This is null when the entry has expired or been removed, and that case is
                // reported as Rendering_NoCache.
                object filename = Cache[ManageNum];

                if (filename == null) { throw new InvalidPrintDataException("no cache data"); }

                try
                {
                    // The static lock makes GetPreviewImageData calls from all FileRendering
                    // instances open and parse cache files one at a time. The finally releases it
                    // even if parsing throws.
                    LockControl(true);
                    using (FileStream filestream = new FileStream(filename.ToString(), FileMode.Open))
                    {
                        parser = new PrintDataParser(filestream, Logger);

                        datas = parser.DoParse(pageNum);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    LockControl(false);
                }

                // A page past the end gives an empty array and is reported as Rendering_Error, not
                // NoCache.
                if (datas.Length == 0) { throw new Exception("pageNum does not exist"); }

                Emf emfdata = (Emf)datas[0];

                string keyinfo = ManageNum + "_" + pageNum.ToString();
                ret.image = CreateImageData(emfdata.DataType, emfdata.Header.Resolution, emfdata.PrintData, keyinfo);
                ret.paperinfo = GetPaperInfo(emfdata);
                ret.status = StatusCode.Success;
            }
            catch (Exception ex)
            {
                if (ex is InvalidPrintDataException)
                {
                    ret.status = StatusCode.Rendering_NoCache;
                }
                else
                {
                    ret.status = StatusCode.Rendering_Error;
                }
                ret.statusmessage = ex.Message;

                Logger.Warn("get preview image data error");
                ExceptionLog.detailLog(Logger, ex);
            }
            finally
            {
                if (datas != null && datas.Length != 0) { datas[0].Dispose(); }
                if (parser != null)
                {
                    parser.Close();
                    parser = null;
                }
            }
            return ret;
        }

        /// <summary>
        /// 排他制御取得・解除
        /// </summary>
        /// <param name="flag">
        /// true：排他制御取得
        /// false：排他制御解除
        /// </param>
        private static void LockControl(bool flag)
        {
            // Monitor is reentrant, so TryEnter inside this lock succeeds for the owning thread,
            // and LockControl(true) returns still holding LockObject once more. Other threads
            // block at the lock statement until LockControl(false), called on the same thread,
            // runs Monitor.Exit.
            lock (LockObject)
            {
                if (flag)
                {
                    // After C_RETRY_COUNT (10) waits, a further failed TryEnter throws
                    // SynchronizationLockException.
                    for (int i = 0; !Monitor.TryEnter(LockObject); i++)
                    {
                        if (i < C_RETRY_COUNT)
                        {
                            Monitor.Wait(LockObject);
                        }
                        else
                        {
                            throw new SynchronizationLockException("lock faild.");
                        }
                    }
                }
                else
                {
                    Monitor.Exit(LockObject);
                }
            }
        }
    }

    /// <summary>
    /// PrintData例外
    /// </summary>
    class InvalidPrintDataException : Exception
    {
        /// <summary>
        /// Callers map this exception to Rendering_InvalidData when creating a preview and to
        /// Rendering_NoCache when fetching a page.
        /// </summary>
        public InvalidPrintDataException() { }
        public InvalidPrintDataException(string message) : base(message) { }
        public InvalidPrintDataException(string message, Exception inner) : base(message) { }
    }
}
