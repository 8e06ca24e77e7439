 /*
  * Describes the layout of a dense array of bool values as sizes, strides, steps, minimum indices
  * and an offset, and builds shape queries, index arithmetic, slices, transposes, squeezes and
  * slice assignments on that layout. Elements are read and written through bool pointers that
  * callers supply. The first two axes are kept in scalar fields for vectors and matrices, and
  * arrays with more dimensions add per-axis arrays in DimInfo. A SizeInit method lays out a fresh
  * array and returns the element count to allocate, and element access then turns indices into
  * memory positions with GetIndex or GetIndexMultiDim. Slicing, Transpose, Squeeze and CopyShallow
  * only write layout fields into another DenseArray, so the result addresses the same elements
  * without copying them, whereas the SetSlice and Fill methods write values element by element.
  */
 using System;
 using System.Collections.Generic;
 using System.Runtime.InteropServices;
 using System.Diagnostics;
 using System.Security.Permissions;
 using System.Runtime.Serialization;
 
 namespace Numerics.Array {

  [Serializable]
  internal partial class DenseArray : ISerializable {

    /// <summary>
    /// Sizes of the first two dimensions. SizeInit1D stores a vector as one row, so its sizedim0 is
    /// 1 and sizedim1 is the length. For more than two dimensions these mirror DimInfo.sizes[0] and
    /// [1].
    /// </summary>
    internal int sizedim0, sizedim1;
    /// <summary>
    /// Distance in memory between neighbouring elements along each of the first two axes. A freshly
    /// initialised 3x4 array has stride0 = 4 and stride1 = 1, so storage runs row by row.
    /// </summary>
    internal long stride0, stride1;
    /// <summary>
    /// Product of all slice steps applied along each axis. Slicing multiplies strides and steps by
    /// the same factor, so stride/step keeps the stride of the underlying storage, which GetSlice
    /// relies on when it computes offsets.
    /// </summary>
    internal int step0, step1;
    /// <summary>
    /// Position of this view's first element along each axis, measured in the underlying storage's
    /// index space and accumulated across repeated slices.
    /// </summary>
    internal int minidx0, minidx1;
    /// <summary>
    /// Memory position of element (0,0); GetIndex and GetIndexMultiDim add it to every computed
    /// position.
    /// </summary>
    internal long offset;
    /// <summary>
    /// Per-dimension sizes, strides, steps and minimum indices, used when numdim is above 2.
    /// CopyShallow shares the same instance between arrays, so code that changes it for one array
    /// replaces it instead of writing into it, as DoSqueeze does.
    /// </summary>
    internal MultiDimIndex DimInfo;
    /// <summary>
    /// Total element count across all dimensions.
    /// </summary>
    internal long len;
    /// <summary>
    /// Dimension count. Vectors and matrices both use 2, and GetSlice sets 0 when a slice has no
    /// rows or no columns.
    /// </summary>
    internal int numdim;
    /// <summary>
    /// isVector is set when either of the first two sizes is 1; hasZeroSize marks an array with a
    /// dimension of length 0.
    /// </summary>
    internal bool isVector, hasZeroSize;

    /// <summary>
    /// Leaves every field at its default. A SizeInit method, CopyShallow, Transpose or a GetSlice
    /// overload must fill the layout before the instance is indexed, and GetSliceNewAxis uses such
    /// an instance as a scratch target.
    /// </summary>
    internal DenseArray() { }

    //serialization
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
        // Stores the layout fields under short keys. Long values are written through
        // IntTSerializer.Set, ints through AddValue, and DimInfo as a MultiDimIndex object. The
        // key strings must stay in step with whatever reads them back, or data written earlier can
        // no longer be read.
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
        info.AddValue("multidim", DimInfo, typeof(MultiDimIndex));
    }

    #region IArrayBase<T>
    public virtual int size0 {
      get {
        return sizedim0;
      }
    }
    public virtual int size1 {
      get {
        return sizedim1;
      }
    }
    /// <summary>
    /// Vectors report len as an int. A non-vector with a zero-length dimension reports 0, and any
    /// other shape throws because it has no single length. isVector is tested first, so an empty
    /// vector from SizeInit1D also gives 0, through the len path.
    /// </summary>
    public virtual int Length {
      get {
        if (isVector)
          return (int)len;
        else if (hasZeroSize)
          return 0;
        else
          throw new Exception("Cannot take length of array unless it is a vector");
      }
    }

    public virtual long NumElements {
      get { return len; }
    }

    public virtual int NumDim {
      get { return numdim; }
    }
    public virtual int[] Size {
      get {
        // Returns a new array on every call, so callers may modify it without touching this
        // array's layout. Two-dimensional arrays build it from the scalar fields; others copy it
        // out of DimInfo.sizes.
        if (numdim == 2) {
          int[] temp = new int[2];
          temp[0] = sizedim0;
          temp[1] = sizedim1;
          return temp;
        }
        else {
          Debug.Assert(DimInfo != null);
          int ndims = numdim;
          int[] dims = new int[ndims];
          for (int i = 0; i < ndims; i++) {
            dims[i] = DimInfo.sizes[i];
          }
          return dims;
        }
      }
    }

    #endregion

    #region Public Methods
    public virtual int GetLength(int dim) {
      // Checks dim against numdim first. Two-dimensional arrays answer from the scalar fields,
      // others from DimInfo.
      if (dim < 0 || dim >= numdim)
        throw new ArgumentOutOfRangeException("dim");
      if (numdim == 2)
        return (dim == 0) ? sizedim0 : sizedim1;
      else
        return DimInfo.sizes[dim];
    }

    /// <summary>
    /// MarshalAs U1 marshals the result as a one-byte value, as on the other bool-returning members
    /// here.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SameSize(IArrayBase otherArray) {
      // Compares shapes dimension by dimension, so orientation matters: a 1x3 and a 3x1 array
      // differ here, whereas IsSameSize treats two vectors of equal length as the same.
      // Two-dimensional pairs compare the scalar fields directly. A count mismatch, such as 2x3
      // against 2x3x1, gives false before any sizes are read.
      int numdim2 = otherArray.NumDim;
      int nd = numdim;
      if (nd == 2 && numdim2 == 2) {
        return (otherArray.size0 == sizedim0 && otherArray.size1 == sizedim1);
      }
      if (nd != numdim2) {
        return false;
      }
      int[] lhsSize = Size;
      int[] rhsSize = otherArray.Size;
      for (int i = 0; i < numdim; i++) {
        if (lhsSize[i] != rhsSize[i]) return false;
      }
      return true;
    }

    public virtual int Count {
      get {
        // Guards the cast: a len above int.MaxValue throws instead of wrapping to a negative
        // count.
        long c = len;
        if (c > int.MaxValue)
          throw new Exception("Cannot express number of elements as 32-bit integer");
        return (Int32)c;
      }
    }

    public virtual bool IsReadOnly {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return false; }
    }

    public virtual bool IsFixedSize {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return true; }
    }

    public virtual bool IsSynchronized {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return false; }
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// This function assumes the argument squeezedArray is a clone of this.
    /// </summary>
    protected void Squeeze(DenseArray squeezedArray) {
      //Prepare squeezedArray by copying all the field shallow copy members of this
      CopyShallow(squeezedArray);
      // Figure out which dimensions to squeeze
      int curNumDim = numdim;
      // Drops dimensions of length 1, scanning from the last dimension backwards and stopping once
      // two remain, so the result never has fewer than two dimensions. For sizes [1,3,1,4] the
      // scan adds 2 then 0, giving dimsToReduce = [2,0] and a 3x4 result. A two-dimensional array
      // is left as the shallow copy. The list is built in descending order, which DoSqueeze
      // expects.
      if (curNumDim != 2) {
        int[] size = squeezedArray.Size;
        List<int> dimsToReduce = new List<int>();
        for (int i = size.Length - 1; i >= 0; i--) {
          if (size[i] == 1) {
            dimsToReduce.Add(i);
            curNumDim--;
            if (curNumDim == 2) break;
          }
        }
        if (dimsToReduce.Count > 0) {
          squeezedArray.DoSqueeze(dimsToReduce, curNumDim);
        }
      }
    }

    /// <summary>
    /// Updates the field members of this object to reduce dimensions.
    /// This function assumes that squeeze is allowed on the object. i.e. not a reshape.
    /// dimsToReduce are in order of descending dimension indexes
    /// </summary>
    protected void DoSqueeze(IList<int> dimsToReduce, int newNumDim) {
      // Now copy the sizes, strides, etc. to a new collection.
      int[] newSize = new int[newNumDim];
      // Walks every old dimension while consuming dimsToReduce from its end, that is from the
      // smallest index up, and packs the dimensions it keeps. With dimsToReduce = [2,0] on sizes
      // [1,3,1,4]: index 0 is skipped and removeIdx becomes 2, index 1 is kept, index 2 is skipped
      // and index 3 is kept. Offset and len are left unchanged, because a length-1 dimension is
      // only ever indexed at 0 and adds nothing to any position. newNumDim must be at least 2,
      // since slots 0 and 1 are read below.
      long[] newStrides = new long[newNumDim];
      int[] newSteps = new int[newNumDim];
      int[] newMinIdxs = new int[newNumDim];
      int removePos = dimsToReduce.Count - 1;
      int removeIdx = dimsToReduce[removePos];
      for (int idx = 0, newidx = 0; idx < numdim; idx++) {
        if (idx != removeIdx) {
          newSize[newidx] = DimInfo.sizes[idx];
          newStrides[newidx] = DimInfo.strides[idx];
          newSteps[newidx] = DimInfo.steps[idx];
          newMinIdxs[newidx] = DimInfo.minidxs[idx];
          newidx++;
        }
        else {
          // Once the last listed index is consumed, removeIdx stays on it. Later idx values are
          // larger, so no further dimension is skipped.
          if (removePos > 0) {
            removePos--;
            removeIdx = dimsToReduce[removePos];
          }
        }
      }

      sizedim0 = newSize[0];
      sizedim1 = newSize[1];
      step0 = newSteps[0];
      step1 = newSteps[1];
      stride0 = newStrides[0];
      stride1 = newStrides[1];
      minidx0 = newMinIdxs[0];
      minidx1 = newMinIdxs[1];

      numdim = newNumDim;
      // Back at two dimensions, DimInfo is dropped and the vector flag is recomputed from the new
      // sizes. Otherwise a new MultiDimIndex is built before its arrays are replaced, so an array
      // sharing the old instance through CopyShallow keeps its own layout.
      if (newNumDim == 2) {
        DimInfo = null;
        isVector = (sizedim0 == 1 || sizedim1 == 1);
      }
      else {
        MultiDimIndex temp = new MultiDimIndex(DimInfo);
        DimInfo = temp;
        DimInfo.sizes = newSize;
        DimInfo.strides = newStrides;
        DimInfo.steps = newSteps;
        DimInfo.minidxs = newMinIdxs;
      }
    }

    /// <summary>
    /// sameSize is defined as having the same numdim and the same dimensions
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]

        private bool IsSameSize(DenseArray otherArray) {
      // Two vectors match on element count alone, so a 1x5 row and a 5x1 column count as the same
      // size. Otherwise arrays of at most two dimensions compare their first two sizes, differing
      // dimension counts give false, and higher-dimensional arrays compare DimInfo.sizes one by
      // one.
      int otherNumDims = otherArray.NumDim;
      if (isVector && otherArray.isVector)
        return (otherArray.len == len);
      else {
        int nd = numdim;
        if (nd <= 2 && otherNumDims <= 2) {
          return (otherArray.size0 == sizedim0 && otherArray.size1 == sizedim1);
        }
        else if ( nd != otherNumDims) {
          return false;
        }
        else {
          //both 3 or higher dims
          for (int i = 0; i < nd; i++) {
            if (otherArray.DimInfo.sizes[i] != DimInfo.sizes[i])
              return false;
          }
          return true;
        }
      }
    }
  

    internal int GetNumDim() {
      return numdim;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal bool IsZeroSize() { return hasZeroSize; }
    [return: MarshalAs(UnmanagedType.U1)]
    internal bool IsVector() { return isVector; }

    /// <summary>
    /// This returns the number of dimensions minus trailing 1's
    /// </summary>
    /// <returns></returns>
    internal int GetNumDimTrim() {
      // Only dimensions beyond the second are trimmed, and the backward scan stops at the first
      // size other than 1. Sizes [4,5,1,1] give 2, [4,1,3,1] give 3, and [4,5] stays 2.
      int ndimTrim = numdim;
      if (ndimTrim > 2) {
        int[] sizes = DimInfo.sizes;
        for (int i = ndimTrim - 1; i >= 2; i--) {
          if (sizes[i] == 1)
            ndimTrim--;
          else
            break;
        }
      }
      return ndimTrim;
    }

    internal void CheckZeroSize() {
      if (hasZeroSize)
        throw new ArgumentException(ArrayExceptStrings.zeroSize);
    }

    internal void CheckDim() {
      if (numdim > 2)
        throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
    }

    /// <summary>
    /// Performs all the work to update the indexing members for a 1D length, except 
    /// allocating memory which is done by the subclasses.
    /// </summary>
    protected long SizeInit1D(int size){
      // Lays the vector out as a single row, 1 x size, with unit strides and steps and zero
      // offset, and returns the element count for the caller to allocate. A negative size throws;
      // size 0 still succeeds and sets hasZeroSize.
      if (size < 0)
        throw new ArgumentException(ArrayExceptStrings.negIndex);
      isVector = true;
      if (size == 0)
        hasZeroSize = true;
      long val = size;
      if (val <= Int32.MaxValue) {
        sizedim0 = 1;
        sizedim1 = size;
        numdim = 2;
        len = val;
        stride0 = 1;
        stride1 = 1;
        minidx1 = 0;
        minidx0 = 0;
        step1 = 1;
        step0 = 1;
        offset = 0;
        return val;
      }
      else {
        throw new ArgumentException(ArrayExceptStrings.createArrayFail);
      }
    }

    /// <summary>
    /// Performs all the work to update the indexing members for a 2D length, except 
    /// allocating memory which is done by the subclasses.
    /// </summary>
    protected long SizeInit2D(int size0, int size1) {
      // The product is formed in long, so sizes such as 50000 x 50000 (2,500,000,000 elements) are
      // rejected rather than overflowing int. A size of 0 marks the array empty but the layout is
      // still built.
      if (size0 < 0 || size1 < 0)
        throw new ArgumentException(ArrayExceptStrings.negIndex);
      if (size0 == 0 || size1 == 0)
        hasZeroSize = true;

      long l = (long)size0 * size1;
      if (l <= Int32.MaxValue) {
        sizedim0 = size0;
        sizedim1 = size1;
        len = l;
        numdim = 2;
        isVector = (size0 == 1 || size1 == 1);

        // Row-major layout: element (i,j) sits at i*size1 + j, so in a 3x4 array (2,1) is at
        // position 9.
        stride0 = size1; //at least 1
        stride1 = 1;
        minidx1 = 0;
        minidx0 = 0;
        step1 = 1;
        step0 = 1;
        offset = 0;
        return l;
      }
      else {
        throw new ArgumentException(ArrayExceptStrings.createArrayFail);
      }
    }

    /// <summary>
    /// Performs all the work to update the indexing members for a ND length, except 
    /// allocating memory which is done by the subclasses.
    /// </summary>
    protected long SizeInitND(IList<int> sizes) {
      // Sizes are scanned in order, and the first 0 ends initialisation at once: DimInfo is built
      // with 0 elements and 0 is returned, leaving len, the scalar size fields and the strides as
      // they were. That test runs before the negative test for each size, so [0,-1] returns 0
      // while [-1,0] throws. Otherwise the element count is the product of all sizes and the
      // strides come from the MultiDimIndex built from them. The first two sizes and strides are
      // mirrored into the scalar fields, so at least two sizes are required.
      Debug.Assert(sizes != null);
      int numDims = sizes.Count;
      numdim = numDims;
      int[] s = new int[numDims];
      for (int i = 0; i < s.Length; i++) {
        s[i] = sizes[i];
      }
      foreach (int size in sizes) {
        if (size == 0) {
          hasZeroSize = true;
          DimInfo = new MultiDimIndex(s,0);
          return 0;
        }
        if (size < 0)
          throw new ArgumentException(ArrayExceptStrings.negIndex);
      }

      long nelem = 1;
      for (int i = 0; i < numdim; i++) {
        nelem = nelem * sizes[i];
      }
      DimInfo = new MultiDimIndex(s, nelem);
      len = nelem;
      sizedim0 = sizes[0];
      sizedim1 = sizes[1];

      minidx1 = 0;
      minidx0 = 0;
      step1 = 1;
      step0 = 1;
      offset = 0;
      MultiDimIndex mdTemp = DimInfo;
      stride0 = mdTemp.strides[0];
      stride1 = mdTemp.strides[1];
      return nelem;
    }

    /// <summary>
    /// Checks whether an indexer value is within the bounds of the array
    /// </summary>
    protected void CheckIndices(IList<int> indices) {
      // Meant for arrays that keep DimInfo. The number of indices must equal numdim, and each
      // index must satisfy 0 <= index < the size of its dimension.
      int numdms = numdim;
      if (indices.Count != numdms)
        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
      for (int i = 0; i < numdms; i++) {
        if (indices[i] < 0 || indices[i] >= DimInfo.sizes[i])
          throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
      }
    }


    protected void CheckVector() {
      if (!isVector)
        throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
    }

    protected void Check2D() {
      if (numdim != 2)
        throw new NotImplementedException(ArrayExceptStrings.supportedOnly2D);
    }

    protected void Transpose(DenseArray transposedArray) {
      // Produces a view with the two axes swapped by exchanging sizes, strides, steps and minimum
      // indices. Offset and len carry over, so the same memory is read with row and column roles
      // reversed and no element is copied. The target's DimInfo is not touched.
      if (numdim > 2)
        throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
      //this is the most efficient way to assign vs using CopyShallow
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

    protected void CopyShallow(DenseArray copiedArray) {
      // Copies every layout field, DimInfo by reference, so the target addresses the same elements
      // in the same shape.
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
      copiedArray.DimInfo = DimInfo;
    }

    protected unsafe void CopyTo(System.Array arrayCopy, int startIndex, bool* memPtr) {
      // Vectors only. Element i, read by its linear position, goes to slot startIndex + i of the
      // destination through Array.SetValue; any other shape throws.
      if (isVector) {
        for (int i = 0; i < Length; i++) {
          arrayCopy.SetValue(Get(i, memPtr), i + startIndex);
        }
      }
      else {
        throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
      }
    }

    //memPtr contains false/0 or a non-zero to indicate true.
    protected unsafe void CopyTo(bool[] arrayCopy, int startIndex, bool* memPtr) {
      // Same as the System.Array overload, but assigns into the bool[] directly.
      if (isVector) {
            for (int i = 0; i < Length; i++) {
                arrayCopy[i + startIndex] = Get(i, memPtr);
            }
      }
      else {
        throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
      }
    }

    protected long GetIndex(int index0, int index1) {
      // Worked example: rows 1 to 3 step 2 and columns 2 to 5 of a fresh 5x6 array give stride0 =
      // 12, stride1 = 1 and offset = 8. Position (1,0) then maps to 12 + 8 = 20, which is row 3,
      // column 2 of the original.
      return stride0 * index0 + stride1 * index1 + offset;
    }

    protected long GetIndexMultiDim(IList<int> indices) {
      Debug.Assert(DimInfo != null);
      // Starts at offset and adds index times stride for each given index, in long arithmetic
      // because the strides are long.
      long ndx = offset;
      for (int i = 0; i < indices.Count; i++) {
        long[] strides = DimInfo.strides;
        ndx += indices[i] * strides[i];
      }
      return ndx;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool GetEntry(IArrayEntry entry, bool* memPtr) {
      // Vectors are always read through Row and Col, however many indices the entry carries. Other
      // arrays require the entry's index count to equal numdim, then use the two-index path for
      // matrices or the index list for more dimensions; a mismatch throws.
      if (isVector) {
        return GetCheck(entry.Row, entry.Col, memPtr);
      }
      int curNumDim = numdim;
      if (entry.IndexList.Count == curNumDim) {
        if (curNumDim == 2)
          return GetCheck(entry.Row, entry.Col, memPtr);
        else
          return GetCheck(entry.IndexList, memPtr);
      }
      throw new ArgumentException(ArrayExceptStrings.arrayEntryMismatch);
    }

    protected unsafe IList<bool> GetEntries(IEnumerable<IArrayEntry> entries, bool* memPtr) {
      // Picks the access path once from this array's shape and applies it to every entry,
      // returning the values in enumeration order. Unlike GetEntry, it does not compare each
      // entry's index count with numdim here.
      List<bool> values = new List<bool>();
      if (isVector) {
        foreach (IArrayEntry en in entries) {
          bool t = GetCheck(en.Row, en.Col, memPtr);
          values.Add(t);
        }
      }
      else if (numdim == 2) {
        foreach (IArrayEntry en in entries) {
          bool t = GetCheck(en.Row, en.Col, memPtr);
          values.Add(t);
        }
      }
      else {
        foreach (IArrayEntry en in entries) {
          bool t = GetCheck(en.IndexList, memPtr);
          values.Add(t);
        }
      }
      return values;
    }

    protected unsafe void SetEntry(IArrayEntry entry, [MarshalAs(UnmanagedType.U1)] bool value, bool* memPtr) {
      // Mirrors GetEntry's dispatch for writing one value, with the same count check on
      // non-vectors.
      if (isVector) {
        SetCheck(entry.Row, entry.Col, value, memPtr);
        return;
      }
      int curNumDim = numdim;
      if (entry.IndexList.Count == curNumDim) {
        if (curNumDim == 2)
          SetCheck(entry.Row, entry.Col, value, memPtr);
        else
          SetCheck(entry.IndexList, value, memPtr);
      }
      else {
        throw new ArgumentException(ArrayExceptStrings.arrayEntryMismatch);
      }
    }

    protected unsafe void SetEntries(IEnumerable<IArrayEntry> entries, [MarshalAs(UnmanagedType.U1)] bool value, bool* memPtr) {
      // Writes the same value to every listed entry, choosing the path once as GetEntries does.
      if (isVector) {
        foreach (IArrayEntry en in entries) {
          SetCheck(en.Row, en.Col, value, memPtr);
        }
      }
      else if (numdim == 2) {
        foreach (IArrayEntry en in entries) {
          SetCheck(en.Row, en.Col, value, memPtr);
        }
      }
      else {
        foreach (IArrayEntry en in entries) {
          SetCheck(en.IndexList, value, memPtr);
        }
      }
    }

    /// <summary>
    /// This function is written to allow for implicit transposition in order to return a row or column in the proper orientation.
    /// </summary>
    protected void GetSlice(DenseArray slicedArray, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol) {
      // Negative bounds count back from the end of their axis, so -1 means the last row or column.
      // Counts are inclusive of both bounds: rows 1 to 7 with step 3 give (7 - 1) / 3 + 1 = 3
      // rows, namely 1, 4 and 7.
      int sd0 = sizedim0;
      int sd1 = sizedim1;
      int fRow = firstRow;
      if (firstRow < 0)
        fRow = sd0 + firstRow;
      int lastR = lastRow;
      if (lastRow < 0)
        lastR = sd0 + lastRow;
      int fCol = firstCol;
      if (firstCol < 0)
        fCol = sd1 + firstCol;
      int lastC = lastCol;
      if (lastCol < 0)
        lastC = sd1 + lastCol;
      SliceChecks.CheckSliceRange(fRow, lastR, stepRow, sizedim0, fCol, lastC, stepCol, sizedim1);
      int ssd1 = (lastC - fCol) / stepCol + 1;
      int ssd0 = (lastR - fRow) / stepRow + 1;
      slicedArray.sizedim0 = ssd0;
      slicedArray.sizedim1 = ssd1;
      slicedArray.len = (long)ssd1 * (long)ssd0;//can't exceed the size of this
      slicedArray.numdim = numdim;
      // A single row or column becomes a vector; a count of 0 on either axis sets numdim to 0.
      if ((ssd0 == 1 || ssd1 == 1))
        slicedArray.isVector = true;
      else if (ssd0 == 0 || ssd1 == 0) {
        slicedArray.numdim = 0;
      }
      //this formula should work in all cases
      slicedArray.stride0 = stride0 * stepRow;
      slicedArray.stride1 = stride1 * stepCol;
      slicedArray.step0 = step0 * stepRow;
      slicedArray.step1 = step1 * stepCol;
      slicedArray.minidx0 = step0 * fRow + minidx0;
      int ridx1 = step1 * fCol + minidx1;
      slicedArray.minidx1 = ridx1;
      slicedArray.offset = stride0 / step0 * slicedArray.minidx0 + stride1 / step1 * ridx1;
    }

    /// <summary>
    /// This function is an internal-only function where we know step is a default value of 1, and
    /// there is no chance of transposition.
    /// </summary>
    internal void GetSlice(DenseArray slicedArray, int firstRow, int lastRow, int firstCol, int lastCol) {
      // Unit steps on both axes.
      GetSlice(slicedArray, firstRow, lastRow, 1, firstCol, lastCol, 1);
    }

    /// <summary>
    /// This function is useful when shallow slicing a vector or matrix; or internal
    /// functions when no transposition is needed, and we know the object is not empty.
    /// </summary>
    protected void GetSlice(DenseArray slicedArray, int firstIndex, int lastIndex, int step) {
      // Negative bounds wrap by len, and the slice keeps the source's orientation: a row vector is
      // sliced along axis 1, anything else along axis 0. For a row vector of length 10, first 2,
      // last 8 and step 3 give slen = 3 (elements 2, 5 and 8), stride1 = 3, minidx1 = 2 and offset
      // 2.
      int fIndex = firstIndex;
      if (firstIndex < 0)
        fIndex = (int)(len + firstIndex);
      int lIndex = lastIndex;
      if (lastIndex < 0)
        lIndex = (int)(len + lastIndex);
      SliceChecks.CheckSliceRange(fIndex, lIndex, step, len);
      int slen = (lIndex - fIndex)/step + 1;
      slicedArray.len = slen;
      slicedArray.numdim = numdim;
      slicedArray.isVector = true;
      //Old code always preserved orientation of vectors when slicing
      if (sizedim0 == 1) {
        slicedArray.sizedim0 = 1;
        slicedArray.sizedim1 = slen;
        slicedArray.stride0 = stride0;
        slicedArray.stride1 = stride1 * step;
        slicedArray.step0 = step0;
        slicedArray.step1 = step1 * step;
        slicedArray.minidx0 = minidx0;
        int ridx = step1 * fIndex + minidx1;
        slicedArray.minidx1 = ridx;
        slicedArray.offset = stride0/step0 * slicedArray.minidx0 + stride1/step1 * ridx;
      }
      else {
        slicedArray.sizedim0 = slen;
        slicedArray.sizedim1 = 1;
        slicedArray.stride0 = stride0 * step;
        slicedArray.stride1 = stride1;
        slicedArray.step0 = step0 * step;
        slicedArray.step1 = step1;
        slicedArray.minidx0 = step0 * fIndex + minidx0;
        int ridx = minidx1;
        slicedArray.minidx1 = ridx;
        slicedArray.offset = stride0 / step0 * slicedArray.minidx0 + stride1 / step1 * ridx;
      }
    }

    //no option of noncontiguous step
    protected void GetSlice(DenseArray slicedArray, int firstIndex, int lastIndex) {
      // Unit step.
      GetSlice(slicedArray, firstIndex, lastIndex, 1);
    }


    // If all of the indices are integers and all are in range, then the shallow slice can be done
    protected void GetSliceState(IList<ISlice> slices, [MarshalAs(UnmanagedType.U1)] bool shallow, ref bool containsEnumer, ref bool hasNewAxis) {
      // Both flags are reset first, then set from the slices. An ISlice with an index list sets
      // containsEnumer, or throws when a shallow slice was requested, and a new-axis slice sets
      // hasNewAxis. Having both kinds at once is rejected.
      containsEnumer = false;
      hasNewAxis = false;
      for (int i = 0; i < slices.Count; i++) {
        ISlice slice = slices[i];
        if (slice.Indices != null) {
          if (shallow)
            throw new ArgumentException("Cannot create a shallow slice if specifying a list of indices: call GetSliceDeep instead.");
          else
            containsEnumer = true;
        }
        else if (slice.IsNewAxis) {
          hasNewAxis = true;
        }
      }
      if (hasNewAxis && containsEnumer)
        throw new ArgumentException("Cannot specify a list of indices and a new axis.");
    }


    protected void GetSliceNewAxis(DenseArray slicedArray, IList<ISlice> slices) {
      // first create the non-newaxis slices using the normal GetSlice function
      IList<ISlice> newSlices = new List<ISlice>();
      // Records the positions of new-axis entries and slices the array with the remaining entries,
      // which must number exactly numdim. The recorded positions are used directly as axis
      // positions in the result. At least one is required, since element 0 is read
      // unconditionally.
      List<int> newAxisPos = new List<int>();
      for (int i = 0; i < slices.Count; i++) {
        ISlice slice = slices[i];
        if (slice.IsNewAxis) {
          newAxisPos.Add(i);
        }
        else {
          newSlices.Add(slice);
        }
      }
      if (newSlices.Count != numdim)
        throw new ArgumentException("Invalid number of slice objects.");
      DenseArray tmpArray = new DenseArray();
      GetSlice(tmpArray, newSlices);
      // Each new axis adds one dimension to those of the intermediate slice.
      int combNumDim = newAxisPos.Count + tmpArray.numdim;
      int[] combSizes, combMinIdxs, combSteps;
      long[] combStrides;
      int[] tmpSizes, tmpMinIdxs, tmpSteps;
      long[] tmpStrides;
      if (combNumDim > 2) {
        slicedArray.numdim = combNumDim;
        combMinIdxs = new int[combNumDim];
        combStrides = new long[combNumDim];
        combSteps = new int[combNumDim];
        combSizes = new int[combNumDim];
        // Gathers the intermediate slice's per-axis values into arrays, from its scalar fields
        // when it has two dimensions and from its DimInfo otherwise, so the merge below handles
        // both cases the same way.
        if (tmpArray.numdim == 2) {
          tmpSizes = new int[2];
          tmpSizes[0] = tmpArray.sizedim0;
          tmpSizes[1] = tmpArray.sizedim1;
          tmpStrides = new long[2];
          tmpStrides[0] = tmpArray.stride0;
          tmpStrides[1] = tmpArray.stride1;
          tmpSteps = new int[2];
          tmpSteps[0] = tmpArray.step0;
          tmpSteps[1] = tmpArray.step1;
          tmpMinIdxs = new int[2];
          tmpMinIdxs[0] = tmpArray.minidx0;
          tmpMinIdxs[1] = tmpArray.minidx1;
        }
        else {
          MultiDimIndex smd = tmpArray.DimInfo;
          tmpSizes = smd.sizes;
          tmpStrides = smd.strides;
          tmpSteps = smd.steps;
          tmpMinIdxs = smd.minidxs;
        }
        int nextAxisPos = newAxisPos[0];
        int tmpArrayPos = 0;
        int newAxisPosPos = 1;
        int tmpArrayNumDim = newAxisPos.Count - 1;
        // Fills the combined axes in order. A recorded new-axis position gets size 1, stride 1,
        // step 1 and minimum index 0, and every other position takes the next axis of the
        // intermediate slice. Slicing a 3x4 array with [newaxis, :, :] gives sizes [1,3,4] and
        // strides [1,4,1]; a size-1 axis is only indexed at 0, so its stride never changes a
        // position.
        for (int t = 0; t < combNumDim; t++) {
          if (t == nextAxisPos) {
            combSizes[t] = 1;
            combStrides[t] = 1;
            combSteps[t] = 1;
            combMinIdxs[t] = 0;
            // newAxisPosPos moves on to the next recorded position until the last one is consumed.
            // After that, nextAxisPos stays on an index already passed.
            if (newAxisPosPos <= tmpArrayNumDim) {
              int atempAxisPos = newAxisPosPos;
              newAxisPosPos++;
              nextAxisPos = newAxisPos[atempAxisPos];
            }
          }
          else {
            combSizes[t] = tmpSizes[tmpArrayPos];
            combStrides[t] = tmpStrides[tmpArrayPos];
            combSteps[t] = tmpSteps[tmpArrayPos];
            combMinIdxs[t] = tmpMinIdxs[tmpArrayPos];
            tmpArrayPos++;
          }
        }
        slicedArray.DimInfo = new MultiDimIndex(combSizes, combStrides, combSteps, combMinIdxs, false);

        // Offset and len come unchanged from the intermediate slice, since length-1 axes neither
        // move the first element nor change the count.
        slicedArray.offset = tmpArray.offset;
        slicedArray.len = tmpArray.len;
        slicedArray.sizedim0 = combSizes[0];
        slicedArray.sizedim1 = combSizes[1];
        slicedArray.stride0 = combStrides[0];
        slicedArray.stride1 = combStrides[1];
        slicedArray.step0 = combSteps[0];
        slicedArray.step1 = combSteps[1];
        slicedArray.minidx0 = combMinIdxs[0];
        slicedArray.minidx1 = combMinIdxs[1];
      }
      else {
        // When the new axis comes first, the intermediate slice is transposed into the result;
        // otherwise its layout is copied as is. Either way the result takes the combined dimension
        // count and is marked as a vector.
        if (newAxisPos[0] == 0) {
          //tranpose into it
          tmpArray.Transpose(slicedArray);
        }
        else {
          //if numDim is 2, it is a Row Vector, if it is 1, then it is a 1x1 matrix.
          //in either case we already have the correct orientation in the tmpArray,
          //thus we can just copy shallow it
          tmpArray.CopyShallow(slicedArray);
        }
        slicedArray.numdim = combNumDim;
        slicedArray.isVector = true;
      }
    }


    /// <summary>
    /// FillArray copies the indices from srcMemPtr Array to destMemPtr, given a set of indices.
    /// </summary>
    protected unsafe void FillArray(List<IList<int>> indices, long[] strides, bool* srcMemPtr, bool* destMemPtr) {
      // indices holds one list of positions per dimension. The walk starts at dimension 0 with its
      // first listed position and uses value as scratch for the current index in each dimension.
      // destMemPtr is passed by reference, so the enumeration can advance the destination pointer
      // as it writes.
      int numdim = this.numdim;
      int[] value = new int[numdim];
      EnumerateIndex(0, indices[0][0], indices, strides, srcMemPtr, ref destMemPtr, value);
    }

    protected unsafe void SetSliceFast(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, bool* thisMemPtr, DenseArray arrayToCopy, bool* arrayToCopyMemPtr) {
      // Resolves negative bounds and counts rows and columns as GetSlice does, then requires the
      // source to have exactly those counts, with no broadcasting. Source element (aRow, aCol)
      // goes to target (first row + aRow*stepRow, first column + aCol*stepCol). For example, rows
      // 0 to 4 step 2 and column 1 write source (0,0), (1,0) and (2,0) to target rows 0, 2 and 4.
      int sRow1, sRow2, numRow, numCol;
      int sd0 = sizedim0;
      int sSizeDim0 = sd0;
      int fRow = firstRow;
      if (firstRow < 0)
        fRow = sSizeDim0 + firstRow;
      int lastR = lastRow;
      if (lastRow < 0)
        lastR = sSizeDim0 + lastRow;
      int sSizeDim1 = sizedim1;
      int sd1 = sSizeDim1;
      int fCol = firstCol;
      if (firstCol < 0)
        fCol = sd1 + firstCol;
      int lastC = lastCol;
      if (lastCol < 0)
        lastC = sd1 + lastCol;
      SliceChecks.CheckSliceRange(fRow, lastR, stepRow, sizedim0, fCol, lastC, stepCol, sizedim1);
      numCol = (lastC - fCol) / stepCol + 1;
      numRow = (lastR - fRow) / stepRow + 1;
      if (arrayToCopy.sizedim0 != numRow)
        throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
      if (arrayToCopy.sizedim1 != numCol)
        throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
      sRow1 = fRow;
      for (int aRow = 0; aRow < numRow; aRow++) {
        sRow2 = fCol;
        for (int aCol = 0; aCol < numCol; aCol++) {
          Set(sRow1, sRow2, arrayToCopy.Get(aRow, aCol, arrayToCopyMemPtr), thisMemPtr);
          sRow2 += stepCol;
        }
        sRow1 += stepRow;
      }
    }

    protected unsafe void SetSliceFast(int first, int last, int step, bool* thisMemPtr, DenseArray arrayToCopy, bool* arrayToCopyMemPtr) {
      // The two-axis scheme over linear positions: negative bounds wrap by len, the source's len
      // must equal the slice count, and source element k goes to position first + k*step. The
      // local len is an int copy of the field.
      int siCol1, numCol, len = (int)this.len;
      int fIndex = first;
      if (first < 0)
        fIndex = len + first;
      int lastI = last;
      if (last < 0)
        lastI = len + last;
      SliceChecks.CheckSliceRange(fIndex, lastI, step, this.len);
      numCol = (lastI - fIndex) / step + 1;
      if (arrayToCopy.len != numCol)
        throw new ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
      siCol1 = fIndex;
      for (int aCol = 0; aCol < numCol; aCol++) {
        Set(siCol1, arrayToCopy.Get(aCol, arrayToCopyMemPtr), thisMemPtr);
        siCol1 += step;
      }
    }

    protected unsafe void SetSliceSlow(int first, int last, int step, bool* thisMemPtr, IArray<bool> arrayToCopy) {
      // Differs from the pointer version only in its source, which is read through the
      // IArray<bool> indexer and checked against NumElements.
      int siCol1, numCol, len = (int)this.len;
      int fIndex = first;
      if (first < 0)
        fIndex = len + first;
      int lastI = last;
      if (last < 0)
        lastI = len + last;
      SliceChecks.CheckSliceRange(fIndex, lastI, step, this.len);
      numCol = (lastI - fIndex) / step + 1;
      if (arrayToCopy.NumElements != numCol)
        throw new ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
      siCol1 = fIndex;
      for (int aCol = 0; aCol < numCol; aCol++) {
        Set(siCol1, arrayToCopy[aCol], thisMemPtr);
        siCol1 += step;
      }
    }
    protected unsafe void SetSliceSlow(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, bool* thisMemPtr, IArray<bool> arrayToCopy) {
      // Like the pointer-based two-axis SetSliceFast, but the source is read through IArray<bool>.
      // Its size0 and size1 must equal the slice counts, else arrayMismatch is thrown.
      int sRow1, sRow2, numRow, numCol;
      int sd0 = sizedim0;
      int sSizeDim0 = sd0;
      int fRow = firstRow;
      if (firstRow < 0)
        fRow = sSizeDim0 + firstRow;
      int lastR = lastRow;
      if (lastRow < 0)
        lastR = sSizeDim0 + lastRow;
      int sSizeDim1 = sizedim1;
      int sd1 = sSizeDim1;
      int fCol = firstCol;
      if (firstCol < 0)
        fCol = sd1 + firstCol;
      int lastC = lastCol;
      if (lastCol < 0)
        lastC = sd1 + lastCol;
      SliceChecks.CheckSliceRange(fRow, lastR, stepRow, sizedim0, fCol, lastC, stepCol, sizedim1);
      numCol = (lastC - fCol) / stepCol + 1;
      numRow = (lastR - fRow) / stepRow + 1;
      if (arrayToCopy.size0 == numRow && arrayToCopy.size1 == numCol) {
        sRow1 = fRow;
        for (int aRow = 0; aRow < numRow; aRow++) {
          sRow2 = fCol;
          for (int aCol = 0; aCol < numCol; aCol++) {
            Set(sRow1, sRow2, arrayToCopy[aRow, aCol], thisMemPtr);
            sRow2 += stepCol;
          }
          sRow1 += stepRow;
        }
      }
      else { throw new ArgumentException(ArrayExceptStrings.arrayMismatch); }
    }

    protected unsafe void SetSliceValue(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, bool* thisMemPtr, [MarshalAs(UnmanagedType.U1)] bool value) {
      // Writes one value into every position of the slice. Bounds are resolved and checked as in
      // GetSlice, and the count-down loops only count iterations, while the cursors advance by
      // stepRow and stepCol.
      int fRow = firstRow;
      if (firstRow < 0)
        fRow = sizedim0 + firstRow;
      int lastR = lastRow;
      if (lastRow < 0)
        lastR = sizedim0 + lastRow;
      int fCol = firstCol;
      if (firstCol < 0)
        fCol = sizedim1 + firstCol;
      int lastC = lastCol;
      if (lastCol < 0)
        lastC = sizedim1 + lastCol;
      SliceChecks.CheckSliceRange(fRow, lastR, stepRow, sizedim0, fCol, lastC, stepCol, sizedim1);
      int lengthRows = (lastR - fRow) / stepRow + 1;
      int lengthCols = (lastC - fCol) / stepCol + 1;

      int sRow1 = fRow;
      for (int aRow = lengthRows; aRow > 0; aRow--) {
        int sRow2 = fCol;
        for (int aCol = lengthCols; aCol > 0; aCol--) {
          Set(sRow1, sRow2, value, thisMemPtr);
          sRow2 += stepCol;
        }
        sRow1 += stepRow;
      }
    }

    protected unsafe void FillSliceWithValue(List<IList<int>> indices, long[] strides, [MarshalAs(UnmanagedType.U1)] bool value, bool* destMemPtr) {
      // Uses the same enumeration scheme as FillArray, writing value at every position selected by
      // indices.
      int numdim = this.numdim;
      int[] curIndexes = new int[numdim];
      EnumerateToSetValue(0, indices[0][0], indices, strides, value, destMemPtr, curIndexes);
    }

    protected unsafe void FillSliceFromArray(List<IList<int>> indices, long[] strides, IArray<bool> arrayToCopy, bool* destMemPtr) {
      // Copies arrayToCopy into the positions selected by indices, with one index array tracking
      // the target and one the source.
      int numdim = this.numdim;
      int[] curIndexes = new int[numdim];
      int[] curArrayIndexes = new int[numdim];
      EnumerateToSetSlice(0, indices[0][0], indices, strides, arrayToCopy, destMemPtr, curIndexes, curArrayIndexes);
    }

    protected unsafe void FillSliceFromArray(List<IList<int>> indices, long[] strides, DenseArray arrayToCopy, bool* arrMemPtr, bool* destMemPtr) {
      // Overload for a DenseArray source whose elements are read through arrMemPtr.
      int numdim = this.numdim;
      int[] curIndexes = new int[numdim];
      int[] curArrayIndexes = new int[numdim];
      EnumerateToSetSlice(0, indices[0][0], indices, strides, arrayToCopy, arrMemPtr, destMemPtr, curIndexes, curArrayIndexes);
    }

    protected int MinDim() {
      // Smaller of the first two sizes, for example 3 for a 3x5 matrix; this is the diagonal
      // length that CheckDiagonal compares against.
      int rows = sizedim0;
      int cols = sizedim1;
      int minDim = (rows < cols) ? rows : cols;
      return minDim;
    }

    protected void CheckDiagonal(int mindim, [MarshalAs(UnmanagedType.U1)] bool isVector, long diagonalLength) {
      // The isVector parameter shadows the field, so the vector test applies to the caller's
      // argument, not to this array. After that, the diagonal length must equal mindim.
      if (numdim > 2)
        throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
      if (!isVector)
        throw new ArgumentException(ArrayExceptStrings.inputArray1D);
      if (diagonalLength != mindim) {
        throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);
      }
    }

    /// <summary>
    /// based on the length of this vector, returns start, stop and step to be used in a for loop
    /// start from slice is adjusted appropriately to not be out of range.
    /// </summary>
    private unsafe void GetStartStopStepFromSlice(ISlice slice, int* start, int* stop, int* step) {
      // A null slice stands for the whole vector: start 0, stop len - 1 (inclusive) and step 1.
      // Otherwise the slice computes start and stop from the length. Results go out through the
      // pointers.
      int vectorLength = (int)this.len;
      if (slice != null) {
        *start = slice.Start(vectorLength);
        *stop = slice.Stop(vectorLength);
        *step = slice.Step();
      }
      else {
        *start = 0;
        *stop = vectorLength - 1;
        *step = 1;
      }
    }
    private unsafe void GetStartStopStepFromSlice(ISlice rowSlice, ISlice colSlice, int* rowStart, int* rowStop, int* rowStep, int* colStart, int* colStop, int* colStep) {
      // Same rule per axis, using sizedim0 for rows and sizedim1 for columns.
      if (rowSlice != null) {
        *rowStart = rowSlice.Start(sizedim0);
        *rowStop = rowSlice.Stop(sizedim0);
        *rowStep = rowSlice.Step();
      }
      else {
        *rowStart = 0;
        *rowStop = sizedim0 - 1;
        *rowStep = 1;
      }
      if (colSlice != null) {
        *colStart = colSlice.Start(sizedim1);
        *colStop = colSlice.Stop(sizedim1);
        *colStep = colSlice.Step();
      }
      else {
        *colStart = 0;
        *colStop = sizedim1 - 1;
        *colStep = 1;
      }
    }

    /// <summary>
    /// This function should be called by functions that do indexing with double/int values.
    /// </summary>
    protected void CheckUpdateIndices(int firstRow, int lastRow, int firstCol, int lastCol) {
      // Checks run in a fixed order: an empty array throws zeroSize first, then a negative first
      // row or column throws startNeg, then the last bounds are checked. A last value equal to the
      // axis size passes and only larger values throw, so on a 3x4 array lastRow 3 is accepted and
      // 4 is rejected.
      int sd0 = sizedim0;
      if (sd0 != 0) {
        int sd1 = sizedim1;
        if (sd1 != 0) {
          if (firstRow >= 0 && firstCol >= 0) {
            if (lastRow > sd0)
              throw new ArgumentException(ArrayExceptStrings.tooSmallRows);
            if (lastCol > sd1)
              throw new ArgumentException(ArrayExceptStrings.tooSmallCols);
            return;
          }
          throw new ArgumentException(ArrayExceptStrings.startNeg);
        }
      }
      throw new ArgumentException(ArrayExceptStrings.zeroSize);
    }

    /// <summary>
    /// This function checks the source array sizes and the target array sizes to see
    /// if assigning the source array to the target array slice is valid via broadcasting.
    /// It is only called when indexing a matrix with double[], i.e. assigning to a slice.
    /// </summary>
    protected int[] GetBroadcastSizeForSlicing(DenseArray copyArray, int[] copySizes, int[] thisSizes) {
      // Aligns the two shapes from their last dimension, as broadcasting does: each copy size must
      // equal the matching target size or be 1, and the result takes the target size. Copy
      // dimensions left over once the target runs out must all be 1, and leftover target
      // dimensions are copied to the front. For target [2,3,4] and copy [3,1], 4 vs 1 and 3 vs 3
      // pass and 2 is filled in, giving [2,3,4]; copy [5,3,4] against target [3,4] leaves 5 and
      // throws.
      int copyDimPos, thisDimPos, sizeDimPos;
      int[] sizeArray = new int[numdim];
      int t1, t2;
      bool retVal = true;
      thisDimPos = thisSizes.Length - 1;
      copyDimPos = copySizes.Length - 1;
      sizeDimPos = numdim - 1;
      while (thisDimPos >= 0) {
        if (copyDimPos < 0)
          break;
        t1 = thisSizes[thisDimPos];
        t2 = copySizes[copyDimPos];
        if ((t1 == t2) || (t2 == 1)) {
          sizeArray[sizeDimPos] = t1;
          thisDimPos--;
          copyDimPos--;
          sizeDimPos--;
        }
        else {
          retVal = false;
          break;
        }
      }
      //make sure that all the rest of the copysizes are just 1
      while (copyDimPos >= 0) {
        int t3 = copySizes[copyDimPos];
        copyDimPos--;
        if (t3 != 1) {
          throw new ArgumentException(ArrayExceptStrings.broadcastSize);
        }
      }
      // The leftover check runs before the mismatch check, and both raise the same broadcastSize
      // error.
      if (!retVal)
        throw new ArgumentException(ArrayExceptStrings.broadcastSize);
      if (thisDimPos >= 0) {
        // The gap between sizeDimPos and thisDimPos stays fixed through the loop, so it maps each
        // remaining target dimension to its result slot. The result has numdim entries; if
        // thisSizes is shorter, the leading slots remain 0.
        int offsetPos = sizeDimPos - thisDimPos;
        do {
          sizeArray[offsetPos + thisDimPos] = thisSizes[thisDimPos];
          thisDimPos--;
        } while (thisDimPos >= 0);
      }
      return sizeArray;
    }


    protected void GetBroadcastSizeForSlicing(int otherSize0, int otherSize1, ref int resultSize0, ref int resultSize1) {
      // Two-axis form: each other size must equal this array's size or be 1, and the result is
      // always this array's shape. A 1x4 source fits a 3x4 target, while a 2x4 source is rejected.
      int t1 = sizedim0;
      if ((t1 != otherSize0) && (otherSize0 != 1)) {
        throw new ArgumentException(ArrayExceptStrings.broadcastSize);
      }
      int t2 = sizedim1;
      if ((t2 != otherSize1) && (otherSize1 != 1)) {
        throw new ArgumentException(ArrayExceptStrings.broadcastSize);
      }
      resultSize0 = t1;
      resultSize1 = t2;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool SetFromArray(bool* thisMemPtr, IArrayBase inputArray, IList<int> sizes) {
      // Tries each element-type converter in turn, in the order bool, int, float, double, object,
      // then complex, and stops at the first that reports success. A false result means none
      // accepted the input.
      bool retVal = TrySetFromBoolArray(thisMemPtr, inputArray, sizes);
      if (!retVal)
        retVal = TrySetFromIntArray(thisMemPtr, inputArray, sizes);
      if (!retVal)
        retVal = TrySetFromFloatArray(thisMemPtr, inputArray, sizes);
      if (!retVal)
        retVal = TrySetFromDoubleArray(thisMemPtr, inputArray, sizes);
      if (!retVal)
        retVal = TrySetFromObjectArray(thisMemPtr, inputArray, sizes);
      if (!retVal)
        retVal = TrySetFromComplexArray(thisMemPtr, inputArray, sizes);
      return retVal;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool SetFromArray(bool* thisMemPtr, IArrayBase inputArray, int numRows, int numCols) {
      bool retVal;
      // An input already typed as IArray<bool> is copied by SetArrayValsSameType and reports
      // success without trying the converters.
      IArray<bool> iinput = inputArray as IArray<bool>;
      if (null != iinput) {
        SetArrayValsSameType(thisMemPtr, iinput, numRows, numCols);
        return true;
      }
      retVal = TrySetFromBoolArray(thisMemPtr, inputArray, numRows, numCols);
      if (!retVal)
        retVal = TrySetFromIntArray(thisMemPtr, inputArray, numRows, numCols);
      if (!retVal)
        retVal = TrySetFromFloatArray(thisMemPtr, inputArray, numRows, numCols);
      if (!retVal)
        retVal = TrySetFromDoubleArray(thisMemPtr, inputArray, numRows, numCols);
      if (!retVal)
        retVal = TrySetFromObjectArray(thisMemPtr, inputArray, numRows, numCols);
      if (!retVal)
        retVal = TrySetFromComplexArray(thisMemPtr, inputArray, numRows, numCols);
      return retVal;
    }
    #endregion
  }
}
