/*
 * Immutable quantitative map for one element, holding its image together with the intensity and
 * normalization factor that QuantAnalyzer takes from the engine's image metadata.
 */
using ChemiSemSal.EdsAnalysis.Interface;

namespace ChemiSemSal.EdsAnalysis
{
   internal class QuantMap: IQuantMap
   {
      #region Constructors

      public QuantMap(int atomicNumber,
         Image image,
         double intensity,
         double normalizationFactor)
      {
         AtomicNumber = atomicNumber;
         Image = image;
         Intensity = intensity;
         NormalizationFactor = normalizationFactor;
      }

      #endregion

      #region Interface Properties

      public int AtomicNumber { get; }
      public Image Image { get; }
      public double Intensity { get; }
      public double NormalizationFactor { get; }

      #endregion
   }
}
