using ChemiSemSal.EdsAnalysis.Interface;

namespace ChemiSemSal.EdsAnalysis
{
   /// <summary>
   /// Either part is null when its analysis was not asked for.
   /// </summary>
   internal class AnalysisResult: IAnalysisResult
   {
      #region Constructors

      public AnalysisResult(IQuantAnalysisResult quant,
         IGrossCountAnalysisResult grossCount)
      {
         Quant = quant;
         GrossCount = grossCount;
      }

      #endregion

      #region Interface Properties

      public IQuantAnalysisResult Quant { get; }
      public IGrossCountAnalysisResult GrossCount { get; }

      #endregion
   }
}
