namespace Module.Data
{
  #region キャッシュモード

  /// <summary>
  /// キャッシュモード
  /// </summary>
  public enum CacheMode
  {

    /// <summary>
    /// メモリキャッシュ
    /// </summary>
    MemoryCache = 1,

    /// <summary>
    /// ファイルキャッシュ
    /// </summary>
    FileCache = 2

  }

  #endregion

  #region 補完モード

  /// <summary>
  /// 補完モード
  /// </summary>
  public enum InterpolationMode
  {

    /// <summary>
    /// 高品質双三次補間
    /// </summary>
    HighQualityBicubic = 1,

    /// <summary>
    /// 高品質双一次補間
    /// </summary>
    HighQualityBilinear = 2,

    /// <summary>
    /// 双三次補間
    /// </summary>
    Bicubic = 3,

    /// <summary>
    /// 双一次補間
    /// </summary>
    Bilinear = 4,

    /// <summary>
    /// 最近傍補間
    /// </summary>
    NearestNeighbor = 5

  }

  #endregion

  #region スムージングモード

  /// <summary>
  /// スムージングモード
  /// </summary>
  public enum SmoothingMode
  {

    /// <summary>
    /// アンチエイリアス
    /// </summary>
    AntiAlias = 1,

    /// <summary>
    /// なし
    /// </summary>
    None = 2

  }

  #endregion

}
