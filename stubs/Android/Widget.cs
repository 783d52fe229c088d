// Stand-in for Android.Widget.TextView, AndroidX's AppCompatEditText and Android.Views.InputMethods: an edit
// text that keys and the soft keyboard's input connection type into, and the keyboard service.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using Math = System.Math;

namespace Android.Widget
{
    public class TextView : View
    {
        public enum BufferType
        {
            Spannable,
            Editable
        }

        //the name that Android's TextView gives it, which reflection looks for below Android Q
        private int mCursorDrawableRes;

        //the selection that OnSelectionChanged was last told
        private int toldStart = -1, toldEnd = -1;

        public TextView(Context context) : base(context)
        {
            SetText(string.Empty, BufferType.Editable);
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            SetText(string.Empty, BufferType.Editable);
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public SpannableStringBuilder EditableText { get; private set; }

        public string Text => EditableText.ToString();

        public InputTypes InputType { get; set; }

        public Typeface Typeface { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public ActionMode.ICallback CustomInsertionActionModeCallback { get; set; }

        public TextPaint Paint { get; } = new TextPaint();

        //lines are not wrapped
        public int LineCount => Text.Count(c => c == '\n') + 1;

        public virtual int SelectionStart => EditableText.SelStart;

        public virtual int SelectionEnd => EditableText.SelEnd;

        public int Length() => EditableText.Length();

        /// <summary>
        /// A new text, with no selection.
        /// </summary>
        public void SetText(string text, BufferType type)
        {
            EditableText = new SpannableStringBuilder(text, (start, before, after) =>
            {
                TextChanged?.Invoke(this, new TextChangedEventArgs(Text, start, before, after));
                TellSelection();
            });
        }

        public virtual void SetSelection(int start, int stop)
        {
            if (Math.Min(start, stop) < 0 || Math.Max(start, stop) > Length())
                throw new IndexOutOfBoundsException($"setSelection {start}, {stop} is out of 0 .. {Length()}");
            EditableText.SelStart = start;
            EditableText.SelEnd = stop;
            TellSelection();
        }

        public virtual void SetSelection(int index) => SetSelection(index, index);

        protected virtual void OnSelectionChanged(int selStart, int selEnd)
        {
        }

        public virtual void SetTextCursorDrawable(int textCursorDrawable) => mCursorDrawableRes = textCursorDrawable;

        /// <summary>
        /// The unit is ignored and the size goes to the paint as given; Android's SetTextSize first
        /// converts it from that unit, such as sp or dp, into pixels.
        /// </summary>
        public virtual void SetTextSize(ComplexUnitType unit, float size) => Paint.TextSize = size;

        /// <summary>
        /// Width and Height take the pixels at once here, while Android's SetWidth and SetHeight
        /// only fix the view's minimum and maximum size, and the view gets that size at its next
        /// layout.
        /// </summary>
        public void SetWidth(int pixels) => Width = pixels;

        public void SetHeight(int pixels) => Height = pixels;

        //nothing is drawn here, so the cursor, the line mode and selection handles change nothing
        public void SetCursorVisible(bool visible)
        {
        }

        public void SetSingleLine(bool singleLine)
        {
        }

        public void SetTextIsSelectable(bool selectable)
        {
        }

        /// <summary>
        /// While the text takes input, a key down types its char in place of the selection, Del deletes the
        /// selection or the char before the cursor.
        /// </summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (e.Action != KeyEventActions.Down || InputType == InputTypes.Null)
                return false;

            int start = Math.Max(0, Math.Min(EditableText.SelStart, EditableText.SelEnd));
            int end = Math.Max(0, Math.Max(EditableText.SelStart, EditableText.SelEnd));
            if (e.KeyCode == Keycode.Del)
            {
                EditableText.Delete(start == end ? Math.Max(0, start - 1) : start, end);
                return true;
            }

            var c = e.GetUnicodeChar(e.MetaState);
            if (c == 0)
                return false;
            EditableText.Replace(start, end, ((char)c).ToString());
            return true;
        }

        /// <summary>
        /// The soft keyboard's way into the text, while it takes input.
        /// </summary>
        public virtual IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
        {
            if (InputType == InputTypes.Null)
                return null;
            outAttrs.InputType = InputType;
            return new EditableInputConnection(EditableText);
        }

        private void TellSelection()
        {
            int start = EditableText.SelStart, end = EditableText.SelEnd;
            if (start == toldStart && end == toldEnd)
                return;
            toldStart = start;
            toldEnd = end;
            OnSelectionChanged(start, end);
        }
    }

    internal class EditableInputConnection : Java.Lang.Object, IInputConnection
    {
        private readonly SpannableStringBuilder text;

        public EditableInputConnection(SpannableStringBuilder text)
        {
            this.text = text;
        }

        //the text takes the selection's place, and the cursor goes after it
        public bool CommitText(string text, int newCursorPosition)
        {
            // newCursorPosition is ignored, so the cursor always ends right after the text;
            // Android does that only for 1 and puts the cursor elsewhere for other values.
            this.text.Replace(Math.Max(0, this.text.SelStart), Math.Max(0, this.text.SelEnd), text);
            return true;
        }

        //after the selection first, so that its start stays where it is
        public bool DeleteSurroundingText(int beforeLength, int afterLength)
        {
            int start = Math.Max(0, text.SelStart), end = Math.Max(0, text.SelEnd);
            text.Delete(end, Math.Min(text.Length(), end + afterLength));
            text.Delete(Math.Max(0, start - beforeLength), start);
            return true;
        }

        /// <summary>
        /// Only SelectionStart is filled; Android's ExtractedText also carries the text, the
        /// selection end and offsets.
        /// </summary>
        public ExtractedText GetExtractedText(ExtractedTextRequest request, GetTextFlags flags) =>
            new ExtractedText { SelectionStart = text.SelStart };
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatEditText : TextView
    {
        public AppCompatEditText(Context context) : base(context)
        {
        }

        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context)
        {
        }

        protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ImeFlags
    {
        NoExtractUi = 0x10000000,
        NoAccessoryAction = 0x20000000,
        NoEnterAction = 0x40000000
    }

    public enum GetTextFlags
    {
        None = 0
    }

    public enum ShowFlags
    {
        Forced = 2
    }

    public enum HideSoftInputFlags
    {
        None = 0
    }

    public class EditorInfo : Java.Lang.Object
    {
        public InputTypes InputType { get; set; }

        public ImeFlags ImeOptions { get; set; }
    }

    public class ExtractedTextRequest : Java.Lang.Object
    {
    }

    public class ExtractedText : Java.Lang.Object
    {
        public int SelectionStart;
    }

    public interface IInputConnection
    {
        bool CommitText(string text, int newCursorPosition);

        bool DeleteSurroundingText(int beforeLength, int afterLength);

        ExtractedText GetExtractedText(ExtractedTextRequest request, GetTextFlags flags);
    }

    public class InputConnectionWrapper : Java.Lang.Object, IInputConnection
    {
        private readonly IInputConnection target;

        public InputConnectionWrapper(IInputConnection target, bool mutable)
        {
            this.target = target;
        }

        protected InputConnectionWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual bool CommitText(string text, int newCursorPosition) => target.CommitText(text, newCursorPosition);

        public virtual bool DeleteSurroundingText(int beforeLength, int afterLength) => target.DeleteSurroundingText(beforeLength, afterLength);

        public virtual ExtractedText GetExtractedText(ExtractedTextRequest request, GetTextFlags flags) => target.GetExtractedText(request, flags);
    }

    /// <summary>
    /// The soft keyboard: the one thing kept of it is whether it shows.
    /// </summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsKeyboardShown { get; private set; }

        /// <summary>
        /// Shows the keyboard whatever the view and flags, and always returns true; Android's
        /// ShowSoftInput returns false when the view is not the one the input method is serving.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags) => IsKeyboardShown = true;

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShown = IsKeyboardShown;
            IsKeyboardShown = false;
            return wasShown;
        }
    }
}
