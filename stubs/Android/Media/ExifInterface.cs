// Stand-in for Android.Media.ExifInterface and Orientation of Mono.Android: reads the orientation the camera wrote
// in the photo's EXIF data (through SkiaSharp's codec).
using System.IO;
using SkiaSharp;

namespace Android.Media
{
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        readonly int orientation;

        public ExifInterface(Stream inputStream)
        {
            using (inputStream)
            using (var codec = SKCodec.Create(inputStream))
                orientation = codec == null ? 0 : (int)codec.EncodedOrigin;
        }

        public ExifInterface(string filename) : this(File.OpenRead(filename))
        {
        }

        public int GetAttributeInt(string tag, int defaultValue)
        {
            return tag == TagOrientation && orientation != 0 ? orientation : defaultValue;
        }
    }

    public enum Orientation
    {
        Undefined = 0,
        Normal = 1,
        Rotate180 = 3,
        Rotate90 = 6,
        Rotate270 = 8
    }
}
