/*
 * Immutable input for one tile analysis: the elements to colour, plus optional quant and gross
 * count settings, where null skips that analysis.
 */
using System.Collections.Generic;
using System.Linq;

namespace ChemiSemSal.EdsAnalysis.Interface
{
    public class AnalysisParameters
    {
        public AnalysisParameters(
            IEnumerable<ElementDefinition> elements,
            QuantAnalysisParameters? quantParameters,
            GrossCountAnalysisParameters? grossCountParameters)
        {
            // Copied into a list so later changes to the caller's sequence, or re-running a lazy
            // one, do not affect these parameters.
            Elements = elements.ToList();
            QuantParameters = quantParameters;
            GrossCountParameters = grossCountParameters;
        }
        
        public IEnumerable<ElementDefinition> Elements { get; }
        public QuantAnalysisParameters? QuantParameters { get; }
        public GrossCountAnalysisParameters? GrossCountParameters { get; }
    }
}
