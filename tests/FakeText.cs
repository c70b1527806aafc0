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
    /// ("\n" line ends, 0-based offsets; the IDE's offsets are 1-based).
    /// </summary>
    internal class FakeText
    {
        public readonly StringBuilder Text;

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
            return ((TextPoint)point).AbsoluteCharOffset - 1;
        }

        private int LineStart(int pos)
        {
            return pos == 0 ? 0 : ToString().LastIndexOf('\n', pos - 1) + 1;
        }

        private int LineEnd(int pos)
        {
            int end = ToString().IndexOf('\n', pos);
            return end < 0 ? Text.Length : end;
        }

        private int MoveLines(int pos, int count)
        {
            int column = pos - LineStart(pos);
            int start = LineStart(pos);
            for (int i = 0; i < count && LineEnd(start) < Text.Length; i++)
                start = LineEnd(start) + 1;
            for (int i = 0; i > count && start > 0; i--)
                start = LineStart(start - 1);
            return Math.Min(start + column, LineEnd(start));
        }

        private string Between(int a, int b)
        {
            return ToString().Substring(Math.Min(a, b), Math.Abs(b - a));
        }

        public EditPoint2 Point(int offset)
        {
            int[] pos = { offset };
            Mock<EditPoint2> point = new Mock<EditPoint2>();
            point.SetupGet(p => p.AbsoluteCharOffset).Returns(() => pos[0] + 1);
            point.SetupGet(p => p.Line).Returns(() => ToString().Substring(0, pos[0]).Split('\n').Length);
            point.SetupGet(p => p.LineCharOffset).Returns(() => pos[0] - LineStart(pos[0]) + 1);
            point.SetupGet(p => p.LineLength).Returns(() => LineEnd(pos[0]) - LineStart(pos[0]));
            point.SetupGet(p => p.AtEndOfDocument).Returns(() => pos[0] >= Text.Length);
            point.Setup(p => p.CreateEditPoint()).Returns(() => Point(pos[0]));
            point.Setup(p => p.LessThan(It.IsAny<TextPoint>())).Returns((TextPoint other) => pos[0] < Offset(other));
            point.Setup(p => p.GreaterThan(It.IsAny<TextPoint>())).Returns((TextPoint other) => pos[0] > Offset(other));
            point.Setup(p => p.EqualTo(It.IsAny<TextPoint>())).Returns((TextPoint other) => pos[0] == Offset(other));
            point.Setup(p => p.StartOfLine()).Callback(() => pos[0] = LineStart(pos[0]));
            point.Setup(p => p.EndOfLine()).Callback(() => pos[0] = LineEnd(pos[0]));
            point.Setup(p => p.LineDown(It.IsAny<int>())).Callback((int n) => pos[0] = MoveLines(pos[0], n));
            point.Setup(p => p.LineUp(It.IsAny<int>())).Callback((int n) => pos[0] = MoveLines(pos[0], -n));
            point.Setup(p => p.CharLeft(It.IsAny<int>())).Callback((int n) => pos[0] = Math.Max(0, pos[0] - n));
            point.Setup(p => p.CharRight(It.IsAny<int>())).Callback((int n) => pos[0] = Math.Min(Text.Length, pos[0] + n));
            point.Setup(p => p.MoveToPoint(It.IsAny<TextPoint>())).Callback((TextPoint other) => pos[0] = Offset(other));
            point.Setup(p => p.GetText(It.IsAny<object>())).Returns((object to) =>
                to is int ? Between(pos[0], Math.Min(Text.Length, pos[0] + (int)to)) : Between(pos[0], Offset(to)));
            point.Setup(p => p.Insert(It.IsAny<string>())).Callback((string s) =>
            {
                Text.Insert(pos[0], s);
                pos[0] += s.Length;
            });
            point.Setup(p => p.InsertNewLine(It.IsAny<int>())).Callback((int n) =>
            {
                for (int i = 0; i < n; i++)
                    Text.Insert(pos[0]++, "\n");
            });
            point.Setup(p => p.Delete(It.IsAny<object>())).Callback((object to) =>
            {
                int end = to is int ? pos[0] + (int)to : Offset(to);
                Text.Remove(Math.Min(pos[0], end), Math.Abs(end - pos[0]));
                pos[0] = Math.Min(pos[0], end);
            });
            return point.Object;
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
            int[] anchor = { 0 };
            int[] active = { 0 };
            Mock<TextSelection> sel = new Mock<TextSelection>();
            sel.Setup(s => s.StartOfDocument(It.IsAny<bool>())).Callback(() => anchor[0] = active[0] = 0);
            sel.SetupGet(s => s.BottomPoint).Returns(() =>
            {
                EditPoint2 bottom = Point(Math.Max(anchor[0], active[0]));
                Mock<VirtualPoint> point = new Mock<VirtualPoint>();
                point.SetupGet(p => p.Line).Returns(bottom.Line);
                point.SetupGet(p => p.DisplayColumn).Returns(bottom.LineCharOffset);
                return point.Object;
            });
            sel.Setup(s => s.MoveTo(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<bool>())).Callback((int line, int column, bool extend) =>
            {
                EditPoint2 point = Point(0);
                point.LineDown(line - 1);
                active[0] = Offset(point) + column - 1;
                if (!extend)
                    anchor[0] = active[0];
            });
            sel.SetupGet(s => s.Text).Returns(() => Between(anchor[0], active[0]));
            sel.Setup(s => s.StartOfLine(It.IsAny<vsStartOfLineOptions>(), It.IsAny<bool>())).Callback((vsStartOfLineOptions o, bool extend) =>
            {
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
                active[0] = offset - 1;
                if (!extend)
                    anchor[0] = active[0];
            });
            TextRanges ranges = null;
            sel.Setup(s => s.FindPattern(It.IsAny<string>(), It.IsAny<int>(), ref ranges)).Returns((string pattern, int options, TextRanges r) =>
            {
                string regex = pattern.Replace(":Wh", @"\s").Replace("[:Zs]", "[ \t]").Replace("<", @"\b");
                System.Text.RegularExpressions.Match m = new Regex(regex).Match(ToString(), Math.Max(anchor[0], active[0]));
                if (!m.Success)
                    return false;
                anchor[0] = m.Index;
                active[0] = m.Index + m.Length;
                return true;
            });
            return sel.Object;
        }
    }
}
