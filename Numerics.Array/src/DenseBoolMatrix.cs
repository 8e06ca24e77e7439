/*
 * Stores an array of bools of any rank in one unmanaged memory block, with DenseArray supplying
 * the layout (sizes, strides, offset) that maps indices to positions in the block. Constructors
 * compute a layout, allocate the block through Allocate and then fill it, either element by
 * element or by converting from another array type. Slices, transposes and shallow copies are
 * built by NewView, which hands the same block and pointer to a new object, so writes through any
 * of them reach the others. The Deep variants take such a view and call Deepen on it, which gives
 * it a fresh stride-1 copy and leaves the source untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Numerics.Array
{
    /// <summary>
    /// The dense array of bool (the front end's BoolArray, and the dense form of the sparse bool
    /// arrays): DenseArray's layout over a block of unmanaged bools. Views (slices, transposes,
    /// shallow copies) share the block of the array they come from.
    /// </summary>
    [Serializable]
    internal class DenseBoolMatrix : DenseArray, IArray<bool>, IArrayEnumerable<bool>, IArrayAccessor<bool>, ISerializable, IDisposable
    {
        /// <summary>
        /// The block that owns the element storage; NewView copies this reference into each view,
        /// so several arrays can hold one instance.
        /// </summary>
        internal MemoryBlock<bool> shomem;

        /// <summary>
        /// Pointer to the start of shomem's memory; it is reset together with shomem in Allocate,
        /// Deepen and the serialization constructor, and every element read or write goes through
        /// it plus the DenseArray offset and strides.
        /// </summary>
        internal unsafe bool* memPtr;

        #region constructors

        /// <summary>
        /// A view without memory of its own; the caller shares a block and sets the layout.
        /// </summary>
        internal DenseBoolMatrix() { }

        /// <summary>
        /// SizeInit1D sets a 1-D layout and returns the element count, which becomes the length of
        /// the block.
        /// </summary>
        public DenseBoolMatrix(int length)
        {
            Allocate(SizeInit1D(length));
        }

        public DenseBoolMatrix(int size0, int size1)
        {
            Allocate(SizeInit2D(size0, size1));
        }

        /// <summary>
        /// One size gives a vector, two a matrix, more an N-D layout (see InitSizes).
        /// </summary>
        public DenseBoolMatrix(IList<int> sizes)
        {
            InitSizes(sizes);
        }

        /// <summary>
        /// Converts an array of any element type: numbers are true when not zero.
        /// </summary>
        public DenseBoolMatrix(IArrayBase input)
        {
            // A 2-D input is copied by rows and columns; any other rank is walked through its size
            // list, and an element type no TrySetFrom overload handles throws.
            CreateFromArray(input);
        }

        /// <summary>
        /// A deep copy with a stride-1 layout; rank 0, 1 and 2 inputs keep their rank.
        /// </summary>
        public unsafe DenseBoolMatrix(IArray<bool> input)
        {
            // Rank 0, 1 and 2 inputs are allocated as size0 by size1; numdim is then overwritten
            // with the input's rank so a vector stays a vector.
            if (input.NumDim <= 2)
            {
                int n1 = input.size0;
                int n2 = input.size1;
                Allocate(SizeInit2D(n1, n2));
                // A zero-size input allocates the block but copies nothing.
                if (!hasZeroSize)
                    SetArrayValsSameType(memPtr, input, n1, n2);
                numdim = input.NumDim;
            }
            else
            {
                CreateFromArray(input);
            }
        }

        /// <summary>
        /// Each value goes through vector Set, so for the 1-D layout position i is element i.
        /// </summary>
        public unsafe DenseBoolMatrix(bool[] input)
        {
            Allocate(SizeInit1D(input.Length));
            for (int i = 0; i < input.Length; i++)
                Set(i, input[i], memPtr);
        }

        /// <summary>
        /// From another array, a .NET array, or nested lists such as Python's [[True, False], [1, 0]].
        /// </summary>
        public unsafe DenseBoolMatrix(IEnumerable input)
        {
            // Any IArrayBase takes the 2-D route from size0 and size1; SetFromArray returns false
            // when the element type matches none of bool, int, float, double, object or Complex.
            IArrayBase arrayBase = input as IArrayBase;
            if (arrayBase != null)
            {
                int n1 = arrayBase.size0;
                int n2 = arrayBase.size1;
                Allocate(SizeInit2D(n1, n2));
                if (!hasZeroSize && !SetFromArray(memPtr, arrayBase, n1, n2))
                    throw new ArgumentException(ArrayExceptStrings.notImplementedType);
                return;
            }
            // FlattenNested fills dims with the nesting lengths and returns the converted values
            // flat; for [[True, False], [1, 0]] dims would be [2, 2] and the values four bools.
            List<int> dims = null;
            IList<bool> values = Module1.FlattenNested(input, ref dims, BoolOps.ConvertVal);
            // A null value list short-circuits before dims is read; an empty dims list means no
            // shape was found.
            if (values == null || dims.Count == 0)
                throw new ArgumentException(ArrayExceptStrings.invalidType);
            InitSizes(dims);
            // Init gives a fresh row-major layout, so the flat values go straight into memory.
            for (int i = 0; i < values.Count; i++)
                memPtr[i] = values[i];
        }

        public unsafe DenseBoolMatrix(IEnumerable<bool> input)
        {
            // The input is buffered first because its length must be known before the block is
            // allocated, and it is enumerated only once.
            List<bool> values = new List<bool>(input);
            Allocate(SizeInit1D(values.Count));
            for (int i = 0; i < values.Count; i++)
                Set(i, values[i], memPtr);
        }

        private unsafe void CreateFromArray(IArrayBase input)
        {
            // 2-D inputs are copied by rows and columns; any other rank goes through the size list.
            bool approved;
            if (input.NumDim == 2)
            {
                int n1 = input.size0;
                int n2 = input.size1;
                Allocate(SizeInit2D(n1, n2));
                // A zero-size array counts as converted, since nothing needs to be read from the
                // input.
                approved = hasZeroSize || SetFromArray(memPtr, input, n1, n2);
            }
            else
            {
                IList<int> sz = input.Size;
                Allocate(SizeInitND(sz));
                approved = hasZeroSize || SetFromArray(memPtr, input, sz);
            }
            if (!approved)
                throw new ArgumentException(ArrayExceptStrings.notImplementedType);
        }

        private unsafe void Allocate(long count)
        {
            // Sets the block and the pointer together, so memPtr always points into the current
            // shomem.
            shomem = new MemoryBlock<bool>(count);
            memPtr = shomem.MemoryPtr();
        }

        private void InitSizes(IList<int> sizes)
        {
            if (sizes.Count == 1)
                Allocate(SizeInit1D(sizes[0]));
            else if (sizes.Count == 2)
                Allocate(SizeInit2D(sizes[0], sizes[1]));
            else
                Allocate(SizeInitND(sizes));
        }

        /// <summary>
        /// A new array object over this array's memory, for views.
        /// </summary>
        private unsafe DenseBoolMatrix NewView()
        {
            // Layout fields stay at their defaults here; the caller's GetSlice, Transpose or
            // CopyShallow must fill them before the view is used.
            DenseBoolMatrix ret = new DenseBoolMatrix();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            return ret;
        }
        #endregion

        #region serialization
        public unsafe DenseBoolMatrix(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // A raw pointer cannot be serialized, so it is taken again from the restored block;
            // the base constructor has already rebuilt the layout.
            shomem = (MemoryBlock<bool>)info.GetValue("shomem", typeof(MemoryBlock<bool>));
            memPtr = shomem.MemoryPtr();
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key "shomem" must match the one the serialization constructor reads.
            base.GetObjectData(info, context);
            info.AddValue("shomem", shomem, typeof(MemoryBlock<bool>));
        }
        #endregion

        #region element access
        public virtual unsafe bool this[int index]
        {
            // Checked against len; on a vector the index runs along its one axis, otherwise it is
            // a row-major flat index, so on a 2x3 matrix index 4 is (1, 1).
            get { return GetCheck(index, memPtr); }
            set { SetCheck(index, value, memPtr); }
        }

        public virtual unsafe bool this[int index0, int index1]
        {
            get { return GetCheck(index0, index1, memPtr); }
            set { SetCheck(index0, index1, value, memPtr); }
        }

        public virtual unsafe bool this[IList<int> indices]
        {
            get { return GetCheck(indices, memPtr); }
            set { SetCheck(indices, value, memPtr); }
        }

        public virtual unsafe bool this[IArrayEntry entry]
        {
            get
            {
                // A zero-size array has no element for any entry, so access is refused before
                // GetEntry runs.
                CheckZeroSize();
                return GetEntry(entry, memPtr);
            }
            set
            {
                CheckZeroSize();
                SetEntry(entry, value, memPtr);
            }
        }

        unsafe object IList.this[int index]
        {
            get { return GetCheck(index, memPtr); }
            // The object is converted by BoolOps.ConvertVal before the checked write.
            set { SetCheck(index, BoolOps.ConvertVal(value), memPtr); }
        }

        public virtual unsafe IArray<bool> GetEntries(IEnumerable<IArrayEntry> entries)
        {
            // Zero-size arrays are refused before any entry is read; the gathered values come back
            // as a new array, not a view.
            if (hasZeroSize)
                throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
            return new DenseBoolMatrix(GetEntries(entries, memPtr));
        }

        public virtual unsafe void SetEntries(bool value, IEnumerable<IArrayEntry> entries)
        {
            if (hasZeroSize)
                throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
            SetEntries(entries, value, memPtr);
        }
        #endregion

        #region slices
        public virtual IArray<bool> GetSlice(int firstIndex, int lastIndex)
        {
            return GetSlice(firstIndex, lastIndex, 1);
        }

        public virtual IArray<bool> GetSlice(int firstIndex, int lastIndex, int step)
        {
            // CheckVector limits the three-argument form to vectors; the result is a view on this
            // block.
            CheckVector();
            DenseBoolMatrix ret = NewView();
            GetSlice(ret, firstIndex, lastIndex, step);
            return ret;
        }

        public virtual IArray<bool> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return GetSlice(firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        public virtual IArray<bool> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            // Check2D limits this form to matrices; the result shares memory with this array.
            Check2D();
            DenseBoolMatrix ret = NewView();
            GetSlice(ret, firstRow, lastRow, stepRow, firstCol, lastCol, stepCol);
            return ret;
        }

        public virtual IArray<bool> GetSlice(IList<ISlice> slices)
        {
            bool resize = false, newAxis = false;
            // GetSliceState reports whether any slice adds an axis, which needs the separate
            // new-axis path.
            GetSliceState(slices, true, ref resize, ref newAxis);
            DenseBoolMatrix ret = NewView();
            if (!newAxis)
                GetSlice(ret, slices);
            else
                GetSliceNewAxis(ret, slices);
            return ret;
        }

        public virtual IArray<bool> GetSliceDeep(int firstIndex, int lastIndex)
        {
            // Deepened works on the fresh view, so the source array and its block are left as they
            // were.
            return Deepened(GetSlice(firstIndex, lastIndex, 1));
        }

        public virtual IArray<bool> GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            return Deepened(GetSlice(firstIndex, lastIndex, step));
        }

        public virtual IArray<bool> GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return Deepened(GetSlice(firstRow, lastRow, 1, firstCol, lastCol, 1));
        }

        public virtual IArray<bool> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return Deepened(GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        /// <summary>
        /// Plain slices are taken as a view and deepened; index lists are gathered into a new array
        /// shaped by the lengths of the lists.
        /// </summary>
        public virtual unsafe IArray<bool> GetSliceDeep(IList<ISlice> slices)
        {
            bool resize = false, newAxis = false;
            // Without resize the slices are plain ranges, so a view deepened afterwards gives the
            // same values more cheaply.
            GetSliceState(slices, false, ref resize, ref newAxis);
            if (!resize)
                return Deepened(GetSlice(slices));
            long[] strides;
            // With index lists the result is shaped by their lengths: rows [0, 2] and columns [1,
            // 3, 4] give a 2x3 array, filled by FillArray from this array's strides.
            List<IList<int>> indices = SliceIndexLists(slices, out strides);
            List<int> sizes = new List<int>();
            foreach (IList<int> list in indices)
                sizes.Add(list.Count);
            DenseBoolMatrix ret = new DenseBoolMatrix(sizes);
            FillArray(indices, strides, memPtr, ret.memPtr);
            return ret;
        }

        public virtual unsafe void SetSlice(bool value, IList<ISlice> slices)
        {
            long[] strides;
            List<IList<int>> indices = SliceIndexLists(slices, out strides);
            // Writes in place through this array's strides, so every view sharing the block sees
            // the new values.
            FillSliceWithValue(indices, strides, value, memPtr);
        }

        public virtual unsafe void SetSlice(IArray<bool> arrayToCopy, IList<ISlice> slices)
        {
            long[] strides;
            List<IList<int>> indices = SliceIndexLists(slices, out strides);
            // The source's element count must match the number of selected positions before
            // anything is written.
            ArrayHelpers.CheckSelectionCount(indices, arrayToCopy.NumElements);
            // A dense bool source is read through its own pointer; any other IArray<bool> is read
            // through its indexer.
            DenseBoolMatrix source = arrayToCopy as DenseBoolMatrix;
            if (source != null)
                FillSliceFromArray(indices, strides, source, source.memPtr, memPtr);
            else
                FillSliceFromArray(indices, strides, arrayToCopy, memPtr);
        }

        public virtual unsafe void SetSlice(bool value, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            Check2D();
            SetSliceValue(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, memPtr, value);
        }

        public virtual unsafe void SetSlice(IArray<bool> arrayToCopy, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            Check2D();
            // The fast path copies from a DenseBoolMatrix through its pointer; other sources go
            // through SetSliceSlow.
            DenseBoolMatrix source = arrayToCopy as DenseBoolMatrix;
            if (source != null)
                SetSliceFast(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, memPtr, source, source.memPtr);
            else
                SetSliceSlow(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, memPtr, arrayToCopy);
        }

        public virtual void SetSlice(bool value, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            SetSlice(value, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        public virtual void SetSlice(IArray<bool> arrayToCopy, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            SetSlice(arrayToCopy, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        public virtual unsafe void SetSlice(bool value, int firstIndex, int lastIndex, int step)
        {
            CheckVector();
            // A row vector is addressed along its columns, otherwise along its rows.
            if (sizedim0 == 1)
                SetSliceValue(0, 0, 1, firstIndex, lastIndex, step, memPtr, value);
            else
                SetSliceValue(firstIndex, lastIndex, step, 0, 0, 1, memPtr, value);
        }

        public virtual unsafe void SetSlice(IArray<bool> arrayToCopy, int firstIndex, int lastIndex, int step)
        {
            // The vector form: CheckVector refuses matrices before either copy path runs.
            CheckVector();
            DenseBoolMatrix source = arrayToCopy as DenseBoolMatrix;
            if (source != null)
                SetSliceFast(firstIndex, lastIndex, step, memPtr, source, source.memPtr);
            else
                SetSliceSlow(firstIndex, lastIndex, step, memPtr, arrayToCopy);
        }

        public virtual void SetSlice(bool value, int firstIndex, int lastIndex)
        {
            SetSlice(value, firstIndex, lastIndex, 1);
        }

        public virtual void SetSlice(IArray<bool> arrayToCopy, int firstIndex, int lastIndex)
        {
            SetSlice(arrayToCopy, firstIndex, lastIndex, 1);
        }

        /// <summary>
        /// The indices each slice selects, one list per dimension (ArrayHelpers.SliceIndexLists);
        /// strides gets this array's strides.
        /// </summary>
        private List<IList<int>> SliceIndexLists(IList<ISlice> slices, out long[] strides)
        {
            // Two-dimensional arrays keep their strides in stride0 and stride1, others in DimInfo;
            // the walks add index times stride to the offset per dimension.
            strides = (numdim == 2) ? new long[] { stride0, stride1 } : DimInfo.strides;
            return ArrayHelpers.SliceIndexLists(slices, Size, isVector, sizedim0 == 1);
        }
        #endregion

        #region copies and shapes
        public virtual IArray<bool> T
        {
            // Same as Transpose: a view, not a copy.
            get { return Transpose(); }
        }

        /// <summary>
        /// A view: the result shares this array's memory.
        /// </summary>
        public virtual IArray<bool> Transpose()
        {
            DenseBoolMatrix ret = NewView();
            // Transpose fills the view's layout with the dimensions swapped; the elements are not
            // moved.
            Transpose(ret);
            return ret;
        }

        public virtual IArray<bool> TransposeDeep()
        {
            return Deepened(Transpose());
        }

        public virtual IArray<bool> CopyDeep()
        {
            // Goes through the IArray<bool> constructor, which allocates a new stride-1 block.
            return new DenseBoolMatrix(this);
        }

        public virtual IArray<bool> CopyShallow()
        {
            DenseBoolMatrix ret = NewView();
            CopyShallow(ret);
            return ret;
        }

        /// <summary>
        /// Gives this array memory of its own, with a stride-1 layout.
        /// </summary>
        public virtual unsafe void Deepen()
        {
            // The copy's block and pointer are taken first, then its layout is copied onto this
            // array; the order keeps the new stride-1 layout paired with the new block, since the
            // old strides would not address the copy correctly.
            DenseBoolMatrix cpy = (DenseBoolMatrix)CopyDeep();
            shomem = cpy.shomem;
            memPtr = cpy.memPtr;
            cpy.CopyShallow(this);
        }

        private static IArray<bool> Deepened(IArray<bool> view)
        {
            // Deepens the given object in place and returns it, so callers pass only fresh views.
            view.Deepen();
            return view;
        }

        /// <summary>
        /// The elements in "Fortran order", the first index fastest.
        /// </summary>
        public virtual unsafe IArray<bool> ToVector()
        {
            // len is a long and the result is sized by an int, so longer arrays are refused.
            if (len > int.MaxValue)
                throw new Exception("Array too long to convert to vector in 32-bit");
            DenseBoolMatrix ret = new DenseBoolMatrix((int)len);
            ArrayHelpers.FlattenFortran(this, ret);
            return ret;
        }

        public virtual unsafe IArray<bool> Diagonal
        {
            get
            {
                CheckDim();
                // A matrix with an empty dimension has no diagonal and returns an empty 0x0 array.
                if (sizedim0 == 0 || sizedim1 == 0)
                    return new DenseBoolMatrix(0, 0);
                // The diagonal has the length of the shorter dimension: a 2x3 matrix gives (0,0)
                // and (1,1).
                int minDim = MinDim();
                DenseBoolMatrix ret = new DenseBoolMatrix(minDim);
                for (int i = 0; i < minDim; i++)
                    ret.Set(i, Get(i, i, memPtr), ret.memPtr);
                return ret;
            }
            set
            {
                CheckDim();
                int minDim = MinDim();
                // CheckDiagonal is told whether value is a vector and how many elements it has;
                // value is then read by flat index.
                CheckDiagonal(minDim, value.NumDim <= 2 && (value.size0 == 1 || value.size1 == 1), value.NumElements);
                for (int i = 0; i < minDim; i++)
                    Set(i, i, value[i], memPtr);
            }
        }

        public virtual unsafe bool[,] ToSystemArray()
        {
            CheckDim();
            // Copies through Get, so a strided view gives its logical values, not the raw block.
            bool[,] ret = new bool[sizedim0, sizedim1];
            for (int i = 0; i < sizedim0; i++)
                for (int j = 0; j < sizedim1; j++)
                    ret[i, j] = Get(i, j, memPtr);
            return ret;
        }

        /// <summary>
        /// Row-major, like the other dense arrays: the cell (r, c) goes to r * cols + c.
        /// </summary>
        public virtual unsafe bool[] ToFlatSystemArray()
        {
            // Filled through the enumerator, which yields row-major order.
            bool[] ret = new bool[len];
            int i = 0;
            foreach (bool value in this)
                ret[i++] = value;
            return ret;
        }

        public override unsafe string ToString()
        {
            return CreateString(memPtr);
        }
        #endregion

        #region enumeration
        public virtual IEnumerable<ArrayEntry<bool>> Elements
        {
            get
            {
                // Up to two dimensions a flat element enumerator serves; beyond that the entries
                // are indexed through DimInfo.
                if (numdim <= 2)
                    return ArrayHelpers.Enumerate(() => new BoolElementEnumerator(this));
                return ArrayHelpers.Enumerate(() => new BoolIndexedEntryEnumerator(this, DimInfo));
            }
        }

        public virtual IEnumerable<ArrayEntry<bool>> RowElements(int rowIndex)
        {
            Check2D();
            // Row r covers flat positions r*cols up to (r+1)*cols, step 1: on a 3x4 matrix row 1
            // is 4 to 7.
            return ArrayHelpers.Enumerate(() => new BoolElementEnumerator(this, rowIndex * sizedim1, (rowIndex + 1) * sizedim1, 1));
        }

        public virtual IEnumerable<ArrayEntry<bool>> ColumnElements(int colIndex)
        {
            Check2D();
            // Column c starts at c and steps by the column count: on a 3x4 matrix column 2 is 2, 6
            // and 10.
            return ArrayHelpers.Enumerate(() => new BoolElementEnumerator(this, colIndex, sizedim0 * sizedim1, sizedim1));
        }

        public virtual IEnumerable<IArray<bool>> Rows
        {
            get
            {
                CheckDim();
                return ArrayHelpers.Enumerate(() => new BoolRowEnumerator(this));
            }
        }

        public virtual IEnumerable<IArray<bool>> Cols
        {
            get
            {
                CheckDim();
                return ArrayHelpers.Enumerate(() => new BoolColumnEnumerator(this));
            }
        }

        /// <summary>
        /// Slices along one dimension of an array of more than two dimensions; Rows and Cols serve
        /// the others.
        /// </summary>
        public virtual IEnumerable<IArray<bool>> AlongDim(int dim)
        {
            if (numdim <= 2)
                throw new ArgumentException(ArrayExceptStrings.supportedMultiDim);
            // Refused for matrices and vectors, which use Rows and Cols, and for a dim outside 0
            // to numdim-1.
            if (dim < 0 || dim >= numdim)
                throw new ArgumentOutOfRangeException("dim");
            return ArrayHelpers.Enumerate(() => new BoolSliceEnumerator(this, DimInfo, dim));
        }

        /// <summary>
        /// The values in the order of Elements: row by row.
        /// </summary>
        public virtual IEnumerator<bool> GetEnumerator()
        {
            return ArrayHelpers.RowMajorValues(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region IList members
        public virtual object SyncRoot
        {
            get { return this; }
        }

        public virtual int IndexOf(bool value)
        {
            // The position counts row-major from 0; -1 means no element matched, including on an
            // empty array.
            int i = 0;
            foreach (bool element in this)
            {
                if (element == value)
                    return i;
                i++;
            }
            return -1;
        }

        public virtual int IndexOf(object value)
        {
            // The object is converted to bool first, so comparison follows BoolOps.ConvertVal.
            return IndexOf(BoolOps.ConvertVal(value));
        }

        public virtual bool Contains(bool value)
        {
            return IndexOf(value) >= 0;
        }

        public virtual bool Contains(object value)
        {
            return Contains(BoolOps.ConvertVal(value));
        }

        public virtual unsafe void CopyTo(bool[] arrayCopy, int startIndex)
        {
            // Both overloads delegate to DenseArray with this array's pointer.
            CopyTo(arrayCopy, startIndex, memPtr);
        }

        public virtual unsafe void CopyTo(System.Array arrayCopy, int startIndex)
        {
            CopyTo(arrayCopy, startIndex, memPtr);
        }

        // A fixed-size array: every operation that would change the element count throws.
        int IList.Add(object value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        void ICollection<bool>.Add(bool value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        public virtual void Clear()
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        public virtual void Insert(int index, object value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        void IList<bool>.Insert(int index, bool value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        public virtual void Remove(object value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        bool ICollection<bool>.Remove(bool value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        public virtual void RemoveAt(int index)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }
        #endregion

        #region IDisposable
        protected virtual void Dispose(bool disposing)
        {
            // Only the block is released, and only on explicit disposal.
            if (disposing && shomem != null)
                shomem.Dispose();
        }

        public void Dispose()
        {
            // Releases the block; GC.SuppressFinalize then skips finalization for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
