/*
 * Wraps a library periodic table covering elements up to atomic number 103 for the given energy
 * range and picks the default X-ray line family of an element; Dispose releases the wrapped table.
 */
using System;
using System.Linq;
using Common.ComAdapters;
using ThermoScientific.Microanalysis.gen;

namespace ChemiSemSal.EdsAnalysis
{
   internal class PeriodicTable: IDisposable
   {
      #region Constructors

      public PeriodicTable(uint lowEnergy, uint highEnergy)
      {
         var table = MaComFactories.Instance.PeriodicTableFactory.Create(LastElement, lowEnergy, highEnergy, highEnergy);
         _table = new ComAdapter<IPeriodicTable>(table);
      }

      #endregion

      #region Methods

      public EdsLineFamily GetDefaultLine(int atomicNumber)
      {
         // Keeps only basic lines and reduces each name to its first letter, then prefers K over L
         // over M; for example, basic lines named Ka and La yield KLine, and an element with none
         // of the three throws InvalidOperationException.
         var list = _table.Call(table => table.GetElement((byte)atomicNumber).Lines.Where(l => l.IsBasic))
            .Select(l => l.Name.Substring(0, 1))
            .ToList();

         if (list.Contains("K"))
         {
            return EdsLineFamily.KLine;
         }

         if (list.Contains("L"))
         {
            return EdsLineFamily.LLine;
         }
         
         if (list.Contains("M"))
         {
            return EdsLineFamily.MLine;
         }

         throw new InvalidOperationException("Default spectral line was not found.");
      }

      public void Dispose()
      {
         _table.Dispose();
      }

      #endregion

      #region Fields

      private const byte LastElement = 103;
      private readonly ComAdapter<IPeriodicTable> _table;

      #endregion
   }
}
