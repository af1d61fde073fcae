/*
 * Prepares multi-line position texts for display and holds no state of its own. MakeString60 joins
 * pairs of short input lines into longer lines and removes end-of-line hyphenation.
 * MakeSingleLineText is built on MakeString60. GetKAGString uses GetTextLine and GetNextWord to
 * merge the first two lines into one short text. NpkPositionMod.ToString puts that short text
 * after a zero-padded number.
 */
using System;
using System.Text;

namespace ArCalcDotNetDll
{
    /// <summary>
    /// Hilfsfunktionen zur Aufbereitung von Positionstexten
    /// </summary>
    public static class PosString
    {
        /// <summary>
        /// Liefert das erste Wort des Textes bis zum ersten Trennzeichen
        /// </summary>
        public static string GetNextWord(string text)
        {
            string word = text;
            // The delimiters include the space and both line-break characters, so a word never
            // crosses a line. Text that starts with a delimiter yields an empty string, and text
            // with no delimiter is returned whole. For example, "bzw. Kupfer" gives "bzw", which
            // is the form the conjunction checks compare against.
            int end = text.IndexOfAny(new char[] { '<', '>', '+', '*', '%', '/', '(', ')', '?', '!', '$', '=', '#', '.', ':', ',', ';', ' ', '\n', '\r' });
            if (end >= 0)
            {
                word = text.Substring(0, end);
            }
            return word;
        }

        /// <summary>
        /// Fügt Zeilen zu Zeilen mit bis zu 60 Zeichen zusammen und verbindet getrennte Wörter
        /// </summary>
        public static string MakeString60(string text)
        {
            string nextWord;
            int pos = 0;
            int lineLen = 0;
            int len = text.Length;
            int outLen = 0;
            bool numeric = false;
            char ch = ' ';
            char lastChar = ' ';
            char nextChar;
            // When true, the coming line break may become a space, and the '\r' characters of the
            // current line are dropped. Each join sets it to false so the next break is kept,
            // which pairs input lines into output lines.
            bool mayJoin = true;
            // The dash loop runs from 0 through dashCount, so it emits 61 dashes.
            int dashCount = 60;
            StringBuilder result = new StringBuilder(len + 100);

            while (pos < len)
            {
                lineLen = 0;
                while (pos < len && (ch = text[pos]) != '\n')
                {
                    if (!mayJoin || ch != '\r')
                    {
                        result.Append(ch);
                        outLen++;
                    }
                    if (ch != '\r')
                    {
                        lastChar = ch;
                    }
                    pos++;
                    lineLen++;
                }

                // Trailing spaces are removed from both the output and lineLen. lastChar is then
                // re-read so the join rules see the last visible character.
                while (lastChar == ' ' && outLen > 1 && lineLen > 0)
                {
                    lineLen--;
                    outLen--;
                    result.Remove(outLen, 1);
                    lastChar = result[outLen - 1];
                }

                // If any trimmed line is longer than 30 characters, the original text is returned
                // unchanged and no joining is done.
                if (lineLen > 30)
                {
                    return text;
                }

                // This branch runs only when a character follows the '\n'. Otherwise the trailing
                // break is dropped and the loop ends.
                if (pos < len - 1)
                {
                    nextWord = GetNextWord(text.Substring(pos + 1));
                    nextChar = text[pos + 1];
                    // The next line counts as numeric if it starts with a digit, '-' or '.'. A
                    // leading space counts only while the previous following line was also
                    // numeric.
                    if (numeric)
                    {
                        numeric = " -.0123456789".IndexOf(nextChar) >= 0;
                    }
                    else
                    {
                        numeric = "-.0123456789".IndexOf(nextChar) >= 0;
                    }

                    if (mayJoin)
                    {
                        // The break is kept in these cases: the line ends a sentence and the next
                        // word still fits within 30 characters, the line ends with ':', the next
                        // line starts with '.', or the next line starts with "---". A dropped '\r'
                        // is restored so a "\r\n" pair stays intact.
                        if ((lastChar == '.' && lineLen + nextWord.Length < 30) || lastChar == ':' || nextChar == '.' || nextWord.IndexOf("---") == 0)
                        {
                            if (pos > 0 && text[pos - 1] == '\r')
                            {
                                result.Append('\r');
                                outLen++;
                            }
                            result.Append(ch);
                            outLen++;
                        }
                        else
                        {
                            // "Stahl-\nrohr" becomes "Stahlrohr". "Stahl-\nund Kupfer" becomes
                            // "Stahl- und Kupfer", because "und" is excluded.
                            if (lastChar == '-'
                                && ((nextChar >= 'a' && nextChar <= 'z') || (nextChar == ' ' && numeric))
                                && nextWord != "und" && nextWord != "resp" && nextWord != "bzw" && nextWord != "oder")
                            {
                                outLen--;
                                result.Remove(outLen, 1);
                            }
                            else if (outLen > 0 && result[outLen - 1] != ' ')
                            {
                                result.Append(' ');
                                outLen++;
                            }

                            // Leading spaces of the joined line are skipped so only one separating
                            // space remains.
                            while (pos + 1 < len && text[pos + 1] == ' ')
                            {
                                pos++;
                            }
                            mayJoin = false;
                        }
                    }
                    else
                    {
                        // No '\r' is appended here because, with mayJoin false, the line's own
                        // '\r' was already copied in the inner loop.
                        mayJoin = true;
                        result.Append(ch);
                        outLen++;
                    }

                    // When the next line starts with "---", a run of dashes is appended and the
                    // break after that line may not be joined.
                    if (nextWord.IndexOf("---") == 0)
                    {
                        mayJoin = false;
                        for (int i = 0; i <= dashCount; i++)
                        {
                            result.Append('-');
                            outLen++;
                        }
                    }
                    pos++;
                }
                else
                {
                    pos = len;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Liefert den Text als einzelne Zeile
        /// </summary>
        public static string MakeSingleLineText(string text)
        {
            string result = MakeString60(text);
            // A result of at most 61 characters is flattened by turning breaks into spaces. A
            // longer result is cut at its first break.
            if (result.Length <= 61)
            {
                result = result.Replace('\n', ' ');
                result = result.Replace('\r', ' ');
                return result;
            }
            // Turning '\r' into '\n' makes a lone '\r' or a "\r\n" pair end the first line as
            // well.
            result = result.Replace('\r', '\n');
            int end = result.IndexOf('\n');
            if (end != -1)
            {
                result = result.Substring(0, end);
            }
            return result;
        }

        /// <summary>
        /// Liefert die angegebene Zeile des Textes, bei -1 den ganzen Text
        /// </summary>
        public static string GetTextLine(string text, int line)
        {
            StringBuilder result = new StringBuilder(256);
            // With -1 the text is returned as is. With 0 or any other negative number, the first
            // line is returned.
            if (line == -1)
            {
                return text;
            }
            int pos = 0;
            int remaining = line;
            // A "\r\n" or "\n\r" pair counts as one break, as does a lone '\r' or '\n'. Asking for
            // a line beyond the last one gives an empty string.
            while (remaining > 0 && pos < text.Length)
            {
                if (text[pos] == '\n')
                {
                    remaining--;
                    if (pos + 1 < text.Length && text[pos + 1] == '\r')
                    {
                        pos++;
                    }
                }
                else if (text[pos] == '\r')
                {
                    remaining--;
                    if (pos + 1 < text.Length && text[pos + 1] == '\n')
                    {
                        pos++;
                    }
                }
                pos++;
            }
            while (pos < text.Length && text[pos] != '\r' && text[pos] != '\n')
            {
                result.Append(text[pos]);
                pos++;
            }
            return result.ToString();
        }

        /// <summary>
        /// Bildet aus den ersten beiden Zeilen des Textes den Kurztext
        /// </summary>
        public static string GetKAGString(string text)
        {
            // Without a '\n' the text is returned unchanged, even if it contains '\r'.
            int lineEnd = text.IndexOf('\n');
            if (lineEnd == -1)
            {
                return text;
            }
            string first = text.Substring(0, lineEnd);
            first = first.TrimEnd(new char[] { ' ', '\r' });
            string second = text.Substring(lineEnd + 1);
            second = GetTextLine(second, 0);
            char lastChar = ' ';
            if (first.Length > 0)
            {
                lastChar = first[first.Length - 1];
            }
            if (lastChar == '-')
            {
                string word = GetNextWord(second);
                char firstChar = ' ';
                if (word.Length > 0)
                {
                    firstChar = word[0];
                }
                // "Kabel-\nkanal" becomes "Kabelkanal". "Kabel-\nRohr" becomes "Kabel- Rohr" when
                // the combined length is under 60, and "Kabel-Rohr" otherwise.
                if (firstChar >= 'a' && firstChar <= 'z' && word != "und" && word != "resp" && word != "bzw" && word != "oder")
                {
                    first = first.Remove(first.Length - 1);
                }
                else if (first.Length + second.Length < 60)
                {
                    first += " ";
                }
                first += second;
            }
            else if (second.IndexOf("---") == -1)
            {
                if (first.Length > 0)
                {
                    first += " ";
                }
                first += second;
            }
            return first;
        }
    }

    /// <summary>
    /// Typischer Posten, wie er vor Mengenermittlung aussieht
    /// </summary>
    public class NpkPositionMod
    {
        /// <summary>
        /// Positionsnummer aus der Datenbank
        /// </summary>
        public int m_recid_k01;

        public short m_npkKap;

        public short m_haupt;

        public short m_unter;

        public string m_text;

        public string m_einheit;

        public override string ToString()
        {
            // With m_haupt 7 and m_text "Kabel-\nkanal", this gives "007 Kabelkanal". A null
            // m_text throws inside GetKAGString.
            return m_haupt.ToString().PadLeft(3, '0') + ' ' + PosString.GetKAGString(m_text);
        }
    }
}
