/*
 * Static string helpers. Decode turns the &equ; escape back into '=', and Trim strips surrounding
 * whitespace and one pair of matching outer quotes; WinProfile uses both while loading and looking
 * up values. ToSting and ToHashtable convert between a Hashtable and a key=value;key=value string.
 */
using System;
using System.Collections;

namespace Fit.Windows.Client.Util
{
		/// <summary>
		/// 文字列変換を行う静的クラス
		/// </summary>
		public static class StringUtil
    {
				/// <summary>ダブル  クオテーションの文字</summary>
        private const string STR_DOUBLE_QUATEATION = "\"";
				/// <summary>シングルクオテーションの文字</summary>
        private const string STR_SINGLE_QUATEATION = "'";
				/// <summary>ブランクの文字</summary>
        private const string STR_BLANK = "";
				/// <summary>イコールの文字</summary>
        private const string STR_EQUALE = "=";
				/// <summary>エスケープイコールの文字</summary>
        private const string STR_EQUALE_ESC = "&equ;";
				/// <summary>セミコロンの文字</summary>
        private const string STR_SEMICOLON = ";";

				/// <summary>
				/// 文字列をデコードする
				/// </summary>
				/// <param name="str">文字列</param>
				/// <returns>デコードされた文字列</returns>
				public static string Decode(string str)
        {
            string stmp = str;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int next;
            // Each pass copies the text before the next escape, appends '=', and continues after
            // the escape. For example, "a&equ;b&equ;c" becomes "a=b=c". Text without the escape is
            // returned unchanged.
            while ( (next = stmp.IndexOf(STR_EQUALE_ESC)) >= 0 )
            {
                sb.Append(stmp.Substring(0, next));
                sb.Append(STR_EQUALE);
                stmp = stmp.Substring(next + STR_EQUALE_ESC.Length);
            }
            sb.Append(stmp);
            return sb.ToString();
        }

				/// <summary>
				/// 文字列のトリムを行う
				/// </summary>
				/// <param name="str">トリムさせる文字列</param>
				/// <returns>トリムされた文字列</returns>
				public static string Trim(string str)
        {
            string sReturn = str;
            if ( sReturn != null )
            {
                sReturn = sReturn.Trim();
                // Quotes are removed only when the same kind opens and closes the trimmed text.
                // For example, "  'abc' " gives abc, while 'abc" keeps both quotes. Null is
                // returned as null.
                if ( (sReturn.StartsWith(STR_SINGLE_QUATEATION)
                    && sReturn.EndsWith(STR_SINGLE_QUATEATION))
                    ||
                    (sReturn.StartsWith(STR_DOUBLE_QUATEATION)
                    && sReturn.EndsWith(STR_DOUBLE_QUATEATION))
                    )
                {
                    // 最初と最後が' or " の場合は、trimする。
                    sReturn = sReturn.Substring(1, sReturn.Length - 2);
                }
            }
            return sReturn;
        }

				/// <summary>
				/// HashtableからString型を作成する
				/// </summary>
				/// <param name="tbl">Hashtableテーブル</param>
				/// <returns>String型</returns>
				public static string ToSting(Hashtable tbl)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if ( tbl != null )
            {
                foreach ( string sKey in tbl.Keys )
                {
                    // The empty-builder branch only keeps the ';' off the first pair. {a:1, b:2}
                    // yields "a=1;b=2" in the Hashtable's own enumeration order. Keys must be
                    // strings, or the foreach cast throws.
                    if ( sb.Length == 0 )
                    {
                        sb = new System.Text.StringBuilder();
                    }
                    else
                    {
                        sb.Append(STR_SEMICOLON);
                    }
                    sb.AppendFormat("{0}{1}{2}", sKey, STR_EQUALE, tbl[sKey]);
                }
            }
            return sb.ToString();
        }

				/// <summary>
				/// String型Hashtableを作成する
				/// </summary>
				/// <param name="str">文字列</param>
				/// <returns>String型Hashtable</returns>
				public static Hashtable ToHashtable(string str)
        {
            Hashtable tbl = new Hashtable();
            if ( !String.IsNullOrEmpty(str) )
            {
                string[] slst = str.Split(STR_SEMICOLON.ToCharArray());
                foreach ( string s0 in slst )
                {
                    // A ';'-separated segment without '=', including the empty segment after a
                    // trailing ';', is skipped.
                    int iPos = s0.IndexOf(STR_EQUALE);
                    if ( iPos < 0 )
                    {
                        continue;
                    }
                    // Splits at the first '=' only, so "k=x=y" stores k as "x=y", and a repeated
                    // name keeps its last value. Values holding ';' do not survive a round trip
                    // through ToSting.
                    string sName = s0.Substring(0, iPos);
                    string sValue = s0.Substring(iPos + 1);
                    tbl[sName] = sValue;
                }
            }
            return tbl;
        }
    }
}
