// The ids of Resources/, as the Android build would generate them; written by hand, since this build has no
// Android resource step.
namespace RalvoVio.IDE.Views
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int color_cursor = 0x7F020000;
        }
    }
}
