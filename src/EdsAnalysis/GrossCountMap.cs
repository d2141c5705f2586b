/*
 * Immutable gross-count map for one element; the image's maximum count is exposed both as
 * Intensity and, converted to double, as NormalizationFactor, so the two always carry the same
 * value.
 */
using ChemiSemSal.EdsAnalysis.Interface;

namespace ChemiSemSal.EdsAnalysis
{
   internal class GrossCountMap: IGrossCountMap
   {
      #region Constructors

      public GrossCountMap(int atomicNumber,
         Image image,
         uint maxValue)
      {
         AtomicNumber = atomicNumber;
         Image = image;
         Intensity = maxValue;
         NormalizationFactor = maxValue;
      }

      #endregion

      #region Interface Properties

      public int AtomicNumber { get; }
      public Image Image { get; }
      public uint Intensity { get; }
      public double NormalizationFactor { get; }

      #endregion
   }
}
