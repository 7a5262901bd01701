// Stand-in for the toolkit: LSCSharpCore's image helper (a WPF ImageSource in the toolkit: the bitmap itself, as object, here).
using System.Drawing;

namespace LSCSharpCore.Helpers
{
    public static class ImageHelper
    {
        public static object ToImageSource(Bitmap bitmap) => bitmap;
    }
}
