/*
 * Holds the maps binning; a non-null instance in AnalysisParameters turns on gross count analysis.
 */
namespace ChemiSemSal.EdsAnalysis.Interface
{
    public class GrossCountAnalysisParameters
    {
        public GrossCountAnalysisParameters(int mapsBinning)
        {
            MapsBinning = mapsBinning;
        }

        public int MapsBinning { get; }
    }
}
