/*
 * Describes the shape and memory layout of a complex-valued array view, and is handed the element
 * memory as a pointer on each call. The layout is held as sizes, strides, steps, minimum indices
 * and an offset for two dimensions, plus a MultiDimIndex for more. Slicing, transposing, squeezing
 * and shallow copying build a new view by rewriting these fields in another ArrayStorage2, without
 * moving elements. A CopyShallow result shares its MultiDim object with the source. Element
 * positions come from offset plus stride times index. Set-slice and broadcast loops read and write
 * one element at a time through Get and Set. The broadcast size helpers validate shapes first and
 * produce the result sizes the arithmetic loops take as parameters.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

#endregion

namespace Numerics.Array
{
    [Serializable]
    internal partial class ArrayStorage2 : ISerializable
    {
        /// <summary>
        /// Number of rows and columns of the 2D view. A vector built by SizeInit1D is stored as 1 x
        /// n.
        /// </summary>
        internal Int32 sizedim0;
        internal Int32 sizedim1;

        /// <summary>
        /// Multiplied by the row index in GetIndex. Slicing with step k multiplies it by k.
        /// </summary>
        internal Int64 stride0; // stride in memory for index0
        internal Int64 stride1;

        /// <summary>
        /// Product of all slice steps applied since the base array. SizeInit1D and SizeInit2D set
        /// it to 1, and each stepped GetSlice multiplies it.
        /// </summary>
        internal Int32 step0; // index range is minidx0 -> minidx0 + step0 * sizedim0
        internal Int32 step1;

        /// <summary>
        /// Position of this view's first element in base-array index units. GetSlice adds step0 *
        /// firstRow to it.
        /// </summary>
        internal Int32 minidx0; // minimim index
        internal Int32 minidx1;

        /// <summary>
        /// Example: in a 4x5 base array (stride0 5, stride1 1), a slice starting at row 2, column 3
        /// has minidx 2 and 3, so offset is 5*2 + 1*3 = 13. stride0/step0 recovers the base stride
        /// because slicing scales stride and step by the same factor.
        /// </summary>
        internal Int64 offset; // offset = (stride0 / step0) * minidx0 + (stride1 / step1) * minidx1

        /// <summary>
        /// Per-dimension sizes, strides, steps and minimum indices for views with more than two
        /// dimensions. SizeInit1D and SizeInit2D never assign it, DoSqueeze sets it to null when it
        /// reaches two dimensions, and CopyShallow shares the same instance between views.
        /// </summary>
        internal MultiDimIndex MultiDim;

        /// <summary>
        /// Total element count. For 2D views it is the product of the two sizes.
        /// </summary>
        internal Int64 len; // length as int64

        /// <summary>
        /// SizeInit1D and SizeInit2D set this to 2 for vectors as well as matrices. The stepped 2D
        /// GetSlice sets it to 0 when a slice dimension is empty.
        /// </summary>
        internal Int32 numdim; // the number of dimensions of my array

        /// <summary>
        /// vector: if either sizedim[0] or sizedim[1] is 1
        /// </summary>
        internal Boolean isVector;

        /// <summary>
        /// Set when any dimension is 0. Length then reports 0 for a non-vector, and CheckZeroSize
        /// rejects the array.
        /// </summary>
        internal Boolean hasZeroSize;

        /// <summary>
        /// Leaves every field at its default value. One of the SizeInit methods, or a slicing or
        /// copying routine, must fill the fields before the view is used.
        /// </summary>
        internal ArrayStorage2() { }

        // serialization
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stores the layout fields under short keys, with the Int64 fields going through
            // IntTSerializer. len, isVector and hasZeroSize are not among the stored values.
            if (info == null)
                throw new ArgumentNullException("info");
            info.AddValue("sd0", sizedim0);
            info.AddValue("sd1", sizedim1);
            IntTSerializer.Set(info, "str0", stride0);
            IntTSerializer.Set(info, "str1", stride1);
            info.AddValue("st0", step0);
            info.AddValue("st1", step1);
            info.AddValue("mi0", minidx0);
            info.AddValue("mi1", minidx1);
            IntTSerializer.Set(info, "of", offset);
            info.AddValue("numdim", numdim);

            // MultiDim is stored with its declared type, so a null reference (as left by
            // SizeInit1D or SizeInit2D) can be written.
            info.AddValue("multidim", MultiDim, typeof(MultiDimIndex));
        }

        #region External properties

        /// <summary>
        /// Size along the 0th dimension for 1-2D arrays
        /// </summary>
        public virtual Int32 size0
        {
            get { return sizedim0; }
        }
        /// <summary>
        /// Size along the 1st dimension for 1-2D arrays
        /// </summary>
        public virtual Int32 size1
        {
            get { return sizedim1; }
        }

        /// <summary>
        /// Length of a vector
        /// </summary>
        public virtual Int32 Length
        {
            // Vectors return len cast to Int32, and zero-size non-vectors return 0. Any other
            // shape throws: 1x5 gives 5, 0x3 gives 0, and 2x3 throws.
            get
            {
                if (isVector)
                    return (Int32)len;
                else if (hasZeroSize)
                    return 0;
                else
                    throw new Exception("Cannot take length of array unless it is a vector");
            }
        }

        /// <summary>
        /// Get total number of elements in array
        /// </summary>
        public virtual Int64 NumElements
        {
            get { return len; }
        }

        /// <summary>
        /// Get number of dimensions
        /// </summary>
        public virtual Int32 NumDim
        {
            get { return numdim; }
        }

        /// <summary>
        /// Length along dimension
        /// </summary>
        /// <param name="dim">Zero-based dimension</param>
        /// <returns>returns the length of the array in the given dimension</returns>
        public virtual Int32 GetLength(Int32 dim)
        {
            // For 2D views it reads sizedim0 or sizedim1. Higher-dimensional views read
            // MultiDim.sizes. A view with numdim 0 rejects every dimension.
            if (dim < 0 || dim >= numdim)
                throw new ArgumentOutOfRangeException("dim");
            else if (numdim == 2)
            {
                if (dim == 0)
                    return sizedim0;
                else
                    return sizedim1;
            }
            else
                return MultiDim.sizes[dim];
        }

        public virtual Boolean SameSize(IArrayBase otherArray)
        {
            // When both arrays are 2D, only size0 and size1 are compared. Otherwise the dimension
            // counts must match, and then the full Size arrays are compared entry by entry.
            Int32 i,numdimthis = numdim, otherndim = otherArray.NumDim;
            if (numdimthis == 2 && otherndim == 2)
                return otherArray.size0 == sizedim0 && otherArray.size1 == sizedim1;
            else if (numdimthis != otherndim)
                return false;
                Int32[] sizethis, sizeother;
                sizethis = this.Size;
                sizeother = otherArray.Size;
                for (i = 0; i < numdimthis; i++)
                    if (sizethis[i] != sizeother[i])
                        return false;

            return true;
        }

        #endregion

        #region IList
        public virtual Int32 Count
        {
            get 
            {
                // Throws instead of truncating once len exceeds Int32.MaxValue, so callers never
                // see a wrapped count.
                long l = len;
                if (l > Int32.MaxValue)
                    throw new Exception("Cannot express number of elements as 32-bit integer");
                return (Int32)l;
            }
        }
        /// <summary>
        /// Elements can be written, but the element count can never change.
        /// </summary>
        public virtual Boolean IsReadOnly
        {
            get { return false; }
        }
        public virtual Boolean IsFixedSize
        {
            get { return true; }
        }
        public virtual Boolean IsSynchronized
        {
            get { return false; }
        }
        #endregion

        #region Private Methods
        private Boolean IsSameSize(ArrayStorage2 otherArray)
        {
            // Two vectors match whenever their lengths match, so a 1x4 and a 4x1 compare equal.
            // Otherwise, arrays of up to two dimensions compare both sizes, and larger ones
            // compare every entry of MultiDim.sizes.
            Int32 i, j, otherndim = otherArray.NumDim;
            if (isVector && otherArray.isVector)
                return otherArray.len == len;

            else if (numdim <= 2 && otherndim <= 2)
                return otherArray.size0 == sizedim0 && otherArray.size1 == sizedim1;

            if (numdim != otherndim)
                return false;
            for (i = 0, j = numdim; i < j; ++i)
                if (MultiDim.sizes[i] != otherArray.MultiDim.sizes[i])
                    return false;
            return true;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// For internal use in C++ wrapper
        /// </summary>
        /// <returns>Number of Dimensions</returns>
        internal Int32 GetNumDim()
        {
            return numdim;
        }

        /// <summary>
        /// Returns whether the array is square or not
        /// </summary>
        /// <returns>True if square, false otherwise</returns>
        internal Boolean IsSquare()
        {
            // Compares only the first two sizes.
            return sizedim0 == sizedim1;
        }

        /// <summary>
        /// Returns whether the array has zero size or not (only 0-size arrays have vector strides with step length
        /// 0 on any dimension)
        /// </summary>
        /// <returns>True or False</returns>
        internal Boolean IsZeroSize()
        {
            return hasZeroSize;
        }

        /// <summary>
        /// Returns whether the array is a vector or not
        /// </summary>
        /// <returns>True or False</returns>
        internal Boolean IsVector()
        {
            return isVector;
        }

        /// <summary>
        /// Checks whether the array has zero size (e.g. length = 0).  If true, throws an ArgumentException.
        /// </summary>
        internal void CheckZeroSize()
        {
            // Guard for operations that need at least one element.
            if (hasZeroSize)
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
        }

        /// <summary>
        /// Checks whether the array has is 1D or 2D.  This is used in operations where dimension 3 and larger are not
        /// implemented.
        /// </summary>
        internal void CheckDim()
        {
            // Guard for operations written only for 1D and 2D layouts.
            if (numdim > 2)
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
        }
        #endregion

        

        #region Protected Utility methods
        /// <summary>
        /// Lays out a length-n vector as a single contiguous row with unit strides and zero offset,
        /// and returns the length. A negative size throws, and a size of 0 marks the array as
        /// zero-size.
        /// </summary>
        protected Int64 SizeInit1D(Int32 size)
        {
            if (size < 0)
                throw new ArgumentException(ArrayExceptStrings.negIndex);
            isVector = true;

            if (size == 0)
                hasZeroSize = true;

            Int64 sizeLong = size;
            if (sizeLong > Int32.MaxValue)
                throw new ArgumentException(ArrayExceptStrings.createArrayFail);

            // Stored as one row of size columns. GetIndex1D then walks stride1, because sizedim0
            // is 1.
            sizedim0 = 1;
            sizedim1 = size;
            numdim = 2;
            len = sizeLong;

            stride0 = 1;
            stride1 = 1;

            minidx1 = 0;
            minidx0 = 0;
            step1 = 1;
            step0 = 1;

            offset = 0;

            return sizeLong;
        }

        /// <summary>
        /// Builds a contiguous row-major layout for size0 x size1 elements and returns the element
        /// count. Negative sizes throw. A 0 in either size marks the array as zero-size but still
        /// builds the layout.
        /// </summary>
        protected Int64 SizeInit2D(Int32 size0, Int32 size1)
        {
            if (size0 < 0 || size1 < 0)
                throw new ArgumentException(ArrayExceptStrings.negIndex);
            else
            {
                // needed for C# arrays with one dim size 0.  This will create a 1D array.
                if (size0 == 0 || size1 == 0)
                    hasZeroSize = true;

                // The product is taken in Int64 so that an oversized request such as 50000 x 50000
                // (2.5e9) is caught instead of wrapping to a wrong Int32.
                Int64 lenTemp = (Int64)size0 * size1;
                if (lenTemp > Int32.MaxValue)
                    throw new ArgumentException(ArrayExceptStrings.createArrayFail);

                sizedim0 = size0;
                sizedim1 = size1;
                len = lenTemp;
                numdim = 2;
                // A single row or a single column counts as a vector.
                isVector = size0 == 1 || size1 == 1 ? true : false;

                // Row-major layout: moving one row skips size1 elements. In a 3x4 array, element
                // (2,1) is at 2*4 + 1 = 9.
                stride0 = size1;
                stride1 = 1;

                minidx1 = 0;
                minidx0 = 0;
                step1 = 1;
                step0 = 1;

                offset = 0;

                return lenTemp;
            }
        }

        /// <summary>
        /// Each index must lie in [0, size) for its dimension, and there must be exactly numdim of
        /// them. The sizes come from MultiDim, so this applies to views that have one.
        /// </summary>
        protected void CheckIndices(System.Collections.Generic.IList<Int32> indices)
        {
            Int32 i, nd = numdim;
            if (indices.Count != nd)
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
            for (i = 0; i < nd; i++)
            {
                if (indices[i] < 0 || indices[i] >= MultiDim.sizes[i])
                    throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
            }
        }

        /// <summary>
        /// Guard for operations defined only on vectors.
        /// </summary>
        protected void CheckVector()
        {
            if (!isVector)
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        /// <summary>
        /// Guard for operations defined only on two-dimensional views.
        /// </summary>
        protected void Check2D()
        {
            if (numdim != 2)
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly2D);
        }
        /// <summary>
        /// Swaps the two dimensions' fields so the transposed view reads the same memory, and no
        /// elements move. Example: a 3x4 row-major view (stride0 4, stride1 1) becomes 4x3 with
        /// stride0 1 and stride1 4. Element (1,2) of the transpose is at 1 + 2*4 = 9, which is
        /// element (2,1) of the original. The offset stays the same because the first element is
        /// unchanged.
        /// </summary>
        protected void Transpose(ArrayStorage2 transposedArray)
        {
            if (numdim > 2)
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
            transposedArray.offset = offset;
            transposedArray.sizedim1 = sizedim0;
            transposedArray.sizedim0 = sizedim1;
            transposedArray.stride1 = stride0;
            transposedArray.stride0 = stride1;
            transposedArray.minidx0 = minidx1;
            transposedArray.minidx1 = minidx0;

            transposedArray.step0 = step1;
            transposedArray.step1 = step0;
            transposedArray.len = len;
            transposedArray.numdim = numdim;
            transposedArray.hasZeroSize = hasZeroSize;
            transposedArray.isVector = isVector;
        }

        /// <summary>
        /// Copies every layout field, so both views describe the same elements. Since MultiDim is
        /// shared, DoSqueeze installs a new MultiDimIndex on the copy before changing its sizes.
        /// </summary>
        protected void CopyShallow(ArrayStorage2 copiedArray)
        {
            // copy stuffs over to otherArray (assumed to be "owned" by you)
            copiedArray.offset = offset;
            copiedArray.sizedim0 = sizedim0;
            copiedArray.sizedim1 = sizedim1;
            copiedArray.stride0 = stride0;
            copiedArray.stride1 = stride1;
            copiedArray.minidx0 = minidx0;
            copiedArray.minidx1 = minidx1;
            copiedArray.step0 = step0;
            copiedArray.step1 = step1;

            copiedArray.len = len;
            copiedArray.numdim = numdim;
            copiedArray.isVector = isVector;
            copiedArray.hasZeroSize = hasZeroSize;

            // The MultiDimIndex is shared, not copied
            copiedArray.MultiDim = this.MultiDim;
        }

        /// <summary>
        /// Copies a vector in logical order through Get, so strided views come out contiguous,
        /// starting at startIndex in the target. Matrices throw. SetValue takes an object, so each
        /// Complex is boxed.
        /// </summary>
        unsafe protected void CopyTo(System.Array arrayCopy, Int32 startIndex, System.Numerics.Complex* memPtr)
        {
            Int32 i;
            if (isVector)
            {
                for (i = 0; i < Length; i++)
                {
                    System.Numerics.Complex value = Get(i, memPtr);
                    arrayCopy.SetValue(value, i + startIndex);
                }
            }
            else
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        /// <summary>
        /// Same copy for a typed Complex[] target, which is written directly without boxing.
        /// </summary>
        unsafe protected void CopyTo(System.Numerics.Complex[] arrayCopy, Int32 startIndex, System.Numerics.Complex* memPtr)
        {
            Int32 i;
            if (isVector)
            {
                for (i = 0; i < Length; i++)
                {
                    System.Numerics.Complex value = Get(i, memPtr);
                    arrayCopy[i + startIndex] = value;
                }
            }
            else
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        /// <summary>
        /// Flat element position: offset plus each index times its stride. Example: a 4x5 base
        /// array sliced from (2,3) has offset 13, so view element (1,1) is at 5 + 1 + 13 = 19 =
        /// base (3,4).
        /// </summary>
        protected Int64 GetIndex(Int32 index0, Int32 index1)
        {
            return stride0 * index0 + stride1 * index1 + offset;
        }

        /// <summary>
        /// A row vector (sizedim0 1) advances along stride1; anything else advances along stride0.
        /// Example: a 1xN view with stride1 2 and offset 3 maps index 4 to 11.
        /// </summary>
        protected Int64 GetIndex1D(Int32 index)
        {
            Int64 gistmp;
            if (sizedim0 == 1)
                gistmp = stride1 * index + offset;
            else
                gistmp = stride0 * index + offset;
            return gistmp;
        }

        /// <summary>
        /// Vectors and 2D views read the entry's Row and Col. Larger views use IndexList, whose
        /// count must equal numdim, otherwise an ArgumentException is thrown. For vectors the list
        /// count is not checked.
        /// </summary>
        protected unsafe System.Numerics.Complex GetEntry(IArrayEntry entry, System.Numerics.Complex* memPtr)
        {
            System.Numerics.Complex retval;
            if (isVector)
                retval = this.GetCheck(entry.Row, entry.Col, memPtr);
            else
            {
                Int32 nd = numdim, indexListCount = entry.IndexList.Count;
                if (indexListCount == nd)
                {
                    if (nd == 2)
                        retval = this.GetCheck(entry.Row, entry.Col, memPtr);
                    else
                        retval = this.GetCheck(entry.IndexList, memPtr);
                }
                else
                    throw new ArgumentException(ArrayExceptStrings.arrayEntryMismatch);        
            }
            return retval;
        }

        /// <summary>
        /// Mirror of GetEntry for writing: the same choice between Row/Col and IndexList, and the
        /// same count rule.
        /// </summary>
        protected unsafe void SetEntry(IArrayEntry entry, System.Numerics.Complex value, System.Numerics.Complex* memPtr)
        {
            if (isVector)
                this.SetCheck(entry.Row, entry.Col, value, memPtr);
            else
            {
                Int32 nd = numdim, indexListCount = entry.IndexList.Count;
                if (indexListCount == nd)
                {
                    if (nd == 2)
                        this.SetCheck(entry.Row, entry.Col, value, memPtr);
                    else
                        this.SetCheck(entry.IndexList, value, memPtr);
                }
                else
                    throw new ArgumentException(ArrayExceptStrings.arrayEntryMismatch);
            } 
        }

        /// <summary>
        /// Writes one value at every listed entry, in enumeration order. The vector and 2D branches
        /// behave alike and use Row/Col; larger views use IndexList.
        /// </summary>
        protected unsafe void SetEntries(IEnumerable<IArrayEntry> entries, System.Numerics.Complex value, System.Numerics.Complex* memPtr)
        {
            if (isVector)
            {
                foreach (IArrayEntry entry in entries)
                    this.SetCheck(entry.Row, entry.Col, value, memPtr);
            }
            else if (numdim == 2)
            {
                foreach (IArrayEntry entry in entries)
                    this.SetCheck(entry.Row, entry.Col, value, memPtr);
            }
            else
            {
                foreach (IArrayEntry entry in entries)
                    this.SetCheck(entry.IndexList, value, memPtr);
            }
        }

        /// <summary>
        /// Builds a strided 2D view of this one in slicedArray, with inclusive bounds, and copies
        /// no elements. Negative bounds are counted from the end, and CheckSliceRange validates
        /// them after that conversion.
        /// </summary>
        protected void GetSlice(ArrayStorage2 slicedArray, Int32 firstRow, Int32 lastRow, Int32 stepRow,
                                        Int32 firstCol, Int32 lastCol, Int32 stepCol)
        {

            // -1 maps to the last row: with sizedim0 5, firstRow -2 becomes 3.
            if (firstRow < 0)
                firstRow = sizedim0 + firstRow;
            if (lastRow < 0)
                lastRow = sizedim0 + lastRow;
            if (firstCol < 0)
                firstCol = sizedim1 + firstCol;
            if (lastCol < 0)
                lastCol = sizedim1 + lastCol;
            
            // Check whether the arguments are valid or not
            ArrayHelpers.CheckSliceRange(firstRow, lastRow, stepRow, sizedim0, 
                        firstCol, lastCol, stepCol, sizedim1);

            // new indexing
            Int32 ssizedim0 = (lastRow - firstRow) / stepRow + 1;
            // Counts are inclusive and truncate. Rows 1..7 with step 3 give 6/3 + 1 = 3 rows (1,
            // 4, 7), and rows 1..8 with step 3 still give 3.
            Int32 ssizedim1 = (lastCol - firstCol) / stepCol + 1;
            slicedArray.sizedim0 = ssizedim0;
            slicedArray.sizedim1 = ssizedim1;
            // Multiplied in Int64, so the product of two Int32 sizes does not wrap.
            slicedArray.len = (Int64)ssizedim1 * (Int64)ssizedim0;

            // numdim is inherited. A one-row or one-column result is marked as a vector, and a
            // result with an empty dimension gets numdim 0 unless the vector branch matched first.
            slicedArray.numdim = numdim;
            if (ssizedim0 == 1 || ssizedim1 == 1)
                slicedArray.isVector = true;
            else if (ssizedim0 == 0 || ssizedim1 == 0)
                slicedArray.numdim = 0;
            
            // Stride and step are multiplied by the same slice step, so stride/step still equals
            // the base stride. Example: stride0 5 and step 2 give slice stride 10 and step 2, and
            // the ratio is still 5.
            slicedArray.stride0 = stride0 * stepRow;
            slicedArray.stride1 = stride1 * stepCol;
            slicedArray.step0 = step0 * stepRow;
            slicedArray.step1 = step1 * stepCol;
            // Minimum indices accumulate in base-array units. Example: a view with step0 2 and
            // minidx0 1, sliced from its row 3, starts at base row 1 + 2*3 = 7.
            slicedArray.minidx0 = step0 * firstRow + minidx0;
            Int32 tmpminidx = step1 * firstCol + minidx1;
            slicedArray.minidx1 = tmpminidx;
            
            // The offset is rebuilt from the base strides and the new minimums rather than
            // adjusted from the old offset, so repeated slicing stays consistent with the formula
            // on the offset field.
            slicedArray.offset = (stride0 / step0) * slicedArray.minidx0 + (stride1 / step1) * tmpminidx;
        }

        /// <summary>
        /// Slices a vector along its long dimension and always produces a vector. A row view
        /// (sizedim0 1) keeps its row and slices columns. Anything else slices rows and is given
        /// sizedim1 1.
        /// </summary>
        protected void GetSlice(ArrayStorage2 slicedArray, Int32 firstIndex, Int32 lastIndex, Int32 step)
        {
            // Negative indices count from the end of len: with len 10, -1 becomes 9.
            if (firstIndex < 0)
                firstIndex = (Int32)len + firstIndex;
            if (lastIndex < 0)
                lastIndex = (Int32)len + lastIndex;

            // Check whether the arguments are valid or not
            ArrayHelpers.CheckSliceRange(firstIndex, lastIndex, step, len);
            
            // Inclusive count: 0..9 with step 2 gives 9/2 + 1 = 5 elements (0, 2, 4, 6, 8).
            Int32 sizeNew = (lastIndex - firstIndex) / step + 1;

            slicedArray.len = sizeNew;
            slicedArray.numdim = numdim;
            slicedArray.isVector = true;
            if (sizedim0 == 1)
            {
                slicedArray.sizedim0 = 1;
                slicedArray.sizedim1 = sizeNew;
                slicedArray.stride0 = stride0;
                slicedArray.stride1 = stride1 * step;
                slicedArray.step0 = step0;
                slicedArray.step1 = step1 * step;
                slicedArray.minidx0 = minidx0;
                // Only the column minimum moves, scaled by the current column step. The row
                // minimum is inherited.
                Int32 tmpminidx = step1 * firstIndex + minidx1;
                slicedArray.minidx1 = tmpminidx;
                slicedArray.offset = (stride0 / step0) * slicedArray.minidx0 + (stride1 / step1) * tmpminidx;
            }
            else
            {
                slicedArray.sizedim0 = sizeNew;
                slicedArray.sizedim1 = 1;
                slicedArray.stride0 = stride0 * step;
                slicedArray.stride1 = stride1;
                slicedArray.step0 = step0 * step;
                slicedArray.step1 = step1;
                // Only the row minimum moves. The column minimum is inherited unchanged, and the
                // offset formula then uses both.
                slicedArray.minidx0 = step0 * firstIndex + minidx0;
                Int32 tmpminidx = minidx1;
                slicedArray.minidx1 = tmpminidx;
                slicedArray.offset = (stride0 / step0) * slicedArray.minidx0 + (stride1 / step1) * tmpminidx;
            }
        }

        /// <summary>
        /// Scans the slice list and reports whether any slice gives an explicit index list and
        /// whether any slice adds a new axis. Both flags are reset first. Index lists rule out a
        /// shallow result, and index lists combined with a new axis throw.
        /// </summary>
        protected void GetSliceState(System.Collections.Generic.IList<ISlice> slices, Boolean shallow, ref Boolean containsEnumer, ref Boolean hasNewAxis)
        {
            containsEnumer = false;
            hasNewAxis = false;
            for (Int32 i = 0; i < slices.Count; i++)
            {
                ISlice slice = slices[i];
                // VERY IMPORTANT!!!: Make sure this check at the beginning of the loop is the very
                // very first thing done!!!!!!
                if (null != slice.Indices)
                {
                    if (shallow)
                        throw new ArgumentException("Cannot create a shallow slice if specifying " +
                                                        "a list of indices: call GetSliceDeep instead.");
                    containsEnumer = true;
                }
                else if (slice.IsNewAxis)
                {
                    hasNewAxis = true;
                }
            }
            // Checked after the loop, so the mixed case is rejected only once both kinds have been
            // seen.
            if (hasNewAxis && containsEnumer)
                throw new ArgumentException("Cannot specify a list of indices and a new axis.");
        }

        /// <summary>
        /// Splits the slices into ordinary ones and new-axis positions, and slices the ordinary
        /// ones through the list overload of GetSlice. Size-1 dimensions are then inserted at the
        /// recorded positions. posArr[0] is read unconditionally, so at least one new-axis entry is
        /// required.
        /// </summary>
        protected void GetSliceNewAxis(ArrayStorage2 slicedArray, System.Collections.Generic.IList<ISlice> slices)
        {
            IList<ISlice> tmp = new List<ISlice>();
            List<Int32> posArr = new List<Int32>();
            for (Int32 s = 0; s < slices.Count; s++)
            {
                ISlice slice = slices[s];
                if (slice.IsNewAxis)
                    posArr.Add(s);
                else
                    tmp.Add(slice);
            }
            // Every real dimension needs exactly one ordinary slice; new-axis entries are not
            // counted here.
            if (tmp.Count != numdim)
                throw new ArgumentException("Invalid number of slice objects.");

            ArrayStorage2 shallow_array = new ArrayStorage2();
            GetSlice(shallow_array, tmp);
            Int32 newnumdim, i, j, k;
            // Example: a 2D slice plus one new axis gives 3 dimensions, which takes the
            // MultiDimIndex path.
            newnumdim = shallow_array.numdim + posArr.Count;
            if (newnumdim > 2)
            {
                Int32[] siz, stepsarr;
                Int64[] strarr;
                Int32[] mnarr;
                Int32[] srcsiz, srcsteps, srcmn;
                Int64[] srcstr;
                MultiDimIndex md2;
                slicedArray.numdim = newnumdim;
                siz = new Int32[newnumdim];
                strarr = new Int64[newnumdim];
                stepsarr = new Int32[newnumdim];
                mnarr = new Int32[newnumdim];
                // The source per-dimension values come from the 2D fields or from MultiDim, so one
                // merge loop serves both.
                if (shallow_array.numdim == 2)
                {
                    srcsiz = new Int32[] { shallow_array.sizedim0, shallow_array.sizedim1 };
                    srcstr = new Int64[] { shallow_array.stride0, shallow_array.stride1 };
                    srcsteps = new Int32[] { shallow_array.step0, shallow_array.step1 };
                    srcmn = new Int32[] { shallow_array.minidx0, shallow_array.minidx1 };
                }
                else
                {
                    md2 = shallow_array.MultiDim; // not copying, careful
                    srcsiz = md2.sizes;
                    srcstr = md2.strides;
                    srcsteps = md2.steps;
                    srcmn = md2.minidxs;
                }
                // numNew is the next insertion position, k walks posArr, and j walks the source
                // dimensions. Example: posArr {0,2} with source sizes {3,4} produces sizes
                // {1,3,1,4}.
                Int32 numNew = posArr[0];
                j = 0;
                k = 1;
                Int32 lastnew = posArr.Count - 1;
                Int32 nxt;
                for (i = 0; i < newnumdim; i++)
                {
                    if (i == numNew)
                    {
                        // An inserted axis has size 1, so its only index is 0 and its stride and
                        // minimum never move the element position.
                        siz[i] = 1;
                        strarr[i] = 1;
                        stepsarr[i] = 1;
                        mnarr[i] = 0;
                        if (k <= lastnew)
                        {
                            nxt = k++;
                            numNew = posArr[nxt];
                        }
                    }
                    else
                    {
                        siz[i] = srcsiz[j];
                        strarr[i] = srcstr[j];
                        stepsarr[i] = srcsteps[j];
                        mnarr[i] = srcmn[j];
                        j++;
                    }
                }
                md2 = new MultiDimIndex(siz, strarr, stepsarr, mnarr, false);

                slicedArray.MultiDim = md2; // belongs to new array
                // Size-1 axes add no elements, so the length and offset are those of the sliced
                // view.
                slicedArray.len = shallow_array.len;

                slicedArray.offset = shallow_array.offset;
                // The first two dimensions are also mirrored into the 2D fields.
                slicedArray.sizedim0 = siz[0];
                slicedArray.sizedim1 = siz[1];
                slicedArray.stride0 = strarr[0];
                slicedArray.stride1 = strarr[1];
                slicedArray.step0 = stepsarr[0];
                slicedArray.step1 = stepsarr[1];
                slicedArray.minidx0 = mnarr[0];
                slicedArray.minidx1 = mnarr[1];
            }
            else
            {
                // With at most two dimensions, the sliced view is transposed into slicedArray when
                // the new axis comes first and copied as is otherwise. Either way the result is
                // marked as a vector with the new dimension count.
                if (posArr[0] == 0)
                    shallow_array.Transpose(slicedArray);
                else
                    shallow_array.CopyShallow(slicedArray);
                slicedArray.numdim = newnumdim;
                slicedArray.isVector = true;
            }
        }

        /// <summary>
        /// Writes arrayToCopy into the stepped region of this array. The source must have exactly
        /// the region's row and column counts, and is read through its own pointer with Get.
        /// Example: rows 0..4 with step 2 and column 1..1 need a 3x1 source, which lands on rows 0,
        /// 2 and 4 of column 1.
        /// </summary>
        unsafe protected void SetSliceFast(Int32 firstRow, Int32 lastRow, Int32 stepRow,
                                                    Int32 firstCol, Int32 lastCol, Int32 stepCol,
                                                        System.Numerics.Complex* thisMemPtr,
                                                        ArrayStorage2 arrayToCopy, System.Numerics.Complex* arrayToCopyMemPtr)
        {
            Int32 thissizedim0 = sizedim0;
            Int32 thissizedim1 = sizedim1;
            Int32 i, j;
            Int32 gemptyIdx0, gemptyIdx1;
            System.Numerics.Complex val;
            Int32 rowsaccslice, colsaccslice;

            if (firstRow < 0)
                firstRow = thissizedim0 + firstRow;
            if (lastRow < 0)
                lastRow = thissizedim0 + lastRow;
            if (firstCol < 0)
                firstCol = thissizedim1 + firstCol;
            if (lastCol < 0)
                lastCol = thissizedim1 + lastCol;

            // Check whether the arguments are valid or not
            ArrayHelpers.CheckSliceRange(firstRow, lastRow, stepRow, thissizedim0,
                        firstCol, lastCol, stepCol, thissizedim1);

            // Same inclusive, truncating count as GetSlice, compared separately for rows and
            // columns so each mismatch raises its own error.
            rowsaccslice = (lastRow - firstRow) / stepRow + 1;
            colsaccslice = (lastCol - firstCol) / stepCol + 1;

            if (arrayToCopy.sizedim0 != rowsaccslice)
                throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
            if (arrayToCopy.sizedim1 != colsaccslice)
                throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);

                // gemptyIdx0 and gemptyIdx1 walk target positions in slice steps, while i and j
                // count source positions from 0.
                gemptyIdx0 = firstRow;
                for (i = 0; i < rowsaccslice; i++)
                {
                    gemptyIdx1 = firstCol;
                    for (j = 0; j < colsaccslice; j++)
                    {
                        val = arrayToCopy.Get(i, j, arrayToCopyMemPtr);
                        Set(gemptyIdx0, gemptyIdx1, val, thisMemPtr);
                        gemptyIdx1 += stepCol;
                    }
                    gemptyIdx0 += stepRow;
                }
        }

        /// <summary>
        /// 1D form of the fast set: the source length must equal the slice count, and source
        /// element i goes to target position first + i*step.
        /// </summary>
        unsafe protected void SetSliceFast(Int32 first, Int32 last, Int32 step,
                                                    System.Numerics.Complex* thisMemPtr,
                                                    ArrayStorage2 arrayToCopy, System.Numerics.Complex* arrayToCopyMemPtr)
        {
            Int32 i;
            Int32 gemptyIdx;
            System.Numerics.Complex val;

            // Negative bounds count back from len, as in GetSlice.
            Int64 thislen = len;
            if (first < 0)
                first = (Int32)thislen + first;
            if (last < 0)
                last = (Int32)thislen + last;

            // Check whether the arguments are valid or not
            ArrayHelpers.CheckSliceRange(first, last, step, thislen);

            // Example: first 2, last 8, step 3 gives 3 targets (2, 5, 8), so the source must have
            // 3 elements.
            Int32 sizeNew = (last - first) / step + 1;

            if (arrayToCopy.len != sizeNew)
                throw new ArgumentException(ArrayExceptStrings.vectorLengthMismatch);

            gemptyIdx = first;
            for (i = 0; i < sizeNew; i++)
            {
                val = arrayToCopy.Get(i, arrayToCopyMemPtr);
                Set(gemptyIdx, val, thisMemPtr);
                gemptyIdx += step;
            }

        }

        /// <summary>
        /// Same 1D write for a source seen only as IArray&lt;Complex&gt;. It is read through its
        /// indexer, with NumElements as the length check.
        /// </summary>
        unsafe protected void SetSliceSlow(Int32 first, Int32 last, Int32 step,
                                                    System.Numerics.Complex* thisMemPtr,
                                                        IArray<System.Numerics.Complex> arrayToCopy)
        {
            Int32 i;
            Int32 gemptyIdx;
            System.Numerics.Complex val;

            Int64 thisarraylen = len;
            if (first < 0)
                first = (Int32)thisarraylen + first;
            if (last < 0)
                last = (Int32)thisarraylen + last;

            // Check whether the arguments are valid or not
            ArrayHelpers.CheckSliceRange(first, last, step, thisarraylen);

            Int32 sizeNew = (last - first) / step + 1;

            // NumElements is a total count, so a source of any shape with the right element count
            // passes this check.
            if (arrayToCopy.NumElements != sizeNew)
                throw new ArgumentException(ArrayExceptStrings.vectorLengthMismatch);

            gemptyIdx = first;
            for (i = 0; i < sizeNew; i++)
            {
                val = arrayToCopy[i];
                Set(gemptyIdx, val, thisMemPtr);
                gemptyIdx += step;
            }

        }

        /// <summary>
        /// 2D write for an IArray&lt;Complex&gt; source read through its [i,j] indexer. Any row or
        /// column count mismatch raises the same arrayMismatch error.
        /// </summary>
        unsafe protected void SetSliceSlow(Int32 firstRow, Int32 lastRow, Int32 stepRow,
                                                    Int32 firstCol, Int32 lastCol, Int32 stepCol,
                                                        System.Numerics.Complex* thisMemPtr,
                                                        IArray<System.Numerics.Complex> arrayToCopy)
        {
            Int32 thissizedim0 = sizedim0;
            Int32 thissizedim1 = sizedim1;

            Int32 i, j;
            Int32 gemptyIdx0, gemptyIdx1;
            System.Numerics.Complex val;

            if (firstRow < 0)
                firstRow = thissizedim0 + firstRow;
            if (lastRow < 0)
                lastRow = thissizedim0 + lastRow;
            if (firstCol < 0)
                firstCol = thissizedim1 + firstCol;
            if (lastCol < 0)
                lastCol = thissizedim1 + lastCol;

            // Check whether the arguments are valid or not
            ArrayHelpers.CheckSliceRange(firstRow, lastRow, stepRow, thissizedim0,
                        firstCol, lastCol, stepCol, thissizedim1);

            
            Int32 rowsaccslice = (lastRow - firstRow) / stepRow + 1;
            Int32 colsaccslice = (lastCol - firstCol) / stepCol + 1;

            if (arrayToCopy.size0 != rowsaccslice || arrayToCopy.size1 != colsaccslice)
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);

            gemptyIdx0 = firstRow;
            for (i = 0; i < rowsaccslice; i++)
            {
                gemptyIdx1 = firstCol;
                for (j = 0; j < colsaccslice; j++)
                {
                    val = arrayToCopy[i, j];
                    Set(gemptyIdx0, gemptyIdx1, val, thisMemPtr);
                    gemptyIdx1 += stepCol;
                }
                gemptyIdx0 += stepRow;
            }

        }

        /// <summary>
        /// Fills the stepped region with one value after the same negative-index conversion and
        /// range check used by the other slice writers.
        /// </summary>
        unsafe protected void SetSliceValue(Int32 firstRow, Int32 lastRow, Int32 stepRow,
                                                    Int32 firstCol, Int32 lastCol, Int32 stepCol,
                                                        System.Numerics.Complex* thisMemPtr,
                                                        System.Numerics.Complex value)
        {
            Int32 thissizedim0 = sizedim0;
            Int32 thissizedim1 = sizedim1;
            if (firstRow < 0)
                firstRow = thissizedim0 + firstRow;
            if (lastRow < 0)
                lastRow = thissizedim0 + lastRow;
            if (firstCol < 0)
                firstCol = thissizedim1 + firstCol;
            if (lastCol < 0)
                lastCol = thissizedim1 + lastCol;

            // Check whether the arguments are valid or not
            ArrayHelpers.CheckSliceRange(firstRow, lastRow, stepRow, thissizedim0,
                        firstCol, lastCol, stepCol, thissizedim1);
            
            Int32 rowsaccslice = (lastRow - firstRow) / stepRow + 1;
            Int32 colsaccslice = (lastCol - firstCol) / stepCol + 1;
            Int32 x, y, i, j;
            i = firstRow;
            // x and y only count down the remaining rows and columns, while i and j carry the
            // target positions.
            for (x = rowsaccslice; x > 0; x--)
            {
                j = firstCol;
                for (y = colsaccslice; y > 0; y--)
                {
                    Set(i, j, value, thisMemPtr);
                    j += stepCol;
                }
                i += stepRow;
            }
        }

        /// <summary>
        /// Gives EnumerateToSetValue a numdim-long scratch index and starts it at dimension 0 with
        /// that dimension's first listed index, so indices must not be empty.
        /// </summary>
        unsafe protected void FillSliceWithValue(List<IList<Int32>> indices, Int64[] strides, System.Numerics.Complex value, System.Numerics.Complex* destMemPtr)
        {
            Int32[] abundleIdx = new Int32[numdim];
            EnumerateToSetValue(0, indices[0][0], indices, strides, value, destMemPtr, abundleIdx);
        }

        /// <summary>
        /// Sets up two numdim-long scratch arrays for EnumerateToSetSlice, which takes its values
        /// from an IArray&lt;Complex&gt;.
        /// </summary>
        unsafe protected void FillSliceFromArray(List<IList<Int32>> indices, Int64[] strides, IArray<System.Numerics.Complex> arrayToCopy, System.Numerics.Complex* destMemPtr)
        {
            Int32 nd = numdim;
            Int32[] abundleIdx, bdxwc;
            abundleIdx = new Int32[nd];
            bdxwc = new Int32[nd];
            EnumerateToSetSlice(0, indices[0][0], indices, strides, arrayToCopy, destMemPtr, abundleIdx, bdxwc);
        }

        /// <summary>
        /// Same start for an ArrayStorage2 source, whose element memory is passed separately as
        /// arrMemPtr.
        /// </summary>
        unsafe protected void FillSliceFromArray(List<IList<Int32>> indices, Int64[] strides, ArrayStorage2 arrayToCopy, System.Numerics.Complex* arrMemPtr, System.Numerics.Complex* destMemPtr)
        {
            Int32 nd = numdim;
            Int32[] abundleIdx, bdxwc;
            abundleIdx = new Int32[nd];
            bdxwc = new Int32[nd];
            EnumerateToSetSlice(0, indices[0][0], indices, strides, arrayToCopy, arrMemPtr, destMemPtr, abundleIdx, bdxwc);
        }

        /// <summary>
        /// Smaller of the first two sizes, which is the main diagonal length: a 3x5 array gives 3.
        /// </summary>
        protected Int32 MinDim()
        {
            Int32 sd0 = sizedim0;
            Int32 sd1 = sizedim1;
            return sd0 < sd1 ? sd0 : sd1;
        }

        /// <summary>
        /// Series of checks on whether this array is compatible for performing a diagonal operation on
        /// </summary>
        /// <param name="mindim">Minimum dimension required (i.e. If this object is Mxn, then mindim = min(M,n)</param>
        /// <param name="isVector">Whether the input array passed by the user is a vector (as opposed to a 2D array)</param>
        /// <param name="diagonalLength">The length of the input array being passed in (either vector length, or product of dimension sizes)</param>
        protected void CheckDiagonal(Int32 mindim, Boolean isVector, Int64 diagonalLength)
        {
            // The isVector parameter hides the field, so it refers to the caller's input rather
            // than this array. The checks run in order: dimension count, input shape, then length
            // against mindim.
            if (numdim > 2)
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
            if (!isVector)
                throw new ArgumentException(ArrayExceptStrings.inputArray1D);
            if (diagonalLength != mindim)
                throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);
        }

        /// <summary>
        /// Resolves a slice against len through the slice's Start, Stop and Step. A null slice
        /// means the whole range, 0 to len-1 with step 1, and the stop is inclusive as in GetSlice.
        /// </summary>
        unsafe private void GetStartStopStepFromSlice(ISlice slice, Int32* start, Int32* stop, Int32* step)
        {
            Int32 thislen = (Int32)len;
            if (null != slice)
            {
                *start = slice.Start(thislen);
                *stop = slice.Stop(thislen);
                *step = slice.Step();
            }
            else
            {
                *start = 0;
                *stop = thislen - 1;
                *step = 1;
            }
        }

        /// <summary>
        /// Resolves row and column slices separately, against sizedim0 and sizedim1. A null slice
        /// covers its whole dimension with step 1.
        /// </summary>
        unsafe private void GetStartStopStepFromSlice(ISlice rowSlice, ISlice colSlice,
                                                Int32* rowStart, Int32* rowStop, Int32* rowStep,
                                                Int32* colStart, Int32* colStop, Int32* colStep)
        {
            if (null != rowSlice)
            {
                *rowStart = rowSlice.Start(sizedim0);
                *rowStop = rowSlice.Stop(sizedim0);
                *rowStep = rowSlice.Step();
            }
            else
            {
                *rowStart = 0;
                *rowStop = sizedim0 - 1;
                *rowStep = 1;
            }

            if (null != colSlice)
            {
                *colStart = colSlice.Start(sizedim1);
                *colStop = colSlice.Stop(sizedim1);
                *colStep = colSlice.Step();
            }
            else
            {
                *colStart = 0;
                *colStop = sizedim1 - 1;
                *colStep = 1;
            }
        }

        /// <summary>
        /// Squeeze removes all the length-1 dimensions.  It returns a shallow copy of this with the
        /// squeezed dimensions removed.
        /// </summary>
        /// <param name="squeezedArray">The resulting shallow copy of this with the squeezed dimensions</param>
        protected void Squeeze(ArrayStorage2 squeezedArray)
        {
            // A 2D view is returned as a plain shallow copy, even when a size is 1. Larger views
            // are scanned from the last dimension down, and size-1 dimensions are recorded until
            // the count would reach 2, so the result keeps at least two dimensions. Example: sizes
            // {1,3,1,1} record {3,2} and give {1,3}.
            CopyShallow(squeezedArray);
            if (numdim != 2)
            {
                Int32[] sizetmp = squeezedArray.Size;
                List<Int32> dims2sq = new List<Int32>();
                Int32 newnumdim = numdim;
                Int32 dim;
                for (dim = sizetmp.Length - 1; dim >= 0; dim--)
                {
                    if (sizetmp[dim] == 1)
                    {
                        dims2sq.Add(dim);
                        newnumdim--;
                        if (newnumdim == 2)
                            break;
                    }
                }
                if (dims2sq.Count > 0)
                    squeezedArray.DoSqueeze(dims2sq, newnumdim);
            }
        }

        /// <summary>
        /// Assumes that the squeezedArray is a shallow copy of this, and goes through and actually removes the singleton dimensions
        /// of the array specified in dimsToReduce
        /// </summary>
        /// <param name="dimsToReduce">The list of dimensions to remove (should be in reverse order from greatest to least)</param>
        /// <param name="newNumDim">The new number of dimensions after the squeeze operation has been performed</param>
        protected void DoSqueeze(IList<Int32> dimsToReduce, Int32 newNumDim)
        {
            // dimsToReduce is in descending order and is consumed from its end, smallest first,
            // while dim walks upward, so one pass skips every listed dimension. Example: {3,2}
            // over four dimensions copies dims 0 and 1 and skips 2 and 3.
            Int32 cur, index, dim;
            Int32[] newSize, steps, minidxs;
            Int64[] strides;

            newSize = new Int32[newNumDim];
            strides = new Int64[newNumDim];
            steps = new Int32[newNumDim];
            minidxs = new Int32[newNumDim];

            index = dimsToReduce.Count - 1;
            Int32 reduceIndex = dimsToReduce[index];
            for (dim = 0, cur = 0; dim < numdim; dim++)
            {
                if (dim != reduceIndex)
                {
                    newSize[cur] = MultiDim.sizes[dim];
                    strides[cur] = MultiDim.strides[dim];
                    steps[cur] = MultiDim.steps[dim];
                    minidxs[cur] = MultiDim.minidxs[dim];
                    cur++;
                }
                else
                {
                    if (index > 0)
                    {
                        index--;
                        reduceIndex = dimsToReduce[index];
                    }
                }
            }
            // The first two remaining dimensions are mirrored into the 2D fields. offset and len
            // stay unchanged, because the removed dimensions have size 1.
            sizedim0 = newSize[0];
            sizedim1 = newSize[1];
            step0 = steps[0];
            step1 = steps[1];
            stride0 = strides[0];
            stride1 = strides[1];
            minidx0 = minidxs[0];
            minidx1 = minidxs[1];

            numdim = newNumDim;
            if (newNumDim == 2)
            {
                // Back at two dimensions, the 2D fields describe the whole layout, so MultiDim is
                // dropped and the vector flag is recomputed.
                MultiDim = null;
                isVector = sizedim0 == 1 || sizedim1 == 1 ? true : false;
            }
            else
            {
                // A new MultiDimIndex receives the new arrays, so the MultiDim instance shared
                // with the source through CopyShallow keeps its original fields.
                MultiDimIndex newIndex = new MultiDimIndex(MultiDim);
                MultiDim = newIndex;
                newIndex.sizes = newSize;
                MultiDim.strides = strides;
                MultiDim.steps = steps;
                MultiDim.minidxs = minidxs;
            }
        }

        /// <summary>
        /// Counts dimensions without the trailing size-1 ones beyond the second, and never goes
        /// below 2 when starting above it. Example: sizes {4,3,1,1} give 2, and {4,1,5,1} give 3.
        /// </summary>
        internal Int32 GetNumDimTrim()
        {
            Int32 thisnumdim = numdim;
            Int32 numdimTrim = thisnumdim;
            Int32 dim = thisnumdim - 1;
            if (dim >= 2)
            {
                Int32[] dims = MultiDim.sizes;
                while (dims[dim] == 1)
                {
                    numdimTrim--;
                    dim--;
                    if (dim < 2)
                        break;
                }
            }
            return numdimTrim;
        }

        /// <summary>
        /// Throws arrayMismatch when SameSize reports different shapes.
        /// </summary>
        protected void CheckSameSize(IArray<System.Numerics.Complex> otherArray)
        {
            if (!SameSize(otherArray))
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
        }

        /// <summary>
        /// lastRow and lastCol are exclusive ends, so a value equal to the size is allowed. A
        /// zero-size target is rejected before the bounds are checked.
        /// </summary>
        protected void CheckUpdateIndices(Int32 firstRow, Int32 lastRow, Int32 firstCol, Int32 lastCol)
        {
            Int32 thissizedim0 = sizedim0; 
            Int32 thissizedim1 = sizedim1;
            if (thissizedim0 == 0 || thissizedim1 == 0)
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
            if (firstRow < 0 || firstCol < 0)
                throw new ArgumentException(ArrayExceptStrings.startNeg);
            if (lastRow > thissizedim0)
                throw new ArgumentException(ArrayExceptStrings.tooSmallRows);
            if (lastCol > thissizedim1)
                throw new ArgumentException(ArrayExceptStrings.tooSmallCols);
        }

        /// <summary>
        /// Returns the values in the order the entries are enumerated, reading each through
        /// GetCheck. Vectors and 2D views use Row/Col; larger views use IndexList.
        /// </summary>
        unsafe protected IList<System.Numerics.Complex> GetEntries(IEnumerable<IArrayEntry> entries, System.Numerics.Complex* memPtr)
        {
            List<System.Numerics.Complex> retvallist = new List<System.Numerics.Complex>();
            if (isVector)
            {
                foreach (IArrayEntry entry in entries)
                {
                    System.Numerics.Complex retval = this.GetCheck(entry.Row, entry.Col, memPtr);
                    retvallist.Add(retval);
                }
            }
            else if (numdim == 2)
            {
                foreach (IArrayEntry entry in entries)
                {
                    System.Numerics.Complex retval = this.GetCheck(entry.Row, entry.Col, memPtr);
                    retvallist.Add(retval);
                }
            }
            else
            {
                foreach (IArrayEntry entry in entries)
                {
                    System.Numerics.Complex retval = this.GetCheck(entry.IndexList, memPtr);
                    retvallist.Add(retval);
                }
            }
            return retvallist;
        }
        #endregion
        
        #region one to one Array Broadcasting applications
        /// <summary>
        /// Aligns the two shapes from their last dimension. Each copy size must equal the target
        /// size or be 1, and any extra leading copy dimensions must be 1. The output is always the
        /// target's shape. Example: target {2,3,4} with copy {3,1} gives {2,3,4}, while target
        /// {3,4} with copy {2,3,4} throws.
        /// </summary>
        protected Int32[] GetBroadcastSizeForSlicing(ArrayStorage2 copyArray, Int32[] copySizes, Int32[] thisSizes)
        {
            Int32 thisArrayInd, copyArrayInd, outputArrayInd;
            Int32[] output;
            Int32 thisdim, copydim, thisndim;
            Boolean checkvalues = true;
            thisndim = numdim;
            output = new Int32[thisndim];
            thisArrayInd = thisSizes.Length - 1;
            copyArrayInd = copySizes.Length - 1;
            outputArrayInd = thisndim - 1;
            while (thisArrayInd >= 0)
            {
                if (copyArrayInd < 0)
                    break;
                thisdim = thisSizes[thisArrayInd];
                copydim = copySizes[copyArrayInd];
                if (thisdim == copydim || copydim == 1)
                    output[outputArrayInd] = thisdim;
                else
                {
                    checkvalues = false;
                    break;
                }
                thisArrayInd--; copyArrayInd--; outputArrayInd--;
            }
            // Leading dimensions the target lacks can only be size 1, otherwise the copy would
            // need to shrink.
            while (copyArrayInd >= 0)
            {
                if (copySizes[copyArrayInd] != 1)
                {
                    checkvalues = false;
                    break;
                }
                copyArrayInd--;
            }
            if (!checkvalues)
                throw new ArgumentException(ArrayExceptStrings.broadcastSize);
            // Target dimensions with no partner in the copy are taken unchanged.
            while (thisArrayInd >= 0)
            {
                output[outputArrayInd] = thisSizes[thisArrayInd];
                thisArrayInd--;
                outputArrayInd--;
            }
            return output;
        }

        /// <summary>
        /// 2D form: each of the other array's sizes must match this array's or be 1, and the result
        /// is always this array's shape.
        /// </summary>
        protected void GetBroadcastSizeForSlicing(Int32 otherSize0, Int32 otherSize1, ref Int32 resultSize0, ref Int32 resultSize1)
        {
            Int32 size0 = sizedim0, size1 = sizedim1;
            if ((size0 != otherSize0 && otherSize0 != 1) || (size1 != otherSize1 && otherSize1 != 1))
                throw new ArgumentException(ArrayExceptStrings.broadcastSize);

            resultSize0 = size0;
            resultSize1 = size1;
        }

        /// <exception cref="System.ArgumentException">Dimension mismatch between the sizes of the two arrays.</exception>
        /// <param name="otherArray">The array to broadcast with.</param>
        /// <param name="resultSize0">The first dimension of the output array</param>
        /// <param name="resultSize1">The second dimension of the output array</param>
        protected void GetBroadcastSize(INumArray<System.Numerics.Complex> otherArray, ref Int32 resultSize0, ref Int32 resultSize1)
        {
            // handle size1.  It is okay for sizes to be 0
            Int32 otherSize0, otherSize1, size0 = sizedim0, size1 = sizedim1;
            // Each dimension must be equal, or 1 on either side. The result is the larger size, or
            // 0 when either side is 0. Example: 3x1 with 1x4 gives 3x4, and 0x1 with 1x4 gives
            // 0x4.
            otherSize0 = otherArray.size0;
            otherSize1 = otherArray.size1;
            if (size1 != otherSize1 && size1 != 1 && otherSize1 != 1)
                throw new ArgumentException(ArrayExceptStrings.broadcastSize);

            if (size1 != 0 && otherSize1 != 0)
                resultSize1 = System.Math.Max(size1, otherSize1);
            else
                resultSize1 = 0;

            if (size0 != otherSize0 && size0 != 1 && otherSize0 != 1)
                throw new ArgumentException(ArrayExceptStrings.broadcastSize);

            if (size0 != 0 && otherSize0 != 0)
                resultSize0 = System.Math.Max(size0, otherSize0);
            else
                resultSize0 = 0;
        }

        /// <summary>
        /// For each output cell, an operand with size 1 in a dimension is read at index 0 there,
        /// otherwise at i or j. Example: this 3x1 and other 1x4 give out(2,3) = this(2,0) +
        /// other(0,3). Result sizes are expected from GetBroadcastSize.
        /// </summary>
        unsafe protected void AddBroadcast(System.Numerics.Complex* thisMemPtr, ArrayStorage2 otherArray, System.Numerics.Complex* otherMemPtr, ArrayStorage2 outputArray, System.Numerics.Complex* outputMemPtr, Int32 resultSize0, Int32 resultSize1)
        {
            Int32 i,j;

            Int32 indexAdjustRow;
            Int32 indexAdjustCol;
            Int32 index,index2;

            System.Numerics.Complex otherVal;
            System.Numerics.Complex thisVal;

            // no thread check

            for (i = 0; i < resultSize0; i++)
            {
                if (sizedim0 == 1)	// No jumps for row in supplied array
                    indexAdjustRow = 0;
                else		// Going to need to deal with strides
                    indexAdjustRow = i;

                if (otherArray.sizedim0 == 1)
                    index = 0;
                else
                    index = i;

                for (j = 0; j < resultSize1; j++)
                {
                    if (sizedim1 == 1)	// No jumps for col in supplied array
                        indexAdjustCol = 0;
                    else		// Going to need to deal with strides
                        indexAdjustCol = j;

                    if (otherArray.sizedim1 == 1)
                        index2 = 0;
                    else
                        index2 = j;

                    otherVal = otherArray.Get(index, index2, otherMemPtr);
                    thisVal = Get(indexAdjustRow, indexAdjustCol, thisMemPtr);
                    outputArray.Set(i, j, thisVal + otherVal, outputMemPtr);
                }
            }

        }

        /// <summary>
        /// Same broadcast indexing as AddBroadcast, storing this minus other.
        /// </summary>
        unsafe protected void SubtractBroadcast(System.Numerics.Complex* thisMemPtr, ArrayStorage2 otherArray, System.Numerics.Complex* otherMemPtr, ArrayStorage2 outputArray, System.Numerics.Complex* outputMemPtr, Int32 resultSize0, Int32 resultSize1)
        {
            Int32 i, j;

            Int32 indexAdjustRow;
            Int32 indexAdjustCol;
            Int32 index, index2;

            System.Numerics.Complex otherVal;
            System.Numerics.Complex thisVal;

            // no thread check

            for (i = 0; i < resultSize0; i++)
            {
                if (sizedim0 == 1)	// No jumps for row in supplied array
                    indexAdjustRow = 0;
                else		// Going to need to deal with strides
                    indexAdjustRow = i;

                if (otherArray.sizedim0 == 1)
                    index = 0;
                else
                    index = i;

                for (j = 0; j < resultSize1; j++)
                {
                    if (sizedim1 == 1)	// No jumps for col in supplied array
                        indexAdjustCol = 0;
                    else		// Going to need to deal with strides
                        indexAdjustCol = j;

                    if (otherArray.sizedim1 == 1)
                        index2 = 0;
                    else
                        index2 = j;

                    otherVal = otherArray.Get(index, index2, otherMemPtr);
                    thisVal = Get(indexAdjustRow, indexAdjustCol, thisMemPtr);
                    outputArray.Set(i, j, thisVal - otherVal, outputMemPtr);
                }
            }
        }

        /// <summary>
        /// Same broadcast indexing, storing the element-wise product rather than a matrix product.
        /// </summary>
        unsafe protected void MultiplyBroadcast(System.Numerics.Complex* thisMemPtr, ArrayStorage2 otherArray, System.Numerics.Complex* otherMemPtr, ArrayStorage2 outputArray, System.Numerics.Complex* outputMemPtr, Int32 resultSize0, Int32 resultSize1)
        {
            Int32 i, j;

            Int32 indexAdjustRow;
            Int32 indexAdjustCol;
            Int32 index, index2;

            System.Numerics.Complex otherVal;
            System.Numerics.Complex thisVal;

            // no thread check

            for (i = 0; i < resultSize0; i++)
            {
                if (sizedim0 == 1)	// No jumps for row in supplied array
                    indexAdjustRow = 0;
                else		// Going to need to deal with strides
                    indexAdjustRow = i;

                if (otherArray.sizedim0 == 1)
                    index = 0;
                else
                    index = i;

                for (j = 0; j < resultSize1; j++)
                {
                    if (sizedim1 == 1)	// No jumps for col in supplied array
                        indexAdjustCol = 0;
                    else		// Going to need to deal with strides
                        indexAdjustCol = j;

                    if (otherArray.sizedim1 == 1)
                        index2 = 0;
                    else
                        index2 = j;

                    otherVal = otherArray.Get(index, index2, otherMemPtr);
                    thisVal = Get(indexAdjustRow, indexAdjustCol, thisMemPtr);
                    outputArray.Set(i, j, thisVal * otherVal, outputMemPtr);
                }
            }
        }

        /// <summary>
        /// Same broadcast indexing, storing this divided by other for each cell.
        /// </summary>
        unsafe protected void DivideBroadcast(System.Numerics.Complex* thisMemPtr, ArrayStorage2 otherArray, System.Numerics.Complex* otherMemPtr, ArrayStorage2 outputArray, System.Numerics.Complex* outputMemPtr, Int32 resultSize0, Int32 resultSize1)
        {
            Int32 i, j;

            Int32 indexAdjustRow;
            Int32 indexAdjustCol;
            Int32 index, index2;

            System.Numerics.Complex otherVal;
            System.Numerics.Complex thisVal;

            // no thread check

            for (i = 0; i < resultSize0; i++)
            {
                if (sizedim0 == 1)	// No jumps for row in supplied array
                    indexAdjustRow = 0;
                else		// Going to need to deal with strides
                    indexAdjustRow = i;

                if (otherArray.sizedim0 == 1)
                    index = 0;
                else
                    index = i;

                for (j = 0; j < resultSize1; j++)
                {
                    if (sizedim1 == 1)	// No jumps for col in supplied array
                        indexAdjustCol = 0;
                    else		// Going to need to deal with strides
                        indexAdjustCol = j;

                    if (otherArray.sizedim1 == 1)
                        index2 = 0;
                    else
                        index2 = j;

                    otherVal = otherArray.Get(index, index2, otherMemPtr);
                    thisVal = Get(indexAdjustRow, indexAdjustCol, thisMemPtr);
                    outputArray.Set(i, j, thisVal / otherVal, outputMemPtr);
                }
            }

        }

        /// <summary>
        /// Like AddBroadcast, but the other operand is an INumArray read through its [row,col]
        /// indexer, and its size0 and size1 decide the broadcasting.
        /// </summary>
        unsafe protected void AddBroadcastNumArray(System.Numerics.Complex* thisMemPtr, INumArray<System.Numerics.Complex> otherArray, ArrayStorage2 outputArray, System.Numerics.Complex* outputMemPtr, Int32 resultSize0, Int32 resultSize1)
        {
            Int32 i, j;
            Int32 thisSize0 = sizedim0;
            Int32 thisSize1 = sizedim1;
            Int32 indexAdjustRow, indexAdjustCol, index, index2;
            
            System.Numerics.Complex otherVal, thisVal, value;
            
            // no thread check

            for (i = 0; i < resultSize0; i++)
            {
                if (thisSize0 == 1)	// No jumps for row in supplied array
                    indexAdjustRow = 0;
                else		// Going to need to deal with strides
                    indexAdjustRow = i;

                if (otherArray.size0 == 1)
                    index = 0;
                else
                    index = i;

                for (j = 0; j < resultSize1; j++)
                {
                    if (thisSize1 == 1)	// No jumps for col in supplied array
                        indexAdjustCol = 0;
                    else		// Going to need to deal with strides
                        indexAdjustCol = j;

                    if (otherArray.size1 == 1)
                        index2 = 0;
                    else
                        index2 = j;

                    otherVal = otherArray[index, index2];
                    thisVal = Get(indexAdjustRow, indexAdjustCol, thisMemPtr);
                    value = thisVal + otherVal;
                    outputArray.Set(i, j, value, outputMemPtr);
                }
            }

        }

        /// <summary>
        /// INumArray form of SubtractBroadcast, with this on the left of the subtraction.
        /// </summary>
        unsafe protected void SubtractBroadcastNumArray(System.Numerics.Complex* thisMemPtr, INumArray<System.Numerics.Complex> otherArray, ArrayStorage2 outputArray, System.Numerics.Complex* outputMemPtr, Int32 resultSize0, Int32 resultSize1)
        {
            Int32 i, j;
            Int32 thisSize0 = sizedim0;
            Int32 thisSize1 = sizedim1;
            Int32 indexAdjustRow, indexAdjustCol, index, index2;

            System.Numerics.Complex otherVal, thisVal, value;

            // no thread check

            for (i = 0; i < resultSize0; i++)
            {
                if (thisSize0 == 1)	// No jumps for row in supplied array
                    indexAdjustRow = 0;
                else		// Going to need to deal with strides
                    indexAdjustRow = i;

                if (otherArray.size0 == 1)
                    index = 0;
                else
                    index = i;

                for (j = 0; j < resultSize1; j++)
                {
                    if (thisSize1 == 1)	// No jumps for col in supplied array
                        indexAdjustCol = 0;
                    else		// Going to need to deal with strides
                        indexAdjustCol = j;

                    if (otherArray.size1 == 1)
                        index2 = 0;
                    else
                        index2 = j;

                    otherVal = otherArray[index, index2];
                    thisVal = Get(indexAdjustRow, indexAdjustCol, thisMemPtr);
                    value = thisVal - otherVal;
                    outputArray.Set(i, j, value, outputMemPtr);
                }
            }

        }

        /// <summary>
        /// INumArray form of MultiplyBroadcast, element by element.
        /// </summary>
        unsafe protected void MultiplyBroadcastNumArray(System.Numerics.Complex* thisMemPtr, INumArray<System.Numerics.Complex> otherArray, ArrayStorage2 outputArray, System.Numerics.Complex* outputMemPtr, Int32 resultSize0, Int32 resultSize1)
        {
            Int32 i, j;
            Int32 thisSize0 = sizedim0;
            Int32 thisSize1 = sizedim1;
            Int32 indexAdjustRow, indexAdjustCol, index, index2;

            System.Numerics.Complex otherVal, thisVal, value;

            // no thread check

            for (i = 0; i < resultSize0; i++)
            {
                if (thisSize0 == 1)	// No jumps for row in supplied array
                    indexAdjustRow = 0;
                else		// Going to need to deal with strides
                    indexAdjustRow = i;

                if (otherArray.size0 == 1)
                    index = 0;
                else
                    index = i;

                for (j = 0; j < resultSize1; j++)
                {
                    if (thisSize1 == 1)	// No jumps for col in supplied array
                        indexAdjustCol = 0;
                    else		// Going to need to deal with strides
                        indexAdjustCol = j;

                    if (otherArray.size1 == 1)
                        index2 = 0;
                    else
                        index2 = j;

                    otherVal = otherArray[index, index2];
                    thisVal = Get(indexAdjustRow, indexAdjustCol, thisMemPtr);
                    value = thisVal * otherVal;
                    outputArray.Set(i, j, value, outputMemPtr);
                }
            }

        }

        /// <summary>
        /// INumArray form of DivideBroadcast, with this as the dividend.
        /// </summary>
        unsafe protected void DivideBroadcastNumArray(System.Numerics.Complex* thisMemPtr, INumArray<System.Numerics.Complex> otherArray, ArrayStorage2 outputArray, System.Numerics.Complex* outputMemPtr, Int32 resultSize0, Int32 resultSize1)
        {
            Int32 i, j;
            Int32 thisSize0 = sizedim0;
            Int32 thisSize1 = sizedim1;
            Int32 indexAdjustRow, indexAdjustCol, index, index2;

            System.Numerics.Complex otherVal, thisVal, value;

            // no thread check

            for (i = 0; i < resultSize0; i++)
            {
                if (thisSize0 == 1)	// No jumps for row in supplied array
                    indexAdjustRow = 0;
                else		// Going to need to deal with strides
                    indexAdjustRow = i;

                if (otherArray.size0 == 1)
                    index = 0;
                else
                    index = i;

                for (j = 0; j < resultSize1; j++)
                {
                    if (thisSize1 == 1)	// No jumps for col in supplied array
                        indexAdjustCol = 0;
                    else		// Going to need to deal with strides
                        indexAdjustCol = j;

                    if (otherArray.size1 == 1)
                        index2 = 0;
                    else
                        index2 = j;

                    otherVal = otherArray[index, index2];
                    thisVal = Get(indexAdjustRow, indexAdjustCol, thisMemPtr);
                    value = thisVal / otherVal;
                    outputArray.Set(i, j, value, outputMemPtr);
                }
            }

        }

        /// <summary>
        /// Aligns both shapes from the last dimension. Each pair must be equal or include a 1, and
        /// the output takes the larger size, or 0 with outputHasZeroSize set. Leading dimensions of
        /// the longer shape are copied, and the output length is the larger numdim. Example:
        /// {2,1,4} with {3,1} gives {2,3,4}.
        /// </summary>
        protected Int32[] GetBroadcastSizeMultid(Int32[] thisSize, ArrayStorage2 otherArray, Int32[] otherSize, ref Boolean outputHasZeroSize)
        {
            Int32 thisArrayInd, otherArrayInd, outputArrayInd, dim, otherdim, outndim,
                    otherndim = otherArray.numdim;
            Int32[] output;
            // otherSize = otherArray.Size (more or less)
            outndim = Math.Max(numdim, otherndim);
            output = new Int32[outndim];
            thisArrayInd = thisSize.Length - 1;
            otherArrayInd = otherSize.Length - 1;
            outputArrayInd = outndim - 1;
            outputHasZeroSize = false;
            while (thisArrayInd >= 0)
            {
                if (otherArrayInd < 0)
                    break;
                dim = thisSize[thisArrayInd];
                otherdim = otherSize[otherArrayInd];
                if (dim == otherdim || dim == 1 || otherdim == 1)
                {
                    if (dim != 0 && otherdim != 0)
                        output[outputArrayInd] = Math.Max(dim, otherdim);
                    else
                    {
                        output[outputArrayInd] = 0;
                        outputHasZeroSize = true;
                    }
                }
                else
                    throw new ArgumentException(ArrayExceptStrings.broadcastSize);
                thisArrayInd--;
                otherArrayInd--;
                outputArrayInd--;
            }
            // This array has more dimensions; its leading sizes pass through unchanged.
            while (thisArrayInd >= 0)
            {
                output[outputArrayInd] = thisSize[thisArrayInd];
                thisArrayInd--;
                outputArrayInd--;
            }
            // Maps the remaining indices of the other shape onto output positions. Example: this
            // {3,4} with other {5,3,4} leaves both indices at 0, so output[0] = 5.
            dim = outputArrayInd - otherArrayInd;
            while (otherArrayInd >= 0)
            {
                output[dim + otherArrayInd] = otherSize[otherArrayInd];
                otherArrayInd--;
            }
            return output;
        }
        #endregion

}
}
