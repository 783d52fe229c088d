using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using ApkTemplate;
using Launcher;
using RalvoVio.IDE.Views;
using Xamarin.Essentials;
using Xunit;

//the app has one console: tests take turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalvoVio.Tests
{
    /// <summary>
    /// The app started as the launcher starts it: the main looper on its own thread, and MainActivity on it; the
    /// test's thread is the user's program.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        public readonly MainActivity Activity;

        public Phone(string? program = null)
        {
            var prepared = new ManualResetEventSlim();
            new Thread(() =>
            {
                Looper.PrepareMainLooper();
                prepared.Set();
                Looper.Loop();
            }) { IsBackground = true }.Start();
            prepared.Wait();

            var intent = new Intent();
            if (program != null)
                intent.PutExtra("program", program);
            Activity = Android.App.Activity.Start<MainActivity>(intent);
            //lets the view's own posted set up run
            OnMain(() => 0);
        }

        public ConsoleView View => Activity.consoleView;

        public InputMethodManager Ime => (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);

        public static T Result<T>(Task<T> task)
        {
            Assert.True(task.Wait(Wait), "timed out");
            return task.Result;
        }

        public T OnMain<T>(Func<T> func) => MainThread.InvokeOnMainThreadAsync(func).Result;

        public void Type(string text) => Keyboard.Type(View, Keyboard.Presses(new StringReader(text)), Wait);

        public void Press(Keycode code, MetaKeyStates meta = MetaKeyStates.None) => Keyboard.Type(View, new[]
        {
            new[] { new KeyEvent(0, 0, KeyEventActions.Down, code, 0, meta), new KeyEvent(0, 0, KeyEventActions.Up, code, 0, meta) }
        }, Wait);

        /// <summary>
        /// The soft keyboard's input connection, once the console has settled into a read.
        /// </summary>
        public IInputConnection Connect()
        {
            Assert.True(Keyboard.WaitForRead(View, Wait), "no read");
            return OnMain(() => View.OnCreateInputConnection(new EditorInfo()))!;
        }

        public void Dispose() => Looper.MainLooper.Quit();
    }
}
