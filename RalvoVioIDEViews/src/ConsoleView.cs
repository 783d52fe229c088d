using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using RalvoVio.Common;
using Console = System.Console;
using String = System.String;
using Rect = Android.Graphics.Rect;
using AndroidX.AppCompat.Widget;
using static Xamarin.Essentials.MainThread;
using Java.Lang.Reflect;
using Java.Lang;
using Field = Java.Lang.Reflect.Field;
using Exception = System.Exception;
using Android.Runtime;

namespace RalvoVio.IDE.Views
{
    public class ConsoleView : AndroidX.AppCompat.Widget.AppCompatEditText
    {
        /// <summary>
        /// The foreground color of the console.
        /// </summary>
        public Color ForegroundColor { get; set; } = Color.White;
        /// <summary>
        /// The background color of the console.
        /// </summary>
        public Color BackgroundColor { get; set; } = Color.Transparent;

        public ConsoleView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ConsoleView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        protected ConsoleView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public ConsoleView(Context? context) : base(context)
        {
            Initialize();
        }

        private void Initialize()
        {
            try
            {
                Enabled = true;
                FocusedByDefault = false;

                //set custom cursor drawable
                SetTextCursorDrawable(Resource.Drawable.color_cursor);

                SetCursorVisible(true);

                //first set neutral mode
                IsEditable = false;

                SetText(string.Empty, Android.Widget.TextView.BufferType.Spannable);

                SetSingleLine(false);
            }
            catch { }

            //enable vertical scrolling in the textview
            VerticalScrollBarEnabled = true;

            //disable share button in selected menu
            CustomInsertionActionModeCallback = new CustomActionModeCallback();

            MovementMethod = ScrollingMovementMethod.Instance;

            InitFont();

            TextChanged += ConsoleView_TextChanged;

            Click += ConsoleView_Click;
        }

        private void ConsoleView_Click(object? sender, EventArgs e)
        {
            if (InputType != InputTypes.Null)
            {
                Focus();
                KeyboardUtils.ShowKeyboard(Context, this, ShowFlags.Forced);
            }
        }

        /// <summary>
        /// Only growth of the text during a read is handled; deletions never complete a read.
        /// </summary>
        private void ConsoleView_TextChanged(object? sender, TextChangedEventArgs e)
        {
            if (IsReading && e.BeforeCount < e.AfterCount)
            {
                char writtenChar = e.Text.ElementAt(e.Start);
                // In line mode only a typed newline ends the read, taking the text from
                // ReadingStartIndex to the cursor.
                if (readLineMode)
                {
                    if (writtenChar == '\n')
                    {
                        readLineResult =
                            Text.Substring(ReadingStartIndex, (CursorPosition) - (ReadingStartIndex));

                        readingMre.Set();
                    }
                }
                else
                {
                    //intercepted read
                    readResult = writtenChar;

                    //dont let the text change in case of intercepting
                    if (interceptKey)
                    {
                        // The removal is posted because the Editable should not be changed inside
                        // its own change callback.
                        Post(() =>
                        {
                            //delete the written char after the read is intercepted
                            EditableText.Delete(ReadingStartIndex, ReadingStartIndex + 1);
                        });

                        readingMre.Set();
                    }
                    else
                    {
                        //non intercepted read
                        readingMre.Set();
                        return;
                    }
                }
            }
        }

        private void InitFont()
        {
            Typeface = MonospaceTypeface;
        }

        /// <summary>
        /// Makes the console focusable, shows the cursor and requests the focus.
        /// </summary>
        /// <returns></returns>
        public bool Focus()
        {
            Focusable = FocusableInTouchMode = true;
            SetCursorVisible(true);
            return RequestFocus();
        }

        /// <summary>
        /// Below Android Q there is no public setter, so the private TextView field is set by
        /// reflection; failures are ignored and the default cursor stays.
        /// </summary>
        public override void SetTextCursorDrawable(int textCursorDrawable)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                base.SetTextCursorDrawable(textCursorDrawable);
                return;
            }
            try
            {
                //older versions only allow setting the cursor drawable through reflection
                Field cursorField = Class.FromType(typeof(Android.Widget.TextView)).GetDeclaredField("mCursorDrawableRes");
                cursorField.Accessible = true;
                cursorField.Set(this, textCursorDrawable);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// ManualResetEventSlim for waiting for async writes to the console.
        /// </summary>
        internal System.Threading.ManualResetEventSlim mre = new System.Threading.ManualResetEventSlim(false);

        private int lastSelectionStart;
        private int lastSelectionEnd;
        private bool ignoreSelectionChange;

        private int writesSinceLastForcedWait;

        internal bool interceptKey;

        internal bool readLineMode;

        //ending control
        internal int readResult;
        internal string? readLineResult;

        private bool? _isEditable;

        internal event EventHandler? ReadingStarted;

        /// <summary>
        /// Set the console to editable or non editable.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                if (!_isEditable.HasValue)
                    _isEditable = InputType != InputTypes.Null;
                return _isEditable.Value;
            }
            set
            {
                _isEditable = value;
                if (value == false)
                {
                    Post(() =>
                    {
                        //focus properties
                        Focusable = true;
                        FocusableInTouchMode = true;

                        //input filter to ban any letter, or at least mess with the IME a bit

                        try { InputType = Android.Text.InputTypes.Null; } catch (Exception) { }

                        //clear old format
                        SetTextIsSelectable(false);
                        // Toggling selectable off and on resets the earlier selection state.
                        SetTextIsSelectable(true);

                        //make sure its not singleline
                        SetSingleLine(false);

                        //set cursor drawable
                        SetTextCursorDrawable(Resource.Drawable.color_cursor);

                        //make sure focus is ok and request it
                        Focusable = true;
                        FocusableInTouchMode = true;
                        SetCursorVisible(false);
                        SetCursorVisible(true);

                        //show paste and cut buttons
                        ((CustomActionModeCallback)CustomInsertionActionModeCallback).ShouldShowPasteAndCut = true;

                        //first init the font again
                        Post(InitFont);
                    });
                }
                else
                {
                    Post(() =>
                    {
                        //focus properties
                        Focusable = true;
                        FocusableInTouchMode = true;

                        //prepare flags for multiline text editing without suggestions
                        try { InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagMultiLine | Android.Text.InputTypes.TextFlagNoSuggestions; } catch (Exception) { }

                        //clear old format
                        SetTextIsSelectable(true);
                        SetTextIsSelectable(false);

                        //make sure its not singleline
                        SetSingleLine(false);

                        //hide edittext paste and cut buttons
                        ((CustomActionModeCallback)CustomInsertionActionModeCallback).ShouldShowPasteAndCut = false;

                        //set cursor drawable
                        SetTextCursorDrawable(Resource.Drawable.color_cursor);

                        //make sure focus is ok and request it
                        Focusable = true;
                        FocusableInTouchMode = true;

                        //restore cursor visible
                        SetCursorVisible(false);
                        SetCursorVisible(true);

                        //first init the font again
                        Post(InitFont);
                    });
                }
            }
        }

        public bool IsReading
        {
            get;
            set;
        }
        public int ReadingStartIndex
        {
            get;
            set;
        }
        public int ReadingEndIndex
        {
            get;
            set;
        }
        /// <summary>
        /// Waits for a key to be pressed.
        /// </summary>
        /// <param name="intercept">True to intercept the key and don't write the char to the console.</param>
        /// <returns></returns>
        public int ReadKey(bool intercept)
        {
            //init
            WasCtrlPressed = WasShiftPressed = WasAltPressed = false;
            ReadingStartIndex = CursorPosition;
            interceptKey = intercept;
            readLineMode = false;
            IsReading = IsEditable = true;
            FocusAndShowKeyboard();
            //start waiting
            WaitForRead();
            //returned key
            return readResult;
        }
        /// <summary>
        /// Waits for text to be input in the console.
        /// </summary>
        /// <returns></returns>
        public int Read()
        {
            //init
            WasCtrlPressed = WasShiftPressed = WasAltPressed = false;
            ReadingStartIndex = CursorPosition;
            IsReading = IsEditable = true;
            readLineMode = false;
            interceptKey = false;
            FocusAndShowKeyboard();
            //start waiting
            WaitForRead();
            //returned key
            return readResult;
        }
        /// <summary>
        /// Waits for a key to be pressed asynchronously.
        /// </summary>
        /// <returns></returns>
        public async Task<int> ReadAsync()
        {
            return await Task.Run(() =>
            {
                return Read();
            });
        }
        /// <summary>
        /// Reads a line of text asynchronously.
        /// </summary>
        /// <returns></returns>
        public async Task<string> ReadLineAsync()
        {
            return await Task.Run(() =>
            {
                return ReadLine();
            });
        }
        /// <summary>
        /// Reads a line of text.
        /// </summary>
        /// <returns></returns>
        public string ReadLine()
        {
            //init
            WasCtrlPressed = WasShiftPressed = WasAltPressed = false;
            ReadingStartIndex = CursorPosition;
            IsReading = IsEditable = true;
            readLineMode = true;
            FocusAndShowKeyboard();
            //start waiting
            WaitForRead();
            //returned line
            try
            {
                readLineResult = this.EditableText.SubSequence(ReadingStartIndex, ReadingEndIndex)?.TrimEnd('\n');
            }
            catch (Exception)
            {
                readLineResult = string.Empty;
            }
            return readLineResult;
        }
        /// <summary>
        /// Clears the console, such as styles, internal text and marked text.
        /// </summary>
        public void Clear()
        {
            if (IsMainThread)
            {
                //reset  
                IsReading = IsEditable = false;
                writesSinceLastForcedWait = 0;
                lastSelectionEnd = lastSelectionStart = 0;
                EditableText.Clear();

                EditableText.ClearSpans();

                SetSelection(0);

                try
                {
                    readingMre.Set();
                    mre.Set();
                }
                catch { }
            }
            else
            {

                // Wait blocks the worker until the reset is done, so later writes start from an
                // empty text.
                InvokeOnMainThreadAsync(() =>
                {
                    //reset
                    IsReading = IsEditable = false;
                    writesSinceLastForcedWait = 0;
                    lastSelectionEnd = lastSelectionStart = 0;
                    EditableText.Clear();

                    EditableText.ClearSpans();

                    SetSelection(0);

                    try
                    {
                        readingMre.Set();
                        mre.Set();
                    }
                    catch { }
                }).Wait();
            }
        }
        /// <summary>
        /// Resets the foreground and background colors to the application light/dark theme background and foreground.
        /// </summary>
        public void ResetColor()
        {
            try
            {
                BackgroundColor = Color.Transparent;
                ForegroundColor = ApkTemplate.AppSettings.GetValue<bool>("AppLightTheme") ? Color.Black : Color.White;
            }
            catch
            {
                BackgroundColor = Color.Transparent;
                ForegroundColor = Color.White;
            }
        }
        /// <summary>
        /// Waits for async writes to end.
        /// </summary>
        public void WaitForWrite()
        {
            if (IsMainThread)
                return;
            mre.Wait(3000);
        }

        /// <summary>
        /// Waits for a read to be completed.
        /// </summary>
        private void WaitForRead()
        {
            //wait for read (written chars are processed by console view text change event)
            try { ReadingStarted?.Invoke(this, EventArgs.Empty); } catch { }
            // Reset happens right before waiting, after ReadingStarted, so a Set from an earlier
            // read is not seen as this read's end.
            readingMre.Reset();
            readingMre.Wait();
            //restore
            IsReading = IsEditable = false;
            //hide the keyboard for the end of the read operation
            KeyboardUtils.HideKeyboard(Context, this);
            //restore selection
            PostDelayed(() =>
            {
                if (readLineMode)
                {
                    SetSelection(ReadingStartIndex + readLineResult.Length + 1);
                }
                else
                {
                    //discards writes to console when its reading chars and we intercept them / or do not intercept but it writes the char in the console as well as when it does not intercept it
                    if (!interceptKey)
                    {
                        try
                        {
                            // If a non intercepted char was not written, ReadingStartIndex + 1 can
                            // be out of range, so the cursor falls back to the read start.
                            SetSelection(ReadingStartIndex + 1);
                        }
                        catch
                        {
                            SetSelection(ReadingStartIndex);
                        }
                    }
                    else
                    {
                        SetSelection(ReadingStartIndex);
                    }
                }
            }, 15);
            // The 200 ms wait lets the posted selection and keyboard changes finish before the
            // caller writes again.
            Task.Delay(200).Wait();
        }

        /// <summary>
        /// The nested delays (20, 60, 30, 30 ms) focus first, then show the keyboard, then pin the
        /// cursor to ReadingStartIndex twice in case showing the keyboard moved it.
        /// </summary>
        private void FocusAndShowKeyboard()
        {
            //sets this as the focused view
            PostDelayed(() =>
            {
                Focus();
                //after focus is made, make sure the keyboard shows
                PostDelayed(() =>
                {
                    KeyboardUtils.ShowKeyboard(Context, this, ShowFlags.Forced);
                    //prevent the console view from managing to delete chars before we wanted
                    PostDelayed(() =>
                    {
                        SetSelection(ReadingStartIndex);
                        PostDelayed(() =>
                        {
                            SetSelection(ReadingStartIndex);
                        }, 30);
                    }, 30);
                }, 60);
            }, 20);
        }

        public Typeface? MonospaceTypeface
        {
            get
            {
                if (_monospaceTypeface == null)
                    _monospaceTypeface = Typeface.CreateFromAsset(Context.Assets, "fonts/UbuntuMono-R.ttf");
                return _monospaceTypeface;
            }
        }

        private Typeface? _monospaceTypeface;

        /// <summary>
        /// Gets the window width in columns.
        /// </summary>
        public int WindowWidth
        {
            get
            {
                // Columns come from the width of "a", which holds for a monospace font only.
                if (IsMainThread) return Width / GetFontSize().Width;

                return InvokeOnMainThreadAsync(() => Width / GetFontSize().Width).Result;
            }
        }
        /// <summary>
        /// Gets the window height in rows.
        /// </summary>
        public int WindowHeight
        {
            get
            {
                // Rows come from the parent's height, not this view's.
                if (IsMainThread) return ((View)Parent).Height / GetFontSize().Height;

                return InvokeOnMainThreadAsync(() => ((View)Parent).Height /  GetFontSize().Height).Result;
            }
        }

        public void SetWindowSize(int widthCols, int heightRows)
        {
            if (IsMainThread)
            {
                SetWindowSizePrivate(widthCols, heightRows);
            }
            else
            {
                InvokeOnMainThreadAsync(() =>
                {
                    SetWindowSizePrivate(widthCols, heightRows);
                }).Wait();
            }
        }

        private void SetWindowSizePrivate(int widthCols, int heightRows)
        {
            var fontSize = GetFontSize();
            SetWidth(fontSize.Width * widthCols);
            SetHeight(fontSize.Height * heightRows);
        }

        /// <summary>
        /// Gets the console font size in pixels.
        /// </summary>
        /// <returns></returns>
        public (int Height, int Width) GetFontSize()
        {
            Rect bounds = new();
            Android.Text.TextPaint paint = Paint;
            paint.GetTextBounds("a", 0, 1, bounds);
            int height = bounds.Height();
            int width = bounds.Width();
            return (height, width);
        }

        /// <summary>
        /// Gets the cursor position in the console.
        /// </summary>
        public int CursorPosition
        {
            get
            {
                var pos = SelectionStart;
                if (pos == -1)
                    return 0;
                return pos;
            }
        }

        /// <summary>
        /// -1 (no selection) is reported as 0, so callers always get an index they can use in text
        /// ranges.
        /// </summary>
        public override int SelectionStart
        {
            get
            {
                var pos = base.SelectionStart;
                if (pos == -1) return 0;
                return pos;
            }
        }

        public override int SelectionEnd
        {
            get
            {
                var pos = base.SelectionEnd;

                if (pos == -1) return 0;
                return pos;
            }
        }

        /// <summary>
        /// Represents the left column in which the cursor is.
        /// </summary>
        public int CursorLeft
        {
            get
            {
                string? text = Text;
                int position = CursorPosition;
                try
                {
                    return GetFromPosUnsafe(text, position).Column;
                }
                catch (Exception)
                {
                    //fallback to old method
                    int row = CursorTop;

                    //compute
                    int r = 0;
                    for (int i = 0; i < text?.Length; i++)
                    {
                        if (text[i] == '\n')
                        {
                            r++;
                        }
                        if (r == row)
                        {
                            for (int i2 = i; i2 < text.Length; i2++)
                            {
                                if (i2 == position)
                                {
                                    return i2 - i;
                                }
                            }
                        }
                    }
                }
                return 0;
            }
            set
            {
                //set the column, keep the row we already have
                SetCursorPosition(CursorTop, value);
            }
        }
        /// <summary>
        /// Represents the top row in which the cursor is.
        /// </summary>
        public int CursorTop
        {
            get
            {
                string? text = Text;
                int position = CursorPosition;
                try
                {
                    return GetFromPosUnsafe(text, position).Line;
                }
                catch (Exception)
                {
                    //fallback to old method
                    //compute row
                    int row = 0;
                    for (int i = 0; i < text?.Length; i++)
                    {
                        if (text[i] == '\n')
                            row++;
                        if (i >= position)
                            break;
                    }
                    return row;
                }
            }
            set
            {
                //set the row, keep the column we already have
                SetCursorPosition(value, CursorLeft);
            }
        }
        /// <summary>
        /// True if the alt key was pressed along with the last key event.
        /// </summary>
        public bool WasAltPressed { get; private set; }
        /// <summary>
        /// True if the ctrl key was pressed along with the last key event.
        /// </summary>
        public bool WasCtrlPressed { get; private set; }
        /// <summary>
        /// True if the shift key was pressed along with the last key event.
        /// </summary>
        public bool WasShiftPressed { get; private set; }

        /// <summary>
        /// Gets a file char position from a line and colunm index.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        private int GetFromLineCol(int line, int col)
        {
            int thisLine = 0, thisCol = 0;
            string? text = Text;
            int i = 0;
            for (; i < text?.Length; i++)
            {
                if (text[i] == '\n')
                {
                    if (thisLine == line)
                    {
                        break;
                    }
                    else thisLine++;
                }
                else
                {
                    if (thisLine == line)
                    {
                        if (thisCol == col)
                        {
                            return i;
                        }
                        else thisCol++;
                    }
                }
            }
            if (thisLine < line)
            {
                var lines = Enumerable.Repeat('\n', line - thisLine);

                if (!IsMainThread)
                {
                    InvokeOnMainThreadAsync(() =>
                    {
                        return EditableText.Insert(i, string.Join(string.Empty, lines));
                    }).Wait();
                }
                else EditableText.Insert(i, string.Join(string.Empty, lines));
                // i moves past the inserted chars so it points at the new end of the target row.
                i += (line - thisLine);
            }

            if (thisCol < col)
            {
                var spaces = Enumerable.Repeat(' ', col - thisCol);

                if (!IsMainThread)
                {
                    InvokeOnMainThreadAsync(() =>
                    {
                        return EditableText.Insert(i, string.Join(string.Empty, spaces));
                    }).Wait();
                }
                else EditableText.Insert(i, string.Join(string.Empty, spaces));
                i += (col - thisCol);
            }

            return i;
        }

        /// <summary>
        /// Counts lines and columns over the first pos chars; pos past the text length reads beyond
        /// the string, so callers catch and fall back.
        /// </summary>
        static unsafe (int Line, int Column, char Char) GetFromPosUnsafe(string text, int pos)
        {
            int line = 0;
            int col = 0;
            char c = '\0';
            char prev = '\0';

            int length = text.Length;

            fixed (char* value = text)
            {
                char* pValue = value;
                for (int i = 0; i < pos; i++)
                {
                    c = *pValue++;

                    if (c == '\n')
                    {
                        line++;
                        col = 0;
                    }
                    else
                    {
                        col++;
                    }
                    prev = c;
                }
            }

            // Returns the last char before pos, not the char at pos.
            return (line, col, prev);
        }


        private Color ConsoleColorToAndroidColor(System.ConsoleColor color)
        {
            switch (color)
            {
                case System.ConsoleColor.Blue:
                    return Color.Blue;
                case System.ConsoleColor.Cyan:
                    return Color.Cyan;
                case System.ConsoleColor.DarkBlue:
                    return Color.DarkBlue;
                case System.ConsoleColor.DarkCyan:
                    return Color.DarkCyan;
                case System.ConsoleColor.DarkGray:
                    return Color.DarkGray;
                case System.ConsoleColor.DarkGreen:
                    return Color.DarkGreen;
                case System.ConsoleColor.DarkMagenta:
                    return Color.DarkMagenta;
                case System.ConsoleColor.DarkRed:
                    return Color.DarkRed;
                case System.ConsoleColor.DarkYellow:
                    // DarkYellow has no named Android colour, so an explicit RGB is used and
                    // matched back in AndroidColorToConsoleColor.
                    return Color.Rgb(204, 204, 0);
                case System.ConsoleColor.Gray:
                    return Color.Gray;
                case System.ConsoleColor.Green:
                    return Color.Green;
                case System.ConsoleColor.Magenta:
                    return Color.Magenta;
                case System.ConsoleColor.Red:
                    return Color.Red;
                case System.ConsoleColor.White:
                    return Color.White;
                case System.ConsoleColor.Yellow:
                    return Color.Yellow;
                case System.ConsoleColor.Black:
                    return Color.Black;
                default:
                    return Color.Transparent;
            };
        }

        private System.ConsoleColor AndroidColorToConsoleColor(Color color)
        {
            if (color == Color.Blue)
                return System.ConsoleColor.Blue;
            if (color == Color.Cyan)
                return System.ConsoleColor.Cyan;
            if (color == Color.DarkBlue)
                return System.ConsoleColor.DarkBlue;
            if (color == Color.DarkCyan)
                return System.ConsoleColor.DarkCyan;
            if (color == Color.DarkGray)
                return System.ConsoleColor.DarkGray;
            if (color == Color.DarkGreen)
                return System.ConsoleColor.DarkGreen;
            if (color == Color.DarkMagenta)
                return System.ConsoleColor.DarkMagenta;
            if (color == Color.DarkRed)
                return System.ConsoleColor.DarkRed;
            if (color == Color.Rgb(204, 204, 0))
                return System.ConsoleColor.DarkYellow;
            if (color == Color.Gray)
                return System.ConsoleColor.Gray;
            if (color == Color.Green)
                return System.ConsoleColor.Green;
            if (color == Color.Magenta)
                return System.ConsoleColor.Magenta;
            if (color == Color.Red)
                return System.ConsoleColor.Red;
            if (color == Color.White)
                return System.ConsoleColor.White;
            if (color == Color.Yellow)
                return System.ConsoleColor.Yellow;

            // Colours with no matching name, Black and Transparent included, map to Black.
            return System.ConsoleColor.Black;
        }

        /// <summary>
        /// Returns the foreground color as a ConsoleColor.
        /// </summary>
        /// <returns></returns>
        public System.ConsoleColor ForegroundColorAsConsoleColor()
        {
            return AndroidColorToConsoleColor(ForegroundColor);
        }
        /// <summary>
        /// Returns the background color as a ConsoleColor.
        /// </summary>
        /// <returns></returns>
        public System.ConsoleColor BackgroundColorAsConsoleColor()
        {
            return AndroidColorToConsoleColor(BackgroundColor);
        }
        /// <summary>
        /// Sets the console background color with the given console color.
        /// </summary>
        /// <param name="color"></param>
        public void SetBackgroundConsoleColor(System.ConsoleColor color)
        {
            BackgroundColor = ConsoleColorToAndroidColor(color);
        }
        /// <summary>
        /// Sets the console foreground color with the given console color.
        /// </summary>
        /// <param name="color"></param>
        public void SetForegroundConsoleColor(System.ConsoleColor color)
        {
            ForegroundColor = ConsoleColorToAndroidColor(color);
        }
        /// <summary>
        /// Sets the console background color with the given R, G, B values, and with a default alpha value of 255.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <param name="a"></param>
        public void SetBackgroundConsoleColor(byte r, byte g, byte b, byte a = 255)
        {
            BackgroundColor = new Color(r, g, b, a);
        }
        /// <summary>
        /// Sets the console foreground color with the given R, G, B values, and with a default alpha value of 255.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <param name="a"></param>
        public void SetForegroundConsoleColor(byte r, byte g, byte b, byte a = 255)
        {
            ForegroundColor = new Color(r, g, b, a);
        }

        /// <summary>
        /// The IME is always told plain text, visible password, no suggestions and multi line,
        /// whatever InputType is set, to keep suggestion and composing text out of the console.
        /// </summary>
        public override IInputConnection? OnCreateInputConnection(EditorInfo? outAttrs)
        {
            var baseInputConnection = base.OnCreateInputConnection(outAttrs);

            outAttrs.InputType &= ~InputTypes.MaskClass;
            outAttrs.InputType &= ~InputTypes.MaskVariation;
            outAttrs.InputType &= ~InputTypes.MaskFlags;
            outAttrs.InputType |= InputTypes.ClassText;
            outAttrs.InputType |= InputTypes.TextVariationVisiblePassword;
            outAttrs.InputType |= InputTypes.TextFlagNoSuggestions;
            outAttrs.InputType |= InputTypes.TextFlagMultiLine;
            outAttrs.ImeOptions |= ImeFlags.NoExtractUi;
            outAttrs.ImeOptions |= ImeFlags.NoAccessoryAction;
            outAttrs.ImeOptions |= ImeFlags.NoEnterAction;

            // The wrapper lets deletions be checked against ReadingStartIndex.
            if (baseInputConnection == null)
                return null;
            inputConnection = new ConsoleInputConnectionWrapper(baseInputConnection, this, false);
            return inputConnection;
        }

        ConsoleInputConnectionWrapper inputConnection;


        /// <summary>
        /// Sets the cursor position in the console.
        /// </summary>
        /// <param name="row">The row to set the cursor to.</param>
        /// <param name="col">The column to set the cursor to.</param>
        public void SetCursorPosition(int row, int col)
        {
            // Row 0, column 0 is always index 0, so the text walk is skipped.
            if (row == 0 && col == 0)
            {
                SetSelection(0);
                return;
            }
            if (IsMainThread)
            {
                SetSelection(GetFromLineCol(row, col));
            }
            else
            {
                InvokeOnMainThreadAsync(() =>
                {
                    SetSelection(GetFromLineCol(row, col));
                }).ConfigureAwait(false).GetAwaiter().GetResult();
            }
        }

        public override void SetSelection(int start, int stop)
        {
            if (IsMainThread)
                base.SetSelection(start, stop);
            else
            {
                InvokeOnMainThreadAsync(() =>
                {
                    base.SetSelection(start, stop);
                }).Wait();
            }
        }

        /// <summary>
        /// An index out of range puts the cursor at the end of the text instead of throwing.
        /// </summary>
        public override void SetSelection(int index)
        {

            if (IsMainThread)
            {
                try
                {
                    base.SetSelection(index);
                }
                catch (Java.Lang.IndexOutOfBoundsException)
                {
                    base.SetSelection(Length());
                }
            }
            else
            {
                InvokeOnMainThreadAsync(() =>
                {
                    try
                    {
                        base.SetSelection(index);
                    }
                    catch (Java.Lang.IndexOutOfBoundsException)
                    {
                        base.SetSelection(Length());
                    }
                }).ConfigureAwait(false).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// While reading, the selection is kept at or after ReadingStartIndex so earlier output
        /// cannot be edited; lastSelectionStart/End store the last accepted selection to return to.
        /// </summary>
        protected override void OnSelectionChanged(int selStart, int selEnd)
        {
            if (IsEditable)
            {
                // ignoreSelectionChange is set before each posted correction and cleared after it,
                // so the correction's own change is not checked again.
                if (!ignoreSelectionChange)
                {
                    // In single key mode the cursor must stay exactly at ReadingStartIndex.
                    if (!readLineMode && selStart != ReadingStartIndex)
                    {
                        ignoreSelectionChange = true;
                        Post(() =>
                        {
                            SetSelection(ReadingStartIndex, ReadingStartIndex);
                            ignoreSelectionChange = false;
                        });
                        return;
                    }
                    else if (selStart < ReadingStartIndex)
                    {
                        ignoreSelectionChange = true;
                        Post(() =>
                        {
                            SetSelection(lastSelectionStart, lastSelectionEnd);
                            ignoreSelectionChange = false;
                        });
                        return;
                    }
                }

                // ReadingEndIndex follows the cursor forward but never past the last char, or
                // Length() when the text is empty.
                if (selStart > ReadingEndIndex)
                {
                    int lastPos = Length();
                    if (lastPos != 0)
                        lastPos--;
                    if (ReadingEndIndex > lastPos)
                    {
                        ReadingEndIndex = lastPos;
                    }
                    else
                    {
                        ReadingEndIndex = selStart;
                    }
                }
                else if(ReadingEndIndex > Length() - 1)
                {
                    ReadingEndIndex = Length();
                }
                else if (selStart < ReadingStartIndex)
                {
                    Post(() =>
                    {
                        SetSelection(lastSelectionStart, lastSelectionEnd);
                    });
                    return;
                }
            }

            lastSelectionStart = selStart;
            lastSelectionEnd = selEnd;
            base.OnSelectionChanged(selStart, selEnd);
        }

        /// <summary>
        /// Del at ReadingStartIndex is swallowed so the protected text before it cannot be deleted.
        /// </summary>
        public override bool DispatchKeyEvent(KeyEvent? e)
        {
            if (e.Action == KeyEventActions.Down)
            {
                //prevent deleting chars before read start
                if (e.KeyCode == Android.Views.Keycode.Del && IsEditable && CursorPosition == ReadingStartIndex)
                    return true;
            }
            if (IsReading)
            {
                if (readLineMode && e.Action == KeyEventActions.Down)
                {
                    if (e.KeyCode == Android.Views.Keycode.Enter)
                    {
                        //done, read the line
                        readLineResult =
                                    EditableText.SubSequence(ReadingStartIndex,
                                    (CursorPosition));

                        //wait for read (written chars are processed by console view text change event)
                        readingMre.Set();

                        // Enter is still passed on so the newline reaches the text and ReadLine
                        // can trim it.
                        return base.DispatchKeyEvent(e);
                    }
                }
                else if (!readLineMode)
                {
                    // For key reads the char and modifiers are stored in finally, so the waiting
                    // reader is released even when the key is intercepted.
                    try
                    {
                        //set modifier keys
                        WasAltPressed = e.IsAltPressed;
                        WasCtrlPressed = e.IsCtrlPressed;
                        WasShiftPressed = e.IsShiftPressed;

                        //get the key read
                        //set dispatch key return true to prevent writing since we will handle that
                        if (interceptKey)
                        {
                            // Returning true keeps the key from being written into the text.
                            return true;
                        }
                    }
                    finally
                    {
                        //set the char read
                        readResult = e.GetUnicodeChar(e.MetaState);

                        //wait for read (written chars are processed by console view text change event)
                        readingMre.Set();
                    }
                }
            }

            return base.DispatchKeyEvent(e);
        }

        /// <summary>
        /// Writes a line to the console.
        /// </summary>
        /// <param name="text"></param>
        public void WriteLine(string? text)
        {
            if (text == null || IsEditable)
                return;

            Write(text + "\n");
        }

        /// <summary>
        /// Writes to the console.
        /// </summary>
        /// <param name="text"></param>
        public void Write(string text)
        {
            if (string.IsNullOrEmpty(text) || IsEditable)
                return;

            if (IsMainThread)
            {
                WriteToView(text);
            }
            else
            {
                InvokeOnMainThreadAsync(() =>
                {
                    WriteToView(text);

                }).ConfigureAwait(false).GetAwaiter().GetResult();
            }
        }

        public override void SetTextSize(ComplexUnitType unit, float size)
        {
            base.SetTextSize(unit, size);
        }

        /// <summary>
        /// The write position is the cursor, so text can overwrite earlier output; endPos is one
        /// past the last written char, e.g. pos 4 and "abc" give endPos 7.
        /// </summary>
        private void WriteToView(string text)
        {
            //calculate where the text to write should go
            var pos = CursorPosition;
            var endPos = pos + text.Length;
            var totalLen = EditableText.Length();

            // When the cursor sits just before the last char, the text is inserted there rather
            // than overwriting that char.
            if (pos == totalLen - 1)
            {
                //console is at the end of the text, just append the text
                EditableText.Insert(pos, text);
            }
            else if (endPos <= totalLen)
            {
                //the text is not at the end, replace the text thats already there
                var lineCountAfterLastWrite = LineCount;
                EditableText.Replace(pos, endPos, text);
                var lineCountAfterThisWrite = LineCount;

                //check if the end was removed, (if there was a newline)
                if (lineCountAfterLastWrite > lineCountAfterThisWrite)
                {
                    //put back the end as it was
                    EditableText.Insert(endPos++, "\n");
                }
            }
            else if (pos == totalLen || totalLen == 0)
            {
                //the end pos is bigger than the textlen, this means we are at the end of the console
                EditableText.Append(text);
            }
            else if (endPos > totalLen)
            {
                EditableText.Append(string.Join(string.Empty, Enumerable.Repeat(' ', endPos - totalLen)));
                //the text is not at the end, replace the text thats already there
                var lineCountAfterLastWrite = LineCount;
                EditableText.Replace(pos, endPos, text);
                var lineCountAfterThisWrite = LineCount;

                //check if the end was removed, (if there was a newline)
                if (lineCountAfterLastWrite > lineCountAfterThisWrite)
                {
                    //put back the end as it was
                    EditableText.Insert(endPos++, "\n");
                }
            }

            // The spans cover only the written range, so later colour changes never recolour
            // earlier output.
            EditableText.SetSpan(new ForegroundColorSpan(ForegroundColor), pos, endPos, SpanTypes.ExclusiveExclusive);

            EditableText.SetSpan(new BackgroundColorSpan(BackgroundColor), pos, endPos, SpanTypes.ExclusiveExclusive);

            // Leaving the cursor after the write makes the next Write continue from there.
            SetSelection(endPos);
        }

        internal ManualResetEventSlim readingMre = new ManualResetEventSlim(false);
    }
}
