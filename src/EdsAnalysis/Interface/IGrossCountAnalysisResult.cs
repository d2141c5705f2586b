/*
 * Gross-count analysis result, given as a sequence of gross-count maps.
 */
using System.Collections.Generic;

namespace ChemiSemSal.EdsAnalysis.Interface;

public interface IGrossCountAnalysisResult
{
    IEnumerable<IGrossCountMap> Maps {get;}
}
