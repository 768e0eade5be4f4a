/*
 * Turns an encoding name into an Encoding object, using Encoding.Default when the name is null or
 * empty, and guesses a text file's encoding through a shared detector. The two-argument
 * GetEncoding returns the caller's fallback when the lookup fails, while the one-argument form
 * lets the failure reach the caller.
 */
using System.Text;

namespace Fit.Windows.Client.Util
{
    /// <summary>
    /// 文字コード関連のユーティリティ
    /// </summary>
    public class EncodingUtil
    {
        /// <summary>
        /// GetEncoding
        /// </summary>
        /// <param name="encName">文字コードの名称</param>
        /// <returns>Encodingオブジェクト。</returns>
        public static Encoding GetEncoding(string encName)
        {
            Encoding encod;
            if (string.IsNullOrEmpty(encName))
            {
                encod = Encoding.Default;
            }
            else
            {
                // Encoding.GetEncoding throws ArgumentException for a name the platform does not
                // recognize, and this overload does not catch it.
                encod = Encoding.GetEncoding(encName);
            }
            return encod;
        }

        /// <summary>
        /// 指定された名前に対応するEncodingオブジェクトを返します。
        /// </summary>
        /// <param name="encName">文字コードの名称</param>
        /// <param name="defenc">取得に失敗したときに返すEncodingオブジェクト。</param>
        /// <returns>Encodingオブジェクト。取得に失敗したときはdefencの値。</returns>
        public static Encoding GetEncoding(string encName, Encoding defenc)
        {
            //返却用Encoding
            Encoding ret = defenc;
            // Any exception from the lookup is caught and ret stays at defenc, so defenc is
            // returned only for a non-empty name that fails; an empty name gives Encoding.Default
            // instead.
            try
            {
                //既存のメソッドを使用します
                if (string.IsNullOrEmpty(encName))
                {
                    ret = Encoding.Default;
                }
                else
                {
                    ret = Encoding.GetEncoding(encName);
                }
            }
            catch
            {
                //取得できなかった場合はdefaultを返す。
            }
            return ret;
        }

        /// <summary>
        /// One detector instance is created with the type and reused by every DetectEncoding call.
        /// </summary>
        private static EncodingDetector detector = new EncodingDetector();

        /// <summary>
        /// 推測できない可能性のある文字コード
        /// </summary>
        public static string[] IgnoreEncodings = 
            new string[] { "Windows-31J" };

        /// <summary>
        /// 内部で使用する文字コード
        /// </summary>
        public static Encoding[] InnerEncodings = 
            new Encoding[] { Encoding.GetEncoding("shift_jis") };

        public static Encoding DetectEncoding(string filePath)
        {
            var ret = detector.SetFromTextFile(filePath);
            // A null result from the detector becomes Encoding.Default, so this method never
            // returns null.
            if(ret == null)
            {
                return Encoding.Default;
            }
            else
            {
                return ret;
            }
        }
    }
}
