/*
 * Gross-count map that ties an atomic number to an image, an unsigned integer intensity and a
 * normalization factor.
 */
namespace ChemiSemSal.EdsAnalysis.Interface;

public interface IGrossCountMap
{
    int              AtomicNumber        {get;}
    Image            Image               {get;}
    uint             Intensity           {get;}
    double           NormalizationFactor {get;}
}
