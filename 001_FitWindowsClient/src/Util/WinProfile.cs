/*
 * Reads and writes Windows-style ini text as an ordered map from section name to an ordered map
 * from key to string value, both built on the OrderedDictionary-based Properties. As a result,
 * Store writes sections and keys in the order they were first added. Load parses the text line by
 * line into SetProperty, decoding the &equ; escape, then clears the dirty flag; Store writes every
 * section back and clears it too. The typed GetProperty overloads all go through the string
 * lookup, which strips one pair of matching quotes; they fall back to the given default when the
 * value is missing or does not parse. The FileLocator overloads of Load and Store always use the
 * system encoding, whatever encoding the caller passes.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

namespace Fit.Windows.Client.Util
{
    /// <summary>
    /// Windowsのinifile形式のロード・ストアを行うクラス
    /// </summary>
    public class WinProfile
    {
        /// <summary>
        /// Passed through to FileLocator.GetTextWriter when storing to a file.
        /// </summary>
        private bool outputSync = false;
        /// <summary>
        /// Set by every SetProperty, and cleared after Load and Store.
        /// </summary>
        public bool Dirty {get => fDirty; set => fDirty = value; }
        public bool OutputSync { get => outputSync; set => outputSync = value; }
        private static String STR_QC1 = @"'";
        private static String STR_QC2 = @"""";

        private static String SECTION_LEFT_MARK = @"[";
        private static String SECTION_RIGHT_MARK = @"]";
        private static char VALUE_SEPARATOR = '=';

        /// <summary>
        /// Entries that appear before any [section] line go under the empty-string section name. A
        /// lookup with a missing key returns null, which GetSection relies on. Names compare
        /// case-sensitively.
        /// </summary>
        private Properties sections = new Properties();
        private string fileName = string.Empty;
        private bool fDirty = false;

        /// <summary>
        /// When true, Store also writes keys whose value is null or empty as key=; otherwise such
        /// keys are left out of the file.
        /// </summary>
        private bool isNull;
        public bool IsNull { get => isNull; set => isNull = value; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WinProfile()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        public WinProfile(string fileName)
        {
            // The named file is loaded inside the constructor.
            this.Load(fileName);
        }

        /// <summary>
        /// プロファイル内一済みクリア
        /// </summary>
        public void Clear()
        {
            sections.Clear();
        }

        /// <summary>
        /// セクションクリア
        /// </summary>
        /// <param name="section">セクション名</param>
        public void Clear(string section)
        {
            sections.Remove(section);
        }


        /// <summary>
        /// エントリクリア
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <param name="key">キー</param>
        public void Clear(string section, string key)
        {
            // A missing section is ignored rather than created.
            object val = sections[section];
            if ( val != null && val is Properties )
            {
                ((Properties)val).Remove(key);
            }
        }


        /// <summary>
        /// ファイル名を取得する
        /// </summary>
        /// <returns>ファイル名</returns>
        public string GetFileName()
        {
            return fileName;
        }


        /// <summary>
        /// ファイル名を文字列で返す
        /// </summary>
        /// <returns>ファイル名</returns>
        public override string ToString()
        {
            return fileName;
        }


        /// <summary>
        /// プロファイルに登録されているセクション名一覧を配列で返す
        /// </summary>
        /// <returns>セクション名</returns>
        public string[] GetSectionNames()
        {
            return (GetNames(sections));
        }


        /// <summary>
        /// プロファイルのセクションに登録されている名の一覧を配列で返す
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <returns>プロファイルのセクションに登録されている名の一覧</returns>
        public string[] GetKeyNames(string section)
        {
            // A missing section yields an empty array, because GetSection is called without
            // creating it.
            return (GetNames(GetSection(section, false)));
        }


        /// <summary>
        /// 文字列値を取得する
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <param name="key">キー名</param>
        /// <returns>文字列値</returns>
        public string GetProperty(string section, string key)
        {
            return GetProperty(section, key, string.Empty);
        }


        /// <summary>
        /// 文字列値を取得する
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <param name="key">キー名</param>
        /// <param name="def">デフォルト値</param>
        /// <returns>文字列値</returns>
        public string GetProperty(string section, string key, string def)
        {
            // Reads never create sections.
            Properties sect = GetSection(section, false);
            if ( sect != null )
            {
                string val = (String)sect[key];
                if ( val != null )
                {
                    // The length test keeps a lone quote character from counting as both the
                    // opening and the closing quote. A value of "abc" with double quotes becomes
                    // abc, while 'abc" is returned as is.
                    if ( val.Length >= 2 )
                    {
                        if ( (val.StartsWith(STR_QC2) && val.EndsWith(STR_QC2))
                            || (val.StartsWith(STR_QC1) && val.EndsWith(STR_QC1)) )
                        {
                            val = StringUtil.Trim(val);
                        }
                    }
                    // Any stored value replaces the default, including an empty one. After reading
                    // key= from a file, this returns "" rather than def.
                    def = val;
                }
            }
            return def;
        }


        /// <summary>
        /// 文字列値を取得する
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <param name="key">キー名</param>
        /// <param name="def">デフォルト値</param>
        /// <param name="delim">デリミタ</param>
        /// <returns>文字列値</returns>
        public string[] GetProperty(string section, string key, string[] def,
            string delim)
        {
            // Splits on any character in delim, then pads from def past the parsed count. A value
            // "a,b" with delim "," and def {"x","y","z"} gives {"a","b","z"}. A missing or empty
            // value still splits into one empty token, so the same def gives {"","y","z"}.
            StringTokenizer st = new StringTokenizer(GetProperty(section, key, string.Empty), delim);

            System.Collections.ArrayList al = new System.Collections.ArrayList();
            System.Collections.IEnumerator enm = st.GetEnumerator();
            while ( enm.MoveNext() )
            {
                al.Add(enm.Current);
            }
            for ( int i = al.Count; i < def.Length; i++ )
            {
                al.Add(def[i]);
            }
            string[] ret = new string[al.Count];
            al.CopyTo(ret);

            return ret;
        }


        /// <summary>
        /// 文字列値を取得する
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <param name="key">キー名</param>
        /// <param name="def">デフォルト値</param>
        /// <returns>文字列値</returns>
        public int GetProperty(string section, string key, int def)
        {
            try
            {
                string val = GetProperty(section, key, string.Empty);
                if ( val.Length > 0 )
                {
                    // An empty or missing value keeps def. A value int.Parse rejects, such as
                    // "12a" or one past int.MaxValue, throws; the exception is swallowed below, so
                    // def is also returned.
                    def = int.Parse(val);
                }
            }
            catch ( Exception )
            {
                // ignore
            }
            return def;
        }


        /// <summary>
        /// 文字列値を取得する
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <param name="key">キー名</param>
        /// <param name="def">デフォルト値</param>
        /// <returns>文字列値</returns>
        public bool GetProperty(string section, string key, bool def)
        {
            try
            {
                string val = GetProperty(section, key, string.Empty);
                if ( val.Length > 0 )
                {
                    // bool.Parse accepts True or False in any letter case. Values such as "1" or
                    // "yes" fail, and def is returned.
                    def = bool.Parse(val);
                }
            }
            catch ( Exception )
            {
                // ignore
            }
            return def;
        }


        /// <summary>
        /// 値を登録する
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <param name="key">キー名</param>
        /// <param name="val">値</param>
        public void SetProperty(string section, string key, string val)
        {
            // Creates the section if needed. An existing key is overwritten and keeps its original
            // position in the order.
            GetSection(section, true)[key] = val;
            fDirty = true;
        }


        /// <summary>
        /// 値を登録する
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <param name="key">キー名</param>
        /// <param name="val">値</param>
        /// <param name="delim">デリミタ</param>
        public void SetProperty(string section, string key, string[] val,
            string delim)
        {
            StringBuilder sb = new StringBuilder();
            for ( int i = 0; i < val.Length; i++ )
            {
                if ( i > 0 )
                {
                    sb.Append(delim);
                }
                sb.Append(val[i]);
            }
            // Puts delim between items, so {"a","b"} with "," stores "a,b"; an empty array stores
            // "".
            SetProperty(section, key, sb.ToString());
        }


        /// <summary>
        /// 値を登録する
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <param name="key">キー名</param>
        /// <param name="val">値</param>
        public void SetProperty(string section, string key, int val)
        {
            SetProperty(section, key, val.ToString());
        }


        /// <summary>
        /// 値を登録する
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <param name="key">キー名</param>
        /// <param name="val">値</param>
        public void SetProperty(string section, string key, bool val)
        {
            // Writes bool.TrueString or bool.FalseString, which the bool overload of GetProperty
            // parses back.
            SetProperty(section, key, (val ? bool.TrueString : bool.FalseString));
        }


        /// <summary>
        /// ファイルからロードする
        /// </summary>
        /// <param name="file">file</param>
        public void Load(string file)
        {
            Load(file, null);
        }


        /// <summary>
        /// ファイルからロードする
        /// コーディング指定可能
        /// </summary>
        /// <param name="file">ファイル名</param>
        /// <param name="enc">エンコーディング</param>
        public void Load(string file, Encoding enc)
        {
            Load(new FileLocator(file), enc);
        }


        /// <summary>
        /// ファイルからロードする
        /// </summary>
        /// <param name="file">ファクトリ</param>
        public void Load(FileLocator file)
        {
            Load(file, null);
        }


        /// <summary>
        /// ファイルからロードする
        /// コーディング指定可能
        /// </summary>
        /// <param name="file">ファクトリ</param>
        /// <param name="enc">エンコーディング</param>
        public void Load(FileLocator file, Encoding enc)
        {
            this.fileName = file.ToString();
            // GetThisEncoding ignores both arguments and returns the system encoding, so enc has
            // no effect here.
            enc = GetThisEncoding(this.fileName, enc);
            TextReader reader = file.GetTextReader(enc);
            try
            {
                Load(reader);
            }
            finally
            {
                // The reader is closed even when parsing throws.
                reader.Close();
            }
        }


        /// <summary>
        /// streamからロードする
        /// </summary>
        /// <param name="reader">reader</param>
        public void Load(TextReader reader)
        {
            // Existing entries are not cleared first, so loading merges into what is already held,
            // and a later duplicate key wins.
            string sect_curr = string.Empty;
            while ( true )
            {
                string str_buff = reader.ReadLine();
                if ( str_buff == null )
                {
                    break;
                }
                if ( str_buff.StartsWith(SECTION_LEFT_MARK) )
                {
                    // A header needs both brackets on the line as read. "[name] " with a trailing
                    // space is not a header and is ignored entirely.
                    if ( str_buff.EndsWith(SECTION_RIGHT_MARK) )
                    {
                        sect_curr = str_buff.Substring(1, str_buff.Length - 2);
                    }
                }
                else
                {
                    // Any other line without '=', such as a blank line, is skipped. The split is
                    // at the first '=', so " a = b=c " gives key a and value b=c.
                    int pos = str_buff.IndexOf(VALUE_SEPARATOR);
                    if ( pos >= 0 )
                    {
                        string key_name = str_buff.Substring(0, pos).Trim();
                        string key_value = pos + 1 < str_buff.Length ? str_buff.Substring(pos + 1).Trim() : string.Empty; // 前方・後方空白削除処理
                        // デコード処理を追加
                        key_name = StringUtil.Decode(key_name);
                        // Decoding comes after the split, so an '=' written as &equ; stays inside
                        // the key or value.
                        key_value = StringUtil.Decode(key_value);
                        this.SetProperty(sect_curr, key_name, key_value);
                    }
                }
            }
            // Every parsed line went through SetProperty and set fDirty. It is reset here so the
            // freshly loaded data counts as unchanged.
            this.fDirty = false;
        }


        /// <summary>
        /// ファイルにストアする
        /// </summary>
        /// <param name="file">file</param>
        public void Store(string file)
        {
            Store(file, null);
        }


        /// <summary>
        /// ファイルにストアする
        /// </summary>
        /// <param name="file">file</param>
        /// <param name="enc">エンコーディング</param>
        public void Store(string file, Encoding enc)
        {
            Store(new FileLocator(file), enc);
        }


        /// <summary>
        /// ファクトリにストアする
        /// </summary>
        /// <param name="file">ファクトリ</param>
        public void Store(FileLocator file)
        {
            Store(file, null);
        }


        /// <summary>
        /// ファクトリにストア
        /// </summary>
        /// <param name="file">ファクトリ</param>
        /// <param name="enc">エンコーディング</param>
        public void Store(FileLocator file, Encoding enc)
        {
            this.fileName = file.ToString();
            // The enc argument is replaced by the system encoding, the same one Load uses, so
            // files written here and read back by Load use the same encoding.
            enc = SystemEncoding.SystemEncodeing;
            TextWriter writer = file.GetTextWriter(enc, outputSync);
            try
            {
                Store(writer);
            }
            finally
            {
                // Flush and Close run even when writing throws.
                writer.Flush();
                writer.Close();
            }
        }


        /// <summary>
        /// ストリームに格納する
        /// </summary>
        /// <param name="writer">writer</param>
        public void Store(TextWriter writer)
        {
            System.Collections.IEnumerator he = this.sections.Keys.GetEnumerator();
            while ( he.MoveNext() )
            {
                string obj_key = he.Current.ToString();
                // Writes one [name] line per section, then its entries as key=value, and a blank
                // line after each section. The "" section becomes "[]", which Load reads back as
                // "".
                writer.WriteLine("{0}{1}{2}", SECTION_LEFT_MARK, obj_key, SECTION_RIGHT_MARK);
                Properties prop = (Properties)this.sections[obj_key];
                System.Collections.IEnumerator ie = prop.Keys.GetEnumerator();
                while ( ie.MoveNext() )
                {
                    string str_key = ie.Current.ToString();
                    // Keys and values are written as stored, without turning '=' back into &equ;.
                    // On reload, a key containing '=' is split at its first '='.
                    string val = (string)prop[str_key];
                    if ( val != null && val.Length > 0 )
                    {
                        writer.WriteLine("{0}{1}{2}", str_key, VALUE_SEPARATOR, val);
                    }
                    else if ( isNull )
                    {
                        // A null value formats as empty text, giving key= in the file.
                        writer.WriteLine("{0}{1}{2}", str_key, VALUE_SEPARATOR, val);
                    }
                }
                writer.WriteLine();
            }
            writer.Flush();
            this.fDirty = false;
        }


        /// <summary>
        /// 名称の一覧を配列で返す
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <returns>名称の一覧</returns>
        private string[] GetNames(Properties obj)
        {
            string[] keys;
            if ( obj != null )
            {
                // Names come back in insertion order; a null section gives an empty array.
                keys = new string[obj.Count];
                System.Collections.IEnumerator ie = obj.Keys.GetEnumerator();
                int idx = 0;
                while ( ie.MoveNext() )
                {
                    keys[idx++] = ie.Current.ToString();
                }
            }
            else
            {
                keys = new string[0];
            }
            return keys;
        }


        /// <summary>
        /// セクションを取得する
        /// 空セクションはwrite=trueの場合のみ作成される
        /// </summary>
        /// <param name="name">セクション名</param>
        /// <param name="write">write_flag</param>
        /// <returns>セクション</returns>
        private Properties GetSection(string name, bool write)
        {
            Properties section = (Properties)sections[name];
            // A missing section is created and stored only when write is true; with write false,
            // null is returned.
            if ( section == null & write )
            {
                section = new Properties();
                sections[name] = section;
            }
            return section;
        }


        /// <summary>
        /// Valueに対するTrim処理しない場合 2008/12/01 Add
        /// </summary>
        /// <param name="reader">reader</param>
        private void ValueNotTrim(TextReader reader)
        {
            string sect_curr = string.Empty;
            while ( true )
            {
                string str_buff = reader.ReadLine();
                if ( str_buff == null )
                {
                    break;
                }
                if ( str_buff.StartsWith(SECTION_LEFT_MARK) )
                {
                    if ( str_buff.EndsWith(SECTION_RIGHT_MARK) )
                    {
                        sect_curr = str_buff.Substring(1, str_buff.Length - 2);
                    }
                }
                else
                {
                    int pos = str_buff.IndexOf(VALUE_SEPARATOR);
                    if ( pos >= 0 )
                    {
                        string key_name = str_buff.Substring(0, pos).Trim();
                        // Same parsing as Load(TextReader), except that the value keeps its
                        // surrounding whitespace; the key is still trimmed.
                        string key_value = pos + 1 < str_buff.Length ? str_buff.Substring(pos + 1) : string.Empty;
                        // デコード処理を追加
                        key_name = StringUtil.Decode(key_name);
                        key_value = StringUtil.Decode(key_value);
                        this.SetProperty(sect_curr, key_name, key_value);
                    }
                }
            }
            this.fDirty = false;
        }


        /// <summary>
        /// エンコードを換えた場合にそのエンコードを返す
        /// </summary>
        /// <param name="fname">ファイル名</param>
        /// <param name="enc">エンコード</param>
        /// <returns>エンコード</returns>
        private Encoding GetThisEncoding(string fname, Encoding enc)
        {
            return SystemEncoding.SystemEncodeing;
        }
    }
}
