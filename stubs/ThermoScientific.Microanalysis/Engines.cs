// Stand-in for the vendor's Microanalysis COM library (ThermoScientific.Microanalysis.gen), which is
// not available here: the gross-count and quant map engines, computed from a saved tile's counts.
// A count belongs to an element when its energy lies within 100 eV of the element's basic line of
// the family in its colouring config.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ThermoScientific.Microanalysis.gen
{
    public struct MaResolution
    {
        public ushort Width { get; set; }
        public ushort Height { get; set; }
    }

    public struct MaColor
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    public enum ElementShareType
    {
        ElementShareType_AtomicPercent,
        ElementShareType_WeightPercent
    }

    public interface IElementColoringConfig
    {
        int AtomicNumber { get; set; }
        EdsLineFamily LineFamily { get; set; }
        MaColor Color { get; set; }
        bool Blended { get; set; }
    }

    public class ElementColoringConfigClass : IElementColoringConfig
    {
        public int AtomicNumber { get; set; }
        public EdsLineFamily LineFamily { get; set; }
        public MaColor Color { get; set; }
        public bool Blended { get; set; }
    }

    public interface IColoringConfig
    {
        IElementColoringConfig[] Elements { get; set; }
    }

    public class GrossCountColoringConfigClass : IColoringConfig
    {
        public IElementColoringConfig[] Elements { get; set; } = new IElementColoringConfig[0];
    }

    public class QuantColoringConfigClass : IColoringConfig
    {
        public IElementColoringConfig[] Elements { get; set; } = new IElementColoringConfig[0];
    }

    /// <summary>A 16-bit grey map, row by row.</summary>
    public interface MaImage
    {
        MaResolution Resolution { get; }
        ushort[] Pixels { get; }
    }

    public interface IGrossCountElementImageMetadata
    {
        uint MaxValue { get; }
    }

    public interface IQuantElementImageMetadata
    {
        double Intensity { get; }
        double NormalizationFactor { get; }
    }

    public interface IGrossCountEngineImages
    {
        IColoringConfig ColoringConfig { get; }
        MaImage GetElementImage(int atomicNumber, EdsLineFamily lineFamily, out IGrossCountElementImageMetadata metadata);
    }

    public interface IQuantEngineImages
    {
        IColoringConfig ColoringConfig { get; }
        MaImage GetElementImage(int atomicNumber, out IQuantElementImageMetadata metadata);
    }

    public interface IGrossCountEngine
    {
        void SetColoringConfig(IColoringConfig coloringConfig, MaPromise promise);
        void Render();
        IGrossCountEngineImages AcquireImages();
    }

    public interface IQuantEngine
    {
        void SetElementShareType(ElementShareType elementShareType);
        void SetColoringConfig(IColoringConfig coloringConfig, MaPromise promise);
        void Render();
        IQuantEngineImages AcquireImages();
    }

    internal sealed class ElementImage(MaResolution resolution, ushort[] pixels, double intensity)
        : MaImage, IGrossCountElementImageMetadata, IQuantElementImageMetadata
    {
        public MaResolution Resolution => resolution;
        public ushort[] Pixels => pixels;
        public uint MaxValue => pixels.Max();
        public double Intensity => intensity;
        public double NormalizationFactor => pixels.Max();
    }

    /// <summary>The maps of one render, in the order of the colouring config they were made with.</summary>
    internal sealed class EngineImages(IColoringConfig coloringConfig, ElementImage[] images)
        : IGrossCountEngineImages, IQuantEngineImages
    {
        public IColoringConfig ColoringConfig => coloringConfig;

        public MaImage GetElementImage(int atomicNumber, EdsLineFamily lineFamily, out IGrossCountElementImageMetadata metadata)
        {
            ElementImage image = Find(e => e.AtomicNumber == atomicNumber && e.LineFamily == lineFamily);
            metadata = image;
            return image;
        }

        public MaImage GetElementImage(int atomicNumber, out IQuantElementImageMetadata metadata)
        {
            ElementImage image = Find(e => e.AtomicNumber == atomicNumber);
            metadata = image;
            return image;
        }

        private ElementImage Find(Predicate<IElementColoringConfig> match)
        {
            int index = Array.FindIndex(coloringConfig.Elements, match);
            return index >= 0 ? images[index] : throw new ArgumentException("The element has no map in this render.");
        }
    }

    internal abstract class MapEngine(string dataFilePath, MaResolution resolution, IColoringConfig coloringConfig)
    {
        protected readonly TileCounts Tile = TileCounts.Read(dataFilePath);
        protected readonly MaResolution Resolution = resolution;
        protected IColoringConfig ColoringConfig = coloringConfig;
        private EngineImages _images = new(coloringConfig, new ElementImage[0]);

        public void SetColoringConfig(IColoringConfig coloringConfig, MaPromise promise)
        {
            ColoringConfig = coloringConfig;
            promise.SetDone();
        }

        public void Render()
        {
            IColoringConfig coloringConfig = ColoringConfig;
            _images = new EngineImages(coloringConfig, RenderMaps(coloringConfig.Elements));
            LoggerServiceClass.Report(MaLogLevel.MaLogLevel_Info,
                $"{GetType().Name} rendered {coloringConfig.Elements.Length} maps from {Tile.Counts.Length} counts.");
        }

        public EngineImages AcquireImages() => _images;

        protected abstract ElementImage[] RenderMaps(IElementColoringConfig[] elements);

        protected static bool Belongs(XRayCount count, IElementColoringConfig element)
        {
            return Math.Abs(count.Energy - XRayLines.Energy(element.AtomicNumber, element.LineFamily)) <= 100;
        }

        /// <summary>Index of the map pixel that a scan position falls in.</summary>
        protected int MapIndex(int x, int y, int width, int height)
        {
            return y * height / Tile.Height * width + x * width / Tile.Width;
        }
    }

    /// <summary>Each pixel holds the counts of an element that fall in it.</summary>
    internal sealed class GrossCountEngine(string dataFilePath, int mapsBinning, MaResolution resolution, IColoringConfig coloringConfig)
        : MapEngine(dataFilePath, resolution, coloringConfig), IGrossCountEngine
    {
        protected override ElementImage[] RenderMaps(IElementColoringConfig[] elements)
        {
            var mapResolution = new MaResolution
            {
                Width = (ushort) ((Resolution.Width + mapsBinning - 1) / mapsBinning),
                Height = (ushort) ((Resolution.Height + mapsBinning - 1) / mapsBinning)
            };

            return elements.Select(element =>
            {
                var pixels = new ushort[mapResolution.Width * mapResolution.Height];

                foreach (XRayCount count in Tile.Counts.Where(count => Belongs(count, element)))
                {
                    pixels[MapIndex(count.X, count.Y, mapResolution.Width, mapResolution.Height)]++;
                }

                return new ElementImage(mapResolution, pixels, 0);
            }).ToArray();
        }

        IGrossCountEngineImages IGrossCountEngine.AcquireImages() => AcquireImages();
    }

    /// <summary>
    /// Pixels of equal value in the tile image form a segment; each map pixel shows its segment's
    /// share of the element in percent, atomic (n / sum n) or weight (mass 2Z: 2Zn / sum 2Zn).
    /// </summary>
    internal sealed class QuantEngine(string dataFilePath, QuantEngineParameters parameters, MaResolution resolution, IColoringConfig coloringConfig)
        : MapEngine(dataFilePath, resolution, coloringConfig), IQuantEngine
    {
        private ElementShareType _elementShareType = parameters.ElementShareType;

        public void SetElementShareType(ElementShareType elementShareType)
        {
            _elementShareType = elementShareType;
        }

        protected override ElementImage[] RenderMaps(IElementColoringConfig[] elements)
        {
            int width = Resolution.Width, height = Resolution.Height;
            int[] segments = parameters.Segmentation.Segment(width, height);
            var amounts = new double[segments.Max() + 1, elements.Length];

            foreach (XRayCount count in Tile.Counts)
            {
                int segment = segments[MapIndex(count.X, count.Y, width, height)];

                for (int e = 0; e < elements.Length; e++)
                {
                    if (Belongs(count, elements[e]))
                    {
                        amounts[segment, e] += _elementShareType == ElementShareType.ElementShareType_WeightPercent
                            ? 2 * elements[e].AtomicNumber
                            : 1;
                    }
                }
            }

            int segmentCount = amounts.GetLength(0);
            double[] segmentTotals = Enumerable.Range(0, segmentCount)
                .Select(s => Enumerable.Range(0, elements.Length).Sum(e => amounts[s, e]))
                .ToArray();
            double[] elementTotals = Enumerable.Range(0, elements.Length)
                .Select(e => Enumerable.Range(0, segmentCount).Sum(s => amounts[s, e]))
                .ToArray();

            return elements.Select((_, e) =>
            {
                ushort[] segmentShares = Enumerable.Range(0, segmentCount)
                    .Select(s => (ushort) Math.Round(Percent(amounts[s, e], segmentTotals[s])))
                    .ToArray();

                return new ElementImage(Resolution, segments.Select(s => segmentShares[s]).ToArray(),
                    Percent(elementTotals[e], elementTotals.Sum()));
            }).ToArray();
        }

        IQuantEngineImages IQuantEngine.AcquireImages() => AcquireImages();

        private static double Percent(double part, double whole) => whole > 0 ? 100 * part / whole : 0;
    }
}
