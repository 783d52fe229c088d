// Stand-in for Android.OS and Xamarin.Essentials: the main looper that runs what is posted to the main thread,
// the build version, and the app's preferences.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Q = 29
    }

    public class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    /// <summary>
    /// The main thread's message loop: runs what is posted to it, each when it is due, in the order posted.
    /// </summary>
    public sealed class Looper
    {
        private readonly List<(long When, Action Action)> queue = new List<(long When, Action Action)>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private bool quitting;

        private Looper()
        {
            Thread = Thread.CurrentThread;
        }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        /// <summary>
        /// Makes the calling thread the main thread, with a new empty queue.
        /// </summary>
        public static void PrepareMainLooper() => MainLooper = new Looper();

        /// <summary>
        /// Runs the main looper's messages until it quits.
        /// </summary>
        public static void Loop()
        {
            var looper = MainLooper;
            for (var action = looper.Next(); action != null; action = looper.Next())
                action();
        }

        /// <summary>
        /// Ends the loop; what is still queued is dropped.
        /// </summary>
        public void Quit()
        {
            lock (queue)
            {
                quitting = true;
                Monitor.Pulse(queue);
            }
        }

        internal bool Post(Action action, long delayMillis)
        {
            lock (queue)
            {
                if (quitting)
                    return false;
                var when = clock.ElapsedMilliseconds + delayMillis;
                //after every message due no later, so messages due together keep their order
                queue.Insert(queue.FindLastIndex(message => message.When <= when) + 1, (when, action));
                Monitor.Pulse(queue);
                return true;
            }
        }

        private Action Next()
        {
            lock (queue)
            {
                while (!quitting)
                {
                    if (queue.Count == 0)
                    {
                        Monitor.Wait(queue);
                        continue;
                    }
                    var wait = queue[0].When - clock.ElapsedMilliseconds;
                    if (wait <= 0)
                    {
                        var action = queue[0].Action;
                        queue.RemoveAt(0);
                        return action;
                    }
                    Monitor.Wait(queue, (int)wait);
                }
                return null;
            }
        }
    }
}

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread => Looper.MainLooper?.IsCurrentThread == true;

        public static Task InvokeOnMainThreadAsync(Action action) => InvokeOnMainThreadAsync(() =>
        {
            action();
            return true;
        });

        /// <summary>
        /// Runs inline on the main thread; from any other thread it is posted to the main looper.
        /// </summary>
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            if (IsMainThread)
                return Task.FromResult(func());

            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Looper.MainLooper.Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, 0);
            return done.Task;
        }
    }

    /// <summary>
    /// The app's preferences, kept for as long as the app runs.
    /// </summary>
    public static class Preferences
    {
        private static readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string>();

        public static string Get(string key, string defaultValue) => values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void Set(string key, string value) => values[key] = value;
    }
}
