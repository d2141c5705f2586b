/*
 * Names five future states: Created, Running, and the end states Done, Cancelled and Failed.
 */
namespace ChemiSemSal.ComAdapters;

public enum FutureState
{
    Created,
    Running,
    Done,
    Cancelled,
    Failed
}
