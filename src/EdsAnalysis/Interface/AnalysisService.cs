/*
 * Sets up the analysis environment and creates tile analyses from data folders. The constructor
 * registers an offline logger with a COM logger service, enables the advanced licence, and then
 * creates the runtime. Load and Dispose share a lock, and Load throws after disposal. Dispose
 * releases the runtime first, then unregisters the logger and releases the logger service, in
 * reverse order of setup.
 */
using System;
using ChemiSemSal.Services;
using Common.ComAdapters;
using ThermoScientific.Microanalysis.gen;

namespace ChemiSemSal.EdsAnalysis.Interface
{
    /// <summary>
    /// Analysis service.
    /// </summary>
    public class AnalysisService : IAnalysisService
    {
        private readonly ComAdapter<LoggerService> _loggerService;
        private readonly OfflineChemiSemLogger _offlineChemiSemLogger;
        private readonly ComAdapter<IRuntime> _chemiSemRuntime;
        private bool _disposed;
        private readonly object _mutex = new object();
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public AnalysisService()
        {
            ObjectsLifeTimeTracker.NotifyObjectCreated(this);

            _loggerService = new ComAdapter<LoggerService>(new LoggerServiceClass());
            _offlineChemiSemLogger = new OfflineChemiSemLogger();
            _loggerService.Call(service => service.RegisterLogger(_offlineChemiSemLogger));
            AdvancedChemiSemLicense.Enable();
            _chemiSemRuntime = new ComAdapter<IRuntime>(new RuntimeClass());
        }

        public ITileAnalysis Load(string dataPath, Image tileImage)
        {
            lock (_mutex)
            {
                EnsureValidUnsafe();

                // The new TileAnalysis takes none of this service's fields and is not tracked
                // here, so disposing the service leaves it alive; the caller must dispose it.
                return new TileAnalysis(dataPath, tileImage);
            }
        }

        public void Dispose()
        {
            lock (_mutex)
            {
                if (!_disposed)
                {
                    _chemiSemRuntime.Dispose();
                    // The same logger instance that was registered in the constructor is
                    // unregistered before the service adapter goes away.
                    _loggerService.Call(service => service.UnregisterLogger(_offlineChemiSemLogger));
                    _loggerService.Dispose();
                    
                    ObjectsLifeTimeTracker.NotifyObjectDisposed(this);

                    _disposed = true;
                }
            }
        }
        
        /// <summary>
        /// Ensure valid object state (<see cref="_disposed"/> is false).
        /// </summary>
        private void EnsureValidUnsafe()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException($"{GetType().Name} was already disposed.");
            }
        }
    }
}
