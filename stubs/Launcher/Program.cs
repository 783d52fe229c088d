// Stand-in for what Android and the phone do around the app: starts MainActivity with the user's program, types
// standard input on the phone's keyboard while the console reads, and shows the screen when the app is done.
// Usage: Launcher <program.dll>
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using ApkTemplate;
using RalvoVio.IDE.Views;
using Xamarin.Essentials;

namespace Launcher
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Looper.PrepareMainLooper();
            var activity = Activity.Start<MainActivity>(new Intent().PutExtra("program", Path.GetFullPath(args[0])));

            new Thread(() =>
            {
                Keyboard.Type(activity.consoleView, Keyboard.Presses(System.Console.In), Timeout.InfiniteTimeSpan);
                //the input has ended: once the console waits for more, the phone is put away
                Keyboard.WaitForRead(activity.consoleView, Timeout.InfiniteTimeSpan);
                Looper.MainLooper.Quit();
            }) { IsBackground = true }.Start();

            Looper.Loop();
            System.Console.Write(Screen(activity.consoleView));
        }

        /// <summary>
        /// The console's text, each run in its colours as ANSI 24-bit escapes.
        /// </summary>
        public static string Screen(ConsoleView view)
        {
            var text = view.EditableText;
            var screen = new StringBuilder();
            string last = null;
            for (int i = 0; i < text.Length(); i++)
            {
                //the span set last is drawn over the others
                var spans = text.GetSpans(i, i + 1);
                var fore = spans.OfType<ForegroundColorSpan>().LastOrDefault()?.ForegroundColor;
                var back = spans.OfType<BackgroundColorSpan>().LastOrDefault()?.BackgroundColor;
                var colours = $"\u001b[{Escape(38, fore)};{Escape(48, back)}m";
                if (colours != last)
                    screen.Append(colours);
                last = colours;
                screen.Append(text.SubSequence(i, i + 1));
            }
            return screen.Append("\u001b[0m").ToString();
        }

        //a colour, or the terminal's own for none or a transparent one
        private static string Escape(int ground, Color? colour) =>
            colour is Color c && c.A != 0 ? $"{ground};2;{c.R};{c.G};{c.B}" : $"{ground + 1}";
    }

    /// <summary>
    /// The phone's keyboard: types into the console a key at a time, only while it reads.
    /// </summary>
    public static class Keyboard
    {
        //how long a read must last before keys go in, and the time between two keys
        private const int Settle = 300, Pace = 50;

        /// <summary>
        /// Each char's key presses; a char that no key types is left out.
        /// </summary>
        public static IEnumerable<KeyEvent[]> Presses(TextReader input)
        {
            var keys = KeyCharacterMap.Load(KeyCharacterMap.VirtualKeyboard);
            for (int c; (c = input.Read()) != -1;)
            {
                if (keys.GetEvents(new[] { (char)c }) is KeyEvent[] press)
                    yield return press;
            }
        }

        /// <summary>
        /// Dispatches each press on the main thread once the console has settled into a read.
        /// </summary>
        public static void Type(ConsoleView view, IEnumerable<KeyEvent[]> presses, TimeSpan wait)
        {
            var reading = false;
            foreach (var press in presses)
            {
                if (!reading && !WaitForRead(view, wait))
                    throw new TimeoutException("the console did not read");
                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    foreach (var e in press)
                        view.DispatchKeyEvent(e);
                }).Wait();
                Thread.Sleep(Pace);
                reading = Reads(view);
            }
        }

        /// <summary>
        /// Waits until the console has been reading for a while; false when the wait runs out first.
        /// </summary>
        public static bool WaitForRead(ConsoleView view, TimeSpan wait)
        {
            var waited = Stopwatch.StartNew();
            var read = Stopwatch.StartNew();
            while (read.ElapsedMilliseconds < Settle)
            {
                if (wait != Timeout.InfiniteTimeSpan && waited.Elapsed > wait)
                    return false;
                if (!Reads(view))
                    read.Restart();
                Thread.Sleep(10);
            }
            return true;
        }

        private static bool Reads(ConsoleView view) => view.IsReading && view.InputType != InputTypes.Null;
    }
}
