/*
 * Keeps a growable list of ints in memory from MelvaraMemoryCount, held as a raw pointer (pMem), a
 * capacity and a count. Growth goes through EnsureCapacity, which picks a larger capacity and
 * calls ReAllocateMemory; that copies the elements into a new block before DeleteMem releases the
 * old one. Insertions and removals shift the tail in place with Buffer.MemoryCopy. A list built as
 * a view over another buffer is marked shallow, so DeleteMem leaves that memory alone, and any
 * reallocation gives the list a block of its own. Serialization writes the elements as a managed
 * int array plus the capacity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Numerics.Array
{
    /// <summary>
    /// A list of ints in unmanaged memory: the row and column indices of the sparse classes. It is
    /// the int twin of UnmanagedDoubleList and uses the same memory scheme (MelvaraMemoryCount,
    /// shallow views that never free the buffer they look into).
    /// </summary>
    [Serializable]
    public class IndexBuffer : IList<int>, IList, ISerializable, IDisposable
    {
        /// <summary>
        /// True while pMem points into memory owned by another buffer; DeleteMem then releases
        /// nothing.
        /// </summary>
        private bool shallow;

        /// <summary>
        /// Start of the elements; null for a list with no memory, as after the default constructor
        /// or Dispose.
        /// </summary>
        internal unsafe int* pMem;

        /// <summary>
        /// Number of ints the block holds; mCount stays at or below it on every shown path, since
        /// ReAllocateMemory clamps the count when it shrinks.
        /// </summary>
        private ulong mCapacity;

        private long mCount;

        /// <summary>
        /// Byte size given to MelvaraMemoryCount at allocation and handed back on release; it stays
        /// zero for a view, which never sets it.
        /// </summary>
        private ulong memPressureSize;

        public unsafe IndexBuffer()
        {
            // Starts empty with no memory; the first Add allocates 16 slots through
            // EnsureCapacity.
            this.shallow = false;
            this.pMem = (int*) 0;
            this.mCapacity = 0;
            this.mCount = 0L;
        }

        public IndexBuffer(ulong capacity)
          : this()
        {
            // Reserves room for capacity elements but leaves Count at zero.
            this.AllocateMemory(capacity);
        }

        /// <summary>
        /// A view of count elements of another buffer, starting at index. The view is shallow: it
        /// never frees that buffer, and growing it first copies the elements into a buffer of its
        /// own.
        /// </summary>
        public unsafe IndexBuffer(int index, int* mem, int count)
          : this()
        {
            this.shallow = true;
            // The offset is counted in ints, so index 3 starts the view 12 bytes into mem;
            // capacity equals count, so the next Add reallocates.
            this.pMem = mem + index;
            this.mCapacity = (ulong) count;
            this.mCount = count;
        }

        /// <summary>
        /// A deep copy with the same capacity and elements.
        /// </summary>
        public unsafe IndexBuffer(IndexBuffer list)
          : this()
        {
            // Reserving at least the source count lets AddRange copy in one block without growing;
            // even a shallow source yields a copy that owns its memory.
            this.AllocateMemory(Math.Max(list.mCapacity, (ulong) list.mCount));
            this.AddRange(list.pMem, list.Count);
        }

        protected IndexBuffer(SerializationInfo info, StreamingContext context)
          : this()
        {
            // The elements come from the managed array written by GetObjectData; the saved
            // capacity is reserved first, then each value is appended, growing the block if that
            // capacity is smaller than the number of items.
            int[] items = (int[]) info.GetValue("mem", typeof(int[]));
            this.AllocateMemory(SizeTSerializer.Get(info, "cap"));
            foreach (int item in items)
                this.Add(item);
        }

        ~IndexBuffer()
        {
            this.Dispose(false);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            int[] items = new int[this.mCount];
            this.CopyTo(items, 0);
            // The capacity is saved apart from the items, so a deserialized list reserves the same
            // space as this one.
            SizeTSerializer.Set(info, "cap", this.mCapacity);
            info.AddValue("mem", items, typeof(int[]));
        }

        private unsafe void AllocateMemory(ulong capacity)
        {
            // Byte count for capacity ints, e.g. 16 elements take 64 bytes; it is called only from
            // constructors, where pMem is still null, so nothing is released here.
            ulong bytes = capacity * sizeof(int);
            this.pMem = (int*) MelvaraMemoryCount.AllocateMemory(bytes);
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
            // Keeps only what fits: shrinking a 10-element list to capacity 4 keeps the first
            // four.
            long count = Math.Min(this.mCount, (long) capacity);
            ulong bytes = capacity * sizeof(int);
            int* mem = (int*) MelvaraMemoryCount.AllocateMemory(bytes);
            if (count > 0L)
                Buffer.MemoryCopy(pMem, mem, bytes, (ulong) count * sizeof(int));
            // The old block is released only after the copy reads it; for a shallow view DeleteMem
            // leaves the shared memory untouched and the view ends up with a private copy.
            this.DeleteMem();
            this.pMem = mem;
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
            // Example: capacity 16 needing 17 gives 32; an AddRange of 100 onto an empty list asks
            // for Max(16, 100) = 100.
            ulong capacity = this.mCapacity == 0UL ? 16UL : this.mCapacity * 2UL;
            this.ReAllocateMemory(Math.Max(capacity, (ulong) count));
        }

        /// <summary>
        /// Only memory this list owns is released; the pointer is nulled either way.
        /// </summary>
        private unsafe void DeleteMem()
        {
            int* numPtr = this.pMem;
            if (numPtr != null && !this.shallow)
            {
                MelvaraMemoryCount.DeallocateMemory(numPtr, this.memPressureSize);
                this.memPressureSize = 0;
            }
            this.pMem = (int*) 0;
        }

        public int Capacity
        {
            get
            {
                return (int) this.mCapacity;
            }
            set
            {
                // Setting the capacity always reallocates, even to the same size, and a smaller
                // value drops the elements past it.
                this.ReAllocateMemory((ulong) value);
            }
        }

        public virtual int Count
        {
            get
            {
                return (int) this.mCount;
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

        public virtual unsafe int this[int index]
        {
            get
            {
                // Casting to uint turns a negative index into a large value, so one comparison
                // rejects both negatives and indices at or past Count.
                if ((ulong) (uint) index >= (ulong) this.mCount)
                    throw new ArgumentOutOfRangeException(nameof(index));
                return this.pMem[index];
            }
            set
            {
                if ((ulong) (uint) index >= (ulong) this.mCount)
                    throw new ArgumentOutOfRangeException(nameof(index));
                this.pMem[index] = value;
            }
        }

        public virtual unsafe void Add(int item)
        {
            // Room is made before writing, so pMem[mCount] lies inside the block.
            this.EnsureCapacity(this.mCount + 1L);
            this.pMem[this.mCount] = item;
            this.mCount++;
        }

        public unsafe void AddRange(int* items, int count)
        {
            if (count <= 0)
                return;
            this.EnsureCapacity(this.mCount + count);
            // Appends count ints right after the last element; items must point to at least that
            // many ints.
            Buffer.MemoryCopy(items, this.pMem + this.mCount, (long) count * sizeof(int), (long) count * sizeof(int));
            this.mCount += count;
        }

        public virtual unsafe void Insert(int index, int item)
        {
            // An index equal to Count is allowed and appends.
            if (index < 0 || index > this.mCount)
                throw new ArgumentOutOfRangeException(nameof(index));
            this.EnsureCapacity(this.mCount + 1L);
            int* at = this.pMem + index;
            long moved = (this.mCount - index) * sizeof(int);
            // Buffer.MemoryCopy handles overlapping ranges, so the tail shifts up one slot in
            // place: inserting at 1 in [a,b,c] moves b and c to slots 2 and 3, then writes slot 1.
            Buffer.MemoryCopy(at, at + 1, moved, moved);
            *at = item;
            this.mCount++;
        }

        public virtual void InsertRange(int index, IEnumerable<int> collection)
        {
            // Each item goes after the one inserted before it, so the collection keeps its order;
            // every insert shifts the tail again.
            foreach (int item in collection)
                this.Insert(index++, item);
        }

        public virtual void RemoveAt(int index)
        {
            this.RemoveRange(index, 1);
        }

        public virtual unsafe void RemoveRange(int index, int count)
        {
            // The sum is taken in long so index + count cannot overflow int.
            if (index < 0 || count < 0 || (long) index + (long) count > this.mCount)
                throw new ArgumentOutOfRangeException(nameof(index));
            int* at = this.pMem + index;
            long moved = (this.mCount - index - count) * sizeof(int);
            // Moves the elements after the removed range down over it: removing 2 at index 1 from
            // [a,b,c,d,e] copies d and e to slots 1 and 2 and leaves Count 3.
            Buffer.MemoryCopy(at + count, at, moved, moved);
            this.mCount -= count;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Remove(int item)
        {
            // Only the first match is removed.
            int index = this.IndexOf(item);
            if (index < 0)
                return false;
            this.RemoveAt(index);
            return true;
        }

        public virtual unsafe int IndexOf(int item)
        {
            for (long i = 0L; i < this.mCount; i++)
            {
                if (this.pMem[i] == item)
                    return (int) i;
            }
            return -1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Contains(int item)
        {
            return this.IndexOf(item) >= 0;
        }

        /// <summary>
        /// Searches the sorted range [index, index + count) as List.BinarySearch does: the position
        /// of item, or the complement of the position of the first larger element.
        /// </summary>
        public virtual unsafe int BinarySearch(int index, int count, int item, IComparer<int> comparer)
        {
            if (index < 0 || count < 0 || (long) index + (long) count > this.mCount)
                throw new ArgumentOutOfRangeException(nameof(index));
            if (comparer == null)
                comparer = Comparer<int>.Default;
            int lo = index;
            int hi = index + count - 1;
            while (lo <= hi)
            {
                // The midpoint is lo plus half the gap, so lo + hi is never formed and cannot
                // overflow.
                int mid = lo + ((hi - lo) >> 1);
                int order = comparer.Compare(this.pMem[mid], item);
                if (order == 0)
                    return mid;
                if (order < 0)
                    lo = mid + 1;
                else
                    hi = mid - 1;
            }
            // lo is where item would be inserted; searching 5 in [1,3,7] ends with lo 2 and
            // returns ~2 = -3.
            return ~lo;
        }

        public virtual void Clear()
        {
            // Only the count is reset; the block and its capacity stay for reuse.
            this.mCount = 0L;
        }

        public virtual void CopyTo(int[] manArray, int arrayIndex)
        {
            this.CopyTo(0L, manArray, arrayIndex, this.mCount);
        }

        public virtual unsafe void CopyTo(long index, int[] manArray, int arrayIndex, long count)
        {
            if (index < 0L || count < 0L || index + count > this.mCount)
                throw new ArgumentOutOfRangeException(nameof(index));
            // The destination span checks that arrayIndex and count fit in manArray; the count is
            // cast to int for Span.
            new Span<int>(this.pMem + index, (int) count).CopyTo(new Span<int>(manArray, arrayIndex, (int) count));
        }

        void ICollection.CopyTo(System.Array array, int index)
        {
            for (int i = 0; i < this.Count; i++)
                array.SetValue(this[i], index + i);
        }

        public virtual IEnumerator<int> GetEnumerator()
        {
            return new IndexBuffer.UMListEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new IndexBuffer.UMListEnumerator(this);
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
                return false;
            }
        }

        public virtual int IListIndexOf(object item)
        {
            // Only boxed ints match; any other type gives -1, unlike IList.Add, which converts its
            // argument.
            if (item is int)
                return this.IndexOf((int) item);
            return -1;
        }

        int IList.IndexOf(object item)
        {
            return this.IListIndexOf(item);
        }

        bool IList.Contains(object item)
        {
            return this.IListIndexOf(item) >= 0;
        }

        int IList.Add(object item)
        {
            // Convert.ToInt32 accepts other numeric types and strings, parsed in the invariant
            // culture; the new element's index is returned as IList requires.
            this.Add(Convert.ToInt32(item, CultureInfo.InvariantCulture));
            return this.Count - 1;
        }

        void IList.Insert(int index, object item)
        {
            this.Insert(index, Convert.ToInt32(item, CultureInfo.InvariantCulture));
        }

        void IList.Remove(object item)
        {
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
                this[index] = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Serves both Dispose and the finalizer; a view frees nothing, and a second call finds
            // pMem null and only zeroes the sizes again.
            this.DeleteMem();
            this.mCapacity = 0;
            this.mCount = 0L;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reads through the list indexer and checks the count on each MoveNext.
        /// </summary>
        private class UMListEnumerator : IEnumerator<int>, IDisposable, IEnumerator
        {
            private IndexBuffer mList;

            private int mIndex;

            public UMListEnumerator(IndexBuffer list)
            {
                this.mList = list;
                // Starts before the first element, so MoveNext must run before Current.
                this.mIndex = -1;
            }

            public virtual void Reset()
            {
                this.mIndex = -1;
            }

            public virtual int Current
            {
                get
                {
                    // Reads through the checked indexer, so Current before MoveNext or past the
                    // end throws ArgumentOutOfRangeException.
                    return this.mList[this.mIndex];
                }
            }

            object IEnumerator.Current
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
                // Count is read on every call, so elements added or removed while enumerating
                // change where it stops rather than throwing.
                return this.mIndex < this.mList.Count;
            }

            public void Dispose()
            {
            }
        }
    }
}
