/*
 * Analysis result that pairs a quant result with a gross-count result.
 */
namespace ChemiSemSal.EdsAnalysis.Interface;

public interface IAnalysisResult
{
    IQuantAnalysisResult     Quant     {get;}
    IGrossCountAnalysisResult GrossCount {get;}
}
