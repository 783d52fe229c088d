// Stand-in for Android.Text: the editable text with its spans and selection, moved by every edit as Android
// moves them, and the types around it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 0x1,
        MaskClass = 0xf,
        TextVariationVisiblePassword = 0x90,
        MaskVariation = 0xff0,
        TextFlagMultiLine = 0x20000,
        TextFlagNoSuggestions = 0x80000,
        MaskFlags = 0xfff000
    }

    public enum SpanTypes
    {
        ExclusiveExclusive = 33
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public interface ISpanned : ICharSequence
    {
    }

    public interface IInputFilter
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public class TextPaint : Paint
    {
    }

    /// <summary>
    /// A text with spans, every one exclusive at both ends, and a selection, -1 when there is none.
    /// </summary>
    public class SpannableStringBuilder : Java.Lang.Object, ISpanned
    {
        private class Span
        {
            public object What;
            public int Start, End;
        }

        private readonly List<Span> spans = new List<Span>();
        private readonly Action<int, int, int> edited;
        private string text;

        internal int SelStart = -1, SelEnd = -1;

        internal SpannableStringBuilder(string text, Action<int, int, int> edited)
        {
            this.text = text;
            this.edited = edited;
        }

        public int Length() => text.Length;

        public string SubSequence(int start, int end)
        {
            CheckRange(start, end);
            return text.Substring(start, end - start);
        }

        public override string ToString() => text;

        public SpannableStringBuilder Insert(int where, string tb) => Replace(where, where, tb);

        public SpannableStringBuilder Append(string tb) => Replace(text.Length, text.Length, tb);

        public SpannableStringBuilder Delete(int st, int en) => Replace(st, en, string.Empty);

        public void Clear() => Replace(0, text.Length, string.Empty);

        /// <summary>
        /// Puts tb in place of st to en, moves the selection and the spans, then tells the text view.
        /// </summary>
        public SpannableStringBuilder Replace(int st, int en, string tb)
        {
            CheckRange(st, en);
            if (st == en && tb.Length == 0)
                return this;

            text = text.Substring(0, st) + tb + text.Substring(en);
            SelStart = MovePoint(SelStart, st, en, tb.Length);
            SelEnd = MovePoint(SelEnd, st, en, tb.Length);
            foreach (var span in spans)
            {
                span.Start = MovePoint(span.Start, st, en, tb.Length);
                span.End = MoveMark(span.End, st, en, tb.Length);
            }
            //an exclusive span whose text is gone goes too
            spans.RemoveAll(span => span.Start >= span.End);

            edited?.Invoke(st, en - st, tb.Length);
            return this;
        }

        public void SetSpan(object what, int start, int end, SpanTypes flags)
        {
            CheckRange(start, end);
            spans.Add(new Span { What = what, Start = start, End = end });
        }

        public void ClearSpans() => spans.Clear();

        /// <summary>
        /// The spans over any of start to end, in the order they were set.
        /// </summary>
        public object[] GetSpans(int start, int end) =>
            spans.Where(span => span.Start < end && span.End > start).Select(span => span.What).ToArray();

        private void CheckRange(int start, int end)
        {
            if (start < 0 || end < start || end > text.Length)
                throw new IndexOutOfBoundsException($"{start} .. {end} is out of 0 .. {text.Length}");
        }

        //a point goes after text put in where it stands, but stays at the start of a replaced range
        private static int MovePoint(int p, int st, int en, int length)
        {
            if (p < st)
                return p;
            if (p > en)
                return p + length - (en - st);
            return p == st && en > st ? st : st + length;
        }

        //a mark stays before text put in where it stands
        private static int MoveMark(int p, int st, int en, int length) => p <= st ? p : MovePoint(p, st, en, length);
    }
}

namespace Android.Text.Style
{
    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color;
        }

        public Color ForegroundColor { get; }
    }

    public class BackgroundColorSpan : Java.Lang.Object
    {
        public BackgroundColorSpan(Color color)
        {
            BackgroundColor = color;
        }

        public Color BackgroundColor { get; }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new ScrollingMovementMethod();
    }
}
