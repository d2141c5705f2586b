/*
 * Loads a version-specific microscope implementation into its own AppDomain and exposes it as an
 * IMicroscope. The constructor only builds the paths and type name from the major version. The
 * domain and the instance are created lazily, on the first Microscope read under the lock. Dispose
 * disposes the instance if it exists, then unloads the domain, and marks the provider disposed so
 * later reads throw.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Policy;
using EdsMicroscopeInterfaces;

namespace ChemiSemSal.EdsAcquisition
{
    /// <summary>
    /// Microscope instance provider.
    /// </summary>
    internal class MicroscopeProvider : IDisposable
    {
        /// <summary>
        /// Lazy in its default thread-safe mode; if creation throws, the exception is cached and
        /// rethrown on every later read. Dispose checks IsValueCreated so it never triggers
        /// creation.
        /// </summary>
        private readonly Lazy<IMicroscope> _microscope;
        
        private string? _microscopeSubfolderName;
        private string? _microscopeAssemblyFilePath;
        private string? _microscopeClassName;
        /// <summary>
        /// Set only inside CreateMicroscopeUnsafe, so _domain stays null until the first Microscope
        /// read, and Dispose then has nothing to unload.
        /// </summary>
        private AppDomainSetup? _domainSetup;
        private AppDomain? _domain;
        private bool _disposed;
        private readonly object _mutex = new();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="microscopeMajorVersion">Microscope major version.</param>
        public MicroscopeProvider(int microscopeMajorVersion)
        {
            Initialize(microscopeMajorVersion);
            _microscope = new Lazy<IMicroscope>(CreateMicroscopeUnsafe);
        }

        /// <summary>
        /// Microscope object.
        /// </summary>
        public IMicroscope Microscope
        {
            get
            {
                lock (_mutex)
                {
                    EnsureValidUnsafe();

                    return _microscope.Value;
                }
            }
        }
        
        public void Dispose()
        {
            lock (_mutex)
            {
                if (!_disposed)
                {
                    if (_microscope.IsValueCreated)
                    {
                        // The instance lives in the domain, so it is disposed before that domain
                        // is unloaded.
                        _microscope.Value.Dispose();
                    }
                    
                    if (_domain != null)
                    {
                        AppDomain.Unload(_domain);
                    }
                    
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// Initializes internal state by microscope version.
        /// </summary>
        /// <param name="microscopeMajorVersion">Microscope major version.</param>
        private void Initialize(int microscopeMajorVersion)
        {
            // Paths are relative to the entry assembly's folder. For major version 35 this gives
            // <entry dir>\EdsMicroscope_35\EdsMicroscope_35.dll and the type
            // EdsMicroscope_35.Microscope.
            string executingAssemblyPath = Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location);
            _microscopeSubfolderName = $"EdsMicroscope_{microscopeMajorVersion}";
            string microscopeAssemblyFileName = $"EdsMicroscope_{microscopeMajorVersion}.dll";
            string microscopeSubfolderPath = Path.Combine(executingAssemblyPath, _microscopeSubfolderName);
            _microscopeAssemblyFilePath = Path.Combine(microscopeSubfolderPath, microscopeAssemblyFileName);
            _microscopeClassName = $"EdsMicroscope_{microscopeMajorVersion}.Microscope";
        }
        
        /// <summary>
        /// Creates microscope instance in application domain.
        /// </summary>
        /// <returns>Microscope instance.</returns>
        private IMicroscope CreateMicroscopeUnsafe()
        {
            try
            {
                // Process domain isolation is currently needed to prevent
                // system crash while dealing with offline store files.

                _domainSetup = new AppDomainSetup {ApplicationBase = Path.GetDirectoryName(_microscopeAssemblyFilePath)};
                // The domain's base directory is the version subfolder, so the loaded assembly's
                // dependencies resolve from there.
                _domain = AppDomain.CreateDomain("MicroscopeDomain", null, _domainSetup);

                return (IMicroscope) _domain.CreateInstanceFromAndUnwrap(
                    _microscopeAssemblyFilePath, 
                    _microscopeClassName);
            }
            catch (Exception exception)
            {
                // Any failure, including a missing assembly file or a failed cast, is wrapped
                // here; the inner exception keeps the cause.
                throw new Exception("Cannot create 'Microscope' instance.", exception);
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
