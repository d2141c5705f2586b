/*
 * Opens one acquired tile from its data folder and runs quant and gross count analyses on it. The
 * constructor derives the aspect ratio from the tile image and requires the stream.ced file in the
 * folder. It then reads the beam energy and quant metadata from the folder's descriptor, builds
 * the periodic table and both analyzers, and reads the tile's total counts once. Analyze runs on
 * the thread pool: under the lock it builds colouring configs, starts each requested analysis and
 * waits for both, so Dispose cannot release the analyzers mid-run. Dispose releases the table and
 * analyzers once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ChemiSemSal.EdsAnalysis.Interface;
using ChemiSemSal.Services;
using ChemiSemSal.Utilities;
using Common.ComAdapters;
using EdsMicroscopeInterfaces;
using ThermoScientific.Microanalysis.gen;

namespace ChemiSemSal.EdsAnalysis
{
    public class TileAnalysis : ITileAnalysis
    {
        /// <summary>
        /// Full path of the stream file; both analyzers and the total-count reader open this same
        /// file.
        /// </summary>
        private readonly string _dataFilePath;
        private readonly AspectRatioType _aspectRatio;
        private readonly PeriodicTable _periodicTable;
        private readonly GrossCountAnalyzer _grossCountAnalyzer;
        private readonly QuantAnalyzer _quantAnalyzer;
        private bool _disposed;
        private readonly object _mutex = new object();
        
        public TileAnalysis(string dataPath, Image image)
        {
            ObjectsLifeTimeTracker.NotifyObjectCreated(this);

            // E.g. dataPath C:\tiles\7 gives C:\tiles\7\stream.ced; the existence check below
            // fails before any COM object is created.
            _dataFilePath = dataPath + @"\stream.ced";
            _aspectRatio = ResolutionHelper.GetAspectRatioType(image.Resolution);

            if (!File.Exists(_dataFilePath))
            {
                throw new InvalidOperationException(
                    $"EDS data file does not exist '{_dataFilePath}'.");
            }

            (double BeamEnergy, ComAdapter<IQuantMetadata> QuantMetadata) metadata = LoadMetadata(dataPath);

            // The beam energy is truncated for the table, e.g. 15.9 becomes 15; the table supplies
            // default line families in CreateElementsConfigUnsafe.
            _periodicTable = new PeriodicTable(0u, (uint) metadata.BeamEnergy);
            _grossCountAnalyzer = new GrossCountAnalyzer(_dataFilePath, _aspectRatio);
            // The quant metadata adapter from LoadMetadata is handed to the quant analyzer instead
            // of being disposed here.
            _quantAnalyzer = new QuantAnalyzer(_dataFilePath, metadata.QuantMetadata, image);
            TotalCounts = GetTileTotalCounts(_dataFilePath);
        }

        public ulong TotalCounts { get; }

        public void Dispose()
        {
            lock (_mutex)
            {
                if (!_disposed)
                {
                    _periodicTable.Dispose();
                    _grossCountAnalyzer.Dispose();
                    _quantAnalyzer.Dispose();

                    ObjectsLifeTimeTracker.NotifyObjectDisposed(this);

                    _disposed = true;
                }
            }
        }

        public Task<IAnalysisResult> Analyze(AnalysisParameters parameters)
        {
            return Task.Run<IAnalysisResult>(
                () =>
                {
                    Task<QuantAnalysisResult> quantAnalysisTask = null;
                    QuantAnalysisResult quantAnalysisResult = null;
                    Task<GrossCountAnalysisResult> grossCountAnalysisTask = null;
                    GrossCountAnalysisResult grossCountAnalysisResult = null;

                    lock (_mutex)
                    {
                        EnsureValidUnsafe();

                        // The configs are built once and shared by both analyzers.
                        IElementColoringConfig[] elementsConfigs =
                            CreateElementsConfigUnsafe(parameters.Elements);

                        QuantAnalysisParameters? quantParameters = parameters.QuantParameters;
                            
                        if (quantParameters != null)
                        {
                            // Both analyses are started before either is waited on, so they can
                            // run at the same time.
                            quantAnalysisTask = _quantAnalyzer.AnalyzeAsync(
                                quantParameters,
                                elementsConfigs);
                        }

                        GrossCountAnalysisParameters? grossCountParameters = parameters.GrossCountParameters;

                        if (grossCountParameters != null)
                        {
                            grossCountAnalysisTask = _grossCountAnalyzer.AnalyzeAsync(
                                grossCountParameters,
                                elementsConfigs);
                        }

                        if (quantAnalysisTask != null)
                        {
                            // Result blocks while the lock is held; a failed analysis throws an
                            // AggregateException, which faults the returned task.
                            quantAnalysisResult = quantAnalysisTask.Result;
                        }

                        if (grossCountAnalysisTask != null)
                        {
                            grossCountAnalysisResult = grossCountAnalysisTask.Result;
                        }
                    }

                    // A part of the result is null when its parameters were null; when both are
                    // null, neither analyzer runs.
                    return new AnalysisResult(quantAnalysisResult, grossCountAnalysisResult);
                });
        }

        /// <summary>
        /// The loader, descriptor and scene adapters are disposed on return; only the quant
        /// metadata leaves, in a new adapter that the caller then owns.
        /// </summary>
        private static (double BeamEnergy, ComAdapter<IQuantMetadata> QuantMetadata) LoadMetadata(string dataPath)
        {
            using ComAdapter<EdsExdirLoader> loader = new ComAdapter<EdsExdirLoader>(MaComFactories.Instance.LoaderFactory.CreateEdsExdirLoader(dataPath));
            using ComAdapter<IEdsDescriptor> descriptor = new ComAdapter<IEdsDescriptor>(loader.Call(l => l.LoadDescriptor()));
            IQuantMetadata edsMetadata = descriptor.Call(d => d.Metadata);
            using ComAdapter<ISceneMetadata> sceneMetadata = new ComAdapter<ISceneMetadata>(edsMetadata.Scene);
            double beamEnergy = sceneMetadata.Call(s => s.BeamEnergy);
            
            return (beamEnergy, new ComAdapter<IQuantMetadata>(edsMetadata));
        }

        private static ulong GetTileTotalCounts(string dataFilePath)
        {
            // The reader is opened only to read the total count, and it is finalized straight
            // after, also when that read fails.
            EdsSpectrumReader reader = MaComFactories.Instance.SpectrumReaderFactory.CreateSpectrumReader(dataFilePath, 2000, 1);
            try
            {
                return reader.Info.TotalCounts;
            }
            finally
            {
                reader.Finalize();
            }
        }
        
        private IElementColoringConfig[] CreateElementsConfigUnsafe(IEnumerable<ElementDefinition> elements)
        {
            return elements
                .Select(element =>
                {
                    // The default line family comes from the table built with this tile's beam
                    // energy, looked up by atomic number.
                    EdsLineFamily lineFamily =
                        _periodicTable.GetDefaultLine(element.AtomicNumber);

                    // Every element gets a blended config carrying its own colour and default line
                    // family.
                    return new ElementColoringConfigClass
                    {
                        AtomicNumber = element.AtomicNumber,
                        LineFamily = lineFamily,
                        Color = element.Color.ToMaColor(),
                        Blended = true
                    };
                })
                .OfType<IElementColoringConfig>()
                .ToArray();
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
