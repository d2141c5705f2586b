/*
 * Holds the quant maps type; a non-null instance in AnalysisParameters turns on quant analysis.
 */
namespace ChemiSemSal.EdsAnalysis.Interface
{
    public class QuantAnalysisParameters
    {
        public QuantAnalysisParameters(QuantMapsType mapsType)
        {
            MapsType = mapsType;
        }

        public QuantMapsType MapsType { get; }
    }
}
