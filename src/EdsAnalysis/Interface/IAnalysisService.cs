/*
 * Analysis service that loads a tile from a path together with its image and returns a disposable
 * tile analysis.
 */
using System;

namespace ChemiSemSal.EdsAnalysis.Interface;

public interface IAnalysisService : IDisposable
{
    ITileAnalysis Load(string path, Image tileImage);
}
