/*
 * Converts the vendor's map images, the library's colours and the quant map types to their
 * counterparts, for use when engine parameters are built and maps are read back.
 */
using System;
using ChemiSemSal.EdsAnalysis.Interface;
using ThermoScientific.Microanalysis.gen;

namespace ChemiSemSal.Utilities
{
   /// <summary>
   /// Conversions between the library's types and the vendor's.
   /// </summary>
   internal static class MaConversionExtensions
   {
      /// <summary>
      /// The vendor's 16-bit grey map, copied into little-endian Gray16 bytes.
      /// </summary>
      public static Image ToImage(this MaImage image)
      {
         ushort[] pixels = image.Pixels;
         // Two bytes per 16-bit pixel, so the data length is twice the pixel count.
         var data = new byte[pixels.Length * sizeof(ushort)];

         for (int i = 0; i < pixels.Length; i++)
         {
            // Low byte first, then high byte: the pixel 0x1234 becomes 0x34 followed by 0x12.
            data[2 * i] = (byte)pixels[i];
            data[2 * i + 1] = (byte)(pixels[i] >> 8);
         }

         return new Image(PixelFormat.Gray16,
            new Resolution(image.Resolution.Width, image.Resolution.Height),
            data);
      }

      public static MaColor ToMaColor(this Color color)
      {
         return new MaColor { R = color.R, G = color.G, B = color.B };
      }

      /// <summary>
      /// Values other than the two handled ones throw rather than falling back to a default share
      /// type.
      /// </summary>
      public static ElementShareType ToElementShareType(this QuantMapsType mapsType)
      {
         switch (mapsType)
         {
            case QuantMapsType.AtomicPercentage:
               return ElementShareType.ElementShareType_AtomicPercent;
            case QuantMapsType.WeightPercentage:
               return ElementShareType.ElementShareType_WeightPercent;
            default:
               throw new ArgumentOutOfRangeException(nameof(mapsType), mapsType, "Unsupported quant maps type.");
         }
      }
   }
}
