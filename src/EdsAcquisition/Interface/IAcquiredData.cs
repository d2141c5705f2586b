/*
 * Read-only figures for acquired data: a signed 64-bit total count and an unsigned count rate.
 */
namespace ChemiSemSal.EdsAcquisition.Interface;

public interface IAcquiredData
{
    long          TotalCounts { get; }
    uint          CountRate   { get; }
}
