/*
 * Allocates unmanaged memory with Marshal.AllocHGlobal, optionally aligned, and exposes it as a
 * SafeBuffer of exactly size bytes that frees the block when released.
 */
using System;
using System.Runtime.InteropServices;

namespace Phi.Core.Interop
{
    public sealed class GlobalBuffer : System.Runtime.InteropServices.SafeBuffer
    {
        public GlobalBuffer(int size) : this(size, 0)
        {
        }
        public GlobalBuffer(int size, int alignment)
            : base(true)
        {
            if (size <= 0) throw new ArgumentOutOfRangeException("size");
            if (alignment < 0) throw new ArgumentOutOfRangeException("alignment");
            if (alignment == 0)
            {
                _raw = Marshal.AllocHGlobal(size);
                this.SetHandle(_raw);
            }
            else
            {
                _raw = Marshal.AllocHGlobal(size + alignment);
                // Rounds up to the next multiple of alignment; the extra alignment bytes keep size
                // bytes in range. For example, raw 0x1003 with alignment 16 gives 0x1010.
                IntPtr aligned = new IntPtr((_raw.ToInt64() + (alignment - 1)) / alignment * alignment);
                this.SetHandle(aligned);
            }
            this.Initialize((ulong)size);
        }

        protected override bool ReleaseHandle()
        {
            // Frees the unaligned _raw pointer rather than the handle, because the handle may
            // point inside the block.
            Marshal.FreeHGlobal(_raw);
            this.SetHandleAsInvalid();
            return true;
        }
        // raw pointer to the unaligned block allocated
        IntPtr _raw;
    }
}
