/*
 * Gates tile acquisition behind a chain of startup checks and hands out acquisitions that each own
 * a microscope context. The constructor reads the installed microscope version, looks up the
 * minimal supported version for its major number, and checks the installation flag. If any check
 * fails, the constructor logs and leaves the provider null, which disables the service rather than
 * throwing. Prepare runs on the thread pool under the same lock as Dispose, so a prepare cannot
 * overlap disposal. The returned TileAcquisition takes ownership of the context, and the service
 * keeps only the provider, which it disposes once.
 */
using System;
using System.Threading.Tasks;
using ChemiSemSal.EdsAcquisition;
using ChemiSemSal.Services;

namespace ChemiSemSal.EdsAcquisition.Interface
{
    /// <summary>
    /// Acquisition service.
    /// </summary>
    public class AcquisitionService : IAcquisitionService
    {
        /// <summary>
        /// Null when a constructor check failed and again after Dispose; IsEnabled reports exactly
        /// this.
        /// </summary>
        private MicroscopeProvider? _provider;
        private bool _disposed;
        private readonly object _mutex = new();
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public AcquisitionService()
        {
            ObjectsLifeTimeTracker.NotifyObjectCreated(this);

            System.Version? version = MicroscopeVersionProvider.TryGetVersion();

            if (version == null)
            {
                LoggingService.Error("Microscope installation not found.");
                return;
            }

            System.Version? minimalSupportedVersion = SupportedPlatformVersions.TryGetMinimalSupportedVersion(version.Major);

            if (minimalSupportedVersion == null)
            {
                LoggingService.Warning($"Microscope '{version}' is not supported.");
                return;
            }

            if (version < minimalSupportedVersion)
            {
                LoggingService.Warning($"Microscope version '{version}' is too old." +
                                       $" Minimum supported version is '{minimalSupportedVersion}'.");
                return;
            }

            if (!ChemiSemInstallation.IsChemiSemInstalled)
            {
                LoggingService.Warning("ChemiSem is not installed.");
                return;
            }

            _provider = new MicroscopeProvider(version.Major);
        }

        public bool IsEnabled => _provider != null;
        
        public Task<ITileAcquisition> Prepare()
        {
            return Task.Run<ITileAcquisition>(() =>
            {
                lock (_mutex)
                {
                    // The disposal check runs first, so a disposed service throws
                    // ObjectDisposedException rather than the disabled error.
                    EnsureValidUnsafe();

                    if (!IsEnabled)
                    {
                        throw new InvalidOperationException("Acquisition service is disabled.");
                    }

                    EdsMicroscopeInterfaces.IMicroscope microscope = _provider!.Microscope;

                    microscope.EnableEdsSource();
                    microscope.PauseCcdCamera();
                    
                    // ForceNewContext runs before GetActiveContext, so the context fetched is the
                    // one just created.
                    microscope.ForceNewContext();
                    EdsMicroscopeInterfaces.IContext context = microscope.GetActiveContext();

                    EdsMicroscopeInterfaces.ISpectrumSource spectrumSource;
                    try
                    {
                        if (!context.IsValid)
                        {
                            throw new InvalidOperationException("Current context is already invalidated.");
                        }

                        spectrumSource = microscope.GetSpectrumSource();
                    }
                    catch
                    {
                        // Until the acquisition takes it over, the fetched context is disposed here.
                        context.Dispose();
                        throw;
                    }

                    // From here the acquisition owns the context and disposes it in its own
                    // Dispose.
                    return new TileAcquisition(context, spectrumSource);
                }
            });
        }

        public void Dispose()
        {
            lock (_mutex)
            {
                // Repeat calls do nothing, so the provider is disposed and the tracker notified
                // only once.
                if (!_disposed)
                {
                    if (_provider != null)
                    {
                        _provider.Dispose();
                        _provider = null;
                    }

                    ObjectsLifeTimeTracker.NotifyObjectDisposed(this);
                    
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// Ensure valid object state.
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
