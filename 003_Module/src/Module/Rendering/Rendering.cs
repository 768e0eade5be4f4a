/*
 * Serves as the base for the preview modules. Subclasses parse print data, then call
 * CreateImageData and GetPaperInfo. CreateImageData rasterizes one EMF or EMF+ page at its own
 * resolution, rescales it to the configured preview resolution and returns a PNG data URI.
 * GetPaperInfo describes the page as a JSON-style string. CacheInMemory stores parsed data or a
 * file path in the process-wide MemoryCache.Default under ManageNum with a sliding expiration, and
 * in file-cache mode removing an entry also deletes its file. Settings is queried on each call
 * rather than captured, so cache mode and render options are read when they are used.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Caching;
using System.Runtime.InteropServices;
using System.Text;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Util;
using Fit.Windows.Data;
using Fit.Windows.Data.Types;
using Module.Data;
using Module.Setting;
using InterpolationMode = System.Drawing.Drawing2D.InterpolationMode;
using SmoothingMode = System.Drawing.Drawing2D.SmoothingMode;

namespace Module.Rendering
{
    /// <summary>
    /// レンダリング基本処理クラス
    /// </summary>
    public abstract class Rendering : IModule
    {
        /// <summary>転送するピクセルが転送先の色をそのままコピーすることを示す</summary>
        protected const int SRCCOPY = 0x00CC0020;

        /// <summary>
        /// These Win32 imports are used by EMFtoBitmap to draw through a screen-compatible memory
        /// device context.
        /// </summary>
        [DllImport("user32.dll")]
        protected static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("gdi32.dll")]
        protected static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);
        [DllImport("gdi32.dll")]
        protected static extern IntPtr CreateCompatibleDC(IntPtr hdc);
        [DllImport("gdi32.dll")]
        protected static extern bool BitBlt(IntPtr hdcDest, int destX, int destY, int destWidth,
            int destHeight, IntPtr hdcSource, int sourceX, int sourceY, uint rasterOp);
        [DllImport("gdi32.dll")]
        protected static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
        [DllImport("user32.dll")]
        protected static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        [DllImport("gdi32.dll")]
        protected static extern bool DeleteDC(IntPtr hdc);
        [DllImport("gdi32.dll")]
        protected static extern bool DeleteObject(IntPtr hObject);

        /// <summary>ロガー情報</summary>
        protected ILogger Logger;
        /// <summary>設定情報</summary>
        protected Settings Settings;
        /// <summary>キャッシュ情報</summary>
        protected System.Runtime.Caching.MemoryCache Cache = MemoryCache.Default;
        /// <summary>I/Fで指定した管理番号</summary>
        protected string ManageNum = string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="settings">設定情報</param>
        /// <param name="logger">ロガー情報</param>
        public Rendering(Settings settings, ILogger logger, string name)
        {
            // ManageNum is this instance's cache key and the prefix of its debug image names.
            Settings = settings;
            Logger = logger;
            ManageNum = name;
        }

        /// <summary>
        /// プレビューイメージ生成
        /// </summary>
        /// <returns>応答結果</returns>
        public abstract ResponseData CreatePreviewImageData(Stream stream, string dataPath);

        /// <summary>
        /// プレビューイメージのページ番号指定の再取得
        /// </summary>
        /// <returns>応答結果</returns>
        public abstract ResponseData GetPreviewImageData(int pageNum);

        /// <summary>
        /// プレビューイメージ生成
        /// </summary>
        /// <param name="dataType">印刷データ種別</param>
        /// <param name="baseResolution">解像度</param>
        /// <param name="bytedata">印刷データ</param>
        /// <param name="debugFileName">デバッグ用プレビューイメージファイル名</param>
        /// <returns>プレビューイメージ(base64)</returns>
        protected string CreateImageData(DataType dataType, int baseResolution, byte[] bytedata, string debugFileName)
        {
            // Decodes bytedata as an image and expands it to a bitmap at baseResolution, using the
            // EMF or EMF+ path. It then redraws that bitmap at the configured preview resolution
            // and returns it as a base64 PNG. Every intermediate image is disposed in the finally.
            // Any failure propagates to the caller, whose catch turns it into a status code.
            string image_data = null;

            Image image = null;
            Bitmap originalimage = null;
            Bitmap previewimage = null;

            try
            {
                // The stream wraps bytedata without copying and is not writable. Everything that
                // draws image stays inside this using block, because Image.FromStream needs its
                // stream open for the image's lifetime.
                using (MemoryStream imageStream = new MemoryStream(bytedata, 0, bytedata.Length, false))
                {
                    // For EMF data this yields a Metafile, whose Width and Height set the raster
                    // size in EMFtoBitmap and EMFPlustoBitmap.
                    image = Image.FromStream(imageStream);

                    // Only EMF and EMF+ are rendered. Any other type throws and ends as
                    // Rendering_Error.
                    if (dataType == DataType.Emf)
                    {
                        originalimage = EMFtoBitmap(image, baseResolution); // EMFフォーマットから展開済みのbitmap取得
                    }
                    else if (dataType == DataType.EmfPlus)
                    {
                        originalimage = EMFPlustoBitmap(image, baseResolution); // EMF＋フォーマットから展開済みのbitmap取得
                    }
                    else
                    { // EMF、EMF＋以外の場合は、プレビュー非対応
                        throw new Exception("print data is not support preview");
                    }

                    ImageInfoLog("BaseImage", originalimage, Logger);

                    // 設定情報から表示サイズを参照して表示サイズに展開する。
                    int previewResolution = Settings.GetProperty<int>(Constants.C_PROPERTY_RESOLUTION);
                    // Sizes scale by previewResolution / baseResolution, with integer division
                    // after the multiply. For example, 4960 px at 600 dpi with a preview
                    // resolution of 96 gives 4960*96/600 = 793 px (793.6 truncated).
                    int imagewidth = originalimage.Width * previewResolution / baseResolution;
                    int imageheight = originalimage.Height * previewResolution / baseResolution;
                    previewimage = new Bitmap(imagewidth, imageheight);
                    // Tags the preview bitmap with the preview resolution to match its scaled
                    // pixel size.
                    previewimage.SetResolution(previewResolution, previewResolution);

                    Graphics grc = Graphics.FromImage(previewimage);
                    // Interpolation and smoothing come from settings. Unrecognized values fall
                    // back to HighQualityBicubic and AntiAlias.
                    grc.InterpolationMode = GetInterpolationMode(Settings);
                    grc.SmoothingMode = GetSmoothingMode(Settings);

                    // Draws the whole original into the preview rectangle, resampled with the
                    // modes set above.
                    grc.DrawImage(originalimage, 0, 0, imagewidth, imageheight);

                    ImageInfoLog("PreviewImage", previewimage, Enum.GetName(typeof(InterpolationMode), grc.InterpolationMode), Enum.GetName(typeof(SmoothingMode), grc.SmoothingMode), Logger);

                    grc.Dispose();

                    // デバッグ情報として、返却イメージをファイル出力する。設定ファイルで出す出さないを設定する。
                    this.OutPreviewImage(Settings, previewimage, Logger, debugFileName);

                    // Encoding to a MemoryStream keeps the PNG bytes off disk, and ToArray copies
                    // them before the stream is disposed.
                    using (MemoryStream previewStream = new MemoryStream())
                    {
                        // 表示サイズに展開したプレビューを保存する
                        previewimage.Save(previewStream, ImageFormat.Png);
                        // 返却用にbase64化
                        // The result is a data URI that can be placed directly in an img src.
                        image_data = "data:image/png;base64," + Convert.ToBase64String(previewStream.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Images are disposed in reverse order of creation. originalimage is owned here
                // because EMFtoBitmap and EMFPlustoBitmap hand their bitmaps to the caller.
                if (previewimage != null) { previewimage.Dispose(); }
                if (originalimage != null) { originalimage.Dispose(); }
                if (image != null) { image.Dispose(); }
            }

            return image_data;
        }


        /// <summary>
        /// EMFをBitmapに展開する
        /// </summary>
        /// <param name="image">printdataのnew Metafile(stream);したオブジェクト</param>
        /// <param name="baseResolution">EMFの解像度情報</param>
        /// <returns>EMFフォーマット展開したbitmap</returns>
        protected Bitmap EMFtoBitmap(Image image, int baseResolution)
        {
            // Renders the metafile through a Win32 device context. It is drawn onto a white,
            // screen-compatible bitmap selected into a memory DC, then BitBlt copies the pixels
            // into a managed Bitmap tagged with baseResolution. The returned Bitmap belongs to the
            // caller. In the finally, the original bitmap is reselected into the memory DC before
            // the compatible bitmap is deleted, and the remaining handles and Graphics objects are
            // released.
            IntPtr screenDC = IntPtr.Zero;
            IntPtr memoryDC = IntPtr.Zero;
            IntPtr destMemoryDC = IntPtr.Zero;
            IntPtr oldBitmap = IntPtr.Zero;
            IntPtr bitmap = IntPtr.Zero;

            Graphics memoryGraphics = null;
            Graphics destMemoryGraphics = null;
            Bitmap destBitmap = null;

            try
            {
                //デバイスコンテキストの取得
                screenDC = GetDC(IntPtr.Zero);
                //メモリデバイスコンテキストを互換性があるように作成
                memoryDC = CreateCompatibleDC(screenDC);
                //スクリーンDCと互換性のあるビットマップを作成
                bitmap = CreateCompatibleBitmap(screenDC, image.Width, image.Height);
                //メモリデバイスコンテキストに作成したビットマップを関連付ける
                oldBitmap = SelectObject(memoryDC, bitmap);
                //メモリデバイスコンテキストにGraphicsオブジェクトの作成
                memoryGraphics = Graphics.FromHdc(memoryDC);
                //メモリデバイスコンテキストの背景を白で塗る
                memoryGraphics.Clear(Color.White);

                // The metafile is drawn at its pixel size, so the result matches image.Width by
                // image.Height one to one.
                Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
                memoryGraphics.DrawImage(image, rect);

                // This bitmap is the same size as the memory bitmap, so BitBlt below copies every
                // pixel with no scaling.
                destBitmap = new Bitmap(image.Width, image.Height);
                destBitmap.SetResolution(baseResolution, baseResolution);

                destMemoryGraphics = Graphics.FromImage(destBitmap);
                // GetHdc locks destMemoryGraphics for GDI use until ReleaseHdc runs in the
                // finally.
                destMemoryDC = destMemoryGraphics.GetHdc();

                //bitmapにコピー
                BitBlt(destMemoryDC, 0, 0, destBitmap.Width, destBitmap.Height, memoryDC, 0, 0, SRCCOPY);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //メモリデバイスコンテキストにもともと選択されていたビットマップを選択しなおす
                if (oldBitmap != IntPtr.Zero) SelectObject(memoryDC, oldBitmap);
                //作成したビットマップのハンドルを解放する
                if (bitmap != IntPtr.Zero) DeleteObject(bitmap);
                //作成したメモリデバイスコンテキストを削除する
                if (memoryDC != IntPtr.Zero) DeleteDC(memoryDC);
                //取得したデバイスコンテキストを解放する
                if (screenDC != IntPtr.Zero) ReleaseDC(IntPtr.Zero, screenDC);

                // ReleaseHdc must come before the Dispose below, because the Graphics stays locked
                // while its HDC is out.
                if (destMemoryDC != System.IntPtr.Zero) destMemoryGraphics.ReleaseHdc(destMemoryDC);

                if (destMemoryGraphics != null) { destMemoryGraphics.Dispose(); }
                if (memoryGraphics != null) { memoryGraphics.Dispose(); }
            }
            return destBitmap;
        }

        /// <summary>
        /// EMF+をBitmapに展開する
        /// </summary>
        /// <param name="image">printdataのnew Metafile(stream);したオブジェクト</param>
        /// <param name="baseResolution">EMF+の解像度情報</param>
        /// <returns>EMF+フォーマット展開したbitmap</returns>
        protected Bitmap EMFPlustoBitmap(Image image, int baseResolution)
        {
            // Draws the metafile with GDI+ straight onto a managed Bitmap of the image's pixel
            // size, tagged with baseResolution and pre-filled white so transparent areas come out
            // white. Only the Graphics is disposed here; the bitmap goes to the caller, who
            // disposes it.
            Bitmap basebmp = null;
            Graphics baseg = null;

            try
            {
                Rectangle bmpRect = new Rectangle()
                {
                    X = 0,
                    Y = 0,
                    Width = image.Width,
                    Height = image.Height
                };

                basebmp = new Bitmap(bmpRect.Width, bmpRect.Height);    // Bitmap作る
                basebmp.SetResolution(baseResolution, baseResolution);  // 解像度参照して、解像度調整する。

                // ベース作成
                baseg = Graphics.FromImage(basebmp);
                // ベースを背景を白く塗りつぶし
                baseg.FillRectangle(Brushes.White, baseg.VisibleClipBounds);
                // 印刷データ描画
                baseg.DrawImage(image, bmpRect);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (baseg != null) { baseg.Dispose(); }
            }
            return basebmp;
        }

        /// <summary>
        /// 最大ページ数取得
        /// </summary>
        /// <param name="stream">データストリーム</param>
        /// <returns>最大ページ数</returns>
        protected int getMaxPage(Stream stream)
        {
            // Rewinds because the caller's parser has already advanced the stream. The page count
            // then comes from a second PrintDataParser over the same stream.
            stream.Seek(0, System.IO.SeekOrigin.Begin);

            // 最大ページ数取得
            return new PrintDataParser(stream, Logger).getPageCount();
        }

        /// <summary>
        /// 紙情報取得
        /// </summary>
        /// <param name="emfdata">printdataのnew Metafile(stream);したオブジェクト</param>
        /// <returns>紙情報</returns>
        protected string GetPaperInfo(Emf emfdata)
        {
            // Builds a JSON-style object by hand, for example {"datatype":"EMF / 210 x
            // 297mm","papersizename":"$Text_PaperSize_A4$","paperorientation":"$Text_Portrait$","printsurface":"$Text_Simplex$"}.
            // The $...$ values are keys for localized text.
            string paperinfo = "{";

            // datatype joins the data type and the paper size, for example "EMFPlus / " followed
            // by "297 x 420mm".
            StringBuilder datatype = new StringBuilder();
            datatype.Append(GetDataType(emfdata, "{0} / "));
            datatype.Append(GetPaperSize(emfdata, "{0} x {1}mm"));
            paperinfo = getTempValue(paperinfo, "datatype", datatype.ToString());
            paperinfo += ",";

            paperinfo = getTempValue(paperinfo, "papersizename", GetPaperSizeName(emfdata));
            paperinfo += ",";

            paperinfo = getTempValue(paperinfo, "paperorientation", GetPaperOrientation(emfdata));
            paperinfo += ",";

            paperinfo = getTempValue(paperinfo, "printsurface", GetPrintSurface(emfdata));

            paperinfo += "}";

            return paperinfo;
        }

        /// <summary>
        /// Appends "key":"value" to temp. For example, ("{", "papersizename", "X") gives
        /// {"papersizename":"X". The commas and the closing brace are added by GetPaperInfo.
        /// </summary>
        private string getTempValue(string temp, string key, string value)
        {
            return string.Format("{0}\"{1}\":\"{2}\"", temp, key, value);
        }

        /// <summary>
        /// 印刷データ取得
        /// </summary>
        /// <param name="emfdata">printdataのnew Metafile(stream);したオブジェクト</param>
        /// <param name="format">印刷データフォーマット</param>
        /// <returns>フォーマットに従った印刷データ</returns>
        private string GetDataType(Emf emfdata, string format)
        {
            // Any data type other than EMF or EMF+ gives an empty name, so the format yields just
            // " / ".
            string type = string.Empty;

            switch (emfdata.DataType)
            {
                case DataType.Emf:
                    type = "EMF";
                    break;
                case DataType.EmfPlus:
                    type = "EMFPlus";
                    break;
                default:
                    type = "";
                    break;
            }
            return string.Format(format, type);
        }

        /// <summary>
        /// 印刷データ取得
        /// </summary>
        /// <param name="emfdata">printdataのnew Metafile(stream);したオブジェクト</param>
        /// <param name="format">印刷データフォーマット</param>
        /// <returns>フォーマットに従った印刷データ</returns>
        private string GetPaperSize(Emf emfdata, string format)
        {
            // Header sizes are divided by 1000 to get millimetres, so 210000 and 297000 give "210
            // x 297mm". Fractions such as 182.5 print with the current culture's decimal
            // separator.
            return string.Format(format, (emfdata.Header.XSizeMicronMillimeters / 1000d), (emfdata.Header.YSizeMicronMillimeters / 1000d));
        }

        /// <summary>
        /// 紙名称情報取得
        /// </summary>
        /// <param name="emfdata">printdataのnew Metafile(stream);したオブジェクト</param>
        /// <returns>印刷データから、紙名称を参照し、定数にて定義した多言語キーを返す</returns>
        private string GetPaperSizeName(Emf emfdata)
        {
            // Unlisted paper sizes return an empty string.
            string papersizename = string.Empty;
            if (emfdata.Header.PaperSize.Equals(PaperSize.A3)) { papersizename = "$Text_PaperSize_A3$"; }
            else if (emfdata.Header.PaperSize.Equals(PaperSize.A4)) { papersizename = "$Text_PaperSize_A4$"; }
            else if (emfdata.Header.PaperSize.Equals(PaperSize.A5)) { papersizename = "$Text_PaperSize_A5$"; }
            else if (emfdata.Header.PaperSize.Equals(PaperSize.B4)) { papersizename = "$Text_PaperSize_B4$"; }
            else if (emfdata.Header.PaperSize.Equals(PaperSize.B5)) { papersizename = "$Text_PaperSize_B5$"; }
            else if (emfdata.Header.PaperSize.Equals(PaperSize.Continuous)) { papersizename = "$Text_PaperSize_Continuous$"; }
            else if (emfdata.Header.PaperSize.Equals(PaperSize.Letter)) { papersizename = "$Text_PaperSize_Letter$"; }
            else if (emfdata.Header.PaperSize.Equals(PaperSize.Postcard)) { papersizename = "$Text_PaperSize_Postcard$"; }
            else if (emfdata.Header.PaperSize.Equals(PaperSize.FreeSize)) { papersizename = "$Text_PaperSize_Free$"; }

            return papersizename;
        }

        /// <summary>
        /// 紙方向情報取得
        /// </summary>
        /// <param name="emfdata">printdataのnew Metafile(stream);したオブジェクト</param>
        /// <returns>印刷データから、紙方向を参照し、定数にて定義した多言語キーを返す</returns>
        private string GetPaperOrientation(Emf emfdata)
        {
            // Orientations other than the three listed return an empty string.
            string paperorientation = string.Empty;
            if (emfdata.Header.Orientation.Equals(Orientation.Landscape)) { paperorientation = "$Text_Landscape$"; }
            if (emfdata.Header.Orientation.Equals(Orientation.Portrait)) { paperorientation = "$Text_Portrait$"; }
            if (emfdata.Header.Orientation.Equals(Orientation.Unknown)) { paperorientation = "$Text_Unknown$"; }
            return paperorientation;
        }

        /// <summary>
        /// 印刷面情報取得
        /// </summary>
        /// <param name="emfdata">printdataのnew Metafile(stream);したオブジェクト</param>
        /// <returns>印刷データから、印刷面を参照し、定数にて定義した多言語キーを返す</returns>
        private string GetPrintSurface(Emf emfdata)
        {
            // Duplex modes other than the five listed return an empty string.
            string printsurface = string.Empty;
            if (emfdata.Header.DuplexMode.Equals(DuplexMode.Top)) { printsurface = "$Text_DuplexTop$"; }
            if (emfdata.Header.DuplexMode.Equals(DuplexMode.Left)) { printsurface = "$Text_DuplexLeft$"; }
            if (emfdata.Header.DuplexMode.Equals(DuplexMode.Right)) { printsurface = "$Text_DuplexRight$"; }
            if (emfdata.Header.DuplexMode.Equals(DuplexMode.SingleSide)) { printsurface = "$Text_Simplex$"; }
            if (emfdata.Header.DuplexMode.Equals(DuplexMode.Unknown)) { printsurface = "$Text_Unknown$"; }
            return printsurface;
        }

        /// <summary>
        /// キャッシュ指定のキャッシュ破棄
        /// </summary>
        public ResponseData DeleteCache(string managenum)
        {
            // Removes one entry by key, and in file-cache mode deletes the cached path first. If
            // the key is absent in that mode, Cache[managenum] is null and the ToString call
            // throws, which returns DeleteCache_Error and leaves the cache unchanged. Cache.Remove
            // also runs the entry's RemovedCallback, whose own file delete then finds no file.
            ResponseData ret = new ResponseData();
            try
            {
                if (Settings.GetProperty<int>(Constants.C_PROPERTY_CACHE_MODE) == (int)CacheMode.FileCache)
                {
                    // ファイルの削除
                    DeleteCacheFile(Cache[managenum].ToString());
                }

                Cache.Remove(managenum);

                ret.status = StatusCode.Success;
            }
            catch (Exception ex)
            {
                ret.status = StatusCode.DeleteCache_Error;
                ret.statusmessage = ex.Message;
                Logger.Warn(string.Format("failed dispose cache data key=[{0}]", managenum));
            }
            return ret;
        }

        /// <summary>
        /// プレビューイメージのキャッシュ破棄
        /// </summary>
        public ResponseData DeleteAllCache()
        {
            // Trim(100) asks MemoryCache.Default to trim 100 percent of its entries, which reaches
            // every user of the default cache, not just this instance's key. In file-cache mode,
            // every svfdirectprint_* entry in the temp folder is then deleted as well.
            ResponseData ret = new ResponseData();
            try
            {
                // メモリキャッシュのtrim処理
                Cache.Trim(100);

                if (Settings.GetProperty<int>(Constants.C_PROPERTY_CACHE_MODE) == (int)CacheMode.FileCache)
                {
                    // ファイルキャッシュの削除
                    DeleteAllCacheFile();
                }

                ret.status = StatusCode.Success;
            }
            catch (Exception ex)
            {
                ret.status = StatusCode.DeleteCache_Error;
                ret.statusmessage = ex.Message;
                Logger.Warn("failed dispose all cache data");
            }
            return ret;
        }

        /// <summary>
        /// キャッシュ情報登録
        /// </summary>
        /// <param name="cacheName">キャッシュ名</param>
        /// <param name="cacheDatas">キャッシュバイナリデータストリーム</param>
        /// <param name="cacheTime">キャッシュ保管時間(単位:秒)</param>
        protected void CacheInMemory(string cacheName, object cacheDatas, TimeSpan cacheTime)
        {
            // Cache.Set replaces any existing entry under cacheName. The entry expires after
            // cacheTime passes without access. A zero TimeSpan equals
            // ObjectCache.NoSlidingExpiration, so such an entry does not slide-expire.
            Cache.Set(cacheName, cacheDatas, new CacheItemPolicy()
            {
                SlidingExpiration = cacheTime,
                RemovedCallback = (CacheEntryRemovedArguments arg) =>
                {
                    // Runs whenever the entry leaves the cache. cacheDatas is the object captured
                    // at caching time: an IPrintData[] has its first element disposed. In
                    // file-cache mode, its ToString() is taken as the file to delete, which for
                    // FileRendering is the cached path.
                    if (cacheDatas is IPrintData[])
                    {
                        (cacheDatas as IPrintData[])[0].Dispose();
                    }

                    // The cache mode is read when the entry is removed, not when it was stored.
                    if (Settings.GetProperty<int>(Constants.C_PROPERTY_CACHE_MODE) == (int)CacheMode.FileCache)
                    {
                        // ファイルの削除
                        DeleteCacheFile(cacheDatas.ToString());
                    }
                    Logger.Debug(string.Format("dispose cache data key=[{0}]", arg.CacheItem.Key));
                }
            });
            Logger.Debug(string.Format("create cache data key=[{0}]", cacheName));
        }

        /// <summary>
        /// キャッシュ破棄時間算出
        /// </summary>
        /// <param name="second">破棄時間(単位:秒)</param>
        /// <returns>キャッシュ破棄期間</returns>
        protected TimeSpan GetCacheTime(int second)
        {
            // Negative input throws a bare Exception that the caller's catch reports as an error.
            if (second < 0) { throw new Exception(); }

            TimeSpan ts;
            // Splits seconds into hours, minutes and seconds. For example, 3725 gives 1 h, 2 min,
            // 5 s, and 0 gives TimeSpan.Zero.
            try
            {
                // 時間算出
                int hour = second / (60 * 60);

                // 分算出
                int minute = second % (60 * 60) / 60;

                // 秒算出
                int timesecond = second % (60 * 60) % 60;

                ts = new TimeSpan(hour, minute, timesecond);
            }
            catch (Exception)
            {
                Logger.Warn(string.Format("out of range second=[{0}]", second));
                // Falls back to 30 minutes if the TimeSpan constructor rejects the parts.
                ts = new TimeSpan(0, 30, 0);
            }

            return ts;
        }

        /// <summary>
        /// キャッシュを削除
        /// </summary>
        /// <param name="fileName">キャッシュファイル名</param>
        private void DeleteCacheFile(string fileName)
        {
            try
            {
                // A missing file is skipped silently. Delete failures are logged rather than
                // thrown, so cache removal continues.
                if (!File.Exists(fileName)) { return; }

                File.Delete(fileName);

                Logger.Debug(string.Format("delete cache file [{0}]", fileName));
            }
            catch (Exception ex)
            {
                Logger.Warn(string.Format("failed delete cache file [{0}]", fileName));
                ExceptionLog.detailLog(Logger, ex);
            }
        }

        /// <summary>
        /// キャッシュを削除
        /// </summary>
        private void DeleteAllCacheFile()
        {
            // Matches names starting with svfdirectprint_ in the process's temp folder. Each entry
            // is deleted in its own try block, so a failure is logged and the remaining entries
            // are still attempted.
            foreach (string fileName in Directory.GetFileSystemEntries(Path.GetTempPath(), "svfdirectprint_*"))
            {
                try
                {
                    File.Delete(fileName);

                    Logger.Debug(string.Format("delete cache file [{0}]", fileName));
                }
                catch (Exception ex)
                {
                    Logger.Warn(string.Format("failed delete cache file [{0}]", fileName));
                    ExceptionLog.detailLog(Logger, ex);
                }
            }
        }

        /// <summary>
        /// Overload for images without drawing modes. Passing null for the modes skips those two
        /// log lines.
        /// </summary>
        private void ImageInfoLog(string imageType, Bitmap bmp, ILogger logger)
        {
            ImageInfoLog(imageType, bmp, null, null, logger);
        }
        private void ImageInfoLog(string imageType, Bitmap bmp, string interpolationMode, string smoothingMode, ILogger logger)
        {
            logger.Debug("== rendering image ==");
            logger.Debug(string.Format("{0} HorizontalResolution:{1} VerticalResolution:{2}", imageType, bmp.HorizontalResolution, bmp.VerticalResolution));
            logger.Debug(string.Format("{0} Width:{1} Height:{2}", imageType, bmp.Width, bmp.Height));
            if (!string.IsNullOrEmpty(interpolationMode))
            {
                logger.Debug(string.Format("{0} InterpolationMode:{1}", imageType, interpolationMode));
            }
            if (!string.IsNullOrEmpty(smoothingMode))
            {
                logger.Debug(string.Format("{0} SmoothingMode:{1}", imageType, smoothingMode));
            }
            logger.Debug("=====================");
        }
        private void OutPreviewImage(Settings settings, Bitmap bmp, ILogger logger, string debugFileName)
        {
            // デバッグ情報として、返却イメージをファイル出力する。設定ファイルで出す出さないを設定する。
            if (settings.GetProperty<bool>(Constants.C_PROPERTY_OUT_PREVIEW_IMAGE))
            {
                // Writes to <log folder>\Image\<debugFileName>.png, for example Image\job_2.png,
                // and falls back to the application base directory when no log folder is set. The
                // folder is created and any existing file deleted before saving.
                string outpath = settings.GetProperty<string>(Constants.C_PROPERTY_LOG_FOLDER);

                if (string.IsNullOrEmpty(outpath)) { outpath = AppDomain.CurrentDomain.BaseDirectory; }

                string filename = @"Image\" + debugFileName + ".png";

                outpath = Path.Combine(outpath, filename);
                if (!Directory.Exists(Path.GetDirectoryName(outpath))) { Directory.CreateDirectory(Path.GetDirectoryName(outpath)); }
                if (File.Exists(outpath)) { File.Delete(outpath); }

                logger.Debug(string.Format("output preview image to png outputpath=[{0}]", outpath));

                bmp.Save(outpath, ImageFormat.Png);
            }

            return;
        }

        private InterpolationMode GetInterpolationMode(Settings settings)
        {
            // Maps the module's own setting values to the GDI+ enum by name. Values matching none
            // of the cases fall to the default label, which shares the HighQualityBicubic return.
            int mode = settings.GetProperty<int>(Constants.C_PROPERTY_INTERPOLATION_MODE);

            switch (mode)
            {
                case (int)Module.Data.InterpolationMode.NearestNeighbor: return InterpolationMode.NearestNeighbor;
                case (int)Module.Data.InterpolationMode.Bilinear: return InterpolationMode.Bilinear;
                case (int)Module.Data.InterpolationMode.Bicubic: return InterpolationMode.Bicubic;
                case (int)Module.Data.InterpolationMode.HighQualityBilinear: return InterpolationMode.HighQualityBilinear;
                default:
                case (int)Module.Data.InterpolationMode.HighQualityBicubic: return InterpolationMode.HighQualityBicubic;
            }
        }

        private SmoothingMode GetSmoothingMode(Settings settings)
        {
            // Only the None setting turns smoothing off. Any other value, including unknown ones,
            // gives AntiAlias.
            int mode = settings.GetProperty<int>(Constants.C_PROPERTY_SMOOTHING_MODE);

            switch (mode)
            {
                case (int)Module.Data.SmoothingMode.None: return SmoothingMode.None;
                default:
                case (int)Module.Data.SmoothingMode.AntiAlias: return SmoothingMode.AntiAlias;
            }
        }
    }
}
