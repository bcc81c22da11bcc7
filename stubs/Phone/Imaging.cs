// Stand-in for the phone's imaging (System.Windows.Media.Imaging): bitmaps decoded from a stream,
// and the SaveJpeg extension that resizes and encodes them, done with SixLabors.ImageSharp.
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions
    {
        None = 0,
    }

    public abstract class BitmapSource
    {
        internal Image<Rgba32> Pixels;
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapCreateOptions CreateOptions { get; set; }

        public void SetSource(Stream streamSource)
        {
            this.Pixels = Image.Load<Rgba32>(streamSource);
        }
    }

    /// <summary>
    /// The phone's WriteableBitmap gives its pixels as a public int array; here they are held only
    /// as an ImageSharp image.
    /// </summary>
    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(BitmapSource source)
        {
            this.Pixels = source.Pixels.Clone();
        }

        public int PixelWidth
        {
            get { return this.Pixels.Width; }
        }

        public int PixelHeight
        {
            get { return this.Pixels.Height; }
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using (var resized = bitmap.Pixels.Clone(image => image.Resize(targetWidth, targetHeight)))
            {
                resized.SaveAsJpeg(targetStream, new JpegEncoder { Quality = quality });
            }
        }
    }
}
