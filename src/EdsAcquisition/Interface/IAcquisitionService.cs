/*
 * Service that reports whether it is enabled and asynchronously prepares a disposable tile
 * acquisition.
 */
using System;
using System.Threading.Tasks;

namespace ChemiSemSal.EdsAcquisition.Interface;

public interface IAcquisitionService : IDisposable
{
    bool IsEnabled { get; }

    Task<ITileAcquisition> Prepare();
}
