/*
 * Gives process-wide access to the COM factory objects of the microanalysis library. One shared
 * instance is created lazily through Instance, and each factory inside it is created only when its
 * property is first read, then returned on every later read. Lazy<T> in its default thread-safe
 * mode runs each creation once even when threads race, so all callers share one object per factory
 * type.
 */
using System;
using ThermoScientific.Microanalysis.gen;

namespace ChemiSemSal.EdsAnalysis
{
   internal class MaComFactories
   {
      #region Properties

      /// <summary>
      /// Reading Instance creates no COM objects; only reading one of the factory properties
      /// triggers the creation of that factory.
      /// </summary>
      public static MaComFactories Instance => _instance.Value;

      public IGrossCountEngineFactory GrossCountEngineFactory
      {
         get { return _grossCountEngineFactory.Value; }
      }
      public IGrossCountEngineParametersFactory GrossCountEngineParametersFactory
      {
         get { return _grossCountEngineParametersFactory.Value; }
      }
      public IQuantEngineFactory QuantEngineFactory
      {
         get { return _quantEngineFactory.Value; }
      }
      public IQuantEngineParametersFactory QuantEngineParametersFactory
      {
         get { return _quantEngineParametersFactory.Value; }
      }
      public ILoaderFactory LoaderFactory
      {
         get { return _loaderFactory.Value; }
      }
      public ISegmentationParametersFactory SegmentationParametersFactory
      {
         get { return _segmentationParametersFactory.Value; }
      }
      public IPeriodicTableFactory PeriodicTableFactory
      {
         get { return _periodicTableFactory.Value; }
      }
      public IEdsSpectrumReaderFactory SpectrumReaderFactory
      {
         get { return _spectrumReaderFactory.Value; }
      }

      #endregion

      #region Private fields

      private static readonly Lazy<MaComFactories> _instance = new Lazy<MaComFactories>(() => new MaComFactories());

      /// <summary>
      /// If creating a COM factory throws, Lazy caches the exception and rethrows it on every later
      /// read of that property.
      /// </summary>
      private readonly Lazy<IGrossCountEngineFactory> _grossCountEngineFactory = new Lazy<IGrossCountEngineFactory>(() => { return new GrossCountEngineFactoryClass(); });
      private readonly Lazy<IGrossCountEngineParametersFactory> _grossCountEngineParametersFactory = new Lazy<IGrossCountEngineParametersFactory>(() => { return new GrossCountEngineParametersFactoryClass(); });
      private readonly Lazy<ILoaderFactory> _loaderFactory = new Lazy<ILoaderFactory>(() => { return new LoaderFactoryClass(); });
      private readonly Lazy<IQuantEngineFactory> _quantEngineFactory = new Lazy<IQuantEngineFactory>(() => { return new QuantEngineFactoryClass(); });
      private readonly Lazy<IQuantEngineParametersFactory> _quantEngineParametersFactory = new Lazy<IQuantEngineParametersFactory>(() => { return new QuantEngineParametersFactoryClass(); });
      private readonly Lazy<ISegmentationParametersFactory> _segmentationParametersFactory = new Lazy<ISegmentationParametersFactory>(() => { return new SegmentationParametersFactoryClass(); });
      private readonly Lazy<IPeriodicTableFactory> _periodicTableFactory = new Lazy<IPeriodicTableFactory>(() => { return new PeriodicTableFactoryClass(); });
      private readonly Lazy<IEdsSpectrumReaderFactory> _spectrumReaderFactory = new Lazy<IEdsSpectrumReaderFactory>(() => { return new EdsSpectrumReaderFactoryClass(); });

      #endregion
   }
}
