// Stand-in for Android.Graphics.Bitmap, BitmapFactory, Matrix, Point, Rect and Color of Mono.Android, on SkiaSharp:
// photos are really decoded (no EXIF rotation applied, as on Android), sampled, rotated, scaled and JPEG-encoded.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    /// <summary>
    /// Decodes, transforms and JPEG-encodes images, each Bitmap holding its SkiaSharp pixels.
    /// </summary>
    public class Bitmap : Java.Lang.Object
    {
        internal SKBitmap Pixels;

        internal Bitmap(SKBitmap pixels)
        {
            Pixels = pixels;
        }

        public int Width => Pixels.Width;
        public int Height => Pixels.Height;

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using var image = SKImage.FromBitmap(Pixels);
            using var data = image.Encode(SKEncodedImageFormat.Jpeg, quality);
            data.SaveTo(stream);
            return true;
        }

        /// <summary>The region of <paramref name="source"/> transformed by <paramref name="m"/>, moved to start at 0,0.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // Unlike Android, which throws IllegalArgumentException for a region outside the
            // source, this stub does not check the region, and it ignores filter.
            var matrix = m?.Value ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
            using (var canvas = new SKCanvas(result))
            {
                canvas.SetMatrix(SKMatrix.CreateTranslation(-bounds.Left, -bounds.Top).PreConcat(matrix));
                canvas.DrawBitmap(source.Pixels, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height));
            }
            return new Bitmap(result);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            return new Bitmap(src.Pixels.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? SKSamplingOptions.Default : new SKSamplingOptions(SKFilterMode.Nearest)));
        }

        public void Recycle()
        {
            Pixels.Dispose();
        }

        public enum CompressFormat
        {
            Jpeg
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            return DecodeByteArray(data, offset, length, null);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            return Decode(new MemoryStream(data, offset, length), opts);
        }

        public static Bitmap DecodeStream(Stream @is, Rect outPadding, Options opts)
        {
            // This stub closes the stream after decoding, which Android's DecodeStream does not
            // do, and it never fills outPadding.
            using (@is)
                return Decode(@is, opts);
        }

        /// <summary>Reads the size only (InJustDecodeBounds) or decodes, sampled down by the largest power of two
        /// not above InSampleSize, as Android does. Null for data that is no image.</summary>
        static Bitmap Decode(Stream stream, Options opts)
        {
            using var codec = SKCodec.Create(stream);
            if (codec == null)
                return null;
            int sample = 1;
            while (opts != null && sample * 2 <= opts.InSampleSize)
                sample *= 2;
            int width = codec.Info.Width / sample, height = codec.Info.Height / sample;
            if (opts != null)
            {
                opts.OutWidth = width;
                opts.OutHeight = height;
                if (opts.InJustDecodeBounds)
                    return null;
            }
            var full = SKBitmap.Decode(codec);
            if (sample == 1)
                return new Bitmap(full);
            using (full)
                return new Bitmap(full.Resize(new SKImageInfo(width, height), SKSamplingOptions.Default));
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Value = SKMatrix.Identity;

        public void SetRotate(float degrees)
        {
            Value = SKMatrix.CreateRotationDegrees(degrees);
        }
    }

    public class Point : Java.Lang.Object
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Empty in this stub, unlike Android's Rect, which carries Left, Top, Right and Bottom.
    /// </summary>
    public class Rect : Java.Lang.Object
    {
    }

    public struct Color
    {
        readonly int argb;

        Color(int argb)
        {
            this.argb = argb;
        }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static explicit operator int(Color c) => c.argb;
    }
}
