using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace Numerics.Array
{
	/// <summary>
	/// Rest of <see cref="StridedArray"/>: element access through the layout fields, the walks
	/// behind index-list slices, row printing, and the copies into and out of the float memory.
	/// </summary>
	internal partial class StridedArray {
		/// <summary>
		/// Reads the layout written by GetObjectData. len, isVector and hasZeroSize are not
		/// written, so they are rebuilt from the sizes.
		/// </summary>
		protected StridedArray(SerializationInfo info, StreamingContext context) {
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
			MultiDimData = (MultiDimIndex) info.GetValue("multidim", typeof(MultiDimIndex));
			len = MultiDimData != null ? MultiDimData.numElements : (long) sizedim0 * (long) sizedim1;
			isVector = MultiDimData == null && (sizedim0 == 1 || sizedim1 == 1);
			hasZeroSize = len == 0;
		}

		#region element access

		/// <summary>
		/// Position in memory of the element at a flat index: along a vector, row by row in a 2D
		/// array, and with the last index changing fastest in an N-D array.
		/// </summary>
		protected long GetIndex1D(int index) {
			if (MultiDimData == null || numdim <= 2) {
				if (sizedim1 == 0) {
					return offset;
				}
				return GetIndex(index / sizedim1, index % sizedim1);
			}
			long pos = offset;
			int[] sizes = MultiDimData.sizes;
			for (int dim = numdim - 1; dim >= 0; dim--) {
				pos += (index % sizes[dim]) * MultiDimData.strides[dim];
				index /= sizes[dim];
			}
			return pos;
		}

		unsafe internal float Get(int index, float* memPtr) {
			return memPtr[GetIndex1D(index)];
		}

		unsafe internal float Get(int index0, int index1, float* memPtr) {
			return memPtr[GetIndex(index0, index1)];
		}

		unsafe internal float Get(IList<int> indices, float* memPtr) {
			return memPtr[GetIndexMultiDim(indices)];
		}

		unsafe internal void Set(int index, float value, float* memPtr) {
			memPtr[GetIndex1D(index)] = value;
		}

		unsafe internal void Set(int index0, int index1, float value, float* memPtr) {
			memPtr[GetIndex(index0, index1)] = value;
		}

		unsafe internal void Set(IList<int> indices, float value, float* memPtr) {
			memPtr[GetIndexMultiDim(indices)] = value;
		}

		/// <summary>
		/// A flat index must lie in [0, number of elements).
		/// </summary>
		protected void CheckIndex(int index) {
			if (index < 0 || index >= len) {
				throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
			}
		}

		/// <summary>
		/// Row and column must lie inside a 2D array; arrays of more dimensions need all their
		/// indices.
		/// </summary>
		protected void CheckIndex(int index0, int index1) {
			if (MultiDimData != null && numdim > 2) {
				throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
			}
			if (index0 < 0 || index0 >= sizedim0) {
				throw new ArgumentOutOfRangeException(ArrayExceptStrings.rowIndex);
			}
			if (index1 < 0 || index1 >= sizedim1) {
				throw new ArgumentOutOfRangeException(ArrayExceptStrings.colIndex);
			}
		}

		unsafe internal float GetCheck(int index, float* memPtr) {
			CheckIndex(index);
			return Get(index, memPtr);
		}

		unsafe internal float GetCheck(int index0, int index1, float* memPtr) {
			CheckIndex(index0, index1);
			return Get(index0, index1, memPtr);
		}

		/// <summary>
		/// One index is a flat index and two are row and column of a 2D array; otherwise there
		/// must be one index per dimension.
		/// </summary>
		unsafe internal float GetCheck(IList<int> indices, float* memPtr) {
			if (indices.Count == 1) {
				return GetCheck(indices[0], memPtr);
			}
			if (indices.Count == 2 && (MultiDimData == null || numdim <= 2)) {
				return GetCheck(indices[0], indices[1], memPtr);
			}
			CheckIndices(indices);
			return Get(indices, memPtr);
		}

		unsafe internal void SetCheck(int index, float value, float* memPtr) {
			CheckIndex(index);
			Set(index, value, memPtr);
		}

		unsafe internal void SetCheck(int index0, int index1, float value, float* memPtr) {
			CheckIndex(index0, index1);
			Set(index0, index1, value, memPtr);
		}

		unsafe internal void SetCheck(IList<int> indices, float value, float* memPtr) {
			if (indices.Count == 1) {
				SetCheck(indices[0], value, memPtr);
			} else if (indices.Count == 2 && (MultiDimData == null || numdim <= 2)) {
				SetCheck(indices[0], indices[1], value, memPtr);
			} else {
				CheckIndices(indices);
				Set(indices, value, memPtr);
			}
		}
		#endregion

		/// <summary>
		/// Appends one row: as in the sparse arrays' rows, the maximum output length of values
		/// from each end, with the count of the columns left out between them, and ";" and a
		/// newline after every row but the last.
		/// </summary>
		unsafe protected void BuildRowString(StringBuilder sb, int row, int size0, int size1, float* memPtr) {
			int maxCols = ArrayInternalSettings.GetMaxOutputLength();
			if (!ArrayInternalSettings.GetTruncateMatrixOutput()) {
				maxCols = size1;
			}
			if (row != 0) {
				sb.Append(" ");
			}
			for (int j = 0; j < Math.Min(maxCols, size1); j++) {
				sb.Append(SingleOps.FormatVal(Get(row, j, memPtr)) + " ");
			}
			if (size1 > maxCols * 2) {
				sb.Append(String.Format(" ...{0} cols... ", size1 - maxCols * 2));
			}
			for (int j = Math.Max(maxCols, size1 - maxCols); j < size1; j++) {
				sb.Append(SingleOps.FormatVal(Get(row, j, memPtr)) + " ");
			}
			if (sb.Length > 0 && sb[sb.Length - 1] == ' ') {
				sb.Remove(sb.Length - 1, 1);
			}
			if (row != size0 - 1) {
				sb.Append(";\n");
			}
		}

		#region walks over index-list slices

		/// <summary>
		/// The memory strides of the dimensions, whatever the number of dimensions.
		/// </summary>
		internal long[] GetStrides() {
			if (MultiDimData != null && numdim > 2) {
				return MultiDimData.strides;
			}
			return new long[] { stride0, stride1 };
		}

		/// <summary>
		/// The sizes of the dimensions, whatever the number of dimensions.
		/// </summary>
		internal int[] GetSizes() {
			if (MultiDimData != null && numdim > 2) {
				return MultiDimData.sizes;
			}
			return new int[] { sizedim0, sizedim1 };
		}

		/// <summary>
		/// Position in memory of the element whose index in each dimension is in locs.
		/// </summary>
		internal long GetIndexStrided(int[] locs, long[] strides) {
			long pos = offset;
			for (int dim = 0; dim < locs.Length; dim++) {
				pos += locs[dim] * strides[dim];
			}
			return pos;
		}

		/// <summary>
		/// Visits, dimension by dimension, every combination of the indices in the lists (index is
		/// the first index of dimension dim) and copies each element, read through strides from
		/// srcMemPtr, to destMemPtr, which moves on by one element each time.
		/// </summary>
		unsafe protected void EnumerateIndex(int dim, int index, List<IList<int>> indices, long[] strides, float* srcMemPtr, ref float* destMemPtr, int[] locs) {
			IList<int> dimIndices = indices[dim];
			for (int i = 0; i < dimIndices.Count; i++) {
				locs[dim] = dimIndices[i];
				if (dim + 1 < indices.Count) {
					EnumerateIndex(dim + 1, indices[dim + 1][0], indices, strides, srcMemPtr, ref destMemPtr, locs);
				} else {
					*destMemPtr = srcMemPtr[GetIndexStrided(locs, strides)];
					destMemPtr++;
				}
			}
		}

		/// <summary>
		/// The same walk, writing value at every element it visits.
		/// </summary>
		unsafe protected void EnumerateToSetValue(int dim, int index, List<IList<int>> indices, long[] strides, float value, float* destMemPtr, int[] locs) {
			IList<int> dimIndices = indices[dim];
			for (int i = 0; i < dimIndices.Count; i++) {
				locs[dim] = dimIndices[i];
				if (dim + 1 < indices.Count) {
					EnumerateToSetValue(dim + 1, indices[dim + 1][0], indices, strides, value, destMemPtr, locs);
				} else {
					destMemPtr[GetIndexStrided(locs, strides)] = value;
				}
			}
		}

		/// <summary>
		/// The same walk, writing the elements of arrayToCopy in flat order (srcLocs holds the
		/// position in the selection).
		/// </summary>
		unsafe protected void EnumerateToSetSlice(int dim, int index, List<IList<int>> indices, long[] strides, IArray<float> arrayToCopy, float* destMemPtr, int[] locs, int[] srcLocs) {
			IList<int> dimIndices = indices[dim];
			for (int i = 0; i < dimIndices.Count; i++) {
				locs[dim] = dimIndices[i];
				srcLocs[dim] = i;
				if (dim + 1 < indices.Count) {
					EnumerateToSetSlice(dim + 1, indices[dim + 1][0], indices, strides, arrayToCopy, destMemPtr, locs, srcLocs);
				} else {
					destMemPtr[GetIndexStrided(locs, strides)] = ArrayHelpers.SelectionSource(arrayToCopy, srcLocs, indices);
				}
			}
		}

		unsafe protected void EnumerateToSetSlice(int dim, int index, List<IList<int>> indices, long[] strides, StridedArray arrayToCopy, float* arrMemPtr, float* destMemPtr, int[] locs, int[] srcLocs) {
			IList<int> dimIndices = indices[dim];
			for (int i = 0; i < dimIndices.Count; i++) {
				locs[dim] = dimIndices[i];
				srcLocs[dim] = i;
				if (dim + 1 < indices.Count) {
					EnumerateToSetSlice(dim + 1, indices[dim + 1][0], indices, strides, arrayToCopy, arrMemPtr, destMemPtr, locs, srcLocs);
				} else {
					destMemPtr[GetIndexStrided(locs, strides)] = arrayToCopy.Get(ArrayHelpers.FlatSelection(srcLocs, indices), arrMemPtr);
				}
			}
		}
		#endregion

		#region slices given as ISlice lists

		/// <summary>
		/// The indices each slice selects, one list per dimension (ArrayHelpers.SliceIndexLists),
		/// with the memory strides of those dimensions.
		/// </summary>
		protected List<IList<int>> GetSliceIndices(IList<ISlice> slices, out long[] strides) {
			strides = GetStrides();
			return ArrayHelpers.SliceIndexLists(slices, GetSizes(), isVector, sizedim0 == 1);
		}

		/// <summary>
		/// Shallow slice by one ISlice per dimension (one for a vector); slices holding index
		/// lists or new axes are handled by the callers.
		/// </summary>
		protected void GetSlice(StridedArray slicedArray, IList<ISlice> slices) {
			if (isVector && slices.Count == 1) {
				int length = (int) len;
				GetSlice(slicedArray, slices[0].Start(length), slices[0].Stop(length), slices[0].Step());
			} else if (slices.Count != numdim) {
				throw new ArgumentException(ArrayExceptStrings.sliceMismatch);
			} else if (MultiDimData == null || numdim <= 2) {
				GetSlice(slicedArray, slices[0].Start(sizedim0), slices[0].Stop(sizedim0), slices[0].Step(),
					slices[1].Start(sizedim1), slices[1].Stop(sizedim1), slices[1].Step());
			} else {
				// Each dimension keeps its own start, size and step; the offset moves to the first
				// element selected.
				int[] sizes = new int[numdim];
				long[] strides = new long[numdim];
				int[] steps = new int[numdim];
				int[] minidxs = new int[numdim];
				long newOffset = offset;
				for (int dim = 0; dim < numdim; dim++) {
					int start, stop, step;
					ArrayHelpers.ResolveSlice(slices[dim], MultiDimData.sizes[dim], out start, out stop, out step);
					sizes[dim] = (stop - start) / step + 1;
					strides[dim] = MultiDimData.strides[dim] * step;
					steps[dim] = MultiDimData.steps[dim] * step;
					minidxs[dim] = MultiDimData.steps[dim] * start + MultiDimData.minidxs[dim];
					newOffset += start * MultiDimData.strides[dim];
				}
				MultiDimIndex md = new MultiDimIndex(sizes, strides, steps, minidxs, false);
				slicedArray.MultiDimData = md;
				slicedArray.numdim = numdim;
				slicedArray.len = md.numElements;
				slicedArray.offset = newOffset;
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

		unsafe protected void SetSliceValue(IList<ISlice> slices, float* thisMemPtr, float value) {
			long[] strides;
			List<IList<int>> indices = GetSliceIndices(slices, out strides);
			FillSliceWithValue(indices, strides, value, thisMemPtr);
		}

		/// <summary>
		/// The array copied in must have as many elements as the slices select; they are taken in
		/// order.
		/// </summary>
		unsafe protected void SetSliceSlow(IList<ISlice> slices, float* thisMemPtr, IArray<float> arrayToCopy) {
			long[] strides;
			List<IList<int>> indices = GetSliceIndices(slices, out strides);
			ArrayHelpers.CheckSelectionCount(indices, arrayToCopy.NumElements);
			FillSliceFromArray(indices, strides, arrayToCopy, thisMemPtr);
		}

		unsafe protected void SetSliceFast(IList<ISlice> slices, float* thisMemPtr, StridedArray arrayToCopy, float* arrayToCopyMemPtr) {
			long[] strides;
			List<IList<int>> indices = GetSliceIndices(slices, out strides);
			ArrayHelpers.CheckSelectionCount(indices, arrayToCopy.len);
			FillSliceFromArray(indices, strides, arrayToCopy, arrayToCopyMemPtr, thisMemPtr);
		}
		#endregion

		#region copies

		/// <summary>
		/// True when the elements lie one after the other from offset, row by row (a vector's
		/// stride along its single row or column does not matter).
		/// </summary>
		internal bool IsPacked() {
			if (MultiDimData != null && numdim > 2) {
				return MultiDimData.contiguous;
			}
			return (stride1 == 1 || sizedim1 <= 1) && (stride0 == sizedim1 || sizedim0 <= 1);
		}

		/// <summary>
		/// Copies every element, in order, into arrayCopy (of the same number of elements),
		/// whatever the layout of either array.
		/// </summary>
		unsafe protected void CopyTo(float* thisMemPtr, StridedArray arrayCopy, float* arrayCopyMemPtr) {
			int count = (int) len;
			for (int i = 0; i < count; i++) {
				arrayCopyMemPtr[arrayCopy.GetIndex1D(i)] = thisMemPtr[GetIndex1D(i)];
			}
		}

		/// <summary>
		/// Copies into arrayCopy, a new packed array of the same size: one block copy when this
		/// array is packed too, else element by element.
		/// </summary>
		unsafe protected void CopyDeep(float* thisMemPtr, StridedArray arrayCopy, float* arrayCopyMemPtr) {
			if (IsPacked()) {
				long bytes = len * sizeof(float);
				Buffer.MemoryCopy(thisMemPtr + offset, arrayCopyMemPtr + arrayCopy.offset, bytes, bytes);
			} else {
				CopyTo(thisMemPtr, arrayCopy, arrayCopyMemPtr);
			}
		}

		/// <summary>
		/// Copies every element into vector in "Fortran order", the first index changing fastest.
		/// </summary>
		unsafe protected void Flatten(float* memPtr, StridedArray vector, float* vectorMemPtr) {
			int[] sizes = GetSizes();
			long[] strides = GetStrides();
			for (int i = 0; i < len; i++) {
				long pos = offset;
				int rest = i;
				for (int dim = 0; dim < sizes.Length; dim++) {
					pos += (rest % sizes[dim]) * strides[dim];
					rest /= sizes[dim];
				}
				vector.Set(i, memPtr[pos], vectorMemPtr);
			}
		}

		unsafe protected float[,] ToSystemArray(float* memPtr) {
			float[,] result = new float[sizedim0, sizedim1];
			for (int i = 0; i < sizedim0; i++) {
				for (int j = 0; j < sizedim1; j++) {
					result[i, j] = Get(i, j, memPtr);
				}
			}
			return result;
		}

		unsafe protected float[] ToFlatSystemArray(float* memPtr) {
			float[] result = new float[len];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Get(i, memPtr);
			}
			return result;
		}

		unsafe protected int IndexOf(float value, float* memPtr) {
			for (int i = 0; i < len; i++) {
				if (Get(i, memPtr) == value) {
					return i;
				}
			}
			return -1;
		}

		unsafe protected bool Contains(float value, float* memPtr) {
			return IndexOf(value, memPtr) >= 0;
		}

		/// <summary>
		/// Fills this array, in order, from a .NET array of any rank and element type.
		/// </summary>
		unsafe protected void SetFromSystemArray(float* memPtr, System.Array inputArray) {
			int i = 0;
			foreach (object value in inputArray) {
				Set(i++, SingleOps.ConvertVal(value), memPtr);
			}
		}

		unsafe protected void SetFromList(float* memPtr, IList<float> values) {
			for (int i = 0; i < values.Count; i++) {
				Set(i, values[i], memPtr);
			}
		}

		unsafe protected void SetArrayValsSameType(float* memPtr, IArray<float> inputArray, int numRows, int numCols) {
			for (int i = 0; i < numRows; i++) {
				for (int j = 0; j < numCols; j++) {
					Set(i, j, inputArray[i, j], memPtr);
				}
			}
		}

		/// <summary>
		/// Copies the diagonal into diagArray, a vector of MinDim() elements.
		/// </summary>
		unsafe protected void GetDiagonal(float* memPtr, StridedArray diagArray, float* diagMemPtr) {
			int count = MinDim();
			for (int i = 0; i < count; i++) {
				diagArray.Set(i, Get(i, i, memPtr), diagMemPtr);
			}
		}

		unsafe protected void SetDiagonalSlow(float* memPtr, IArray<float> diagArray) {
			int count = MinDim();
			CheckDiagonal(count, diagArray.NumDim <= 2 && (diagArray.size0 == 1 || diagArray.size1 == 1), diagArray.NumElements);
			for (int i = 0; i < count; i++) {
				Set(i, i, diagArray[i], memPtr);
			}
		}
		#endregion

		#region rows, columns and blocks

		/// <summary>
		/// Copies arrayToCopy into this array with its first element at (firstRow, firstCol); a
		/// one-dimensional array is written as one row.
		/// </summary>
		unsafe protected void UpdateFast(int firstRow, int firstCol, float* thisMemPtr, StridedArray arrayToCopy, float* arrayToCopyMemPtr) {
			if (arrayToCopy.numdim > 2) {
				throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
			}
			int rows = arrayToCopy.numdim == 2 ? arrayToCopy.sizedim0 : 1;
			int cols = arrayToCopy.numdim == 2 ? arrayToCopy.sizedim1 : (int) arrayToCopy.len;
			CheckUpdateIndices(firstRow, firstRow + rows, firstCol, firstCol + cols);
			for (int i = 0; i < rows; i++) {
				for (int j = 0; j < cols; j++) {
					Set(firstRow + i, firstCol + j, arrayToCopy.Get(i * cols + j, arrayToCopyMemPtr), thisMemPtr);
				}
			}
		}

		unsafe protected void UpdateSlow(int firstRow, int firstCol, float* thisMemPtr, IArray<float> arrayToCopy) {
			int rows = arrayToCopy.size0;
			int cols = arrayToCopy.size1;
			CheckUpdateIndices(firstRow, firstRow + rows, firstCol, firstCol + cols);
			for (int i = 0; i < rows; i++) {
				for (int j = 0; j < cols; j++) {
					Set(firstRow + i, firstCol + j, arrayToCopy[i, j], thisMemPtr);
				}
			}
		}

		/// <summary>
		/// Copies the rows listed, in order, into rowsArray.
		/// </summary>
		unsafe protected void GetRows(IList<int> rowsToGet, float* memPtr, StridedArray rowsArray, float* rowsMemPtr) {
			for (int i = 0; i < rowsToGet.Count; i++) {
				for (int j = 0; j < sizedim1; j++) {
					rowsArray.Set(i, j, GetCheck(rowsToGet[i], j, memPtr), rowsMemPtr);
				}
			}
		}

		unsafe protected void GetCols(IList<int> colsToGet, float* memPtr, StridedArray colsArray, float* colsMemPtr) {
			for (int i = 0; i < sizedim0; i++) {
				for (int j = 0; j < colsToGet.Count; j++) {
					colsArray.Set(i, j, GetCheck(i, colsToGet[j], memPtr), colsMemPtr);
				}
			}
		}

		/// <summary>
		/// Copies the rows of arrayToCopy, in order, into the rows listed.
		/// </summary>
		unsafe protected void SetRowsSlow(IList<int> rowsToSet, float* memPtr, IArray<float> arrayToCopy) {
			CheckRowSize2D(rowsToSet, arrayToCopy.size0, arrayToCopy.size1);
			for (int i = 0; i < rowsToSet.Count; i++) {
				for (int j = 0; j < sizedim1; j++) {
					SetCheck(rowsToSet[i], j, arrayToCopy[i, j], memPtr);
				}
			}
		}

		unsafe protected void SetRowsFast(IList<int> rowsToSet, float* memPtr, StridedArray arrayToCopy, float* arrayToCopyMemPtr) {
			CheckRowSize2D(rowsToSet, arrayToCopy.sizedim0, arrayToCopy.sizedim1);
			for (int i = 0; i < rowsToSet.Count; i++) {
				for (int j = 0; j < sizedim1; j++) {
					SetCheck(rowsToSet[i], j, arrayToCopy.Get(i, j, arrayToCopyMemPtr), memPtr);
				}
			}
		}

		unsafe protected void SetColsSlow(IList<int> colsToSet, float* memPtr, IArray<float> arrayToCopy) {
			CheckColSize2D(colsToSet, arrayToCopy.size0, arrayToCopy.size1);
			for (int i = 0; i < sizedim0; i++) {
				for (int j = 0; j < colsToSet.Count; j++) {
					SetCheck(i, colsToSet[j], arrayToCopy[i, j], memPtr);
				}
			}
		}

		unsafe protected void SetColsFast(IList<int> colsToSet, float* memPtr, StridedArray arrayToCopy, float* arrayToCopyMemPtr) {
			CheckColSize2D(colsToSet, arrayToCopy.sizedim0, arrayToCopy.sizedim1);
			for (int i = 0; i < sizedim0; i++) {
				for (int j = 0; j < colsToSet.Count; j++) {
					SetCheck(i, colsToSet[j], arrayToCopy.Get(i, j, arrayToCopyMemPtr), memPtr);
				}
			}
		}

		/// <summary>
		/// Copies a vector of as many elements as the row has into one row.
		/// </summary>
		unsafe protected void SetRowSlow(int rowIndex, float* memPtr, IArray<float> arrayToCopy) {
			if (arrayToCopy.NumElements != sizedim1) {
				throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
			}
			for (int j = 0; j < sizedim1; j++) {
				SetCheck(rowIndex, j, arrayToCopy[j], memPtr);
			}
		}

		unsafe protected void SetRowFast(int rowIndex, float* memPtr, StridedArray arrayToCopy, float* arrayToCopyMemPtr) {
			if (arrayToCopy.len != sizedim1) {
				throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
			}
			for (int j = 0; j < sizedim1; j++) {
				SetCheck(rowIndex, j, arrayToCopy.Get(j, arrayToCopyMemPtr), memPtr);
			}
		}

		unsafe protected void SetColSlow(int colIndex, float* memPtr, IArray<float> arrayToCopy) {
			if (arrayToCopy.NumElements != sizedim0) {
				throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
			}
			for (int i = 0; i < sizedim0; i++) {
				SetCheck(i, colIndex, arrayToCopy[i], memPtr);
			}
		}

		unsafe protected void SetColFast(int colIndex, float* memPtr, StridedArray arrayToCopy, float* arrayToCopyMemPtr) {
			if (arrayToCopy.len != sizedim0) {
				throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
			}
			for (int i = 0; i < sizedim0; i++) {
				SetCheck(i, colIndex, arrayToCopy.Get(i, arrayToCopyMemPtr), memPtr);
			}
		}

		unsafe protected void SetDiagonalFast(float* memPtr, StridedArray diagArray, float* diagMemPtr) {
			int count = MinDim();
			CheckDiagonal(count, diagArray.isVector, diagArray.len);
			for (int i = 0; i < count; i++) {
				Set(i, i, diagArray.Get(i, diagMemPtr), memPtr);
			}
		}

		/// <summary>
		/// Index into an array of the given sizes that broadcasting reads for the element at
		/// indices of the (larger) result: the sizes line up from the last dimension, and a
		/// dimension of size 1 always reads index 0.
		/// </summary>
		internal static int[] GetBroadcastIndex(IList<int> indices, int[] sizes) {
			int[] index = new int[sizes.Length];
			int shift = indices.Count - sizes.Length;
			for (int dim = 0; dim < sizes.Length; dim++) {
				index[dim] = sizes[dim] == 1 ? 0 : indices[dim + shift];
			}
			return index;
		}

		/// <summary>
		/// Fills this array from arrayToCopy, whose dimensions must each match this array's or be
		/// 1 (repeated along that dimension).
		/// </summary>
		unsafe protected void BroadcastCopyFast(float* memPtr, StridedArray arrayToCopy, float* copyMemPtr) {
			int[] copySizes = arrayToCopy.GetSizes();
			int[] sizes = GetBroadcastSizeForSlicing(arrayToCopy, copySizes, GetSizes());
			long[] copyStrides = arrayToCopy.GetStrides();
			MultiDimIndexEnumerator indices = new MultiDimIndexEnumerator(sizes, len);
			int i = 0;
			while (indices.MoveNext()) {
				Set(i++, copyMemPtr[arrayToCopy.GetIndexStrided(GetBroadcastIndex(indices.Current, copySizes), copyStrides)], memPtr);
			}
		}

		unsafe protected void BroadcastCopySlow(float* memPtr, IArray<float> arrayToCopy) {
			int resultSize0 = 0, resultSize1 = 0;
			GetBroadcastSizeForSlicing(arrayToCopy.size0, arrayToCopy.size1, ref resultSize0, ref resultSize1);
			for (int i = 0; i < resultSize0; i++) {
				for (int j = 0; j < resultSize1; j++) {
					Set(i, j, arrayToCopy[arrayToCopy.size0 == 1 ? 0 : i, arrayToCopy.size1 == 1 ? 0 : j], memPtr);
				}
			}
		}
		#endregion

		#region copies from arrays of other element types

		/// <summary>
		/// Copies a 2D array of element type T, converted to float, when inputArray is one;
		/// otherwise returns false so that the caller tries the next type.
		/// </summary>
		unsafe bool SetFromType<T>(float* memPtr, IArrayBase inputArray, int numRows, int numCols, Func<T, float> convert) {
			IArray<T> typed = inputArray as IArray<T>;
			if (typed == null) {
				return false;
			}
			for (int i = 0; i < numRows; i++) {
				for (int j = 0; j < numCols; j++) {
					Set(i, j, convert(typed[i, j]), memPtr);
				}
			}
			return true;
		}

		/// <summary>
		/// The same for an array of any number of dimensions.
		/// </summary>
		unsafe bool SetFromType<T>(float* memPtr, IArrayBase inputArray, IList<int> sizes, Func<T, float> convert) {
			IArray<T> typed = inputArray as IArray<T>;
			if (typed == null) {
				return false;
			}
			// The indices come in row-major order, so this array is filled by flat index.
			MultiDimIndexEnumerator indices = new MultiDimIndexEnumerator(sizes, len);
			int i = 0;
			while (indices.MoveNext()) {
				Set(i++, convert(typed[indices.Current]), memPtr);
			}
			return true;
		}

		// One source element type each, in the order SetFromArray tries them.
		unsafe bool SetFromFloatArray(float* memPtr, IArrayBase inputArray, IList<int> sizes) { return SetFromType<float>(memPtr, inputArray, sizes, v => v); }
		unsafe bool SetFromDoubleArray(float* memPtr, IArrayBase inputArray, IList<int> sizes) { return SetFromType<double>(memPtr, inputArray, sizes, v => (float) v); }
		unsafe bool SetFromIntArray(float* memPtr, IArrayBase inputArray, IList<int> sizes) { return SetFromType<int>(memPtr, inputArray, sizes, v => v); }
		unsafe bool SetFromLongArray(float* memPtr, IArrayBase inputArray, IList<int> sizes) { return SetFromType<long>(memPtr, inputArray, sizes, v => v); }
		unsafe bool SetFromBoolArray(float* memPtr, IArrayBase inputArray, IList<int> sizes) { return SetFromType<bool>(memPtr, inputArray, sizes, v => v ? 1.0f : 0.0f); }
		unsafe bool SetFromObjectArray(float* memPtr, IArrayBase inputArray, IList<int> sizes) { return SetFromType<object>(memPtr, inputArray, sizes, SingleOps.ConvertVal); }
		unsafe bool SetFromDoubleArray(float* memPtr, IArrayBase inputArray, int numRows, int numCols) { return SetFromType<double>(memPtr, inputArray, numRows, numCols, v => (float) v); }
		unsafe bool SetFromIntArray(float* memPtr, IArrayBase inputArray, int numRows, int numCols) { return SetFromType<int>(memPtr, inputArray, numRows, numCols, v => v); }
		unsafe bool SetFromLongArray(float* memPtr, IArrayBase inputArray, int numRows, int numCols) { return SetFromType<long>(memPtr, inputArray, numRows, numCols, v => v); }
		unsafe bool SetFromShortArray(float* memPtr, IArrayBase inputArray, int numRows, int numCols) { return SetFromType<short>(memPtr, inputArray, numRows, numCols, v => v); }
		unsafe bool SetFromBoolArray(float* memPtr, IArrayBase inputArray, int numRows, int numCols) { return SetFromType<bool>(memPtr, inputArray, numRows, numCols, v => v ? 1.0f : 0.0f); }
		unsafe bool SetFromObjectArray(float* memPtr, IArrayBase inputArray, int numRows, int numCols) { return SetFromType<object>(memPtr, inputArray, numRows, numCols, SingleOps.ConvertVal); }
		#endregion
	}
}
