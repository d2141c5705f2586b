// Stand-in for the shared Common.ComAdapters library, which is not available here.
// Called members only: serialises calls on a wrapped (COM) object and releases it on Dispose.
using System;
using System.Runtime.InteropServices;

namespace Common.ComAdapters
{
    /// <summary>
    /// Serialises every call on the wrapped object under one lock; after Dispose each call throws
    /// ObjectDisposedException.
    /// </summary>
    public class ComAdapter<T> : IDisposable where T : class
    {
        private readonly object _mutex = new object();
        private T? _object;

        public ComAdapter(T comObject)
        {
            _object = comObject;
        }

        public void Call(Action<T> callback)
        {
            lock (_mutex)
            {
                callback(GetObjectUnsafe());
            }
        }

        public TOut Call<TOut>(Func<T, TOut> callback)
        {
            lock (_mutex)
            {
                return callback(GetObjectUnsafe());
            }
        }

        public void Dispose()
        {
            lock (_mutex)
            {
                if (_object != null && Marshal.IsComObject(_object))
                {
                    Marshal.ReleaseComObject(_object);
                }

                _object = null;
            }
        }

        private T GetObjectUnsafe()
        {
            return _object ?? throw new ObjectDisposedException($"{nameof(ComAdapter<T>)}<{typeof(T).Name}>");
        }
    }
}
