// Stand-in for the vendor's Microanalysis COM library (ThermoScientific.Microanalysis.gen), which is
// not available here: the engine factories and the factories of their parameters.
using System.Collections.Generic;

namespace ThermoScientific.Microanalysis.gen
{
    public interface IGrossCountEngineParameters
    {
    }

    public interface IGrossCountEngineParametersFactory
    {
        IGrossCountEngineParameters Create(int mapsBinning);
    }

    public class GrossCountEngineParametersFactoryClass : IGrossCountEngineParametersFactory
    {
        public IGrossCountEngineParameters Create(int mapsBinning) => new GrossCountEngineParameters(mapsBinning);
    }

    internal sealed class GrossCountEngineParameters(int mapsBinning) : IGrossCountEngineParameters
    {
        public int MapsBinning => mapsBinning;
    }

    public interface IGrossCountEngineFactory
    {
        /// <summary>The promise is finished once the engine has loaded the tile's counts.</summary>
        IGrossCountEngine Create(string dataFilePath, IGrossCountEngineParameters parameters, MaResolution resolution,
            IColoringConfig coloringConfig, MaPromise promise);
    }

    public class GrossCountEngineFactoryClass : IGrossCountEngineFactory
    {
        public IGrossCountEngine Create(string dataFilePath, IGrossCountEngineParameters parameters, MaResolution resolution,
            IColoringConfig coloringConfig, MaPromise promise)
        {
            var engine = new GrossCountEngine(dataFilePath, ((GrossCountEngineParameters) parameters).MapsBinning, resolution, coloringConfig);
            promise.SetDone();
            return engine;
        }
    }

    public interface ISegmentationParameters
    {
    }

    public interface ISegmentationParametersFactory
    {
        /// <summary>The tile image, row by row, with bytesPerPixel bytes a pixel.</summary>
        ISegmentationParameters Create(MaResolution resolution, int bytesPerPixel, byte[] pixels);
    }

    public class SegmentationParametersFactoryClass : ISegmentationParametersFactory
    {
        public ISegmentationParameters Create(MaResolution resolution, int bytesPerPixel, byte[] pixels)
        {
            return new SegmentationParameters(resolution, bytesPerPixel, pixels);
        }
    }

    internal sealed class SegmentationParameters(MaResolution resolution, int bytesPerPixel, byte[] pixels) : ISegmentationParameters
    {
        /// <summary>
        /// The segment of each pixel of a map of the given size: the image is scaled to the map,
        /// and its pixels of equal value share a segment, numbered from 0.
        /// </summary>
        public int[] Segment(int width, int height)
        {
            var segmentOfValue = new Dictionary<long, int>();
            var segments = new int[width * height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int pixel = y * resolution.Height / height * resolution.Width + x * resolution.Width / width;
                    long value = 0;

                    for (int b = 0; b < bytesPerPixel; b++)
                    {
                        value = value << 8 | pixels[pixel * bytesPerPixel + b];
                    }

                    if (!segmentOfValue.TryGetValue(value, out int segment))
                    {
                        segmentOfValue[value] = segment = segmentOfValue.Count;
                    }

                    segments[y * width + x] = segment;
                }
            }

            return segments;
        }
    }

    public interface IQuantEngineParameters
    {
    }

    public interface IQuantEngineParametersFactory
    {
        IQuantEngineParameters Create(ElementShareType elementShareType, IQuantMetadata metadata, ISegmentationParameters segmentation);
    }

    public class QuantEngineParametersFactoryClass : IQuantEngineParametersFactory
    {
        public IQuantEngineParameters Create(ElementShareType elementShareType, IQuantMetadata metadata, ISegmentationParameters segmentation)
        {
            return new QuantEngineParameters(elementShareType, (SegmentationParameters) segmentation);
        }
    }

    internal sealed class QuantEngineParameters(ElementShareType elementShareType, SegmentationParameters segmentation) : IQuantEngineParameters
    {
        public ElementShareType ElementShareType => elementShareType;
        public SegmentationParameters Segmentation => segmentation;
    }

    public interface IQuantEngineFactory
    {
        /// <summary>The promise is finished once the engine has loaded the tile's counts.</summary>
        IQuantEngine Create(string dataFilePath, IQuantEngineParameters parameters, MaResolution resolution,
            IColoringConfig coloringConfig, MaPromise promise);
    }

    public class QuantEngineFactoryClass : IQuantEngineFactory
    {
        public IQuantEngine Create(string dataFilePath, IQuantEngineParameters parameters, MaResolution resolution,
            IColoringConfig coloringConfig, MaPromise promise)
        {
            var engine = new QuantEngine(dataFilePath, (QuantEngineParameters) parameters, resolution, coloringConfig);
            promise.SetDone();
            return engine;
        }
    }
}
