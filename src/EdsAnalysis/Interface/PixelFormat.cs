/*
 * Pixel formats: 8-bit gray, 16-bit gray and 24-bit blue-green-red.
 */
namespace ChemiSemSal.EdsAnalysis.Interface;

public enum PixelFormat
{
    Gray8,
    Gray16,
    Bgr24
}
