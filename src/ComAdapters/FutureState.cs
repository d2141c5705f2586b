using Common.ComAdapters;
using ThermoScientific.Microanalysis.gen;

using FutureIntf = ThermoScientific.Microanalysis.gen.MaFuture;

namespace ChemiSemSal.ComAdapters;

/// <summary>
/// Lifecycle of a vendor future; Done, Cancelled and Failed are end states.
/// </summary>
public enum FutureState
{
    Created,
    Running,
    Done,
    Cancelled,
    Failed
}
