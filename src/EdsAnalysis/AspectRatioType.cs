/*
 * Aspect ratio kinds, where Unsupported is zero and so is also the enum's default value.
 */
namespace ChemiSemSal.EdsAnalysis;

enum AspectRatioType
{
    Unsupported = 0,
    Wide,
    Legacy
}
