/*
 * Wraps a block of unmanaged memory as an array of doubles and routes each read, write, copy,
 * slice and construction step through base-class helpers, which take the raw pointer as an
 * argument. Two fields carry the state: shomem owns the memory block and memPtr points into it, so
 * every allocation path sets both together. Operations that take another array check whether it is
 * also a NativeDoubleArray; if so, they pass both raw pointers to a Fast helper, and otherwise
 * they fall back to a Slow helper that works through the IArray interface. Serialization stores
 * only the block, and the pointer is re-derived from it on load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Numerics.Array
{
    [Serializable]
    internal partial class NativeDoubleArray : MultiDimArray, ISerializable, IDisposable
    {
        /// <summary>
        /// Raw pointer to the first element of the memory owned by shomem. Every accessor passes it
        /// to the base class, so it must be reassigned whenever shomem is replaced.
        /// </summary>
        unsafe internal double* memPtr;

        /// <summary>
        /// Owner of the unmanaged storage that memPtr points into; this is the only state written
        /// by GetObjectData.
        /// </summary>
        internal NativeMemoryBlock shomem;

        #region Ctors
        /// <summary>
        /// Disposes the memory block only when it implements IDisposable; memPtr is left unchanged,
        /// so it must not be used after this call.
        /// </summary>
        private void ReleaseMemory()
        {
            // The pattern match also filters out a null shomem, so a block that was never
            // allocated is simply skipped.
            if (this.shomem is IDisposable memory)
                memory.Dispose();
        }

        /**
         * ISerializable support
         */
        protected unsafe NativeDoubleArray(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The block is restored from the serialized data, but the pointer is not, because a
            // raw address is meaningless in a new process.
            shomem = (NativeMemoryBlock)info.GetValue("shomem", typeof(NativeMemoryBlock));
            // Re-derives the pointer from the restored block so that accessors work immediately
            // after deserialization.
            memPtr = shomem.MemoryPtr();
        }

        /**
         * Internal functions to initialize array data.
         */
        protected unsafe void Init1D(int size)
        {
            // SizeInit1D returns the number of units to allocate, and its result is narrowed to
            // int here for the NativeMemoryBlock constructor.
            int numUnits = (int)this.SizeInit1D(size);
            shomem = new NativeMemoryBlock(numUnits);
            memPtr = (double*)(void*)shomem.MemoryPtr();
        }
        /// <summary>
        /// Internal functions to initialize array data.
        /// </summary>
        /// <param name="size0"></param>
        /// <param name="size1"></param>
        protected unsafe void Init2D(int size0, int size1)
        {
            // The 2D size comes from the base class, which also receives both dimensions, so the
            // shape bookkeeping and the allocation stay in step.
            int numUnits = (int)this.SizeInit2D(size0, size1);
            shomem = new NativeMemoryBlock(numUnits);
            memPtr = (double*)(void*)shomem.MemoryPtr();
        }
        /// <summary>
        /// Fast initialization of non zero array.
        /// </summary>
        /// <param name="size0"></param>
        /// <param name="size1"></param>
        protected unsafe void Init2DNoZero(int size0, int size1)
        {
            int numUnits = (int)this.SizeInit2D(size0, size1);
            // Differs from Init2D only in the false passed as the second argument to
            // NativeMemoryBlock.
            shomem = new NativeMemoryBlock(numUnits, false);
            memPtr = (double*)(void*)shomem.MemoryPtr();
        }
        /// <summary>
        /// Internal initialization
        /// </summary>
        /// <param name="sizes"></param>
        protected unsafe void InitND(IList<int> sizes)
        {
            // Allocates the block for an N-dimensional shape and then takes its pointer, in the
            // same order as the 1D and 2D variants.
            int numUnits = (int)this.SizeInitND(sizes); shomem = new NativeMemoryBlock(numUnits);
            memPtr = (double*)(void*)shomem.MemoryPtr();
        }

        /**
         * internal function to force the compiler to recognize the ISerializable method
         * @see http://msdn.microsoft.com/en-us/library/acy3edy3.aspx
         */
        private NativeDoubleArray ForceISerializableCtor()
        {
            // Calls the serialization constructor directly so that it is referenced in code.
            return new NativeDoubleArray(null, new StreamingContext());
        }

        /**
         * ISerializable support
         */
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base-class state is written first, then the memory block is written under the key
            // "shomem", which the deserializing constructor reads back.
            base.GetObjectData(info, context);
            info.AddValue("shomem", shomem, typeof(NativeMemoryBlock));
        }
        #endregion

        #region Core functions
        /// <summary>
        /// Hides the base Get and supplies this instance's pointer, so callers index by position
        /// without handling memory.
        /// </summary>
        unsafe internal new double Get(int index)
        {
            return base.Get(index, memPtr);
        }

        /// <summary>
        /// Linear-index write that forwards to the base helper with this array's pointer; no
        /// zero-size check is made here.
        /// </summary>
        unsafe internal void Set(int index, double value)
        {
            base.Set(index, value, memPtr);
        }

        /// <summary>
        /// Sets the entries specified by this <paramref name="entries"/> to <paramref name="value"/>.
        /// </summary>
        public virtual unsafe void SetEntries(double value, IEnumerable<IArrayEntry> entries)
        {
            // An empty array has no valid positions, so any set of entries is rejected before
            // memory is touched.
            if (hasZeroSize)
                throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
            base.SetEntries(entries, value, memPtr);
        }

        #endregion

        #region IArray Members

        /// <summary>
        /// Gets or sets a value at position <paramref name="entry"></paramref> within the IArray.
        /// </summary>
        ///
        /// <exception cref="IndexOutOfRangeException">
        /// If the number of indices does not match the IArray dimension or are out of range.
        /// </exception>
        ///
        /// <value>
        /// The value at position <paramref name="entry"></paramref>.
        /// </value>
        public virtual unsafe double this[IArrayEntry entry]
        {
            get
            {
                // Checks for an empty array explicitly before dereferencing memPtr; the other
                // indexers leave all checks to GetCheck and SetCheck.
                this.CheckZeroSize();
                return GetEntry(entry, memPtr);
            }
            set
            {
                this.CheckZeroSize();
                SetEntry(entry, value, memPtr);
            }
        }

        /// <summary>
        /// Gets or sets a value at <paramref name="indices"/> within the IArray.
        /// </summary>
        ///
        /// <exception cref="IndexOutOfRangeException">
        /// If the number of indices does not match the IArray dimension or are out of range.
        /// </exception>
        ///
        /// <value>
        /// The value at <paramref name="indices"/>.
        /// </value>
        public virtual unsafe double this[IList<int> indices]
        {
            // Checking of the number and range of indices happens inside GetCheck and SetCheck,
            // which receive the pointer.
            get => GetCheck(indices, memPtr);
            set => SetCheck(indices, value, memPtr);
        }

        /// <summary>
        /// Gets or sets a value at (<paramref name="index0"/>, <paramref name="index1"/>) within the Array.
        /// </summary>
        public virtual unsafe double this[int index0, int index1]
        {
            // Two-index access, with checks done by the base helpers.
            get => GetCheck(index0, index1, memPtr);
            set => SetCheck(index0, index1, value, memPtr);
        }

        /// <summary>
        /// Get or set the value at <paramref name="index"/> with a linear
        /// index, as in the interval[ 0, <see cref="IArray.NumElements">NumElements</see> - 1].
        /// </summary>
        public virtual unsafe double this[int index]
        {
            // Linear index into the flat storage; range checks are in the base helpers.
            get => GetCheck(index, memPtr);
            set => SetCheck(index, value, memPtr);
        }

        /**
         * public methods
         */

        /// <summary>
        /// Converts an Array to a system .NET array. System arrays are restricted
        /// to 2 dimensions, so only the first 2 dimensions of a higher-dimensional
        /// Array will be converted.
        /// </summary>
        ///
        /// <returns>
        /// A Multidimensional system array.
        /// </returns>
        ///
        /// <exception cref="ApplicationException">
        /// Thrown when an application error condition occurs.
        /// </exception>
        public virtual unsafe double[,] ToSystemArray()
        {
            // CheckDim runs before the pointer is read, so an unsuitable array fails before any
            // copying starts.
            CheckDim();
            return this.ToSystemArray(memPtr);
        }

        /// <summary>
        /// Marshals the return value as a one-byte boolean.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool Contains(double value)
        {
            return this.Contains(value, memPtr);
        }
        /// <summary>
        /// Copies this array into destArray. The copy is restricted to at most two dimensions and
        /// to equal sizes, and the copy routine is chosen from the destination's memory layout.
        /// </summary>
        protected unsafe void CopyTo(NativeDoubleArray destArray)
        {
            if (this.numdim > 2)
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);

            if (!this.SameSize((IArrayBase)destArray))
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);

            // The element-wise CopyTo below handles any other layout. If stride1 is 1 and stride0
            // equals sizedim1, the destination's rows sit back to back. For example, a 3x4
            // destination with stride0 4 and stride1 1 takes the CopyDeep branch, while one with
            // stride0 1 and stride1 3 does not.
            if (destArray.stride1 == 1 && destArray.stride0 == destArray.sizedim1)
                this.CopyDeep(memPtr, destArray, destArray.memPtr);
            else
                this.CopyTo(memPtr, destArray, destArray.memPtr);
        }
        /// <summary>
        /// Copies into any System.Array starting at startIndex, delegating to the pointer-based
        /// base helper.
        /// </summary>
        public virtual unsafe void CopyTo(System.Array arrayCopy, int startIndex)
        {
            CopyTo(arrayCopy, startIndex, memPtr);
        }

        /// <summary>
        /// Typed overload for double[] that delegates to the same base helper.
        /// </summary>
        public virtual unsafe void CopyTo(double[] arrayCopy, int startIndex)
        {
            CopyTo(arrayCopy, startIndex, memPtr);
        }
        public virtual unsafe int IndexOf(double value)
        {
            // An empty array returns -1 without reading memory, which matches the not-found
            // result.
            if (hasZeroSize)
                return -1;
            return IndexOf(value, memPtr);
        }
        public virtual unsafe void SetSlice(double value, IList<ISlice> slices)
        {
            // Fills the region described by slices with one value, working directly on this
            // array's memory.
            SetSliceValue(slices, memPtr, value);
        }

        public virtual unsafe void SetSlice(IArray<double> arrayToCopy, IList<ISlice> slices)
        {
            // When the source is also native, both raw pointers go to the Fast helper; any other
            // IArray is read through its interface by the Slow helper.
            if (arrayToCopy is NativeDoubleArray arrayToCopyi)
                this.SetSliceFast(slices, memPtr, arrayToCopyi, arrayToCopyi.memPtr);
            else
                this.SetSliceSlow(slices, memPtr, arrayToCopy);
        }

        public virtual unsafe void SetSlice(double value, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            // The row and column ranges only make sense for a 2D array, so Check2D runs first.
            Check2D();
            SetSliceValue(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, memPtr, value);
        }
        public virtual unsafe void SetSlice(IArray<double> arrayToCopy, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            Check2D();
            // Same native and non-native split as the ISlice overload, with explicit row and
            // column ranges and steps.
            if (arrayToCopy is NativeDoubleArray arrayToCopyi)
                this.SetSliceFast(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, memPtr, arrayToCopyi, arrayToCopyi.memPtr);
            else
                this.SetSliceSlow(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, memPtr, arrayToCopy);
        }

        public virtual void SetSlice(double value, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            // Convenience overload that uses a step of 1 in both directions.
            SetSlice(value, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        public virtual void SetSlice(IArray<double> arrayToCopy, int firstRow,
                     int lastRow, int firstCol, int lastCol)
        {
            // Convenience overload that copies an array with step 1 on rows and columns.
            SetSlice(arrayToCopy, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        public virtual unsafe void SetSlice(double value, int firstIndex, int lastIndex, int step)
        {
            // Only vectors are accepted; the single range is then mapped to whichever dimension
            // has length greater than one.
            CheckVector();
            // A row vector (one row) takes the range on its columns, with row range 0 to 0. For
            // example, on a 1x5 array, SetSlice(v, 1, 3, 1) calls SetSliceValue(0, 0, 1, 1, 3, 1),
            // while a 5x1 array uses the range on its rows instead.
            if (this.sizedim0 == 1)
                SetSliceValue(0, 0, 1, firstIndex, lastIndex, step, memPtr, value);
            else
                SetSliceValue(firstIndex, lastIndex, step, 0, 0, 1, memPtr, value);
        }

        public virtual unsafe void SetSlice(IArray<double> arrayToCopy, int firstIndex, int lastIndex, int step)
        {
            // Vector check first; unlike the value overload, the choice of orientation is left to
            // the vector helpers.
            CheckVector();

            // Native sources go through the pointer-based helper, others through the
            // interface-based one.
            if (arrayToCopy is NativeDoubleArray arrayToCopyi)
                this.SetSliceFast(firstIndex, lastIndex, step, memPtr, arrayToCopyi, arrayToCopyi.memPtr);
            else
                this.SetSliceSlow(firstIndex, lastIndex, step, memPtr, arrayToCopy);
        }

        public virtual void SetSlice(double value, int firstIndex, int lastIndex)
        {
            // Step defaults to 1.
            SetSlice(value, firstIndex, lastIndex, 1);
        }

        public virtual void SetSlice(IArray<double> arrayToCopy, int firstIndex,
                     int lastIndex)
        {
            // Step defaults to 1 for the array-copy vector slice.
            SetSlice(arrayToCopy, firstIndex, lastIndex, 1);
        }

        /// <summary>
        /// A write-only property: it sets the diagonal from another array and offers no getter.
        /// </summary>
        public virtual unsafe IArray<double> Diagonal
        {
            set
            {
                // Dimension check before the diagonal write, then the same native and non-native
                // dispatch as the slice methods.
                CheckDim();
                if (value is NativeDoubleArray valuei)
                    SetDiagonalFast(this.memPtr, valuei, valuei.memPtr);
                else
                    SetDiagonalSlow(this.memPtr, value);
            }
        }

        /// <summary>
        /// Builds a 1D array from a sequence of doubles. It picks the cheapest way to learn the
        /// length before allocating: indexed access for IList, Count plus enumeration for
        /// ICollection, and buffering for anything else.
        /// </summary>
        protected unsafe void CreateFromIEnumerableSameType(System.Collections.Generic.IEnumerable<double> enumer)
        {
            // The enumerator is taken before the type tests, but only the ICollection and fallback
            // branches use it.
            IEnumerator<double> enumeratorCol = enumer.GetEnumerator();

            if (enumer is IList<double> enumerIList)
            {
                // Count is known up front, so the block is allocated once and filled by index
                // without enumerating.
                int sizeTotal = enumerIList.Count();
                NativeMemoryBlock set_0 = new NativeMemoryBlock(this.SizeInit1D(sizeTotal));
                this.shomem = set_0;
                this.memPtr = set_0.MemoryPtr();
                for (int count = 0; count < sizeTotal; count++)
                    this.Set(count, enumerIList[count], memPtr);

            }
            else if (enumer is ICollection<double> enumerColl)
            {
                // Count sizes the block, and the elements are then written in enumeration order.
                int count_1 = enumerColl.Count();
                NativeMemoryBlock set_1 = new NativeMemoryBlock(this.SizeInit1D(count_1));
                this.shomem = set_1;
                this.memPtr = set_1.MemoryPtr();
                bool move = enumeratorCol.MoveNext();
                int count2 = 0;
                if (move)
                {
                    do
                    {
                        // The post-increment yields the current slot and then advances: the first
                        // element goes to 0, the second to 1, and so on.
                        int _ = count2++;
                        double current = enumeratorCol.Current;
                        this.Set(_, current, memPtr);
                    } while (enumeratorCol.MoveNext());
                }
            }
            else
            {
                // A plain IEnumerable has no count, so values are buffered first, then Init1D
                // allocates exactly count slots. An empty sequence leads to Init1D(0).
                UnmanagedDoubleList container = new UnmanagedDoubleList();
                bool move = enumeratorCol.MoveNext();
                int count = 0;
                if (move)
                {
                    do
                    {
                        ++count;
                        container.Add(enumeratorCol.Current);
                    }
                    while (enumeratorCol.MoveNext());
                }

                this.Init1D(count);
                for (int index = 0; index < count; ++index)
                    this.Set(index, container[index], this.memPtr);
            }
        }

        /// <summary>
        /// Managed cleanup runs only when disposing is true; a call with false does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                if (this.shomem is IDisposable local1)
                    local1.Dispose();
            }
        }
        public void Dispose()
        {
            // After explicit disposal, finalization is suppressed because the block has already
            // been released.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Copies arrayToCopy into this array through the broadcast helpers. Nothing happens when
        /// this array is empty.
        /// </summary>
        public unsafe void BroadcastCopy(IArray<double> arrayToCopy)
        {
            if (!this.hasZeroSize)
            {
                if (arrayToCopy is NativeDoubleArray)
                {
                    NativeDoubleArray arrayToCopyi = arrayToCopy as NativeDoubleArray;
                    // An empty native source cannot be broadcast, so it is reported as a size
                    // mismatch rather than copied.
                    if (!arrayToCopyi.hasZeroSize)
                    {
                        this.BroadcastCopyFast(this.memPtr, arrayToCopyi, arrayToCopyi.memPtr);
                        return;
                    }
                    else
                        throw new ArgumentException(ArrayExceptStrings.arraySetSizeMismatch);

                }
                // Non-native sources are accepted only with at most two dimensions; anything else
                // falls through to the invalidType exception.
                if (arrayToCopy.NumDim <= 2)
                {
                    this.BroadcastCopySlow(this.memPtr, arrayToCopy);
                    return;
                }

                throw new ArgumentException(ArrayExceptStrings.invalidType);
            }
        }
        /// <summary>
        /// Copy the values of this array into another array,
        /// starting at firstRow, firstCol indices. The matrices do not have to be of the same size.
        /// By doing <c>b.Update(a)</c> for example one can overlay one matrix into another.
        /// </summary>
        /// <param name="arrayToCopy"></param>
        /// <param name="firstRow"></param>
        /// <param name="firstCol"></param>
        internal unsafe void Update(IArray<double> arrayToCopy, int firstRow, int firstCol)
        {
            // Dimension check first, then the Fast helper for native arrays and the Slow helper
            // otherwise; both receive firstRow and firstCol as the offset.
            CheckDim();
            if (arrayToCopy is NativeDoubleArray arrayToCopyi)
                this.UpdateFast(firstRow, firstCol, memPtr, arrayToCopyi, arrayToCopyi.memPtr);
            else
                this.UpdateSlow(firstRow, firstCol, this.memPtr, arrayToCopy);
        }


        /// <summary>
        /// Allocates a 1D block sized from the input length, then copies each element by linear
        /// index.
        /// </summary>
        protected unsafe void CreateFromSystemArray1D(double[] inputArray)
        {
            int size = inputArray.Length;
            NativeMemoryBlock set = new NativeMemoryBlock(this.SizeInit1D(size));

            this.shomem = set;
            this.memPtr = set.MemoryPtr();
            for (int i = 0; i < inputArray.Length; ++i)
                this.Set(i, inputArray[i], memPtr);
        }

        /// <summary>
        /// Builds storage from an arbitrary IEnumerable. It tries three sources in order: another
        /// IArrayBase, a true multi-dimensional System.Array, or something that ArrayIListExtension
        /// can flatten to a list of doubles with known dimensions. Anything else throws.
        /// </summary>
        protected unsafe void CreateFromIEnumerable(System.Collections.IEnumerable enumer)
        {
            byte fitsIn2D;
            IArrayBase next = enumer as IArrayBase;
            if (null != next)
            {
                fitsIn2D = (byte)(next.NumDim <= 2 ? 1 : 0);

                // The assertion only fires in debug builds; in release builds, size0 and size1 are
                // used even for arrays with more than two dimensions.
                System.Diagnostics.Debug.Assert(fitsIn2D != 0);
                int size_1 = next.size0;
                int size_2 = next.size1;
                NativeMemoryBlock set0 = new NativeMemoryBlock(this.SizeInit2D(size_1, size_2));
                this.shomem = set0;
                double* memoryPtr0 = set0.MemoryPtr();
                this.memPtr = memoryPtr0;
                // For an empty source, memory is still allocated before returning, so the fields
                // are consistent.
                if (this.hasZeroSize)
                    return;
                // SetFromArray returns false for source types it cannot read, and those are
                // reported as notImplementedType.
                if (this.SetFromArray(memoryPtr0, next, size_1, size_2))
                    return;
                throw new ArgumentException(ArrayExceptStrings.notImplementedType);
            }

            // see http://stackoverflow.com/questions/1084217/where-are-getlength-and-rank-from-c-sharps-array-type-defined
            if (enumer is System.Array array && !ArrayIListExtension.AIsIList(array))
            {
                // Allocation follows the rank: 1 and 2 use the dedicated initializers, and higher
                // ranks collect every GetLength into a size list for InitND.
                int rank = array.Rank;
                if (rank == 1)
                {
                    Init1D(array.GetLength(0));
                }
                else if (rank == 2)
                {
                    Init2D(array.GetLength(0), array.GetLength(1));
                }
                else
                {
                    List<int> sizes = new List<int>();
                    for (int i = 0; i < rank; i++)
                    {
                        sizes.Add(array.GetLength(i));
                    }
                    InitND(sizes);
                }


                // Runs only after the Init call has set memPtr to freshly sized storage.
                this.SetFromSystemArray(memPtr, array);
            }
            else
            {
                List<int> dims = null;
                // Returns the flattened values and fills dims with the shape, or returns null when
                // the input cannot be read as a list.
                IList<double> list1dim = ArrayIListExtension.AIsIList(enumer, ref dims);
                if (list1dim != null)
                {
                    if (dims.Count == 1)
                        Init1D(dims[0]);
                    else if (dims.Count == 2)
                        Init2D(dims[0], dims[1]);
                    else
                    {
                        // An empty dims list matches none of the branches and is rejected.
                        if (dims.Count > 2)
                            InitND(dims);
                        else
                            throw new ArgumentException(ArrayExceptStrings.invalidType);
                    }

                    // Fills the storage allocated by the Init call above from the flattened list.
                    this.SetFromList(memPtr, list1dim);

                }
                else
                {
                    throw new ArgumentException(ArrayExceptStrings.invalidType);
                }
            }
        }

        /// <summary>
        /// Writes the columns listed in colsToSet from arrayToCopy, using the pointer-based helper
        /// when the source is native.
        /// </summary>
        internal unsafe void SetCols(IList<int> colsToSet, IArray<double> arrayToCopy)
        {
            CheckDim();
            // An explicit null test on the as-cast followed by a cast; it gives the same dispatch
            // as the pattern match in SetRows.
            if (null != arrayToCopy as NativeDoubleArray)
            {
                NativeDoubleArray arrayToCopy_1 = (NativeDoubleArray)arrayToCopy;
                this.SetColsFast(colsToSet, memPtr, arrayToCopy_1, arrayToCopy_1.memPtr);
            }
            else
                this.SetColsSlow(colsToSet, memPtr, arrayToCopy);
        }

        /// <summary>
        /// Row counterpart of SetCols: dimension check, then the native or interface-based row
        /// writer.
        /// </summary>
        internal unsafe void SetRows(IList<int> rowsToSet, IArray<double> arrayToCopy)
        {
            CheckDim();
            if (arrayToCopy is NativeDoubleArray arrayToCopy_1)
                this.SetRowsFast(rowsToSet, memPtr, arrayToCopy_1, arrayToCopy_1.memPtr);
            else
                this.SetRowsSlow(rowsToSet, memPtr, arrayToCopy);
        }
        #endregion
    }
}
