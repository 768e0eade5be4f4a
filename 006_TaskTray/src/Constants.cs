namespace TaskTray
{
    /// <summary>
    /// 定数クラス
    /// </summary>
    static class Constants
    {
        // モジュールを直接プロセス起動する際に使用する相対パス
        public const string C_RELATIVE_PATH = "../../../ClientService/bin/Debug/SDPClientService.exe";
        // クライアントサービス実体名
        public const string C_EXE_NAME = "SDPClientService.exe";
        // 存在チェック用クライアントサービスプロセス名
        public const string C_PROCESS_NAME = "SDPClientService";
        // タスクトレイ名
        public const string C_TASKTRAY_NAME = "SDPTaskTray";
        // TaskTrayログファイル(*.log)名
        public const string C_LOGFILE_NAME = "SDPTaskTray.log";
    }
}
