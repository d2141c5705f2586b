/*
 * Quant map shaped like a gross-count map, except that its intensity is a double rather than an
 * unsigned integer.
 */
namespace ChemiSemSal.EdsAnalysis.Interface;

public interface IQuantMap
{
    int              AtomicNumber        {get;}
    Image            Image               {get;}
    double           Intensity           {get;}
    double           NormalizationFactor {get;}
}
