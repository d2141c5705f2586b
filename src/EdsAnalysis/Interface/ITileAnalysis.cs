/*
 * Disposable tile analysis with an unsigned total count that runs an analysis asynchronously for
 * given parameters.
 */
using System;
using System.Threading.Tasks;

namespace ChemiSemSal.EdsAnalysis.Interface;

public interface ITileAnalysis : IDisposable
{
    ulong                    TotalCounts {get;}
    Task<IAnalysisResult> Analyze(AnalysisParameters parameters);
}
