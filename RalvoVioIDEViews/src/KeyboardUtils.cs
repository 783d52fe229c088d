using Android.Content;
using Android.Views;
using Android.Views.InputMethods;

namespace RalvoVio.Common
{
    public static class KeyboardUtils
    {
        /// <summary>
        /// Shows the soft keyboard for the view.
        /// </summary>
        public static void ShowKeyboard(Context context, View view, ShowFlags flags)
        {
            var imm = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
            imm.ShowSoftInput(view, flags);
        }

        /// <summary>
        /// Hides the soft keyboard from the view's window.
        /// </summary>
        public static void HideKeyboard(Context context, View view)
        {
            var imm = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }
    }
}
