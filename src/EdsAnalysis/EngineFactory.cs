/*
 * Builds the vendor's gross-count and quant map engines for one data file and returns each one
 * wrapped in a ComAdapter once its creation promise has finished. Both public methods take the
 * shared factories from MaComFactories.Instance. Each turns the library's parameters into the
 * vendor's parameter objects and a colouring config holding the given elements. Each then passes a
 * create call to CreateEngineAsync, which runs it with a fresh promise and awaits that promise
 * before handing the engine out. The quant path also turns the tile image into segmentation
 * parameters, whose byte width comes from GetBytesPerPixel.
 */
using System;
using System.Threading.Tasks;
using ChemiSemSal.ComAdapters;
using ChemiSemSal.EdsAnalysis.Interface;
using ChemiSemSal.Utilities;
using Common.ComAdapters;
using ThermoScientific.Microanalysis.gen;

namespace ChemiSemSal.EdsAnalysis
{
   /// <summary>
   /// Creates the vendor's map engines; each returned engine has finished loading the data file.
   /// </summary>
   internal static class EngineFactory
   {
      #region Methods

      /// <summary>
      /// Only the binning is taken from the parameters; the resolution and elements are passed
      /// through unchanged.
      /// </summary>
      public static Task<ComAdapter<IGrossCountEngine>> CreateGrossCountEngineAsync(string dataFilePath,
         GrossCountAnalysisParameters parameters,
         IElementColoringConfig[] elements,
         MaResolution engineResolution)
      {
         var factories = MaComFactories.Instance;
         var engineParameters = factories.GrossCountEngineParametersFactory.Create(parameters.MapsBinning);
         var coloringConfig = new GrossCountColoringConfigClass
         {
            Elements = elements
         };

         return CreateEngineAsync(promise => factories.GrossCountEngineFactory.Create(dataFilePath,
            engineParameters,
            engineResolution,
            coloringConfig,
            promise));
      }

      /// <summary>
      /// The tile image is handed to the segmentation, so the quant maps follow its regions.
      /// </summary>
      public static Task<ComAdapter<IQuantEngine>> CreateQuantEngineAsync(string dataFilePath,
         QuantAnalysisParameters parameters,
         IElementColoringConfig[] elements,
         MaResolution engineResolution,
         IQuantMetadata metadata,
         Image image)
      {
         var factories = MaComFactories.Instance;
         // The segmentation gets the image's own size, which is separate from the engineResolution
         // used for the maps.
         var imageResolution = new MaResolution
         {
            Width = (ushort)image.Resolution.Width,
            Height = (ushort)image.Resolution.Height
         };
         // The raw image bytes go with their size and byte width, so pixel i starts at byte i *
         // bytesPerPixel; an unsupported format throws here, before any engine is made.
         var segmentation = factories.SegmentationParametersFactory.Create(imageResolution,
            GetBytesPerPixel(image.PixelFormat),
            image.Data);
         // ToElementShareType throws for a maps type other than atomic or weight percentage.
         var engineParameters = factories.QuantEngineParametersFactory.Create(parameters.MapsType.ToElementShareType(),
            metadata,
            segmentation);
         var coloringConfig = new QuantColoringConfigClass
         {
            Elements = elements
         };

         return CreateEngineAsync(promise => factories.QuantEngineFactory.Create(dataFilePath,
            engineParameters,
            engineResolution,
            coloringConfig,
            promise));
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// Waits for the engine's promise as the analyzers do when they reuse an engine.
      /// </summary>
      private static async Task<ComAdapter<TEngine>> CreateEngineAsync<TEngine>(Func<MaPromise, TEngine> create)
         where TEngine : class
      {
         // The promise and its future are disposed when this method returns, after the wait.
         using (var promise = new PromiseAdapter())
         {
            using (var future = promise.Future)
            {
               // The engine is wrapped right after the create call returns, but this method hands
               // it out only after the future completes.
               var engine = new ComAdapter<TEngine>(promise.Call(create));

               // Awaiting the future, rather than relying on the create call alone, is what lets
               // callers treat the returned engine as having loaded the data file.
               await future.WaitAsync();

               return engine;
            }
         }
      }

      /// <summary>
      /// Gives the byte width of a pixel format; for example, a 768x512 Gray16 image needs
      /// 768*512*2 = 786432 bytes.
      /// </summary>
      private static int GetBytesPerPixel(PixelFormat pixelFormat)
      {
         switch (pixelFormat)
         {
            case PixelFormat.Gray8:
               return 1;
            case PixelFormat.Gray16:
               return 2;
            case PixelFormat.Bgr24:
               return 3;
            default:
               throw new ArgumentOutOfRangeException(nameof(pixelFormat), pixelFormat, "Unsupported pixel format.");
         }
      }

      #endregion
   }
}
