using Android.Text;
using Java.Lang;

namespace RalvoVio.IDE.Views
{
    /// <summary>
    /// Input filter that rejects any new text and keeps the existing one.
    /// </summary>
    internal class UneditableInputFilter : Java.Lang.Object, IInputFilter
    {
        public UneditableInputFilter()
        {
        }

        /// <summary>
        /// Any inserted text becomes empty, and a deletion or replacement gets back the chars it
        /// would remove, so the text never changes.
        /// </summary>
        public ICharSequence? FilterFormatted(ICharSequence? source, int start, int end, ISpanned? dest, int dstart, int dend)
        {
            //ban any new char
            if (source.Length() >= 1 && dstart == dend)
                return new Java.Lang.String();

            //keep the text that was already there
            return new Java.Lang.String(dest.SubSequence(dstart, dend));
        }
    }
}
