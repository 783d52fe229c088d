/*
 * Checks reading from the console while keys go into its view: ReadLine, Read and ReadKey with and
 * without interception, what Del, taps and soft keyboard deletes may change, when the keyboard
 * shows, and the insertion menu. Each read starts as a task so the test thread can type while it
 * waits.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Views.InputMethods;
using Launcher;
using Xunit;
using Console = RalvoVio.Console;
using Id = Android.Resource.Id;

namespace RalvoVio.Tests
{
    public class ReadTests
    {
        [Fact]
        public void ReadLine_ReturnsTheTypedLine_WhichStaysOnScreen()
        {
            using var phone = new Phone();
            Console.Write("Name? ");
            // The task keeps the read pending while Type waits for the console to settle into it
            // and then presses the keys.
            var line = Console.ReadLineAsync();
            phone.Type("Bob\n");
            Assert.Equal("Bob", Phone.Result(line));
            Console.Write("!");
            // The typed line and its newline stay in the text, so the later write lands on the
            // next line.
            Assert.Equal("Name? Bob\n!", phone.View.Text);
        }

        [Fact]
        public void ReadLine_OfEnterAlone_IsEmpty()
        {
            using var phone = new Phone();
            Console.WriteLine("a");
            // Reads straight from the view rather than through Console; Enter alone gives an empty
            // string.
            var line = phone.View.ReadLineAsync();
            phone.Type("\n");
            Assert.Equal(string.Empty, Phone.Result(line));
        }

        [Fact]
        public void Read_ReturnsTheTypedChar_WhichStays_EvenAfterAnInterceptedKey()
        {
            using var phone = new Phone();
            // ReadKey blocks, so it runs on the pool; true intercepts the key, keeping its char
            // out of the text.
            var key = Task.Run(() => Console.ReadKey(true));
            phone.Type("q");
            Phone.Result(key);
            var c = Console.ReadAsync();
            phone.Type("x");
            Assert.Equal('x', (char)Phone.Result(c));
            // Only x is on screen: the intercepted q left nothing behind.
            Assert.Equal("x", phone.View.Text);
        }

        [Fact]
        public void ReadKey_Intercepted_GivesTheKeyAndModifiers_AndLeavesNoChar()
        {
            using var phone = new Phone();
            var key = Task.Run(() => Console.ReadKey(true));
            phone.Press(Keycode.A, MetaKeyStates.ShiftOn | MetaKeyStates.AltOn);
            // Shift gives the upper-case char; the three flags are shift, alt and control, in that
            // order.
            Assert.Equal(new ConsoleKeyInfo('A', ConsoleKey.A, true, true, false), Phone.Result(key));
            Assert.Equal(string.Empty, phone.View.Text);

            //a digit, Enter and space give their keys
            var keys = Task.Run(() => new[] { Console.ReadKey(true).Key, Console.ReadKey(true).Key, Console.ReadKey(true).Key });
            phone.Type("5\n ");
            Assert.Equal(new[] { ConsoleKey.D5, ConsoleKey.Enter, ConsoleKey.Spacebar }, Phone.Result(keys));
        }

        [Fact]
        public void ReadKeyAsync_GivesTheLowerCaseLettersKey_AndLeavesTheChar()
        {
            using var phone = new Phone();
            var key = Console.ReadKeyAsync();
            phone.Type("b");
            // Without interception the char b stays in the text, and its key is ConsoleKey.B even
            // though b is lower case.
            Assert.Equal(new ConsoleKeyInfo('b', ConsoleKey.B, false, false, false), Phone.Result(key));
            Assert.Equal("b", phone.View.Text);
        }

        [Fact]
        public void ReadKey_InterceptedFromTheSoftKeyboard_LeavesNoChar()
        {
            using var phone = new Phone();
            Console.Write("ab");
            var key = Task.Run(() => Console.ReadKey(true));
            // Connect waits for the read to settle and takes the connection the soft keyboard
            // would get; CommitText then runs on the main thread, as the keyboard's calls would.
            var ic = phone.Connect();
            phone.OnMain(() => ic.CommitText("c", 1));
            Assert.Equal('c', Phone.Result(key).KeyChar);
            Assert.Equal("ab", phone.View.Text);
        }

        [Fact]
        public void Reading_DelCannotEraseEarlierOutput()
        {
            using var phone = new Phone();
            Console.Write("ab");
            var line = Console.ReadLineAsync();
            // With ab as earlier output the first Del deletes nothing; after cd the second Del
            // takes d, so the line is c and the screen shows abc and the newline.
            phone.Press(Keycode.Del);
            phone.Type("cd");
            phone.Press(Keycode.Del);
            phone.Type("\n");
            Assert.Equal("c", Phone.Result(line));
            Assert.Equal("abc\n", phone.View.Text);
        }

        [Fact]
        public void Reading_ATapInEarlierOutputGoesBack_OneInTheTypedTextStays()
        {
            using var phone = new Phone();
            Console.Write("ab");
            var line = Console.ReadLineAsync();
            phone.Type("cd");
            // Index 1 falls inside the earlier ab, so the typed e lands at the end of the typed
            // text instead, giving abcde.
            phone.OnMain(() => { phone.View.SetSelection(1); return 0; });
            phone.Type("e");
            Assert.Equal("abcde", phone.View.Text);

            // Index 3 lies between c and d in the typed text, so the cursor stays there and xy
            // goes in: abc, then xy, then de.
            phone.OnMain(() => { phone.View.SetSelection(3); return 0; });
            phone.Type("xy");
            Assert.Equal("abcxyde", phone.View.Text);
            phone.Type("\n");
            Phone.Result(line);
        }

        [Fact]
        public void Reading_SoftKeyboardDeletesCannotEraseEarlierOutput()
        {
            using var phone = new Phone();
            Console.Write("ab");
            var line = Console.ReadLineAsync();
            var ic = phone.Connect();
            phone.OnMain(() => ic.CommitText("cd", 1));

            //more than one char at once: swallowed
            phone.OnMain(() => ic.DeleteSurroundingText(3, 0));
            Assert.Equal("abcd", phone.View.Text);
            //typed text goes
            phone.OnMain(() => ic.DeleteSurroundingText(1, 0));
            phone.OnMain(() => ic.DeleteSurroundingText(1, 0));
            Assert.Equal("ab", phone.View.Text);
            //at the read start: swallowed
            phone.OnMain(() => ic.DeleteSurroundingText(1, 0));
            Assert.Equal("ab", phone.View.Text);

            phone.Type("\n");
            // Both typed chars were deleted, so Enter ends an empty line.
            Assert.Equal(string.Empty, Phone.Result(line));
        }

        [Fact]
        public void Reading_ShowsTheKeyboard_ATapShowsItAgain_AndItHidesAfter()
        {
            using var phone = new Phone();
            var line = Console.ReadLineAsync();
            // The keyboard shows once the read has settled; after it is hidden by hand, a click on
            // the view during the read brings it back.
            Assert.True(Keyboard.WaitForRead(phone.View, Phone.Wait));
            Assert.True(phone.Ime.IsKeyboardShown);

            phone.Ime.HideSoftInputFromWindow(phone.View.WindowToken, HideSoftInputFlags.None);
            phone.OnMain(() => phone.View.PerformClick());
            Assert.True(phone.Ime.IsKeyboardShown);

            phone.Type("\n");
            Phone.Result(line);
            Assert.False(phone.Ime.IsKeyboardShown);
            //a tap outside a read leaves it hidden
            phone.OnMain(() => phone.View.PerformClick());
            Assert.False(phone.Ime.IsKeyboardShown);
        }

        [Fact]
        public void InsertionMenu_HasNoShare_AndPasteAndCutOnlyOutsideReads()
        {
            using var phone = new Phone();
            // Outside a read the callback drops only Share; during a read it drops Cut and Paste
            // as well.
            Assert.Equal(new[] { Id.Cut, Id.Paste }, InsertionMenu(phone));

            var line = Console.ReadLineAsync();
            Assert.True(Keyboard.WaitForRead(phone.View, Phone.Wait));
            Assert.Empty(InsertionMenu(phone));
            phone.Type("\n");
            Phone.Result(line);
        }

        //what is left of the text view's insertion menu once the console's callback has made it
        private static int[] InsertionMenu(Phone phone)
        {
            // Adds the three items to a bare menu, lets the callback's OnCreateActionMode prune it
            // with a null mode, and keeps the ids still found, in the given order.
            var items = new[] { Id.Cut, Id.Paste, Id.ShareText };
            var menu = new Menu();
            foreach (var item in items)
                menu.Add(0, item, 0, string.Empty);
            phone.View.CustomInsertionActionModeCallback.OnCreateActionMode(null, menu);
            return items.Where(item => menu.FindItem(item) != null).ToArray();
        }
    }
}
