using System;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views.InputMethods;

namespace RalvoVio.IDE.Views
{
    public class ConsoleInputConnectionWrapper : InputConnectionWrapper
    {
        public ConsoleInputConnectionWrapper(IInputConnection target, bool mutable) : base(target, mutable)
        {
        }

        public ConsoleInputConnectionWrapper(IInputConnection target, global::RalvoVio.IDE.Views.ConsoleView consoleView, bool mutable) : base(target, mutable)
        {
            this.consoleView = consoleView;

        }

        protected ConsoleInputConnectionWrapper(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Requests that differ by more than one char, such as select all then delete, are ignored.
        /// </summary>
        public override bool DeleteSurroundingText(int beforeLength, int afterLength)
        {
            //ignore select all + del
            if (beforeLength - afterLength > 1 || afterLength - beforeLength > 1)
                return true;

            //update readingStartIndex if something was written without the console knowing
            //this case was missed in the console written event, it happens on samsung J2 (API 21)
            //when you press any number when the console does not have a starting index
            //this is a failsafe
            //the char that is asking to be deleted is being written without notifying this input
            //connection, so by ignoring the delete request/making sure we dont delete some char before
            //the reading start index, we are solving the issue
            try
            {
                var textBeforeChanging = GetExtractedText(new ExtractedTextRequest(), 0);

                var selectionStart = textBeforeChanging?.SelectionStart;

                // Deletes at or before the read start are swallowed so earlier output stays; a
                // null selection start compares false and the delete goes through.
                if (selectionStart <= DontDeleteBeforeIndex)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return base.DeleteSurroundingText(beforeLength, afterLength);
        }

        /// <summary>
        /// 0 without a view, so the check only blocks deleting at index 0.
        /// </summary>
        private int DontDeleteBeforeIndex
        {
            get
            {
                if (consoleView != null)
                    return consoleView.ReadingStartIndex;
                return 0;
            }
        }

        bool readFinished;

        global::RalvoVio.IDE.Views.ConsoleView consoleView;
    }
}
