/*
 * Wraps a MaFuture COM object so callers can read its state and progress, wait on it and cancel
 * it, with every access going through one ComAdapter. A private switch translates each
 * MaPromiseState into the matching FutureState. Waiting runs on the thread pool, so the caller
 * gets a Task instead of a blocking call. Disposing cancels the future, blocks until it stops, and
 * only then disposes the wrapping adapter.
 */
using System;
using System.Threading.Tasks;
using Common.ComAdapters;
using ThermoScientific.Microanalysis.gen;

namespace ChemiSemSal.ComAdapters
{
    /// <summary>
    /// Adapter for <see cref="MaFuture"/>.
    /// </summary>
    internal sealed class FutureAdapter : IDisposable
    {
        /// <summary>
        /// Every member reaches the future through this adapter, and Dispose releases it last.
        /// </summary>
        private readonly ComAdapter<MaFuture> _future;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="future">Future instance.</param>
        public FutureAdapter(MaFuture future)
        {
            _future = new ComAdapter<MaFuture>(future);
        }

        public FutureState State => _future.Call(f => MaPromiseStateToFutureState(f.State));
        public double Progress => _future.Call(f => f.Progress);

        public Task WaitAsync()
        {
            // f.Wait blocks, so it runs on a thread-pool task; that task completes when the wait
            // returns and carries any exception the wait throws.
            return _future.Call(f => Task.Run(f.Wait));
        }

        public void Cancel()
        {
            _future.Call(f => f.Cancel());
        }

        public void Dispose()
        {
            _future.Call(
                f =>
                {
                    // Cancel comes before Wait so the wait ends without the work having to finish;
                    // the adapter is disposed only after Wait returns.
                    f.Cancel();
                    f.Wait();
                });
            
            _future.Dispose();
        }

        /// <summary>
        /// Converts value of enum <see cref="MaPromiseState"/> to <see cref="FutureState"/>
        /// </summary>
        /// <param name="maPromiseState">The enum's value which is to be converted.</param>
        /// <returns>Enum's value of enum <see cref="FutureState"/>.</returns>
        private static FutureState MaPromiseStateToFutureState(MaPromiseState maPromiseState)
        {
            switch (maPromiseState)
            {
                case MaPromiseState.MaPromiseState_Created:
                    return FutureState.Created;

                case MaPromiseState.MaPromiseState_Running:
                    return FutureState.Running;

                case MaPromiseState.MaPromiseState_Done:
                    return FutureState.Done;

                case MaPromiseState.MaPromiseState_Cancelled:
                    return FutureState.Cancelled;

                case MaPromiseState.MaPromiseState_Failed:
                    return FutureState.Failed;

                default:
                    // Any value other than the five listed states throws instead of being mapped
                    // to a default.
                    throw new ArgumentException("Unsupported promise state.", nameof(maPromiseState));
            }
        }
    }
}
