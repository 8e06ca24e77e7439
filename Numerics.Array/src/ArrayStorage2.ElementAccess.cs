#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;

#endregion

namespace Numerics.Array
{
    /// <summary>
    /// The rest of the complex storage: layout set-up for N dimensions, element access, the
    /// recursive index-list walks, the string form and the converters that ArrayStorage2.cs and
    /// ArrayStorage2.GetSlice.cs call.
    /// </summary>
    partial class ArrayStorage2
    {
        /// <summary>
        /// Reads back what GetObjectData wrote. len, isVector and hasZeroSize are not written;
        /// they follow from the sizes.
        /// </summary>
        protected ArrayStorage2(SerializationInfo info, StreamingContext context)
        {
            sizedim0 = info.GetInt32("sd0");
            sizedim1 = info.GetInt32("sd1");
            stride0 = IntTSerializer.Get(info, "str0");
            stride1 = IntTSerializer.Get(info, "str1");
            step0 = info.GetInt32("st0");
            step1 = info.GetInt32("st1");
            minidx0 = info.GetInt32("mi0");
            minidx1 = info.GetInt32("mi1");
            offset = IntTSerializer.Get(info, "of");
            numdim = info.GetInt32("numdim");
            MultiDim = (MultiDimIndex)info.GetValue("multidim", typeof(MultiDimIndex));
            len = numdim > 2 ? MultiDim.numElements : (Int64)sizedim0 * sizedim1;
            isVector = numdim <= 2 && (sizedim0 == 1 || sizedim1 == 1);
            hasZeroSize = len == 0;
        }

        /// <summary>
        /// Returns a new array on each call, so callers may change it. Two-dimensional arrays
        /// answer from sizedim0/sizedim1; every other rank needs MultiDim.
        /// </summary>
        public virtual Int32[] Size
        {
            get
            {
                if (numdim <= 2)
                    return new Int32[] { sizedim0, sizedim1 };
                return (Int32[])MultiDim.sizes.Clone();
            }
        }

        /// <summary>
        /// Sets up an N-dimensional row-major layout and returns the element count; for example,
        /// [2,3,4] gives 24. The 2D fields mirror the first two axes.
        /// </summary>
        protected Int64 SizeInitND(IList<Int32> sizes)
        {
            numdim = sizes.Count;
            Int32[] sizesArray = new Int32[numdim];
            sizes.CopyTo(sizesArray, 0);
            Int64 lenel = 1;
            foreach (Int32 size in sizesArray)
            {
                if (size < 0)
                    throw new ArgumentException(ArrayExceptStrings.negIndex);
                lenel *= size;
            }
            if (lenel > Int32.MaxValue)
                throw new ArgumentException(ArrayExceptStrings.createArrayFail);
            hasZeroSize = lenel == 0;
            MultiDim = new MultiDimIndex(sizesArray, lenel);
            len = lenel;
            sizedim0 = sizesArray[0];
            sizedim1 = sizesArray[1];
            minidx1 = minidx0 = 0;
            step1 = step0 = 1;
            offset = 0;
            stride0 = MultiDim.strides[0];
            stride1 = MultiDim.strides[1];
            return lenel;
        }

        /// <summary>
        /// The flat index is offset plus each index times its stride. With offset 0, strides
        /// [12,4,1] and indices [1,2,3], it is 12 + 8 + 3 = 23. No bounds are checked.
        /// </summary>
        protected Int64 GetIndexMultiDim(IList<Int32> indices)
        {
            Int64 index = offset;
            for (Int32 i = 0; i < indices.Count; ++i)
                index += indices[i] * MultiDim.strides[i];
            return index;
        }

        #region Element access
        // Get and Set check nothing; GetCheck and SetCheck check the indices first.

        /// <summary>
        /// A flat index runs along a vector, and row by row, the last index fastest, otherwise.
        /// </summary>
        unsafe protected System.Numerics.Complex Get(Int32 index, System.Numerics.Complex* memPtr)
        {
            return isVector ? memPtr[GetIndex1D(index)] : Get(ArrayHelpers.FlatToIndices(index, Size), memPtr);
        }

        unsafe protected System.Numerics.Complex Get(Int32 index0, Int32 index1, System.Numerics.Complex* memPtr)
        {
            return memPtr[GetIndex(index0, index1)];
        }

        unsafe protected System.Numerics.Complex Get(IList<Int32> indices, System.Numerics.Complex* memPtr)
        {
            if (numdim <= 2)
                return memPtr[GetIndex(indices[0], indices[1])];
            return memPtr[GetIndexMultiDim(indices)];
        }

        unsafe protected void Set(Int32 index, System.Numerics.Complex value, System.Numerics.Complex* memPtr)
        {
            if (isVector)
                memPtr[GetIndex1D(index)] = value;
            else
                Set(ArrayHelpers.FlatToIndices(index, Size), value, memPtr);
        }

        unsafe protected void Set(Int32 index0, Int32 index1, System.Numerics.Complex value, System.Numerics.Complex* memPtr)
        {
            memPtr[GetIndex(index0, index1)] = value;
        }

        unsafe protected void Set(IList<Int32> indices, System.Numerics.Complex value, System.Numerics.Complex* memPtr)
        {
            if (numdim <= 2)
                memPtr[GetIndex(indices[0], indices[1])] = value;
            else
                memPtr[GetIndexMultiDim(indices)] = value;
        }

        private void CheckIndex(Int32 index)
        {
            if (index < 0 || index >= len)
                throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
        }

        private void CheckIndex(Int32 index0, Int32 index1)
        {
            if (numdim > 2)
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
            if (index0 < 0 || index0 >= sizedim0)
                throw new ArgumentOutOfRangeException(ArrayExceptStrings.rowIndex);
            if (index1 < 0 || index1 >= sizedim1)
                throw new ArgumentOutOfRangeException(ArrayExceptStrings.colIndex);
        }

        /// <summary>
        /// A 2D array takes two indices; other ranks take numdim indices. One index is a flat index.
        /// </summary>
        private void CheckIndex(IList<Int32> indices)
        {
            if (numdim > 2)
                CheckIndices(indices);
            else if (indices.Count == 2)
                CheckIndex(indices[0], indices[1]);
            else
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
        }

        unsafe protected System.Numerics.Complex GetCheck(Int32 index, System.Numerics.Complex* memPtr)
        {
            CheckIndex(index);
            return Get(index, memPtr);
        }

        unsafe protected System.Numerics.Complex GetCheck(Int32 index0, Int32 index1, System.Numerics.Complex* memPtr)
        {
            CheckIndex(index0, index1);
            return Get(index0, index1, memPtr);
        }

        unsafe protected System.Numerics.Complex GetCheck(IList<Int32> indices, System.Numerics.Complex* memPtr)
        {
            if (indices.Count == 1)
                return GetCheck(indices[0], memPtr);
            CheckIndex(indices);
            return Get(indices, memPtr);
        }

        unsafe protected void SetCheck(Int32 index, System.Numerics.Complex value, System.Numerics.Complex* memPtr)
        {
            CheckIndex(index);
            Set(index, value, memPtr);
        }

        unsafe protected void SetCheck(Int32 index0, Int32 index1, System.Numerics.Complex value, System.Numerics.Complex* memPtr)
        {
            CheckIndex(index0, index1);
            Set(index0, index1, value, memPtr);
        }

        unsafe protected void SetCheck(IList<Int32> indices, System.Numerics.Complex value, System.Numerics.Complex* memPtr)
        {
            if (indices.Count == 1)
                SetCheck(indices[0], value, memPtr);
            else
            {
                CheckIndex(indices);
                Set(indices, value, memPtr);
            }
        }
        #endregion

        #region Index-list walks
        // indices holds one list of positions per dimension; strides holds this array's memory
        // stride per dimension. Each walk visits every combination in row-major order, with
        // abundleIdx[d] the current position in dimension d and, for the slice setters,
        // arrayIdx[d] its place in the list (the index into the source array). The second
        // argument is the first listed index of dimension dim, as the callers pass it.

        private Int64 GetIndexFromStrides(Int32[] abundleIdx, Int64[] strides)
        {
            Int64 index = offset;
            for (Int32 d = 0; d < abundleIdx.Length; d++)
                index += abundleIdx[d] * strides[d];
            return index;
        }

        /// <summary>
        /// Copies the listed elements of srcMemPtr one after another into destMemPtr.
        /// </summary>
        unsafe protected void EnumerateIndex(Int32 dim, Int32 first, List<IList<Int32>> indices, Int64[] strides,
                                             System.Numerics.Complex* srcMemPtr, ref System.Numerics.Complex* destMemPtr, Int32[] abundleIdx)
        {
            IList<Int32> dimIndices = indices[dim];
            for (Int32 i = 0; i < dimIndices.Count; i++)
            {
                abundleIdx[dim] = dimIndices[i];
                if (dim == indices.Count - 1)
                    *destMemPtr++ = srcMemPtr[GetIndexFromStrides(abundleIdx, strides)];
                else
                    EnumerateIndex(dim + 1, indices[dim + 1][0], indices, strides, srcMemPtr, ref destMemPtr, abundleIdx);
            }
        }

        /// <summary>
        /// Writes value at every listed position of destMemPtr.
        /// </summary>
        unsafe protected void EnumerateToSetValue(Int32 dim, Int32 first, List<IList<Int32>> indices, Int64[] strides,
                                                  System.Numerics.Complex value, System.Numerics.Complex* destMemPtr, Int32[] abundleIdx)
        {
            IList<Int32> dimIndices = indices[dim];
            for (Int32 i = 0; i < dimIndices.Count; i++)
            {
                abundleIdx[dim] = dimIndices[i];
                if (dim == indices.Count - 1)
                    destMemPtr[GetIndexFromStrides(abundleIdx, strides)] = value;
                else
                    EnumerateToSetValue(dim + 1, indices[dim + 1][0], indices, strides, value, destMemPtr, abundleIdx);
            }
        }

        /// <summary>
        /// Writes arrayToCopy at the listed positions of destMemPtr; the source is read in flat
        /// order, whatever its shape (arrayIdx holds the place within the lists).
        /// </summary>
        unsafe protected void EnumerateToSetSlice(Int32 dim, Int32 first, List<IList<Int32>> indices, Int64[] strides,
                                                  IArray<System.Numerics.Complex> arrayToCopy, System.Numerics.Complex* destMemPtr,
                                                  Int32[] abundleIdx, Int32[] arrayIdx)
        {
            IList<Int32> dimIndices = indices[dim];
            for (Int32 i = 0; i < dimIndices.Count; i++)
            {
                abundleIdx[dim] = dimIndices[i];
                arrayIdx[dim] = i;
                if (dim == indices.Count - 1)
                    destMemPtr[GetIndexFromStrides(abundleIdx, strides)] = ArrayHelpers.SelectionSource(arrayToCopy, arrayIdx, indices);
                else
                    EnumerateToSetSlice(dim + 1, indices[dim + 1][0], indices, strides, arrayToCopy, destMemPtr, abundleIdx, arrayIdx);
            }
        }

        /// <summary>
        /// Same as the overload above, reading the source through its own memory pointer.
        /// </summary>
        unsafe protected void EnumerateToSetSlice(Int32 dim, Int32 first, List<IList<Int32>> indices, Int64[] strides,
                                                  ArrayStorage2 arrayToCopy, System.Numerics.Complex* arrMemPtr, System.Numerics.Complex* destMemPtr,
                                                  Int32[] abundleIdx, Int32[] arrayIdx)
        {
            IList<Int32> dimIndices = indices[dim];
            for (Int32 i = 0; i < dimIndices.Count; i++)
            {
                abundleIdx[dim] = dimIndices[i];
                arrayIdx[dim] = i;
                if (dim == indices.Count - 1)
                    destMemPtr[GetIndexFromStrides(abundleIdx, strides)] = arrayToCopy.Get(ArrayHelpers.FlatToIndices(ArrayHelpers.FlatSelection(arrayIdx, indices), arrayToCopy.Size), arrMemPtr);
                else
                    EnumerateToSetSlice(dim + 1, indices[dim + 1][0], indices, strides, arrayToCopy, arrMemPtr, destMemPtr, abundleIdx, arrayIdx);
            }
        }
        #endregion

        /// <summary>
        /// Shallow slice by one ISlice per dimension (a vector also takes a single one). A null
        /// slice selects the whole dimension.
        /// </summary>
        unsafe protected void GetSlice(ArrayStorage2 slicedArray, IList<ISlice> slices)
        {
            Int32 first, last, step, firstCol, lastCol, stepCol;
            if (isVector && slices.Count == 1)
            {
                GetStartStopStepFromSlice(slices[0], &first, &last, &step);
                GetSlice(slicedArray, first, last, step);
            }
            else if (slices.Count != numdim)
                throw new ArgumentException(ArrayExceptStrings.sliceMismatch);
            else if (numdim == 2)
            {
                GetStartStopStepFromSlice(slices[0], slices[1], &first, &last, &step, &firstCol, &lastCol, &stepCol);
                GetSlice(slicedArray, first, last, step, firstCol, lastCol, stepCol);
            }
            else
            {
                Int32 nd = numdim;
                Int32[] sizes = new Int32[nd], steps = new Int32[nd], minidxs = new Int32[nd];
                Int64[] strides = new Int64[nd];
                Int64 newOffset = offset;
                for (Int32 d = 0; d < nd; d++)
                {
                    ArrayHelpers.ResolveSlice(slices[d], MultiDim.sizes[d], out first, out last, out step);
                    sizes[d] = (last - first) / step + 1;
                    strides[d] = MultiDim.strides[d] * step;
                    steps[d] = MultiDim.steps[d] * step;
                    minidxs[d] = MultiDim.steps[d] * first + MultiDim.minidxs[d];
                    newOffset += MultiDim.strides[d] * first;
                }
                MultiDimIndex md = new MultiDimIndex(sizes, strides, steps, minidxs, false);
                slicedArray.MultiDim = md;
                slicedArray.numdim = nd;
                slicedArray.len = md.numElements;
                slicedArray.offset = newOffset;
                slicedArray.isVector = false;
                slicedArray.hasZeroSize = false;
                slicedArray.sizedim0 = sizes[0];
                slicedArray.sizedim1 = sizes[1];
                slicedArray.stride0 = strides[0];
                slicedArray.stride1 = strides[1];
                slicedArray.step0 = steps[0];
                slicedArray.step1 = steps[1];
                slicedArray.minidx0 = minidxs[0];
                slicedArray.minidx1 = minidxs[1];
            }
        }

        /// <summary>
        /// Copies every element of this view, in row-major order, into arrayCopy, which has the
        /// same sizes.
        /// </summary>
        unsafe protected void CopyDeep(System.Numerics.Complex* thisMemPtr, ArrayStorage2 arrayCopy, System.Numerics.Complex* arrayCopyMemPtr)
        {
            if (numdim <= 2)
            {
                for (Int32 i = 0; i < sizedim0; i++)
                    for (Int32 j = 0; j < sizedim1; j++)
                        arrayCopy.Set(i, j, Get(i, j, thisMemPtr), arrayCopyMemPtr);
            }
            else
            {
                MultiDimIndexEnumerator indices = new MultiDimIndexEnumerator(Size, len);
                while (indices.MoveNext())
                    arrayCopy.Set(indices.Current, Get(indices.Current, thisMemPtr), arrayCopyMemPtr);
            }
        }

        #region String form
        /// <summary>
        /// Rows between brackets, separated by ";\n". With truncation on, only the first and last
        /// GetMaxOutputLength()/2 rows are printed, with the number of rows left out between them.
        /// Arrays with more than two dimensions print their first two and get an extra pair of
        /// brackets.
        /// </summary>
        unsafe protected String CreateString(System.Numerics.Complex* memPtr)
        {
            StringBuilder sb = new StringBuilder();
            if (numdim > 2)
                sb.Append("[");
            Int32 numOutputRows = ArrayInternalSettings.GetMaxOutputLength() / 2;
            if (!ArrayInternalSettings.GetTruncateMatrixOutput())
                numOutputRows = sizedim0;

            sb.Append("[");
            Int32 i;
            for (i = 0; i < Math.Min(numOutputRows, sizedim0); i++)
                BuildRowString(sb, i, memPtr);
            if (sizedim0 > numOutputRows * 2)
                sb.Append(String.Format(CultureInfo.CurrentCulture, " ...{0} rows...\n", sizedim0 - numOutputRows * 2));
            for (i = Math.Max(numOutputRows, sizedim0 - numOutputRows); i < sizedim0; i++)
                BuildRowString(sb, i, memPtr);
            sb.Append("]");
            if (numdim > 2)
                sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Appends one row: each value and a space, the first and last GetMaxOutputLength()
        /// columns with the number left out between them when truncation is on. Rows after the
        /// first start with a space; every row but the last ends with ";\n".
        /// </summary>
        unsafe protected void BuildRowString(StringBuilder sb, Int32 row, System.Numerics.Complex* memPtr)
        {
            Int32 maxOutputLength = ArrayInternalSettings.GetMaxOutputLength();
            if (!ArrayInternalSettings.GetTruncateMatrixOutput())
                maxOutputLength = sizedim1;
            if (row != 0)
                sb.Append(" ");
            Int32 col;
            for (col = 0; col < Math.Min(maxOutputLength, sizedim1); col++)
                sb.Append(ComplexOps.FormatVal(Get(row, col, memPtr)) + " ");
            if (sizedim1 > maxOutputLength * 2)
                sb.Append(String.Format(CultureInfo.CurrentCulture, " ...{0} cols... ", sizedim1 - maxOutputLength * 2));
            for (col = Math.Max(maxOutputLength, sizedim1 - maxOutputLength); col < sizedim1; col++)
                sb.Append(ComplexOps.FormatVal(Get(row, col, memPtr)) + " ");
            if (sizedim1 > 0)
                sb.Remove(sb.Length - 1, 1);
            if (row != sizedim0 - 1)
                sb.Append(";\n");
        }
        #endregion

        #region Setting from other arrays
        /// <summary>
        /// Copies a same-type source of numRows x numCols element by element.
        /// </summary>
        unsafe protected void SetArrayValsSameType(System.Numerics.Complex* thisMemPtr, IArray<System.Numerics.Complex> inputArray, Int32 numRows, Int32 numCols)
        {
            for (Int32 i = 0; i < numRows; i++)
                for (Int32 j = 0; j < numCols; j++)
                    Set(i, j, inputArray[i, j], thisMemPtr);
        }

        /// <summary>
        /// Converter for one source element type: false when inputArray is not an IArray of
        /// TYPE, otherwise every element is converted to complex and copied.
        /// </summary>
        unsafe private Boolean SetFromConverted<TYPE>(System.Numerics.Complex* thisMemPtr, IArrayBase inputArray, Int32 numRows, Int32 numCols)
        {
            IArray<TYPE> input = inputArray as IArray<TYPE>;
            if (null == input)
                return false;
            for (Int32 i = 0; i < numRows; i++)
                for (Int32 j = 0; j < numCols; j++)
                    Set(i, j, ComplexOps.ConvertVal(input[i, j]), thisMemPtr);
            return true;
        }

        /// <summary>
        /// N-dimensional form; here the complex source itself is one of the element types.
        /// </summary>
        unsafe private Boolean SetFromConverted<TYPE>(System.Numerics.Complex* thisMemPtr, IArrayBase inputArray, IList<Int32> sizes)
        {
            IArray<TYPE> input = inputArray as IArray<TYPE>;
            if (null == input)
                return false;
            MultiDimIndexEnumerator indices = new MultiDimIndexEnumerator(sizes, len);
            while (indices.MoveNext())
                Set(indices.Current, ComplexOps.ConvertVal(input[indices.Current]), thisMemPtr);
            return true;
        }
        #endregion
    }
}
