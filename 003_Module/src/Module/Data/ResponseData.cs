using System.Runtime.Serialization;

namespace Module.Data
{
  #region レスポンスデータ

  /// <summary>
  /// レスポンスデータ
  /// </summary>
  [DataContract]
  public class ResponseData
  {

    #region プロパティ

    #region image

    /// <summary>
    /// Base64画像データ
    /// </summary>
    [DataMember]
    public string image { get; set; }

    #endregion

    #region maxpage

    /// <summary>
    /// 総ページ数
    /// </summary>
    [DataMember]
    public int maxpage { get; set; }

    #endregion

    #region status

    /// <summary>
    /// ステータス区分
    /// </summary>
    [DataMember]
    public StatusCode status { get; set; }

    #endregion

    #region statusmessage

    /// <summary>
    /// ステータス詳細メッセージ
    /// </summary>
    [DataMember]
    public string statusmessage { get; set; }

    #endregion

    #region printer

    /// <summary>
    /// プリンター
    /// </summary>
    [DataMember]
    public object printer { get; set; }

    #endregion

    #region locale

    /// <summary>
    /// ロケール
    /// </summary>
    [DataMember]
    public object locale { get; set; }

    #endregion

    #region paperinfo

    /// <summary>
    /// 用紙情報
    /// </summary>
    [DataMember]
    public object paperinfo { get; set; }

    #endregion

    #endregion

  }

  #endregion

  #region ステータス区分

  /// <summary>
  /// ステータス区分
  /// </summary>
  public enum StatusCode
  {

    /// <summary>
    /// 正常
    /// </summary>
    Success = 0,

    /// <summary>
    /// 印刷エラー
    /// </summary>
    Print_Error = -101,

    /// <summary>
    /// 印刷ダイアログクローズ
    /// </summary>
    Print_DialogClosed = -102,

    /// <summary>
    /// 印刷中止
    /// </summary>
    Print_Abort = -103,

    /// <summary>
    /// 印刷ページ指定不正
    /// </summary>
    E_PRINT_PAGES = -104,

    /// <summary>
    /// レンダリングエラー
    /// </summary>
    Rendering_Error = -201,

    /// <summary>
    /// レンダリングデータ不正
    /// </summary>
    Rendering_InvalidData = -202,

    /// <summary>
    /// レンダリングキャッシュなし
    /// </summary>
    Rendering_NoCache = -203,

    /// <summary>
    /// プリンター取得エラー
    /// </summary>
    GetPrinters_Error = -301,

    /// <summary>
    /// 設定更新エラー
    /// </summary>
    UpdateConfig_Error = -401,

    /// <summary>
    /// トレイマップ更新エラー
    /// </summary>
    UpdateTraymap_Error = -402,

    /// <summary>
    /// キャッシュ削除エラー
    /// </summary>
    DeleteCache_Error = -501

  }

  #endregion

}
