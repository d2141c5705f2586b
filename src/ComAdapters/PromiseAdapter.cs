/*
 * Wraps a new COM promise object in a ComAdapter, so every call on it and its final release go
 * through that adapter. Call forwards a callback to the raw promise interface, with or without a
 * result, and Dispose releases the adapter.
 */
using System;
using Common.ComAdapters;
using ThermoScientific.Microanalysis.gen;

namespace ChemiSemSal.ComAdapters;

using PromiseCOM = ThermoScientific.Microanalysis.gen.MaPromiseClass;
using PromiseIntf = ThermoScientific.Microanalysis.gen.MaPromise;

sealed class PromiseAdapter(): IDisposable
{
    /// <summary>
    /// Each PromiseAdapter creates its own COM promise when it is constructed.
    /// </summary>
    readonly ComAdapter<PromiseIntf> _promise = new(new PromiseCOM());

    /// <summary>
    /// Each read builds a fresh FutureAdapter around the future the promise returns.
    /// </summary>
    public FutureAdapter Future => new(_promise.Call(p => p.Future));

    public void Call(Action<PromiseIntf> callback) => _promise.Call(callback);
    public TOut Call<TOut>(Func<PromiseIntf, TOut> callback) => _promise.Call(callback);

    public void Dispose() => _promise.Dispose();
}
