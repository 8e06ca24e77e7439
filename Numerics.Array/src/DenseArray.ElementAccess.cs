 using System;
 using System.Collections.Generic;
 using System.Globalization;
 using System.Numerics;
 using System.Runtime.Serialization;
 using System.Text;

 namespace Numerics.Array {

  /// <summary>
  /// The rest of DenseArray: element access through a bool* memory pointer, the index walks that
  /// fill and read index-list slices, slicing by ISlice lists, the typed copies from other arrays,
  /// the string form and the serialization constructor.
  /// </summary>
  internal partial class DenseArray {

    /// <summary>
    /// Reads back what GetObjectData wrote; len, isVector and hasZeroSize are not written, so they
    /// are rebuilt from the sizes.
    /// </summary>
    protected DenseArray(SerializationInfo info, StreamingContext context) {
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
      DimInfo = (MultiDimIndex)info.GetValue("multidim", typeof(MultiDimIndex));
      if (numdim <= 2) {
        len = (long)sizedim0 * sizedim1;
        isVector = (sizedim0 == 1 || sizedim1 == 1);
      }
      else {
        len = DimInfo.numElements;
      }
      hasZeroSize = (len == 0);
    }

    #region element access
    /// <summary>
    /// Vector indexing: a row vector is indexed along its columns, a column vector along its
    /// rows; any other array takes a flat index, row by row, the last index fastest.
    /// </summary>
    internal unsafe bool Get(int index, bool* memPtr) {
      if (!isVector)
        return Get(ArrayHelpers.FlatToIndices(index, Size), memPtr);
      return (sizedim0 == 1) ? Get(0, index, memPtr) : Get(index, 0, memPtr);
    }

    internal unsafe bool Get(int index0, int index1, bool* memPtr) {
      return memPtr[GetIndex(index0, index1)];
    }

    internal unsafe bool Get(IList<int> indices, bool* memPtr) {
      if (numdim == 2)
        return Get(indices[0], indices[1], memPtr);
      return memPtr[GetIndexMultiDim(indices)];
    }

    internal unsafe void Set(int index, bool value, bool* memPtr) {
      if (!isVector)
        Set(ArrayHelpers.FlatToIndices(index, Size), value, memPtr);
      else if (sizedim0 == 1)
        Set(0, index, value, memPtr);
      else
        Set(index, 0, value, memPtr);
    }

    internal unsafe void Set(int index0, int index1, bool value, bool* memPtr) {
      memPtr[GetIndex(index0, index1)] = value;
    }

    internal unsafe void Set(IList<int> indices, bool value, bool* memPtr) {
      if (numdim == 2)
        Set(indices[0], indices[1], value, memPtr);
      else
        memPtr[GetIndexMultiDim(indices)] = value;
    }

    internal unsafe bool GetCheck(int index, bool* memPtr) {
      if (index < 0 || index >= len)
        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
      return Get(index, memPtr);
    }

    internal unsafe bool GetCheck(int index0, int index1, bool* memPtr) {
      CheckIndices2D(index0, index1);
      return Get(index0, index1, memPtr);
    }

    internal unsafe bool GetCheck(IList<int> indices, bool* memPtr) {
      if (indices.Count == 1)
        return GetCheck(indices[0], memPtr);
      if (numdim == 2 && indices.Count == 2)
        return GetCheck(indices[0], indices[1], memPtr);
      CheckIndices(indices);
      return Get(indices, memPtr);
    }

    internal unsafe void SetCheck(int index, bool value, bool* memPtr) {
      if (index < 0 || index >= len)
        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
      Set(index, value, memPtr);
    }

    internal unsafe void SetCheck(int index0, int index1, bool value, bool* memPtr) {
      CheckIndices2D(index0, index1);
      Set(index0, index1, value, memPtr);
    }

    internal unsafe void SetCheck(IList<int> indices, bool value, bool* memPtr) {
      if (indices.Count == 1) {
        SetCheck(indices[0], value, memPtr);
        return;
      }
      if (numdim == 2 && indices.Count == 2) {
        SetCheck(indices[0], indices[1], value, memPtr);
        return;
      }
      CheckIndices(indices);
      Set(indices, value, memPtr);
    }

    private void CheckIndices2D(int index0, int index1) {
      if (numdim > 2)
        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
      if (index0 < 0 || index0 >= sizedim0 || index1 < 0 || index1 >= sizedim1)
        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
    }
    #endregion

    #region index-list walks
    // The walks below visit every combination of the per-dimension index lists, the last
    // dimension fastest. strides are this array's strides, and a position is offset plus index
    // times stride in each dimension. index is the first entry of indices[dim], as every caller
    // passes it; the loop covers the whole list.

    /// <summary>
    /// Copies the selected elements of srcMemPtr one after the other into destMemPtr.
    /// </summary>
    protected unsafe void EnumerateIndex(int dim, int index, List<IList<int>> indices, long[] strides, bool* srcMemPtr, ref bool* destMemPtr, int[] curIndexes) {
      bool last = (dim == indices.Count - 1);
      foreach (int i in indices[dim]) {
        curIndexes[dim] = i;
        if (last) {
          *destMemPtr = srcMemPtr[WalkPosition(curIndexes, strides)];
          destMemPtr++;
        }
        else
          EnumerateIndex(dim + 1, indices[dim + 1][0], indices, strides, srcMemPtr, ref destMemPtr, curIndexes);
      }
    }

    protected unsafe void EnumerateToSetValue(int dim, int index, List<IList<int>> indices, long[] strides, bool value, bool* destMemPtr, int[] curIndexes) {
      bool last = (dim == indices.Count - 1);
      foreach (int i in indices[dim]) {
        curIndexes[dim] = i;
        if (last)
          destMemPtr[WalkPosition(curIndexes, strides)] = value;
        else
          EnumerateToSetValue(dim + 1, indices[dim + 1][0], indices, strides, value, destMemPtr, curIndexes);
      }
    }

    /// <summary>
    /// The source is read in flat order, whatever its shape (curArrayIndexes holds the position
    /// in the selection).
    /// </summary>
    protected unsafe void EnumerateToSetSlice(int dim, int index, List<IList<int>> indices, long[] strides, IArray<bool> arrayToCopy, bool* destMemPtr, int[] curIndexes, int[] curArrayIndexes) {
      bool last = (dim == indices.Count - 1);
      IList<int> list = indices[dim];
      for (int k = 0; k < list.Count; k++) {
        curIndexes[dim] = list[k];
        curArrayIndexes[dim] = k;
        if (last)
          destMemPtr[WalkPosition(curIndexes, strides)] = ArrayHelpers.SelectionSource(arrayToCopy, curArrayIndexes, indices);
        else
          EnumerateToSetSlice(dim + 1, indices[dim + 1][0], indices, strides, arrayToCopy, destMemPtr, curIndexes, curArrayIndexes);
      }
    }

    protected unsafe void EnumerateToSetSlice(int dim, int index, List<IList<int>> indices, long[] strides, DenseArray arrayToCopy, bool* arrMemPtr, bool* destMemPtr, int[] curIndexes, int[] curArrayIndexes) {
      bool last = (dim == indices.Count - 1);
      IList<int> list = indices[dim];
      for (int k = 0; k < list.Count; k++) {
        curIndexes[dim] = list[k];
        curArrayIndexes[dim] = k;
        if (last)
          destMemPtr[WalkPosition(curIndexes, strides)] = arrayToCopy.Get(ArrayHelpers.FlatToIndices(ArrayHelpers.FlatSelection(curArrayIndexes, indices), arrayToCopy.Size), arrMemPtr);
        else
          EnumerateToSetSlice(dim + 1, indices[dim + 1][0], indices, strides, arrayToCopy, arrMemPtr, destMemPtr, curIndexes, curArrayIndexes);
      }
    }

    private long WalkPosition(int[] curIndexes, long[] strides) {
      long pos = offset;
      for (int d = 0; d < curIndexes.Length; d++)
        pos += curIndexes[d] * strides[d];
      return pos;
    }
    #endregion

    #region slicing by ISlice lists
    /// <summary>
    /// Shallow slice: one slice for a vector, two for a matrix, one per dimension otherwise. The
    /// N-D case follows the 2-D GetSlice: sizes, strides, steps and minimum indices per dimension,
    /// and the offset rebuilt from the minimum indices.
    /// </summary>
    protected unsafe void GetSlice(DenseArray slicedArray, IList<ISlice> slices) {
      int start, stop, step;
      if (numdim <= 2) {
        if (slices.Count == 1) {
          CheckVector();
          GetStartStopStepFromSlice(slices[0], &start, &stop, &step);
          GetSlice(slicedArray, start, stop, step);
        }
        else if (slices.Count == 2) {
          int rowStart, rowStop, rowStep;
          GetStartStopStepFromSlice(slices[0], slices[1], &rowStart, &rowStop, &rowStep, &start, &stop, &step);
          GetSlice(slicedArray, rowStart, rowStop, rowStep, start, stop, step);
        }
        else
          throw new ArgumentException(ArrayExceptStrings.sliceMismatch);
        return;
      }
      if (slices.Count != numdim)
        throw new ArgumentException(ArrayExceptStrings.sliceMismatch);
      int[] sizes = new int[numdim];
      long[] strides = new long[numdim];
      int[] steps = new int[numdim];
      int[] minidxs = new int[numdim];
      long newOffset = 0;
      for (int d = 0; d < numdim; d++) {
        ArrayHelpers.ResolveSlice(slices[d], DimInfo.sizes[d], out start, out stop, out step);
        sizes[d] = (stop - start) / step + 1;
        strides[d] = DimInfo.strides[d] * step;
        steps[d] = DimInfo.steps[d] * step;
        minidxs[d] = DimInfo.steps[d] * start + DimInfo.minidxs[d];
        newOffset += DimInfo.strides[d] / DimInfo.steps[d] * minidxs[d];
      }
      slicedArray.DimInfo = new MultiDimIndex(sizes, strides, steps, minidxs, false);
      slicedArray.numdim = numdim;
      slicedArray.len = slicedArray.DimInfo.numElements;
      slicedArray.isVector = false;
      slicedArray.hasZeroSize = false;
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
    #endregion

    #region copies from other arrays
    // TrySetFrom*Array each take one element type (bool, int, float, double, object, Complex)
    // and return false when the input is not of that type, so that SetFromArray tries the next.

    protected unsafe bool TrySetFromBoolArray(bool* thisMemPtr, IArrayBase inputArray, IList<int> sizes) {
      return TrySetFrom<bool>(thisMemPtr, inputArray, sizes, v => v);
    }
    protected unsafe bool TrySetFromIntArray(bool* thisMemPtr, IArrayBase inputArray, IList<int> sizes) {
      return TrySetFrom<int>(thisMemPtr, inputArray, sizes, v => v != 0);
    }
    protected unsafe bool TrySetFromFloatArray(bool* thisMemPtr, IArrayBase inputArray, IList<int> sizes) {
      return TrySetFrom<float>(thisMemPtr, inputArray, sizes, v => v != 0);
    }
    protected unsafe bool TrySetFromDoubleArray(bool* thisMemPtr, IArrayBase inputArray, IList<int> sizes) {
      return TrySetFrom<double>(thisMemPtr, inputArray, sizes, v => v != 0);
    }
    protected unsafe bool TrySetFromObjectArray(bool* thisMemPtr, IArrayBase inputArray, IList<int> sizes) {
      return TrySetFrom<object>(thisMemPtr, inputArray, sizes, BoolOps.ConvertVal);
    }
    protected unsafe bool TrySetFromComplexArray(bool* thisMemPtr, IArrayBase inputArray, IList<int> sizes) {
      return TrySetFrom<Complex>(thisMemPtr, inputArray, sizes, v => v != Complex.Zero);
    }

    protected unsafe bool TrySetFromBoolArray(bool* thisMemPtr, IArrayBase inputArray, int numRows, int numCols) {
      return TrySetFrom<bool>(thisMemPtr, inputArray, numRows, numCols, v => v);
    }
    protected unsafe bool TrySetFromIntArray(bool* thisMemPtr, IArrayBase inputArray, int numRows, int numCols) {
      return TrySetFrom<int>(thisMemPtr, inputArray, numRows, numCols, v => v != 0);
    }
    protected unsafe bool TrySetFromFloatArray(bool* thisMemPtr, IArrayBase inputArray, int numRows, int numCols) {
      return TrySetFrom<float>(thisMemPtr, inputArray, numRows, numCols, v => v != 0);
    }
    protected unsafe bool TrySetFromDoubleArray(bool* thisMemPtr, IArrayBase inputArray, int numRows, int numCols) {
      return TrySetFrom<double>(thisMemPtr, inputArray, numRows, numCols, v => v != 0);
    }
    protected unsafe bool TrySetFromObjectArray(bool* thisMemPtr, IArrayBase inputArray, int numRows, int numCols) {
      return TrySetFrom<object>(thisMemPtr, inputArray, numRows, numCols, BoolOps.ConvertVal);
    }
    protected unsafe bool TrySetFromComplexArray(bool* thisMemPtr, IArrayBase inputArray, int numRows, int numCols) {
      return TrySetFrom<Complex>(thisMemPtr, inputArray, numRows, numCols, v => v != Complex.Zero);
    }

    protected unsafe void SetArrayValsSameType(bool* thisMemPtr, IArray<bool> inputArray, int numRows, int numCols) {
      TrySetFrom<bool>(thisMemPtr, inputArray, numRows, numCols, v => v);
    }

    private unsafe bool TrySetFrom<T>(bool* thisMemPtr, IArrayBase inputArray, IList<int> sizes, Func<T, bool> convert) {
      IArray<T> typed = inputArray as IArray<T>;
      if (typed == null)
        return false;
      MultiDimIndexEnumerator indexEnumer = new MultiDimIndexEnumerator(sizes, len);
      while (indexEnumer.MoveNext()) {
        IList<int> indices = indexEnumer.Current;
        Set(indices, convert(typed[indices]), thisMemPtr);
      }
      return true;
    }

    private unsafe bool TrySetFrom<T>(bool* thisMemPtr, IArrayBase inputArray, int numRows, int numCols, Func<T, bool> convert) {
      IArray<T> typed = inputArray as IArray<T>;
      if (typed == null)
        return false;
      for (int i = 0; i < numRows; i++)
        for (int j = 0; j < numCols; j++)
          Set(i, j, convert(typed[i, j]), thisMemPtr);
      return true;
    }
    #endregion

    #region string form
    /// <summary>
    /// The rows in brackets; when output is truncated, the first and last rows with a count of
    /// the hidden ones between them.
    /// </summary>
    protected unsafe string CreateString(bool* memPtr) {
      StringBuilder sb = new StringBuilder();
      if (numdim > 2)
        sb.Append("[");
      int numToOutput = ArrayInternalSettings.GetMaxOutputLength() / 2;
      if (!ArrayInternalSettings.GetTruncateMatrixOutput())
        numToOutput = sizedim0;
      sb.Append("[");
      for (int i = 0; i < Math.Min(numToOutput, sizedim0); i++)
        BuildRowString(sb, i, memPtr);
      if (sizedim0 > numToOutput * 2)
        sb.Append(string.Format(CultureInfo.CurrentCulture, " ...{0} rows...\n", sizedim0 - numToOutput * 2));
      for (int i = Math.Max(numToOutput, sizedim0 - numToOutput); i < sizedim0; i++)
        BuildRowString(sb, i, memPtr);
      sb.Append("]");
      if (numdim > 2)
        sb.Append("]");
      return sb.ToString();
    }

    /// <summary>
    /// One row, values separated by spaces, with the hidden middle columns counted when output is
    /// truncated; every row but the last ends with ";\n", and rows after the first start with a
    /// space under the opening bracket.
    /// </summary>
    protected unsafe void BuildRowString(StringBuilder sb, int row, bool* memPtr) {
      int maxOut = ArrayInternalSettings.GetMaxOutputLength();
      if (!ArrayInternalSettings.GetTruncateMatrixOutput())
        maxOut = sizedim1;
      if (row != 0)
        sb.Append(" ");
      for (int j = 0; j < Math.Min(maxOut, sizedim1); j++)
        sb.Append(BoolOps.FormatVal(Get(row, j, memPtr)) + " ");
      if (sizedim1 > maxOut * 2)
        sb.Append(string.Format(CultureInfo.CurrentCulture, " ...{0} cols... ", sizedim1 - maxOut * 2));
      for (int j = Math.Max(maxOut, sizedim1 - maxOut); j < sizedim1; j++)
        sb.Append(BoolOps.FormatVal(Get(row, j, memPtr)) + " ");
      if (sizedim1 > 0)
        sb.Remove(sb.Length - 1, 1);
      if (row != sizedim0 - 1)
        sb.Append(";\n");
    }
    #endregion
  }
}
