/*
 * Describes a strided view over double memory and derives new views from it. The view records the
 * extents, strides, steps, start indices and offset. The element memory is never held here: every
 * routine that reads or writes elements takes raw double pointers from its caller. The first two
 * dimensions are always mirrored in plain fields so that two-dimensional work avoids the
 * per-dimension arrays in MultiDim, which carry the layout when there are more or fewer than two
 * dimensions. SizeInit1D, SizeInit2D and SizeInitND lay out a fresh array. Slicing, transposing,
 * squeezing and shallow copying write a derived descriptor into another instance that still
 * addresses the same memory. The broadcast, slice-assignment and entry helpers check shapes first
 * and then loop over elements through Get and Set.
 */
namespace Numerics.Array
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Security.Permissions;
    using System.Text;

    [Serializable()]
    internal partial class MultiDimArray : ISerializable
    {
        #region Private Member Fields; explicit so easier HW
        /// <summary>
        /// Extents of dimensions 0 and 1. They are kept for every array, including N-d ones, so
        /// that the two-dimensional paths (GetIndex, slicing, broadcasting) never have to touch
        /// MultiDim.
        /// </summary>
        internal
        int sizedim0;
        internal int sizedim1;
        /// <summary>
        /// Distance in elements between neighbouring indices of a dimension; GetIndex multiplies
        /// each index by it. After GetSlice it equals the original stride times the slice step, so
        /// a step-3 row slice of a 10-column array has stride0 30.
        /// </summary>
        internal long stride0;
        internal long stride1;
        /// <summary>
        /// Cumulative slicing step, 1 for a fresh array. Because GetSlice multiplies stride and
        /// step by the same factor, stride0 / step0 always gives back the unsliced stride, and that
        /// quotient is what the offset is rebuilt from.
        /// </summary>
        internal int step0;
        internal int step1;

        // the first subscripting index (0-based)
        internal int minidx0;
        /// <summary>
        /// Both minimum indices are counted in units of the unsliced layout. GetSlice computes
        /// offset as stride / step * minidx, so these values must stay consistent with the strides
        /// and steps or later slices land on the wrong memory.
        /// </summary>
        internal int minidx1;

        /// <summary>
        /// Added to every position computed by GetIndex and GetIndexMultiDim. The slicing routines
        /// recompute it from minidx0 and minidx1 rather than adding to the old value.
        /// </summary>
        internal long offset;
        /// <summary>
        /// Per-dimension sizes, strides, steps and minidxs. SizeInitND creates it for any dimension
        /// count, DoSqueeze nulls it when the result has exactly two dimensions, and CopyShallow
        /// shares the same instance between copies.
        /// </summary>
        internal MultiDimIndex MultiDim;
        /// <summary>
        /// Kept as a long so that the product of the extents can be stored. Count throws when the
        /// value exceeds Int32.MaxValue, while NumElements returns it unchanged.
        /// </summary>
        internal long len;   // total number of elements in array
        internal int numdim; // for speed. not equivalent to length of Size vector if zero-sized array.
        /// <summary>
        /// True when dimension 0 or dimension 1 has extent 1. It gates Length and CopyTo, and it
        /// sends GetEntry, SetEntry and their list forms to the Row/Col path.
        /// </summary>
        internal bool isVector;
        /// <summary>
        /// Set when any extent is zero. Length then returns 0 instead of throwing, and
        /// CheckZeroSize rejects the array.
        /// </summary>
        internal bool hasZeroSize;

        #endregion

        #region Serialization

        /// <summary>
        /// Leaves every descriptor field at its default: zeros, false and a null MultiDim. An
        /// instance built this way is filled afterwards by a SizeInit method, CopyShallow,
        /// Transpose or GetSlice; GetSliceNewAxis uses one as a scratch descriptor.
        /// </summary>
        internal MultiDimArray()
        {

        }


        /// <summary>
        /// Writes the descriptor under short keys, so renaming a key changes the stored form. The
        /// long fields (strides and offset) go through IntTSerializer.Set, and the int fields use
        /// AddValue. len, isVector and hasZeroSize are not written.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2123:OverrideLinkDemandsShouldBeIdenticalToBase", Justification = "Exempted for now")]
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter),
        SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            //The formatter passes in the SerializationInfo object to use for storage and retrieval
            if (info == null)
            {
                // The null check runs before the first AddValue, so a null info argument stores
                // nothing.
                throw new ArgumentNullException("info");
            }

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
            // For arrays built by SizeInit1D or SizeInit2D, MultiDim is never assigned, so the
            // value written here is null.
            info.AddValue("multidim", MultiDim, typeof(MultiDimIndex));
        }
        #endregion

        #region IArrayBase

        /// <summary>
        /// Reads the field directly whatever numdim is, so for an N-d array it gives the first
        /// extent only.
        /// </summary>
        public virtual int size0
        {
            get
            {
                return sizedim0;
            }
        }


        public virtual int size1
        {
            get
            {
                return sizedim1;
            }
        }

        /// <summary>
        /// Defined only for vectors and zero-size arrays. For example, 1x5 gives 5 and 0x4 gives 0,
        /// while 3x4 throws. The vector case casts len to int.
        /// </summary>
        public virtual int Length
        {
            get
            {
                if (!isVector)
                {
                    if (hasZeroSize == true)
                    {
                        return 0;
                    }
                    else
                    {
                        throw new Exception("Cannot take length of array unless it is a vector");
                    }
                }
                else
                {
                    return (int)len;
                }
            }
        }

        /// <summary>
        /// Unlike Count, this applies no range check and returns the long element count as it is.
        /// </summary>
        public virtual long NumElements
        {
            get
            {
                return len;
            }
        }

        public virtual int NumDim
        {
            get
            {
                return numdim;
            }
        }

        /// <summary>
        /// Each call builds a new array, so callers may change the result freely. With two
        /// dimensions the sizes come from the fast fields; otherwise they are copied from
        /// MultiDim.sizes, and numdim 0 yields an empty array.
        /// </summary>
        public virtual int[] Size
        {
            get
            {
                if (numdim != 2)
                {
                    Debug.Assert(MultiDim != null);
                    int[] result = new int[numdim];
                    for (int i = 0; i < numdim; i++)
                    {
                        result[i] = MultiDim.sizes[i];
                    }

                    return result;
                }
                else
                {
                    return new int[2] { sizedim0, sizedim1 };
                }
            }
        }

        /// <summary>
        /// Any dim outside 0 to numdim - 1 throws. In two dimensions, dim 1 maps to sizedim1 and
        /// dim 0 to sizedim0.
        /// </summary>
        public virtual int GetLength(int dim)
        {
            if (dim < 0 || dim >= numdim)
            {
                throw new ArgumentOutOfRangeException("dim");
            }
            else
            {
                if (numdim == 2)
                {
                    return (dim == 0) ? sizedim0 : sizedim1;
                }
                else
                {
                    return MultiDim.sizes[dim];
                }
            }
        }

        /// <summary>
        /// Compares shapes exactly, so a 1x5 array is not the same size as a 5x1 array (IsSameSize
        /// treats them as equal). When both arrays are 2-D it compares size0 and size1 without
        /// allocating. Otherwise it compares dimension counts and then the Size arrays element by
        /// element.
        /// </summary>
        [CLSCompliant(false)]
        public virtual bool SameSize(IArrayBase otherArray)
        {
            int otherNumDim = otherArray.NumDim;

            // optimize for 2-d case? Timing shows we should lift this up to top
            if (this.numdim == 2 && otherNumDim == 2)
            {
                return otherArray.size0 == this.sizedim0 && otherArray.size1 == this.sizedim1;
            }

            if (this.numdim != otherNumDim)
            {
                return false;
            }
            int[] otherSize = otherArray.Size;
            int[] thisSize = Size;

            for (int i = 0; i < this.numdim; i++)
            {
                if (otherSize[i] != thisSize[i])
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Narrows len to int for collection-style callers and throws rather than truncating a
        /// count above Int32.MaxValue.
        /// </summary>
        public virtual int Count
        {
            get
            {
                if (len > Int32.MaxValue)
                {
                    throw new Exception("Cannot express number of elements as 32-bit integer");
                }
                else
                {
                    return (int)len;
                }
            }
        }

        /// <summary>
        /// These three properties are constants: elements are writable, the shape cannot change,
        /// and no synchronization is provided.
        /// </summary>
        [CLSCompliant(false)]
        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        [CLSCompliant(false)]
        public virtual bool IsFixedSize
        {
            get
            {
                return true;
            }
        }

        [CLSCompliant(false)]
        public virtual bool IsSynchronized
        {
            get
            {
                return false;
            }
        }
        #endregion
        #region Other Protected Functions

        /// <summary>
        /// Copies this descriptor into squeezedArray and then drops size-1 dimensions from the
        /// copy, never going below two dimensions. Zero-size dimensions are kept. Arrays that
        /// already have exactly two dimensions are copied unchanged.
        /// </summary>
        [CLSCompliant(false)]
        protected void Squeeze(MultiDimArray squeezedArray)
        {
            CopyShallow(squeezedArray);

            // Get total number of missing dimensions. 0 sized dimensions don't get removed!

            if (numdim != 2)
            {

                // Scans from the last dimension backwards, so the list comes out in descending
                // order. For sizes [3,1,4,1], index 3 is taken (3 dims left), index 2 is kept, and
                // index 1 is taken, which reaches 2 dims and stops; the list is [3,1].
                List<int> listOfMissing = new List<int>();
                int[] thisSize = squeezedArray.Size;
                int numdimSoFar = numdim;
                for (int i = thisSize.Length - 1; i >= 0; i--)
                {
                    if (thisSize[i] == 1)
                    {
                        listOfMissing.Add(i);
                        numdimSoFar--;
                        // Stopping at two dimensions means a shape such as [1,1,1] keeps its
                        // leading two 1s and becomes [1,1].
                        if (numdimSoFar == 2)
                        {
                            break;
                        }
                    }
                }
                if (listOfMissing.Count > 0)
                {
                    // The squeeze acts on the copy, whose MultiDim is shared with this array until
                    // DoSqueeze replaces it.
                    squeezedArray.DoSqueeze(listOfMissing, numdimSoFar);
                }

            }

        }

        /// <summary>
        /// Expects dimsToReduce in descending order, as Squeeze builds it, and reads it from the
        /// end so that the smallest index is met first while i rises. With list [3,1] and sizes
        /// [3,1,4,1], i=1 and i=3 are skipped and the new sizes are [3,4].
        /// </summary>
        [CLSCompliant(false)]
        protected void DoSqueeze(IList<int> dimsToReduce, int newNumDim)
        {
            int[] newsizes = new int[newNumDim];
            long[] newstrides = new long[newNumDim];
            int[] newsteps = new int[newNumDim];
            int[] newminidxs = new int[newNumDim];

            // starting from the end, reduce each dimension
            int listindex = dimsToReduce.Count - 1;
            int nextSmall = dimsToReduce[listindex];

            int j = 0;
            for (int i = 0; i < numdim; i++)
            {
                if (i == nextSmall)
                {
                    // After the last listed index has been consumed, nextSmall keeps that value. i
                    // has already passed it, so no further dimension is skipped.
                    if (listindex > 0)
                    {
                        listindex--;
                        nextSmall = dimsToReduce[listindex];
                    }
                }
                else
                {
                    newsizes[j] = MultiDim.sizes[i];
                    newstrides[j] = MultiDim.strides[i];
                    newsteps[j] = MultiDim.steps[i];
                    newminidxs[j] = MultiDim.minidxs[i];
                    j++;
                }
            }

            // The fast fields are refreshed from the first two surviving dimensions, so newNumDim
            // must be at least 2; Squeeze guarantees this by stopping at 2.
            sizedim0 = newsizes[0];
            sizedim1 = newsizes[1];
            step0 = newsteps[0];
            step1 = newsteps[1];
            stride0 = newstrides[0];
            stride1 = newstrides[1];
            minidx0 = newminidxs[0];
            minidx1 = newminidxs[1];


            numdim = newNumDim;

            // len and hasZeroSize are left as they are, because the removed dimensions all have
            // size 1 and do not change the element count.
            if (newNumDim == 2)
            {
                MultiDim = null;
                isVector = (sizedim0 == 1 || sizedim1 == 1);
            }
            else
            {
                // A new MultiDimIndex receives the reduced arrays, so the instance still shared
                // with the array this was shallow-copied from keeps its original layout.
                MultiDimIndex squeezedMD = new MultiDimIndex(this.MultiDim);
                MultiDim = squeezedMD;
                squeezedMD.sizes = newsizes;
                MultiDim.strides = newstrides;
                MultiDim.steps = newsteps;
                MultiDim.minidxs = newminidxs;
            }
        }


        /// <summary>
        /// Formats rows, eliding the middle when truncation is on. If the max output length is 10,
        /// numToOutput is 5; with 14 rows it prints rows 0 to 4, then " ...4 rows...", then rows 9
        /// to 13. Arrays with more than two dimensions get an extra pair of brackets.
        /// </summary>
        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe string CreateString(double* memPtr)
        {
            StringBuilder sb = new StringBuilder();
            if (numdim > 2)
            {
                sb.Append("[");
            }

            // Half of the output budget goes to the head rows and half to the tail rows.
            int numToOutput = ArrayInternalSettings.GetMaxOutputLength() / 2;

            if (!ArrayInternalSettings.GetTruncateMatrixOutput())
            {
                numToOutput = sizedim0;
            }

            sb.Append("[");
            for (int i = 0; i < Math.Min(numToOutput, sizedim0); i++)
            {
                BuildRowString(sb, i, memPtr);
            }
            int cut;

            const int condition = 2;
            cut = sizedim0;
            // The ellipsis appears only when more rows exist than head and tail together can show.
            // With 8 rows and numToOutput 5 there is no ellipsis, and every row is printed.
            if (cut > numToOutput * condition)
            {
                var skippedRowsArgs = new object[] { cut - (numToOutput * condition) };
                sb.Append(string.Format(CultureInfo.CurrentCulture, " ...{0} rows...\n", skippedRowsArgs));
            }

            // The tail starts at numToOutput or later, so no row printed by the head loop is
            // printed again. With 8 rows the tail starts at max(5, 3) = 5.
            for (int i = Math.Max(numToOutput, sizedim0 - numToOutput); i < sizedim0; i++)
            {
                BuildRowString(sb, i, memPtr);
            }
            sb.Append("]");
            if (numdim > 2)
            {
                sb.Append("]");
            }
            return sb.ToString();
        }

        /// <summary>
        /// A looser comparison than SameSize. Two vectors match whenever their element counts
        /// agree, so a 1x5 array equals a 5x1 array here.
        /// </summary>
        [CLSCompliant(false)]
        private bool IsSameSize(MultiDimArray otherArray)
        {
            int otherNumDim = otherArray.NumDim;
            if (isVector && otherArray.isVector)
            {
                return (otherArray.len == len);
            }
            int localNumDim = numdim;

            // optimize for 2-d case? Timing shows we should lift this up to top
            if (localNumDim <= 2 && otherNumDim <= 2)
            {
                return otherArray.size0 == sizedim0 && otherArray.size1 == sizedim1;
            }

            if (localNumDim != otherNumDim)
            {
                return false;
            }

            // This point is reached only when both arrays have the same count above 2, so both
            // MultiDim arrays are read directly without copying.
            int[] otherSize = otherArray.MultiDim.sizes;
            int[] thisSize = MultiDim.sizes;
            for (int i = 0; i < localNumDim; i++)
            {
                if (otherSize[i] != thisSize[i])
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Internal functions for use by other classes (e.g., there's no IArrayBase back-pointer)

        /// <summary>
        /// Plain field readers for classes that hold a MultiDimArray but none of its public
        /// interfaces.
        /// </summary>
        [CLSCompliant(false)]
        internal int GetNumDim()
        {
            return this.numdim;
        }
        [CLSCompliant(false)]
        internal bool IsZeroSize()
        {
            return this.hasZeroSize;
        }
        [CLSCompliant(false)]
        internal bool IsVector()
        {
            return isVector;
        }
        // Returns the number of dimensions used after trimming trailing dimensions whose size is 1.
        [CLSCompliant(false)]
        internal int GetNumDimTrim()
        {
            // Trailing 1s are trimmed only from index 2 upward, so the result is never below
            // numdim when numdim is 2 or less, and never below 2 otherwise. For example, [3,4,1,1]
            // gives 2 and [3,4,1,5,1] gives 4. MultiDim is read only when numdim exceeds 2.
            int numDimsPrinted = numdim;
            for (int i = numdim - 1; i >= 2; i--)
            {
                if (MultiDim.sizes[i] != 1)
                {
                    break;
                }
                numDimsPrinted--;
            }
            return numDimsPrinted;
        }
        internal void CheckZeroSize()
        {
            // Operations that need at least one element call this first, and it throws when any
            // extent is zero.
            if (hasZeroSize)
            {
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
            }
        }

        /// <summary>
        /// Check whether the array is a legacy array or a general one
        /// </summary>
        internal void CheckDim()
        {
            // Only arrays with at most two dimensions pass. An N-d array that Squeeze reduced to
            // two dimensions passes as well.
            if (numdim > 2)
            {
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
            }
        }
        #endregion

        #region Some base functions that get used a lot
        /// <summary>
        /// A 1-d dense matrix (row vector) with specified size
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        [CLSCompliant(false)]
        protected long SizeInit1D(int size)
        {
            // Lays out a 1 x size row vector. A negative size throws before any field changes. A
            // zero size sets hasZeroSize but still produces a valid empty vector with isVector
            // set.
            if (size < 0)
            {
                throw new ArgumentException(ArrayExceptStrings.negIndex);
            }

            isVector = true;

            if (size == 0)
            {
                hasZeroSize = true;
            }
            long intLength = size;
            if (intLength > Int32.MaxValue)
            {
                throw new ArgumentException(ArrayExceptStrings.createArrayFail);
            }
            else
            {

                // With one row, both strides are 1, so element k sits at position k plus offset.
                sizedim0 = 1;
                sizedim1 = size;
                numdim = 2;
                len = intLength;
                stride0 = 1;
                stride1 = 1;

                minidx1 = 0;
                minidx0 = 0;

                // Do ordinary fortran stepping

                step1 = 1;
                step0 = 1;

                // Start at beginning of memory

                offset = 0;

                return intLength;
            }
        }

        [CLSCompliant(false)]
        protected long SizeInit2D(int size0, int size1)
        {
            // Both extents are checked before any field is written, so a rejected size leaves the
            // descriptor untouched.
            if (size0 < 0 || size1 < 0)
            {
                throw new ArgumentException(ArrayExceptStrings.negIndex);
            }

            if (size0 == 0 || size1 == 0)
            {
                hasZeroSize = true;
            }

            // The product is formed in long so that overflow is caught: 50000 x 50000 gives 2.5e9,
            // which exceeds Int32.MaxValue and throws instead of wrapping.
            long intLength = (long)size0 * size1;
            if (intLength > Int32.MaxValue)
            {
                throw new ArgumentException(ArrayExceptStrings.createArrayFail);
            }

            sizedim0 = size0;
            sizedim1 = size1;
            len = intLength;
            numdim = 2;
            isVector = (sizedim0 == 1 || sizedim1 == 1);

            // The layout is row-major. In a 3x4 array, element (2,1) is at 2*4 + 1 = 9.
            stride0 = size1;
            stride1 = 1;

            minidx1 = 0;
            minidx0 = 0;

            // Do ordinary fortran stepping

            step1 = 1;
            step0 = 1;

            // Start at beginning of memory

            offset = 0;

            return intLength;
        }

        [CLSCompliant(false)]
        protected long SizeInitND(IList<int> sizes)
        {
            // Builds the layout from any number of extents and derives the two-dimensional
            // shortcut fields from the resulting MultiDimIndex. Sizes are copied into a new array,
            // so later changes to the caller's list do not affect the descriptor.
            Debug.Assert(sizes != null);
            numdim = sizes.Count;
            int[] localSizes = new int[numdim];
            for (int i = 0; i < localSizes.Length; i++)
            {
                localSizes[i] = sizes[i];
            }
            // crude exception safety: don't set fields until we make sure all sizes are valid

            foreach (int d in sizes)
            {
                // On the first zero extent it returns 0 with MultiDim built for length 0. len, the
                // fast fields and the offset are not assigned on this path.
                if (d == 0)
                {
                    hasZeroSize = true;
                    MultiDim = new MultiDimIndex(localSizes, 0);

                    return 0;
                }
                else if (d < 0)
                {
                    throw new ArgumentException(ArrayExceptStrings.negIndex);
                }
            }

            // now we know the sizes are not negative

            long intLength = 1;
            // The product is accumulated in long. Unlike SizeInit2D, there is no comparison
            // against Int32.MaxValue here.
            for (int i = 0; i < numdim; i++)
            {
                intLength = intLength * sizes[i];
            }

            MultiDim = new MultiDimIndex(localSizes, intLength);

            len = intLength;

            // Reading sizes[0] and sizes[1] requires at least two extents.
            sizedim0 = sizes[0];
            sizedim1 = sizes[1];


            minidx1 = 0;
            minidx0 = 0;

            // Do ordinary fortran stepping

            step1 = 1;
            step0 = 1;

            // Start at beginning of memory

            offset = 0;

            // The 2-D stride shortcuts are copied from the strides that MultiDimIndex computed, so
            // GetIndex and GetIndexMultiDim agree on the first two dimensions.
            MultiDimIndex localmd = MultiDim;

            // Set up shortcuts for 2-d.

            stride0 = localmd.strides[0];
            stride1 = localmd.strides[1];

            return intLength;
        }

        [CLSCompliant(false)]
        protected void CheckIndices(IList<int> indices)
        {
            // The index count must equal numdim, and each index must lie in 0 to size - 1 of its
            // dimension. The per-dimension sizes are read from MultiDim, so this is meant for
            // arrays that have one.
            int count = indices.Count;
            if (count != numdim)
            {
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
            }
            for (int i = 0; i < count; i++)
            {
                if (indices[i] < 0 || indices[i] >= MultiDim.sizes[i])
                {
                    throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                }
            }
        }

        [CLSCompliant(false)]
        protected void CheckVector()
        {
            // Used before operations that accept only vectors; it throws NotImplementedException
            // otherwise.
            if (!isVector)
            {
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            }
        }

        [CLSCompliant(false)]
        protected void Check2D()
        {
            // The counterpart of CheckVector, requiring exactly two dimensions.
            if (numdim != 2)
            {
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly2D);
            }
        }

        [CLSCompliant(false)]
        protected void CheckSameSize(IArray<double> otherArray)
        {
            // Applies the exact shape comparison of SameSize, not the vector-tolerant IsSameSize.
            if (!SameSize(otherArray))
            {
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
            }
        }


        [CLSCompliant(false)]
        protected void Transpose(MultiDimArray transposedArray)
        {
            // Builds a transposed view by swapping every per-dimension field; no element moves. A
            // 3x4 array with strides (4,1) becomes 4x3 with strides (1,4), so transposed (1,2) is
            // at 1 + 2*4 = 9, which is original (2,1). MultiDim is not copied.
            if (numdim > 2 )
            {
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
            }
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

        [CLSCompliant(false)]
        protected void CopyShallow(MultiDimArray copiedArray)
        {
            // The copy addresses the same memory and shares the same MultiDim instance. Writing
            // elements through either one is visible through both.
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

            MultiDimIndex localmd = this.MultiDim;

            // MultiDimIndex class is semi-immutable, so no need to copy it.
            copiedArray.MultiDim = localmd;
        }


        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void CopyTo(Array arrayCopy, int startIndex, double* memPtr)
        {
            // Only vectors are copied. Element i goes to position startIndex + i, so the target
            // needs room for startIndex + Length items. Array.SetValue boxes each double.
            if (isVector)
            {
                for (int i = 0; i < Length; i++)
                {
                    double v = Get(i, memPtr);
                    arrayCopy.SetValue(v, i + startIndex);
                }
            }
            else
            {
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            }
        }

        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void CopyTo(double[] arrayCopy, int startIndex, double* memPtr)
        {
            // Same walk as the Array overload, but it writes directly into a double array without
            // boxing.
            if (isVector)
            {
                for (int i = 0; i < Length; i++)
                {
                    double v = Get(i, memPtr);
                    arrayCopy[i + startIndex] = v;
                }
            }
            else
            {
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            }
        }


        [CLSCompliant(false)]
        protected long GetIndex(int index0, int index1)
        {
            // No bounds are checked. For a fresh 3x4 array, (2,1) gives 4*2 + 1*1 + 0 = 9. After a
            // slice, the scaled strides and the rebuilt offset make the same formula land on the
            // sliced element.
            long result = stride0 * index0 + stride1 * index1 + offset;
            return result;
        }


        protected long GetIndexMultiDim(IList<int> indices)
        {
            Debug.Assert(MultiDim != null);
            // Sums index times stride for each given index, starting from offset. Each int index
            // is widened to long by the multiplication with the long stride, so large positions do
            // not wrap.
            long result = offset;
            for (int i = 0; i < indices.Count; i++)
            {
                result += indices[i] * MultiDim.strides[i];
            }
            return result;
        }

        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe double GetEntry(IArrayEntry entry, double* memPtr)
        {
            // For vectors the entry's Row and Col are used even if IndexList has a different
            // length. For other arrays the IndexList length must equal numdim; 2-D arrays still
            // use Row and Col, and N-d arrays use the full index list.
            if (isVector)
            {
                return GetCheck(entry.Row, entry.Col, memPtr);
            }

            int localNumDim = numdim;
            if (entry.IndexList.Count == localNumDim)
            {
                if (localNumDim == 2)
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

        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe IList<double> GetEntries(IEnumerable<IArrayEntry> entries, double* memPtr)
        {
            // Results are added in the order the entries enumerate. Unlike GetEntry, no entry's
            // IndexList length is compared with numdim.
            UnmanagedDoubleList resultList = new UnmanagedDoubleList();
            if (isVector)
            {
                foreach (IArrayEntry entry in entries)
                {
                    double val = GetCheck(entry.Row, entry.Col, memPtr);
                    resultList.Add(val);
                }
            }
            else
            {
                if (numdim == 2)
                {
                    foreach (IArrayEntry entry in entries)
                    {
                        double val = GetCheck(entry.Row, entry.Col, memPtr);
                        resultList.Add(val);
                    }
                }
                else
                {
                    foreach (IArrayEntry entry in entries)
                    {
                        double val = GetCheck(entry.IndexList, memPtr);
                        resultList.Add(val);
                    }
                }
            }
            return resultList;
        }


        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void SetEntry(IArrayEntry entry, double value, double* memPtr)
        {
            // Dispatches exactly as GetEntry does: vectors and 2-D arrays write through Row and
            // Col, and N-d arrays write through the index list after its length is checked against
            // numdim.
            if (isVector)
            {
                SetCheck(entry.Row, entry.Col, value, memPtr);
            }
            else
            {
                int localNumDim = numdim;
                if (entry.IndexList.Count == localNumDim)
                {
                    if (localNumDim == 2)
                    {
                        SetCheck(entry.Row, entry.Col, value, memPtr);
                    }
                    else
                    {
                        SetCheck(entry.IndexList, value, memPtr);
                    }
                }
                else
                {
                    throw new ArgumentException(ArrayExceptStrings.arrayEntryMismatch);
                }
            }
        }


        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void SetEntries(IEnumerable<IArrayEntry> entries, double value, double* memPtr)
        {
            // Every listed entry receives the same value, with the Row/Col or index-list path
            // chosen once before the loop.
            if (isVector)
            {
                foreach (IArrayEntry entry in entries)
                {
                    SetCheck(entry.Row, entry.Col, value, memPtr);
                }
            }
            else
            {
                if (numdim == 2)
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
                        SetCheck(entry.IndexList, value, memPtr);
                    }
                }
            }
        }


        [CLSCompliant(false)]
        protected void GetBroadcastSize(INumArray<double> otherArray, ref int resultSize0, ref int resultSize1)
        {
            // Uses the 2-D broadcast rule: two extents are compatible if they are equal or either
            // is 1. For example, 3x1 with 1x4 gives 3x4, while 3x4 with 3x5 throws.
            int otherSize0 = otherArray.size0;
            int otherSize1 = otherArray.size1;
            int thissize1 = sizedim1;
            int thissize0 = sizedim0;
            if (thissize1 != otherSize1 &&
                thissize1 != 1 && otherSize1 != 1)
            {
                throw new ArgumentException(ArrayExceptStrings.broadcastSize);
            }

            // A zero extent on either side wins over the larger extent, so 1x0 with 3x1 gives 3x0.
            if (thissize1 != 0 && otherSize1 != 0)
            {
                resultSize1 = Math.Max(thissize1, otherSize1);
            }
            else
            {
                resultSize1 = 0;
            }

            if (thissize0 != otherSize0 &&
                thissize0 != 1 && otherSize0 != 1)
            {
                throw new ArgumentException(ArrayExceptStrings.broadcastSize);
            }

            if (thissize0 != 0 && otherSize0 != 0)
            {
                resultSize0 = Math.Max(thissize0, otherSize0);
            }
            else
            {
                resultSize0 = 0;
            }

        }

        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void AddBroadcast(double* thisMemPtr, MultiDimArray otherArray, double* otherMemPtr, MultiDimArray outputArray, double* outputMemPtr, int resultSize0, int resultSize1)
        {
            // Writes other + this into each output cell. An operand whose extent is 1 in a
            // dimension is read at index 0 there. With this 3x1 and other 1x4, output (2,3) is
            // this(2,0) + other(0,3).
            for (int i = 0; i < resultSize0; i++)
            {
                int thisi = (sizedim0 == 1) ? 0 : i;
                int otheri = (otherArray.sizedim0 == 1) ? 0 : i;
                for (int j = 0; j < resultSize1; j++)
                {
                    int thisj = (sizedim1 == 1) ? 0 : j;
                    int otherj = (otherArray.sizedim1 == 1) ? 0 : j;
                    outputArray.Set(i, j, otherArray.Get(otheri, otherj, otherMemPtr) + Get(thisi, thisj, thisMemPtr), outputMemPtr);
                }
            }
        }

        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void SubtractBroadcast(double* thisMemPtr, MultiDimArray otherArray, double* otherMemPtr, MultiDimArray outputArray, double* outputMemPtr, int resultSize0, int resultSize1)
        {
            // Same walk as AddBroadcast, but the operand order matters: each cell is this minus
            // other.
            for (int i = 0; i < resultSize0; i++)
            {
                int thisi = (sizedim0 == 1) ? 0 : i;
                int otheri = (otherArray.sizedim0 == 1) ? 0 : i;
                for (int j = 0; j < resultSize1; j++)
                {
                    int thisj = (sizedim1 == 1) ? 0 : j;
                    int otherj = (otherArray.sizedim1 == 1) ? 0 : j;
                    outputArray.Set(i, j, Get(thisi, thisj, thisMemPtr) - otherArray.Get(otheri, otherj, otherMemPtr), outputMemPtr);
                }
            }
        }

        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void MultiplyBroadcast(double* thisMemPtr, MultiDimArray otherArray, double* otherMemPtr, MultiDimArray outputArray, double* outputMemPtr, int resultSize0, int resultSize1)
        {
            // Same walk as AddBroadcast, writing the product of the two operands' cells.
            for (int i = 0; i < resultSize0; i++)
            {
                int thisi = (sizedim0 == 1) ? 0 : i;
                int otheri = (otherArray.sizedim0 == 1) ? 0 : i;
                for (int j = 0; j < resultSize1; j++)
                {
                    int thisj = (sizedim1 == 1) ? 0 : j;
                    int otherj = (otherArray.sizedim1 == 1) ? 0 : j;
                    outputArray.Set(i, j, otherArray.Get(otheri, otherj, otherMemPtr) * Get(thisi, thisj, thisMemPtr), outputMemPtr);
                }
            }
        }

        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void DivideBroadcast(double* thisMemPtr, MultiDimArray otherArray, double* otherMemPtr, MultiDimArray outputArray, double* outputMemPtr, int resultSize0, int resultSize1)
        {
            // Each cell is this divided by other, with both operands indexed as in AddBroadcast.
            for (int i = 0; i < resultSize0; i++)
            {
                int thisi = (sizedim0 == 1) ? 0 : i;
                int otheri = (otherArray.sizedim0 == 1) ? 0 : i;
                for (int j = 0; j < resultSize1; j++)
                {
                    int thisj = (sizedim1 == 1) ? 0 : j;
                    int otherj = (otherArray.sizedim1 == 1) ? 0 : j;
                    outputArray.Set(i, j, Get(thisi, thisj, thisMemPtr) / otherArray.Get(otheri, otherj, otherMemPtr), outputMemPtr);
                }
            }
        }

        [CLSCompliant(false)]
        protected int[] GetBroadcastSizeMultid(int[] thisSize, MultiDimArray otherArray, int[] otherSize, ref bool outputHasZeroSize)
        {
            // Aligns the two shapes from their last dimensions and pairs them until the shorter
            // one runs out; the leading dimensions of the longer shape are copied as they are.
            // thisSize [2,1,4] with otherSize [3,1] pairs (4,1) to 4 and (1,3) to 3, then copies
            // 2, giving [2,3,4].
            int otherNumDim = otherArray.numdim;
            int maxd = Math.Max(this.numdim, otherNumDim);

            int[] resultSizes = new int[maxd];
            int thisindex = thisSize.Length - 1;
            int otherindex = otherSize.Length - 1;
            int resultIndex = maxd - 1;
            outputHasZeroSize = false;

            while (thisindex >= 0)
            {
                if (otherindex < 0)
                {
                    break;
                }
                int thisDimSize = thisSize[thisindex];
                int otherDimSize = otherSize[otherindex];
                if (thisDimSize != otherDimSize &&
                thisDimSize != 1 && otherDimSize != 1)
                {
                    throw new ArgumentException(ArrayExceptStrings.broadcastSize);
                }
                // A paired zero extent makes that result dimension 0 and sets outputHasZeroSize.
                // Leading dimensions copied after the loop do not change the flag.
                if (thisDimSize != 0 && otherDimSize != 0)
                {
                    resultSizes[resultIndex] = Math.Max(thisDimSize, otherDimSize);
                }
                else
                {
                    resultSizes[resultIndex] = 0;
                    outputHasZeroSize = true;
                }
                thisindex--;
                otherindex--;
                resultIndex--;
            }

            // Leftover leading dimensions of this array fill the result from resultIndex downwards
            // in the same order.
            if (thisindex >= 0)
            {
                for (int i = thisindex; i >= 0; i--)
                {
                    resultSizes[resultIndex] = thisSize[i];
                    resultIndex--;
                }
            }

            // When other has more dimensions, resultIndex equals otherindex at this point, so
            // tempIndex is 0. For this [4] and other [2,3,4], the result becomes [2,3,4].
            if (otherindex >= 0)
            {
                int tempIndex = resultIndex - otherindex;
                for (int i = otherindex; i >= 0; i--)
                {
                    resultSizes[tempIndex + i] = otherSize[i];
                }
            }


            return resultSizes;
        }


        [CLSCompliant(false)]
        protected void GetSlice(MultiDimArray slicedArray, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            // Negative bounds count back from the end: -1 on 5 rows becomes 4. The normalized
            // bounds are passed to ArrayFuncVirtual.CheckRange before the slice is written.
            int firstRow2 = (firstRow < 0) ? sizedim0 + firstRow : firstRow;
            int lastRow2 = (lastRow < 0) ? sizedim0 + lastRow : lastRow;

            int firstCol2 = (firstCol < 0) ? sizedim1 + firstCol : firstCol;
            int lastCol2 = (lastCol < 0) ? sizedim1 + lastCol : lastCol;

            ArrayFuncVirtual.CheckRange(firstRow2, lastRow2, stepRow, sizedim0,
                firstCol2, lastCol2, stepCol, sizedim1);


            // The bounds are inclusive. Rows 1 to 7 with step 3 give (7 - 1) / 3 + 1 = 3 rows: 1,
            // 4 and 7.
            int newsize0 = (lastRow2 - firstRow2) / stepRow + 1;
            int newsize1 = (lastCol2 - firstCol2) / stepCol + 1;

            slicedArray.sizedim0 = newsize0;
            slicedArray.sizedim1 = newsize1;
            slicedArray.len = (long)(newsize0) * (long)(newsize1);

            slicedArray.numdim = numdim;
            // A slice with a single row or column becomes a vector. A slice with a zero extent
            // gets numdim 0, which IsSameSize and Size treat as having no dimensions.
            if (newsize0 == 1 || newsize1 == 1)
            {
                slicedArray.isVector = true;
            }
            else if (newsize0 == 0 || newsize1 == 0)
            {
                slicedArray.numdim = 0;
            }

            // Scaling stride and step by the same factor keeps stride / step equal to the base
            // stride, so later slices of this slice can rebuild the offset.
            slicedArray.stride0 = stride0 * stepRow;
            slicedArray.stride1 = stride1 * stepCol;

            slicedArray.step0 = step0 * stepRow;
            slicedArray.step1 = step1 * stepCol;

            slicedArray.minidx0 = step0 * firstRow2 + minidx0;
            slicedArray.minidx1 = step1 * firstCol2 + minidx1;

            // Slicing rows 2, 5, 8 of a fresh 10x10 array gives stride0 30, step0 3, minidx0 2 and
            // offset 20. Slicing that from its row 1 gives minidx0 3*1 + 2 = 5 and offset 30 / 3 *
            // 5 = 50, which is row 5 of the base.
            slicedArray.offset = (stride0 / step0 * slicedArray.minidx0) + (stride1 / step1 * slicedArray.minidx1);
        }

        /// <summary>
        /// The two-dimensional slice with unit steps.
        /// </summary>
        [CLSCompliant(false)]
        internal void GetSlice(MultiDimArray slicedArray, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            GetSlice(slicedArray, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }


        [CLSCompliant(false)]
        protected void GetSlice(MultiDimArray slicedArray, int firstIndex, int lastIndex, int step)
        {
            // Indexes the array linearly over len, with negative bounds counted from len. A 1x10
            // row vector sliced from -3 to -1 covers positions 7 to 9, so newlength is 3.
            int firstIndex2 = (firstIndex < 0) ? (int)len + firstIndex : firstIndex;
            int lastIndex2 = (lastIndex < 0) ? (int)len + lastIndex : lastIndex;
            ArrayFuncVirtual.CheckRange(firstIndex2, lastIndex2, step, len);

            int newlength = (lastIndex2 - firstIndex2) / step + 1;
            slicedArray.len = newlength;
            slicedArray.numdim = numdim;
            slicedArray.isVector = true;
            // An array with one row is sliced along dimension 1 and stays a row. Anything else is
            // sliced along dimension 0 and becomes a column. For the 1x10 example, minidx1 becomes
            // 7 and offset 7.
            if (sizedim0 == 1)
            {
                slicedArray.sizedim0 = 1;
                slicedArray.sizedim1 = newlength;
                slicedArray.stride0 = stride0;
                slicedArray.stride1 = stride1 * step;

                slicedArray.step0 = step0;
                slicedArray.step1 = step1 * step;

                slicedArray.minidx0 = minidx0;
                slicedArray.minidx1 = step1 * firstIndex2 + minidx1;

                slicedArray.offset = (stride0 / step0 * slicedArray.minidx0) + (stride1 / step1 * slicedArray.minidx1);
            }
            else
            {
                slicedArray.sizedim0 = newlength;
                slicedArray.sizedim1 = 1;
                slicedArray.stride0 = stride0 * step;
                slicedArray.stride1 = stride1;

                slicedArray.step0 = step0 * step;
                slicedArray.step1 = step1;

                slicedArray.minidx0 = step0 * firstIndex2 + minidx0;
                slicedArray.minidx1 = minidx1;

                slicedArray.offset = (stride0 / step0 * slicedArray.minidx0) + (stride1 / step1 * slicedArray.minidx1);
            }
        }

        /// <summary>
        /// The one-dimensional slice with step 1.
        /// </summary>
        [CLSCompliant(false)]
        protected void GetSlice(MultiDimArray slicedArray, int firstIndex, int lastIndex)
        {
            GetSlice(slicedArray, firstIndex, lastIndex, 1);
        }

        [CLSCompliant(false)]
        protected void GetSliceState(IList<ISlice> slices, [MarshalAs(UnmanagedType.U1)] bool shallow, ref bool containsEnumer, ref bool hasNewAxis)
        {
            // Both flags are cleared first and then set from the slice list. An explicit index
            // list cannot be used in a shallow slice, and it cannot be combined with a new axis;
            // either combination throws.
            containsEnumer = false;
            hasNewAxis = false;
            foreach (ISlice slice in slices)
            {
                if (slice.Indices != null)
                {
                    if (shallow)
                    {
                        throw new ArgumentException("Cannot create a shallow slice if specifying a list of indices: call GetSliceDeep instead.");

                    }
                    else
                    {
                        containsEnumer = true;
                    }
                }
                else if (slice.IsNewAxis)
                {
                    hasNewAxis = true;
                }
            }

            if (hasNewAxis && containsEnumer)
            {
                throw new ArgumentException("Cannot specify a list of indices and a new axis.");
            }
        }

        [CLSCompliant(false)]
        protected void GetSliceNewAxis(MultiDimArray slicedArray, IList<ISlice> slices)
        {
            // As a practical matter (since the common case of subscripting for Nd arrays
            // is indexing individual elements), we just do a shallow copy and then play the stride/step games

            IList<ISlice> newSlices = new List<ISlice>();
            // Splits the slice list into new-axis positions and real slices. Each position refers
            // to the full list, which is also the layout of the result. The real slices must
            // number exactly numdim.
            List<int> newAxes = new List<int>();

            for (int i = 0; i < slices.Count; i++)
            {
                ISlice slice = slices[i];
                if (slice.IsNewAxis)
                {
                    newAxes.Add(i);
                }
                else
                {
                    newSlices.Add(slice);
                }
            }
            if (newSlices.Count != numdim)
            {
                throw new ArgumentException("Invalid number of slice objects.");
            }

            MultiDimArray subsetArray = new MultiDimArray();
            // The list-of-slices GetSlice overload produces the sliced view of the existing
            // dimensions. The new axes are then inserted around it without touching memory.
            GetSlice(subsetArray, newSlices);  // of source dimensions

            int newNumDim = newAxes.Count + subsetArray.numdim;

            // With more than two result dimensions, a size-1 dimension is inserted at each
            // new-axis position. If the subset keeps shape [2,3,4], slices [:, newaxis, :, :] give
            // sizes [2,1,3,4].
            if (newNumDim > 2)
            {
                // just allocate and copy these guys once for the loop; don't use trim
                slicedArray.numdim = newNumDim;
                int[] newSizes = new int[newNumDim];
                long[] newStrides = new long[newNumDim];
                int[] newSteps = new int[newNumDim];
                int[] newMinidxs = new int[newNumDim];

                int[] subsetSizes;
                long[] subsetStrides;
                int[] subsetSteps;
                int[] subsetMinidxs;

                if (subsetArray.numdim == 2)
                {
                    subsetSizes = new int[2] { subsetArray.sizedim0, subsetArray.sizedim1 };
                    subsetStrides = new long[2] { subsetArray.stride0, subsetArray.stride1 };
                    subsetSteps = new int[2] { subsetArray.step0, subsetArray.step1 };
                    subsetMinidxs = new int[2] { subsetArray.minidx0, subsetArray.minidx1 };
                }
                else
                {
                    MultiDimIndex subsetMD = subsetArray.MultiDim;
                    subsetSizes = subsetMD.sizes;
                    subsetStrides = subsetMD.strides;
                    subsetSteps = subsetMD.steps;
                    subsetMinidxs = subsetMD.minidxs;
                }

                // Each source position checks whether it is the next new-axis position. Once the
                // last axis has been placed, newAxisPosition stays on that position, which has
                // already been passed, so every later position copies from the subset.
                int newAxisPosition = newAxes[0];
                int itarget = 0;
                int newaxisindex = 1;
                int newaxisListCount = newAxes.Count - 1;
                for (int isource = 0; isource < newNumDim; isource++)
                {
                    if (isource == newAxisPosition)
                    {
                        // append singleton dimension of stride 1 (or anything, doesn't matter)
                        newSizes[isource] = 1;
                        newStrides[isource] = 1;
                        newSteps[isource] = 1;
                        newMinidxs[isource] = 0;
                        if (newaxisindex <= newaxisListCount)
                        {
                            int tempi = newaxisindex;
                            newaxisindex++;
                            newAxisPosition = newAxes[tempi];
                        }
                    }
                    else
                    {
                        newSizes[isource] = subsetSizes[itarget];
                        newStrides[isource] = subsetStrides[itarget];
                        newSteps[isource] = subsetSteps[itarget];
                        newMinidxs[isource] = subsetMinidxs[itarget];
                        itarget++;
                    }
                }


                slicedArray.MultiDim = new MultiDimIndex(newSizes, newStrides, newSteps, newMinidxs, false);
                slicedArray.offset = subsetArray.offset;
                // The inserted dimensions all have size 1, so the element count and offset are
                // taken over from the subset unchanged.
                slicedArray.len = subsetArray.len;


                slicedArray.sizedim0 = newSizes[0];
                slicedArray.sizedim1 = newSizes[1];
                slicedArray.stride0 = newStrides[0];
                slicedArray.stride1 = newStrides[1];
                slicedArray.step0 = newSteps[0];
                slicedArray.step1 = newSteps[1];
                slicedArray.minidx0 = newMinidxs[0];
                slicedArray.minidx1 = newMinidxs[1];
            }
            else
            {
                // With at most two result dimensions, an axis at position 0 comes from a
                // transposed view of the subset, and any other position from a shallow copy. The
                // result is always marked as a vector.
                if (newAxes[0] == 0)
                {
                    // nxm --> 1xnxm
                    subsetArray.Transpose(slicedArray);
                }
                else
                {
                    // nxm -> nxmx1
                    subsetArray.CopyShallow(slicedArray);
                }
                slicedArray.numdim = newNumDim;
                slicedArray.isVector = true;
            }
        }


        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void FillArray(List<IList<int>> indices, long[] strides, double* srcMemPtr, double* destMemPtr)
        {
            // Gets a scratch index array sized numdim and starts EnumerateIndex at dimension 0
            // with the first index of the first list. destMemPtr is passed by ref, so the callee
            // can move the write position.
            int[] currentIndices = new int[numdim];
            EnumerateIndex(0, indices[0][0], indices, strides, srcMemPtr, ref destMemPtr, currentIndices);
        }

        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void SetSliceFast(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, double* thisMemPtr, MultiDimArray arrayToCopy, double* arrayToCopyMemPtr)
        {
            // Copies arrayToCopy into a strided 2-D region of this array without broadcasting. For
            // a 5x5 array, rows 0 to 4 with step 2 and columns -2 to -1 make a 3x2 region, and
            // source cell (i,j) goes to (2i, 3+j).
            int sourcesize0 = sizedim0;
            int sourcesize1 = sizedim1;
            int firstRow2 = (firstRow < 0) ? sourcesize0 + firstRow : firstRow;
            int lastRow2 = (lastRow < 0) ? sourcesize0 + lastRow : lastRow;

            int firstCol2 = (firstCol < 0) ? sourcesize1 + firstCol : firstCol;
            int lastCol2 = (lastCol < 0) ? sourcesize1 + lastCol : lastCol;

            ArrayFuncVirtual.CheckRange(firstRow2, lastRow2, stepRow, sourcesize0,
                firstCol2, lastCol2, stepCol, sourcesize1);


            int size0NewArray = (lastRow2 - firstRow2) / stepRow + 1;
            int size1NewArray = (lastCol2 - firstCol2) / stepCol + 1;
            // Both extents must match the region exactly; a mismatched row or column count throws
            // before any element is written.
            if (arrayToCopy.sizedim0 != size0NewArray)
            {
                throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
            }
            if (arrayToCopy.sizedim1 != size1NewArray)
            {
                throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
            }

            int currentIrow = firstRow2;
            for (int i = 0; i < size0NewArray; i++)
            {
                int currenticol = firstCol2;
                for (int j = 0; j < size1NewArray; j++)
                {
                    Set(currentIrow, currenticol, arrayToCopy.Get(i, j, arrayToCopyMemPtr), thisMemPtr);
                    currenticol += stepCol;
                }
                currentIrow += stepRow;
            }
        }


        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void SetSliceFast(int first, int last, int step, double* thisMemPtr, MultiDimArray arrayToCopy, double* arrayToCopyMemPtr)
        {
            // Linear version of SetSliceFast. Positions first, first + step, and so on up to last
            // receive the source's elements in order, and the source's len must equal that count.
            long sourcesize = len;


            int first2 = (first < 0) ? (int)sourcesize + first : first;
            int last2 = (last < 0) ? (int)sourcesize + last : last;

            ArrayFuncVirtual.CheckRange(first2, last2, step, sourcesize);


            int sizeNewArray = (last2 - first2) / step + 1;
            if (arrayToCopy.len != sizeNewArray)
            {
                throw new ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
            }

            int current = first2;
            for (int i = 0; i < sizeNewArray; i++)
            {
                this.Set(current, arrayToCopy.Get(i, arrayToCopyMemPtr), thisMemPtr);
                current += step;
            }
        }


        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void SetSliceSlow(int first, int last, int step, double* thisMemPtr, IArray<double> arrayToCopy)
        {
            // Same as the linear SetSliceFast, but the source is any IArray<double>, read through
            // its indexer and sized by NumElements.
            long sourcesize = len;

            int first2 = (first < 0) ? (int)sourcesize + first : first;
            int last2 = (last < 0) ? (int)sourcesize + last : last;

            ArrayFuncVirtual.CheckRange(first2, last2, step, sourcesize);


            int sizeNewArray = (last2 - first2) / step + 1;
            if (arrayToCopy.NumElements != sizeNewArray)
            {
                throw new ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
            }

            int current = first2;
            for (int i = 0; i < sizeNewArray; i++)
            {
                Set(current, arrayToCopy[i], thisMemPtr);
                current += step;
            }
        }

        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void SetSliceSlow(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, double* thisMemPtr, IArray<double> arrayToCopy)
        {
            // Same region and shape rules as the 2-D SetSliceFast, but the source is read through
            // the generic [i, j] indexer, and either mismatched extent throws one combined error.
            int sourcesize0 = sizedim0;
            int sourcesize1 = sizedim1;
            int firstRow2 = (firstRow < 0) ? sourcesize0 + firstRow : firstRow;
            int lastRow2 = (lastRow < 0) ? sourcesize0 + lastRow : lastRow;

            int firstCol2 = (firstCol < 0) ? sourcesize1 + firstCol : firstCol;
            int lastCol2 = (lastCol < 0) ? sourcesize1 + lastCol : lastCol;

            ArrayFuncVirtual.CheckRange(firstRow2, lastRow2, stepRow, sourcesize0,
                firstCol2, lastCol2, stepCol, sourcesize1);


            int size0NewArray = (lastRow2 - firstRow2) / stepRow + 1;
            int size1NewArray = (lastCol2 - firstCol2) / stepCol + 1;
            if (arrayToCopy.size0 != size0NewArray ||
            arrayToCopy.size1 != size1NewArray)
            {
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
            }

            int currentIrow = firstRow2;
            for (int i = 0; i < size0NewArray; i++)
            {
                int currenticol = firstCol2;
                for (int j = 0; j < size1NewArray; j++)
                {
                    Set(currentIrow, currenticol, arrayToCopy[i, j], thisMemPtr);
                    currenticol += stepCol;
                }
                currentIrow += stepRow;
            }
        }


        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void SetSliceValue(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, double* thisMemPtr, double value)
        {
            // Fills a strided 2-D region with one value after the same negative-index
            // normalization and range check. No size check is needed because there is no source
            // array.
            int firstRow2 = (firstRow < 0) ? sizedim0 + firstRow : firstRow;
            int lastRow2 = (lastRow < 0) ? sizedim0 + lastRow : lastRow;

            int firstCol2 = (firstCol < 0) ? sizedim1 + firstCol : firstCol;
            int lastCol2 = (lastCol < 0) ? sizedim1 + lastCol : lastCol;

            ArrayFuncVirtual.CheckRange(firstRow2, lastRow2, stepRow, sizedim0,
                firstCol2, lastCol2, stepCol, sizedim1);


            int size0NewArray = (lastRow2 - firstRow2) / stepRow + 1;
            int size1NewArray = (lastCol2 - firstCol2) / stepCol + 1;



            int currentIrow = firstRow2;
            // The counters run down only to count iterations; currentIrow and currenticol still
            // advance from the first bounds, so cells are written in ascending order.
            for (int i = size0NewArray; i > 0; i--)
            {
                int currenticol = firstCol2;
                for (int j = size1NewArray; j > 0; j--)
                {
                    Set(currentIrow, currenticol, value, thisMemPtr);
                    currenticol += stepCol;
                }
                currentIrow += stepRow;
            }
        }


        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void FillSliceWithValue(List<IList<int>> indices, long[] strides, double value, double* destMemPtr)
        {
            // Writes one value to every element selected by the per-dimension index lists,
            // starting the recursion at dimension 0 with a scratch index array sized numdim.
            int[] currentIndices = new int[numdim];
            EnumerateToSetValue(0, indices[0][0], indices, strides, value, destMemPtr, currentIndices);
        }

        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void FillSliceFromArray(List<IList<int>> indices, long[] strides, IArray<double> arrayToCopy, double* destMemPtr)
        {
            // Keeps two index arrays, one for the destination position and one for the position
            // read from the source, and starts EnumerateToSetSlice at dimension 0.
            int localNumDim = numdim;
            int[] currentIndices = new int[localNumDim];
            int[] arrayIndices = new int[localNumDim];
            EnumerateToSetSlice(0, indices[0][0], indices, strides, arrayToCopy, destMemPtr, currentIndices, arrayIndices);
        }

        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void FillSliceFromArray(List<IList<int>> indices, long[] strides, MultiDimArray arrayToCopy, double* arrMemPtr, double* destMemPtr)
        {
            // Overload for a MultiDimArray source, whose memory pointer is passed alongside so the
            // recursion can read it directly.
            int localNumDim = numdim;
            int[] currentIndices = new int[localNumDim];
            int[] arrayIndices = new int[localNumDim];
            EnumerateToSetSlice(0, indices[0][0], indices, strides, arrayToCopy, arrMemPtr, destMemPtr, currentIndices, arrayIndices);
        }

        [CLSCompliant(false)]
        protected int MinDim()
        {
            // The smaller of the first two extents; a 3x5 array gives 3.
            int rows = sizedim0;
            int cols = sizedim1;
            return rows >= cols ? cols : rows;
        }


        [CLSCompliant(false)]
        protected void CheckDiagonal(int mindim, [MarshalAs(UnmanagedType.U1)] bool isVector, long diagonalLength)
        {
            // Accepts only 2-D arrays, a vector input and a diagonal length equal to mindim. In a
            // 3x5 array the diagonal must have 3 elements.
            if (numdim > 2 )
            {
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
            }
            else
            {
                // This isVector is the parameter, which hides the field; it describes the input
                // array, not this one.
                if (!isVector)
                {
                    throw new ArgumentException(ArrayExceptStrings.inputArray1D);
                }
                else
                {
                    if (diagonalLength != mindim)
                    {
                        throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);
                    }
                }
            }
        }

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe bool SetFromArray(double* thisMemPtr, IArrayBase inputArray, IList<int> sizes)
        {
            // Tries the element types in order: double, float, int, bool, object, then complex.
            // The first converter that returns true ends the chain, and false means no converter
            // accepted the input.
            bool matched = TrySetFromDoubleArray(thisMemPtr, inputArray, sizes);
            if (!matched)
            {
                matched = TrySetFromFloatArray(thisMemPtr, inputArray, sizes);
                if (!matched)
                {
                    matched = TrySetFromIntArray(thisMemPtr, inputArray, sizes);
                    if (!matched)
                    {
                        matched = TrySetFromBoolArray(thisMemPtr, inputArray, sizes);
                        if (!matched)
                        {
                            matched = TrySetFromObjectArray(thisMemPtr, inputArray, sizes);
                            if (!matched)
                            {
                                matched = TrySetFromComplexArray(thisMemPtr, inputArray, sizes);
                            }
                        }
                    }
                }
            }
            return matched;
        }

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe bool SetFromArray(double* thisMemPtr, IArrayBase inputArray, int numRows, int numCols)
        {
            // An IArray<double> input takes the same-type copy directly. Any other input falls
            // through the same converter chain as the sizes overload.
            IArray<double> arrayConvert = inputArray as IArray<double>;
            if (null != arrayConvert)
            {
                SetArrayValsSameType(thisMemPtr, arrayConvert, numRows, numCols);
                return true;
            }
            else
            {
                bool matched = TrySetFromDoubleArray(thisMemPtr, inputArray, numRows, numCols);
                if (!matched)
                {
                    matched = TrySetFromFloatArray(thisMemPtr, inputArray, numRows, numCols);
                    if (!matched)
                    {
                        matched = TrySetFromIntArray(thisMemPtr, inputArray, numRows, numCols);
                        if (!matched)
                        {
                            matched = TrySetFromBoolArray(thisMemPtr, inputArray, numRows, numCols);
                            if (!matched)
                            {
                                matched = TrySetFromObjectArray(thisMemPtr, inputArray, numRows, numCols);
                                if (!matched)
                                {
                                    matched = TrySetFromComplexArray(thisMemPtr, inputArray, numRows, numCols);
                                }
                            }
                        }
                    }
                }
                return matched;
            }
        }

        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        private unsafe void GetStartStopStepFromSlice(ISlice slice, int* start, int* stop, int* step)
        {
            // A null slice means the whole range, 0 to len - 1 with step 1. Otherwise the slice
            // resolves its start and stop against len narrowed to int. Results are written through
            // the caller's pointers.
            int len2 = (int)len;
            if (slice != null)
            {
                *start = slice.Start(len2);
                *stop = slice.Stop(len2);
                *step = slice.Step();
            }
            else
            {
                *start = 0;
                *stop = len2 - 1;
                *step = 1;
            }
        }

        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        private unsafe void GetStartStopStepFromSlice(ISlice rowSlice, ISlice colSlice, int* rowStart, int* rowStop, int* rowStep, int* colStart, int* colStop, int* colStep)
        {
            // Resolves row and column bounds separately against sizedim0 and sizedim1, with a null
            // slice covering that whole dimension with step 1.
            if (rowSlice != null)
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
            if (colSlice != null)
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

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool IsSquare()
        {
            // Compares only the first two extents.
            return (sizedim0 == sizedim1);
        }


        [SecurityPermission(SecurityAction.LinkDemand)]
        protected void CheckUpdateIndices(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            // Zero extents are rejected first, then negative starts. lastRow and lastCol may equal
            // the row and column counts; only larger values throw.
            int localsize0 = sizedim0;
            if (localsize0 == 0)
            {
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
            }
            int localsize1 = sizedim1;
            if (localsize1 == 0)
            {
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
            }
            if (firstRow < 0 || firstCol < 0)
            {
                throw new ArgumentException(ArrayExceptStrings.startNeg);
            }
            else if (lastRow > localsize0)
            {
                throw new ArgumentException(ArrayExceptStrings.tooSmallRows);
            }
            else if (lastCol > localsize1)
            {
                throw new ArgumentException(ArrayExceptStrings.tooSmallCols);
            }
        }

        [CLSCompliant(false)]
        protected int[] GetBroadcastSizeForSlicing(MultiDimArray copyArray, int[] copySizes, int[] thisSizes)
        {
            // Checks that a source shape can be broadcast onto this shape and returns this shape.
            // Trailing source dimensions must match or be 1, and extra leading source dimensions
            // must be 1. For this [2,3,4], [3,1] and [1,3,4] pass, while [5,3,4] throws.
            int localNumDim = numdim;
            int[] resultSizes = new int[localNumDim];
            int thisindex = thisSizes.Length - 1;
            int copyindex = copySizes.Length - 1;
            int resultIndex = localNumDim - 1;
            bool isValid = true;

            while (thisindex >= 0)
            {
                if (copyindex < 0)
                {
                    break;
                }
                int thisDimSize = thisSizes[thisindex];
                int copyDimSize = copySizes[copyindex];
                if (thisDimSize != copyDimSize
                        && copyDimSize != 1)
                {
                    isValid = false;
                    break;
                }
                resultSizes[resultIndex] = thisDimSize;
                thisindex--;
                copyindex--;
                resultIndex--;
            }

            // Source dimensions left over after pairing are accepted only when every one of them
            // is 1.
            if (copyindex >= 0)
            {
                for (; copyindex >= 0; copyindex--)
                {
                    int copyDimSize = copySizes[copyindex];
                    if (copyDimSize != 1)
                    {
                        isValid = false;
                        break;
                    }
                }
            }

            if (!isValid)
            {
                throw new ArgumentException(ArrayExceptStrings.broadcastSize);
            }

            // left over dimensions: this must be larger
            if (thisindex >= 0)
            {
                // This array's unpaired leading dimensions are copied into the front of the result
                // unchanged.
                int tempIndex = resultIndex - thisindex;
                for (int i = thisindex; i >= 0; i--)
                {
                    resultSizes[tempIndex + i] = thisSizes[i];
                }
            }
            return resultSizes;
        }


        [CLSCompliant(false)]
        protected void GetBroadcastSizeForSlicing(int otherSize0, int otherSize1, ref int resultSize0, ref int resultSize1)
        {
            int localsizedim0 = sizedim0;
            int localsizedim1 = sizedim1;

            // The 2-D form: each source extent must equal this extent or be 1, and the result is
            // always this array's own size.
            if ((localsizedim0 != otherSize0 && otherSize0 != 1)
                || (localsizedim1 != otherSize1 && otherSize1 != 1))
            {
                throw new ArgumentException(ArrayExceptStrings.broadcastSize);
            }

            resultSize0 = localsizedim0;
            resultSize1 = localsizedim1;

        }

        [SecurityPermission(SecurityAction.LinkDemand)]
        protected void CheckColSize2D(IList<int> rows, int arraySize0, int arraySize1)
        {
            // arraySize0 must equal this row count, and the list's length must equal arraySize1.
            if (sizedim0 != arraySize0)
            {
                throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
            }
            if (rows.Count != arraySize1)
            {
                throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
            }
        }


        [SecurityPermission(SecurityAction.LinkDemand)]
        protected void CheckRowSize2D(IList<int> rows, int arraySize0, int arraySize1)
        {
            // The mirror of CheckColSize2D: arraySize1 must equal this column count, and the
            // list's length must equal arraySize0.
            if (sizedim1 != arraySize1)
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
