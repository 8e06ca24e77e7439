/*
 * Reads, writes, slices and bulk-copies double elements whose memory is reached only through a raw
 * pointer handed in on each call. This class holds just the layout: an offset plus a size and
 * stride per dimension. Arrays of rank two or less use the shortcut fields sizedim0/sizedim1 and
 * stride0/stride1, while higher ranks go through MultiDim. The checked Get and Set variants
 * validate subscripts and then call the unchecked ones. Every whole-array loop and index-list walk
 * ends in those same element accessors or in a position computed from offset and strides, so views
 * with any strides or offset read and write correctly.
 */
namespace Numerics.Array
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Numerics;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Security.Permissions;
    using System.Text;

    /// <summary>
    /// The rest of the double storage class: element access, the serialization constructor, the
    /// recursive index walks, the typed copy attempts and the whole-array copies that
    /// NativeDoubleArray calls with its memory pointer.
    /// </summary>
    internal partial class MultiDimArray
    {
        #region Serialization

        /// <summary>
        /// Reads the keys GetObjectData writes and rebuilds len, isVector and hasZeroSize, which
        /// are not stored.
        /// </summary>
        protected MultiDimArray(SerializationInfo info, StreamingContext context)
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

            // For rank above two the length is the product of the MultiDim sizes, for example 2, 3
            // and 4 give 24, and any zero-sized dimension makes it 0.
            if (numdim > 2)
            {
                len = 1;
                foreach (int d in MultiDim.sizes)
                {
                    len *= d;
                }
            }
            else
            {
                // The cast to long comes before the multiply, so sizes such as 100000 by 100000 do
                // not overflow int arithmetic.
                len = (long)sizedim0 * sizedim1;
            }
            hasZeroSize = (len == 0);
            // A 1x1 array counts as a vector, and no array of rank above two is ever a vector,
            // even when all but one of its sizes are 1.
            isVector = numdim <= 2 && (sizedim0 == 1 || sizedim1 == 1);
        }

        #endregion

        #region Element access

        /// <summary>
        /// Memory position of the element at a linear index, counted in row-major order (the last
        /// dimension varies fastest), so a vector of either orientation is indexed along its length.
        /// </summary>
        [CLSCompliant(false)]
        protected long GetLinearIndex(int index)
        {
            // For rank two or less the linear index is split into row and column by sizedim1; in a
            // 3x4 array index 7 gives row 1 and column 3, in a 5x1 column vector index 3 gives
            // (3,0), and in a 1x5 row vector it gives (0,3).
            if (numdim <= 2)
            {
                return GetIndex(index / sizedim1, index % sizedim1);
            }
            int[] sizes = MultiDim.sizes;
            long result = offset;
            // The loop peels coordinates off from the last dimension; with sizes 2,3,4, index 17
            // gives 1 for the last dimension (17 % 4), then 4 % 3 = 1, then 1 % 2 = 1, so the
            // coordinates are (1,1,1) and each is multiplied by its stride and added to offset.
            for (int d = numdim - 1; d >= 0; d--)
            {
                result += (index % sizes[d]) * MultiDim.strides[d];
                index /= sizes[d];
            }
            return result;
        }

        /// <summary>
        /// Unchecked access: the caller must keep index below len, either through GetCheck or with
        /// a loop bounded by len.
        /// </summary>
        [CLSCompliant(false)]
        internal unsafe double Get(int index, double* memPtr)
        {
            return memPtr[GetLinearIndex(index)];
        }

        [CLSCompliant(false)]
        internal unsafe double Get(int index0, int index1, double* memPtr)
        {
            return memPtr[GetIndex(index0, index1)];
        }

        [CLSCompliant(false)]
        internal unsafe double Get(IList<int> indices, double* memPtr)
        {
            // For rank two or less only the first two list entries are read, so the list must hold
            // at least two.
            if (numdim <= 2)
            {
                return memPtr[GetIndex(indices[0], indices[1])];
            }
            return memPtr[GetIndexMultiDim(indices)];
        }

        [CLSCompliant(false)]
        internal unsafe void Set(int index, double value, double* memPtr)
        {
            memPtr[GetLinearIndex(index)] = value;
        }

        [CLSCompliant(false)]
        internal unsafe void Set(int index0, int index1, double value, double* memPtr)
        {
            memPtr[GetIndex(index0, index1)] = value;
        }

        [CLSCompliant(false)]
        internal unsafe void Set(IList<int> indices, double value, double* memPtr)
        {
            if (numdim <= 2)
            {
                memPtr[GetIndex(indices[0], indices[1])] = value;
            }
            else
            {
                memPtr[GetIndexMultiDim(indices)] = value;
            }
        }

        /// <summary>
        /// The bound is len, so an empty array rejects every index, and negative indices are
        /// rejected as well.
        /// </summary>
        [CLSCompliant(false)]
        protected void CheckLinearIndex(int index)
        {
            if (index < 0 || index >= len)
            {
                throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
            }
        }

        /// <summary>
        /// Two subscripts address a one- or two-dimensional array only.
        /// </summary>
        [CLSCompliant(false)]
        protected void CheckIndices(int index0, int index1)
        {
            // The rank test comes first, so a three-dimensional array given two subscripts gets an
            // ArgumentException, not an out-of-range error.
            if (numdim > 2)
            {
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
            }
            // Each subscript is checked against its own dimension; in a 3x4 array (2,3) passes and
            // (3,0) throws.
            if (index0 < 0 || index0 >= sizedim0 || index1 < 0 || index1 >= sizedim1)
            {
                throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
            }
        }

        [CLSCompliant(false)]
        protected void CheckIndexList(IList<int> indices)
        {
            // Rank two or less needs exactly two subscripts in the list, even for a vector, so a
            // single subscript is rejected here.
            if (numdim <= 2)
            {
                if (indices.Count != 2)
                {
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                }
                CheckIndices(indices[0], indices[1]);
            }
            else
            {
                CheckIndices(indices);
            }
        }

        /// <summary>
        /// Each GetCheck and SetCheck validates first and only then calls the unchecked Get or Set,
        /// so a bad subscript throws before memory is touched.
        /// </summary>
        [CLSCompliant(false)]
        internal unsafe double GetCheck(int index, double* memPtr)
        {
            CheckLinearIndex(index);
            return Get(index, memPtr);
        }

        [CLSCompliant(false)]
        internal unsafe double GetCheck(int index0, int index1, double* memPtr)
        {
            CheckIndices(index0, index1);
            return Get(index0, index1, memPtr);
        }

        [CLSCompliant(false)]
        internal unsafe double GetCheck(IList<int> indices, double* memPtr)
        {
            CheckIndexList(indices);
            return Get(indices, memPtr);
        }

        [CLSCompliant(false)]
        internal unsafe void SetCheck(int index, double value, double* memPtr)
        {
            CheckLinearIndex(index);
            Set(index, value, memPtr);
        }

        [CLSCompliant(false)]
        internal unsafe void SetCheck(int index0, int index1, double value, double* memPtr)
        {
            CheckIndices(index0, index1);
            Set(index0, index1, value, memPtr);
        }

        [CLSCompliant(false)]
        internal unsafe void SetCheck(IList<int> indices, double value, double* memPtr)
        {
            CheckIndexList(indices);
            Set(indices, value, memPtr);
        }

        #endregion

        #region Printing

        /// <summary>
        /// One row of CreateString: as in the sparse arrays' rows, the first and the last output
        /// length of columns, with a count of the columns left out between them. Rows but the
        /// last end with ";" and a newline.
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void BuildRowString(StringBuilder sb, int row, double* memPtr)
        {
            // numToOutput is how many columns are shown at each end; with 10 columns and 3 to
            // output, columns 0-2, the text " ...4 cols... " and columns 7-9 are written.
            int numToOutput = ArrayInternalSettings.GetMaxOutputLength();
            if (!ArrayInternalSettings.GetTruncateMatrixOutput())
            {
                // With truncation off, numToOutput equals the column count, so the first loop
                // prints every column and the second loop starts at sizedim1 and prints none.
                numToOutput = sizedim1;
            }
            if (row != 0)
            {
                sb.Append(" ");
            }
            for (int j = 0; j < Math.Min(numToOutput, sizedim1); j++)
            {
                sb.Append(DoubleOps.FormatVal(Get(row, j, memPtr)) + " ");
            }
            // The marker appears only when more than twice numToOutput columns exist; with 5
            // columns and 3 to output there is no marker and the second loop starts at Max(3, 2) =
            // 3, so each column is printed exactly once.
            if (sizedim1 > numToOutput * 2)
            {
                sb.Append(string.Format(CultureInfo.CurrentCulture, " ...{0} cols... ", sizedim1 - (numToOutput * 2)));
            }
            for (int j = Math.Max(numToOutput, sizedim1 - numToOutput); j < sizedim1; j++)
            {
                sb.Append(DoubleOps.FormatVal(Get(row, j, memPtr)) + " ");
            }
            // Each value is followed by a space, so the last one is dropped before the row
            // separator.
            if (sb[sb.Length - 1] == ' ')
            {
                sb.Remove(sb.Length - 1, 1);
            }
            if (row != sizedim0 - 1)
            {
                sb.Append(";\n");
            }
        }

        #endregion

        #region Index-list walks

        /// <summary>
        /// Walks the index lists from dimension dim on (index is that dimension's first listed
        /// index), copying each addressed element of srcMemPtr to destMemPtr, which moves on one
        /// element per copy, so the gathered elements come out in row-major order.
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void EnumerateIndex(int dim, int index, List<IList<int>> indices, long[] strides, double* srcMemPtr, ref double* destMemPtr, int[] currentIndices)
        {
            // Callers pass the list's first entry as index, so IndexOf returns 0 and the walk
            // covers the whole list, duplicates included, since IndexOf finds the first
            // occurrence.
            IList<int> list = indices[dim];
            for (int k = list.IndexOf(index); k < list.Count; k++)
            {
                currentIndices[dim] = list[k];
                // currentIndices is one shared scratch array; each level overwrites its own slot,
                // so by the last dimension it holds a complete subscript, for example lists {0,2}
                // and {1,3} visit (0,1), (0,3), (2,1), (2,3).
                if (dim == indices.Count - 1)
                {
                    *destMemPtr = srcMemPtr[GetIndexListPosition(currentIndices, strides)];
                    // destMemPtr is passed by ref so this advance is seen by the outer levels;
                    // without ref each nested call would move its own copy and later branches
                    // would overwrite the same places.
                    destMemPtr++;
                }
                else
                {
                    EnumerateIndex(dim + 1, indices[dim + 1][0], indices, strides, srcMemPtr, ref destMemPtr, currentIndices);
                }
            }
        }

        /// <summary>
        /// The same walk, writing value at every addressed element.
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void EnumerateToSetValue(int dim, int index, List<IList<int>> indices, long[] strides, double value, double* destMemPtr, int[] currentIndices)
        {
            IList<int> list = indices[dim];
            for (int k = list.IndexOf(index); k < list.Count; k++)
            {
                currentIndices[dim] = list[k];
                if (dim == indices.Count - 1)
                {
                    // The destination position comes from the subscripts rather than a moving
                    // pointer, so a duplicated index just writes the same element twice.
                    destMemPtr[GetIndexListPosition(currentIndices, strides)] = value;
                }
                else
                {
                    EnumerateToSetValue(dim + 1, indices[dim + 1][0], indices, strides, value, destMemPtr, currentIndices);
                }
            }
        }

        /// <summary>
        /// The same walk, writing the elements of arrayToCopy in flat order (arrayIndices holds the
        /// walk's position in the lists).
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void EnumerateToSetSlice(int dim, int index, List<IList<int>> indices, long[] strides, IArray<double> arrayToCopy, double* destMemPtr, int[] currentIndices, int[] arrayIndices)
        {
            IList<int> list = indices[dim];
            int start = list.IndexOf(index);
            for (int k = start; k < list.Count; k++)
            {
                currentIndices[dim] = list[k];
                // arrayIndices records the position within each list, not the destination
                // subscript; with lists {4,6} and {0,1,2}, destination (6,2) is source position
                // (1,2).
                arrayIndices[dim] = k - start;
                if (dim == indices.Count - 1)
                {
                    // ArrayHelpers.SelectionSource takes that list position and the lists and
                    // supplies the value from arrayToCopy.
                    destMemPtr[GetIndexListPosition(currentIndices, strides)] = ArrayHelpers.SelectionSource(arrayToCopy, arrayIndices, indices);
                }
                else
                {
                    EnumerateToSetSlice(dim + 1, indices[dim + 1][0], indices, strides, arrayToCopy, destMemPtr, currentIndices, arrayIndices);
                }
            }
        }

        [CLSCompliant(false)]
        protected unsafe void EnumerateToSetSlice(int dim, int index, List<IList<int>> indices, long[] strides, MultiDimArray arrayToCopy, double* arrMemPtr, double* destMemPtr, int[] currentIndices, int[] arrayIndices)
        {
            IList<int> list = indices[dim];
            int start = list.IndexOf(index);
            for (int k = start; k < list.Count; k++)
            {
                currentIndices[dim] = list[k];
                arrayIndices[dim] = k - start;
                if (dim == indices.Count - 1)
                {
                    // The list position is flattened by ArrayHelpers.FlatSelection into a linear
                    // index, which arrayToCopy.Get resolves through its own offset and strides, so
                    // the source may be any view; arrMemPtr is the source's memory and destMemPtr
                    // this array's.
                    destMemPtr[GetIndexListPosition(currentIndices, strides)] = arrayToCopy.Get(ArrayHelpers.FlatSelection(arrayIndices, indices), arrMemPtr);
                }
                else
                {
                    EnumerateToSetSlice(dim + 1, indices[dim + 1][0], indices, strides, arrayToCopy, arrMemPtr, destMemPtr, currentIndices, arrayIndices);
                }
            }
        }

        /// <summary>
        /// Position is offset plus each subscript times its stride; with offset 5, strides {4,1}
        /// and subscripts (2,3), it is 5 + 8 + 3 = 16.
        /// </summary>
        private long GetIndexListPosition(int[] currentIndices, long[] strides)
        {
            long position = offset;
            for (int d = 0; d < currentIndices.Length; d++)
            {
                position += currentIndices[d] * strides[d];
            }
            return position;
        }

        /// <summary>
        /// The strides the index walks take: the two shortcut strides, or those of MultiDim.
        /// </summary>
        [CLSCompliant(false)]
        protected long[] GetStrides()
        {
            // For rank above two this returns MultiDim's own array, so a caller that wrote into it
            // would change this array's layout.
            return numdim <= 2 ? new long[] { stride0, stride1 } : MultiDim.strides;
        }

        /// <summary>
        /// One index list per dimension for a slice list (ArrayHelpers.SliceIndexLists).
        /// </summary>
        [CLSCompliant(false)]
        protected List<IList<int>> GetSliceIndexLists(IList<ISlice> slices)
        {
            // Rank two or less passes the two shortcut sizes, higher ranks pass Size, and the
            // vector flag and row-vector test let a single slice fit a vector.
            return ArrayHelpers.SliceIndexLists(slices, numdim <= 2 ? new int[] { sizedim0, sizedim1 } : Size, isVector, sizedim0 == 1);
        }

        #endregion

        #region Slices by slice list

        /// <summary>
        /// Shallow slice by a slice list without index lists or new axes: one slice along a
        /// vector, two for a 2-d array, one per dimension otherwise.
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void GetSlice(MultiDimArray slicedArray, IList<ISlice> slices)
        {
            // For rank two or less a single slice is accepted only on a vector, and every other
            // case needs exactly two slices.
            if (numdim <= 2)
            {
                if (isVector && slices.Count == 1)
                {
                    int first, last, step;
                    GetStartStopStepFromSlice(slices[0], &first, &last, &step);
                    GetSlice(slicedArray, first, last, step);
                    return;
                }
                if (slices.Count != 2)
                {
                    throw new ArgumentException(ArrayExceptStrings.sliceMismatch);
                }
                int r0, r1, rs, c0, c1, cs;
                GetStartStopStepFromSlice(slices[0], slices[1], &r0, &r1, &rs, &c0, &c1, &cs);
                GetSlice(slicedArray, r0, r1, rs, c0, c1, cs);
                return;
            }
            // Higher ranks need exactly one slice per dimension, with no shorthand.
            if (slices.Count != numdim)
            {
                throw new ArgumentException(ArrayExceptStrings.sliceMismatch);
            }
            int[] sizes = new int[numdim];
            long[] strides = new long[numdim];
            int[] steps = new int[numdim];
            int[] minidxs = new int[numdim];
            long newOffset = offset;
            long newLen = 1;
            for (int d = 0; d < numdim; d++)
            {
                int first, last, step;
                // first and last are both kept, so the size is (last - first) / step + 1; on a
                // dimension with stride 4, first 1, last 7 and step 3 keep elements 1, 4 and 7,
                // size 3, with stride 12 and the offset moved by 4. A negative step also works:
                // first 7, last 1, step -3 gives (-6) / -3 + 1 = 3.
                ArrayHelpers.ResolveSlice(slices[d], MultiDim.sizes[d], out first, out last, out step);
                sizes[d] = (last - first) / step + 1;
                strides[d] = MultiDim.strides[d] * step;
                steps[d] = MultiDim.steps[d] * step;
                // With the parent's step 1 and minidx 0, the new minidx equals the first kept
                // index, 1 in the example above.
                minidxs[d] = MultiDim.steps[d] * first + MultiDim.minidxs[d];
                newOffset += first * MultiDim.strides[d];
                newLen *= sizes[d];
            }
            // Only layout fields of slicedArray are written and no element is read or copied, so
            // the slice addresses the same memory as this array.
            slicedArray.MultiDim = new MultiDimIndex(sizes, strides, steps, minidxs, false);
            slicedArray.numdim = numdim;
            slicedArray.len = newLen;
            slicedArray.offset = newOffset;
            // The shortcut fields are filled from the first two dimensions so they agree with the
            // new MultiDim.
            slicedArray.sizedim0 = sizes[0];
            slicedArray.sizedim1 = sizes[1];
            slicedArray.stride0 = strides[0];
            slicedArray.stride1 = strides[1];
            slicedArray.step0 = steps[0];
            slicedArray.step1 = steps[1];
            slicedArray.minidx0 = minidxs[0];
            slicedArray.minidx1 = minidxs[1];
        }

        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void SetSliceValue(IList<ISlice> slices, double* thisMemPtr, double value)
        {
            // Index lists and strides both come from this array's layout, so the values land in
            // this array's memory at its offset.
            FillSliceWithValue(GetSliceIndexLists(slices), GetStrides(), value, thisMemPtr);
        }

        /// <summary>
        /// The source must have as many elements as the slices select (ArrayHelpers.CheckSelectionCount).
        /// </summary>
        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void SetSliceFast(IList<ISlice> slices, double* thisMemPtr, MultiDimArray arrayToCopy, double* arrayToCopyMemPtr)
        {
            List<IList<int>> indices = GetSliceIndexLists(slices);
            // The selection size is compared with the source's len before FillSliceFromArray is
            // called; the Fast form reads a MultiDimArray through its pointer, while the Slow form
            // below takes any IArray<double> and counts with NumElements.
            ArrayHelpers.CheckSelectionCount(indices, arrayToCopy.len);
            FillSliceFromArray(indices, GetStrides(), arrayToCopy, arrayToCopyMemPtr, thisMemPtr);
        }

        [CLSCompliant(false)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected unsafe void SetSliceSlow(IList<ISlice> slices, double* thisMemPtr, IArray<double> arrayToCopy)
        {
            List<IList<int>> indices = GetSliceIndexLists(slices);
            ArrayHelpers.CheckSelectionCount(indices, arrayToCopy.NumElements);
            FillSliceFromArray(indices, GetStrides(), arrayToCopy, thisMemPtr);
        }

        #endregion

        #region Whole-array reads

        [CLSCompliant(false)]
        protected unsafe double[,] ToSystemArray(double* memPtr)
        {
            // The result is a fresh managed array in row and column order, whatever the strides
            // and offset of this array.
            double[,] result = new double[sizedim0, sizedim1];
            for (int i = 0; i < sizedim0; i++)
            {
                for (int j = 0; j < sizedim1; j++)
                {
                    result[i, j] = Get(i, j, memPtr);
                }
            }
            return result;
        }

        /// <summary>
        /// MarshalAs(UnmanagedType.U1) makes the bool cross into native code as one byte instead of
        /// the four-byte Win32 BOOL.
        /// </summary>
        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool Contains(double value, double* memPtr)
        {
            // The search uses ==, so NaN is never found even when stored, and -0.0 matches 0.0.
            return IndexOf(value, memPtr) >= 0;
        }

        /// <summary>
        /// Linear (row-major) index of the first element equal to value, or -1.
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe int IndexOf(double value, double* memPtr)
        {
            // Going through the linear Get visits elements in row-major order regardless of memory
            // layout, so the returned index is a logical one.
            for (int i = 0; i < len; i++)
            {
                if (Get(i, memPtr) == value)
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion

        #region Whole-array writes

        /// <summary>
        /// Copies every element into the same position of destArray, whatever its layout.
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void CopyTo(double* memPtr, MultiDimArray destArray, double* destMemPtr)
        {
            // Both sides use linear indices, so element i of this array goes to element i of
            // destArray in its own row-major order; a 2x3 source fills a 3x2 destination row by
            // row, and destArray must hold at least len elements.
            for (int i = 0; i < len; i++)
            {
                destArray.Set(i, Get(i, memPtr), destMemPtr);
            }
        }

        /// <summary>
        /// Copies every element, in row-major order, into the packed rows of destArray.
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void CopyDeep(double* memPtr, MultiDimArray destArray, double* destMemPtr)
        {
            // The write starts at destArray.offset and ignores its strides, so the result matches
            // destArray's layout only when its rows are packed one after another.
            CopyPacked(memPtr, destMemPtr + destArray.offset);
        }

        /// <summary>
        /// Writes every element, in row-major order, to consecutive places from dest on.
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void CopyPacked(double* memPtr, double* dest)
        {
            // Both branches produce row-major order; dest moves on one double per element, so it
            // needs room for len values.
            if (numdim <= 2)
            {
                for (int i = 0; i < sizedim0; i++)
                {
                    for (int j = 0; j < sizedim1; j++)
                    {
                        *dest++ = Get(i, j, memPtr);
                    }
                }
            }
            else
            {
                for (int i = 0; i < len; i++)
                {
                    *dest++ = Get(i, memPtr);
                }
            }
        }

        /// <summary>
        /// Overlays arrayToCopy onto this array with its (0,0) at (firstRow, firstCol).
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void UpdateFast(int firstRow, int firstCol, double* thisMemPtr, MultiDimArray arrayToCopy, double* arrayToCopyMemPtr)
        {
            // lastRow and lastCol are exclusive; a 2x3 source placed at (1,2) covers rows 1-2 and
            // columns 2-4.
            int lastRow = arrayToCopy.sizedim0 + firstRow;
            int lastCol = arrayToCopy.sizedim1 + firstCol;
            CheckUpdateIndices(firstRow, lastRow, firstCol, lastCol);
            for (int i = firstRow; i < lastRow; i++)
            {
                for (int j = firstCol; j < lastCol; j++)
                {
                    // The range is checked once before the loops, so the unchecked Set is used per
                    // element.
                    Set(i, j, arrayToCopy.Get(i - firstRow, j - firstCol, arrayToCopyMemPtr), thisMemPtr);
                }
            }
        }

        [CLSCompliant(false)]
        protected unsafe void UpdateSlow(int firstRow, int firstCol, double* thisMemPtr, IArray<double> arrayToCopy)
        {
            // The slow form reads the source through its two-subscript indexer instead of its
            // memory pointer.
            int lastRow = arrayToCopy.size0 + firstRow;
            int lastCol = arrayToCopy.size1 + firstCol;
            CheckUpdateIndices(firstRow, lastRow, firstCol, lastCol);
            for (int i = firstRow; i < lastRow; i++)
            {
                for (int j = firstCol; j < lastCol; j++)
                {
                    Set(i, j, arrayToCopy[i - firstRow, j - firstCol], thisMemPtr);
                }
            }
        }

        /// <summary>
        /// Row k of arrayToCopy goes to row rowsToSet[k].
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void SetRowsFast(IList<int> rowsToSet, double* thisMemPtr, MultiDimArray arrayToCopy, double* arrayToCopyMemPtr)
        {
            // Rows are written with SetCheck, so each destination subscript is range-checked; with
            // rowsToSet {3,0} source row 0 lands in row 3 and source row 1 in row 0, and a
            // repeated row number keeps the later source row.
            CheckRowSize2D(rowsToSet, arrayToCopy.sizedim0, arrayToCopy.sizedim1);
            for (int k = 0; k < rowsToSet.Count; k++)
            {
                // Every column of this array is written, and the source is read at the same column
                // j.
                for (int j = 0; j < sizedim1; j++)
                {
                    SetCheck(rowsToSet[k], j, arrayToCopy.Get(k, j, arrayToCopyMemPtr), thisMemPtr);
                }
            }
        }

        [CLSCompliant(false)]
        protected unsafe void SetRowsSlow(IList<int> rowsToSet, double* thisMemPtr, IArray<double> arrayToCopy)
        {
            CheckRowSize2D(rowsToSet, arrayToCopy.size0, arrayToCopy.size1);
            for (int k = 0; k < rowsToSet.Count; k++)
            {
                for (int j = 0; j < sizedim1; j++)
                {
                    SetCheck(rowsToSet[k], j, arrayToCopy[k, j], thisMemPtr);
                }
            }
        }

        /// <summary>
        /// Column k of arrayToCopy goes to column colsToSet[k].
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void SetColsFast(IList<int> colsToSet, double* thisMemPtr, MultiDimArray arrayToCopy, double* arrayToCopyMemPtr)
        {
            // Columns follow the same rule as rows: source column k goes to column colsToSet[k],
            // checked per element and later entries win on repeats.
            CheckColSize2D(colsToSet, arrayToCopy.sizedim0, arrayToCopy.sizedim1);
            for (int k = 0; k < colsToSet.Count; k++)
            {
                for (int i = 0; i < sizedim0; i++)
                {
                    SetCheck(i, colsToSet[k], arrayToCopy.Get(i, k, arrayToCopyMemPtr), thisMemPtr);
                }
            }
        }

        [CLSCompliant(false)]
        protected unsafe void SetColsSlow(IList<int> colsToSet, double* thisMemPtr, IArray<double> arrayToCopy)
        {
            CheckColSize2D(colsToSet, arrayToCopy.size0, arrayToCopy.size1);
            for (int k = 0; k < colsToSet.Count; k++)
            {
                for (int i = 0; i < sizedim0; i++)
                {
                    SetCheck(i, colsToSet[k], arrayToCopy[i, k], thisMemPtr);
                }
            }
        }

        [CLSCompliant(false)]
        protected unsafe void SetDiagonalFast(double* thisMemPtr, MultiDimArray diagonal, double* diagonalMemPtr)
        {
            // The diagonal is read by linear index, so a row vector and a column vector fill the
            // main diagonal (i,i) the same way, for i below mindim.
            int mindim = MinDim();
            CheckDiagonal(mindim, diagonal.isVector, diagonal.len);
            for (int i = 0; i < mindim; i++)
            {
                Set(i, i, diagonal.Get(i, diagonalMemPtr), thisMemPtr);
            }
        }

        [CLSCompliant(false)]
        protected unsafe void SetDiagonalSlow(double* thisMemPtr, IArray<double> diagonal)
        {
            int mindim = MinDim();
            // The vector test is rebuilt from the interface the same way the deserializing
            // constructor sets isVector.
            CheckDiagonal(mindim, diagonal.NumDim <= 2 && (diagonal.size0 == 1 || diagonal.size1 == 1), diagonal.NumElements);
            for (int i = 0; i < mindim; i++)
            {
                Set(i, i, diagonal[i], thisMemPtr);
            }
        }

        /// <summary>
        /// Fills this array from arrayToCopy, repeating it along each dimension where it has size
        /// 1 (dimensions are aligned from the last).
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void BroadcastCopyFast(double* thisMemPtr, MultiDimArray arrayToCopy, double* arrayToCopyMemPtr)
        {
            // In the two-dimensional case a size-1 source dimension is pinned to subscript 0; a
            // 1x3 source into a 4x3 array writes source row 0 into every row.
            if (numdim <= 2 && arrayToCopy.numdim <= 2)
            {
                int size0 = 0, size1 = 0;
                GetBroadcastSizeForSlicing(arrayToCopy.sizedim0, arrayToCopy.sizedim1, ref size0, ref size1);
                for (int i = 0; i < size0; i++)
                {
                    for (int j = 0; j < size1; j++)
                    {
                        Set(i, j, arrayToCopy.Get(arrayToCopy.sizedim0 == 1 ? 0 : i, arrayToCopy.sizedim1 == 1 ? 0 : j, arrayToCopyMemPtr), thisMemPtr);
                    }
                }
                return;
            }
            int[] thisSizes = Size;
            int[] copySizes = arrayToCopy.Size;
            GetBroadcastSizeForSlicing(arrayToCopy, copySizes, thisSizes);
            int[] copyIndices = new int[copySizes.Length];
            // lead aligns the source with this array's trailing dimensions; with this at 2x3x4 and
            // the source 3x1, lead is 1 and subscript (1,2,3) reads the source at (2,0).
            int lead = thisSizes.Length - copySizes.Length;
            // The enumerator yields every subscript tuple of thisSizes; copyIndices is reused each
            // time because Get reads it right away.
            MultiDimIndexEnumerator enumer = new MultiDimIndexEnumerator(thisSizes, len);
            while (enumer.MoveNext())
            {
                IList<int> indices = enumer.Current;
                for (int d = 0; d < copySizes.Length; d++)
                {
                    copyIndices[d] = copySizes[d] == 1 ? 0 : indices[d + lead];
                }
                Set(indices, arrayToCopy.Get(copyIndices, arrayToCopyMemPtr), thisMemPtr);
            }
        }

        [CLSCompliant(false)]
        protected unsafe void BroadcastCopySlow(double* thisMemPtr, IArray<double> arrayToCopy)
        {
            // The slow form handles only two subscripts, reading the source through its indexer
            // with the same pinning of size-1 dimensions.
            int size0 = 0, size1 = 0;
            GetBroadcastSizeForSlicing(arrayToCopy.size0, arrayToCopy.size1, ref size0, ref size1);
            for (int i = 0; i < size0; i++)
            {
                for (int j = 0; j < size1; j++)
                {
                    Set(i, j, arrayToCopy[arrayToCopy.size0 == 1 ? 0 : i, arrayToCopy.size1 == 1 ? 0 : j], thisMemPtr);
                }
            }
        }

        /// <summary>
        /// Fills the freshly sized array from a rectangular System.Array of any rank and numeric
        /// element type.
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void SetFromSystemArray(double* thisMemPtr, System.Array inputArray)
        {
            // A one-dimensional input is read by linear index, so it fills this array in row-major
            // order whatever its shape, and must hold at least len elements.
            if (inputArray.Rank == 1)
            {
                for (int i = 0; i < len; i++)
                {
                    Set(i, DoubleOps.ConvertVal(inputArray.GetValue(i)), thisMemPtr);
                }
            }
            else if (inputArray.Rank == 2)
            {
                for (int i = 0; i < sizedim0; i++)
                {
                    for (int j = 0; j < sizedim1; j++)
                    {
                        Set(i, j, DoubleOps.ConvertVal(inputArray.GetValue(i, j)), thisMemPtr);
                    }
                }
            }
            else
            {
                // Each subscript is copied into an int[] because Array.GetValue takes an int
                // array, and the same array then serves as the IList for Set.
                MultiDimIndexEnumerator enumer = new MultiDimIndexEnumerator(MultiDim.sizes, len);
                int[] index = new int[numdim];
                while (enumer.MoveNext())
                {
                    enumer.Current.CopyTo(index, 0);
                    Set(index, DoubleOps.ConvertVal(inputArray.GetValue(index)), thisMemPtr);
                }
            }
        }

        /// <summary>
        /// Fills the freshly sized array from values listed in row-major order.
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void SetFromList(double* thisMemPtr, IList<double> values)
        {
            // values must hold at least len entries; any beyond that are ignored.
            for (int i = 0; i < len; i++)
            {
                Set(i, values[i], thisMemPtr);
            }
        }

        #endregion

        #region Typed copy attempts

        /// <summary>
        /// Copies a same-type source of numRows x numCols.
        /// </summary>
        [CLSCompliant(false)]
        protected unsafe void SetArrayValsSameType(double* thisMemPtr, IArray<double> inputArray, int numRows, int numCols)
        {
            // The loops use numRows and numCols as given, not this array's sizes, and the Set is
            // unchecked, so the caller must keep them within both arrays.
            for (int i = 0; i < numRows; i++)
            {
                for (int j = 0; j < numCols; j++)
                {
                    Set(i, j, inputArray[i, j], thisMemPtr);
                }
            }
        }

        // Each attempt tries one source element type (double, float, int, bool, object, Complex
        // through its real part) and returns false when the source is of another type.
        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool TrySetFromDoubleArray(double* thisMemPtr, IArrayBase inputArray, int numRows, int numCols)
        {
            return SetFromArrayConverted<double>(thisMemPtr, inputArray, numRows, numCols, v => v);
        }

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool TrySetFromFloatArray(double* thisMemPtr, IArrayBase inputArray, int numRows, int numCols)
        {
            return SetFromArrayConverted<float>(thisMemPtr, inputArray, numRows, numCols, v => v);
        }

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool TrySetFromIntArray(double* thisMemPtr, IArrayBase inputArray, int numRows, int numCols)
        {
            return SetFromArrayConverted<int>(thisMemPtr, inputArray, numRows, numCols, v => v);
        }

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool TrySetFromBoolArray(double* thisMemPtr, IArrayBase inputArray, int numRows, int numCols)
        {
            // true is stored as 1.0 and false as 0.0.
            return SetFromArrayConverted<bool>(thisMemPtr, inputArray, numRows, numCols, v => v ? 1.0 : 0.0);
        }

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool TrySetFromObjectArray(double* thisMemPtr, IArrayBase inputArray, int numRows, int numCols)
        {
            return SetFromArrayConverted<object>(thisMemPtr, inputArray, numRows, numCols, DoubleOps.ConvertVal);
        }

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool TrySetFromComplexArray(double* thisMemPtr, IArrayBase inputArray, int numRows, int numCols)
        {
            return SetFromArrayConverted<Complex>(thisMemPtr, inputArray, numRows, numCols, v => v.Real);
        }

        /// <summary>
        /// These overloads walk every subscript tuple of sizes instead of rows and columns.
        /// </summary>
        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool TrySetFromDoubleArray(double* thisMemPtr, IArrayBase inputArray, IList<int> sizes)
        {
            return SetFromArrayConverted<double>(thisMemPtr, inputArray, sizes, v => v);
        }

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool TrySetFromFloatArray(double* thisMemPtr, IArrayBase inputArray, IList<int> sizes)
        {
            return SetFromArrayConverted<float>(thisMemPtr, inputArray, sizes, v => v);
        }

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool TrySetFromIntArray(double* thisMemPtr, IArrayBase inputArray, IList<int> sizes)
        {
            return SetFromArrayConverted<int>(thisMemPtr, inputArray, sizes, v => v);
        }

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool TrySetFromBoolArray(double* thisMemPtr, IArrayBase inputArray, IList<int> sizes)
        {
            return SetFromArrayConverted<bool>(thisMemPtr, inputArray, sizes, v => v ? 1.0 : 0.0);
        }

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool TrySetFromObjectArray(double* thisMemPtr, IArrayBase inputArray, IList<int> sizes)
        {
            return SetFromArrayConverted<object>(thisMemPtr, inputArray, sizes, DoubleOps.ConvertVal);
        }

        [CLSCompliant(false)]
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool TrySetFromComplexArray(double* thisMemPtr, IArrayBase inputArray, IList<int> sizes)
        {
            return SetFromArrayConverted<Complex>(thisMemPtr, inputArray, sizes, v => v.Real);
        }

        private unsafe bool SetFromArrayConverted<T>(double* thisMemPtr, IArrayBase inputArray, int numRows, int numCols, Func<T, double> convert)
        {
            // The as-cast decides the attempt; a source of another element type, or a null one,
            // returns false before anything is written, so callers can try one type after another.
            IArray<T> source = inputArray as IArray<T>;
            if (source == null)
            {
                return false;
            }
            for (int i = 0; i < numRows; i++)
            {
                for (int j = 0; j < numCols; j++)
                {
                    // Each element goes through the delegate; int and float widen to double
                    // without loss.
                    Set(i, j, convert(source[i, j]), thisMemPtr);
                }
            }
            return true;
        }

        private unsafe bool SetFromArrayConverted<T>(double* thisMemPtr, IArrayBase inputArray, IList<int> sizes, Func<T, double> convert)
        {
            IArray<T> source = inputArray as IArray<T>;
            if (source == null)
            {
                return false;
            }
            // The enumerator runs over sizes with this array's len as its count, and the same
            // tuple addresses both arrays, so sizes must fit the source and this array alike.
            MultiDimIndexEnumerator enumer = new MultiDimIndexEnumerator(sizes, len);
            while (enumer.MoveNext())
            {
                IList<int> indices = enumer.Current;
                Set(indices, convert(source[indices]), thisMemPtr);
            }
            return true;
        }

        #endregion
    }
}
