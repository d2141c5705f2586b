/*
 * Holds the gross-count maps of one analysis; the constructor copies the given sequence into a
 * list, so a lazy query runs once and later changes to its source are not seen.
 */
using System.Collections.Generic;
using System.Linq;
using ChemiSemSal.EdsAnalysis.Interface;

namespace ChemiSemSal.EdsAnalysis
{
   internal class GrossCountAnalysisResult: IGrossCountAnalysisResult
   {
      #region Constructors

      public GrossCountAnalysisResult(IEnumerable<GrossCountMap> maps)
      {
         Maps = maps.ToList();
      }

      #endregion

      #region Interface Properties

      public IEnumerable<IGrossCountMap> Maps { get; }

      #endregion
   }
}
