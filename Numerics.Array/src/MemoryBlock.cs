using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Numerics.Array
{
    /// <summary>
    /// A block of unmanaged memory holding the elements of a dense array (shomem). Views of an array
    /// share its block, so the block is freed by Dispose or, failing that, by its finalizer.
    /// </summary>
    [Serializable]
    public class MemoryBlock<T> : ISerializable, IDisposable where T : unmanaged
    {
        private unsafe T* memPtr;

        private long size;

        private ulong bytes;

        public MemoryBlock(long size)
          : this(size, true)
        {
        }

        /// <summary>
        /// With zero false the memory is left as allocated, so every element must be written
        /// before it is read.
        /// </summary>
        public unsafe MemoryBlock(long size, [MarshalAs(UnmanagedType.U1)] bool zero)
        {
            this.size = size;
            this.bytes = (ulong) size * (ulong) sizeof(T);
            this.memPtr = (T*) MelvaraMemoryCount.AllocateMemory(this.bytes);
            if (zero && this.bytes > 0UL)
                NativeMemory.Clear(memPtr, (nuint) this.bytes);
        }

        protected unsafe MemoryBlock(SerializationInfo info, StreamingContext context)
          : this(IntTSerializer.Get(info, "size"), false)
        {
            T[] items = (T[]) info.GetValue("mem", typeof(T[]));
            items.AsSpan().CopyTo(new Span<T>(memPtr, (int) this.size));
        }

        ~MemoryBlock()
        {
            this.Dispose(false);
        }

        public unsafe T* MemoryPtr()
        {
            return this.memPtr;
        }

        public unsafe void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            IntTSerializer.Set(info, "size", this.size);
            info.AddValue("mem", new Span<T>(memPtr, (int) this.size).ToArray(), typeof(T[]));
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (this.memPtr != null)
            {
                MelvaraMemoryCount.DeallocateMemory(memPtr, this.bytes);
                this.memPtr = null;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// The float block of FloatArray and DenseSingleArray.
    /// </summary>
    [Serializable]
    public class MemoryBlock : MemoryBlock<float>
    {
        public MemoryBlock(long size)
          : base(size)
        {
        }

        public MemoryBlock(long size, [MarshalAs(UnmanagedType.U1)] bool zero)
          : base(size, zero)
        {
        }

        protected MemoryBlock(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
        }
    }

    /// <summary>
    /// The double block of NativeDoubleArray.
    /// </summary>
    [Serializable]
    public class NativeMemoryBlock : MemoryBlock<double>
    {
        public NativeMemoryBlock(long size)
          : base(size)
        {
        }

        public NativeMemoryBlock(long size, [MarshalAs(UnmanagedType.U1)] bool zero)
          : base(size, zero)
        {
        }

        protected NativeMemoryBlock(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
        }
    }
}
