/*
 * Produces per-element quantitative maps for a data file and image by driving a wrapped COM quant
 * engine, one analysis at a time. AnalyzeAsync runs on a pool thread and, under one lock, checks
 * disposal, prepares the engine, then renders and collects the maps, so analyses and Dispose never
 * overlap. The engine is built on the first analysis from the quant metadata and image given to
 * the constructor and then reused; later calls only change its element share type and coloring.
 * The analyzer disposes the metadata adapter it was given.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ChemiSemSal.ComAdapters;
using ChemiSemSal.EdsAnalysis.Interface;
using ChemiSemSal.Utilities;
using Common.ComAdapters;
using ThermoScientific.Microanalysis.gen;
using Resolution = ChemiSemSal.EdsAnalysis.Interface.Resolution;

namespace ChemiSemSal.EdsAnalysis
{
   internal class QuantAnalyzer: IDisposable
   {
      #region Constructors

      /// <summary>
      /// Takes ownership of quantMetadata, which Dispose releases; the image is only read and is
      /// not disposed here.
      /// </summary>
      public QuantAnalyzer(string dataFilePath,
         ComAdapter<IQuantMetadata> quantMetadata,
         Image image)
      {
         _dataFilePath = dataFilePath;
         _quantMetadata = quantMetadata;
         _image = image;
      }

      #endregion

      #region Methods

      public Task<QuantAnalysisResult> AnalyzeAsync(QuantAnalysisParameters parameters, IElementColoringConfig[] elements)
      {
         return Task.Run(() =>
         {
            lock (_mutex)
            {
               EnsureValidUnsafe();

               // Waiting synchronously keeps engine preparation inside the lock; a failure faults
               // the returned task with an AggregateException.
               PrepareEngineUnsafeAsync(parameters, elements).Wait();

               return GetAnalysisResultUnsafe();
            }
         });
      }

      public void Dispose()
      {
         lock (_mutex)
         {
            // Repeated calls do nothing after the first; the lock makes Dispose wait for a running
            // analysis to finish.
            if (!_disposed)
            {
               _engine?.Dispose();
               _quantMetadata.Dispose();

               _disposed = true;
            }
         }
      }

      private async Task PrepareEngineUnsafeAsync(QuantAnalysisParameters parameters, IElementColoringConfig[] elements)
      {
         if (_engine == null)
         {
            // The resolution follows the image's aspect ratio; an image whose size is in none of
            // ResolutionHelper's tables makes this throw and faults the first analysis.
            var engineResolution = GetEngineResolution(_image.Resolution);

            _engine = await _quantMetadata.Call(metadata =>
               EngineFactory.CreateQuantEngineAsync(_dataFilePath,
                  parameters,
                  elements,
                  engineResolution,
                  metadata,
                  _image));
         }
         else
         {
            var coloringConfig = new QuantColoringConfigClass
            {
               Elements = elements
            };

            // After the first creation the engine is never rebuilt, whatever the parameters; only
            // the maps type, turned into a share type, and the coloring reach it here.
            var elementShareType = parameters.MapsType.ToElementShareType();

            // The share type is set before the coloring config within one engine call, and the
            // future is awaited so rendering starts only after the update has been completed.
            using (var promise = new PromiseAdapter())
            {
               using (var future = promise.Future)
               {
                  promise.Call(p =>
                  {
                     _engine.Call(e =>
                     {
                        e.SetElementShareType(elementShareType);
                        e.SetColoringConfig(coloringConfig, p);
                     });
                  });

                  await future.WaitAsync();
               }
            }
         }
      }

      #endregion

      #region Private Methods

      private QuantAnalysisResult GetAnalysisResultUnsafe()
      {
         return _engine.Call(engine =>
         {
            engine.Render();

            using (var engineImages = new ComAdapter<IQuantEngineImages>(engine.AcquireImages()))
            {
               // QuantAnalysisResult copies this projection into a list in its constructor, so
               // every element image is read while the images adapter is still open.
               return engineImages.Call(images => new QuantAnalysisResult(images.ColoringConfig.Elements.Select(element =>
               {
                  var engineMap = images.GetElementImage(element.AtomicNumber,
                     out IQuantElementImageMetadata imageMetadata);

                  return new QuantMap(element.AtomicNumber,
                     engineMap.ToImage(),
                     imageMetadata.Intensity,
                     imageMetadata.NormalizationFactor);
               })));
            }
         });
      }

      private static MaResolution GetEngineResolution(Resolution tileResolution)
      {
         var aspectRatioType = ResolutionHelper.GetAspectRatioType(tileResolution);
         // Binning factor 1 picks the largest map resolution of the matching ratio; for example,
         // an image of 1536x1024 gives Wide and so 768x512.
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
      private readonly ComAdapter<IQuantMetadata> _quantMetadata;
      private readonly Image _image;
      private ComAdapter<IQuantEngine> _engine;

      private bool _disposed;
      private readonly object _mutex = new object();

      #endregion
   }
}
