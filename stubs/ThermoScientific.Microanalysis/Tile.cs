// Stand-in for the vendor's Microanalysis COM library (ThermoScientific.Microanalysis.gen), which is
// not available here: the loader and the spectrum reader of a saved tile folder. The folder holds
// stream.ced (first line "<scan width> <scan height>", then one line "<x> <y> <energy eV>" per X-ray
// count) and descriptor.txt ("BeamEnergy=<eV>").
using System.Globalization;
using System.IO;
using System.Linq;

namespace ThermoScientific.Microanalysis.gen
{
    public interface ISceneMetadata
    {
        double BeamEnergy { get; }
    }

    public interface IQuantMetadata
    {
        ISceneMetadata Scene { get; }
    }

    public interface IEdsDescriptor
    {
        IQuantMetadata Metadata { get; }
    }

    public interface EdsExdirLoader
    {
        IEdsDescriptor LoadDescriptor();
    }

    public interface ILoaderFactory
    {
        EdsExdirLoader CreateEdsExdirLoader(string path);
    }

    public class LoaderFactoryClass : ILoaderFactory
    {
        public EdsExdirLoader CreateEdsExdirLoader(string path) => new ExdirLoader(path);
    }

    internal sealed class ExdirLoader(string path) : EdsExdirLoader
    {
        public IEdsDescriptor LoadDescriptor()
        {
            string beamEnergy = File.ReadAllLines(Path.Combine(path, "descriptor.txt"))
                .Select(line => line.Split('='))
                .First(pair => pair[0].Trim() == "BeamEnergy")[1];

            return new TileDescriptor(double.Parse(beamEnergy, CultureInfo.InvariantCulture));
        }
    }

    internal sealed class TileDescriptor(double beamEnergy) : IEdsDescriptor, IQuantMetadata, ISceneMetadata
    {
        public IQuantMetadata Metadata => this;
        public ISceneMetadata Scene => this;
        public double BeamEnergy => beamEnergy;
    }

    public interface IEdsSpectrumInfo
    {
        ulong TotalCounts { get; }
    }

    public interface EdsSpectrumReader
    {
        IEdsSpectrumInfo Info { get; }
#pragma warning disable CS0465 // the vendor's reader names its release method Finalize
        void Finalize();
#pragma warning restore CS0465
    }

    public interface IEdsSpectrumReaderFactory
    {
        EdsSpectrumReader CreateSpectrumReader(string dataFilePath, int channelCount, int channelWidth);
    }

    public class EdsSpectrumReaderFactoryClass : IEdsSpectrumReaderFactory
    {
        public EdsSpectrumReader CreateSpectrumReader(string dataFilePath, int channelCount, int channelWidth)
        {
            return new SpectrumReader((ulong) TileCounts.Read(dataFilePath).Counts.Length);
        }
    }

    internal sealed class SpectrumReader(ulong totalCounts) : EdsSpectrumReader, IEdsSpectrumInfo
    {
        public IEdsSpectrumInfo Info => this;
        public ulong TotalCounts => totalCounts;

        /// <summary>The counts are read whole when the reader is made, so no file is left open.</summary>
        void EdsSpectrumReader.Finalize()
        {
        }
    }

    internal readonly struct XRayCount(int x, int y, double energy)
    {
        public int X => x;
        public int Y => y;
        public double Energy => energy;
    }

    internal sealed class TileCounts(int width, int height, XRayCount[] counts)
    {
        public int Width => width;
        public int Height => height;
        public XRayCount[] Counts => counts;

        public static TileCounts Read(string dataFilePath)
        {
            string[][] lines = File.ReadAllLines(dataFilePath)
                .Where(line => line.Trim().Length > 0)
                .Select(line => line.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                .ToArray();

            return new TileCounts(int.Parse(lines[0][0]), int.Parse(lines[0][1]), lines
                .Skip(1)
                .Select(f => new XRayCount(int.Parse(f[0]), int.Parse(f[1]), double.Parse(f[2], CultureInfo.InvariantCulture)))
                .ToArray());
        }
    }
}
