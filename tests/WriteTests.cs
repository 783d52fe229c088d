/*
 * Checks writes to the console and what they leave in the view's text and spans: formatting,
 * colours by name and by RGB, ResetColor under both themes, the cursor's position, overwriting,
 * padding past the text, and Clear.
 */
using System;
using System.Linq;
using Android.Graphics;
using Android.Text.Style;
using Xamarin.Essentials;
using Xunit;
using Console = RalvoVio.Console;

namespace RalvoVio.Tests
{
    public class WriteTests
    {
        [Fact]
        public void Write_PutsTheTextAtTheCursor_InTheColoursOfTheTime()
        {
            using var phone = new Phone();
            Console.Write(42);
            Console.Write(" {0}-{1} ", "a", 2);
            Console.ForegroundColor = ConsoleColor.Red;
            Console.BackgroundColor = ConsoleColor.Blue;
            Console.Write((object)'x');
            Console.WriteLine(7L);
            Console.WriteLine();

            // Each value is written as text: 42, the format filled with a and 2, the char x, then
            // 7 and two newlines.
            Assert.Equal("42 a-2 x7\n\n", phone.View.Text);
            var x = phone.View.Text.IndexOf('x');
            var spans = phone.View.EditableText.GetSpans(x, x + 1);
            Assert.Equal(Color.Red, spans.OfType<ForegroundColorSpan>().Last().ForegroundColor);
            Assert.Equal(Color.Blue, spans.OfType<BackgroundColorSpan>().Last().BackgroundColor);
            // The space before x was written before the colour change, so its foreground is still
            // white.
            Assert.Equal(Color.White, phone.View.EditableText.GetSpans(x - 1, x).OfType<ForegroundColorSpan>().Last().ForegroundColor);
        }

        [Theory]
        //to the end of the text: overwrites
        [InlineData("Hello", 1, "ELLO", "HELLO")]
        //past the end of a line: overwrites its newline, which is put back after the write
        [InlineData("Hello\nWorld", 3, "XYZW", "HelXYZW\norld")]
        //from just before the last char: goes in before it
        [InlineData("abc", 2, "XY", "abXYc")]
        //past the end of the text: pads it, then overwrites
        [InlineData("abc", 1, "XYZW", "aXYZW")]
        public void Write_AtTheCursor_OverwritesOrInserts(string text, int col, string write, string screen)
        {
            using var phone = new Phone();
            Console.Write(text);
            Console.SetCursorPosition(col, 0);
            // In the second case, X, Y and Z take l, o and the newline, W takes the W of World,
            // and the newline comes back after W, leaving orld on the line below.
            Console.Write(write);
            Assert.Equal(screen, phone.View.Text);
        }

        [Fact]
        public void Colors_AllSixteenConsoleColorsReadBack()
        {
            using var phone = new Phone();
            // Each of the sixteen values must come back as set, for both foreground and
            // background.
            foreach (ConsoleColor color in Enum.GetValues(typeof(ConsoleColor)))
            {
                Console.ForegroundColor = color;
                Console.BackgroundColor = color;
                Assert.Equal(color, Console.ForegroundColor);
                Assert.Equal(color, Console.BackgroundColor);
            }
        }

        [Fact]
        public void Colors_SetAndGetAsRgb()
        {
            using var phone = new Phone();
            Console.SetForegroundColor(10, 20, 30);
            Console.SetBackgroundColor(new Color(1, 2, 3, 4));
            // The three-number overload gives full alpha 255, while the Color passed for the
            // background keeps its alpha of 4.
            Assert.Equal(new Color(10, 20, 30, 255), Console.GetForegroundColor());
            Assert.Equal(new Color(1, 2, 3, 4), Console.GetBackgroundColor());
        }

        [Fact]
        public void ResetColor_FollowsTheAppTheme()
        {
            using var phone = new Phone();
            Console.BackgroundColor = ConsoleColor.Red;
            // The light theme preference holds only around the first ResetColor and is put back in
            // the finally, so the dark theme returns even if the assert fails.
            Preferences.Set("AppLightTheme", "True");
            try
            {
                Console.ResetColor();
                Assert.Equal(Color.Black, Console.GetForegroundColor());
            }
            finally
            {
                Preferences.Set("AppLightTheme", "False");
            }
            // The reset under the light theme already made the red background transparent; the
            // second reset, under the dark theme, gives white text.
            Assert.Equal(Color.Transparent, Console.GetBackgroundColor());
            Console.ResetColor();
            Assert.Equal(Color.White, Console.GetForegroundColor());
        }

        [Fact]
        public void Cursor_FollowsTheWrites()
        {
            using var phone = new Phone();
            Console.WriteLine("ab");
            Console.Write("cde");
            // After ab and its newline, cde leaves the cursor on row 1 at column 3.
            Assert.Equal(1, Console.CursorTop);
            Assert.Equal(3, Console.CursorLeft);
        }

        [Fact]
        public void Cursor_SetBeyondTheText_PadsIt_AndTheNextWriteLandsThere()
        {
            using var phone = new Phone();
            Console.Write("ab");
            Console.SetCursorPosition(3, 2);
            Console.Write("X");
            // Row 2, column 3 past ab: two newlines add the missing rows and three spaces the
            // missing columns before X.
            Assert.Equal("ab\n\n   X", phone.View.Text);

            Console.CursorTop = 0;
            Console.CursorLeft = 1;
            Console.Write("Z");
            // Row 0 is expected to be four columns wide, the column the cursor was at after X,
            // with Z over b.
            Assert.Equal("aZ  \n\n   X", phone.View.Text);
        }

        [Fact]
        public void Clear_EmptiesTheConsole_AndPutsTheCursorAtTheStart()
        {
            using var phone = new Phone();
            Console.WriteLine("abc");
            Console.Clear();
            Assert.Equal(string.Empty, phone.View.Text);
            Console.Write("d");
            // The write after Clear lands at the start of the empty text.
            Assert.Equal("d", phone.View.Text);
        }
    }
}
