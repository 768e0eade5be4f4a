/*
 * Writes diagnostic lines to a caller-supplied ILogger. These cover the entry assembly's
 * attributes and runtime version, the .NET Framework setups listed under the HKLM NDP registry
 * key, and the user name of the session attached to the console. The three public methods share no
 * state and can be called in any order. FrameworkInfoLog relies on LanguagePackInfo to append
 * installed language packs to each version line. LogonUserNameLog walks a native session array
 * through the wtsapi32 P/Invoke declarations and releases the returned buffers in its finally
 * block.
 */
using Fit.Windows.Client.Logging;
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Module.Logging
{
  public static class LogUtil
  {
    /// <summary>
    /// Mirrors the native session connect-state enumeration; values come from member position, so
    /// the members must stay in this order for State to decode correctly.
    /// </summary>
    private enum WTS_CONNECTSTATE_CLASS
    {
      WTSActive,
      WTSConnected,
      WTSConnectQuery,
      WTSShadow,
      WTSDisconnected,
      WTSIdle,
      WTSListen,
      WTSReset,
      WTSDown,
      WTSInit,
    }

    /// <summary>
    /// Passed to WTSQuerySessionInformation as an integer, so each member's position must match the
    /// native information-class numbering; only WTSUserName, at position 5, is used here.
    /// </summary>
    private enum WTS_INFO_CLASS
    {
      WTSInitialProgram,
      WTSApplicationName,
      WTSWorkingDirectory,
      WTSOEMId,
      WTSSessionId,
      WTSUserName,
      WTSWinStationName,
      WTSDomainName,
      WTSConnectState,
      WTSClientBuildNumber,
      WTSClientName,
      WTSClientDirectory,
      WTSClientProductId,
      WTSClientHardwareId,
      WTSClientAddress,
      WTSClientDisplay,
      WTSClientProtocolType,
      WTSIdleTime,
      WTSLogonTime,
      WTSIncomingBytes,
      WTSOutgoingBytes,
      WTSIncomingFrames,
      WTSOutgoingFrames,
      WTSClientInfo,
      WTSSessionInfo,
      WTSSessionInfoEx ,
      WTSConfigInfo,
      WTSValidationInfo,
      WTSSessionAddressV4,
      WTSIsRemoteSession
    }

    /// <summary>
    /// Sequential layout matches the native session record, so PtrToStructure can read the
    /// enumerated array; its marshaled size is also the stride used to step from one entry to the
    /// next.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WTS_SESSION_INFO
    {
      public UInt32 SessionID;
      /// <summary>
      /// Marshaled as an ANSI string pointer, which fits the default ANSI binding of the imports
      /// below and the PtrToStringAnsi reads.
      /// </summary>
      [MarshalAs(UnmanagedType.LPStr)]
      public String WinStationName;
      public WTS_CONNECTSTATE_CLASS State;
    }

    /// <summary>
    /// With no CharSet given, the ANSI entry point is bound; passing IntPtr.Zero as server targets
    /// the local machine, and the returned array must be released with WTSFreeMemory.
    /// </summary>
    [DllImport("wtsapi32.dll", SetLastError = false)]
    static extern bool WTSEnumerateSessions(IntPtr server, UInt32 reserved, UInt32 version, out IntPtr ppSessionInfo, out UInt32 count);

    [DllImport("wtsapi32.dll", SetLastError = false)]
    static extern bool WTSQuerySessionInformation(IntPtr server, UInt32 sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppbuffer, out UInt32 bytesReturned);

    /// <summary>
    /// ExactSpelling stops the runtime from looking for an A- or W-suffixed export.
    /// </summary>
    [DllImport("wtsapi32.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Auto)]
    static extern void WTSFreeMemory(IntPtr pMemory);

    /// <summary>
    /// Returns the ID of the session attached to the physical console, which LogonUserNameLog
    /// compares against each enumerated session.
    /// </summary>
    [DllImport("Kernel32.dll", SetLastError = false)]
    static extern UInt32 WTSGetActiveConsoleSessionId();

    /// <summary>
    /// バージョン情報
    /// </summary>
    public static void VersionInfoLog(ILogger logger)
    {
      // ロググループ初期化
      logger.Info("== Version Infomation ==");

      // OS情報
      logger.Info(string.Format("  OS Name               [{0}].", Environment.OSVersion.VersionString));

      logger.Info(string.Format("  OS Version            [{0}].", Environment.OSVersion.Version));

      // CLRバージョン
      logger.Info(string.Format("  CLR Version           [{0}].", Environment.Version));

      // アセンブリ情報
      object[] lObjArray = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
      // Each attribute is optional on the entry assembly; a missing one only skips its line, and
      // just the first instance is read.
      if (lObjArray != null && lObjArray.Length > 0)
      {
        logger.Info(string.Format("  Title                 [{0}].", ((AssemblyTitleAttribute)lObjArray[0]).Title));
      }

      lObjArray = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
      if (lObjArray != null && lObjArray.Length > 0)
      {
        logger.Info(string.Format("  Company               [{0}].", ((AssemblyCompanyAttribute)lObjArray[0]).Company));
      }

      lObjArray = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
      if (lObjArray != null && lObjArray.Length > 0)
      {
        logger.Info(string.Format("  Copyright             [{0}].", ((AssemblyCopyrightAttribute)lObjArray[0]).Copyright));
      }

      lObjArray = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
      if (lObjArray != null && lObjArray.Length > 0)
      {
        logger.Info(string.Format("  Informational Version [{0}].", ((AssemblyInformationalVersionAttribute)lObjArray[0]).InformationalVersion));
      }

      lObjArray = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
      if (lObjArray != null && lObjArray.Length > 0)
      {
        logger.Info(string.Format("  File Version          [{0}].", ((AssemblyFileVersionAttribute)lObjArray[0]).Version));
      }

      // 対話的セッションのプロセスか
      logger.Info(string.Format("  User Interactive      [{0}].", Environment.UserInteractive));
    }

    /// <summary>
    /// .NET Framework情報
    /// </summary>
    public static void FrameworkInfoLog(ILogger logger)
    {
      string lKeyString = string.Empty;
      RegistryKey lNetKey = null;

      // 4.0インストール情報
      lKeyString = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";
      // If the NDP key is absent, nothing is logged, not even the section header.
      lNetKey = Registry.LocalMachine.OpenSubKey(lKeyString);
      if (lNetKey != null)
      {
        // ロググループ初期化
        logger.Info("== .NET Framework Information ==");

        // サブキー
        foreach (string lStrName in lNetKey.GetSubKeyNames())
        {
          RegistryKey lNdpKey = lNetKey.OpenSubKey(lStrName);
          string lLangPacks = string.Empty;
          string lVersionInfo = string.Empty;

          // Only the listed version subkeys are reported; any other subkey leaves lVersionInfo
          // empty, so no line is written for it.
          switch (lStrName)
          {
            case "v1.1.4322":

              // バージョン
              lVersionInfo = string.Format("  {0}", lStrName);
              if (lNdpKey.GetValue("Install") != null)
              {
                lVersionInfo += string.Format(" Install=[{0}]", lNdpKey.GetValue("Install"));
              }

              if (lNdpKey.GetValue("SP") != null)
              {
                lVersionInfo += string.Format(" SP=[{0}]", lNdpKey.GetValue("SP"));
              }

              // 言語パック
              lLangPacks = LanguagePackInfo(lNdpKey, lStrName);
              if (!string.IsNullOrEmpty(lLangPacks))
              {
                lVersionInfo += lLangPacks;
              }
              break;
            case "v2.0.50727":
            case "v3.0":
            case "v3.5":

              // All three handles start at the version key and move to deeper subkeys only when
              // those exist, so each value falls back to the version key itself.
              RegistryKey pRegKeySetup = lNdpKey;
              RegistryKey pSybKeyWWF = lNdpKey;

              RegistryKey pSubKeySetup = lNdpKey;
              RegistryKey lVersionKey = pSubKeySetup;
              string lSpValue = string.Empty;
              if (lVersionKey.OpenSubKey("Setup") != null)
                pSubKeySetup = lVersionKey.OpenSubKey("Setup");
              // SP is read from the version key, not from Setup, and it decides whether the
              // Servicing branch is searched.
              if (pRegKeySetup.GetValue("SP") != null)
                lSpValue = pRegKeySetup.GetValue("SP").ToString();
              // Example: v3.0 with SP=2 and a Servicing\Windows Workflow Foundation subkey reads
              // Install, SP and SPName from that nested key; with SP=1, Windows Workflow
              // Foundation is looked for directly under v3.0.
              if (lSpValue != "1" && lVersionKey.OpenSubKey("Servicing") != null)
                pSybKeyWWF = lVersionKey.OpenSubKey("Servicing");
              if (pSybKeyWWF.OpenSubKey("Windows Workflow Foundation") != null)
                pSybKeyWWF = pSybKeyWWF.OpenSubKey("Windows Workflow Foundation");

              // バージョン
              lVersionInfo = string.Format("  {0}", lStrName);
              if (pSubKeySetup.GetValue("InstallSuccess") != null)
              {
                lVersionInfo += string.Format(" InstallSuccess=[{0}]", pSubKeySetup.GetValue("InstallSuccess"));
              }

              if (pSybKeyWWF.GetValue("Install") != null)
              {
                lVersionInfo += string.Format(" Install=[{0}]", pSybKeyWWF.GetValue("Install"));
              }

              if (pSybKeyWWF.GetValue("SP") != null)
              {
                lVersionInfo += string.Format(" SP=[{0}]", pSybKeyWWF.GetValue("SP"));
              }

              if (pSybKeyWWF.GetValue("SPName") != null)
              {
                lVersionInfo += string.Format(" SPName=[{0}]", pSybKeyWWF.GetValue("SPName"));
              }

              // InstallSuccess, Version and the language packs come from Setup when it exists,
              // while Install, SP and SPName come from the workflow branch.
              if (pSubKeySetup.GetValue("Version") != null)
              {
                lVersionInfo += string.Format(" Version=[{0}]", pSubKeySetup.GetValue("Version"));
              }

              // 言語パック
              lLangPacks = LanguagePackInfo(pSubKeySetup, lStrName);
              if (!string.IsNullOrEmpty(lLangPacks))
              {
                lVersionInfo += lLangPacks;
              }
              break;
            case "v4":

              // The v4 line formats all three values unconditionally, so a missing value prints as
              // empty brackets, unlike the cases above, which omit absent values.
              pSubKeySetup = lNdpKey.OpenSubKey("Client");

              // バージョン
              lVersionInfo = string.Format("  {0} Install=[{1}] Servicing=[{2}] Version=[{3}]",
                lStrName,
                pSubKeySetup.GetValue("Install"),
                pSubKeySetup.GetValue("Servicing"),
                pSubKeySetup.GetValue("Version"));

              // 言語パック
              lLangPacks = LanguagePackInfo(pSubKeySetup, lStrName);
              if (!string.IsNullOrEmpty(lLangPacks))
              {
                lVersionInfo += lLangPacks;
              }
              break;

          }

          // 出力
          if (!string.IsNullOrEmpty(lVersionInfo))
          {
            logger.Info(lVersionInfo);
          }
        }
      }

      if (lNetKey != null)
      {
        // Only the root NDP key is closed here.
        lNetKey.Close();
      }
    }

    /// <summary>
    /// ログオンユーザー名
    /// </summary>
    public static void LogonUserNameLog(ILogger logger)
    {
      IntPtr lPtrSessionInfo = IntPtr.Zero;
      IntPtr lPtrClientInfo = IntPtr.Zero;
      Int32 lDataSize = 0;
      UInt32 lCnt = 0;
      UInt32 lAct = 0;
      bool lFoundFlg = false;

      try
      {
        // The call needs reserved 0 and version 1; if it fails, nothing is logged at all, not even
        // the Environment.UserName fallback.
        if (WTSEnumerateSessions(IntPtr.Zero, 0, 1, out lPtrSessionInfo, out lCnt))
        {
          // テーブルサイズ取得
          lDataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO));

          Int32 lDtNo = 0;

          // 先頭アドレス取得
          IntPtr lPtrCurrent = lPtrSessionInfo;

          // Steps through the native array by struct size. In a 64-bit process the record is 24
          // bytes (4-byte ID, 4 bytes padding, 8-byte pointer, 4-byte state, 4 bytes padding), so
          // the third entry is read at the base address plus 48.
          for (lDtNo = 0; lDtNo < lCnt; lDtNo++)
          {
            // セッション情報構造体に変換
            WTS_SESSION_INFO lSession = (WTS_SESSION_INFO)Marshal.PtrToStructure(lPtrCurrent, typeof(WTS_SESSION_INFO));

            // ログオンユーザー名
            UInt32 lUserSize = 0;
            // On success the API allocates a buffer holding the ANSI user name and stores its
            // address in lPtrClientInfo.
            if (WTSQuerySessionInformation(IntPtr.Zero, lSession.SessionID, WTS_INFO_CLASS.WTSUserName, out lPtrClientInfo, out lUserSize))
            {
              // The console session ID is read again for each successful query, so the comparison
              // uses its value at that moment.
              lAct = WTSGetActiveConsoleSessionId();

              string logonUserName = Marshal.PtrToStringAnsi(lPtrClientInfo);

              if (lAct == lSession.SessionID)
              {
                if (!string.IsNullOrEmpty(logonUserName))
                {
                  logger.Debug(string.Format("LogonUserName: [{0}]", logonUserName));
                }
                else
                {
                  // When the console session reports an empty name, uint.MaxValue queries the
                  // session this process runs in instead.
                  if (WTSQuerySessionInformation(IntPtr.Zero, uint.MaxValue, WTS_INFO_CLASS.WTSUserName, out lPtrClientInfo, out lUserSize))
                  {
                    logonUserName = Marshal.PtrToStringAnsi(lPtrClientInfo);
                    logger.Debug(string.Format("LogonUserName: [{0}]", logonUserName));
                  }
                }

                // The loop stops at the first session matching the console, so it logs at most one
                // name.
                lFoundFlg = true;

                break;
              }
            }

            // 次の先頭アドレス
            lPtrCurrent = lPtrCurrent + lDataSize;
          }

          // When no session matched the console, for example because none is attached, the
          // process's own user name is logged instead.
          if (!lFoundFlg)
          {
            logger.Debug(string.Format("LogonUserName(Environment.UserName): [{0}]", Environment.UserName));
          }
        }
      }
      catch(Exception e)
      {
        string msg = e.Message;
        // Any exception during enumeration or marshaling is logged only as a warning, without its
        // message, and the native buffers are still released below.
        logger.Warn("acquisition of login user name failed");
      }
      finally
      {

        // 領域解放
        if (lPtrSessionInfo != IntPtr.Zero)
        {
          WTSFreeMemory(lPtrSessionInfo);
        }

        if (lPtrClientInfo != IntPtr.Zero)
        {
          WTSFreeMemory(lPtrClientInfo);
        }
      }

      return;
    }

    /// <summary>
    /// Builds a suffix listing the cultures whose numeric subkeys under rNetKey have an install
    /// value of 1, or returns an empty string when there are none. Example: subkeys 1033 and 1041,
    /// both with Install=1, give " LanguagePack=[en-US, ja-JP]".
    /// </summary>
    private static string LanguagePackInfo(RegistryKey rNetKey, string rKeyName)
    {
      string lRetStr = string.Empty;

      string lInstall = "Install";
      // v3.0 language packs record their state under InstallSuccess rather than Install.
      if (string.Equals(rKeyName, "v3.0"))
      {
        lInstall = "InstallSuccess";
      }

      // サブキー
      foreach (string lStrName in rNetKey.GetSubKeyNames())
      {
        int langid = 0;
        // Non-numeric subkey names such as Setup or Client are skipped.
        if (int.TryParse(lStrName, out langid))
        {
          // The culture is looked up before the install value is checked, so a numeric name that
          // is not a known culture ID throws CultureNotFoundException here.
          var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(langid);

          RegistryKey langPackKey = rNetKey.OpenSubKey(lStrName);
          if (langPackKey != null && langPackKey.GetValue(lInstall) != null &&
            string.Equals(langPackKey.GetValue(lInstall).ToString(), "1"))
          {
            if (string.IsNullOrEmpty(lRetStr))
            {
              lRetStr = cultureInfo.Name;
            }
            else
            {
              lRetStr = string.Format("{0}, {1}", lRetStr, cultureInfo.Name);
            }
          }
        }
      }

      if (!string.IsNullOrEmpty(lRetStr))
      {
        lRetStr = string.Format(" LanguagePack=[{0}]", lRetStr);
      }

      return lRetStr;
    }
  }
}
