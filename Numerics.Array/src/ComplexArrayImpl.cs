/*
 * Holds a dense array of System.Numerics.Complex values in a MemoryBlock and caches a raw pointer
 * to it, while the base ArrayStorage2 keeps the layout (sizes, strides, dimension count) and does
 * most index checks and element moves, with memPtr passed in on each call. Constructors set a
 * layout with one of the base's SizeInit calls, allocate through SetMemory, then fill. Views
 * (transposes, shallow copies, slices) come from NewView, which shares the block and pointer, and
 * the base then writes the view's layout into it. Deep forms build such a view first and then let
 * DeepenStorage swap in a compact copy. Every place that assigns shomem also assigns memPtr, and
 * that pairing has to hold for any new code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using MatrixInterf;

namespace Numerics.Array
{
    /// <summary>
    /// The dense array of complex numbers (the front end's ComplexArray): its memory block and the
    /// array interfaces over the complex storage ArrayStorage2. Slices, transposes and shallow
    /// copies share the block; the deep forms copy it.
    /// </summary>
    [Serializable]
    internal class ComplexArrayImpl : ArrayStorage2, IArray<Complex>, INumArray<Complex>, IArrayEnumerable<Complex>, IArrayAccessor<Complex>, ISerializable, IDisposable
    {
        /// <summary>
        /// The block that owns the elements; a view holds the same object as its source rather than
        /// a copy.
        /// </summary>
        internal MemoryBlock<Complex> shomem;

        /// <summary>
        /// Pointer to the block's first element, taken from MemoryBlock.MemoryPtr and handed to the
        /// base's Get, Set and slice helpers on every access, so it must be refreshed whenever
        /// shomem is replaced.
        /// </summary>
        internal unsafe Complex* memPtr;

        #region constructors

        /// <summary>
        /// An array without memory; the caller gives it a block and a layout (views).
        /// </summary>
        internal ComplexArrayImpl() { }

        public ComplexArrayImpl(int length)
        {
            // The base's SizeInit1D sets a vector layout, and its result is the element count that
            // SetMemory allocates.
            SetMemory(SizeInit1D(length));
        }

        public ComplexArrayImpl(int size0, int size1)
        {
            // The same pattern for a size0 by size1 matrix.
            SetMemory(SizeInit2D(size0, size1));
        }

        /// <summary>
        /// One or two sizes give the 1D or 2D layout; more give the N-dimensional one.
        /// </summary>
        public ComplexArrayImpl(IList<int> sizes)
        {
            // Dispatches on the number of sizes: [5] gives the 1D layout, [2, 3] the 2D one, and
            // [2, 3, 4] or an empty list falls to SizeInitND.
            if (sizes.Count == 1)
                SetMemory(SizeInit1D(sizes[0]));
            else if (sizes.Count == 2)
                SetMemory(SizeInit2D(sizes[0], sizes[1]));
            else
                SetMemory(SizeInitND(sizes));
        }

        /// <summary>
        /// Converts an array of any element type.
        /// </summary>
        public ComplexArrayImpl(IArrayBase input)
        {
            // CreateFromArray picks a 2D or N-dimensional layout from the input and converts its
            // elements, throwing if the element type has no conversion.
            CreateFromArray(input);
        }

        /// <summary>
        /// Copies a complex array; up to two dimensions the source's number of dimensions is kept.
        /// </summary>
        public unsafe ComplexArrayImpl(IArray<Complex> input)
        {
            // Inputs of one or two dimensions are stored with the 2D layout from size0 by size1,
            // and numdim is then overwritten with the input's value so that a 1D input still
            // reports NumDim 1.
            if (input.NumDim <= 2)
            {
                SetMemory(SizeInit2D(input.size0, input.size1));
                // A zero-size array allocates but copies nothing; otherwise the base's same-type
                // copy reads the input's elements.
                if (!hasZeroSize)
                    SetArrayValsSameType(memPtr, input, sizedim0, sizedim1);
                numdim = input.NumDim;
            }
            else
            {
                // Three or more dimensions take the general conversion path, which gives the
                // N-dimensional layout.
                CreateFromArray(input);
            }
        }

        /// <summary>
        /// The cast selects the IEnumerable&lt;Complex&gt; overload; without it the call would
        /// resolve to this Complex[] constructor itself.
        /// </summary>
        public ComplexArrayImpl(Complex[] input)
            : this((IEnumerable<Complex>)input)
        {
        }

        public unsafe ComplexArrayImpl(IEnumerable<Complex> input)
        {
            // The input is enumerated once into a list so that its count is known before the block
            // is sized.
            List<Complex> values = new List<Complex>(input);
            SetMemory(SizeInit1D(values.Count));
            // Each value is written at flat index i through the base's Set.
            for (int i = 0; i < values.Count; i++)
                Set(i, values[i], memPtr);
        }

        /// <summary>
        /// Nested lists (Python lists of complex numbers or lists of such lists, one level per
        /// dimension) and .NET arrays of any rank; the values are converted to complex.
        /// </summary>
        public unsafe ComplexArrayImpl(IEnumerable input)
        {
            // An input that is already an array goes through the typed conversion instead of being
            // walked as nested lists.
            IArrayBase arrayBase = input as IArrayBase;
            if (arrayBase != null)
            {
                CreateFromArray(arrayBase);
                return;
            }
            // FlattenNested fills dims with one size per nesting level and converts each leaf with
            // ComplexOps.ConvertVal; a null result is rejected with the invalidSize message.
            List<int> dims = null;
            IList<Complex> values = Module1.FlattenNested(input, ref dims, ComplexOps.ConvertVal);
            if (values == null)
                throw new ArgumentException(ArrayExceptStrings.invalidSize);
            // The same 1D, 2D or N-dimensional dispatch as the IList<int> constructor, driven by
            // the nesting depth.
            SetMemory(dims.Count == 1 ? SizeInit1D(dims[0]) : dims.Count == 2 ? SizeInit2D(dims[0], dims[1]) : SizeInitND(dims));
            // The gathered values must fill the layout exactly: dims [2, 3] need 6 values, and a
            // ragged nesting that yields another count is refused.
            if (values.Count != len)
                throw new ArgumentException(ArrayExceptStrings.invalidSize);
            // A fresh array is laid out row-major from position 0, as the values were gathered.
            for (int i = 0; i < values.Count; i++)
                memPtr[i] = values[i];
        }

        /// <summary>
        /// The base restores the layout; the block is read back under the key that GetObjectData
        /// writes, and the pointer is fetched again from it.
        /// </summary>
        public unsafe ComplexArrayImpl(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            shomem = (MemoryBlock<Complex>)info.GetValue("shomem", typeof(MemoryBlock<Complex>));
            memPtr = shomem.MemoryPtr();
        }

        /// <summary>
        /// The base writes the layout first, then the block goes in under "shomem", the key the
        /// deserializing constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("shomem", shomem, typeof(MemoryBlock<Complex>));
        }

        /// <summary>
        /// Only two-dimensional inputs keep the 2D layout; a 1D input, like any other rank, goes
        /// through SizeInitND with the input's Size.
        /// </summary>
        private unsafe void CreateFromArray(IArrayBase input)
        {
            if (input.NumDim == 2)
            {
                int n1 = input.size0, n2 = input.size1;
                SetMemory(SizeInit2D(n1, n2));
                // SetFromArray returns false for an element type it cannot convert, which becomes
                // the notImplementedType exception; zero-size inputs skip the fill.
                if (!hasZeroSize && !SetFromArray(memPtr, input, n1, n2))
                    throw new ArgumentException(ArrayExceptStrings.notImplementedType);
            }
            else
            {
                IList<int> sizes = input.Size;
                SetMemory(SizeInitND(sizes));
                if (!hasZeroSize && !SetFromArray(memPtr, input, sizes))
                    throw new ArgumentException(ArrayExceptStrings.notImplementedType);
            }
        }

        /// <summary>
        /// Allocates a new block of count elements and caches its pointer; it is called only from
        /// constructors and CreateFromArray, before any block is held.
        /// </summary>
        private unsafe void SetMemory(long count)
        {
            shomem = new MemoryBlock<Complex>(count);
            memPtr = shomem.MemoryPtr();
        }

        /// <summary>
        /// An array sharing this one's memory block, for views.
        /// </summary>
        private unsafe ComplexArrayImpl NewView()
        {
            // The parameterless constructor leaves the layout unset for the caller; since the
            // block object is shared, writes through the view change the source's elements.
            ComplexArrayImpl ret = new ComplexArrayImpl();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            return ret;
        }

        /// <summary>
        /// Gives a view its own compact copy of its elements.
        /// </summary>
        private static void DeepenStorage(ComplexArrayImpl array)
        {
            // CopyDeep makes compact storage for the view's current layout; the view adopts that
            // block and pointer, and copy.CopyShallow(array) then writes the copy's compact layout
            // into it, so the old view's strides are never applied to the new block.
            ComplexArrayImpl copy = (ComplexArrayImpl)array.CopyDeep();
            unsafe
            {
                array.shomem = copy.shomem;
                array.memPtr = copy.memPtr;
            }
            copy.CopyShallow(array);
        }
        #endregion

        #region element access
        /// <summary>
        /// GetCheck and SetCheck take the flat index and check it against the array before touching
        /// memory.
        /// </summary>
        public virtual unsafe Complex this[int index]
        {
            get { return GetCheck(index, memPtr); }
            set { SetCheck(index, value, memPtr); }
        }

        public virtual unsafe Complex this[int index0, int index1]
        {
            get { return GetCheck(index0, index1, memPtr); }
            set { SetCheck(index0, index1, value, memPtr); }
        }

        public virtual unsafe Complex this[IList<int> indices]
        {
            get { return GetCheck(indices, memPtr); }
            set { SetCheck(indices, value, memPtr); }
        }

        /// <summary>
        /// Entry access refuses zero-size arrays before reading or writing through the entry.
        /// </summary>
        public virtual unsafe Complex this[IArrayEntry entry]
        {
            get
            {
                CheckZeroSize();
                return GetEntry(entry, memPtr);
            }
            set
            {
                CheckZeroSize();
                SetEntry(entry, value, memPtr);
            }
        }

        /// <summary>
        /// The non-generic IList setter converts the object with ComplexOps.ConvertVal before the
        /// checked write.
        /// </summary>
        unsafe object IList.this[int index]
        {
            get { return GetCheck(index, memPtr); }
            set { SetCheck(index, ComplexOps.ConvertVal(value), memPtr); }
        }

        public virtual unsafe IArray<Complex> GetEntries(IEnumerable<IArrayEntry> entries)
        {
            CheckZeroSize();
            // The gathered values go into a new array with a block of its own, so later writes to
            // it leave this array unchanged.
            return new ComplexArrayImpl(GetEntries(entries, memPtr));
        }

        public virtual unsafe void SetEntries(Complex value, IEnumerable<IArrayEntry> entries)
        {
            CheckZeroSize();
            SetEntries(entries, value, memPtr);
        }

        public virtual unsafe Complex[,] ToSystemArray()
        {
            // Each element is read by its (row, column) position through the base's Get into a new
            // two-dimensional .NET array.
            CheckDim();
            Complex[,] ret = new Complex[sizedim0, sizedim1];
            for (int i = 0; i < sizedim0; i++)
                for (int j = 0; j < sizedim1; j++)
                    ret[i, j] = Get(i, j, memPtr);
            return ret;
        }

        /// <summary>
        /// The elements in row-major order.
        /// </summary>
        public virtual Complex[] ToFlatSystemArray()
        {
            // Filled from this array's enumerator, which is row-major, so the result follows index
            // order rather than how a view's elements lie in the block.
            Complex[] ret = new Complex[len];
            int i = 0;
            foreach (Complex value in this)
                ret[i++] = value;
            return ret;
        }

        public override unsafe string ToString()
        {
            return CreateString(memPtr);
        }
        #endregion

        #region arithmetic (the eigen solvers' results are INumArray<Complex>)
        /// <summary>
        /// The real parts, as a double array of the same shape (the symmetric eigen solvers keep
        /// these of the complex solver's results).
        /// </summary>
        internal unsafe DenseMatrix Real()
        {
            // Same shape as this array, filled flat in the enumerator's row-major order; e.g. a
            // 2x2 array gives real parts at positions 0..3 in row order.
            DenseMatrix ret = new DenseMatrix(Size);
            int i = 0;
            foreach (Complex value in this)
                ret.memPtr[i++] = value.Real;
            return ret;
        }

        /// <summary>
        /// Multiplies all elements by a constant value.
        /// </summary>
        public virtual unsafe INumArray<Complex> Multiply(Complex value)
        {
            // Working on a deep copy gives compact storage, so a flat loop over len covers exactly
            // the elements; e.g. scaling a 2x3 view touches 6 elements of the copy and leaves the
            // source unchanged.
            ComplexArrayImpl ret = (ComplexArrayImpl)CopyDeep();
            for (long i = 0; i < ret.len; i++)
                ret.memPtr[i] *= value;
            return ret;
        }

        /// <summary>
        /// The matrix product of this array and other.
        /// </summary>
        public virtual unsafe INumArray<Complex> Multiply(INumArray<Complex> other)
        {
            // A plain triple loop: a 2x3 times a 3x4 gives a 2x4 result, each entry a sum of 3
            // products; the result is fresh, so entry (i, j) sits at i * other.size1 + j.
            CheckDim();
            // This array's dimensions are checked by CheckDim; the other's are tested here, before
            // the inner sizes are compared.
            if (other.NumDim > 2)
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
            if (sizedim1 != other.size0)
                throw new ArgumentException(ArrayExceptStrings.arrMultMismatch);
            ComplexArrayImpl ret = new ComplexArrayImpl(sizedim0, other.size1);
            for (int i = 0; i < sizedim0; i++)
                for (int j = 0; j < other.size1; j++)
                {
                    Complex sum = Complex.Zero;
                    for (int k = 0; k < sizedim1; k++)
                        sum += Get(i, k, memPtr) * other[k, j];
                    ret.memPtr[i * other.size1 + j] = sum;
                }
            return ret;
        }
        #endregion

        #region copies, transposes and slices
        public virtual IArray<Complex> T
        {
            // Same as Transpose: a view sharing the memory, not a copy.
            get { return Transpose(); }
        }

        public virtual IArray<Complex> Transpose()
        {
            // The base's Transpose writes the swapped layout into the new view, so no elements
            // move.
            ComplexArrayImpl ret = NewView();
            Transpose(ret);
            return ret;
        }

        public virtual IArray<Complex> TransposeDeep()
        {
            // A transposed view first, then DeepenStorage gives it its own compact copy in the
            // transposed order.
            ComplexArrayImpl ret = (ComplexArrayImpl)Transpose();
            DeepenStorage(ret);
            return ret;
        }

        /// <summary>
        /// A compact copy with its own memory, whatever the layout of this view.
        /// </summary>
        public virtual unsafe IArray<Complex> CopyDeep()
        {
            // Up to two dimensions the copy is rebuilt with the 2D layout and numdim restored
            // afterwards, as in the copy constructor; the base's CopyDeep reads this array through
            // its layout into the compact target.
            ComplexArrayImpl ret = numdim <= 2 ? new ComplexArrayImpl(sizedim0, sizedim1) : new ComplexArrayImpl(Size);
            CopyDeep(memPtr, ret, ret.memPtr);
            ret.numdim = numdim;
            return ret;
        }

        public virtual IArray<Complex> CopyShallow()
        {
            // Shares the block; the base's CopyShallow copies this array's layout into the new
            // view.
            ComplexArrayImpl ret = NewView();
            CopyShallow(ret);
            return ret;
        }

        public virtual void Deepen()
        {
            // Detaches this array from any block it shares by giving it a compact copy of its own.
            DeepenStorage(this);
        }

        /// <summary>
        /// All the elements in one vector, in "Fortran order" (the first index changing fastest).
        /// </summary>
        public virtual IArray<Complex> ToVector()
        {
            // Column-major flattening: [[1, 2], [3, 4]] becomes 1, 3, 2, 4, unlike
            // ToFlatSystemArray's 1, 2, 3, 4.
            ComplexArrayImpl ret = new ComplexArrayImpl((int)len);
            ArrayHelpers.FlattenFortran(this, ret);
            return ret;
        }

        public virtual unsafe IArray<Complex> Diagonal
        {
            get
            {
                CheckDim();
                // The diagonal has as many elements as the smaller dimension: a 2x3 matrix gives
                // 2.
                ComplexArrayImpl ret = new ComplexArrayImpl(MinDim());
                for (int i = 0; i < ret.len; i++)
                    ret.Set(i, Get(i, i, memPtr), ret.memPtr);
                return ret;
            }
            set
            {
                CheckDim();
                // The value must be a row or column vector with MinDim elements; it is then read
                // by flat index.
                CheckDiagonal(MinDim(), value.NumDim <= 2 && (value.size0 == 1 || value.size1 == 1), value.NumElements);
                for (int i = 0; i < MinDim(); i++)
                    Set(i, i, value[i], memPtr);
            }
        }

        public virtual IArray<Complex> GetSlice(int firstIndex, int lastIndex)
        {
            return GetSlice(firstIndex, lastIndex, 1);
        }

        public virtual IArray<Complex> GetSlice(int firstIndex, int lastIndex, int step)
        {
            // Only vectors take the single-range form; the result is a view of this array's
            // memory.
            CheckVector();
            ComplexArrayImpl ret = NewView();
            GetSlice(ret, firstIndex, lastIndex, step);
            return ret;
        }

        public virtual IArray<Complex> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return GetSlice(firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        public virtual IArray<Complex> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            // The row and column ranges apply only to two-dimensional arrays; the result again
            // shares memory.
            Check2D();
            ComplexArrayImpl ret = NewView();
            GetSlice(ret, firstRow, lastRow, stepRow, firstCol, lastCol, stepCol);
            return ret;
        }

        /// <summary>
        /// A view sharing this array's memory; index lists are refused (use GetSliceDeep).
        /// </summary>
        public virtual IArray<Complex> GetSlice(IList<ISlice> slices)
        {
            bool containsEnumer = false, hasNewAxis = false;
            // Passing true makes GetSliceState refuse index lists; a new-axis slice takes its own
            // layout path.
            GetSliceState(slices, true, ref containsEnumer, ref hasNewAxis);
            ComplexArrayImpl ret = NewView();
            if (hasNewAxis)
                GetSliceNewAxis(ret, slices);
            else
                GetSlice(ret, slices);
            return ret;
        }

        public virtual IArray<Complex> GetSliceDeep(int firstIndex, int lastIndex)
        {
            // Each deep slice builds the view first and then deepens it through Deep.
            return Deep(GetSlice(firstIndex, lastIndex, 1));
        }

        public virtual IArray<Complex> GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            return Deep(GetSlice(firstIndex, lastIndex, step));
        }

        public virtual IArray<Complex> GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return Deep(GetSlice(firstRow, lastRow, 1, firstCol, lastCol, 1));
        }

        public virtual IArray<Complex> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return Deep(GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        /// <summary>
        /// A copy of the slice; index lists are gathered position by position.
        /// </summary>
        public virtual unsafe IArray<Complex> GetSliceDeep(IList<ISlice> slices)
        {
            bool containsEnumer = false, hasNewAxis = false;
            // Passing false admits index lists. Without them this is a deepened view; with them
            // each dimension gets its list of positions, so rows [0, 2] with column [1] give a 2x1
            // result that FillArray gathers through the strides.
            GetSliceState(slices, false, ref containsEnumer, ref hasNewAxis);
            if (!containsEnumer)
                return Deep(GetSlice(slices));
            List<IList<int>> indices = SliceIndexLists(slices);
            List<int> sizes = new List<int>();
            foreach (IList<int> dimIndices in indices)
                sizes.Add(dimIndices.Count);
            ComplexArrayImpl ret = new ComplexArrayImpl(sizes);
            FillArray(indices, Strides(), memPtr, ret.memPtr);
            return ret;
        }

        private static IArray<Complex> Deep(IArray<Complex> view)
        {
            // The cast holds because every GetSlice overload here returns an array made by
            // NewView.
            DeepenStorage((ComplexArrayImpl)view);
            return view;
        }

        /// <summary>
        /// Memory stride of each dimension.
        /// </summary>
        private long[] Strides()
        {
            // Up to two dimensions the strides are the base's stride0 and stride1; beyond that
            // they come from MultiDim.
            return numdim <= 2 ? new long[] { stride0, stride1 } : MultiDim.strides;
        }

        /// <summary>
        /// The positions each slice selects, one list per dimension (ArrayHelpers.SliceIndexLists).
        /// </summary>
        private List<IList<int>> SliceIndexLists(IList<ISlice> slices)
        {
            // The shared helper turns the slices into one position list per dimension, given the
            // sizes and the array's vector shape.
            return ArrayHelpers.SliceIndexLists(slices, Size, isVector, sizedim0 == 1);
        }

        public virtual void SetSlice(IArray<Complex> arrayToCopy, int firstIndex, int lastIndex)
        {
            SetSlice(arrayToCopy, firstIndex, lastIndex, 1);
        }

        public virtual void SetSlice(Complex value, int firstIndex, int lastIndex)
        {
            SetSlice(value, firstIndex, lastIndex, 1);
        }

        public virtual unsafe void SetSlice(IArray<Complex> arrayToCopy, int firstIndex, int lastIndex, int step)
        {
            CheckVector();
            // A ComplexArrayImpl source is read straight from its own memory; any other
            // IArray<Complex> goes through the slower general copy.
            ComplexArrayImpl source = arrayToCopy as ComplexArrayImpl;
            if (source != null)
                SetSliceFast(firstIndex, lastIndex, step, memPtr, source, source.memPtr);
            else
                SetSliceSlow(firstIndex, lastIndex, step, memPtr, arrayToCopy);
        }

        public virtual unsafe void SetSlice(Complex value, int firstIndex, int lastIndex, int step)
        {
            CheckVector();
            // A single-row vector is addressed along its columns, any other along its rows.
            if (sizedim0 == 1)
                SetSliceValue(0, 0, 1, firstIndex, lastIndex, step, memPtr, value);
            else
                SetSliceValue(firstIndex, lastIndex, step, 0, 0, 1, memPtr, value);
        }

        public virtual void SetSlice(IArray<Complex> arrayToCopy, int firstRow, int lastRowInclusive, int firstCol, int lastColInclusive)
        {
            SetSlice(arrayToCopy, firstRow, lastRowInclusive, 1, firstCol, lastColInclusive, 1);
        }

        public virtual void SetSlice(Complex value, int firstRow, int lastRowInclusive, int firstCol, int lastColInclusive)
        {
            SetSlice(value, firstRow, lastRowInclusive, 1, firstCol, lastColInclusive, 1);
        }

        public virtual unsafe void SetSlice(IArray<Complex> arrayToCopy, int firstRow, int lastRowInclusive, int stepRow, int firstCol, int lastColInclusive, int stepCol)
        {
            // Two-dimensional only; the fast path is chosen by the source's type, as in the vector
            // form.
            Check2D();
            ComplexArrayImpl source = arrayToCopy as ComplexArrayImpl;
            if (source != null)
                SetSliceFast(firstRow, lastRowInclusive, stepRow, firstCol, lastColInclusive, stepCol, memPtr, source, source.memPtr);
            else
                SetSliceSlow(firstRow, lastRowInclusive, stepRow, firstCol, lastColInclusive, stepCol, memPtr, arrayToCopy);
        }

        public virtual unsafe void SetSlice(Complex value, int firstRow, int lastRowInclusive, int stepRow, int firstCol, int lastColInclusive, int stepCol)
        {
            Check2D();
            SetSliceValue(firstRow, lastRowInclusive, stepRow, firstCol, lastColInclusive, stepCol, memPtr, value);
        }

        /// <summary>
        /// The source has as many elements as the slices select and is read in flat order.
        /// </summary>
        public virtual unsafe void SetSlice(IArray<Complex> arrayToCopy, IList<ISlice> slices)
        {
            // The selected positions are counted against the source's elements before anything is
            // written, so a mismatch leaves this array unchanged.
            List<IList<int>> indices = SliceIndexLists(slices);
            ArrayHelpers.CheckSelectionCount(indices, arrayToCopy.NumElements);
            ComplexArrayImpl source = arrayToCopy as ComplexArrayImpl;
            if (source != null)
                FillSliceFromArray(indices, Strides(), source, source.memPtr, memPtr);
            else
                FillSliceFromArray(indices, Strides(), arrayToCopy, memPtr);
        }

        public virtual unsafe void SetSlice(Complex value, IList<ISlice> slices)
        {
            // Writes the one value at every position the slices select, through the strides of
            // this array's layout.
            FillSliceWithValue(SliceIndexLists(slices), Strides(), value, memPtr);
        }
        #endregion

        #region enumeration
        public virtual IEnumerator<Complex> GetEnumerator()
        {
            // Row-major order, the order ToFlatSystemArray and Real rely on.
            return ArrayHelpers.RowMajorValues(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Every element with its position, in row-major order.
        /// </summary>
        public virtual IEnumerable<ArrayEntry<Complex>> Elements
        {
            get
            {
                // Being an iterator, this runs only when enumerated; up to two dimensions entries
                // carry (row, column) positions, beyond that a full index list from
                // MultiDimIndexEnumerator.
                if (numdim <= 2)
                {
                    for (int i = 0; i < sizedim0; i++)
                        for (int j = 0; j < sizedim1; j++)
                            yield return new ArrayEntry<Complex>(i, j, this[i, j]);
                }
                else
                {
                    MultiDimIndexEnumerator indices = new MultiDimIndexEnumerator(Size, len);
                    while (indices.MoveNext())
                        yield return new ArrayEntry<Complex>(indices.Current, this[indices.Current]);
                }
            }
        }

        /// <summary>
        /// Views of the parts at each index of dimension dim (for a 2D array: rows or columns).
        /// </summary>
        public virtual IEnumerable<IArray<Complex>> AlongDim(int dim)
        {
            // Each yielded part is a view: for a 2x3 array, dim 1 yields 3 views, each 2x1, and
            // writes to them reach this array.
            int[] sizes = Size;
            for (int index = 0; index < sizes[dim]; index++)
            {
                List<ISlice> slices = new List<ISlice>();
                for (int d = 0; d < sizes.Length; d++)
                    slices.Add(d == dim ? new SimpleSlice(index, index) : new SimpleSlice(0, sizes[d] - 1));
                yield return GetSlice(slices);
            }
        }

        public virtual IEnumerable<IArray<Complex>> Rows
        {
            get
            {
                // As an iterator, the dimension check runs on the first MoveNext, not when the
                // property is read; each row is a 1 by sizedim1 view.
                CheckDim();
                for (int i = 0; i < sizedim0; i++)
                    yield return GetSlice(i, i, 0, sizedim1 - 1);
            }
        }

        public virtual IEnumerable<IArray<Complex>> Cols
        {
            get
            {
                // Each column is a sizedim0 by 1 view, checked lazily in the same way.
                CheckDim();
                for (int j = 0; j < sizedim1; j++)
                    yield return GetSlice(0, sizedim0 - 1, j, j);
            }
        }

        public virtual IEnumerable<ArrayEntry<Complex>> RowElements(int rowIndex)
        {
            Check2D();
            return Module1.RowEntries(this, rowIndex);
        }

        public virtual IEnumerable<ArrayEntry<Complex>> ColumnElements(int colIndex)
        {
            Check2D();
            return Module1.ColumnEntries(this, colIndex);
        }
        #endregion

        #region IList members
        public virtual object SyncRoot
        {
            // The array itself serves as the synchronization object.
            get { return this; }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Contains(Complex value)
        {
            // Exact Complex equality, so no tolerance: a value that differs only by rounding is
            // not found.
            foreach (Complex element in this)
                if (element == value)
                    return true;
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Contains(object value)
        {
            return Contains(ComplexOps.ConvertVal(value));
        }

        /// <summary>
        /// Flat position of the first element equal to value, or -1.
        /// </summary>
        public virtual unsafe int IndexOf(Complex value)
        {
            // Searches by flat position through the base's Get and returns the first match; a
            // zero-size array returns -1 without reading.
            if (hasZeroSize)
                return -1;
            for (int i = 0; i < len; i++)
                if (Get(i, memPtr) == value)
                    return i;
            return -1;
        }

        public virtual int IndexOf(object value)
        {
            return IndexOf(ComplexOps.ConvertVal(value));
        }

        public virtual unsafe void CopyTo(Complex[] arrayCopy, int startIndex)
        {
            CopyTo(arrayCopy, startIndex, memPtr);
        }

        public virtual unsafe void CopyTo(System.Array arrayCopy, int startIndex)
        {
            CopyTo(arrayCopy, startIndex, memPtr);
        }

        int IList.Add(object value)
        {
            // The array has a fixed size, so every member that would add or remove elements
            // throws.
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        void ICollection<Complex>.Add(Complex value)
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

        void IList<Complex>.Insert(int index, Complex value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        public virtual void Remove(object value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        bool ICollection<Complex>.Remove(Complex value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        public virtual void RemoveAt(int index)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }
        #endregion

        /// <summary>
        /// Frees the memory block, which views of this array share.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the managed path frees the block; a call with disposing false releases nothing.
            if (disposing && shomem != null)
                shomem.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
