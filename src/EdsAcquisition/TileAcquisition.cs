/*
 * Owns one microscope context and the spectrum source fetched with it, reads live acquisition
 * counters and saves the acquired data to a path. Every member serialises on one lock and throws
 * once disposed. Save runs on the thread pool: it checks that the context is still valid, resets
 * the spectrum source, starts the context's save with a promise, and blocks on the paired future.
 * The returned task therefore ends only when the save does. Dispose disposes the context and drops
 * both references; the spectrum source itself is not disposed here.
 */
using System;
using System.Threading.Tasks;
using ChemiSemSal.ComAdapters;
using ChemiSemSal.EdsAcquisition.Interface;
using ChemiSemSal.Services;
using EdsMicroscopeInterfaces;

namespace ChemiSemSal.EdsAcquisition
{
    /// <summary>
    /// Tile acquisition.
    /// </summary>
    internal class TileAcquisition : ITileAcquisition
    {
        private IContext? _context;
        private ISpectrumSource? _spectrumSource;
        private bool _disposed;
        private readonly object _mutex = new();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="spectrumSource">Spectrum source.</param>
        public TileAcquisition(IContext context, ISpectrumSource spectrumSource)
        {
            ObjectsLifeTimeTracker.NotifyObjectCreated(this);
            
            _context = context;
            _spectrumSource = spectrumSource;
        }
        
        public Interface.IAcquiredData AcquiredData
        {
            get
            {
                lock (_mutex)
                {
                    EnsureValidUnsafe();
                    EdsMicroscopeInterfaces.IAcquiredData acquiredData = _spectrumSource!.AcquiredData;
                    // The counters are copied into a local AcquiredData, so the caller holds no
                    // reference to the microscope's object.
                    return new AcquiredData(acquiredData.TotalCounts, acquiredData.CountRate);
                }
            }
        }

        public void Dispose()
        {
            lock (_mutex)
            {
                if (!_disposed)
                {
                    _context!.Dispose();
                    _context = null;
                    _spectrumSource = null;
                    
                    ObjectsLifeTimeTracker.NotifyObjectDisposed(this);
                    
                    _disposed = true;
                }
            }
        }
        
        public Task Save(string path)
        {
            return Task.Run(() =>
            {
                lock (_mutex)
                {
                    EnsureValidUnsafe();

                    if (!_context!.IsValid)
                    {
                        throw new InvalidOperationException(
                            "ChemiSem context was unexpectedly invalidated.");
                    }

                    // The source is reset before the save starts. Because this runs under the
                    // lock, AcquiredData reads wait until the whole save has finished.
                    _spectrumSource!.Reset();

                    using (PromiseAdapter promise = new())
                    using (FutureAdapter future = promise.Future)
                    {
                        promise.Call(p => _context.Save(path, p));
                        // Blocking here keeps the lock for the whole save. Leaving the using
                        // blocks disposes the future first, which cancels and waits on it, and
                        // then the promise.
                        future.WaitAsync().Wait();
                    }
                }
            });
        }

        private void EnsureValidUnsafe()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException($"{GetType().Name} was already disposed.");
            }
        }
    }
}
