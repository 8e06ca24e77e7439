/*
 * Holds doubles in a native buffer reached through memoryPointer, with mCapacity slots of which
 * the first mCount are in use. Memory comes from AllocateMemory and ReAllocateMemory and is
 * released through MelvaraMemoryCount.DeallocateMemory, using the size kept in memPressureSize. A
 * shallow list never releases the buffer it points at. Enumeration reads through the indexer up to
 * Count. Contains and CopyTo hand off to IndexOf and to a positional CopyTo. Both Dispose paths
 * free an owned buffer and zero capacity and count. MemPtr exposes the raw pointer and stays valid
 * only until the buffer is freed or replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Numerics.Array
{
    [Serializable]
    public partial class UnmanagedDoubleList : IList<double>, IList, ISerializable, IDisposable
    {
        static readonly MelvaraMemoryCount memcnt = new MelvaraMemoryCount();

        /// <summary>
        /// When true, the buffer is not owned by this list: DeleteMem drops the pointer without
        /// releasing the memory.
        /// </summary>
        private bool shallow;

        /// <summary>
        /// Start of the native buffer of doubles. It is zero when nothing is allocated or after the
        /// memory has been deleted.
        /// </summary>
        internal unsafe double* memoryPointer;

        private ulong mCapacity;

        /// <summary>
        /// Number of slots in use. Count truncates this value to int.
        /// </summary>
        private long mCount;

        /// <summary>
        /// Size handed to DeallocateMemory when the buffer is freed. It is reset to zero after each
        /// free.
        /// </summary>
        private ulong memPressureSize;

        public unsafe UnmanagedDoubleList()
    {
      this.shallow = false;
      // With a zero pointer and zero capacity, DeleteMem and Dispose do nothing on a freshly built
      // empty list.
      this.memoryPointer = (double*) 0;
      this.mCapacity = 0;
      this.mCount = 0L;
    }

    public unsafe UnmanagedDoubleList(ulong capacity)
      : this()
    {
      // Reserves capacity slots up front. The count is set to zero again, so the list starts empty
      // whatever the allocation left behind.
      this.AllocateMemory(capacity);
      this.mCount = 0L;
    }

    private void x_Dispose()
    {
      this.DeleteMem();
      this.mCapacity = 0;
      this.mCount = 0L;
    }

    private unsafe void DeleteMem()
    {
      double* numPtr = this.memoryPointer;
      // Memory is freed only when a buffer exists and this list owns it.
      if (numPtr != null && !this.shallow)
      {
        MelvaraMemoryCount.DeallocateMemory(numPtr, this.memPressureSize);
        this.memPressureSize = 0;
      }
      // The pointer is cleared even for a shallow list, so a second call finds null and frees
      // nothing.
      this.memoryPointer = (double*) 0;
    }

    private void ReAllocateMemory(double increment)
    {
      // Scales capacity by 1 + increment: capacity 10 with increment 0.5 asks for 15 slots. The
      // ulong cast drops any fraction, and a capacity of 0 stays 0.
      this.ReAllocateMemory((ulong) ((double) this.mCapacity * (increment + 1.0)));
    }

        public int Capacity
        {
            get
            {
                return (int)this.mCapacity;
            }
            set
            {
              // Setting Capacity goes straight to the ulong reallocation overload with the
              // requested slot count.
              this.ReAllocateMemory((ulong) value);
            }
        }

        public virtual int Count
        {
            get
            {
                return (int)this.mCount;
            }
        }
        
        public virtual bool IsReadOnly
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        public unsafe double* MemPtr
        {
            get
            {
                return this.memoryPointer;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Contains(double item)
        {
            return this.IndexOf(item) >= 0;
        }

        public virtual void Clear()
        {
            // Only the count is reset; the buffer and its capacity stay in place.
            this.mCount = 0L;
        }

        public virtual void CopyTo(double[] manArray, int arrayIndex)
        {
            // Copies all mCount elements, starting at element 0, into manArray beginning at
            // arrayIndex.
            this.CopyTo(0L, manArray, arrayIndex, this.mCount);
        }

    public virtual void AddRange(IEnumerable<double> collection)
    {
      // Elements go through Add one at a time, in enumeration order. The enumerator is disposed in
      // finally, even when Add throws.
      IEnumerator<double> enumerator = collection.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          double current = enumerator.Current;
          this.Add(current);
        }
      }
      finally
      {
        if (enumerator != null)
          enumerator.Dispose();
      }
    }

        public virtual void InsertRange(int index, IEnumerable<double> collection)
        {
            IEnumerator<double> enumerator = collection.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    double current = enumerator.Current;
                    // The index moves up after each insert, so the items keep their source order:
                    // inserting a, b at 2 puts a at 2 and b at 3.
                    int insertIndex = index;
                    index = insertIndex + 1;
                    this.Insert(insertIndex, current);
                }
            }
            finally
            {
                if (enumerator != null)
                    enumerator.Dispose();
            }
        }

        public virtual IEnumerator<double> GetEnumerator()
        {
            // Each call returns a new enumerator, positioned before the first element.
            return new UnmanagedDoubleList.UMListEnumerator(this);
        }

        public virtual IEnumerator GetEnumeratorObj()
        {
            return new UnmanagedDoubleList.UMListEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }

        public virtual object SyncRoot
        {
            get
            {
                return this;
            }
        }

        public virtual bool IsSynchronized
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        public virtual bool IsFixedSize
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return true;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IListContains(object item)
        {
            // The object-typed IList lookup counts as found when IListIndexOf returns 0 or more.
            return this.IListIndexOf(item) >= 0;
        }

        bool IList.Contains(object item)
        {
            return this.IListContains(item);
        }

        private UnmanagedDoubleList ForceISerializableCtor()
        {
            // Calls the serialization constructor with null SerializationInfo and a default
            // StreamingContext.
            return new UnmanagedDoubleList(null, new StreamingContext());
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches end the same way: an owned buffer is released, the pointer is cleared,
            // and capacity and count become zero.
            if (disposing)
            {
                this.DeleteMem();
                this.mCapacity = 0;
                this.mCount = 0L;
            }
            else
            {
                this.x_Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public unsafe void AddRange(UnmanagedDoubleList collection)
        {
            // Passes the other list's raw pointer and its Count to the pointer-based AddRange, so
            // only its used slots are read.
            this.AddRange(collection.memoryPointer, collection.Count);
        }

        public unsafe UnmanagedDoubleList GetRange(int index, int count)
        {
            // Hands this list's raw pointer, together with index and count, to the three-argument
            // constructor, so the result is built from this list's memory.
            return new UnmanagedDoubleList(index, this.memoryPointer, count);
        }

        /// <summary>
        /// Reads elements by position through the list's indexer. Count is checked on every
        /// MoveNext, so a list that shrinks during enumeration ends the walk early.
        /// </summary>
        private class UMListEnumerator : IEnumerator<double>, IDisposable, IEnumerator
        {
            private UnmanagedDoubleList mList;

            private int mIndex;

            public UMListEnumerator(UnmanagedDoubleList list)
            {
                this.mList = list;
                // Starts at -1 so the first MoveNext reaches element 0.
                this.mIndex = -1;
            }

            public virtual void Reset()
            {
                this.mIndex = -1;
            }

            public virtual double Current
            {
                get
                {
                    return this.mList[this.mIndex];
                }
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool MoveNext()
            {
                this.mIndex++;
                return this.mIndex < this.mList.Count;
            }

            object IEnumerator.Current
            {
                get
                {
                    // The double is boxed when it is returned as object.
                    double value = this.mList[this.mIndex];
                    return value;
                }
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
