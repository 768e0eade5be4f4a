using System.Drawing;

namespace Fit.Icons
{
    /// <summary>
    /// アイコン リソース
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// 設定アイコン
        /// </summary>
        public static Icon configure
        {
            get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("Fit.Icons.configure.ico")); }
        }
    }
}
