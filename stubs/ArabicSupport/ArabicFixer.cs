// Stand-in for ArabicSupport's ArabicFixer: shapes Arabic letters into their contextual presentation forms (Unicode
// Arabic Presentation Forms-B, with the lam-alef ligatures) and reverses each line into visual order, so a
// left-to-right label shows it right to left. Runs of Latin letters and digits keep their reading order.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    /// <summary>
    /// Fix splits the text at line feeds, sets aside a trailing carriage return per line, and sends
    /// each line through FixLine, which attaches marks to the letter before them, then Shape, which
    /// picks each letter's form from whether its neighbours join, then ToVisualOrder, which
    /// reverses the line while keeping Latin and number runs in reading order.
    /// </summary>
    public static class ArabicFixer
    {
        // Base letter -> first presentation form (isolated); then final, and for dual-joining letters initial, medial.
        private static readonly Dictionary<char, char> FirstForm = new Dictionary<char, char>
        {
            { '\u0621', '\uFE80' }, { '\u0622', '\uFE81' }, { '\u0623', '\uFE83' }, { '\u0624', '\uFE85' },
            { '\u0625', '\uFE87' }, { '\u0626', '\uFE89' }, { '\u0627', '\uFE8D' }, { '\u0628', '\uFE8F' },
            { '\u0629', '\uFE93' }, { '\u062A', '\uFE95' }, { '\u062B', '\uFE99' }, { '\u062C', '\uFE9D' },
            { '\u062D', '\uFEA1' }, { '\u062E', '\uFEA5' }, { '\u062F', '\uFEA9' }, { '\u0630', '\uFEAB' },
            { '\u0631', '\uFEAD' }, { '\u0632', '\uFEAF' }, { '\u0633', '\uFEB1' }, { '\u0634', '\uFEB5' },
            { '\u0635', '\uFEB9' }, { '\u0636', '\uFEBD' }, { '\u0637', '\uFEC1' }, { '\u0638', '\uFEC5' },
            { '\u0639', '\uFEC9' }, { '\u063A', '\uFECD' }, { '\u0641', '\uFED1' }, { '\u0642', '\uFED5' },
            { '\u0643', '\uFED9' }, { '\u0644', '\uFEDD' }, { '\u0645', '\uFEE1' }, { '\u0646', '\uFEE5' },
            { '\u0647', '\uFEE9' }, { '\u0648', '\uFEED' }, { '\u0649', '\uFEEF' }, { '\u064A', '\uFEF1' },
        };

        // Letters that join only to the letter before them (they have no initial or medial form).
        private const string RightJoining = "\u0622\u0623\u0624\u0625\u0627\u0629\u062F\u0630\u0631\u0632\u0648\u0649";

        private const char Hamza = '\u0621';
        private const char Tatweel = '\u0640';
        private const char Lam = '\u0644';

        // Alef variant -> isolated lam-alef ligature (the final form follows it).
        private static readonly Dictionary<char, char> LamAlef = new Dictionary<char, char>
        {
            { '\u0622', '\uFEF5' }, { '\u0623', '\uFEF7' }, { '\u0625', '\uFEF9' }, { '\u0627', '\uFEFB' },
        };

        private struct Unit
        {
            public char Glyph;
            public string Marks;
        }

        private enum Direction
        {
            Neutral,
            Left,
            Right,
            Number
        }

        public static string Fix(string str)
        {
            return Fix(str, false, true);
        }

        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            string[] lines = str.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                bool carriageReturn = line.EndsWith("\r");
                if (carriageReturn)
                {
                    line = line.Substring(0, line.Length - 1);
                }
                lines[i] = FixLine(line, showTashkeel, useHinduNumbers) + (carriageReturn ? "\r" : "");
            }
            return string.Join("\n", lines);
        }

        private static string FixLine(string line, bool showTashkeel, bool useHinduNumbers)
        {
            // Logical order: each base character with the marks that follow it.
            List<Unit> units = new List<Unit>();
            foreach (char raw in line)
            {
                char c = raw;
                if (useHinduNumbers && c >= '0' && c <= '9')
                {
                    c = (char)('\u0660' + (c - '0'));
                }
                if (IsTashkeel(c) && units.Count > 0)
                {
                    if (showTashkeel)
                    {
                        Unit last = units[units.Count - 1];
                        last.Marks += c;
                        units[units.Count - 1] = last;
                    }
                    continue;
                }
                if (IsTashkeel(c) && !showTashkeel)
                {
                    continue;
                }
                units.Add(new Unit { Glyph = c, Marks = "" });
            }

            List<Unit> shaped = Shape(units);
            return ToVisualOrder(shaped);
        }

        private static List<Unit> Shape(List<Unit> units)
        {
            List<Unit> shaped = new List<Unit>(units.Count);
            for (int i = 0; i < units.Count; i++)
            {
                char c = units[i].Glyph;
                bool joinsPrevious = i > 0 && JoinsForward(units[i - 1].Glyph) && JoinsBackward(c);
                char alefForm;
                if (c == Lam && i + 1 < units.Count && LamAlef.TryGetValue(units[i + 1].Glyph, out alefForm))
                {
                    shaped.Add(new Unit
                    {
                        Glyph = (char)(alefForm + (joinsPrevious ? 1 : 0)),
                        Marks = units[i].Marks + units[i + 1].Marks
                    });
                    i++;
                    continue;
                }
                char first;
                if (!FirstForm.TryGetValue(c, out first))
                {
                    shaped.Add(units[i]);
                    continue;
                }
                bool joinsNext = JoinsForward(c) && i + 1 < units.Count && JoinsBackward(units[i + 1].Glyph);
                int form;
                if (joinsPrevious && joinsNext)
                {
                    form = 3;
                }
                else if (joinsNext)
                {
                    form = 2;
                }
                else if (joinsPrevious)
                {
                    form = 1;
                }
                else
                {
                    form = 0;
                }
                shaped.Add(new Unit { Glyph = (char)(first + form), Marks = units[i].Marks });
            }
            return shaped;
        }

        // Reverses the line. A run of Latin letters (with the spaces and signs inside it) and a number (with single
        // separators inside it) keep their order; digits right after Latin text belong to that run.
        private static string ToVisualOrder(List<Unit> units)
        {
            int n = units.Count;
            Direction[] direction = new Direction[n];
            for (int i = 0; i < n; i++)
            {
                direction[i] = DirectionOf(units[i].Glyph);
            }
            Direction lastStrong = Direction.Right;
            for (int i = 0; i < n; i++)
            {
                if (direction[i] == Direction.Left || direction[i] == Direction.Right)
                {
                    lastStrong = direction[i];
                }
                else if (direction[i] == Direction.Number && lastStrong == Direction.Left && IsEuropeanDigit(units[i].Glyph))
                {
                    direction[i] = Direction.Left;
                }
            }
            for (int i = 1; i + 1 < n; i++)
            {
                if (direction[i] == Direction.Neutral && IsNumberSeparator(units[i].Glyph)
                    && direction[i - 1] == Direction.Number && direction[i + 1] == Direction.Number)
                {
                    direction[i] = Direction.Number;
                }
            }
            for (int i = 0; i < n; i++)
            {
                if (direction[i] != Direction.Neutral)
                {
                    continue;
                }
                int end = i;
                while (end < n && direction[end] == Direction.Neutral)
                {
                    end++;
                }
                bool leftBefore = i > 0 && direction[i - 1] == Direction.Left;
                bool leftAfter = end < n && direction[end] == Direction.Left;
                Direction resolved = leftBefore && leftAfter ? Direction.Left : Direction.Right;
                for (int k = i; k < end; k++)
                {
                    direction[k] = resolved;
                }
                i = end - 1;
            }

            StringBuilder result = new StringBuilder(n * 2);
            int index = n - 1;
            while (index >= 0)
            {
                if (direction[index] == Direction.Right)
                {
                    result.Append(Mirror(units[index].Glyph)).Append(units[index].Marks);
                    index--;
                    continue;
                }
                int start = index;
                while (start > 0 && direction[start - 1] == direction[index])
                {
                    start--;
                }
                for (int k = start; k <= index; k++)
                {
                    result.Append(units[k].Glyph).Append(units[k].Marks);
                }
                index = start - 1;
            }
            return result.ToString();
        }

        private static bool IsEuropeanDigit(char c)
        {
            return c >= '0' && c <= '9';
        }

        private static bool IsNumberSeparator(char c)
        {
            return c == '.' || c == ',' || c == ':' || c == '/' || c == '\u066B' || c == '\u066C';
        }

        private static bool IsTashkeel(char c)
        {
            return (c >= '\u064B' && c <= '\u065F') || c == '\u0670';
        }

        private static bool IsArabicLetter(char c)
        {
            return FirstForm.ContainsKey(c) || c == Tatweel;
        }

        // Whether the letter connects to the letter after it.
        private static bool JoinsForward(char c)
        {
            return c == Tatweel || (IsArabicLetter(c) && c != Hamza && RightJoining.IndexOf(c) < 0);
        }

        // Whether the letter connects to the letter before it.
        private static bool JoinsBackward(char c)
        {
            return IsArabicLetter(c) && c != Hamza;
        }

        private static Direction DirectionOf(char c)
        {
            if ((c >= '\u0660' && c <= '\u0669') || (c >= '\u06F0' && c <= '\u06F9') || (c >= '0' && c <= '9'))
            {
                return Direction.Number;
            }
            if ((c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFC'))
            {
                return Direction.Right;
            }
            if (char.IsLetter(c))
            {
                return Direction.Left;
            }
            return Direction.Neutral;
        }

        private static char Mirror(char c)
        {
            switch (c)
            {
                case '(': return ')';
                case ')': return '(';
                case '[': return ']';
                case ']': return '[';
                case '{': return '}';
                case '}': return '{';
                case '<': return '>';
                case '>': return '<';
                default: return c;
            }
        }
    }
}
