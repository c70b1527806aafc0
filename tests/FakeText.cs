/*
 * FakeText keeps one StringBuilder and every FakePoint made over it, and routes edits through
 * Insert and Delete so that tracked points shift with the text the way editor points do. FakePoint
 * implements EditPoint2 over a 0-based offset and reports the IDE's 1-based values
 * (AbsoluteCharOffset, Line, LineCharOffset) from it. Both FakePoint.FindPattern and the mocked
 * selection's FindPattern turn the editor's find syntax into a .NET pattern with ToRegex and then
 * run Regex. Line and word movement live on FakeText and are shared by points and the selection.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using EnvDTE;
using EnvDTE80;
using Moq;

namespace Tests
{
    /// <summary>
    /// A code document for the IDE's text objects: edit points and a selection over one buffer
    /// ("\n" line ends, 0-based offsets; the IDE's offsets are 1-based). As in the editor, the
    /// points move with the text that is inserted or deleted before them.
    /// </summary>
    internal class FakeText
    {
        /// <summary>
        /// Changing Text directly bypasses Insert and Delete, so tracked points are not moved.
        /// </summary>
        public readonly StringBuilder Text;
        /// <summary>
        /// Every FakePoint registers here from its constructor and is never removed, so edits shift
        /// all points ever made over this text.
        /// </summary>
        private readonly System.Collections.Generic.List<FakePoint> points = new System.Collections.Generic.List<FakePoint>();

        /// <summary>The code element every point lies in, as the code model tells it (get_CodeElement).</summary>
        public CodeElement Element;

        public FakeText(string text)
        {
            Text = new StringBuilder(text);
        }

        public override string ToString()
        {
            return Text.ToString();
        }

        public static int Offset(object point)
        {
            // Works for any TextPoint, mocks included, as long as its AbsoluteCharOffset is set;
            // for example an AbsoluteCharOffset of 1 gives offset 0.
            return ((TextPoint)point).AbsoluteCharOffset - 1;
        }

        internal int LineStart(int pos)
        {
            // The search starts before pos, so an offset sitting on a '\n' still belongs to the
            // line that the '\n' ends. For example, in "ab\ncd", pos 4 finds the '\n' at 2 and
            // gives 3. Offset 0 is answered directly rather than searching from -1.
            return pos == 0 ? 0 : ToString().LastIndexOf('\n', pos - 1) + 1;
        }

        internal int LineEnd(int pos)
        {
            int end = ToString().IndexOf('\n', pos);
            // Gives the offset of the '\n' that ends the line, or Text.Length on the last line, so
            // the result never includes the line break.
            return end < 0 ? Text.Length : end;
        }

        /// <summary>
        /// Keeps the column, moves down count lines (stopping on the last line) or up for a
        /// negative count (stopping on the first), then clamps to the target line's end. Example:
        /// in "abcd\nxy", pos 3 with count 1 gives start 5 and min(8, 7) = 7, the end of "xy".
        /// </summary>
        internal int MoveLines(int pos, int count)
        {
            int column = pos - LineStart(pos);
            int start = LineStart(pos);
            for (int i = 0; i < count && LineEnd(start) < Text.Length; i++)
                start = LineEnd(start) + 1;
            // Each step goes to the start of the line that holds the character just before the
            // current line start.
            for (int i = 0; i > count && start > 0; i--)
                start = LineStart(start - 1);
            return Math.Min(start + column, LineEnd(start));
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        /// <summary>The start of the next word; a line end is a stop of its own, as in the editor.</summary>
        internal int WordRight(int pos)
        {
            string text = ToString();
            // A '\n' is stepped over on its own. A run of word characters is skipped whole, and
            // any other non-blank character counts as one. After that, only spaces and tabs are
            // skipped, so a following line end stays a stop. Example: in "foo  bar", pos 0 gives
            // 5.
            if (pos < text.Length && text[pos] == '\n')
                pos++;
            else if (pos < text.Length && IsWordChar(text[pos]))
                while (pos < text.Length && IsWordChar(text[pos]))
                    pos++;
            else if (pos < text.Length && !char.IsWhiteSpace(text[pos]))
                pos++;
            while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t'))
                pos++;
            return pos;
        }

        internal int WordLeft(int pos)
        {
            string text = ToString();
            // Unlike WordRight, this skips every kind of white space backward, line ends included.
            // It then skips one run of word characters, or else a single other character. Example:
            // in "foo bar", pos 4 gives 0.
            while (pos > 0 && char.IsWhiteSpace(text[pos - 1]))
                pos--;
            if (pos > 0 && IsWordChar(text[pos - 1]))
                while (pos > 0 && IsWordChar(text[pos - 1]))
                    pos--;
            else if (pos > 0)
                pos--;
            return pos;
        }

        /// <summary>The editor's find syntax as a .NET pattern: :Zs blank, :Wh white space, {} tagged group, # and @ lazy repeats, &lt; &gt; word edges.</summary>
        internal static string ToRegex(string pattern)
        {
            StringBuilder regex = new StringBuilder();
            bool inClass = false;
            // Example: "<{[a-z]#}:Zs" becomes \b([a-z]+?)[ \t].
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                string rest = pattern.Substring(i);
                // An escaped character is copied together with its backslash, so it is never
                // translated.
                if (c == '\\' && i + 1 < pattern.Length)
                    regex.Append(c).Append(pattern[++i]);
                else if (rest.StartsWith(":Zs") || rest.StartsWith(":Wh"))
                {
                    // Inside a class the set goes in without brackets, so "[:Zs]" becomes "[ \t]"
                    // and not a nested class. The i += 2 and the loop's own step pass the three
                    // characters of the code.
                    string set = rest.StartsWith(":Zs") ? " \\t" : "\\s";
                    regex.Append(inClass ? set : "[" + set + "]");
                    i += 2;
                }
                else if (c == '[' || c == ']')
                {
                    // Between '[' and ']', characters are copied as they are, so braces, '#', '@'
                    // and angle brackets keep their regex meaning there.
                    inClass = c == '[';
                    regex.Append(c);
                }
                else if (inClass)
                    regex.Append(c);
                else if (c == '{' || c == '}')
                    regex.Append(c == '{' ? '(' : ')');
                else if (c == '#' || c == '@')
                    regex.Append(c == '#' ? "+?" : "*?");
                else if (c == '<' || c == '>')
                    regex.Append("\\b");
                else
                    regex.Append(c);
            }
            return regex.ToString();
        }

        internal string Between(int a, int b)
        {
            // Order-free: Between(5, 2) gives the three characters from offset 2.
            return ToString().Substring(Math.Min(a, b), Math.Abs(b - a));
        }

        public EditPoint2 Point(int offset)
        {
            // Every call creates a new point that this text tracks.
            return new FakePoint(this, offset);
        }

        internal void Track(FakePoint point)
        {
            points.Add(point);
        }

        /// <summary>Inserts at the offset; the other points behind it move along.</summary>
        internal void Insert(int at, string s, FakePoint by)
        {
            // Only points strictly behind the offset move, and the inserting point is left for its
            // caller to move. Example: with points at 3 and 5, inserting "xy" at 3 leaves 3 in
            // place and moves 5 to 7.
            Text.Insert(at, s);
            foreach (FakePoint point in points)
                if (point != by && point.Pos > at)
                    point.Pos += s.Length;
        }

        /// <summary>Deletes the range; points in it go to its start, those behind it move back.</summary>
        internal void Delete(int start, int end)
        {
            Text.Remove(start, end - start);
            foreach (FakePoint point in points)
                point.Pos = point.Pos > end ? point.Pos - (end - start) : Math.Min(point.Pos, start);
        }

        public EditPoint2 End
        {
            get { return Point(Text.Length); }
        }

        /// <summary>
        /// A selection whose FindPattern knows the parts of the IDE's find syntax the package
        /// uses: ":Wh" white space, "[:Zs]" a blank, "&lt;" a word start.
        /// </summary>
        public TextSelection Selection()
        {
            // Anchor and active are 0-based offsets that the FakeText does not track, so edits
            // through points do not move the selection. Every callback below shares these two
            // cells.
            int[] anchor = { 0 };
            int[] active = { 0 };
            Mock<TextSelection> sel = new Mock<TextSelection>();
            sel.Setup(s => s.StartOfDocument(It.IsAny<bool>())).Callback(() => anchor[0] = active[0] = 0);
            sel.SetupGet(s => s.BottomPoint).Returns(() =>
            {
                // The later of the two ends. DisplayColumn is copied from LineCharOffset, so a tab
                // counts as one column.
                EditPoint2 bottom = Point(Math.Max(anchor[0], active[0]));
                Mock<VirtualPoint> point = new Mock<VirtualPoint>();
                point.SetupGet(p => p.Line).Returns(bottom.Line);
                point.SetupGet(p => p.DisplayColumn).Returns(bottom.LineCharOffset);
                return point.Object;
            });
            sel.Setup(s => s.MoveTo(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<bool>())).Callback((int line, int column, bool extend) =>
            {
                // Line and column are 1-based. The column is added to the line start without
                // clamping, so a column past the line end runs into the next line. Example:
                // MoveTo(2, 3) on "ab\ncd" gives offset 3 + 3 - 1 = 5.
                EditPoint2 point = Point(0);
                point.LineDown(line - 1);
                active[0] = Offset(point) + column - 1;
                if (!extend)
                    anchor[0] = active[0];
            });
            sel.SetupGet(s => s.Text).Returns(() => Between(anchor[0], active[0]));
            sel.Setup(s => s.StartOfLine(It.IsAny<vsStartOfLineOptions>(), It.IsAny<bool>())).Callback((vsStartOfLineOptions o, bool extend) =>
            {
                // The option is ignored: the selection always goes to column 1, never to the first
                // non-blank character.
                active[0] = LineStart(active[0]);
                if (!extend)
                    anchor[0] = active[0];
            });
            sel.Setup(s => s.EndOfLine(It.IsAny<bool>())).Callback((bool extend) =>
            {
                active[0] = LineEnd(active[0]);
                if (!extend)
                    anchor[0] = active[0];
            });
            sel.Setup(s => s.MoveToAbsoluteOffset(It.IsAny<int>(), It.IsAny<bool>())).Callback((int offset, bool extend) =>
            {
                // Converts the IDE's 1-based offset to this buffer's 0-based one.
                active[0] = offset - 1;
                if (!extend)
                    anchor[0] = active[0];
            });
            // Moq compares ref arguments with this value, so the setup answers only calls that
            // pass null ranges. Tagged ranges are never filled in, and the find options are
            // ignored.
            TextRanges ranges = null;
            sel.Setup(s => s.FindPattern(It.IsAny<string>(), It.IsAny<int>(), ref ranges)).Returns((string pattern, int options, TextRanges r) =>
            {
                // The search starts at the bottom of the selection, so repeated calls step through
                // the matches. A zero-length match leaves the bottom in place, so the next call
                // finds it again.
                System.Text.RegularExpressions.Match m = new Regex(ToRegex(pattern)).Match(ToString(), Math.Max(anchor[0], active[0]));
                if (!m.Success)
                    return false;
                anchor[0] = m.Index;
                active[0] = m.Index + m.Length;
                return true;
            });
            return sel.Object;
        }
    }

    /// <summary>An edit point of a FakeText; one class serves every view (TextPoint, EditPoint, EditPoint2).</summary>
    internal class FakePoint : EditPoint2
    {
        private readonly FakeText text;
        private int pos;

        public FakePoint(FakeText text, int pos)
        {
            this.text = text;
            this.pos = pos;
            // Registering here is what lets Insert and Delete on the text move this point.
            text.Track(this);
        }

        internal int Pos
        {
            get { return pos; }
            set { pos = value; }
        }

        public bool EqualTo(TextPoint Point) { return pos == FakeText.Offset(Point); }
        public bool LessThan(TextPoint Point) { return pos < FakeText.Offset(Point); }
        public bool GreaterThan(TextPoint Point) { return pos > FakeText.Offset(Point); }
        public bool TryToShow(vsPaneShowHow How, object PointOrCount) { throw new NotImplementedException(); }
        /// <summary>
        /// Every point gives the text's one Element, whatever the scope or position.
        /// </summary>
        public CodeElement get_CodeElement(vsCMElement Scope) { return text.Element; }
        /// <summary>
        /// The copy is a separate tracked point at the same offset; moving one does not move the
        /// other.
        /// </summary>
        public EditPoint CreateEditPoint() { return new FakePoint(text, pos); }
        public void CharLeft(int Count) { pos = Math.Max(0, pos - Count); }
        public void CharRight(int Count) { pos = Math.Min(text.Text.Length, pos + Count); }
        public void EndOfLine() { pos = text.LineEnd(pos); }
        public void StartOfLine() { pos = text.LineStart(pos); }
        public void EndOfDocument() { pos = text.Text.Length; }
        public void StartOfDocument() { pos = 0; }
        public void WordLeft(int Count) { for (int i = 0; i < Count; i++) pos = text.WordLeft(pos); }
        public void WordRight(int Count) { for (int i = 0; i < Count; i++) pos = text.WordRight(pos); }
        public void LineUp(int Count) { pos = text.MoveLines(pos, -Count); }
        public void LineDown(int Count) { pos = text.MoveLines(pos, Count); }
        public void MoveToPoint(TextPoint Point) { pos = FakeText.Offset(Point); }
        public void MoveToLineAndOffset(int Line, int Offset) { throw new NotImplementedException(); }
        public void MoveToAbsoluteOffset(int Offset) { throw new NotImplementedException(); }
        public void SetBookmark() { throw new NotImplementedException(); }
        public void ClearBookmark() { throw new NotImplementedException(); }
        public bool NextBookmark() { throw new NotImplementedException(); }
        public bool PreviousBookmark() { throw new NotImplementedException(); }
        public void PadToColumn(int Column) { throw new NotImplementedException(); }
        /// <summary>
        /// FakeText.Insert skips this point, which then steps past the new text, so it ends up
        /// after what it inserted.
        /// </summary>
        public void Insert(string Text) { text.Insert(pos, Text, this); pos += Text.Length; }
        public void InsertFromFile(string File) { throw new NotImplementedException(); }
        /// <summary>
        /// A count is clamped to the end of the text; a point argument may lie on either side.
        /// </summary>
        public string GetText(object PointOrCount) { return PointOrCount is int ? text.Between(pos, Math.Min(text.Text.Length, pos + (int)PointOrCount)) : text.Between(pos, FakeText.Offset(PointOrCount)); }
        public string GetLines(int Start, int ExclusiveEnd) { throw new NotImplementedException(); }
        public void Copy(object PointOrCount, bool Append) { throw new NotImplementedException(); }
        public void Cut(object PointOrCount, bool Append) { throw new NotImplementedException(); }
        /// <summary>
        /// The range may lie on either side of this point, and afterwards this point sits at the
        /// range start. A count running past the end of the text makes StringBuilder.Remove throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void Delete(object PointOrCount) { int end = PointOrCount is int ? pos + (int)PointOrCount : FakeText.Offset(PointOrCount); text.Delete(Math.Min(pos, end), Math.Max(pos, end)); }
        public void Paste() { throw new NotImplementedException(); }
        public bool ReadOnly(object PointOrCount) { throw new NotImplementedException(); }
        /// <summary>
        /// Searches forward from this point, moves it to the match start, and returns a new tracked
        /// point at the match end. The options and Tags are ignored.
        /// </summary>
        public bool FindPattern(string Pattern, int vsFindOptionsValue, ref EditPoint EndPoint, ref TextRanges Tags) { System.Text.RegularExpressions.Match m = new Regex(FakeText.ToRegex(Pattern)).Match(text.ToString(), pos); if (!m.Success) return false; pos = m.Index; EndPoint = new FakePoint(text, m.Index + m.Length); return true; }
        public bool ReplacePattern(TextPoint Point, string Pattern, string Replace, int vsFindOptionsValue, ref TextRanges Tags) { throw new NotImplementedException(); }
        public void Indent(TextPoint Point, int Count) { throw new NotImplementedException(); }
        public void Unindent(TextPoint Point, int Count) { throw new NotImplementedException(); }
        /// <summary>
        /// Does nothing, so text inserted by the code under test keeps its layout exactly.
        /// </summary>
        public void SmartFormat(TextPoint Point) { }
        public void OutlineSection(object PointOrCount) { throw new NotImplementedException(); }
        /// <summary>
        /// After Delete this point is at the range start, so Insert puts the new text where the old
        /// text was. Flags are ignored.
        /// </summary>
        public void ReplaceText(object PointOrCount, string Text, int Flags) { Delete(PointOrCount); Insert(Text); }
        public void ChangeCase(object PointOrCount, vsCaseOptions How) { throw new NotImplementedException(); }
        public void DeleteWhitespace(vsWhitespaceOptions Direction) { throw new NotImplementedException(); }
        /// <summary>
        /// Inserts "\n" only, to match the buffer's line ends.
        /// </summary>
        public void InsertNewLine(int Count) { Insert(new string('\n', Count)); }
        public DTE DTE { get { throw new NotImplementedException(); } }
        public TextDocument Parent { get { throw new NotImplementedException(); } }
        public int Line { get { return text.Between(0, pos).Split('\n').Length; } }
        public int LineCharOffset { get { return pos - text.LineStart(pos) + 1; } }
        /// <summary>
        /// The inverse of FakeText.Offset.
        /// </summary>
        public int AbsoluteCharOffset { get { return pos + 1; } }
        public int DisplayColumn { get { throw new NotImplementedException(); } }
        public bool AtEndOfDocument { get { return pos >= text.Text.Length; } }
        public bool AtStartOfDocument { get { throw new NotImplementedException(); } }
        public bool AtEndOfLine { get { return pos == text.LineEnd(pos); } }
        public bool AtStartOfLine { get { return pos == text.LineStart(pos); } }
        /// <summary>
        /// Excludes the '\n' that ends the line.
        /// </summary>
        public int LineLength { get { return text.LineEnd(pos) - text.LineStart(pos); } }
    }
}
