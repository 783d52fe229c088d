// Stand-in for Android.App, Android.Content and Android.Media: the activity as the system starts and ends it,
// its context (assets, the keyboard service, the intent), and a speaker for AudioTrack.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Xamarin.Essentials;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        //the phone's screen, in pixels
        private const int ScreenWidth = 1080, ScreenHeight = 1920;

        public Activity()
        {
            Title = GetType().GetCustomAttribute<ActivityAttribute>()?.Label;
        }

        public Intent Intent { get; set; }

        public string Title { get; set; }

        public bool IsFinishing { get; private set; }

        /// <summary>
        /// What the system does to start an activity: creates it with its intent, then OnCreate on the main thread.
        /// </summary>
        public static T Start<T>(Intent intent) where T : Activity, new()
        {
            var activity = new T { Intent = intent };
            MainThread.InvokeOnMainThreadAsync(() => activity.OnCreate(null)).Wait();
            return activity;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// The view fills a parent as large as the screen.
        /// </summary>
        public void SetContentView(View view)
        {
            var content = new ViewGroup(this) { Width = ScreenWidth, Height = ScreenHeight };
            view.Parent = content;
            view.Width = content.Width;
            view.Height = content.Height;
        }

        /// <summary>
        /// The app has one activity, so finishing it ends the main loop.
        /// </summary>
        public virtual void Finish()
        {
            IsFinishing = true;
            Looper.MainLooper.Quit();
        }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        private readonly InputMethodManager inputMethodManager = new InputMethodManager();

        public AssetManager Assets { get; } = new AssetManager();

        public Java.Lang.Object GetSystemService(string name) => name == InputMethodService ? inputMethodManager : null;
    }

    public class Intent : Java.Lang.Object
    {
        private readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The files under the app's Assets folder, which the build copies beside the app.
    /// </summary>
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }
}

namespace Android.Media
{
    public enum Stream
    {
        Music = 3
    }

    public enum ChannelOut
    {
        Mono = 4
    }

    public enum Encoding
    {
        Pcm16bit = 2
    }

    public enum AudioTrackMode
    {
        Static = 0
    }

    /// <summary>
    /// The phone's speaker: the samples it was last given to play, and whether it plays them.
    /// </summary>
    public static class Speaker
    {
        public static short[] Samples { get; internal set; }

        public static bool IsPlaying { get; internal set; }
    }

    public class AudioTrack : Java.Lang.Object
    {
        private short[] samples = new short[0];

        public AudioTrack(Stream streamType, int sampleRateInHz, ChannelOut channelConfig, Encoding audioFormat, int bufferSizeInBytes, AudioTrackMode mode)
        {
        }

        public int Write(short[] audioData, int offsetInShorts, int sizeInShorts)
        {
            samples = audioData[offsetInShorts..(offsetInShorts + sizeInShorts)];
            return sizeInShorts;
        }

        public void Play()
        {
            Speaker.Samples = samples;
            Speaker.IsPlaying = true;
        }

        public void Stop()
        {
            if (Speaker.Samples == samples)
                Speaker.IsPlaying = false;
        }
    }
}
