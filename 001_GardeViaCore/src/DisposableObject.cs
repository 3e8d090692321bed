using System;

namespace GardeVia.Core
{
    /// <summary>
    /// Simple EventArgs class with no members used to trigger an event that an object has been manually disposed
    /// </summary>
    public sealed class DisposedEventArgs : EventArgs
    {
        /// <summary>
        /// Single instance of this EventArgs
        /// </summary>
        public static readonly DisposedEventArgs Current = new DisposedEventArgs();
    }
    /// <summary>
    /// Simple EventArgs class with no members used to trigger an event that an object is disposing
    /// </summary>
    public sealed class DisposingEventArgs : EventArgs
    {
        /// <summary>
        /// Single instance of this EventArgs
        /// </summary>
        public static readonly DisposingEventArgs Current = new DisposingEventArgs();
    }

    public static class IDisposableExt
    {
        /// <summary>
        /// Hands self itself to the wrapper.
        /// </summary>
        public static IDisposableObject ToDisposableObject(this IDisposable self)
        {
            return new DisposalWrapper(self);
        }
        public static IDisposableObject ToDisposableObject(this IDisposable self,Action unmanagedDisposal)
        {
            // Binds self.Dispose as a delegate at call time and passes the extra unmanaged action
            // alongside it.
            return new DisposalWrapper(self.Dispose,unmanagedDisposal);
        }
    }
}
