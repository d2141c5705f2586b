/*
 * Selects whether quant maps are expressed as atomic or weight percentages.
 */
namespace ChemiSemSal.EdsAnalysis.Interface;

public enum QuantMapsType
{
    AtomicPercentage,
    WeightPercentage,
}
