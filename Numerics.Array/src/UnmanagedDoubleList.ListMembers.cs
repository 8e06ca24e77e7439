/*
 * Implements the members of an unmanaged growable list of doubles whose elements live in a native
 * buffer from MelvaraMemoryCount, with mCount used slots out of mCapacity and a shallow flag for
 * views onto another list's memory. Every growth path passes through EnsureCapacity and
 * ReAllocateMemory, which allocate the new buffer and copy the live elements before the old one is
 * released; removals shift elements in place and never shrink. The IList and ICollection members
 * convert through object and hand off to the typed ones. Serialization stores the elements as a
 * managed double array plus the capacity, and reading them back always gives an owning list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Numerics.Array
{
    public partial class UnmanagedDoubleList
    {
        /// <summary>
        /// A view of count elements of another list's buffer, starting at index. The view is
        /// shallow: it never frees that buffer, and growing it first copies the elements into a
        /// buffer of its own.
        /// </summary>
        public unsafe UnmanagedDoubleList(int index, double* mem, int count)
          : this()
        {
            // The view's capacity equals count, so the first Add or Insert exceeds it and goes
            // through ReAllocateMemory, which moves the elements into memory the list owns.
            this.shallow = true;
            this.memoryPointer = mem + index;
            this.mCapacity = (ulong) count;
            this.mCount = count;
        }

        /// <summary>
        /// A deep copy with the same capacity and elements.
        /// </summary>
        public unsafe UnmanagedDoubleList(UnmanagedDoubleList list)
          : this()
        {
            // Max covers a source whose count is recorded above its capacity; AddRange then fits
            // without further growth.
            this.AllocateMemory(Math.Max(list.mCapacity, (ulong) list.mCount));
            this.AddRange(list.memoryPointer, list.Count);
        }

        protected unsafe UnmanagedDoubleList(SerializationInfo info, StreamingContext context)
          : this()
        {
            // The capacity is restored before the elements are added, so a deserialized list has
            // the same spare room as the one written, even if that one was a shallow view.
            double[] items = (double[]) info.GetValue("mem", typeof(double[]));
            this.AllocateMemory(SizeTSerializer.Get(info, "cap"));
            this.AddRange(items);
        }

        ~UnmanagedDoubleList()
        {
            this.Dispose(false);
        }

        public unsafe void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the mCount live elements are written, not the unused capacity.
            double[] items = new double[this.mCount];
            this.CopyTo(items, 0);
            SizeTSerializer.Set(info, "cap", this.mCapacity);
            info.AddValue("mem", items, typeof(double[]));
        }

        /// <summary>
        /// Takes a new buffer of capacity elements; the list must not own one yet.
        /// </summary>
        private unsafe void AllocateMemory(ulong capacity)
        {
            // Size in bytes, 8 per double; the same figure is kept in memPressureSize.
            ulong bytes = capacity * sizeof(double);
            this.memoryPointer = (double*) MelvaraMemoryCount.AllocateMemory(bytes);
            this.memPressureSize = bytes;
            this.mCapacity = capacity;
            this.shallow = false;
        }

        /// <summary>
        /// Moves the elements into a new buffer of capacity elements; elements past the new
        /// capacity are dropped.
        /// </summary>
        private unsafe void ReAllocateMemory(ulong capacity)
        {
            // Shrinking below the count drops the tail: 10 elements moved into capacity 4 keep the
            // first 4 and set mCount to 4.
            long count = Math.Min(this.mCount, (long) capacity);
            ulong bytes = capacity * sizeof(double);
            double* mem = (double*) MelvaraMemoryCount.AllocateMemory(bytes);
            if (count > 0L)
                Buffer.MemoryCopy(memoryPointer, mem, bytes, (ulong) count * sizeof(double));
            this.DeleteMem();
            this.memoryPointer = mem;
            this.memPressureSize = bytes;
            this.mCapacity = capacity;
            this.mCount = count;
            this.shallow = false;
        }

        /// <summary>
        /// Doubles the capacity (16 from an empty list) until count elements fit.
        /// </summary>
        private void EnsureCapacity(long count)
        {
            if ((ulong) count <= this.mCapacity)
                return;
            // An empty list jumps to at least 16: asking for room for 3 gives 16, for 40 gives 40.
            if (this.mCapacity == 0UL)
                this.ReAllocateMemory(Math.Max((ulong) count, 16UL));
            else
            {
                this.ReAllocateMemory(1.0);
                // If the step above still leaves too little room, the capacity goes straight to
                // count.
                if ((ulong) count > this.mCapacity)
                    this.ReAllocateMemory((ulong) count);
            }
        }

        public virtual unsafe double this[int index]
        {
            get
            {
                // Casting to uint turns any negative index into a value of at least 2147483648, so
                // this one comparison rejects both negative indexes and those at or past the
                // count.
                if ((ulong) (uint) index >= (ulong) this.mCount)
                    throw new ArgumentOutOfRangeException(nameof(index));
                return this.memoryPointer[index];
            }
            set
            {
                if ((ulong) (uint) index >= (ulong) this.mCount)
                    throw new ArgumentOutOfRangeException(nameof(index));
                this.memoryPointer[index] = value;
            }
        }

        public virtual unsafe void Add(double item)
        {
            // Growing first can move the buffer, so the pointer is read only after EnsureCapacity.
            this.EnsureCapacity(this.mCount + 1L);
            this.memoryPointer[this.mCount] = item;
            this.mCount++;
        }

        public unsafe void AddRange(double* items, int count)
        {
            // A zero or negative count returns before items is touched.
            if (count <= 0)
                return;
            this.EnsureCapacity(this.mCount + count);
            Buffer.MemoryCopy(items, this.memoryPointer + this.mCount, (long) count * sizeof(double), (long) count * sizeof(double));
            this.mCount += count;
        }

        /// <summary>
        /// Later elements move up one place to make room at index.
        /// </summary>
        public virtual unsafe void Insert(int index, double item)
        {
            if (index < 0 || index > this.mCount)
                throw new ArgumentOutOfRangeException(nameof(index));
            this.EnsureCapacity(this.mCount + 1L);
            double* at = this.memoryPointer + index;
            // Bytes in the tail from index to the end; with index equal to mCount this is 0 and
            // the item is appended.
            long moved = (this.mCount - (long) index) * sizeof(double);
            Buffer.MemoryCopy(at, at + 1, moved, moved);
            *at = item;
            this.mCount++;
        }

        public virtual void RemoveAt(int index)
        {
            this.RemoveRange(index, 1);
        }

        /// <summary>
        /// Later elements move down count places; the capacity is kept.
        /// </summary>
        public virtual unsafe void RemoveRange(int index, int count)
        {
            // Sums are done in long so index + count cannot overflow int; count 0 removes nothing.
            if (index < 0 || count < 0 || (long) index + (long) count > this.mCount)
                throw new ArgumentOutOfRangeException(nameof(index));
            double* at = this.memoryPointer + index;
            long moved = (this.mCount - (long) index - (long) count) * sizeof(double);
            Buffer.MemoryCopy(at + count, at, moved, moved);
            this.mCount -= count;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Remove(double item)
        {
            int index = this.IndexOf(item);
            if (index < 0)
                return false;
            this.RemoveAt(index);
            return true;
        }

        public virtual unsafe int IndexOf(double item)
        {
            for (long i = 0L; i < this.mCount; i++)
            {
                // Exact == comparison: NaN is never found, and 0.0 and -0.0 match each other.
                if (this.memoryPointer[i] == item)
                    return (int) i;
            }
            return -1;
        }

        /// <summary>
        /// Copies count elements starting at index into manArray from arrayIndex on.
        /// </summary>
        public virtual unsafe void CopyTo(long index, double[] manArray, int arrayIndex, long count)
        {
            if (index < 0L || count < 0L || index + count > this.mCount)
                throw new ArgumentOutOfRangeException(nameof(index));
            // The Span constructor throws if arrayIndex + count runs past the end of manArray.
            new Span<double>(this.memoryPointer + index, (int) count).CopyTo(new Span<double>(manArray, arrayIndex, (int) count));
        }

        void ICollection.CopyTo(System.Array array, int index)
        {
            // Goes through the checked indexer and SetValue one element at a time, so any array
            // type that can take a boxed double works as destination.
            for (int i = 0; i < this.Count; i++)
                array.SetValue(this[i], index + i);
        }

        public virtual int IListIndexOf(object item)
        {
            // Only a boxed double matches: a boxed int 1 returns -1 even though IList.Add accepts
            // it as 1.0.
            if (item is double)
                return this.IndexOf((double) item);
            return -1;
        }

        int IList.IndexOf(object item)
        {
            return this.IListIndexOf(item);
        }

        int IList.Add(object item)
        {
            // The invariant culture makes strings parse the same on every locale, and the return
            // value is the new element's index.
            this.Add(Convert.ToDouble(item, CultureInfo.InvariantCulture));
            return this.Count - 1;
        }

        void IList.Insert(int index, object item)
        {
            this.Insert(index, Convert.ToDouble(item, CultureInfo.InvariantCulture));
        }

        void IList.Remove(object item)
        {
            // A value that is not a boxed double, or not present, leaves the list unchanged.
            int index = this.IListIndexOf(item);
            if (index >= 0)
                this.RemoveAt(index);
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
