// Stand-in for Android's graphics, views and widgets (Mono.Android is not served here): plain
// holders of what the renderers set. Nothing is drawn on the stand-in device; the headless Forms
// platform shows the app as text.
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public byte R, G, B, A;
    }

    public static class PorterDuff
    {
        public enum Mode { SrcIn = 5 }
    }

    public class Typeface
    {
        /// <summary>Fails as Android does when the font is not among the app's assets.</summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            // Only checks that the asset opens; unlike Android, the font data is never read, so
            // any readable file gives a Typeface.
            using (mgr.Open(path)) return new Typeface();
        }
    }

    /// <summary>A blank (transparent) bitmap: the stand-in device has no artwork.</summary>
    public class Bitmap
    {
        /// <summary>
        /// Android's Bitmap has no public constructor; its bitmaps come from Bitmap.CreateBitmap.
        /// </summary>
        public Bitmap(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }

        public enum CompressFormat { Png }

        /// <summary>Writes the bitmap as a PNG (8-bit RGBA, all pixels transparent).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < Height; y++) z.Write(new byte[1 + 4 * Width]);
            stream.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, Width); BigEndian(header, 4, Height);
            header[8] = 8; header[9] = 6;
            Chunk(stream, "IHDR", header);
            Chunk(stream, "IDAT", raw.ToArray());
            Chunk(stream, "IEND", new byte[0]);
            return true;
        }

        static void BigEndian(byte[] b, int at, int v) { for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> (24 - 8 * i)); }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BigEndian(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
            }
            BigEndian(b, 8 + data.Length, (int)~crc);
            s.Write(b);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        /// <summary>
        /// Empty, unlike Android, which tints the drawable through the filter.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }

    public class GradientDrawable : Drawable
    {
        /// <summary>
        /// These setters keep nothing, unlike Android's, which shape and paint the drawable.
        /// </summary>
        public void SetCornerRadius(float radius) { }
        public void SetColor(Color argb) { }
        public void SetStroke(int width, Color color) { }
    }
}

namespace Android.Views
{
    public class View
    {
        public View(Android.Content.Context context) { Context = context; }
        public Android.Content.Context Context { get; }
        public Android.Content.Res.Resources Resources => Context.Resources;
        public Android.Graphics.Drawables.Drawable Background { get; set; }
        /// <summary>
        /// Always null, which Android gives only for a view not attached to a window; Invalidate
        /// below redraws nothing.
        /// </summary>
        public Android.OS.IBinder WindowToken => null;
        public void Invalidate() { }
        public void SetWillNotDraw(bool willNotDraw) { }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager
    {
        /// <summary>The stand-in device has no soft keyboard: there is none to hide.</summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Android.Content.Context context) : base(context) { }
        public Android.Graphics.Typeface Typeface { get; set; }
        public string Hint { get; set; }
        public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }
        public void SetHintTextColor(Android.Graphics.Color color) { }
        public void SetImeActionLabel(string label, Android.Views.InputMethods.ImeAction actionId) { }
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public class EditorActionEventArgs : EventArgs { }
    }

    public class EditText : TextView
    {
        public EditText(Android.Content.Context context) : base(context) { }
    }

    public class ProgressBar : Android.Views.View
    {
        public ProgressBar(Android.Content.Context context) : base(context) { }
        public Android.Graphics.Drawables.Drawable ProgressDrawable { get; } = new Android.Graphics.Drawables.Drawable();
        public Android.Content.Res.ColorStateList ProgressTintList { get; set; }
    }
}
