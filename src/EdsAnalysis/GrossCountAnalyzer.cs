/*
 * Produces per-element gross-count maps from a data file by driving a wrapped COM engine, one
 * analysis at a time. AnalyzeAsync runs on a pool thread and, under a single lock, checks
 * disposal, prepares the engine, then renders and collects the maps, so analyses and Dispose never
 * overlap. The engine is created on the first analysis and kept between calls. It is rebuilt only
 * when the maps binning changes; otherwise it just receives the new element coloring. The engine
 * resolution is fixed in the constructor from the aspect ratio.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ChemiSemSal.ComAdapters;
using ChemiSemSal.EdsAnalysis.Interface;
using ChemiSemSal.Utilities;
using Common.ComAdapters;
using ThermoScientific.Microanalysis.gen;

namespace ChemiSemSal.EdsAnalysis
{
   internal class GrossCountAnalyzer: IDisposable
   {
      #region Constructors

      /// <summary>
      /// Computing the resolution here means an Unsupported aspect ratio throws
      /// InvalidOperationException at construction rather than on the first analysis.
      /// </summary>
      public GrossCountAnalyzer(string dataFilePath,
         AspectRatioType aspectRatio)
      {
         _dataFilePath = dataFilePath;
         _engineResolution = GetEngineResolution(aspectRatio);
      }

      #endregion

      #region Methods

      public Task<GrossCountAnalysisResult> AnalyzeAsync(GrossCountAnalysisParameters parameters, IElementColoringConfig[] elements)
      {
         return Task.Run(() =>
         {
            lock (_mutex)
            {
               EnsureValidUnsafe();

               // Blocking on the task keeps all engine work inside the lock; a failure is wrapped
               // in an AggregateException and faults the returned task.
               PrepareEngineUnsafeAsync(parameters, elements).Wait();

               return GetAnalysisResultUnsafe();
            }
         });
      }

      public void Dispose()
      {
         lock (_mutex)
         {
            // The flag makes repeated Dispose calls do nothing; taking the lock first makes
            // Dispose wait for a running analysis to finish.
            if (!_disposed)
            {
               _engine?.Dispose();

               _disposed = true;
            }
         }
      }

      #endregion

      #region Private Methods

      private async Task PrepareEngineUnsafeAsync(GrossCountAnalysisParameters parameters, IElementColoringConfig[] elements)
      {
         // Example: a first call with binning 2 stores 2 and creates the engine; a second call
         // with 2 reuses it; a later call with 4 sets mustRecreate, stores 4 and replaces the
         // engine.
         var mustRecreate = _lastMapsBinning.HasValue && _lastMapsBinning.Value != parameters.MapsBinning;

         if (mustRecreate || !_lastMapsBinning.HasValue)
         {
            _lastMapsBinning = parameters.MapsBinning;
         }

         if (_engine == null || mustRecreate)
         {
            _engine?.Dispose();

            _engine = await EngineFactory.CreateGrossCountEngineAsync(_dataFilePath, parameters, elements, _engineResolution);
         }
         else
         {
            var coloringConfig = new GrossCountColoringConfigClass
            {
               Elements = elements
            };

            // Awaiting the future ties the coloring update to the promise, so rendering starts
            // only after the SetColoringConfig call has been completed through it.
            using (var promise = new PromiseAdapter())
            {
               using (var future = promise.Future)
               {
                  promise.Call(p =>
                  {
                     _engine.Call(e => e.SetColoringConfig(coloringConfig, p));
                  });

                  await future.WaitAsync();
               }
            }
         }
      }

      private GrossCountAnalysisResult GetAnalysisResultUnsafe()
      {
         // Renders first, then reads one map per element in the engine's current coloring config,
         // pairing each image with the maximum value from its metadata.
         return _engine.Call(engine =>
         {
            engine.Render();

            using (var engineImages = new ComAdapter<IGrossCountEngineImages>(engine.AcquireImages()))
            {
               return engineImages.Call(images => new GrossCountAnalysisResult(images.ColoringConfig.Elements.Select(element =>
               {
                  var engineGrossCountMap = images.GetElementImage(element.AtomicNumber,
                     element.LineFamily,
                     out IGrossCountElementImageMetadata imageMetadata);

                  return new GrossCountMap(element.AtomicNumber,
                     engineGrossCountMap.ToImage(),
                     imageMetadata.MaxValue);
               })));
            }
         });
      }

      private static MaResolution GetEngineResolution(AspectRatioType aspectRatioType)
      {
         // Binning factor 1 selects the largest map resolution for the ratio: 768x512 for Wide and
         // 512x442 for Legacy.
         var mapResolution = ResolutionHelper.MapBinningFactorToMapResolution(1, aspectRatioType);

         return new MaResolution
         {
            Width = (ushort)mapResolution.Width,
            Height = (ushort)mapResolution.Height
         };
      }

      private void EnsureValidUnsafe()
      {
         if (_disposed)
         {
            throw new ObjectDisposedException($"{GetType().Name} was already disposed.");
         }
      }

      #endregion

      #region Fields

      private readonly string _dataFilePath;
      private readonly MaResolution _engineResolution;
      private ComAdapter<IGrossCountEngine> _engine;
      private int? _lastMapsBinning;

      private bool _disposed;
      private readonly object _mutex = new object();

      #endregion
   }
}
