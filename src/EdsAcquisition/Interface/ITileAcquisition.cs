/*
 * Disposable tile acquisition that exposes its acquired data and saves asynchronously to a given
 * path.
 */
using System;
using System.Threading.Tasks;

namespace ChemiSemSal.EdsAcquisition.Interface;

public interface ITileAcquisition : IDisposable
{
    IAcquiredData AcquiredData {get;}

    Task Save(string path);
}
