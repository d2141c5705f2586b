// Stand-in for the platform's EdsMicroscopeInterfaces assembly, which is not available here: the
// contract between the library and the device class that MicroscopeProvider loads.
using System;
using ThermoScientific.Microanalysis.gen;

namespace EdsMicroscopeInterfaces
{
    public interface IMicroscope : IDisposable
    {
        void EnableEdsSource();
        void PauseCcdCamera();

        /// <summary>Makes a new active context; the one before it is no longer valid.</summary>
        void ForceNewContext();
        IContext GetActiveContext();
        ISpectrumSource GetSpectrumSource();
    }

    public interface IContext : IDisposable
    {
        bool IsValid { get; }

        /// <summary>Writes the tile of this context to the folder and finishes the promise.</summary>
        void Save(string path, MaPromise promise);
    }

    public interface ISpectrumSource
    {
        /// <summary>The counts since the last Reset.</summary>
        IAcquiredData AcquiredData { get; }
        void Reset();
    }

    public interface IAcquiredData
    {
        long TotalCounts { get; }
        uint CountRate { get; }
    }
}
