/*
 * A static console facade that sends each call either to System.Console, when the process runs on
 * a Windows platform, or to a dynamic activity object and its consoleView. IsPc is computed once
 * in the static constructor, and most members branch on it. Some members, such as Title, the Color
 * and RGB colour methods and StopBeep, use activity with no such check, so they need it set even
 * on a PC. All output funnels through WriteToView and WriteLineToView. Input comes from blocking
 * Read methods, which the async wrappers run on the thread pool.
 */
using Android.Graphics;
using System;
using System.Threading.Tasks;

using REF = System.Reflection;

namespace RalvoVio {
    public static class Console
    {
        /// <summary>
        /// Late-bound handle whose members are resolved only at call time, so a missing member or a
        /// null value fails when that call runs. It must be assigned before any call that takes the
        /// activity path.
        /// </summary>
        internal static dynamic activity;
        /// <summary>
        /// True only for the four Windows PlatformID values; Unix and MacOSX give false and use the
        /// activity path.
        /// </summary>
        internal static bool IsPc;

        static Console() {
            var p = Environment.OSVersion.Platform;
            IsPc = p == PlatformID.Win32NT || 
                    p == PlatformID.Win32S || 
                    p == PlatformID.Win32Windows || 
                    p == PlatformID.WinCE;
        }

        /// <summary>
        /// Cache for WinFormsAssembly; it is set only after a load succeeds.
        /// </summary>
        static REF.Assembly _winFormsAssembly;

        /// <summary>
        /// On the first get it scans the calling, entry and executing assemblies for any member
        /// marked [STAThread], and throws if none has one. It then loads Windows Forms and calls
        /// Application.EnableVisualStyles through reflection. Later gets return the cached
        /// assembly, while a failed get leaves the cache null and repeats the whole scan.
        /// </summary>
        internal static REF.Assembly WinFormsAssembly
        {
            get
            {
                if (_winFormsAssembly != null) return _winFormsAssembly;

                // Stays null unless an attribute is found, because it is only ever set to true;
                // the test after the loops is therefore a not-found check.
                bool? hasStaMain = null;
                foreach (REF.Assembly asm in new REF.Assembly[] { 
                    REF.Assembly.GetCallingAssembly(), 
                    REF.Assembly.GetEntryAssembly(), 
                    REF.Assembly.GetExecutingAssembly() 
                })
                {
                    // GetEntryAssembly can return null, for example when called from unmanaged
                    // code, so null entries are skipped.
                    if (asm == null) continue;
                    foreach (var type in asm.GetTypes())
                    {
                        foreach (var member in type.GetMembers(REF.BindingFlags.Public |
                            REF.BindingFlags.NonPublic |
                            REF.BindingFlags.Static |
                            REF.BindingFlags.Instance))
                        {
                            if (System.Attribute.IsDefined(member, typeof(STAThreadAttribute)))
                            {
                                hasStaMain = true;
                                break;
                            }
                        }
                        // Both breaks carry the inner loop's stop outward, so the scan ends at the
                        // first marked member.
                        if (hasStaMain.HasValue) break;
                    }
                    if (hasStaMain.HasValue) break;
                }

                if (hasStaMain == null || !hasStaMain.Value)
                {
                    throw new Exception("[STAThreadAttribute] is required for 'Main' method in order to use Windows.Forms interop dialogs");
                }

                try 
                {
                    // LoadWithPartialName is tried first. If it throws or finds nothing, the
                    // assembly is loaded by its short name instead.
                    _winFormsAssembly = REF.Assembly.LoadWithPartialName("System.Windows.Forms") ?? REF.Assembly.Load("System.Windows.Forms");
                } 
                catch 
                {
                    _winFormsAssembly = REF.Assembly.Load("System.Windows.Forms");
                }

                // Reflection is used because there is no compile-time reference to Windows Forms;
                // this runs once per successful load.
                _winFormsAssembly.GetType("System.Windows.Forms.Application")
                .GetMethod("EnableVisualStyles", REF.BindingFlags.Public | REF.BindingFlags.Static)
                .Invoke(null, null);

                return _winFormsAssembly;
            }
        }

        #region Misc platform specific members

        public static String Title { 
            get 
            {
                // No IsPc branch, so reading Title on a PC still goes to activity.
                return activity.Title;
            } 
        }

        #region Foreground and background Console Colors

        public static ConsoleColor ForegroundColor
        {
            get
            {
                if (IsPc) return System.Console.ForegroundColor;

                return activity.consoleView.ForegroundColorAsConsoleColor();
            }
            set
            {
                if (IsPc) {
                    System.Console.ForegroundColor = value;
                    return;
                }

                activity.consoleView.SetForegroundConsoleColor(value);
            }
        }

        public static ConsoleColor BackgroundColor
        {
            get
            {
                if (IsPc) return System.Console.BackgroundColor;

                return activity.consoleView.BackgroundColorAsConsoleColor();
            }
            set
            {
                if (IsPc) {
                    System.Console.BackgroundColor = value;
                    return;
                }

                activity.consoleView.SetBackgroundConsoleColor(value);
            }
        }

        /// <summary>
        /// Returns the view's Android Color directly, with no PC path.
        /// </summary>
        public static Color GetBackgroundColor() {
            return activity.consoleView.BackgroundColor;
        }

        public static Color GetForegroundColor() {
            return activity.consoleView.ForegroundColor;
        }

        public static void SetBackgroundColor(Color color)
        {
            // Splits the Color into its channels and passes them in R, G, B, A order, the same
            // order the byte overload uses.
            activity.consoleView.SetBackgroundConsoleColor(color.R, color.G, color.B, color.A);
        }
        public static void SetForegroundColor(Color color)
        {
            activity.consoleView.SetForegroundConsoleColor(color.R, color.G, color.B, color.A);
        }

        /// <summary>
        /// Alpha defaults to 255, fully opaque.
        /// </summary>
        public static void SetBackgroundColor(byte r, byte g, byte b, byte a = 255)
        {
            activity.consoleView.SetBackgroundConsoleColor(r, g, b, a);
        }
        public static void SetForegroundColor(byte r, byte g, byte b, byte a = 255)
        {
            activity.consoleView.SetForegroundConsoleColor(r, g, b, a);
        }

        public static void ResetColor() {
            if (IsPc)
            {
                System.Console.ResetColor();
                return;
            }

            activity.consoleView.ResetColor();
        }

        #endregion

        public static int CursorTop
        {
            get
            {
                // The `as object` boxes the int so the conditional can mix it with the dynamic
                // branch. The result is then converted back to int at runtime, which also applies
                // to CursorLeft, WindowWidth and WindowHeight.
                return IsPc 
                ? System.Console.CursorTop as object
                : activity.consoleView.CursorTop;
            }
            set
            {
                if (IsPc) {
                    System.Console.CursorTop = value;
                    return;
                }

                activity.consoleView.CursorTop = value;
            }
        }

        public static int CursorLeft
        {
            get
            {
                return IsPc 
                    ? System.Console.CursorLeft as object
                    : activity.consoleView.CursorLeft;
            }
            set
            {
                if (IsPc) {
                    System.Console.CursorLeft = value;
                    return;
                }

                activity.consoleView.CursorLeft = value;
            }
        }

        /// <summary>
        /// Takes the column first, then the row, as System.Console does.
        /// </summary>
        public static void SetCursorPosition(int col, int row) {
            if (IsPc) {
                System.Console.SetCursorPosition(col, row);
                return;
            }

            activity.consoleView.SetCursorPosition(row, col);

        }

        public static int WindowWidth {
            get {
                return IsPc 
                ? System.Console.WindowWidth as object
                : activity.consoleView.WindowWidth;
            }
        }

        public static int WindowHeight {
            get {
                return IsPc 
                    ? System.Console.WindowHeight as object
                    : activity.consoleView.WindowHeight;
            }
        }

        public static void SetWindowSize(int widthCols, int heightRows) {
            if (IsPc) {
                System.Console.SetWindowSize(widthCols, heightRows);
                return;
            }
            
            activity.consoleView.SetWindowSize(widthCols, heightRows);
        }

        #region Sound
        /// <summary>
        /// Activity-only: there is no PC branch.
        /// </summary>
        public static void StopBeep()
        {
            activity.StopBeep();
        }

        /// <summary>
        /// On a PC, System.Console.Beep plays its default tone synchronously, and the returned task
        /// then takes another 1000 ms. Otherwise it plays 12000 Hz for 1000 ms at a 16000 sample
        /// rate.
        /// </summary>
        public static Task Beep() {
            if (IsPc) {
                System.Console.Beep();
                return Task.Delay(1000);
            }
            else return Beep(12000, 1000, 16000);
        }

        /// <summary>
        /// On a PC, Console.Beep blocks until the tone ends, so awaiting the returned delay costs
        /// about twice durationMs. On the other path the tone plays on a thread-pool thread, and
        /// the task completes when PlayTone returns.
        /// </summary>
        public static Task Beep(int frequencyHz, int durationMs, int sampleRate = 16000)
        {
            if (IsPc) {
                System.Console.Beep(frequencyHz, durationMs);
                return Task.Delay(durationMs);
            }

            return Task.Run(() =>
                       {
                           // The 1000.0 forces floating division: 250 ms becomes 0.25 s, where
                           // integer division would give 0.
                           var durationSec = durationMs / 1000.0;

                           activity.PlayTone(frequencyHz, durationSec, sampleRate);
            });
        }


        #endregion



        #endregion



        #region Main Console members

        public static void Clear() {
            if (IsPc)
            {
                System.Console.Clear();
                return;
            }

            activity.consoleView.Clear();
        }

        #region Write

        public static void Write(ushort n) => WriteToView(n);
        public static void Write(short n) => WriteToView(n);
        public static void Write(Int32 n) => WriteToView(n);
        public static void Write(UInt32 n) => WriteToView(n);
        public static void Write(byte n) => WriteToView(n);
        public static void Write(Int64 n) => WriteToView(n);
        public static void Write(UInt64 n) => WriteToView(n);
        public static void Write(Single n) => WriteToView(n);
        public static void Write(Double n) => WriteToView(n);
        public static void Write(Decimal n) => WriteToView(n);
        public static void Write(string n) => WriteToView(n);
        /// <summary>
        /// With args, n is a composite format string, so "{1}" given one argument throws
        /// FormatException.
        /// </summary>
        public static void Write(string n, params object[] args) => WriteToView(string.Format(n, args));

        #endregion

        #region WriteLine

        /// <summary>
        /// Writing an empty string through WriteLine yields just a line break.
        /// </summary>
        public static void WriteLine() => WriteLineToView(string.Empty);
        public static void WriteLine(string n) => WriteLineToView(n);
        public static void WriteLine(string n, params object[] args) => WriteLineToView(string.Format(n, args));

        public static void WriteLine(ushort n) => WriteLineToView(n);
        public static void WriteLine(short n) => WriteLineToView(n);
        public static void WriteLine(Int32 n) => WriteLineToView(n);
        public static void WriteLine(UInt32 n) => WriteLineToView(n);
        public static void WriteLine(byte n) => WriteLineToView(n);
        public static void WriteLine(Int64 n) => WriteLineToView(n);
        public static void WriteLine(UInt64 n) => WriteLineToView(n);
        public static void WriteLine(Single n) => WriteLineToView(n);
        public static void WriteLine(Double n) => WriteLineToView(n);
        public static void WriteLine(Decimal n) => WriteLineToView(n);
        #endregion

        /// <summary>
        /// Fallback for types without their own overload; the view path calls ToString, and null
        /// passes through as null.
        /// </summary>
        public static void Write(object o) => WriteToView(o);
        public static void WriteLine(object o) => WriteLineToView(o);

        /// <summary>
        /// Moves the blocking read onto a thread-pool thread so an awaiting UI thread stays free;
        /// that pool thread still blocks until input arrives.
        /// </summary>
        public static async Task<string> ReadLineAsync() {
            return await Task.Run(() => 
            {
                return ReadLine();
            });
        }
        public static async Task<int> ReadAsync() {
            return await Task.Run(() => 
            {
                return Read();
            });
        }
        public static async Task<ConsoleKeyInfo> ReadKeyAsync() {
            return await Task.Run(() => 
            {
                return ReadKey();
            });
        }

        public static String ReadLine() {
            if (IsPc) {
                return System.Console.ReadLine();
            }

            return activity.consoleView.ReadLine();
        }
        public static Int32 Read() {
            if (IsPc) {
                return System.Console.Read();
            }

            return activity.consoleView.Read();
        }

        /// <summary>
        /// On the activity path the view returns a character code that is mapped to a ConsoleKey
        /// here. When a TryParse fails, key is left as default(ConsoleKey), which is 0.
        /// </summary>
        public static ConsoleKeyInfo ReadKey(bool intercept = false) {
            if (IsPc) {
                return System.Console.ReadKey(intercept);
            }

            int keyChar = activity.consoleView.ReadKey(intercept);

            ConsoleKey key;
            // Codes 97 to 122 are 'a' to 'z' and are uppercased to match the enum names: 'q' (113)
            // becomes "Q" and then ConsoleKey.Q. Uppercase letters reach the last branch and parse
            // directly from their own name.
            if (keyChar > 96 && keyChar < 123)
            {
                Enum.TryParse<ConsoleKey>(((char)keyChar).ToString().ToUpper(), out key);
            }
            // Codes 48 to 57 are '0' to '9', the keys D0 to D9; Enter types '\n'.
            else if (keyChar > 47 && keyChar < 58)
                Enum.TryParse<ConsoleKey>("D" + (char)keyChar, out key);
            else if (keyChar == '\n')
                key = ConsoleKey.Enter;
            else if (keyChar == ' ')
                key = ConsoleKey.Spacebar;
            else
                Enum.TryParse<ConsoleKey>(((char)keyChar).ToString(), out key);

            // The modifier flags are read from the view after ReadKey returns and are combined
            // with the character into the ConsoleKeyInfo.
            var shift = activity.consoleView.WasShiftPressed;
            var alt = activity.consoleView.WasAltPressed;
            var ctrl = activity.consoleView.WasCtrlPressed;

            return new ConsoleKeyInfo((char) keyChar, key, shift, alt, ctrl);
        }

        /// <summary>
        /// On a PC, System.Console.Write writes nothing for a null object; on the other path the
        /// view receives null as its string.
        /// </summary>
        private static void WriteToView(object o) {
            if (IsPc) {
                System.Console.Write(o);
                return;
            }

            activity.consoleView.Write(o?.ToString());
        }

        private static void WriteLineToView(object o) {
            if (IsPc) {
                System.Console.WriteLine(o);
                return;
            }

            activity.consoleView.WriteLine(o?.ToString());
        }

        #endregion
    }
}
