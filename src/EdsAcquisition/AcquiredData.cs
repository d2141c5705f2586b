/*
 * Immutable snapshot of a detector reading: total counts as a long and count rate as a uint, both
 * fixed at construction.
 */
using ChemiSemSal.EdsAcquisition.Interface;

namespace ChemiSemSal.EdsAcquisition
{
    internal class AcquiredData : IAcquiredData
    {
        public AcquiredData(long totalCounts, uint countRate)
        {
            TotalCounts = totalCounts;
            CountRate = countRate;
        }

        public long TotalCounts { get; }
        public uint CountRate { get; }
    }
}
