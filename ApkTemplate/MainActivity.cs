using System;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Media;
using Android.OS;
using RalvoVio.IDE.Views;

namespace ApkTemplate
{
    /// <summary>
    /// The app that a user's program is packed into: shows the console and runs the program in it.
    /// </summary>
    [Activity(Label = "RalvoVio", MainLauncher = true)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// The console that the program writes to and reads from.
        /// </summary>
        public ConsoleView consoleView = null!;

        private AudioTrack? audioTrack;

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            consoleView = new ConsoleView(this);
            SetContentView(consoleView);

            //every console call of the program comes to this activity
            RalvoVio.Console.activity = this;

            //the path of the user's program, as the template is handed it
            var program = Intent?.GetStringExtra("program");
            if (program == null)
                return;

            //the program runs on its own thread, so that the main thread can take keys and draw its output
            new Thread(() =>
            {
                var main = Assembly.LoadFrom(program).EntryPoint!;
                main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { new string[0] });
                Finish();
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Plays a sine tone of the frequency for the duration.
        /// </summary>
        public void PlayTone(double frequencyHz, double durationSec, int sampleRate)
        {
            //16 bit mono samples
            var samples = new short[(int)(durationSec * sampleRate)];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = (short)(Math.Sin(2 * Math.PI * frequencyHz * i / sampleRate) * short.MaxValue);

            StopBeep();
            audioTrack = new AudioTrack(Stream.Music, sampleRate, ChannelOut.Mono, Encoding.Pcm16bit, samples.Length * sizeof(short), AudioTrackMode.Static);
            audioTrack.Write(samples, 0, samples.Length);
            audioTrack.Play();
        }

        /// <summary>
        /// Stops the tone still playing.
        /// </summary>
        public void StopBeep()
        {
            audioTrack?.Stop();
        }
    }
}
