// Stand-in for Android.Graphics: colours, the font loaded from the assets, and a paint that measures text with
// fixed monospace proportions.
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public readonly record struct Color(byte R, byte G, byte B, byte A)
    {
        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color Black => Rgb(0, 0, 0);
        public static Color White => Rgb(255, 255, 255);
        public static Color Gray => Rgb(128, 128, 128);
        public static Color DarkGray => Rgb(169, 169, 169);
        public static Color Red => Rgb(255, 0, 0);
        public static Color DarkRed => Rgb(139, 0, 0);
        public static Color Green => Rgb(0, 128, 0);
        public static Color DarkGreen => Rgb(0, 100, 0);
        public static Color Blue => Rgb(0, 0, 255);
        public static Color DarkBlue => Rgb(0, 0, 139);
        public static Color Cyan => Rgb(0, 255, 255);
        public static Color DarkCyan => Rgb(0, 139, 139);
        public static Color Magenta => Rgb(255, 0, 255);
        public static Color DarkMagenta => Rgb(139, 0, 139);
        public static Color Yellow => Rgb(255, 255, 0);

        public static Color Rgb(int red, int green, int blue) => new Color((byte)red, (byte)green, (byte)blue, 255);
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;
    }

    public class Typeface : Java.Lang.Object
    {
        /// <summary>
        /// Fails as Android does when the font is not among the assets.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            try
            {
                mgr.Open(path).Dispose();
            }
            catch (IOException)
            {
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            }
            return new Typeface();
        }
    }

    public class Paint : Java.Lang.Object
    {
        public float TextSize { get; set; } = 28;

        /// <summary>
        /// Every char is half as wide as the text size, and as high.
        /// </summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            bounds.Left = bounds.Top = 0;
            bounds.Right = (int)(TextSize / 2 * (end - start));
            bounds.Bottom = (int)TextSize;
        }
    }
}
