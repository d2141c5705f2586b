// Stand-in for the microscope device of platform version 37, which is not available here. A plain
// device: a fixed count rate and a fixed sample on a 768x512 scan, iron on the left half and silicon
// on the right, with counts at seeded random positions. MicroscopeProvider loads it into an
// AppDomain of its own, so everything it hands out derives from MarshalByRefObject.
using System;
using System.Globalization;
using System.IO;
using EdsMicroscopeInterfaces;
using ThermoScientific.Microanalysis.gen;

namespace EdsMicroscope_37
{
    public class Microscope : MarshalByRefObject, IMicroscope
    {
        private readonly object _mutex = new();
        private readonly SpectrumSource _spectrumSource = new();
        private Context? _activeContext;

        public void EnableEdsSource() => _spectrumSource.Enable();

        /// <summary>There is no camera here to pause.</summary>
        public void PauseCcdCamera()
        {
        }

        public void ForceNewContext()
        {
            lock (_mutex)
            {
                _activeContext?.Invalidate();
                _activeContext = new Context();
            }
        }

        public IContext GetActiveContext()
        {
            lock (_mutex)
            {
                return _activeContext ?? throw new InvalidOperationException("No context was made.");
            }
        }

        public ISpectrumSource GetSpectrumSource() => _spectrumSource;

        public void Dispose()
        {
            lock (_mutex)
            {
                _activeContext?.Invalidate();
            }
        }
    }

    internal static class Detector
    {
        public const uint CountRate = 10000;

        public static long CountsSince(DateTime start) => (long) ((DateTime.UtcNow - start).TotalSeconds * CountRate);
    }

    internal class AcquiredData(long totalCounts, uint countRate) : MarshalByRefObject, IAcquiredData
    {
        public long TotalCounts => totalCounts;
        public uint CountRate => countRate;
    }

    internal class SpectrumSource : MarshalByRefObject, ISpectrumSource
    {
        private readonly object _mutex = new();
        private DateTime? _countingSince;

        /// <summary>Counts arrive once the EDS source is enabled.</summary>
        public void Enable()
        {
            lock (_mutex) _countingSince ??= DateTime.UtcNow;
        }

        public IAcquiredData AcquiredData
        {
            get
            {
                lock (_mutex)
                {
                    return new AcquiredData(_countingSince is { } start ? Detector.CountsSince(start) : 0, Detector.CountRate);
                }
            }
        }

        public void Reset()
        {
            lock (_mutex)
            {
                if (_countingSince != null)
                {
                    _countingSince = DateTime.UtcNow;
                }
            }
        }
    }

    internal class Context : MarshalByRefObject, IContext
    {
        private const int ScanWidth = 768, ScanHeight = 512;
        private const double IronKa = 6375, SiliconKa = 1724, BeamEnergy = 15000;
        private readonly DateTime _made = DateTime.UtcNow;
        private volatile bool _valid = true;

        public bool IsValid => _valid;

        public void Invalidate() => _valid = false;

        /// <summary>Writes the counts since the context was made, then finishes the promise.</summary>
        public void Save(string path, MaPromise promise)
        {
            if (!_valid)
            {
                promise.SetFailed("The context is no longer valid.");
                return;
            }

            try
            {
                Directory.CreateDirectory(path);
                var random = new Random(37);
                long counts = Detector.CountsSince(_made);

                using (var stream = new StreamWriter(Path.Combine(path, "stream.ced")))
                {
                    stream.WriteLine($"{ScanWidth} {ScanHeight}");

                    for (long i = 0; i < counts; i++)
                    {
                        int x = random.Next(ScanWidth), y = random.Next(ScanHeight);
                        double energy = (x < ScanWidth / 2 ? IronKa : SiliconKa) + random.Next(-50, 51);
                        stream.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", x, y, energy));
                    }
                }

                File.WriteAllText(Path.Combine(path, "descriptor.txt"), $"BeamEnergy={BeamEnergy}\n");
                promise.SetDone();
            }
            catch (Exception exception)
            {
                promise.SetFailed(exception.Message);
            }
        }

        public void Dispose() => Invalidate();
    }
}
