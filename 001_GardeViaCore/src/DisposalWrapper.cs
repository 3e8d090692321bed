/*
 * Runs the given disposal actions between a Disposing and a Disposed event, and returns early on
 * later calls once IsDisposed is set. The IDisposable constructor passes that object's Dispose as
 * the managed action, with no unmanaged action.
 */
using System;

namespace GardeVia.Core
{
    /// <summary>
    /// Wraps disposal actions as an IDisposableObject: raises Disposing, runs the managed then the
    /// unmanaged action once, then raises Disposed.
    /// </summary>
    public sealed class DisposalWrapper : IDisposableObject
    {
        private readonly Action managedDispose;
        private readonly Action unmanagedDispose;

        public DisposalWrapper(IDisposable self)
            : this(self.Dispose, null)
        {
        }
        public DisposalWrapper(Action managedDispose, Action unmanagedDispose)
        {
            this.managedDispose = managedDispose;
            this.unmanagedDispose = unmanagedDispose;
        }

        public bool IsDisposed { get; private set; }

        public event EventHandler<DisposingEventArgs> Disposing;

        public event EventHandler<DisposedEventArgs> Disposed;

        public void Dispose()
        {
            if (IsDisposed)
                return;
            Disposing?.Invoke(this, DisposingEventArgs.Current);
            // The managed action runs before the unmanaged one, and either may be null.
            managedDispose?.Invoke();
            unmanagedDispose?.Invoke();
            // IsDisposed is set only after both actions return, so if one throws it stays false
            // and a later Dispose runs everything again.
            IsDisposed = true;
            Disposed?.Invoke(this, DisposedEventArgs.Current);
        }
    }
}
