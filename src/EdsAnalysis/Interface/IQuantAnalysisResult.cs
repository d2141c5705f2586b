/*
 * Quant analysis result, given as a sequence of quant maps.
 */
using System.Collections.Generic;

namespace ChemiSemSal.EdsAnalysis.Interface;

public interface IQuantAnalysisResult
{
    IEnumerable<IQuantMap> Maps { get; }
}
