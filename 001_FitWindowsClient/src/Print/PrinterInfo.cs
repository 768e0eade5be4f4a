/*
 * Reads printer and print-job information through Windows spooler and GDI calls, and turns status
 * codes into localized text. Most native queries follow the same pattern: a first call with no
 * buffer reports the size needed, AllocHGlobal reserves that many bytes, a second call fills them,
 * the data is copied into managed strings or structs, and the memory and any printer handle are
 * released before the method returns. PrivilegedPrinters and GetPrinterInfo walk the same
 * enumeration of local and connected printers. The name-based GetJobStatus opens a handle and
 * delegates to the handle overload, which serializes its work through a shared static lock and
 * decodes the job flags with GetJobStatusMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Text;

using Fit.Windows.Client.Logging;

namespace Fit.Windows.Client.Print
{
	/// <summary>
	/// Every property and method here is static, so the empty public constructor creates an
	/// instance that carries no state; the only shared state is lockObject.
	/// </summary>
	public class PrinterInfo
	{	
		/// <summary>
		/// Held only by the handle-based GetJobStatus, so at most one thread at a time runs its
		/// GetJob calls and buffer handling, whichever printer the handle refers to.
		/// </summary>
		private static Object lockObject = new Object();

		/// <summary>
		/// Passed straight through from PrinterSettings; unlike PrivilegedPrinters, it does not try
		/// to open any printer, so it may list printers this process cannot open.
		/// </summary>
		public static PrinterSettings.StringCollection InstalledPrinters
		{
			get { return PrinterSettings.InstalledPrinters; }
		}

		/// <summary>
		/// Returns the names of enumerated local and connected printers that OpenPrinter can open
		/// with default access; printers that fail to open are silently left out. The list is empty
		/// when the first EnumPrinters call succeeds without a buffer, or when the second call
		/// fails.
		/// </summary>
		public static List<String> PrivilegedPrinters
		{
			get
			{
				List<String> result = new List<String>();

				IntPtr hPrinter = IntPtr.Zero;
				IntPtr pPrinterEnum = IntPtr.Zero;
				UInt32 i;
				UInt32 dwSize = 0;
				UInt32 dwNeeded = 0;
				// Receives the number of PRINTER_INFO_2 records that the second call writes, which
				// bounds the loop below.
				UInt32 dwNrPrinters = 0;
	
				try
				{
					Win32Wrapper.PrinterEnumFlags Flags = Win32Wrapper.PrinterEnumFlags.PRINTER_ENUM_LOCAL | Win32Wrapper.PrinterEnumFlags.PRINTER_ENUM_CONNECTIONS;
					if (Win32Wrapper.EnumPrinters(Flags, null, 2, pPrinterEnum, dwSize, ref dwNeeded, ref dwNrPrinters)==false)
					{
						// The first EnumPrinters call passes no buffer so that it fails and
						// reports the required byte count in dwNeeded; the second call fills a
						// buffer of exactly that size.
						pPrinterEnum = Marshal.AllocHGlobal((Int32)dwNeeded);
						// dwSize tells the second call how large the buffer is, so it must equal
						// the number of bytes just allocated.
						dwSize = dwNeeded;

						if (Win32Wrapper.EnumPrinters(Flags, null, 2, pPrinterEnum, dwSize, ref dwNeeded, ref dwNrPrinters))
						{
							Win32Wrapper.PRINTER_INFO_2_TMP psInfo = new Win32Wrapper.PRINTER_INFO_2_TMP();

							// The buffer starts with an array of fixed-size records, so record i
							// begins at base + i * increment; with a 100-byte stride, record 2
							// starts 200 bytes in. The strings they point to sit further on in the
							// same buffer.
							Int64 pTmp = pPrinterEnum.ToInt64();
							int increment = Marshal.SizeOf(psInfo);

							for (i = 0; i < dwNrPrinters; i++)
							{
								psInfo = (Win32Wrapper.PRINTER_INFO_2_TMP)Marshal.PtrToStructure(new IntPtr(pTmp), typeof(Win32Wrapper.PRINTER_INFO_2_TMP));

								{
									// The name pointer points into pPrinterEnum, so the name is
									// copied into a managed string here, before the finally block
									// frees the buffer.
									String printerName = Marshal.PtrToStringUni(psInfo.pPrinterName);

									// A successful open is the only test for inclusion. The handle
									// is closed at once and zeroed so that the finally block does
									// not close it a second time.
									if (Win32Wrapper.OpenPrinter(printerName, out hPrinter, IntPtr.Zero))
									{
										result.Add(printerName);
										Win32Wrapper.ClosePrinter(hPrinter);
										hPrinter = IntPtr.Zero;
									}
								}

								pTmp += increment;
							}
						}
					}
	
					return result;
				}
				catch (Exception e)
				{
					throw e;
				}
				finally
				{
					// This path closes a handle only when an exception is thrown between
					// OpenPrinter and ClosePrinter; the enumeration buffer is freed on every path.
					if (hPrinter != IntPtr.Zero)
					{
						Win32Wrapper.ClosePrinter(hPrinter);
					}

					if (pPrinterEnum != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(pPrinterEnum);
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty string when PrinterSettings reports no installed printers, without
		/// calling the native API. Otherwise it returns GetDefaultPrinter's result, which can also
		/// be empty or the literal text "ERROR_FILE_NOT_FOUND".
		/// </summary>
		public static String DefaultPrinter
		{
			get
			{
				String defPrinter = "";

				if (PrinterSettings.InstalledPrinters.Count > 0)
				{
					defPrinter = GetDefaultPrinter();
				}

				return defPrinter;
			}
		}
		
		public PrinterInfo() { }
		
        /// <summary>
        /// Opens the named printer and reads its level-2 data with GetPrinter, using the
        /// size-query-then-fill pattern. It throws Win32Exception when the printer cannot be opened
        /// or the fill call fails, and a plain Exception when the size query yields zero. String
        /// pointers become managed strings, counters are cast to int, and pDevMode and
        /// pSecurityDescriptor are copied without conversion.
        /// </summary>
        public static Win32Wrapper.PRINTER_INFO_2 GetPrinterInfoOld(String printerName)
		{
			IntPtr	        hPrinter = IntPtr.Zero;
			IntPtr	        pPrinterEnum =  IntPtr.Zero;

			try
			{
				if (Win32Wrapper.OpenPrinter(printerName, out hPrinter, IntPtr.Zero) == false)
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}


				UInt32 dwNeeded;
				// The return value of this sizing call is ignored; only dwNeeded is used.
				Win32Wrapper.GetPrinter(hPrinter, 2, IntPtr.Zero, 0, out dwNeeded);
				// dwNeeded is unsigned, so this test is true only for zero, meaning the sizing
				// call gave no byte count to allocate.
				if (dwNeeded <= 0)
				{
					throw new Exception("GetPrinter failed.");
				}

				pPrinterEnum = Marshal.AllocHGlobal((Int32)dwNeeded);

				UInt32 dwReturned;
				if (Win32Wrapper.GetPrinter(hPrinter, 2, pPrinterEnum, dwNeeded, out dwReturned) == false)
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}

				// Only the fixed head of the buffer is marshaled. Its string fields are pointers
				// into the rest of the same buffer, so every conversion below must happen before
				// the finally block frees it.
				Win32Wrapper.PRINTER_INFO_2_TMP psInfo = (Win32Wrapper.PRINTER_INFO_2_TMP)Marshal.PtrToStructure(pPrinterEnum, typeof(Win32Wrapper.PRINTER_INFO_2_TMP));

				Win32Wrapper.PRINTER_INFO_2 result = new Win32Wrapper.PRINTER_INFO_2(); ;

				result.pServerName = Marshal.PtrToStringUni(psInfo.pServerName);
				result.pPrinterName = Marshal.PtrToStringUni(psInfo.pPrinterName);
				result.pShareName = Marshal.PtrToStringUni(psInfo.pShareName);
				result.pPortName = Marshal.PtrToStringUni(psInfo.pPortName);
				result.pDriverName = Marshal.PtrToStringUni(psInfo.pDriverName);
				result.pComment = Marshal.PtrToStringUni(psInfo.pComment);
				result.pLocation = Marshal.PtrToStringUni(psInfo.pLocation);
				result.pDevMode = psInfo.pDevMode;
				result.pSepFile = Marshal.PtrToStringUni(psInfo.pSepFile);
				result.pPrintProcessor = Marshal.PtrToStringUni(psInfo.pPrintProcessor);
				result.pDatatype = Marshal.PtrToStringUni(psInfo.pDatatype);
				result.pParameters = Marshal.PtrToStringUni(psInfo.pParameters);
				result.pSecurityDescriptor = psInfo.pSecurityDescriptor;
				result.Attributes = (int)psInfo.Attributes;
				result.Priority = (int)psInfo.Priority;
				result.DefaultPriority = (int)psInfo.DefaultPriority;
				result.StartTime = (int)psInfo.StartTime;
				result.UntilTime = (int)psInfo.UntilTime;
				result.Status = (int)psInfo.Status;
				result.cJobs = (int)psInfo.cJobs;
				result.AveragePPM = (int)psInfo.AveragePPM;

				return result;
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				// close printer handle
				if (IntPtr.Zero != hPrinter)
				{
					Win32Wrapper.ClosePrinter(hPrinter);
					hPrinter = IntPtr.Zero;
				}

				// free memory allocated with AllocHGlobal
				if (IntPtr.Zero != pPrinterEnum)
				{
					Marshal.FreeHGlobal(pPrinterEnum);

					pPrinterEnum = IntPtr.Zero;
				}
			}
		}

        /// <summary>
        /// Looks up the named printer in the same local-and-connections enumeration that
        /// PrivilegedPrinters uses, and copies its level-2 fields. Unlike GetPrinterInfoOld, it
        /// does not throw when there is no match or the enumeration fails: the caller receives a
        /// freshly constructed PRINTER_INFO_2 with default fields and must detect that case itself.
        /// </summary>
        public static Win32Wrapper.PRINTER_INFO_2 GetPrinterInfo(String printerName)
		{
			IntPtr	pPrinterEnum = IntPtr.Zero;

			UInt32 dwSize = 0;
			UInt32 dwNeeded = 0;
			UInt32 dwReturned = 0;
			Win32Wrapper.PRINTER_INFO_2 result = new Win32Wrapper.PRINTER_INFO_2();

			try
			{
				Win32Wrapper.PrinterEnumFlags Flags = Win32Wrapper.PrinterEnumFlags.PRINTER_ENUM_LOCAL | Win32Wrapper.PrinterEnumFlags.PRINTER_ENUM_CONNECTIONS;
				if (Win32Wrapper.EnumPrinters(Flags, null, 2, pPrinterEnum, dwSize, ref dwNeeded, ref dwReturned) == false)
				{
					pPrinterEnum = Marshal.AllocHGlobal((Int32)dwNeeded);
					dwSize = dwNeeded;

					IntPtr hPrinter = IntPtr.Zero;
					Win32Wrapper.OpenPrinter(printerName, out hPrinter, IntPtr.Zero);
					Win32Wrapper.ClosePrinter(hPrinter);

					if (Win32Wrapper.EnumPrinters(Flags, null, 2, pPrinterEnum, dwSize, ref dwNeeded, ref dwReturned))
					{
						Int64 pTmp = pPrinterEnum.ToInt64();
						// The generic SizeOf gives the same record stride that PrivilegedPrinters
						// gets from SizeOf of an instance.
						int increment = Marshal.SizeOf<Win32Wrapper.PRINTER_INFO_2_TMP>();

						for (int i = 0; i < dwReturned; i++)
						{
							Win32Wrapper.PRINTER_INFO_2_TMP psInfo = (Win32Wrapper.PRINTER_INFO_2_TMP)Marshal.PtrToStructure(new IntPtr(pTmp), typeof(Win32Wrapper.PRINTER_INFO_2_TMP));
							// String.Equals compares ordinally and is case-sensitive, so "Office"
							// does not match "office". The first equal record is copied, and break
							// ends the walk.
							if (String.Equals(Marshal.PtrToStringUni(psInfo.pPrinterName), printerName))
							{
								result.pServerName = Marshal.PtrToStringUni(psInfo.pServerName);
								result.pPrinterName = Marshal.PtrToStringUni(psInfo.pPrinterName);
								result.pShareName = Marshal.PtrToStringUni(psInfo.pShareName);
								result.pPortName = Marshal.PtrToStringUni(psInfo.pPortName);
								result.pDriverName = Marshal.PtrToStringUni(psInfo.pDriverName);
								result.pComment = Marshal.PtrToStringUni(psInfo.pComment);
								result.pLocation = Marshal.PtrToStringUni(psInfo.pLocation);
								result.pDevMode = psInfo.pDevMode;
								result.pSepFile = Marshal.PtrToStringUni(psInfo.pSepFile);
								result.pPrintProcessor = Marshal.PtrToStringUni(psInfo.pPrintProcessor);
								result.pDatatype = Marshal.PtrToStringUni(psInfo.pDatatype);
								result.pParameters = Marshal.PtrToStringUni(psInfo.pParameters);
								result.pSecurityDescriptor = psInfo.pSecurityDescriptor;
								result.Attributes = (int)psInfo.Attributes;
								result.Priority = (int)psInfo.Priority;
								result.DefaultPriority = (int)psInfo.DefaultPriority;
								result.StartTime = (int)psInfo.StartTime;
								result.UntilTime = (int)psInfo.UntilTime;
								result.Status = (int)psInfo.Status;
								result.cJobs = (int)psInfo.cJobs;
								result.AveragePPM = (int)psInfo.AveragePPM;

								break;
							}

							pTmp += increment;
						}
					}
				}
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				// free memory allocated with AllocHGlobal
				if (pPrinterEnum != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(pPrinterEnum);
				}
			}

			// The return comes after the finally block, so the buffer is already freed; every
			// field of result is a managed copy except the two pointer fields.
			return result;
		}

		private static String GetDefaultPrinter()
		{
			String ret = String.Empty;
			
			// 必要なバッファの領域を取得
			Int32 arraySize = 0;
			// A null buffer with a size of 0 makes the call fail and put the required character
			// count in arraySize, which then sizes the StringBuilder.
			if (Win32Wrapper.GetDefaultPrinter(null, ref arraySize) == false)
			{
				Int32 err = Marshal.GetLastWin32Error();
				if (err == Win32Wrapper.ERROR_INSUFFICIENT_BUFFER)
				{
					// getting default printer
					StringBuilder def = new StringBuilder(arraySize);
					if (Win32Wrapper.GetDefaultPrinter(def, ref arraySize))
					{
						ret = def.ToString();
					}

					// err is read again so the next test reflects the second call rather than the
					// first.
					err = Marshal.GetLastWin32Error();
				}

				// When there is no default printer, the literal text "ERROR_FILE_NOT_FOUND" is
				// returned in place of a name, so callers must check for it. Any other error
				// leaves the empty string.
				if (err == Win32Wrapper.ERROR_FILE_NOT_FOUND)
				{
					ret = "ERROR_FILE_NOT_FOUND";
				}
			}
          
			return ret;
		}

		/// <summary>
		/// Accepts any object that Convert.ToInt32 can convert, such as a boxed int, uint or a
		/// numeric string; non-numeric input makes Convert throw. Codes 1 to 18 select a resource
		/// key, while null and any other code give an empty string. GetString yields null if a key
		/// is missing from the resources.
		/// </summary>
		public static String GetStatusName(Object status)
		{
			if (status == null) { return ""; }

			String ret = "";

			switch (Convert.ToInt32(status))
			{
				case 1:	//Other
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Other");
					break;
				case 2:	//Unknown
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Unknown");
					break;
				case 3:	//Idol
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Idol");
					break;
				case 4:	//Printing
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Printing");
					break;
				case 5:	//Warming Up
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_WarmingUp");
					break;
				case 6:	//Stopped Printing
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_StoppedPrinting");
					break;
				case 7:	//Offline
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Offline");
					break;
				case 8: //Paused
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Paused");
					break;				
				case 9:	//Error
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Error");
					break;
				case 10://Busy
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Busy");
					break;
				case 11://Not Available
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_NotAvailable");
					break;
				case 12://Waiting
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Waiting");
					break;
				case 13://Processing
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Processing");
					break;
				case 14://Initialization
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Initialization");
					break;
				case 15://Power Save
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_PowerSave");
					break;
				case 16://Pending Deletion
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_PendingDeletion");
					break;
				case 17://I/O Active
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_IOActive");
					break;
				case 18://Manual Feed
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_ManualFeed");
					break;
				default:
					ret = ""; //Could not find.
					break;
			}

			return ret;
		}

		/// <summary>
		/// Matches id exactly against 0 and single-bit values only. A combined value such as 128 |
		/// 16 = 144 matches no case and returns an empty string, so callers holding a bitmask must
		/// test the bits one at a time. Several keys are shared with GetStatusName and give the
		/// same text.
		/// </summary>
		public static String GetStatusMessage(Int32 id)
		{
			String ret = String.Empty;

			switch (id)
			{
				case 0:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Ready");
					break;
				case 512:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Busy");
					break;
				case 0x00400000:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_DoorOpen");
					break;
				case 2:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Error");
					break;
				case 32768:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Initializing");
					break;
				case 256:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_IOActive");
					break;
				case 32:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_ManualFeed");
					break;
				case 0x00040000:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_NoToner");
					break;
				case 4096:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_NotAvailable");
					break;
				case 128:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Offline");
					break;
				case 0x00200000:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_OutOfMemory");
					break;
				case 2048:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_OutputBinFull");
					break;
				case 0x00080000:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_PagePunt");
					break;
				case 8:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_PaperJam");
					break;
				case 16:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_PaperOut");
					break;
				case 64:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_PaperProblem");
					break;
				case 1:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Paused");
					break;
				case 4:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_PendingDeletion");
					break;
				case 0x01000000:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_PowerSave");
					break;
				case 1024:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Printing");
					break;
				case 16384:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Processing");
					break;
				case 0x00800000:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_ServerUnknown");
					break;
				case 0x00020000:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_TonerLow");
					break;
				case 0x00100000:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_UserIntervention");
					break;
				case 8192:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_Waiting");
					break;
				case 65536:
					ret = Fit.Windows.Client.Properties.Resources.ResourceManager.GetString("Text_ExPrinterStatus_WarmingUp");
					break;
				default:
					ret = "";
					break;
			}
			return ret;
		}
		/// <summary>
		/// Uses the while loop as a block that runs at most once, so break can leave it early. When
		/// the first DeviceCapabilities call returns a count of 0 or less, the method returns false
		/// with empty lists and an empty strError. The result is true only after both the numbers
		/// and the names have been read.
		/// </summary>
		public static unsafe bool GetBins(string strDeviceName, string strPort, out ArrayList BinNr, out ArrayList BinName, out string strError)
		{
			bool bRet = false;
			strError = string.Empty;
			BinNr = new ArrayList();
			BinName = new ArrayList();

			int cntOfBins = Win32Wrapper.DeviceCapabilities(strDeviceName, strPort, Win32Wrapper.DeviceCapabilitiesFlags.DC_BINS, new IntPtr(0), new IntPtr(0));
			while (cntOfBins > 0)
			{
				// Each bin number takes 2 bytes and is read with ReadInt16, so BinNr holds boxed
				// short values; cast them to short, not int. With 3 bins the buffer is 6 bytes.
				IntPtr pBinNr = Marshal.AllocHGlobal(cntOfBins * 2);
				cntOfBins = Win32Wrapper.DeviceCapabilities(strDeviceName, strPort, Win32Wrapper.DeviceCapabilitiesFlags.DC_BINS, pBinNr, new IntPtr(0));
				// On failure, strError holds the Win32 message followed by "[device: port]", and
				// both lists stay empty.
				if (cntOfBins < 0)
				{
					strError = new Win32Exception(Marshal.GetLastWin32Error()).Message + "[" + strDeviceName + ": " + strPort + "]";
					if(IntPtr.Zero != pBinNr)
					{
						Marshal.FreeHGlobal(pBinNr);
						pBinNr = IntPtr.Zero;
					}
					break;
				}
				Int64 pTmp = pBinNr.ToInt64();
				for (int i = 0; i < cntOfBins; i++)
				{
					BinNr.Add(Marshal.ReadInt16(new IntPtr(pTmp + i * 2)));
				}
				Marshal.FreeHGlobal(pBinNr);
				
				// Names are read from 48-byte slots. For 3 bins the buffer is 144 bytes, and the
				// names start at offsets 0, 48 and 96. cntOfBins is replaced by the count that
				// DC_BINNAMES returns.
				IntPtr pBinName = Marshal.AllocHGlobal(cntOfBins * 48);
				cntOfBins = Win32Wrapper.DeviceCapabilities(strDeviceName, strPort, Win32Wrapper.DeviceCapabilitiesFlags.DC_BINNAMES, pBinName, new IntPtr(0));
				// A failure here returns false even though BinNr is already filled, so a false
				// result can come with partial data.
				if (cntOfBins < 0)
				{
					strError = new Win32Exception(Marshal.GetLastWin32Error()).Message + "[" + strDeviceName + ": " + strPort + "]";
					if (IntPtr.Zero != pBinName)
					{
						Marshal.FreeHGlobal(pBinName);
						pBinName = IntPtr.Zero;
					}
					break;
				}
				pTmp = pBinName.ToInt64();
				for (int i = 0; i < cntOfBins; i++)
				{
					BinName.Add(Marshal.PtrToStringUni(new IntPtr(pTmp + i * 48)));
				}
				Marshal.FreeHGlobal(pBinName);
				bRet = true;
				break;
			}
			return bRet;
		}


        /// <summary>
        /// Reads the printer's horizontal and vertical resolution from an information context. If
        /// CreateIC returns zero, both values stay at 400, strError stays empty and the result is
        /// false. The while loop runs at most once and serves as a breakable block.
        /// </summary>
        public static bool GetResolution(string driverName, string printerName, string portName, out int nResolX, out int nResolY, out string strError)
		{
			bool bRet = false;
			strError = string.Empty;
			nResolX = 400;
			nResolY = 400;
			// The information context created here is released before this method returns.
			IntPtr hdcPrinter = Win32Wrapper.CreateIC(driverName, printerName, portName, IntPtr.Zero);

			while (hdcPrinter != IntPtr.Zero)
			{
				// nResolX takes the raw return before it is checked, so after a failure it holds
				// that negative value while nResolY is still 400.
				nResolX = Win32Wrapper.GetDeviceCaps(hdcPrinter, 88);	// LOGPIXELSX
				if (nResolX < 0)
				{
					strError = new Win32Exception(Marshal.GetLastWin32Error()).Message + "[" + printerName + ": " + portName + "]";
					break;
				}
				nResolY = Win32Wrapper.GetDeviceCaps(hdcPrinter, 90);	// LOGPIXELSY
				if (nResolY < 0)
				{
					strError = new Win32Exception(Marshal.GetLastWin32Error()).Message + "[" + printerName + ": " + portName + "]";
					break;
				}
				bRet = true;
				break;
			}
			// DeleteDC runs after the loop on every path that created a context, including the
			// failing ones.
			if (hdcPrinter != IntPtr.Zero)
			{
				Win32Wrapper.DeleteDC(hdcPrinter);
			}
			return bRet;
		}


		/// <summary>
		/// Same as the three-argument overload with no logging.
		/// </summary>
		public static Int32 GetJobStatus(String printerName, Int32 jobId)
		{
			return GetJobStatus(printerName, jobId, null);
		}
        /// <summary>
        /// Opens the printer by name for this one query and throws Win32Exception if it cannot be
        /// opened. It delegates to the handle overload and closes the handle in finally, even when
        /// that overload throws; callers that already hold a handle can use the handle overload
        /// instead.
        /// </summary>
        public static Int32 GetJobStatus(String printerName, Int32 jobId, Fit.Windows.Client.Logging.ILogger logger)
		{
			IntPtr hPrinter = IntPtr.Zero;

			try
			{
				if (Win32Wrapper.OpenPrinter(printerName, out hPrinter, IntPtr.Zero) == false)
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}

				return GetJobStatus(hPrinter, jobId, logger);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (hPrinter != IntPtr.Zero)
				{
					Win32Wrapper.ClosePrinter(hPrinter);
				}
			}
		}

        public static Int32 GetJobStatus(IntPtr hPrinter, Int32 jobId)
		{
			return GetJobStatus(hPrinter, jobId, null);
		}

        /// <summary>
        /// Returns the job's JOB_INFO_1 status bitmask, or -1 when the second GetJob call returns
        /// zero; the code does not tell a missing job apart from any other failure. -1 has every
        /// bit set, so callers should test for it before passing the value to GetJobStatusMessage.
        /// </summary>
        public static Int32 GetJobStatus(IntPtr hPrinter, Int32 jobId, Fit.Windows.Client.Logging.ILogger logger)
		{
			IntPtr pJobInfo = IntPtr.Zero;
			Int32 cbBuf = 0;
			Int32 ret = 0;
			
			lock (lockObject)
			{

				try
				{
					// The first call uses a zero-length buffer only to learn the needed byte count
					// in cbBuf; its return value is ignored.
					Win32Wrapper.GetJob(hPrinter, jobId, 1, IntPtr.Zero, 0, ref cbBuf);

					pJobInfo = Marshal.AllocHGlobal(cbBuf);

					Int32 result = Win32Wrapper.GetJob(hPrinter, jobId, 1, pJobInfo, cbBuf, ref cbBuf);

					if (result == 0) //FALSE
					{
						if (logger != null)
						{
							logger.Debug(String.Format("JobID[{0}] GetJobStatus ret = [No Job]", jobId));
						}

						ret = -1;
					}
					else
					{
						Win32Wrapper.JOB_INFO_1 jobInfo1 = (Win32Wrapper.JOB_INFO_1)Marshal.PtrToStructure(pJobInfo, typeof(Win32Wrapper.JOB_INFO_1));
						// Status is unsigned in the struct and is cast to Int32, so the caller
						// receives the same bits.
						ret = (Int32)jobInfo1.Status;

						// The decoded names are used only in the log line, formatted as text such
						// as "[PAUSED][PRINTING]".
						String[] statuses = GetJobStatusMessage(ret);
						StringBuilder sbStatus = new StringBuilder();
						foreach (String status in statuses)
						{
							sbStatus.Append("[" + status + "]");
						}

						if (logger != null)
						{
							logger.Debug(String.Format("JobID[{0}] GetJobStatus ret = [{1}]{2}", jobId, ret, sbStatus));
						}
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					if (pJobInfo != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(pJobInfo);
					}
				}

			}

			return ret;
		}

		/// <summary>
		/// Tests each named JOB_STATUS flag in the fixed order written below and adds the enum name
		/// for each one that is set. A code with the PAUSED and PRINTING bits set gives { "PAUSED",
		/// "PRINTING" }, 0 gives an empty array, and bits with no check here are ignored.
		/// </summary>
		public static String[] GetJobStatusMessage(Int32 code)
		{
			List<String> list = new List<String>();

			if ((code & (Int32)Win32Wrapper.JOB_STATUS.PAUSED) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.PAUSED))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.ERROR) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.ERROR))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.DELETING) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.DELETING))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.SPOOLING) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.SPOOLING))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.PRINTING) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.PRINTING))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.OFFLINE) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.OFFLINE))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.PAPEROUT) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.PAPEROUT))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.PRINTED) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.PRINTED))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.DELETED) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.DELETED))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.BLOCKED_DEVQ) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.BLOCKED_DEVQ))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.USER_INTERVENTION) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.USER_INTERVENTION))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.RESTART) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.RESTART))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.COMPLETE) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.COMPLETE))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.RETAINED) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.RETAINED))); }
			if ((code & (Int32)Win32Wrapper.JOB_STATUS.RENDERING_LOCALLY) > 0) { list.Add(Enum.GetName(typeof(Win32Wrapper.JOB_STATUS), (Win32Wrapper.JOB_STATUS.RENDERING_LOCALLY))); }

			return list.ToArray();
		}
	}
}
