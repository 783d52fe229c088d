/*
 * Drives the whole app through a Phone: example.dll runs in the console and is answered with typed
 * keys, and the title, the window size in font cells and the beep's samples are read back.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Graphics;
using Android.Media;
using Android.Text.Style;
using Android.Views;
using Xunit;
using Console = RalvoVio.Console;

namespace RalvoVio.Tests
{
    public class AppTests
    {
        [Fact]
        public void Start_RunsTheProgramInTheConsole_AndFinishesWhenItReturns()
        {
            using var phone = new Phone(Path.Combine(AppContext.BaseDirectory, "example.dll"));
            phone.Type("Bob\n");

            // The activity finishes by itself once the program returns; SpinUntil polls for that
            // up to Phone.Wait and gives false on time-out.
            Assert.True(SpinWait.SpinUntil(() => phone.Activity.IsFinishing, Phone.Wait));
            Assert.Equal("What is your name? Bob\nHello, Bob!\n", phone.View.Text);
            var answer = phone.View.Text.IndexOf("Hello");
            // The greeting's first char carries green as its last foreground span, the one drawn
            // on top.
            Assert.Equal(Color.Green, phone.View.EditableText.GetSpans(answer, answer + 1).OfType<ForegroundColorSpan>().Last().ForegroundColor);
        }

        [Fact]
        public void Title_IsTheActivitysLabel()
        {
            using var phone = new Phone();
            Assert.Equal("RalvoVio", Console.Title);
        }

        [Fact]
        public void WindowSize_IsInColumnsAndRowsOfTheFont()
        {
            using var phone = new Phone();
            var font = phone.OnMain(() => phone.View.GetFontSize());

            Assert.Equal(phone.View.Width / font.Width, Console.WindowWidth);
            Assert.Equal(((View)phone.View.Parent).Height / font.Height, Console.WindowHeight);
            Console.SetWindowSize(40, 10);
            Assert.Equal(40, Console.WindowWidth);
            Assert.Equal(10 * font.Height, phone.View.Height);
        }

        [Fact]
        public void Beep_PlaysASineOnTheSpeaker_UntilStopped()
        {
            using var phone = new Phone();

            Assert.True(Console.Beep(440, 200).Wait(Phone.Wait));
            // At 16000 samples a second, the rate the sine at index 10 below assumes, 200 ms at
            // 440 Hz gives 0.2 × 16000 = 3200 samples.
            Assert.Equal(3200, Speaker.Samples.Length);
            Assert.Equal((short)(Math.Sin(2 * Math.PI * 440 * 10 / 16000) * short.MaxValue), Speaker.Samples[10]);
            Assert.True(Speaker.IsPlaying);
            Console.StopBeep();
            Assert.False(Speaker.IsPlaying);

            Assert.True(Console.Beep().Wait(Phone.Wait));
            // The beep with no arguments fills 16000 samples, one second at that rate.
            Assert.Equal(16000, Speaker.Samples.Length);
        }
    }
}
