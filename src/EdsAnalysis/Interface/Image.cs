/*
 * Holds a tile image's pixel format, resolution and raw bytes; the byte array is stored as passed,
 * not copied.
 */
namespace ChemiSemSal.EdsAnalysis.Interface
{
    public class Image
    {
        public Image(PixelFormat pixelFormat, Resolution resolution, byte[] data)
        {
            PixelFormat = pixelFormat;
            Resolution = resolution;
            Data = data;
        }

        public PixelFormat PixelFormat { get; }
        public Resolution Resolution { get; }
        public byte[] Data { get; }
    }
}
