using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// A text box that keeps its text in the shape of a mask, in the mask language that
    /// CalenderDateTimeFormater writes: '9' a digit, '?' a letter, '>' and '<' switch the
    /// following positions to upper or lower case and take no width, anything else is a literal.
    /// Empty positions show '_'. Keys typed at a replace position put in the replacement text for
    /// that position's length.
    /// </summary>
    public class MaskedTextBoxCore : TextBox
    {
        private const char PromptChar = '_';

        private enum SlotTypes
        {
            Literal,
            Digit,
            Letter
        }

        private struct Slot
        {
            public SlotTypes Type;
            public char Literal;
            public CharacterCasing Casing;
        }

        private Slot[] slots = new Slot[0];
        private string formatString = string.Empty;
        /// <summary>
        /// Keys collected so far at a replace position, for keys longer than one letter ("Ju",
        /// "Jul").
        /// </summary>
        private string replaceKeys = string.Empty;

        /// <summary>
        /// Takes effect on UpdateMask.
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// The mask with nothing entered: literals in place and '_' in every empty position.
        /// </summary>
        public string FormatString
        {
            get { return formatString; }
        }

        public Dictionary<string, KeyValuePair<string, bool>> ReplaceDateStrings { get; set; }
        public int ReplaceDatePosition { get; set; }
        public int ReplaceDateLength { get; set; }
        public Dictionary<string, KeyValuePair<string, bool>> ReplaceTimeStrings { get; set; }
        public int ReplaceTimePosition { get; set; }
        public int ReplaceTimeLength { get; set; }

        /// <summary>
        /// Rebuilds the positions from Mask and the replace settings, and empties the text.
        /// </summary>
        public void UpdateMask()
        {
            var list = new List<Slot>();
            var casing = CharacterCasing.Normal;
            foreach (char c in Mask ?? string.Empty)
            {
                switch (c)
                {
                    case '>':
                        casing = CharacterCasing.Upper;
                        break;
                    case '<':
                        casing = CharacterCasing.Lower;
                        break;
                    case '9':
                        list.Add(new Slot { Type = SlotTypes.Digit, Literal = PromptChar, Casing = casing });
                        break;
                    case '?':
                        list.Add(new Slot { Type = SlotTypes.Letter, Literal = PromptChar, Casing = casing });
                        break;
                    default:
                        list.Add(new Slot { Type = SlotTypes.Literal, Literal = c, Casing = casing });
                        break;
                }
            }
            slots = list.ToArray();

            var sb = new StringBuilder();
            foreach (var slot in slots)
            {
                sb.Append(slot.Literal);
            }
            formatString = sb.ToString();
            replaceKeys = string.Empty;
            Text = formatString;
        }

        /// <summary>
        /// Text set from outside (an empty string, a formatted value, pasted text) is put back into
        /// the mask's shape before anyone hears of the change.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            string masked = ApplyMask(Text);
            if (!masked.Equals(Text))
            {
                int caret = SelectionStart;
                Text = masked;
                Select(System.Math.Min(caret, masked.Length), 0);
                return;
            }
            base.OnTextChanged(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (slots.Length == 0)
            {
                base.OnPreviewTextInput(e);
                return;
            }
            e.Handled = true;
            if (IsReadOnly)
            {
                return;
            }
            foreach (char c in e.Text)
            {
                TypeChar(c);
            }
        }

        /// <summary>
        /// Backspace and Delete empty positions instead of removing them. Space is taken here
        /// because a text box gives it no PreviewTextInput.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (slots.Length > 0 && !IsReadOnly)
            {
                if (e.Key.Equals(Key.Back) || e.Key.Equals(Key.Delete))
                {
                    DeleteChar(e.Key.Equals(Key.Back));
                    e.Handled = true;
                }
                else if (e.Key.Equals(Key.Space))
                {
                    TypeChar(' ');
                    e.Handled = true;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        private void TypeChar(char c)
        {
            int pos = SelectionStart;
            string text = ApplyMask(Text);
            if (SelectionLength > 0)
            {
                text = Clear(text, pos, SelectionLength);
            }

            if (TryReplace(c, ref pos, ref text, ReplaceDateStrings, ReplaceDatePosition, ReplaceDateLength)
                || TryReplace(c, ref pos, ref text, ReplaceTimeStrings, ReplaceTimePosition, ReplaceTimeLength))
            {
                return;
            }
            replaceKeys = string.Empty;

            // Literals are stepped over; typing the literal itself just moves past it.
            while (pos < slots.Length && slots[pos].Type.Equals(SlotTypes.Literal))
            {
                if (slots[pos].Literal.Equals(c))
                {
                    SetText(text, pos + 1);
                    return;
                }
                pos++;
            }
            if (pos >= slots.Length || !Accepts(slots[pos], c))
            {
                return;
            }
            SetText(text.Substring(0, pos) + ToCase(slots[pos], c) + text.Substring(pos + 1), pos + 1);
        }

        /// <summary>
        /// Handles a key at a replace position. Keys are matched case-insensitively against the
        /// dictionary; a key that is only the start of a longer one is collected. A match whose
        /// flag is true ends the word and moves the caret past the position; false keeps collecting
        /// ("J" gives Jan, then "Ju" Jun, then "Jul" Jul). A key that fits nothing after a word ends
        /// the word, and the caret moves past the position for the key to be typed there.
        /// </summary>
        private bool TryReplace(char c, ref int pos, ref string text, Dictionary<string, KeyValuePair<string, bool>> strings, int position, int length)
        {
            if (strings == null || pos < position || pos >= position + length)
            {
                return false;
            }
            string keys = (pos == position + replaceKeys.Length ? replaceKeys : string.Empty) + c;
            KeyValuePair<string, bool>? match;
            bool isPrefix = Find(strings, keys, out match);
            if (match == null && !isPrefix && keys.Length > 1)
            {
                keys = c.ToString();
                isPrefix = Find(strings, keys, out match);
            }
            if (match == null && !isPrefix)
            {
                replaceKeys = string.Empty;
                if (pos == position)
                {
                    return true;
                }
                pos = position + length;
                return false;
            }

            int caret = System.Math.Min(position + keys.Length, position + length);
            replaceKeys = keys;
            if (match != null)
            {
                string word = match.Value.Key;
                word = word.Length >= length ? word.Substring(0, length) : word.PadRight(length, PromptChar);
                text = text.Substring(0, position) + word + text.Substring(position + length);
                if (match.Value.Value)
                {
                    replaceKeys = string.Empty;
                    caret = position + length;
                }
            }
            SetText(text, caret);
            return true;
        }

        /// <summary>
        /// Returns whether keys begins a longer key; match is the entry for keys itself, if any.
        /// </summary>
        private static bool Find(Dictionary<string, KeyValuePair<string, bool>> strings, string keys, out KeyValuePair<string, bool>? match)
        {
            match = null;
            bool isPrefix = false;
            foreach (var pair in strings)
            {
                if (string.Equals(pair.Key, keys, System.StringComparison.OrdinalIgnoreCase))
                {
                    match = pair.Value;
                }
                else if (pair.Key.StartsWith(keys, System.StringComparison.OrdinalIgnoreCase))
                {
                    isPrefix = true;
                }
            }
            return isPrefix;
        }

        private void DeleteChar(bool isBackspace)
        {
            string text = ApplyMask(Text);
            int start = SelectionStart;
            replaceKeys = string.Empty;
            if (SelectionLength > 0)
            {
                SetText(Clear(text, start, SelectionLength), start);
                return;
            }

            int pos = isBackspace ? start - 1 : start;
            while (pos >= 0 && pos < slots.Length && slots[pos].Type.Equals(SlotTypes.Literal))
            {
                pos += isBackspace ? -1 : 1;
            }
            if (pos < 0 || pos >= slots.Length)
            {
                return;
            }
            // A replacement word is emptied as a whole.
            int clearStart = pos, clearLength = 1;
            if (IsInRange(pos, ReplaceDateStrings, ReplaceDatePosition, ReplaceDateLength))
            {
                clearStart = ReplaceDatePosition;
                clearLength = ReplaceDateLength;
            }
            else if (IsInRange(pos, ReplaceTimeStrings, ReplaceTimePosition, ReplaceTimeLength))
            {
                clearStart = ReplaceTimePosition;
                clearLength = ReplaceTimeLength;
            }
            SetText(Clear(text, clearStart, clearLength), isBackspace ? clearStart : start);
        }

        private void SetText(string text, int caret)
        {
            Text = text;
            Select(caret, 0);
        }

        /// <summary>
        /// Empties the editable positions in the range; literals stay.
        /// </summary>
        private string Clear(string text, int start, int length)
        {
            var chars = text.ToCharArray();
            for (int p = start; p < start + length && p < chars.Length; p++)
            {
                if (!slots[p].Type.Equals(SlotTypes.Literal))
                {
                    chars[p] = PromptChar;
                }
            }
            return new string(chars);
        }

        /// <summary>
        /// Fits any text to the mask: literals are put in their places (and taken from the text
        /// where it has them), each editable position takes the next character it accepts, '_' keeps
        /// a position empty, and whatever is left over is dropped. Replace positions take any
        /// character, since the replacement texts go there. Without a mask the text is unchanged.
        /// </summary>
        private string ApplyMask(string text)
        {
            if (slots.Length == 0)
            {
                return text;
            }
            var sb = new StringBuilder();
            int i = 0;
            for (int p = 0; p < slots.Length; p++)
            {
                var slot = slots[p];
                if (slot.Type.Equals(SlotTypes.Literal))
                {
                    if (i < text.Length && text[i].Equals(slot.Literal))
                    {
                        i++;
                    }
                    sb.Append(slot.Literal);
                    continue;
                }
                bool isReplace = IsInRange(p, ReplaceDateStrings, ReplaceDatePosition, ReplaceDateLength)
                                 || IsInRange(p, ReplaceTimeStrings, ReplaceTimePosition, ReplaceTimeLength);
                while (i < text.Length && !text[i].Equals(PromptChar) && !isReplace && !Accepts(slot, text[i]))
                {
                    i++;
                }
                if (i < text.Length)
                {
                    sb.Append(text[i].Equals(PromptChar) ? PromptChar : ToCase(slot, text[i]));
                    i++;
                }
                else
                {
                    sb.Append(PromptChar);
                }
            }
            return sb.ToString();
        }

        private static bool IsInRange(int pos, Dictionary<string, KeyValuePair<string, bool>> strings, int position, int length)
        {
            return strings != null && pos >= position && pos < position + length;
        }

        private static bool Accepts(Slot slot, char c)
        {
            if (slot.Type.Equals(SlotTypes.Digit))
            {
                return c >= '0' && c <= '9';
            }
            return char.IsLetter(c);
        }

        private static char ToCase(Slot slot, char c)
        {
            if (slot.Casing.Equals(CharacterCasing.Upper))
            {
                return char.ToUpper(c);
            }
            if (slot.Casing.Equals(CharacterCasing.Lower))
            {
                return char.ToLower(c);
            }
            return c;
        }
    }
}
