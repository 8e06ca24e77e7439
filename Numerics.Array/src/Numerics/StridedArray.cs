using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Numerics;

namespace Numerics
{
    namespace Array
    {
        /// <summary>
        /// This class represents N-dimensional <see cref="System.Array"/>.
        /// </summary>
        [Serializable()]
        internal partial class StridedArray : ISerializable

        {
        #region Fields

            internal int sizedim0;
            internal int sizedim1;
            internal long stride0;

            internal long stride1;
            internal int step0;
            internal int step1;
            internal int minidx0;
            internal int minidx1;
            internal long offset;
            internal Array.MultiDimIndex MultiDimData;
            internal long len;
            internal int numdim;
            internal bool isVector;
            internal bool hasZeroSize;

        #endregion

        #region ISerializable Members

            internal StridedArray()
            {
            }

            /// <summary>
            /// Implements the GetObjectData method of the ISerializable interface.
            /// </summary>
            [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
            [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // A null info throws ArgumentNullException at once, before any value is written.
                if (info == null)
                {
                    throw new ArgumentNullException("info");
                }
                info.AddValue("sd0", sizedim0);
                info.AddValue("sd1", sizedim1);
                // Long-valued fields go through IntTSerializer; the int fields are stored
                // directly.
                IntTSerializer.Set(info, "str0", stride0);
                IntTSerializer.Set(info, "str1", stride1);
                info.AddValue("st0", step0);
                info.AddValue("st1", step1);
                info.AddValue("mi0", minidx0);
                info.AddValue("mi1", minidx1);
                IntTSerializer.Set(info, "of", offset);
                info.AddValue("numdim", numdim);
                // len, isVector and hasZeroSize are not written, so deserialization has to rebuild
                // them.
                info.AddValue("multidim", MultiDimData, typeof(MultiDimIndex));
            }
        #endregion

            /// <summary>
            /// Gets the size of the first dimension. This is normally number of rows.
            /// </summary>
            /// <value>Size of the first dimension.</value>
            public virtual int size0
            {
                get { return sizedim0; }
            }

            /// <summary>
            /// Gets the size of the second dimension. This is normally number of columns.
            /// </summary>
            /// <value>Size of the second dimension.</value>
            public virtual int size1
            {
                get { return sizedim1; }
            }

            /// <summary>
            /// Gets the length of a vector (same as <see cref="System.Collections.ICollection"/>).
            /// </summary>
            public virtual int Length
            {
                get
                {
                    // A vector reports len. A non-vector zero-size array reports 0, and anything
                    // else throws.
                    if (isVector)
                    {
                        return (int)this.len;
                    }
                    else if (this.hasZeroSize)
                    {
                        return 0;
                    }
                    else
                    {
                        throw new Exception("Cannot take length of array unless it is a vector");
                    }
                }
            }

            /// <summary>
            /// Gets the number of elements in the <see cref="IArrayBase">array</see>.
            /// </summary>
            public virtual long NumElements
            {
                get { return this.len; }
            }


            /// <summary>
            /// Gets the number of array dimensions.
            /// </summary>
            public virtual int NumDim
            {
                get { return this.numdim; }
            }

            /// <summary>
            /// Gets an array of sizes for each dimension.
            /// </summary>
            public virtual int[] Size
            {
                get
                {

                    if (2 == numdim)
                    {
                        return new int[2] { sizedim0, sizedim1 };
                    }
                    else
                    {
                        // Arrays with a rank other than 2 must carry multi-dimensional data.
                        Debug.Assert(MultiDimData != null);
                        int numdim = this.numdim;
                        int[] sizes = new int[numdim];
                        for (int i = 0; i < numdim; i++)
                        {
                            sizes[i] = MultiDimData.sizes[i];
                        }
                        return sizes;
                    }
                }
            }

            /// <summary>
            /// Returns the size of the specified dimension.
            /// </summary>
            /// <param name="dim">Dimension for which to return the size.</param>
            /// <returns>Size of the specified dimension.</returns>
            public virtual int GetLength(int dim)
            {
                if ((dim < 0) || (dim >= this.numdim))
                {
                    throw new ArgumentOutOfRangeException("dim");
                }
                else
                {
                    if (2 == numdim)
                    {
                        if (dim == 0)
                        {
                            return sizedim0;
                        }
                        else
                        {
                            return sizedim1;
                        }
                    }
                    else
                    {
                        return MultiDimData.sizes[dim];
                    }
                }
            }

            /// <summary>
            /// Returns if a <see cref="StridedArray">MELVARA Array</see> has size identical to another array.
            /// </summary>
            /// <param name="otherArray">Array to check size.</param>
            /// <returns><c>true</c> if array sizes are same, <c>false</c> otherwise.</returns>
            public virtual bool SameSize(IArrayBase otherArray)
            {
                // check optimization for 2d case
                int otherNumdim = otherArray.NumDim;
                int thisNumdim = this.numdim;
                // Both-2D pairs compare the scalar fields without allocating size arrays.
                if (2 == thisNumdim && 2 == otherNumdim)
                {
                    return ((otherArray.size0 == sizedim0) && (otherArray.size1 == sizedim1));
                }
                else if (thisNumdim != otherNumdim)
                {
                    // if number of dimensions not same, obviously return false
                    return false;
                }
                else
                {

                    // check at dimension level
                    int[] thisSize = this.Size;
                    int[] otherSize = otherArray.Size;
                    for (int dim = 0; dim < this.numdim; dim++)
                    {
                        if (thisSize[dim] != otherSize[dim])
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }

            /// <summary>
            /// Gets the number of elements in the <see cref="IArrayBase">array</see>
            /// </summary>
            public virtual int Count
            {
                get
                {
                    long len = this.len;
                    // len is a long, and Count can express only 32-bit values.
                    if (len > Int32.MaxValue)
                    {
                        throw new Exception("Cannot express number of elements as 32-bit integer");
                    }
                    return (int)len;
                }
            }

            /// <summary>
            /// Returns a <see cref="System.Boolean"/> value indicating if array is read only
            /// </summary>
            public virtual bool IsReadOnly
            {
                get { return false; }
            }

            /// <summary>
            /// Returns a <see cref="System.Boolean"/> value indicating if array is fixed size
            /// </summary>
            public virtual bool IsFixedSize
            {
                get { return true; }
            }

            /// <summary>
            /// Returns a <see cref="System.Boolean"/> value indicating if access to <see cref="StridedArray">Array</see> is synchronized (thread-safe).
            /// </summary>
            public virtual bool IsSynchronized
            {
                get { return false; }
            }

            #region Dimensionality Change
            /// <summary>
            /// "Squeezes" an array by reducing any trailing dimensions with size 1.
            /// Create a deep copy that is reduced in size.
            /// </summary>
            /// <remarks>Should not be called on a 2D-general array.</remarks>
            /// <param name="squeezedArray">Squeezed array to be created.</param>
            protected void Squeeze(StridedArray squeezedArray)
            {
                // first create a shallow copy since 2D arrays do not need to be squeezed
                CopyShallow(squeezedArray);

                // A 2D array is never squeezed; it stays a plain shallow copy.
                if (2 != numdim)
                {

                    // iterate over original size to find dimensions to reduce
                    int[] sizes = squeezedArray.Size;
                    List<int> dimsToReduce = new List<int>();

                    // initialized squeezed array number of dimensions
                    int squeezedArrayNumDim = this.numdim;

                    // The scan runs from the last dimension backward, so the indices in
                    // dimsToReduce are in descending order, as DoSqueeze expects. It skips non-1
                    // sizes and keeps going, and it stops once only two dimensions would remain.
                    for (int i = sizes.Length - 1; i >= 0; i--)
                    {
                        // if a trailing size is 1, add it to list of dims to reduce
                        // and decrement number of dims
                        if (sizes[i] == 1)
                        {
                            dimsToReduce.Add(i);

                            // reduce number of dimensions
                            squeezedArrayNumDim--;

                            // don't reduce 2D matrix to 1D vector; only go until only
                            // first two dimensions remain
                            if (2 == squeezedArrayNumDim)
                            {
                                break;
                            }
                        }
                    }

                    // modify squeezed array's reduced with list of dims to remove
                    // do this only if dims to reduce found
                    if (dimsToReduce.Count > 0)
                    {
                        squeezedArray.DoSqueeze(dimsToReduce, squeezedArrayNumDim);
                    }
                }
            }

            /// <summary>
            /// Do squeeze, i.e. reduce dimension.
            /// </summary>
            /// <remarks>Should not be called on a 2D-general array.</remarks>
            /// <param name="dimsToReduce">Dimensions to reduce. Should be sorted in descending order.</param>
            /// <param name="newNumDim">New number of dimensions after reduce.
            /// This value is computed separately to avoid multiple loops through the same sizes.</param>
            protected void DoSqueeze(IList<int> dimsToReduce, int newNumDim)
            {
                #region Initialize arrays with existing dimensions

                // create arrays off old sizes, strides, steps, and minidx's
                int[] oldSizes = this.Size;
                long[] oldStrides = new long[this.numdim];
                int[] oldSteps = new int[this.numdim];
                int[] oldMinIdxs = new int[this.numdim];
                for (int i = 0; i < this.numdim; i++)
                {
                    oldStrides[i] = this.MultiDimData.strides[i];
                    oldSteps[i] = this.MultiDimData.steps[i];
                    oldMinIdxs[i] = this.MultiDimData.minidxs[i];
                }

                #endregion

                #region Initialize new reduced arrays without dimensions to reduce

                // number of elements for dimension _numDim_ - 1 and _numDim_ - 2
                int[] newSizes = new int[newNumDim];
                long[] newStrides = new long[newNumDim];
                int[] newSteps = new int[newNumDim];
                int[] newMinIdxs = new int[newNumDim];

                // Initialize multi-dimensional arrays
                // loop through old sizes to initialize new sizes, strides,
                // steps, and minidx's arrays, without removed dimensions
                int i_dimsToReduce = dimsToReduce.Count - 1;
                int currDimsToReduce = dimsToReduce[i_dimsToReduce];

                int i_oldDim = 0; // index of element in OLD sizes, strides, steps, and minidxs
                int i_newDim = 0; // index of element in new sizes, strides, steps, and minidxs
                while (i_oldDim < this.numdim)
                {
                    if (i_oldDim != currDimsToReduce)
                    {
                        // only copy if element shouldn't be reduced
                        newSizes[i_newDim] = oldSizes[i_oldDim];
                        newStrides[i_newDim] = oldStrides[i_oldDim];
                        newSteps[i_newDim] = oldSteps[i_oldDim];
                        newMinIdxs[i_newDim] = oldMinIdxs[i_oldDim];
                        i_newDim++;
                    }
                    else
                    {
                        // if element should be removed, don't copy and go on to next
                        // dimension to remove
                        // go on if still some dimensions to reduce, otherwise can ignore
                        // rest of dimensions
                        if (i_dimsToReduce > 0)
                        {
                            i_dimsToReduce--;
                            currDimsToReduce = dimsToReduce[i_dimsToReduce];
                        }
                    }
                    i_oldDim++;
                }
                #endregion

                #region Assign to fields and update multidim

                // assign to 2D general array
                sizedim0 = newSizes[0];
                sizedim1 = newSizes[1];
                step0 = newSteps[0];
                step1 = newSteps[1];
                stride0 = newStrides[0];
                stride1 = newStrides[1];
                minidx0 = newMinIdxs[0];
                minidx1 = newMinIdxs[1];

                // assign new number of dimensions
                this.numdim = newNumDim;

                // create reduced multidim; if new size 2, don't use multidim
                if (newNumDim == 2)
                {
                    MultiDimData = null;
                    isVector = (sizedim0 == 1 || sizedim1 == 1);
                }
                else
                {
                    // A new MultiDimIndex is built from the old one before its arrays are
                    // replaced, so the object shared with the shallow-copy source is not changed.
                    MultiDimIndex mdi = new MultiDimIndex(MultiDimData);
                    this.MultiDimData = mdi;
                    mdi.sizes = newSizes;
                    this.MultiDimData.strides = newStrides;
                    this.MultiDimData.steps = newSteps;
                    this.MultiDimData.minidxs = newMinIdxs;
                }
                #endregion
            }
            #endregion

            /// <summary>
            /// Create <see cref="System.String"/> used for <see cref="StridedArray">Array</see> object display
            /// when calling <c>ToString</c>.
            /// </summary>
            /// <returns>String representation of array.</returns>
            protected unsafe string CreateString(float* memPtr)
            {

                StringBuilder sb = new StringBuilder();


                // if a three dimensional matrix, need to start with a single bracket
                if (this.numdim > 2)
                {
                    sb.Append("[");
                }

                // Get maximum row output length
                int maxRowOutputLength = ArrayInternalSettings.GetMaxOutputLength() / 2;

                // Build each string in a column for the top or bottom half of
                // rows. If array output not truncated, then just display all the
                // rows
                if (!ArrayInternalSettings.GetTruncateMatrixOutput())
                {
                    maxRowOutputLength = this.sizedim0; // output all rows
                }

                {
                    sb.Append("[");
                    {
                        // output the top rows
                        int i = 0;
                        // Example: with 100 rows and a half-length of 5, rows 0 to 4 are printed,
                        // then "...90 rows...", then rows 95 to 99.
                        while (i < Math.Min(maxRowOutputLength, this.sizedim0))
                        {
                            BuildRowString(sb, i, this.sizedim0, this.sizedim1, memPtr);
                            i++;
                        }

                        // indicate "..." that truncated rows
                        if (this.sizedim0 > maxRowOutputLength * 2)
                        {
                            sb.Append(String.Format(CultureInfo.CurrentCulture, " ...{0} rows...\n", (this.sizedim0 - (maxRowOutputLength * 2))));
                        }

                        // output the bottom rows
                        i = Math.Max(maxRowOutputLength, this.sizedim0 - maxRowOutputLength);
                        while (i < this.sizedim0)
                        {
                            BuildRowString(sb, i, this.sizedim0, this.sizedim1, memPtr);
                            i++;
                        }
                    }
                    sb.Append("]");
                }

                // after the strings are done, have one closing bracket if dimensionality
                // is greater than two
                if (this.numdim > 2)
                {
                    sb.Append("]");
                }
                return sb.ToString();
            }


#region size and length queries

            /// <summary>
            /// Returns if a <see cref="StridedArray">Array</see> has size identical to another array.
            /// </summary>
            /// <param name="otherArray">Array to check size.</param>
            /// <returns><c>true</c> if array sizes are same, <c>false</c> otherwise.</returns>
            private bool IsSameSize(StridedArray otherArray)
            {
                int otherDim = otherArray.NumDim;
                int thisDim = this.numdim;

                // check optimization for 2D case
                if (this.isVector && otherArray.isVector)
                {
                    return (otherArray.len == this.len);
                }
                else if ((2 == thisDim) && (2 == otherDim))
                {
                    return ((otherArray.size0 == sizedim0) && (otherArray.size1 == sizedim1));
                }
                else if (thisDim != otherDim)
                {
                    // if number of dimensions not same, obviously return false
                    return false;
                }
                else
                {
                    // check at dimension level
                    Debug.Assert((2 != thisDim) && (2 != otherDim));
                    int[] thisSize = this.MultiDimData.sizes;
                    int[] otherSize = otherArray.MultiDimData.sizes;
                    for (int dim = 0; dim < this.numdim; dim++)
                    {
                        if (thisSize[dim] != otherSize[dim])
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }

            #region NumDim IsEmpty IsVector

            /// <summary>
            /// Return number of dimensions.
            /// </summary>
            /// <returns>Number of dimensions</returns>
            internal int GetNumDim()
            {
                return this.numdim;
            }

            /// <summary>
            /// Returns if array has any size 0 dimensions.
            /// </summary>
            /// <returns><c>true</c> if the array has size 0 dimensions</returns>
            internal bool IsZeroSize()
            {
                return this.hasZeroSize;
            }

            /// <summary>
            /// Return if any dimension has size 1; used to determine if vector.
            /// </summary>
            internal bool IsVector()
            {
                return this.isVector;
            }

            /// <summary>
            /// Start from trailing dimension and reduce number of dimensions until reach number dim
            /// with size greater than one.
            /// Intent is to return shallowest dimensionality that has this size.
            /// </summary>
            internal int GetNumDimTrim()
            {
                int original_numdim = this.numdim;
                int reducedNumdim = original_numdim;
                int i = original_numdim - 1;
                // Only dimensions past the second are trimmed, so the result is never below 2.
                if (i >= 2)
                {
                    int[] sizes = this.MultiDimData.sizes;
                    // Trailing size-1 dimensions are counted off. Example: {3,4,1,1} gives 2 and
                    // {3,1,5} gives 3.
                    while (sizes[i] == 1)
                    {
                        --reducedNumdim;
                        --i;
                        if (i < 2)
                        {
                            break;
                        }
                    }
                }
                return reducedNumdim;
            }

            /// <summary>
            /// Check if array has some dimension with size 0.
            /// </summary>
            /// <exception cref="System.ArgumentException">Thrown if zero size array found.</exception>
            internal void CheckZeroSize()
            {
                if (this.hasZeroSize)
                {
                    throw new ArgumentException(ArrayExceptStrings.zeroSize);
                }
            }

            /// <summary>
            /// Check whether array has more than 2 dimensions, and throw an exception
            /// if so.
            /// </summary>
            /// <remarks>Used by indexing functions only valid for 2D, or operations which
            /// do not have analogous operations for general N-D arrays.</remarks>
            /// <exception cref="System.NotImplementedException">Thrown if array has more than 2 dimensions</exception>
            internal void CheckDim()
            {
                if (this.numdim > 2)
                {
                    throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
                }
            }
            #endregion

            #region Set Size

            /// <summary>
            /// Set the size of a one-dimensional vector
            /// </summary>
            /// <param name="size">Size (number of elements) of this vector</param>
            /// <returns>Number of elements</returns>
            protected long SizeInit1D(int size)
            {
                if (size < 0)
                {
                    throw new ArgumentException(ArrayExceptStrings.negIndex);
                }

                // set fields
                this.isVector = true;

                // A zero size only sets the flag. The layout below is still filled in, with len =
                // 0.
                if (size == 0)
                {
                    // if size == 0 just set result to be of zero size
                    this.hasZeroSize = true;
                }
                {
                    long len = size;
                    if (len > Int32.MaxValue)
                    {
                        throw new ArgumentException(ArrayExceptStrings.createArrayFail);
                    }

                    // A 1D vector is stored as a single row: 1 x size.
                    this.sizedim0 = 1;
                    this.sizedim1 = size;
                    this.numdim = 2;
                    this.len = len;
                    this.stride0 = 1;
                    this.stride1 = 1;
                    this.minidx1 = 0;
                    this.minidx0 = 0;
                    this.step1 = 1;
                    this.step0 = 1;
                    this.offset = 0;
                }
                return len;
            }

            /// <summary>
            /// Set the size of a two-dimensional vector
            /// </summary>
            /// <param name="size0">Number of rows</param>
            /// <param name="size1">Number of columns</param>
            /// <returns>Number of elements</returns>
            protected long SizeInit2D(int size0, int size1)
            {
                if (size0 < 0 || size1 < 0)
                {
                    throw new ArgumentException(ArrayExceptStrings.negIndex);
                }

                if (size0 == 0 || size1 == 0)
                {
                    // array has zero size
                    this.hasZeroSize = true;
                }

                {
                    // The product is computed in long, so two large ints cannot overflow before
                    // the Int32 limit check.
                    long len = (long)size0 * (long)size1;
                    if (len > Int32.MaxValue)
                    {
                        throw new ArgumentException(ArrayExceptStrings.createArrayFail);
                    }

                    this.sizedim0 = size0;
                    this.sizedim1 = size1;
                    this.len = len;
                    this.numdim = 2;
                    this.isVector = ((size0 == 1) || (size1 == 1));

                    // The layout is row-major. Example: for 3 x 4, stride0 = 4, so element (i,j)
                    // is at 4i + j.
                    this.stride0 = size1;
                    this.stride1 = 1;
                    this.minidx1 = 0;
                    this.minidx0 = 0;
                    this.step1 = 1;
                    this.step0 = 1;

                    this.offset = 0;
                }
                return len;
            }

            /// <summary>
            /// Initialize multidimensional index for a general-purpose N-dimensional array.
            /// </summary>
            /// <param name="sizes">Sizes for the various dimensions</param>
            /// <returns>Long int representing total number of elements in the general-purpose array</returns>
            protected long SizeInitND(IList<int> sizes)
            {
                Debug.Assert(sizes != null);
                this.numdim = sizes.Count;
                int[] mdsizes = new int[this.numdim];
                for (int i = 0; i < mdsizes.Length; i++)
                {
                    mdsizes[i] = sizes[i];
                }

                // On the first zero size, the method returns 0 straight away and leaves len and
                // the 2D fields unset. A negative size that comes after a zero is never checked.
                foreach (int size in sizes)
                {
                    // check for zero size and invalid index
                    if (size == 0)
                    {
                        this.hasZeroSize = true;
                        this.MultiDimData = new MultiDimIndex(mdsizes, 0);

                        // return size 0 in this zero sized case
                        return 0;
                    }
                    else if (size < 0)
                    {
                        throw new ArgumentException(ArrayExceptStrings.negIndex);
                    }
                }

                long len = 1;
                for (int i = 0; i < this.numdim; i++)
                {
                    len *= sizes[i];
                }

                this.MultiDimData = new MultiDimIndex(mdsizes, len);
                this.len = len;

                // initialize 2D matrix
                this.sizedim0 = sizes[0];
                this.sizedim1 = sizes[1];
                this.minidx1 = 0;
                this.minidx0 = 0;
                this.step1 = 1;
                this.step0 = 1;

                this.offset = 0;

                // initialize fields that do not need m.dims or m.steps
                // i.e. strides, minidx's
                MultiDimIndex mi = this.MultiDimData;
                this.stride0 = mi.strides[0];
                this.stride1 = mi.strides[1];
                return len;
            }
#endregion
#endregion

            /// <summary>
            /// Check that the indices match the number of dimensions and are within range.
            /// </summary>
            /// <exception cref="System.ArgumentException">Thrown if the number of indices does not match the number of dimensions.</exception>
            /// <exception cref="System.ArgumentOutOfRangeException">Thrown if an index is out of range.</exception>
            protected void CheckIndices(IList<int> indices)
            {
                int numInd = indices.Count;
                if (numInd != this.numdim)
                {
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                }
                for (int dim = 0; dim < this.numdim; dim++)
                {
                    // Bounds come from MultiDimData.sizes, so this check applies only to arrays
                    // with multi-dimensional data.
                    if (indices[dim] < 0 || indices[dim] >= this.MultiDimData.sizes[dim])
                    {
                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                    }
                }
            }

            /// <summary>
            /// Check if array is a vector.
            /// </summary>
            /// <exception cref="System.NotImplementedException">Thrown if array is not a vector.</exception>
            protected void CheckVector()
            {
                if (!this.isVector)
                {
                    throw new System.NotImplementedException(ArrayExceptStrings.supportedOnly1D);
                }
            }


            /// <summary>
            /// Check if array is 2D.
            /// </summary>
            /// <exception cref="System.NotImplementedException">Thrown if array has dimensionality greater than 2.</exception>
            protected void Check2D()
            {
                if (this.numdim != 2)
                {
                    throw new NotImplementedException(ArrayExceptStrings.supportedOnly2D);
                }
            }

            /// <summary>
            /// Check if array has the same size as another array.
            /// </summary>
            /// <exception cref="System.ArgumentException">Thrown if array sizes differ.</exception>
            protected void CheckSameSize(IArray<float> otherArray)
            {
                if (!SameSize(otherArray))
                {
                    throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
                }
            }
            #region Copy

            /// <summary>
            /// Tranpose array.
            /// </summary>
            /// <param name="transposedArray"></param>
            protected void Transpose(StridedArray transposedArray)
            {
                if (this.numdim > 2)
                {
                    throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
                }

                // Transposing swaps the sizes, strides, steps and minidx of the two dimensions. No
                // data moves, and the offset stays the same.
                transposedArray.offset = this.offset;
                transposedArray.sizedim1 = this.sizedim0;
                transposedArray.sizedim0 = this.sizedim1;
                transposedArray.stride1 = this.stride0;
                transposedArray.stride0 = this.stride1;
                transposedArray.minidx0 = this.minidx1;
                transposedArray.minidx1 = this.minidx0;
                transposedArray.step0 = this.step1;
                transposedArray.step1 = this.step0;
                transposedArray.len = this.len;
                transposedArray.numdim = this.numdim;
                transposedArray.hasZeroSize = this.hasZeroSize;
                transposedArray.isVector = this.isVector;
            }

            /// <summary>
            /// Copy array shallow.
            /// </summary>
            /// <param name="copiedArray">Array to copy to.</param>
            protected void CopyShallow(StridedArray copiedArray)
            {
                copiedArray.offset = this.offset;
                copiedArray.sizedim0 = this.sizedim0;
                copiedArray.sizedim1 = this.sizedim1;
                copiedArray.stride0 = this.stride0;
                copiedArray.stride1 = this.stride1;
                copiedArray.minidx0 = this.minidx0;
                copiedArray.minidx1 = this.minidx1;
                copiedArray.step0 = this.step0;
                copiedArray.step1 = this.step1;
                copiedArray.len = this.len;
                copiedArray.numdim = this.numdim;
                copiedArray.isVector = this.isVector;
                copiedArray.hasZeroSize = this.hasZeroSize;
                // MultiDimData is shared by reference, not copied, so both arrays see the same
                // index object.
                copiedArray.MultiDimData = this.MultiDimData;
            }

            /// <summary>
            /// Copy to array.
            /// </summary>
            /// <param name="arrayCopy">Array to copy to.</param>
            /// <param name="startIndex">Index to start copying to the array.</param>
            protected unsafe void CopyTo(System.Array arrayCopy, int startIndex, float* memPtr)
            {
                Debug.Assert(this.isVector);
                {
                    for (int i = 0; i < this.Length; i++)
                    {
                        arrayCopy.SetValue(this.Get(i, memPtr), i + startIndex);
                    }
                }
            }

            /// <summary>
            /// Copy to float array.
            /// Optimized so no casting inside loop (as in IArray[] version).
            /// </summary>
            /// <param name="arrayCopy">Array to copy to.</param>
            /// <param name="startIndex">Index to start copying to the array.</param>
            protected unsafe void CopyTo(float[] arrayCopy, int startIndex, float*memPtr)
            {
                Debug.Assert(this.isVector);
                {
                    for (int i = 0; i < this.Length; i++)
                    {
                        arrayCopy[i + startIndex] = this.Get(i, memPtr);
                    }
                }
            }
            #endregion
            /// <summary>
            /// Returns the index of the 2D Melvara array from specified row and column.
            /// </summary>
            /// <param name="index0">Row index</param>
            /// <param name="index1">Column Index</param>
            /// <returns>Unsigned long int indexing</returns>
            protected long GetIndex(int index0, int index1)
            {
                // The address is linear: offset + stride0 * row + stride1 * col. Example: offset
                // 2, strides 4 and 1, entry (1,3) gives 9.
                return (this.stride0 * index0 + this.stride1 * index1 + this.offset);
            }

            /// <summary>
            /// Returns index in this MELVARAArray from the index list <paramref name="indices"/>.
            /// </summary>
            /// <param name="indices">List of indices to return array value for</param>
            /// <returns>Index into the underlying memory.</returns>
            protected long GetIndexMultiDim(IList<int> indices)
            {
                // This function takes a single index and indexes correspondingly
                Debug.Assert(this.MultiDimData != null);
                long index = this.offset;
                for (int i = 0; i < indices.Count; i++)
                {
                    // Indices are not range-checked here. CheckIndices must be called first when
                    // the input is not trusted.
                    index = (indices[i] * this.MultiDimData.strides[i]) + index;
                }
                return index;
            }

            #region Indexing
            /// <summary>
            /// Return element in <see cref="Numerics.Array.StridedArray">array</see> specified by the input <ref>entry</ref>.
            /// </summary>
            /// <param name="entry">Row and column entry in <see cref="Numerics.Array.StridedArray">array</see></param>
            /// <returns>Element in <see cref="Numerics.Array.StridedArray">array</see> located at given <paramref name="entry"/>.</returns>
            protected unsafe float GetEntry(IArrayEntry entry, float* memPtr)
            {
                // For vectors, Row and Col are used directly, whatever the length of the index
                // list.
                if (this.isVector)
                {
                    return GetCheck(entry.Row, entry.Col, memPtr);
                }
                else
                { 
                    if (entry.IndexList.Count == this.numdim)
                    {
                        if (2 == this.numdim)
                        {
                            return GetCheck(entry.Row, entry.Col, memPtr);
                        }
                        else
                        {
                            return GetCheck(entry.IndexList, memPtr);
                        }
                    }
                    else
                    {
                        throw new ArgumentException(ArrayExceptStrings.arrayEntryMismatch);
                    }
                }
            }

            /// <summary>
            /// Function to fetch a list of array elements specified by input entries.
            /// </summary>
            /// <param name="entries">Entries to fetch.</param>
            /// <returns>List of the fetched elements.</returns>
            protected unsafe IList<float> GetEntries(IEnumerable<IArrayEntry> entries, float* memPtr)
            {
                UnmanagedSingleList outArry = new UnmanagedSingleList();

                // fetch entries for each index
                // check if 1-d
                if (this.isVector)
                {
                    foreach (IArrayEntry entry in entries)
                    {
                        float outputEntry = GetCheck(entry.Row, entry.Col, memPtr);
                        outArry.Add(outputEntry);
                    }
                }
                else if (2 == this.numdim)
                {
                    foreach (IArrayEntry entry in entries)
                    {
                        float outputEntry = GetCheck(entry.Row, entry.Col, memPtr);
                        outArry.Add(outputEntry);
                    }
                }
                else
                {
                    foreach (IArrayEntry entry in entries)
                    {
                        float outputEntry = GetCheck(entry.IndexList, memPtr);
                        outArry.Add(outputEntry);
                    }
                }
                return outArry;
            }

            #region Set

            /// <summary>
            /// Sets value within the <see cref="Numerics.Array.StridedArray">array</see> specified by the input entry.
            /// </summary>
            /// <param name="entry">Element entry to set the value to.</param>
            protected unsafe void SetEntry(IArrayEntry entry, float value, float* memPtr)
            {
                if (this.isVector)
                {
                    this.SetCheck(entry.Row, entry.Col, value, memPtr);
                }
                else
                {
                    if (entry.IndexList.Count == this.numdim)
                    {
                        // set value for respective dims
                        // assume index lists are in correct dimension order
                        if (2 == this.numdim)
                        {
                            SetCheck(entry.Row, entry.Col, value, memPtr);
                        }
                        else
                        {
                            this.SetCheck(entry.IndexList, value, memPtr);
                        }
                    }
                    else
                    {
                        throw new ArgumentException(ArrayExceptStrings.arrayEntryMismatch);
                    }
                }
            }


            /// <summary>
            /// Sets values within the <see cref="Numerics.Array.StridedArray">array</see> specified by the input entries.
            /// </summary>
            /// <param name="entries">Element entries to set the value to.</param>
            protected unsafe void SetEntries(IEnumerable<IArrayEntry> entries, float value, float* memPtr)
            {
                if (this.isVector)
                {
                    foreach (IArrayEntry entry in entries)
                    {
                        SetCheck(entry.Row, entry.Col, value, memPtr);
                    }
                }
                else if (2 == this.numdim)
                {
                    foreach (IArrayEntry entry in entries)
                    {
                        SetCheck(entry.Row, entry.Col, value, memPtr);
                    }
                }
                else
                {
                    foreach (IArrayEntry entry in entries)
                    {
                        this.SetCheck(entry.IndexList, value, memPtr);
                    }
                }
            }
            #endregion
            #endregion

            #region Broadcasting onto this array

            protected void GetBroadcastSize(INumArray<float> otherArray, ref int resultSize0, ref int resultSize1)
            {
                // first check if dimensions are compatible with broadcasting
                int otherSize0 = otherArray.size0;
                int otherSize1 = otherArray.size1;
                
                {
                    int size1 = this.sizedim1;
                    // A size pair is compatible when the sizes are equal or either one is 1.
                    // Anything else throws before a result size is written.
                    if (size1 != otherSize1 && size1 != 1 && otherSize1 != 1)
                    {
                        throw new ArgumentException(ArrayExceptStrings.broadcastSize);
                    }
                    // If either size is 0, the result is 0 even when the other is larger, so no
                    // elements are produced.
                    if (size1 != 0 && otherSize1 != 0)
                    {
                        resultSize1 = Math.Max(size1, otherSize1);
                    }
                    else
                    {
                        resultSize1 = 0;
                    }
                }
                {
                    int size0 = this.sizedim0;

                    // If sizes do not match and one is not 1 (will be broadcast), throw error
                    if (size0 != otherSize0 && size0 != 1 && otherSize0 != 1)
                    {
                        throw new ArgumentException(ArrayExceptStrings.broadcastSize);
                    }
                    // After passing broadcastable test, if one side has zero size, will be broadcast to column of zeros.
                    // Note size cannot be negative since size() on Mat always returns >= 0
                    if (size0 != 0 && otherSize0 != 0)
                    {
                        resultSize0 = Math.Max(size0, otherSize0);
                    }
                    else
                    {
                        resultSize0 = 0;
                    }
                }
            }

            /// <summary>
            /// Perform array broadcasting for elementwise addition.
            /// </summary>
            /// <param name="otherArray">Array to broadcast to this array.</param>
            /// <param name="outputArray">Array to hold output.</param>
            /// <param name="resultSize0">0th dimension size of output.</param>
            /// <param name="resultSize1">1st dimension size of output.</param>
            protected unsafe void BroadcastAdd(float* thisMemPtr, StridedArray otherArray, float* otherMemPtr, StridedArray outputArray, float* outputMemPtr, int resultSize0, int resultSize1)
            {
                for (int i = 0; i < resultSize0; ++i)
                {
                    // A size-1 dimension is always read at index 0, which repeats that row or
                    // column across the result. This relies on GetBroadcastSize having produced
                    // resultSize0 and resultSize1.
                    int i0_this = (sizedim0 == 1) ? 0 : i;
                    int i0_other = (otherArray.sizedim0 == 1) ? 0 : i;
                    for (int j = 0; j < resultSize1; ++j)
                    {
                        int j0 = (sizedim1 == 1) ? 0 : j;
                        int j1 = (otherArray.sizedim1 == 1) ? 0 : j;
                        float valOther = otherArray.Get(i0_other, j1, otherMemPtr);
                        float valThis = Get(i0_this, j0, thisMemPtr);
                        outputArray.Set(i, j, valThis + valOther, outputMemPtr);
                    }
                }
            }

            /// <summary>
            /// Perform array broadcasting for elementwise subtraction.
            /// </summary>
            /// <param name="otherArray">Array to broadcast to this array.</param>
            /// <param name="outputArray">Array to hold output.</param>
            /// <param name="resultSize0">0th dimension size of output.</param>
            /// <param name="resultSize1">1st dimension size of output.</param>
            protected unsafe void BroadcastSubtract(float* thisMemPtr, StridedArray otherArray, float* otherMemPtr, StridedArray outputArray, float* outputMemPtr, int resultSize0, int resultSize1)
            {
                for (int i = 0; i < resultSize0; ++i)
                {
                    int i0_this = (sizedim0 == 1) ? 0 : i;
                    int i0_other = (otherArray.sizedim0 == 1) ? 0 : i;
                    for (int j = 0; j < resultSize1; ++j)
                    {
                        int j0 = (sizedim1 == 1) ? 0 : j;
                        int j1 = (otherArray.sizedim1 == 1) ? 0 : j;
                        float valOther = otherArray.Get(i0_other, j1, otherMemPtr);
                        float valThis = Get(i0_this, j0, thisMemPtr);
                        outputArray.Set(i, j, valThis - valOther, outputMemPtr);
                    }
                }
            }

            /// <summary>
            /// Perform array broadcasting for elementwise multiplication.
            /// </summary>
            /// <param name="otherArray">Array to broadcast to this array.</param>
            /// <param name="outputArray">Array to hold the output.</param>
            /// <param name="resultSize0">0th dimension size of output.</param>
            /// <param name="resultSize1">1st dimension size of output.</param>
            protected unsafe void BroadcastMultiply(float* thisMemPtr, StridedArray otherArray, float* otherMemPtr, StridedArray outputArray, float* outputMemPtr, int resultSize0, int resultSize1)
            {
                for (int i = 0; i < resultSize0; ++i)
                {
                    int i0_this = (sizedim0 == 1) ? 0 : i;
                    int i0_other = (otherArray.sizedim0 == 1) ? 0 : i;
                    for (int j = 0; j < resultSize1; ++j)
                    {
                        int j0 = (sizedim1 == 1) ? 0 : j;
                        int j1 = (otherArray.sizedim1 == 1) ? 0 : j;
                        float valOther = otherArray.Get(i0_other, j1, otherMemPtr);
                        float valThis = Get(i0_this, j0, thisMemPtr);
                        outputArray.Set(i, j, valThis * valOther, outputMemPtr);
                    }
                }
            }

            /// <summary>
            /// Perform array broadcasting for elementwise division.
            /// </summary>
            /// <param name="otherArray">Array to broadcast to this array.</param>
            /// <param name="outputArray">Array to hold the output.</param>
            /// <param name="resultSize0">0th dimension size of output.</param>
            /// <param name="resultSize1">1st dimension size of output.</param>
            protected unsafe void BroadcastDivide(float* thisMemPtr, StridedArray otherArray, float* otherMemPtr, StridedArray outputArray, float* outputMemPtr, int resultSize0, int resultSize1)
            {
                for (int i = 0; i < resultSize0; ++i)
                {
                    int i0_this = (sizedim0 == 1) ? 0 : i;
                    int i0_other = (otherArray.sizedim0 == 1) ? 0 : i;
                    for (int j = 0; j < resultSize1; ++j)
                    {
                        int j0 = (sizedim1 == 1) ? 0 : j;
                        int j1 = (otherArray.sizedim1 == 1) ? 0 : j;
                        float valOther = otherArray.Get(i0_other, j1, otherMemPtr);
                        float valThis = Get(i0_this, j0, thisMemPtr);
                        // Division by a zero element follows float rules and gives infinity or
                        // NaN, with no exception.
                        outputArray.Set(i, j, valThis / valOther, outputMemPtr);
                    }
                }
            }

            /// <summary>
            /// Returns broadcast size for general multidimensional arrays. Returns result with number
            /// of dimensions being the maximum number of dimensions of the two inputs. Also check
            /// whether output has zeros in input.
            /// </summary>
            /// <param name="thisSize">Current array size</param>
            /// <param name="otherArray">Other array to broadcast with this array</param>
            /// <param name="otherSize">Size of other array to broadcast with this array</param>
            /// <param name="outputHasZeroSize">Output true if zero size, false if non-zero size</param>
            /// <returns>Broadcast size array</returns>
            protected int[] GetBroadcastSizeMultid(int[] thisSize, StridedArray otherArray, int[] otherSize, ref bool outputHasZeroSize)
            {
                // Loop backwards though each dimension. If the dimension
                // exists in both "thisSize" and "otherSize", set the broadcast size to
                // be the max if they are the same size or if either is equal to 1.
                // When iterating through the last dimensions until one array
                // goes out of range, look at remaining dimensions in the array that
                // is not out of range and add to broadcast size.
                int otherArrayNumdim = otherArray.numdim;
                int resultDim = Math.Max(this.numdim, otherArrayNumdim);
                int[] broadcastSize = new int[resultDim];
                int i = thisSize.Length - 1;
                int j = otherSize.Length - 1;
                int k = resultDim - 1;
                outputHasZeroSize = false;
                for (; i >= 0; --i)
                {
                    // if either of the arrays is out of dimension exit this for loop
                    if (j < 0)
                    {
                        break;
                    }
                    int thisSizeEntry = thisSize[i];
                    int otherArraySizeEntry = otherSize[j];
                    // Sizes must be equal, or one of them must be 1. Example: 3 against 4 throws.
                    if ((thisSizeEntry != otherArraySizeEntry) && (thisSizeEntry != 1) && (otherArraySizeEntry != 1))
                    {
                        throw new ArgumentException(ArrayExceptStrings.broadcastSize);
                    }
                    // if broadcastable, remember sizes, which need to perform final broadcast only if both are nonzero
                    // (will be broadcast to zero if either is zero)
                    if (thisSizeEntry != 0 && otherArraySizeEntry != 0)
                    {
                        broadcastSize[k] = Math.Max(thisSizeEntry, otherArraySizeEntry);
                    }
                    else
                    {
                        broadcastSize[k] = 0;
                        outputHasZeroSize = true;
                    }
                    --j;
                    --k;
                }

                // Copy the remain trailing dimensions of this array into broadcast size if necessary.
                if (i >= 0)
                {
                    for (int h = i; h >= 0; --h)
                    {
                        broadcastSize[k] = thisSize[h];
                        --k;
                    }
                }
                // Copy the remain dimensions of other array into broadcast size if necessary.
                else if (j >= 0)
                {
                    // tmp + j lines up other's leading sizes with the remaining output slots at
                    // positions 0..k.
                    int tmp = k - j;
                    for (; j >= 0; --j)
                    {
                        broadcastSize[tmp + j] = otherSize[j];
                    }
                }
                return broadcastSize;
            }
            #endregion
            #region GetSlice

            /// <summary>
            /// Return a slice of the array
            /// </summary>
            /// <param name="slicedArray">Array receiving the slice.</param>
            /// <param name="firstRow">First row of the slice.</param>
            /// <param name="lastRow">Last row of the slice.</param>
            /// <param name="stepRow">Row step.</param>
            /// <param name="firstCol">First column of the slice.</param>
            /// <param name="lastCol">Last column of the slice.</param>
            /// <param name="stepCol">Column step.</param>
            protected void GetSlice(StridedArray slicedArray, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
            {
                // Note Matlab negative index - 'end-' so, if -1 specified, acts as 'end' or end-0
                //  if -2 specified, acts as ('end-1')
                int start0Pos = (firstRow >= 0) ? firstRow : this.sizedim0 + firstRow;
                int stop0Pos = (lastRow >= 0) ? lastRow : this.sizedim0 + lastRow;
                int start1Pos = (firstCol >= 0) ? firstCol : this.sizedim1 + firstCol;
                int stop1Pos = (lastCol >= 0) ? lastCol : this.sizedim1 + lastCol;

                AssertExtra.ExtendedAssert.IsInRange(start0Pos, stop0Pos, stepRow, "row index", this.sizedim0);
                AssertExtra.ExtendedAssert.IsInRange(start1Pos, stop1Pos, stepCol, "column index", this.sizedim1);

                // just set array directly
                int size0 = (stop0Pos - start0Pos) / stepRow + 1;
                int size1 = (stop1Pos - start1Pos) / stepCol + 1;

                slicedArray.sizedim0 = size0;
                slicedArray.sizedim1 = size1;
                slicedArray.len = ((long)size1 * (long)size0);
                slicedArray.numdim = this.numdim;
                // A one-row or one-column slice is marked as a vector. The zero-size branch below
                // is reached only when neither size is 1.
                if ((size0 == 1 || size1 == 1))
                {
                    slicedArray.isVector = true;
                }
                else if ((size0 == 0 || size1 == 0))
                {
                    slicedArray.numdim = 0;
                }
            
                // The strides and steps are both multiplied by the slice step, so later slices of
                // this slice compose correctly. Example: stride1 = 1 with step 2 gives 2.
                slicedArray.stride0 = this.stride0 * stepRow;
                slicedArray.stride1 = this.stride1 * stepCol;
                slicedArray.step0 = this.step0 * stepRow;
                slicedArray.step1 = this.step1 * stepCol;
                // minidx counts positions in the storage's own index space, so the start is scaled
                // by this array's step before adding its minidx. Example: step0 = 2, start 3,
                // minidx0 = 1 gives 7.
                slicedArray.minidx0 = this.step0 * start0Pos + this.minidx0;
                int minidx1 = this.step1 * start1Pos + this.minidx1;
                slicedArray.minidx1 = minidx1;
                // The slice offset is rebuilt from minidx values rather than added to this.offset,
                // so it relies on stride/step being the per-index stride of the underlying
                // storage. Example: stride0 = 10, step0 = 2 gives 5 per minidx unit; minidx0 = 4
                // contributes 20.
                slicedArray.offset = (stride0 / step0) * slicedArray.minidx0 + (stride1 / step1) * minidx1;
            }

            /// <summary>
            /// Return a slice of the array with step 1 in both dimensions.
            /// </summary>
            /// <param name="slicedArray">Array receiving the slice.</param>
            /// <param name="firstRow">First row of the slice.</param>
            /// <param name="lastRow">Last row of the slice.</param>
            /// <param name="firstCol">First column of the slice.</param>
            /// <param name="lastCol">Last column of the slice.</param>
            internal void GetSlice(StridedArray slicedArray, int firstRow, int lastRow, int firstCol, int lastCol)
            {
                GetSlice(slicedArray, firstRow, lastRow, 1, firstCol, lastCol, 1);
            }

            /// <summary>
            /// Returns a slice of the array as a one dimensional vector.
            /// </summary>
            /// <param name="slicedArray">Array receiving the slice.</param>
            /// <param name="firstIndex">First index of the slice.</param>
            /// <param name="lastIndex">Last index of the slice.</param>
            /// <param name="step">Step between indices.</param>
            protected void GetSlice(StridedArray slicedArray, int firstIndex, int lastIndex, int step)
            {
                int i_start, i_end;
                // Note Matlab negative index - 'end-' so, if -1 specified, acts as 'end' or end-0
                //  if -2 specified, acts as ('end-1')
                i_start = (firstIndex >= 0) ? firstIndex : ((int)this.len + firstIndex);
                i_end = (lastIndex >= 0) ? lastIndex : ((int)this.len + lastIndex);
                AssertExtra.ExtendedAssert.IsInRange(i_start, i_end, step, "index", len);
                // The length uses inclusive bounds. Example: indices 1..9 with step 4 gives (9 -
                // 1) / 4 + 1 = 3 elements.
                int slicedArrLen = (i_end - i_start) / step + 1;
                slicedArray.len = slicedArrLen;
                slicedArray.numdim = this.numdim;
                slicedArray.isVector = true;
                // A row vector (one row) keeps row 0 and slices along the columns; any other shape
                // slices along the rows.
                if (sizedim0 == 1)
                {
                    // if row, row is the vector dimension
                    slicedArray.sizedim0 = 1;
                    slicedArray.sizedim1 = slicedArrLen;
                    slicedArray.stride0 = this.stride0;
                    slicedArray.stride1 = this.stride1 * step;
                    slicedArray.step0 = this.step0;
                    slicedArray.step1 = this.step1 * step;
                    slicedArray.minidx0 = this.minidx0;
                    int minidx1 = this.step1 * i_start + this.minidx1;
                    slicedArray.minidx1 = minidx1;
                    slicedArray.offset = (stride0 / step0) * slicedArray.minidx0 + (stride1 / step1) * minidx1;
                }
                else
                {
                    // otherwise, column is the vector dimension
                    slicedArray.sizedim0 = slicedArrLen;
                    slicedArray.sizedim1 = 1;
                    slicedArray.stride0 = this.stride0 * step;
                    slicedArray.stride1 = this.stride1;
                    slicedArray.step0 = this.step0 * step;
                    slicedArray.step1 = this.step1;
                    slicedArray.minidx0 = this.step0 * i_start + this.minidx0;
                    int minidx1 = this.minidx1;
                    slicedArray.minidx1 = minidx1;
                    slicedArray.offset = (stride0 / step0) * slicedArray.minidx0 + (stride1 / step1) * minidx1;
                }
            }

            /// <summary>
            /// Returns a slice of the array with step 1 as a one dimensional vector.
            /// </summary>
            /// <param name="slicedArray">Array receiving the slice.</param>
            /// <param name="firstIndex">First index of the slice.</param>
            /// <param name="lastIndex">Last index of the slice.</param>
            protected void GetSlice(StridedArray slicedArray, int firstIndex, int lastIndex)
            {
                GetSlice(slicedArray, firstIndex, lastIndex, 1);
            }

            /// <summary>
            /// Gets the state from the slices - whether the slice is shallow or deep, and whether it
            /// contains new axis.
            /// </summary>
            /// <param name="slices">List of slices to check</param>
            /// <param name="shallow">Whether getting shallow slice</param>
            /// <param name="hasNewAxis">Returns whether it contains a new axis</param>
            /// <param name="containsEnumer">Returns whether the slice contains an enumeration</param>
            protected void GetSliceState(IList<ISlice> slices, bool shallow, ref bool containsEnumer,
                ref bool hasNewAxis)
            {
                containsEnumer = false;
                hasNewAxis = false;
                foreach (ISlice slice in slices)
                {
                    if (slice.Indices != null)
                    {
                        // A list of indices cannot be expressed as a single stride, so only a deep
                        // slice can hold it.
                        if (shallow)
                        {
                            throw new ArgumentException("Cannot create a shallow slice if specifying a list of indices: call GetSliceDeep instead.");
                        }
                        containsEnumer = true;
                    }
                    else if (slice.IsNewAxis)
                    {
                        hasNewAxis = true;
                    }
                }
                // Lists of indices and new axes cannot be combined in one slice request.
                if (hasNewAxis && containsEnumer)
                {
                    throw new ArgumentException("Cannot specify a list of indices and a new axis.");
                }
            }

            protected void GetSliceNewAxis(StridedArray slicedArray, IList<ISlice> slices)
            {
                IList<ISlice> slicesNoNewAxis = new List<ISlice>();
                List<int> newAxisLocs = new List<int>();
                // find slices without new axes
                for (int i = 0; i < slices.Count; i++)
                {
                    ISlice tempSlice = slices[i];
                    // add to new axis list
                    if (tempSlice.IsNewAxis)
                    {
                        newAxisLocs.Add(i);
                        continue;
                    }
                    else
                    {
                        slicesNoNewAxis.Add(tempSlice);
                    }
                }
                // Every slice that is not a new axis must map to exactly one existing dimension.
                if (slicesNoNewAxis.Count != this.numdim)
                {
                    throw new ArgumentException("Invalid number of slice objects.");
                }
                // get slices without new axes
                StridedArray slicedArrayNoNewAxis = new StridedArray();
                GetSlice(slicedArrayNoNewAxis, slicesNoNewAxis);

                // number of dims of sliced array with new axis is number of dims + number of new axis dims
                int slicedNumdim = newAxisLocs.Count + slicedArrayNoNewAxis.numdim;

                // don't know how to create a <2d matrix with >0 dims, for now don't use md
                if (slicedNumdim > 2)
                {
                    slicedArray.numdim = slicedNumdim;
                    int[] slicedSizes = new int[slicedNumdim];
                    long[] slicedStrides = new long[slicedNumdim];
                    int[] slicedSteps = new int[slicedNumdim];
                    int[] slicedMinIdxs = new int[slicedNumdim];
                    // initialize sizing info for sliced array with new axis
                    int[] sizesNonNewAxis;
                    long[] stridesNonNewAxis;
                    int[] stepsNonNewAxis;
                    int[] minIdxsNonNewAxis;

                    // A 2D intermediate result holds its layout only in the scalar fields, so it
                    // is copied into arrays for the merge loop.
                    if (2 == slicedArrayNoNewAxis.numdim)
                    {
                        sizesNonNewAxis = new int[] { slicedArrayNoNewAxis.sizedim0, slicedArrayNoNewAxis.sizedim1 };
                        stridesNonNewAxis = new long[] { slicedArrayNoNewAxis.stride0, slicedArrayNoNewAxis.stride1 };
                        stepsNonNewAxis = new int[] { slicedArrayNoNewAxis.step0, slicedArrayNoNewAxis.step1 };
                        minIdxsNonNewAxis = new int[] { slicedArrayNoNewAxis.minidx0, slicedArrayNoNewAxis.minidx1 };
                    }
                    else
                    {
                        MultiDimIndex slicedMdiNoNewAxis = slicedArrayNoNewAxis.MultiDimData;
                        sizesNonNewAxis = slicedMdiNoNewAxis.sizes;
                        stridesNonNewAxis = slicedMdiNoNewAxis.strides;
                        stepsNonNewAxis = slicedMdiNoNewAxis.steps;
                        minIdxsNonNewAxis = slicedMdiNoNewAxis.minidxs;
                    }

                    // initialize sizes, strides etc. based on sizes from sliced NON new axis and new axis locations

                    // newAxisLoc is try new axis location
                    // newAxisLocCurr is index to start out checking new axes
                    int newAxisLoc = newAxisLocs[0];
                    int newAxisLocCurr = 1;
                    int j = newAxisLocs.Count - 1;

                    // oldDim is index to original dimensions (not including new axes), used
                    // to get correct initialization for non-new axis dims of an array
                    int oldDim = 0;

                    // newDim is index of dimension to initialize with; iterates through new dimensionality
                    for (int newDim = 0; newDim < slicedNumdim; newDim++)
                    {
                        // A new axis gets size 1, stride 1 and minidx 0. With size 1, only index 0
                        // is valid, so the stride never moves the address.
                        if (newDim == newAxisLoc)
                        {
                            // initialize new axis with 1
                            slicedSizes[newDim] = 1;
                            slicedStrides[newDim] = 1;
                            slicedSteps[newDim] = 1;
                            slicedMinIdxs[newDim] = 0;

                            // move on to the next new axis location
                            if (newAxisLocCurr <= j)
                            {
                                int i = newAxisLocCurr;
                                newAxisLocCurr++;
                                newAxisLoc = newAxisLocs[i];
                            }
                        }
                        else
                        {
                            // initialize other dimensions with old sizes, accounting
                            // for new axis dimensions
                            slicedSizes[newDim] = sizesNonNewAxis[oldDim];
                            slicedStrides[newDim] = stridesNonNewAxis[oldDim];
                            slicedSteps[newDim] = stepsNonNewAxis[oldDim];
                            slicedMinIdxs[newDim] = minIdxsNonNewAxis[oldDim];
                            oldDim++;
                        }
                    }

                    // create multidim index from these components
                    slicedArray.MultiDimData = new MultiDimIndex(slicedSizes, slicedStrides, slicedSteps, slicedMinIdxs, false);

                    // initialize sliced array with new axis with remaining fields from array sliced without new axis
                    slicedArray.offset = slicedArrayNoNewAxis.offset;
                    slicedArray.len = slicedArrayNoNewAxis.len;
                    slicedArray.numdim = slicedNumdim;
                    slicedArray.sizedim0 = slicedSizes[0];
                    slicedArray.sizedim1 = slicedSizes[1];
                    slicedArray.stride0 = slicedStrides[0];
                    slicedArray.stride1 = slicedStrides[1];
                    slicedArray.step0 = slicedSteps[0];
                    slicedArray.step1 = slicedSteps[1];
                    slicedArray.minidx0 = slicedMinIdxs[0];
                    slicedArray.minidx1 = slicedMinIdxs[1];
                }
                // for <2dim arrays (i.e. vector), just create shallow copy of data with new axis
                else
                {
                    // A new axis in front of a vector makes it a column-style layout by swapping
                    // the dimensions. Otherwise, the vector layout is copied as is.
                    if (newAxisLocs[0] == 0)
                    {
                        // transpose vector into new axis vector
                        slicedArrayNoNewAxis.Transpose(slicedArray);
                    }
                    else
                    {
                        // copy data from vector into new axis 'vector' (really a matrix)
                        slicedArrayNoNewAxis.CopyShallow(slicedArray);
                    }
                    slicedArray.numdim = slicedNumdim;
                    slicedArray.isVector = true;

                }
            }

            protected unsafe void FillArray(List<IList<int>> indices, long[] strides, float*srcMemPtr, float* destMemPtr)
            {
                int[] indSlice = new int[this.numdim];
                // The walk starts from the first index of dimension 0. indices must be non-empty
                // in every dimension.
                EnumerateIndex(0, indices[0][0], indices, strides, srcMemPtr, ref destMemPtr, indSlice);
            }
            #endregion

#pragma warning disable 0618

            #region SetSlice

            protected unsafe void SetSliceFast(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, float* thisMemPtr, StridedArray arrayToCopy, float* arrayToCopyMemPtr)
            {
                // Note Matlab negative index - 'end-' so, if -1 specified, acts as 'end' or end-0
                //  if -2 specified, acts as ('end-1')
                int start0Pos = (firstRow >= 0) ? firstRow : this.sizedim0 + firstRow;
                int stop0Pos = (lastRow >= 0) ? lastRow : this.sizedim0 + lastRow;
                int start1Pos = (firstCol >= 0) ? firstCol : this.sizedim1 + firstCol;
                int stop1Pos = (lastCol >= 0) ? lastCol : this.sizedim1 + lastCol;
                AssertExtra.ExtendedAssert.IsInRange(start0Pos, stop0Pos, stepRow, "row index", this.sizedim0);
                AssertExtra.ExtendedAssert.IsInRange(start1Pos, stop1Pos, stepCol, "column index", this.sizedim1);

                // just set array directly
                int size0 = (stop0Pos - start0Pos) / stepRow + 1;
                int size1 = (stop1Pos - start1Pos) / stepCol + 1;
                // The source must match the slice shape exactly; there is no broadcasting here.
                if (arrayToCopy.sizedim0 != size0)
                {
                    throw new System.ArgumentException(ArrayExceptStrings.rowSizeMismatch);
                }
                else if (arrayToCopy.sizedim1 != size1)
                {
                    throw new System.ArgumentException(ArrayExceptStrings.colSizeMismatch);
                }

                int row0 = start0Pos;
                for (int i = 0; i < size0; ++i)
                {
                    int col0 = start1Pos;
                    for (int j = 0; j < size1; ++j)
                    {
                            // Each element is read and written one at a time through Get and Set.
                            // This allows for the target slice and the source having different
                            // strides.
                            this.Set(row0, col0, arrayToCopy.Get(i, j, arrayToCopyMemPtr), thisMemPtr);
                        col0 += stepCol;
                    }
                    row0 += stepRow;
                }
            }

            protected unsafe void SetSliceFast(int first, int last, int step, float* thisMemPtr, StridedArray arrayToCopy, float *arrayToCopyMemPtr)
            {
                // Note Matlab negative index - 'end-' so, if -1 specified, acts as 'end' or end-0
                //  if -2 specified, acts as ('end-1')
                long len = this.len;
                int start = (first >= 0) ? first : ((int)len + first);
                int stop = (last >= 0) ? last : ((int)len + last);
                AssertExtra.ExtendedAssert.IsInRange(start, stop, step, "index", len);
                int size = (stop - start) / step + 1;
                // The source length must equal the number of indices the slice selects.
                if (arrayToCopy.len != size)
                {
                    throw new System.ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
                }

                int index = start;
                for (int i = 0; i < size; ++i)
                {
                    this.Set(index, arrayToCopy.Get(i, arrayToCopyMemPtr), thisMemPtr);
                    index += step;
                } 

            }

            protected unsafe void SetSliceSlow(int first, int last, int step, float* thisMemPtr, IArray<float> arrayToCopy)
            {
                // Note Matlab negative index - 'end-' so, if -1 specified, acts as 'end' or end-0
                //  if -2 specified, acts as ('end-1')
                long len = this.len;
                int start = (first >= 0) ? first : ((int)len + first);
                int stop = (last >= 0) ? last : ((int)len + last);
                AssertExtra.ExtendedAssert.IsInRange(start, stop, step, "index", len);
                int size = (stop - start) / step + 1;
                // Only the element count is compared, so any source shape with the right count is
                // accepted.
                if (arrayToCopy.NumElements != size)
                {
                    throw new System.ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
                }

                int index = start;
                for (int i = 0; i < size; ++i)
                {
                    this.Set(index, arrayToCopy[i], thisMemPtr);
                    index += step;
                }
            }

            protected unsafe void SetSliceSlow(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, float* thisMemPtr, IArray<float> arrayToCopy)
            {
                // Note Matlab negative index - 'end-' so, if -1 specified, acts as 'end' or end-0
                //  if -2 specified, acts as ('end-1')
                int start0Pos = (firstRow >= 0) ? firstRow : this.sizedim0 + firstRow;
                int stop0Pos = (lastRow >= 0) ? lastRow : this.sizedim0 + lastRow;
                int start1Pos = (firstCol >= 0) ? firstCol : this.sizedim1 + firstCol;
                int stop1Pos = (lastCol >= 0) ? lastCol : this.sizedim1 + lastCol;
                AssertExtra.ExtendedAssert.IsInRange(start0Pos, stop0Pos, stepRow, "row index", this.sizedim0);
                AssertExtra.ExtendedAssert.IsInRange(start1Pos, stop1Pos, stepCol, "column index", this.sizedim1);

                // just set array directly
                int size0 = (stop0Pos - start0Pos) / stepRow + 1;
                int size1 = (stop1Pos - start1Pos) / stepCol + 1;
                if ((arrayToCopy.size0 == size0) && (arrayToCopy.size1 == size1))
                {
                    int row0 = start0Pos;
                    for (int i = 0; i < size0; ++i)
                    {
                        int col0 = start1Pos;
                        for (int j = 0; j < size1; ++j)
                        {
                            this.Set(row0, col0, arrayToCopy[i, j], thisMemPtr);
                            col0 += stepCol;
                        }
                        row0 += stepRow;
                    }
                }
                else
                {
                    throw new System.ArgumentException(ArrayExceptStrings.arrayMismatch);
                }
            }

            protected unsafe void SetSliceValue(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, float* thisMemPtr, float value)
            {
                // Note Matlab negative index - 'end-' so, if -1 specified, acts as 'end' or end-0
                //  if -2 specified, acts as ('end-1')
                int start0Pos = firstRow >= 0 ? firstRow : sizedim0 + firstRow;
                int stop0Pos = lastRow >= 0 ? lastRow : sizedim0 + lastRow;
                int start1Pos = firstCol >= 0 ? firstCol : sizedim1 + firstCol;
                int stop1Pos = lastCol >= 0 ? lastCol : sizedim1 + lastCol;
                AssertExtra.ExtendedAssert.IsInRange(start0Pos, stop0Pos, stepRow, "row index", sizedim0);
                AssertExtra.ExtendedAssert.IsInRange(start1Pos, stop1Pos, stepCol, "column index", sizedim1);

                // just set array directly
                int size0 = (stop0Pos - start0Pos) / stepRow + 1;
                int size1 = (stop1Pos - start1Pos) / stepCol + 1;

                {
                    int i0 = start0Pos;
                    // The loop counts down the number of elements while the index moves by step,
                    // which keeps the positions inclusive of the stop.
                    for (int i = size0; i != 0; --i)
                    {
                        int i1 = start1Pos;
                        for (int j = size1; j != 0; --j)
                        {
                            this.Set(i0, i1, value, thisMemPtr);
                            i1 += stepCol;
                        }
                        i0 += stepRow;
                    }
                }
            }
        
        /// <summary>
        /// Set a value into this <see cref="Numerics.Array.StridedArray">array</see> at the
        /// intersection list <paramref name="indices"/>.
        /// </summary>
        /// <param name="indices">Slice indices for the intersecting dimensions of the <see cref="Numerics.Array.StridedArray">array</see>.</param>
        /// <param name="value">Value to set.</param>
        /// <param name="strides">Strides of singular dimensions in the destination <see cref="Numerics.Array.StridedArray">array</see>.
        /// This is used to speed up calculations, and does not affect the sliced indices since
        /// slices for these dimensions are singular.</param>
        protected unsafe void FillSliceWithValue(List<IList<int>> indices, long[] strides, float value, float* destMemPtr)
        {
            int[] indSlice = new int[this.numdim];
            // indSlice holds the per-dimension position during the recursive walk, one entry per
            // dimension.
            EnumerateToSetValue(0, indices[0][0], indices, strides, value, destMemPtr, indSlice);
        }

        /// <summary>
        /// Set input into this <see cref="Numerics.Array.StridedArray">array</see> from the
        /// intersection list <paramref name="indices"/>.
        /// </summary>
        /// <param name="indices">Slice indices for the intersecting dimensions of the <see cref="Numerics.Array.StridedArray">array</see>.</param>
        /// <param name="arrayToCopy">Array to set.</param>
        /// <param name="strides">Strides of singular dimensions in the destination <see cref="Numerics.Array.StridedArray">array</see>.
        /// This is used to speed up calculations, and does not affect the sliced indices since
        /// slices for these dimensions are singular.</param>
        protected unsafe void FillSliceFromArray(List<IList<int>> indices, long[] strides, IArray<float> arrayToCopy, float* destMemPtr)
        {
            int numDim = this.numdim;
            int[] indSlice = new int[numDim];
            int[] indArr = new int[numDim];
            EnumerateToSetSlice(0, indices[0][0], indices, strides, arrayToCopy, destMemPtr, indSlice, indArr);
        }

        /// <summary>
        /// Set input into this <see cref="Numerics.Array.StridedArray">array</see> from the
        /// intersection list <paramref name="indices"/>.
        /// </summary>
        /// <param name="indices">Slice indices for the intersecting dimensions of the <see cref="Numerics.Array.StridedArray">array</see>.</param>
        /// <param name="arrayToCopy">Array to set.</param>
        /// <param name="strides">Strides of singular dimensions in the destination <see cref="Numerics.Array.StridedArray">array</see>.
        /// This is used to speed up calculations, and does not affect the sliced indices since
        /// slices for these dimensions are singular.</param>
        protected unsafe void FillSliceFromArray(List<IList<int>> indices, long[] strides, StridedArray arrayToCopy, float* arrMemPtr, float* destMemPtr)
        {
            int numDim = this.numdim;
            int[] indSlice = new int[numDim];
            int[] indArr = new int[numDim];
            EnumerateToSetSlice(0, indices[0][0], indices, strides, arrayToCopy, arrMemPtr, destMemPtr, indSlice, indArr);
        }
            #endregion

// pop the disable
#pragma warning restore 0618

            #region Diagonal Related

            /// <summary>
            /// Get the minimum of row and column dimension size
            /// </summary>
            protected int MinDim()
            {
                int size0 = this.sizedim0;
                int size1 = this.sizedim1;
                return size0 < size1 ? size0: size1;
            }

            /// <summary>
            /// Checks if this array is a 2D matrix and whether input is vector
            /// whose length is of minimum (row dim length, col dim length).
            /// </summary>
            /// <param name="mindim">Minimum of row and column dimension size.</param>
            /// <param name="isVector">Whether the input is a vector.</param>
            /// <param name="diagonalLength">Length of the input.</param>
            protected void CheckDiagonal(int mindim, bool isVector, long diagonalLength)
            {
                if (this.numdim > 2)
                {
                    throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
                }

                if (!isVector)
                {
                    throw new ArgumentException(ArrayExceptStrings.inputArray1D);
                }

                // The input length must equal the shorter of the row count and the column count.
                if (diagonalLength != mindim)
                {
                    throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);
                }
            }
            #endregion

            /// <summary>
            /// Set this <see cref="Numerics.Array.StridedArray">array</see> from input <paramref name="inputArray"/>.
            /// </summary>
            /// <param name="inputArray">Array to set this <see cref="Numerics.Array.StridedArray">array</see> from.</param>
            /// <param name="sizes">Sizes for multi-dimensional index.</param>
            /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
            protected unsafe bool SetFromArray(float* thisMemPtr, IArrayBase inputArray, IList<int> sizes)
            {
                bool success = false;

                // The setters are tried in order and the first one that accepts the input wins.
                // Reordering them changes which conversion applies.
                if (this.SetFromFloatArray(thisMemPtr, inputArray, sizes))
                {
                    success = true;
                }
                else if (this.SetFromDoubleArray(thisMemPtr, inputArray, sizes))
                {
                    success = true;
                }
                else if (this.SetFromIntArray(thisMemPtr, inputArray, sizes))
                {
                    success = true;
                }
                else if (this.SetFromLongArray(thisMemPtr, inputArray, sizes))
                {
                    success = true;
                }
                else if (this.SetFromBoolArray(thisMemPtr, inputArray, sizes))
                {
                    success = true;
                }
                else if (this.SetFromObjectArray(thisMemPtr, inputArray, sizes))
                {
                    success = true;
                }
                return success;
            }

            /// <summary>
            /// Set this <see cref="Numerics.Array.StridedArray">array</see> from input <paramref name="inputArray"/>.
            /// </summary>
            /// <param name="inputArray">Array to set this <see cref="Numerics.Array.StridedArray">array</see> from.</param>
            /// <param name="numRows">Number of rows in this <see cref="Numerics.Array.StridedArray">array</see>.</param>
            /// <param name="numCols">Number of columns in this <see cref="Numerics.Array.StridedArray">array</see>.</param>
            /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
            protected unsafe bool SetFromArray(float* thisMemPtr, IArrayBase inputArray, int numRows, int numCols)
            {
                bool success = false;

                // set special handling for IArray
                IArray<float> iArr = inputArray as IArray<float>;
                // An input of the same element type takes a direct path before any conversion is
                // tried.
                if (null != iArr)
                {
                    this.SetArrayValsSameType(thisMemPtr, iArr, numRows, numCols);
                    return true;
                }

                if (this.SetFromDoubleArray(thisMemPtr, inputArray, numRows, numCols))
                {
                    success = true;
                }
                else if (this.SetFromIntArray(thisMemPtr, inputArray, numRows, numCols))
                {
                    success = true;
                }
                else if (this.SetFromLongArray(thisMemPtr, inputArray, numRows, numCols))
                {
                    success = true;
                }
                else if (this.SetFromShortArray(thisMemPtr, inputArray, numRows, numCols))
                {
                    success = true;
                }
                else if (this.SetFromBoolArray(thisMemPtr, inputArray, numRows, numCols))
                {
                    success = true;
                }
                else if (this.SetFromObjectArray(thisMemPtr, inputArray, numRows, numCols))
                {
                    success = true;
                }
                return success;
            }

            private unsafe void GetStartStopStepFromSlice(ISlice slice, int* start, int* stop, int* step)
            {
                // For a vector, the slice bounds are resolved against the total element count.
                int numIndices = (int)this.len;
                if (slice != null)
                {
                    *start = slice.Start(numIndices);
                    *stop = slice.Stop(numIndices);
                    *step = slice.Step();
                }
                else
                {
                    // copy the entire vector
                    *start = 0;
                    *stop = numIndices - 1;
                    *step = 1;
                }


            }

            private unsafe void GetStartStopStepFromSlice(ISlice rowSlice, ISlice colSlice, int* rowStart, int* rowStop, int* rowStep, int* colStart, int* colStop, int* colStep)
            {
                // A null slice selects the whole dimension, from 0 to size - 1 with step 1.
                if (rowSlice != null)
                {
                    *rowStart = rowSlice.Start(this.sizedim0);
                    *rowStop = rowSlice.Stop(this.sizedim0);
                    *rowStep = rowSlice.Step();
                }
                else
                {
                    *rowStart = 0;
                    *rowStop = this.sizedim0 - 1;
                    *rowStep = 1;

                }
                if (colSlice != null)
                {
                    *colStart = colSlice.Start(this.sizedim1);
                    *colStop = colSlice.Stop(this.sizedim1);
                    *colStep = colSlice.Step();
                }
                else
                {
                    *colStart = 0;
                    *colStop = this.sizedim1 - 1;
                    *colStep = 1;

                }
            }

            /// <summary>
            /// To check if this array is a square matrix
            /// </summary>      
            /// <returns>
            /// true if this array is a square matrix, false otherwise
            /// </returns>
            internal bool IsSquare()
            {
                return (this.sizedim0 == this.sizedim1);
            }
        
        #region Common Constructor Functions

        /// <summary>
        /// Checks for update indices function to have range check for indices for first array,slice index that is fixed
        /// indicates the destination
        /// </summary>
        /// <param name="firstRow">First row index.</param>
        /// <param name="lastRow">Last row index.</param>
        /// <param name="firstCol">First column index.</param>
        /// <param name="lastCol">Last column index.</param>
        protected void CheckUpdateIndices(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            int size1 = this.sizedim0;
            // A zero-size dimension is rejected before the range checks.
            if (size1 != 0)
            {
                int size2 = this.sizedim1;
                if (size2 != 0)
                {

                    // Negative starts are rejected here, unlike GetSlice, which resolves them from
                    // the end. lastRow equal to the size is still allowed.
                    if (firstRow >= 0 && firstCol >= 0)
                    {
                        if (lastRow > size1)
                        {
                            throw new ArgumentException(ArrayExceptStrings.tooSmallRows);
                        }
                        else if (lastCol > size2)
                        {
                            throw new ArgumentException(ArrayExceptStrings.tooSmallCols);
                        }
                    }

                    else
                    {
                        throw new ArgumentException(ArrayExceptStrings.startNeg);
                    }
                }
                else
                {
                    throw new ArgumentException(ArrayExceptStrings.zeroSize);
                }
            }
            else
            {
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
            }

        }

        /// <summary>
        /// Get broadcast size for other size using specified array to determine this
        /// array has enough size to broadcast to other array.
        /// </summary>
        /// <param name="copyArray">array to compare size against; for copy array must be this smaller or same size</param>
        /// <param name="copySizes">size for other array to compare size against</param>
        /// <param name="thisSizes">this array sizes</param>
        /// <returns>Broadcast size array</returns>
        protected int[] GetBroadcastSizeForSlicing(StridedArray copyArray, int[] copySizes, int[] thisSizes)
        {
            // Set true only if all trailing sizes are broadcastable
            int i = thisSizes.Length - 1;
            int j = copySizes.Length - 1;
            int k = this.numdim - 1;
            int[] broadcastSize = new int[this.numdim];
            bool broadcast = true;
            for (; i >= 0; --i)
            {
                // check if array goes out of range
                if (j < 0)
                {
                    break;
                }

                // check if array sizes are non-broadcastable
                int thisArraySizeEntry = thisSizes[i];
                int otherArraySizeEntry = copySizes[j];
                // When copying into this array, only the source may broadcast (size 1). The
                // destination sizes are never widened.
                if ((thisArraySizeEntry != otherArraySizeEntry) && (otherArraySizeEntry != 1))
                {
                    broadcast = false;
                    break;
                }
                broadcastSize[k] = thisArraySizeEntry;
                --j;
                --k;
            }

            // check if other array is out of range and that all dims of other array with are 1
            if (j >= 0)
            {
                int tempIndex = copySizes[j];
                --j;
                if (tempIndex != 1)
                {
                    throw new ArgumentException(ArrayExceptStrings.broadcastSize);
                }

                // make sure rest of dims are all 1;
                for (; j >= 0; --j)
                {
                    tempIndex = copySizes[j];
                    if (tempIndex != 1)
                    {
                        throw new ArgumentException(ArrayExceptStrings.broadcastSize);
                    }
                }
            }
            else if (!broadcast)
            {
                // other length is longer but not leading dims are not broadcastable
                throw new ArgumentException(ArrayExceptStrings.broadcastSize);
            }

            // Copy the remain dimensions of this array into broadcast size if necessary.
            if (i >= 0)
            {
                for (int l = i; l >= 0; --l)
                {
                    broadcastSize[k] = thisSizes[l];
                    --k;
                }
            }
            return broadcastSize;
        }

        /// <summary>
        /// Get broadcast size for slicing function where 2 arrays are filled on same index, replacing scalars.
        /// This function is for two dim case only, so i don't have to deal with multidim 0 case
        /// </summary>
        /// <param name="otherSize0">other array row size</param>
        /// <param name="otherSize1">other array size column size</param>
        /// <param name="resultSize0">calculated row size</param>
        /// <param name="resultSize1">calculated column size</param>
        protected void GetBroadcastSizeForSlicing(int otherSize0, int otherSize1, ref int resultSize0, ref int resultSize1)
        {
            // check if sizes don't match AND they are not broadcastable
            int thisSize0 = this.sizedim0;
            // Each source dimension must match this array or be 1. The result always takes this
            // array's size.
            if (((thisSize0 != otherSize0) && (otherSize0 != 1)) || ((this.sizedim1 != otherSize1) && (otherSize1 != 1)))
            {
                throw new ArgumentException(ArrayExceptStrings.broadcastSize);
            }
            resultSize0 = thisSize0;
            resultSize1 = this.sizedim1;
        }


        /// <summary>
        /// Check row sizes for arrays to make sure they are same.
        /// Rows = 0 dimension, cols = 1 dim
        /// </summary>
        protected void CheckColSize2D(IList<int> rows, int arraySize0, int arraySize1)
        {
            if (this.sizedim0 != arraySize0)
            {
                throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
            }

            if (rows.Count != arraySize1)
            {
                throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
            }
        }

        /// <summary>
        /// Check col sizes for arrays to make sure they are same.
        /// Rows = 0 dimension, cols = 1 dim
        /// </summary>
        protected void CheckRowSize2D(IList<int> rows, int arraySize0, int arraySize1)
        {
            if (this.sizedim1 != arraySize1)
            {
                throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
            }

            if (rows.Count != arraySize0)
            {
                throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
            }
        }

        #endregion
        }
    }
}
