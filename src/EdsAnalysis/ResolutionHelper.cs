/*
 * Classifies image and map resolutions by aspect ratio and converts between map binning factors
 * and map resolutions. Four fixed tables drive it: SEM and map sizes for a legacy and a wide
 * ratio. In each map table the position encodes the binning, with indices 0, 1 and 2 standing for
 * factors 1, 2 and 4. Conversions therefore go from binning to index to table entry and back.
 * Matching uses Resolution's equality against the table entries, so only sizes listed there are
 * recognized.
 */
using System;
using System.Linq;
using ChemiSemSal.EdsAnalysis.Interface;

namespace ChemiSemSal.EdsAnalysis
{
   internal static class ResolutionHelper
   {
      #region Properties

      /// <summary>
      /// Matches exactly the same set as the Wide case of GetAspectRatioType.
      /// </summary>
      public static bool IsResolutionWide(Resolution resolution)
      {
         var allSupportedWideResolutions = _wideSemResolutions.Concat(_wideMapResolutions);

         return allSupportedWideResolutions.Contains(resolution);
      }

      public static AspectRatioType GetAspectRatioType(Resolution resolution)
      {
         // The wide and legacy tables share no entry, so checking wide first changes nothing; a
         // size in neither, such as 1000x1000, yields Unsupported rather than throwing.
         if (_wideSemResolutions.Concat(_wideMapResolutions).Contains(resolution))
         {
            return AspectRatioType.Wide;
         }

         if (_legacySemResolutions.Concat(_legacyMapResolutions).Contains(resolution))
         {
            return AspectRatioType.Legacy;
         }

         return AspectRatioType.Unsupported;
      }

      public static AspectRatioType GetAspectRatioType(int width, int height)
      {
         return GetAspectRatioType(new Resolution(width, height));
      }

      public static Resolution MapBinningFactorToMapResolution(int binningFactor,
         AspectRatioType aspectRatioType)
      {
         switch (aspectRatioType)
         {
            case AspectRatioType.Wide:
               // Example: Wide with binning 2 goes to index 1 and returns 384x256; a binning of 3
               // throws from the index lookup.
               return _wideMapResolutions[MapBinningFactorToMapResolutionIndex(binningFactor)];
            case AspectRatioType.Legacy:
               return _legacyMapResolutions[MapBinningFactorToMapResolutionIndex(binningFactor)];
            default:
               throw new InvalidOperationException($"Unsupported aspect ratio type {aspectRatioType}");
         }
      }

      /// <summary>
      /// Reverse of the mapping above: 256x221 sits at index 1 of the legacy map table and gives 2,
      /// while an SEM-only size such as 1024x884 throws.
      /// </summary>
      public static int MapResolutionToMapBinningFactor(Resolution mapResolution)
      {
         if (_wideMapResolutions.Contains(mapResolution))
         {
            var resolutionIndex = _wideMapResolutions.ToList().IndexOf(mapResolution);

            return MapResolutionIndexToMapBinningFactor(resolutionIndex);
         }

         if (_legacyMapResolutions.Contains(mapResolution))
         {
            var resolutionIndex = _legacyMapResolutions.ToList().IndexOf(mapResolution);

            return MapResolutionIndexToMapBinningFactor(resolutionIndex);
         }

         throw new InvalidOperationException($"Map resolution is invalid ({mapResolution})");
      }

      /// <summary>
      /// Only 1, 2 and 4 are accepted; the result indexes both map resolution tables.
      /// </summary>
      public static int MapBinningFactorToMapResolutionIndex(int binningFactor)
      {
         switch (binningFactor)
         {
            case 1:
               return 0;
            case 2:
               return 1;
            case 4:
               return 2;
            default:
               throw new InvalidOperationException($"Map binning factor is invalid ({binningFactor})");
         }
      }

      /// <summary>
      /// Inverse of MapBinningFactorToMapResolutionIndex over indices 0 to 2; any other index
      /// throws.
      /// </summary>
      public static int MapResolutionIndexToMapBinningFactor(int resolutionIndex)
      {
         switch (resolutionIndex)
         {
            case 0:
               return 1;
            case 1:
               return 2;
            case 2:
               return 4;
            default:
               throw new InvalidOperationException($"Map resolution index is invalid ({resolutionIndex})");
         }
      }

      #endregion

      #region Methods

      /// <summary>
      /// Compares Width/Height as doubles with exact equality, so the ratio must equal a computed
      /// quotient exactly; 1.5 matches 768x512 and yields Wide, while 1.16 matches no legacy
      /// quotient (512/442 is about 1.158) and yields Unsupported.
      /// </summary>
      public static AspectRatioType AspectRatioToAspectRatioType(double aspectRatio)
      {
         // Checks for any supported legacy resolution
         if (_legacySemResolutions.Concat(_legacyMapResolutions).Any(resolution => Equals(resolution.Width / (double)resolution.Height, aspectRatio)))
         {
            return AspectRatioType.Legacy;
         }
         // Checks for any supported wide resolutions
         if (_wideSemResolutions.Concat(_wideMapResolutions).Any(resolution => Equals(resolution.Width / (double)resolution.Height, aspectRatio)))
         {
            return AspectRatioType.Wide;
         }

         // Only legacy and wide resolutions are supported for now
         return AspectRatioType.Unsupported;
      }

      #endregion

      #region Private Fields

      /// <summary>
      /// Full SEM image sizes with a ratio of about 1.158; 512x442 is also the first legacy map
      /// size.
      /// </summary>
      private static readonly Resolution[] _legacySemResolutions =
      {
         new Resolution(512, 442),
         new Resolution(1024, 884),
         new Resolution(2048, 1768),
         new Resolution(4096, 3536)
      };

      /// <summary>
      /// Full SEM image sizes with a ratio of 1.5, doubling at each step from 768x512.
      /// </summary>
      private static readonly Resolution[] _wideSemResolutions =
      {
         new Resolution(768, 512),
         new Resolution(1536, 1024),
         new Resolution(3072, 2048),
         new Resolution(6144, 4096)
      };

      /// <summary>
      /// Order matters: entry i is the map size at binning 1, 2 and 4. 128x111 has a slightly
      /// different quotient (about 1.153) from 512x442.
      /// </summary>
      private static readonly Resolution[] _legacyMapResolutions =
      {
         new Resolution(512, 442),
         new Resolution(256, 221),
         new Resolution(128, 111)
      };

      /// <summary>
      /// Each entry halves the previous one; entry i is the wide map size at binning 1, 2 and 4.
      /// </summary>
      private static readonly Resolution[] _wideMapResolutions =
      {
         new Resolution(768, 512),
         new Resolution(384, 256),
         new Resolution(192, 128)
      };

      #endregion
   }
}
