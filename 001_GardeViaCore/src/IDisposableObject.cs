/*
 * Extends IDisposable with an IsDisposed flag plus Disposing and Disposed events for observers.
 */
using System;

namespace GardeVia.Core
{
    public interface IDisposableObject : IDisposable
    {
        bool IsDisposed { get; }

        event EventHandler<DisposingEventArgs> Disposing;

        event EventHandler<DisposedEventArgs> Disposed;
    }
}
