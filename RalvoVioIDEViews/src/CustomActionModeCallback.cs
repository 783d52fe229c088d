using Android.Views;

namespace RalvoVio.IDE.Views
{
    /// <summary>
    /// The console's insertion menu: no share item, and paste and cut only while ShouldShowPasteAndCut.
    /// </summary>
    public class CustomActionModeCallback : Java.Lang.Object, ActionMode.ICallback
    {
        /// <summary>
        /// True to keep the paste and cut items in the menu.
        /// </summary>
        public bool ShouldShowPasteAndCut { get; set; }

        public bool OnCreateActionMode(ActionMode? mode, IMenu? menu)
        {
            //remove the share button
            menu?.RemoveItem(Android.Resource.Id.ShareText);

            if (!ShouldShowPasteAndCut)
            {
                menu?.RemoveItem(Android.Resource.Id.Paste);
                menu?.RemoveItem(Android.Resource.Id.Cut);
            }
            return true;
        }

        public bool OnPrepareActionMode(ActionMode? mode, IMenu? menu)
        {
            return false;
        }

        public bool OnActionItemClicked(ActionMode? mode, IMenuItem? item)
        {
            return false;
        }

        public void OnDestroyActionMode(ActionMode? mode)
        {
        }
    }
}
