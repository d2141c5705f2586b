// Stand-in for the vendor's Microanalysis COM library (ThermoScientific.Microanalysis.gen), which is
// not available here: the promise a callee finishes and the future its caller waits on.
using System;
using System.Threading;

namespace ThermoScientific.Microanalysis.gen
{
    public enum MaPromiseState
    {
        MaPromiseState_Created,
        MaPromiseState_Running,
        MaPromiseState_Done,
        MaPromiseState_Cancelled,
        MaPromiseState_Failed
    }

    public interface MaFuture
    {
        MaPromiseState State { get; }
        double Progress { get; }

        /// <summary>Returns once done or cancelled; throws when the promise failed.</summary>
        void Wait();
        void Cancel();
    }

    public interface MaPromise
    {
        MaFuture Future { get; }
        void SetDone();
        void SetFailed(string message);
    }

    /// <summary>
    /// Promise and future in one object. It is passed by reference into the microscope's domain,
    /// where the device finishes it.
    /// </summary>
    public class MaPromiseClass : MarshalByRefObject, MaPromise, MaFuture
    {
        private readonly object _mutex = new object();
        private MaPromiseState _state = MaPromiseState.MaPromiseState_Created;
        private string? _failure;

        public MaFuture Future => this;

        public MaPromiseState State
        {
            get { lock (_mutex) return _state; }
        }

        public double Progress => State == MaPromiseState.MaPromiseState_Done ? 1.0 : 0.0;

        public void SetDone() => Finish(MaPromiseState.MaPromiseState_Done, null);

        public void SetFailed(string message) => Finish(MaPromiseState.MaPromiseState_Failed, message);

        public void Cancel() => Finish(MaPromiseState.MaPromiseState_Cancelled, null);

        public void Wait()
        {
            lock (_mutex)
            {
                while (!IsFinishedUnsafe)
                {
                    Monitor.Wait(_mutex);
                }

                if (_state == MaPromiseState.MaPromiseState_Failed)
                {
                    throw new InvalidOperationException(_failure);
                }
            }
        }

        private bool IsFinishedUnsafe =>
            _state != MaPromiseState.MaPromiseState_Created && _state != MaPromiseState.MaPromiseState_Running;

        /// <summary>The first end state stays; later calls do nothing.</summary>
        private void Finish(MaPromiseState state, string? failure)
        {
            lock (_mutex)
            {
                if (!IsFinishedUnsafe)
                {
                    _state = state;
                    _failure = failure;
                    Monitor.PulseAll(_mutex);
                }
            }
        }
    }
}
