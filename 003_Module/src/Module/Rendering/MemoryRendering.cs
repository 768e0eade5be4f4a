/*
 * Renders print-preview images from print data held in memory. CreatePreviewImageData copies the
 * whole input stream into a byte array, caches it under ManageNum with a sliding expiration, then
 * parses page 1 from the stream. GetPreviewImageData later parses the requested page straight from
 * the cached bytes, so no file or lock is involved. Drawing, paper info and cache removal come
 * from the Rendering base.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Caching;
using System.Runtime.InteropServices;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Util;
using Fit.Windows.Data;
using Fit.Windows.Data.Types;
using Module.Data;
using Module.Setting;

namespace Module.Rendering
{
    /// <summary>
    /// メモリキャッシュレンダリングモジュール
    /// </summary>
    public class MemoryRendering : Rendering
    {
        /// <summary>印刷データキーサフィックス</summary>
        private const string KEY_SUFFIX = "DataType";
        /// <summary>解像度キーサフィックス</summary>
        private const string RESOLUTION_SUFFIX = "Resolution";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="settings">設定情報</param>
        public MemoryRendering(Settings settings, ILogger logger, string name)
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
                TimeSpan cacheTime = GetCacheTime(Settings.GetProperty<int>(Constants.C_PROPERTY_CACHE_TIME));

                // The buffer is sized from stream.Length, so the stream must support Length and
                // Seek. The whole input is held in memory for as long as the cache entry lives.
                byte[] buffer = new byte[stream.Length];

                stream.Read(buffer, 0, (int)stream.Length);

                // The byte array itself is cached, so later page requests do not need the original
                // stream.
                CacheInMemory(ManageNum, buffer, cacheTime);

                // Read left the position at the end, and rewinding lets the parser start from the
                // first byte.
                stream.Seek(0, System.IO.SeekOrigin.Begin);

                parser = new PrintDataParser(stream, Logger);

                // Raw data is refused and reported as Rendering_InvalidData.
                if (parser.Type == DataType.RawData) { throw new InvalidPrintDataException("print data not to be previewed"); }

                datas = parser.DoParse(1);

                // An empty parse result counts as invalid data. Afterwards, getMaxPage rewinds the
                // same stream and counts pages with a second parser.
                if (datas == null || datas.Length == 0) { throw new InvalidPrintDataException("no print data"); }
                // 最大ページ数取得
                ret.maxpage = getMaxPage(stream);

                Emf emfdata = (Emf)datas[0];

                string keyinfo = ManageNum + "_1";
                ret.image = CreateImageData(emfdata.DataType, emfdata.Header.Resolution, emfdata.PrintData, keyinfo);
                ret.paperinfo = this.GetPaperInfo(emfdata);
                ret.status = StatusCode.Success;
            }
            catch (Exception ex)
            {
                // InvalidPrintDataException becomes Rendering_InvalidData, and every other failure
                // becomes Rendering_Error. In both cases the message is returned and the details
                // are logged.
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
                // The first parsed item and the parser are released on both success and failure.
                if (datas != null && datas.Length != 0) { datas[0].Dispose(); }
                if (parser != null) { parser.Close(); parser = null; }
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
                // Pages count from 1, so zero or a negative number yields Rendering_Error.
                if (pageNum <= 0) { throw new Exception("pageNum is invalid value"); }

                object cachedData = Cache[ManageNum];

                // An expired or removed entry is reported as Rendering_NoCache.
                if (cachedData == null) { throw new InvalidPrintDataException("no cache data"); }

                // The cached object is cast to byte[], the type CreatePreviewImageData stores. Any
                // other object under this key throws InvalidCastException and ends as
                // Rendering_Error.
                parser = new PrintDataParser((byte[])cachedData, Logger);

                datas = parser.DoParse(pageNum);

                // A page past the end gives an empty array and Rendering_Error.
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
                if (parser != null) { parser.Close(); parser = null; }
            }
            return ret;
        }
    }
}
