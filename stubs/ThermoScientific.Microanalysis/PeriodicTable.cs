// Stand-in for the vendor's Microanalysis COM library (ThermoScientific.Microanalysis.gen), which is
// not available here: a periodic table of X-ray lines, with Moseley-like line energies in eV.
using System;
using System.Linq;

namespace ThermoScientific.Microanalysis.gen
{
    public enum EdsLineFamily
    {
        KLine,
        LLine,
        MLine
    }

    public interface IEdsLine
    {
        string Name { get; }
        bool IsBasic { get; }
    }

    public interface IPeriodicElement
    {
        IEdsLine[] Lines { get; }
    }

    public interface IPeriodicTable
    {
        IPeriodicElement GetElement(byte atomicNumber);
    }

    public interface IPeriodicTableFactory
    {
        IPeriodicTable Create(byte lastAtomicNumber, uint lowEnergy, uint highEnergy, uint beamEnergy);
    }

    public class PeriodicTableFactoryClass : IPeriodicTableFactory
    {
        public IPeriodicTable Create(byte lastAtomicNumber, uint lowEnergy, uint highEnergy, uint beamEnergy)
        {
            return new PeriodicTable(lastAtomicNumber, lowEnergy, Math.Min(highEnergy, beamEnergy));
        }
    }

    /// <summary>Holds the lines of at least 100 eV that lie within its energy window.</summary>
    internal sealed class PeriodicTable(byte lastAtomicNumber, uint lowEnergy, uint highEnergy) : IPeriodicTable
    {
        public IPeriodicElement GetElement(byte atomicNumber)
        {
            if (atomicNumber < 1 || atomicNumber > lastAtomicNumber)
            {
                throw new ArgumentOutOfRangeException(nameof(atomicNumber));
            }

            double ka = XRayLines.Energy(atomicNumber, EdsLineFamily.KLine);
            var lines = new[]
            {
                new EdsLine("Ka", true, ka),
                new EdsLine("Kb", false, 1.1 * ka),
                new EdsLine("La", true, XRayLines.Energy(atomicNumber, EdsLineFamily.LLine)),
                new EdsLine("Ma", true, XRayLines.Energy(atomicNumber, EdsLineFamily.MLine))
            };

            return new PeriodicElement(lines
                .Where(line => line.Energy >= 100 && line.Energy >= lowEnergy && line.Energy <= highEnergy)
                .ToArray<IEdsLine>());
        }
    }

    internal sealed class PeriodicElement(IEdsLine[] lines) : IPeriodicElement
    {
        public IEdsLine[] Lines => lines;
    }

    internal sealed class EdsLine(string name, bool isBasic, double energy) : IEdsLine
    {
        public string Name => name;
        public bool IsBasic => isBasic;
        public double Energy => energy;
    }

    internal static class XRayLines
    {
        /// <summary>
        /// Energy of the basic line of a family (Ka, La, Ma); 0 where the element is too light for
        /// the family.
        /// </summary>
        public static double Energy(int atomicNumber, EdsLineFamily family)
        {
            double Moseley(double factor, double screening) =>
                atomicNumber > screening ? factor * (atomicNumber - screening) * (atomicNumber - screening) : 0;

            return family switch
            {
                EdsLineFamily.KLine => Moseley(10.2, 1),
                EdsLineFamily.LLine => Moseley(1.9, 7.4),
                _ => Moseley(0.62, 20.5)
            };
        }
    }
}
