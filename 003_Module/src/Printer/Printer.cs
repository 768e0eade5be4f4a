/*
 * Builds a JSON-like string that lists printers, with the default printer as P0 and each other
 * entry of PrinterInfo.PrivilegedPrinters as P1, P2 and so on. Each value is a comma-joined
 * record: the URL-encoded printer name, then, as the flags request, the driver name, the
 * resolution and the tray list, always in that order. Any exception discards the partial string
 * and returns GetPrinters_Error.
 */
using System;
using System.Text;
using System.Collections;
using System.Web;
using Fit.Windows.Client.Util;
using Fit.Windows.Client.Logging;
using Module;
using Module.Data;
using Fit.Windows.Client.Print;
namespace Printer
{
    public class Printer : IModule
    {

        public ResponseData GetPrintersInfo(bool getDriverName, bool getPrinterResol, bool getTrayInfo, ILogger logger)
        {
            ResponseData res = new ResponseData();

            try
            {
                Encoding enc = Encoding.GetEncoding("UTF-8");

                string ret = "{";


                string str = "";

                str = GetParamValue(PrinterInfo.DefaultPrinter, enc, getDriverName, getPrinterResol, getTrayInfo, logger);
                ret = string.Format("{0}\"P{1}\":\"{2}\"", ret, 0, str);

                // Counts only printers that are added, so the P indexes stay contiguous after the
                // default printer is skipped.
                int i = 1;
                foreach (String printer in PrinterInfo.PrivilegedPrinters)
                {
                    // Skips the default printer so it is not listed twice.
                    if (printer != PrinterInfo.DefaultPrinter)
                    {
                        ret += ",";
                        str = GetParamValue(printer, enc, getDriverName, getPrinterResol, getTrayInfo, logger);

                        ret = string.Format("{0}\"P{1}\":\"{2}\"", ret, i, str);
                        i = i + 1;
                    }
                }
                ret += "}";
                res.printer = ret;
                res.status = StatusCode.Success;

            }
            catch (Exception e)
            {
                logger.Warn("GetPrintersInfo error");
                Fit.Windows.Client.Util.ExceptionLog.detailLog(logger, e);
                res.status = StatusCode.GetPrinters_Error;
            }
            return res;
        }

        private static string GetParamValue(string printer, Encoding enc, bool getDriverName, bool getPrinterResol, bool getTrayInfo, ILogger logger)
        {
            // URL encoding turns commas and quotes into escapes and spaces into '+', so the name
            // cannot break the comma-separated record or the surrounding quotes; the driver and
            // tray names are appended as they are.
            string ret = HttpUtility.UrlEncode(printer, enc);

            if (getDriverName == false && getPrinterResol == false && getTrayInfo == false)
            {
                //何も取得しない場合
                return ret;
            }

            // Printer details are fetched only when at least one flag is set.
            Win32Wrapper.PRINTER_INFO_2 printerInfo2 = PrinterInfo.GetPrinterInfo(printer);
            string driverName = printerInfo2.pDriverName;
            string port = printerInfo2.pPortName;

            if (getDriverName)
            {
                //ドライバ名返却の場合
                ret = GetDriverName(ret, driverName);
            }
            if (getPrinterResol)
            {
                //プリンタ解像度返却
                ret = GetPrinterResol(ret, driverName, printer, port, logger);
            }
            if (getTrayInfo)
            {
                //給紙トレイ返却の場合
                ret = GetTrayInfo(ret, printer, port, logger);
            }
            return ret;
        }

        private static string GetDriverName(string ret, string driverName)
        {
            //ドライバ名返却処理
            return string.Format("{0},{1}", ret, driverName);
        }
        private static string GetPrinterResol(string ret, string driverName, string printer, string port, ILogger logger)
        {
            int xResolution = 0;
            int yResolution = 0;
            string message = "";
            PrinterInfo.GetResolution(driverName, printer, port, out xResolution, out yResolution, out message);
            // Equal resolutions collapse to one number; otherwise x and y are joined by a colon,
            // so 600 and 1200 give 600:1200.
            if (xResolution == yResolution)
            {
                ret = string.Format("{0},{1}", ret, xResolution);
            }
            else
            {
                ret = string.Format("{0},{1}:{2}", ret, xResolution, yResolution);
            }
            return ret;
        }

        private static string GetTrayInfo(string ret, string printer, string port, ILogger logger)
        {
            //給紙トレイ指定

            System.Collections.ArrayList bins = new System.Collections.ArrayList();
            System.Collections.ArrayList binNames = new System.Collections.ArrayList();
            string message = "";
            string traystr = "";

            PrinterInfo.GetBins(printer, port, out bins, out binNames, out message);

            // The tray part starts with the bin count, followed by a name,number pair per bin, so
            // two bins give count,name0,bin0,name1,bin1. binNames must have at least as many
            // entries as bins.
            traystr = bins.Count.ToString();
            for (int i = 0; i < bins.Count; i++)
            {
                string traynum = bins[i].ToString();
                string trayname = binNames[i].ToString();
                traystr += string.Format(",{0},{1}", trayname, traynum);
            }
            return string.Format("{0},{1}", ret, traystr);
        }
    }
}
