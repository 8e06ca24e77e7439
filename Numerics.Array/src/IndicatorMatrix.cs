/*
 * Holds a dense int array of any number of dimensions, where inherited helpers keep the sizes, the
 * layout and the index checks, and this class supplies the unmanaged block (shomem) and a raw
 * pointer into it (memPtr) that it passes to every helper. Constructors size the block through
 * Init1D, Init2D or SizeInitND and then fill it from lists, other arrays or .NET arrays. Views
 * such as slices, transposes and shallow copies share shomem and memPtr and change only the
 * layout. The Deep variants build such a view and then pass it through DeepenStorage, which gives
 * it its own packed memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Numerics.Array
{
	/// <summary>
	/// The dense array of int (the Array&lt;int&gt; role): comparison results and sort indices of
	/// the other arrays, and IntArray of the front end. Its storage is the layout of
	/// <see cref="ArrayStorage"/> over a block of unmanaged memory that views (slices,
	/// transposes) share.
	/// </summary>
	[Serializable]
	internal partial class IndicatorMatrix : ArrayStorage, INumArray<int>, IArrayEnumerable<int>, IArrayAccessor<int>, IDisposable {
		/// <summary>
		/// The block shared by this array and every view made from it; it is also what
		/// serialization stores for the elements.
		/// </summary>
		internal MemoryBlock<int> shomem;

		/// <summary>
		/// Pointer into shomem, cached so each element helper receives it directly; it is always
		/// set together with shomem.
		/// </summary>
		internal unsafe int* memPtr;

		#region constructors

		/// <summary>
		/// An array without memory, for the views that share the memory of another.
		/// </summary>
		internal IndicatorMatrix() { }

		public IndicatorMatrix(int length) {
			Init1D(length);
		}

		/// <summary>
		/// Elements start at zero.
		/// </summary>
		public IndicatorMatrix(int size0, int size1) : this(size0, size1, true) { }

		/// <summary>
		/// With zero false the memory is left as allocated: every element must be written before
		/// it is read.
		/// </summary>
		public IndicatorMatrix(int size0, int size1, [MarshalAs(UnmanagedType.U1)] bool zero) {
			Allocate(SizeInit2D(size0, size1), zero);
		}

		public IndicatorMatrix(IList<int> sizes) {
			Init(sizes);
		}

		/// <summary>
		/// Copies an array of any element type, converting its values to int.
		/// </summary>
		public IndicatorMatrix(IArrayBase input) {
			CreateFromArray(input);
		}

		public IndicatorMatrix(IArray<int> input) {
			CreateFromIArray(input);
		}

		public unsafe IndicatorMatrix(int[] input) {
			Init1D(input.Length);
			SetFromList(memPtr, input);
		}

		/// <summary>
		/// From nested lists, or from a .NET array of any rank.
		/// </summary>
		public IndicatorMatrix(IEnumerable input) {
			CreateFromIEnumerable(input);
		}

		public unsafe IndicatorMatrix(IEnumerable<int> input) {
			// The sequence is read once into a list so its count is known before allocation.
			List<int> values = new List<int>(input);
			Init1D(values.Count);
			SetFromList(memPtr, values);
		}

		public unsafe IndicatorMatrix(SerializationInfo info, StreamingContext context) : base(info, context) {
			// The block is restored from the stream and the pointer is taken from it again, since
			// a raw pointer cannot be serialized.
			shomem = (MemoryBlock<int>) info.GetValue("shomem", typeof(MemoryBlock<int>));
			memPtr = shomem.MemoryPtr();
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("shomem", shomem, typeof(MemoryBlock<int>));
		}

		unsafe void Allocate(long count, bool zero) {
			// Replaces both fields together, keeping memPtr inside the current shomem.
			shomem = new MemoryBlock<int>(count, zero);
			memPtr = shomem.MemoryPtr();
		}

		void Init1D(int size) {
			Allocate(SizeInit1D(size), true);
		}

		void Init2D(int size0, int size1) {
			Allocate(SizeInit2D(size0, size1), true);
		}

		/// <summary>
		/// One size makes a vector, two a 2D array, more an N-D array.
		/// </summary>
		void Init(IList<int> sizes) {
			if (sizes.Count == 1) {
				Init1D(sizes[0]);
			} else if (sizes.Count == 2) {
				Init2D(sizes[0], sizes[1]);
			} else {
				Allocate(SizeInitND(sizes), true);
			}
		}

		unsafe void CreateFromArray(IArrayBase inputArray) {
			// Two-dimensional input keeps both sizes; every other input passes its whole size list
			// to Init.
			if (inputArray.NumDim == 2) {
				int n1 = inputArray.size0;
				int n2 = inputArray.size1;
				Init2D(n1, n2);
				// SetFromArray returns false for an element type it cannot convert, which becomes
				// an ArgumentException; an array with a zero size copies nothing.
				if (!hasZeroSize && !SetFromArray(memPtr, inputArray, n1, n2)) {
					throw new ArgumentException(ArrayExceptStrings.notImplementedType);
				}
			} else {
				Init(inputArray.Size);
				if (!hasZeroSize && !SetFromArray(memPtr, inputArray, inputArray.Size)) {
					throw new ArgumentException(ArrayExceptStrings.notImplementedType);
				}
			}
		}

		unsafe void CreateFromIArray(IArray<int> inputArray) {
			// Vectors and 2D arrays copy their int values directly; numdim is then taken from the
			// input so a vector input keeps its dimension count after the 2D allocation.
			if (inputArray.NumDim <= 2) {
				Init2D(inputArray.size0, inputArray.size1);
				if (!hasZeroSize) {
					SetArrayValsSameType(memPtr, inputArray, inputArray.size0, inputArray.size1);
				}
				numdim = inputArray.NumDim;
			} else {
				CreateFromArray(inputArray);
			}
		}

		unsafe void CreateFromIEnumerable(IEnumerable enumer) {
			// Tried in order: an array of this library, a rectangular .NET array, then nested
			// enumerables.
			IArrayBase arrayBase = enumer as IArrayBase;
			if (arrayBase != null) {
				CreateFromArray(arrayBase);
				return;
			}
			System.Array systemArray = enumer as System.Array;
			// Jagged arrays fall through to the nested-list path below, which finds their shape
			// from the nesting.
			if (systemArray != null && !global::Module1.IsJagged(systemArray)) {
				int[] lengths = new int[systemArray.Rank];
				for (int dim = 0; dim < lengths.Length; dim++) {
					lengths[dim] = systemArray.GetLength(dim);
				}
				Init(lengths);
				SetFromSystemArray(memPtr, systemArray);
				return;
			}
			List<int> dimensions = null;
			// FlattenNested fills dimensions with the shape it finds and converts each value with
			// Int32Ops.ConvertVal; a null result is reported as an invalid type.
			IList<int> values = global::Module1.FlattenNested<int>(enumer, ref dimensions, Int32Ops.ConvertVal);
			if (values == null) {
				throw new ArgumentException(ArrayExceptStrings.invalidType);
			}
			Init(dimensions);
			SetFromList(memPtr, values);
		}
		#endregion

		#region views and copies

		/// <summary>
		/// A new array sharing this array's memory; the caller sets its layout.
		/// </summary>
		unsafe IndicatorMatrix View() {
			IndicatorMatrix ret = new IndicatorMatrix();
			ret.shomem = shomem;
			ret.memPtr = memPtr;
			return ret;
		}

		/// <summary>
		/// Gives a view its own packed copy of its elements.
		/// </summary>
		unsafe static IndicatorMatrix DeepenStorage(IndicatorMatrix arr) {
			// CopyDeep packs the view's elements into new memory; arr then takes that memory, and
			// CopyShallow from the copy gives arr the packed layout, so the caller's object stays
			// the same but owns its storage.
			IndicatorMatrix copy = (IndicatorMatrix) arr.CopyDeep();
			arr.shomem = copy.shomem;
			arr.memPtr = copy.memPtr;
			copy.CopyShallow(arr);
			return arr;
		}

		public virtual unsafe IArray<int> CopyDeep() {
			// The 2D constructor skips zeroing because CopyDeep writes every element; numdim is
			// set afterwards so a vector copy stays a vector.
			IndicatorMatrix ret = numdim <= 2 ? new IndicatorMatrix(sizedim0, sizedim1, false) : new IndicatorMatrix((IList<int>) Size);
			CopyDeep(memPtr, ret, ret.memPtr);
			ret.numdim = numdim;
			return ret;
		}

		public virtual IArray<int> CopyShallow() {
			// The result shares memory, so writes through it change this array.
			IndicatorMatrix ret = View();
			CopyShallow(ret);
			return ret;
		}

		public virtual void Deepen() {
			DeepenStorage(this);
		}

		public virtual IArray<int> Transpose() {
			IndicatorMatrix ret = View();
			// Only the view's layout is transposed; no element moves.
			Transpose(ret);
			return ret;
		}

		public virtual IArray<int> T {
			get {
				return Transpose();
			}
		}

		public virtual IArray<int> TransposeDeep() {
			// The transposed view gets packed memory of its own, so later writes no longer reach
			// this array.
			return Deepened(Transpose());
		}

		static IArray<int> Deepened(IArray<int> view) {
			return DeepenStorage((IndicatorMatrix) view);
		}

		/// <summary>
		/// All the elements in one vector, in "Fortran order" (the first index changing fastest).
		/// </summary>
		public virtual unsafe IArray<int> ToVector() {
			// len counts all elements, so a 3×4 array gives a 12-element vector.
			IndicatorMatrix ret = new IndicatorMatrix((int) len);
			Flatten(memPtr, ret, ret.memPtr);
			return ret;
		}

		public virtual unsafe int[,] ToSystemArray() {
			CheckDim();
			return ToSystemArray(memPtr);
		}

		public virtual unsafe int[] ToFlatSystemArray() {
			return ToFlatSystemArray(memPtr);
		}

		public virtual unsafe IArray<int> Diagonal {
			get {
				CheckDim();
				// An empty array has an empty diagonal, returned as a 0×0 array.
				if (hasZeroSize) {
					return new IndicatorMatrix(0, 0);
				}
				IndicatorMatrix ret = new IndicatorMatrix(MinDim());
				GetDiagonal(memPtr, ret, ret.memPtr);
				return ret;
			}
			set {
				CheckDim();
				SetDiagonalSlow(memPtr, value);
			}
		}

		public override unsafe string ToString() {
			return CreateString(memPtr);
		}
		#endregion

		#region element access

		public virtual unsafe int this[int index] {
			get {
				return GetCheck(index, memPtr);
			}
			set {
				SetCheck(index, value, memPtr);
			}
		}

		public virtual unsafe int this[int index0, int index1] {
			get {
				return GetCheck(index0, index1, memPtr);
			}
			set {
				SetCheck(index0, index1, value, memPtr);
			}
		}

		public virtual unsafe int this[IList<int> indices] {
			get {
				return GetCheck(indices, memPtr);
			}
			set {
				SetCheck(indices, value, memPtr);
			}
		}

		public virtual unsafe int this[IArrayEntry entry] {
			get {
				// An entry cannot address an empty array, so that case is rejected before the
				// entry is read.
				CheckZeroSize();
				return GetEntry(entry, memPtr);
			}
			set {
				CheckZeroSize();
				SetEntry(entry, value, memPtr);
			}
		}

		unsafe object IList.this[int index] {
			get {
				return GetCheck(index, memPtr);
			}
			set {
				// The boxed value is converted to int before it is stored.
				SetCheck(index, Int32Ops.ConvertVal(value), memPtr);
			}
		}

		public virtual unsafe IArray<int> GetEntries(IEnumerable<IArrayEntry> entries) {
			if (hasZeroSize) {
				throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
			}
			// The chosen values are copied into a new vector, not a view.
			return new IndicatorMatrix((IEnumerable<int>) GetEntries(entries, memPtr));
		}

		public virtual unsafe void SetEntries(int value, IEnumerable<IArrayEntry> entries) {
			if (hasZeroSize) {
				throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
			}
			SetEntries(entries, value, memPtr);
		}
		#endregion

		#region slices

		public virtual IArray<int> GetSlice(int firstIndex, int lastIndex) {
			return GetSlice(firstIndex, lastIndex, 1);
		}

		public virtual IArray<int> GetSlice(int firstIndex, int lastIndex, int step) {
			CheckVector();
			IndicatorMatrix ret = View();
			// A single index range needs a vector; the view's layout then steps through this
			// array's memory.
			GetSlice(ret, firstIndex, lastIndex, step);
			return ret;
		}

		public virtual IArray<int> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol) {
			return GetSlice(firstRow, lastRow, 1, firstCol, lastCol, 1);
		}

		public virtual IArray<int> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol) {
			Check2D();
			IndicatorMatrix ret = View();
			GetSlice(ret, firstRow, lastRow, stepRow, firstCol, lastCol, stepCol);
			return ret;
		}

		public virtual IArray<int> GetSlice(IList<ISlice> slices) {
			bool resize = false, newAxis = false;
			// newAxis tells whether a slice inserts an axis, which GetSliceNewAxis lays out; this
			// shallow call passes true where GetSliceDeep passes false.
			GetSliceState(slices, true, ref resize, ref newAxis);
			IndicatorMatrix ret = View();
			if (newAxis) {
				GetSliceNewAxis(ret, slices);
			} else {
				GetSlice(ret, slices);
			}
			return ret;
		}

		public virtual IArray<int> GetSliceDeep(int firstIndex, int lastIndex) {
			// The Deep versions build the view first and then give it memory of its own.
			return Deepened(GetSlice(firstIndex, lastIndex, 1));
		}

		public virtual IArray<int> GetSliceDeep(int firstIndex, int lastIndex, int step) {
			return Deepened(GetSlice(firstIndex, lastIndex, step));
		}

		public virtual IArray<int> GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol) {
			return Deepened(GetSlice(firstRow, lastRow, 1, firstCol, lastCol, 1));
		}

		public virtual IArray<int> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol) {
			return Deepened(GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
		}

		/// <summary>
		/// Slices holding index lists gather the elements they name into a new array, one
		/// dimension per slice.
		/// </summary>
		public virtual unsafe IArray<int> GetSliceDeep(IList<ISlice> slices) {
			bool resize = false, newAxis = false;
			GetSliceState(slices, false, ref resize, ref newAxis);
			// Without index lists the deep result is simply a deepened view.
			if (!resize) {
				return Deepened(GetSlice(slices));
			}
			long[] strides;
			// One list of chosen indices per dimension, plus this array's strides; each list's
			// length becomes that dimension's size, so lists of 2 and 4 entries give a 2×4 array.
			List<IList<int>> indices = GetSliceIndices(slices, out strides);
			int[] sizes = new int[indices.Count];
			for (int dim = 0; dim < sizes.Length; dim++) {
				sizes[dim] = indices[dim].Count;
			}
			IndicatorMatrix ret = new IndicatorMatrix((IList<int>) sizes);
			// FillArray reads each chosen index combination through the strides from this memory
			// into the new array.
			FillArray(indices, strides, memPtr, ret.memPtr);
			return ret;
		}

		public virtual unsafe void SetSlice(int value, IList<ISlice> slices) {
			SetSliceValue(slices, memPtr, value);
		}

		public virtual unsafe void SetSlice(IArray<int> arrayToCopy, IList<ISlice> slices) {
			// Another IndicatorMatrix is read straight from its memory; any other IArray<int>
			// takes the element-by-element path.
			IndicatorMatrix source = arrayToCopy as IndicatorMatrix;
			if (source != null) {
				SetSliceFast(slices, memPtr, source, source.memPtr);
			} else {
				SetSliceSlow(slices, memPtr, arrayToCopy);
			}
		}

		public virtual unsafe void SetSlice(int value, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol) {
			Check2D();
			SetSliceValue(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, memPtr, value);
		}

		public virtual unsafe void SetSlice(IArray<int> arrayToCopy, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol) {
			Check2D();
			IndicatorMatrix source = arrayToCopy as IndicatorMatrix;
			if (source != null) {
				SetSliceFast(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, memPtr, source, source.memPtr);
			} else {
				SetSliceSlow(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, memPtr, arrayToCopy);
			}
		}

		public virtual void SetSlice(int value, int firstRow, int lastRow, int firstCol, int lastCol) {
			SetSlice(value, firstRow, lastRow, 1, firstCol, lastCol, 1);
		}

		public virtual void SetSlice(IArray<int> arrayToCopy, int firstRow, int lastRow, int firstCol, int lastCol) {
			SetSlice(arrayToCopy, firstRow, lastRow, 1, firstCol, lastCol, 1);
		}

		/// <summary>
		/// A row vector is addressed along its columns, any other vector along its rows.
		/// </summary>
		public virtual unsafe void SetSlice(int value, int firstIndex, int lastIndex, int step) {
			CheckVector();
			if (sizedim0 == 1) {
				SetSliceValue(0, 0, 1, firstIndex, lastIndex, step, memPtr, value);
			} else {
				SetSliceValue(firstIndex, lastIndex, step, 0, 0, 1, memPtr, value);
			}
		}

		public virtual unsafe void SetSlice(IArray<int> arrayToCopy, int firstIndex, int lastIndex, int step) {
			CheckVector();
			IndicatorMatrix source = arrayToCopy as IndicatorMatrix;
			if (source != null) {
				SetSliceFast(firstIndex, lastIndex, step, memPtr, source, source.memPtr);
			} else {
				SetSliceSlow(firstIndex, lastIndex, step, memPtr, arrayToCopy);
			}
		}

		public virtual void SetSlice(int value, int firstIndex, int lastIndex) {
			SetSlice(value, firstIndex, lastIndex, 1);
		}

		public virtual void SetSlice(IArray<int> arrayToCopy, int firstIndex, int lastIndex) {
			SetSlice(arrayToCopy, firstIndex, lastIndex, 1);
		}
		#endregion

		#region INumArray

		public virtual INumArray<int> Multiply(int value) {
			// Works on a deep copy, so this array is unchanged.
			IndicatorMatrix ret = (IndicatorMatrix) CopyDeep();
			for (int i = 0; i < ret.len; i++) {
				// The linear indexer walks all len elements of the packed copy.
				ret[i] = ret[i] * value;
			}
			return ret;
		}

		/// <summary>
		/// The matrix product of this array and arr.
		/// </summary>
		public virtual INumArray<int> Multiply(INumArray<int> arr) {
			CheckDim();
			if (arr.NumDim > 2) {
				throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
			}
			// The inner sizes must match: a 2×3 array times a 3×4 array gives a 2×4 result.
			if (sizedim1 != arr.size0) {
				throw new ArgumentException(ArrayExceptStrings.arrMultMismatch);
			}
			IndicatorMatrix ret = new IndicatorMatrix(sizedim0, arr.size1);
			for (int i = 0; i < sizedim0; i++) {
				for (int j = 0; j < arr.size1; j++) {
					int sum = 0;
					for (int k = 0; k < sizedim1; k++) {
						// Each entry is the dot product of row i and column j, read through the
						// checked 2D indexers, so the work is sizedim0 × arr.size1 × sizedim1
						// multiplications.
						sum += this[i, k] * arr[k, j];
					}
					ret[i, j] = sum;
				}
			}
			return ret;
		}

		/// <summary>
		/// All the elements in ascending order, as a vector (IntStatisticsOps' median).
		/// </summary>
		public virtual unsafe INumArray<int> Sort() {
			// A vector is copied and anything else flattened, so the result is a new vector and
			// this array is unchanged.
			IndicatorMatrix ret = isVector ? (IndicatorMatrix) CopyDeep() : (IndicatorMatrix) ToVector();
			int[] values = ret.ToFlatSystemArray();
			System.Array.Sort(values);
			// The sorted values are written back into the copy's memory.
			ret.SetFromList(ret.memPtr, values);
			return ret;
		}

		public virtual unsafe int Sum() {
			int sum = 0;
			for (int i = 0; i < len; i++) {
				// Reads by linear index; an empty array sums to 0.
				sum += Get(i, memPtr);
			}
			return sum;
		}
		#endregion

		#region enumeration

		public virtual IEnumerator<int> GetEnumerator() {
			for (int i = 0; i < len; i++) {
				yield return this[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public virtual IEnumerable<ArrayEntry<int>> Elements {
			get {
				// Up to two dimensions use the element enumerator; more dimensions enumerate
				// through MultiIndex.
				if (numdim <= 2) {
					return ArrayHelpers.Enumerate(() => new IntElementEnumerator(this));
				}
				return ArrayHelpers.Enumerate(() => new IntIndexedEntryEnumerator(this, MultiIndex));
			}
		}

		public virtual IEnumerable<IArray<int>> AlongDim(int dim) {
			return ArrayHelpers.Enumerate(() => new IntSliceEnumerator(this, MultiIndex, dim));
		}

		public virtual IEnumerable<IArray<int>> Rows {
			get {
				// The dimension check runs when the property is read, before any row is
				// enumerated.
				CheckDim();
				return ArrayHelpers.Enumerate(() => new IntRowEnumerator(this));
			}
		}

		public virtual IEnumerable<IArray<int>> Cols {
			get {
				CheckDim();
				return ArrayHelpers.Enumerate(() => new IntColumnEnumerator(this));
			}
		}

		public virtual IEnumerable<ArrayEntry<int>> RowElements(int rowIndex) {
			Check2D();
			return global::Module1.RowEntries(this, rowIndex);
		}

		public virtual IEnumerable<ArrayEntry<int>> ColumnElements(int colIndex) {
			Check2D();
			return global::Module1.ColumnEntries(this, colIndex);
		}
		#endregion

		#region IList members

		public virtual object SyncRoot {
			get {
				return this;
			}
		}

		public virtual unsafe int IndexOf(int value) {
			return IndexOf(value, memPtr);
		}

		public virtual unsafe bool Contains(int value) {
			return Contains(value, memPtr);
		}

		public virtual int IndexOf(object value) {
			// The object is converted with Int32Ops.ConvertVal before the search.
			return IndexOf(Int32Ops.ConvertVal(value));
		}

		public virtual bool Contains(object value) {
			return Contains(Int32Ops.ConvertVal(value));
		}

		public virtual unsafe void CopyTo(int[] arrayCopy, int startIndex) {
			CopyTo(arrayCopy, startIndex, memPtr);
		}

		public virtual unsafe void CopyTo(System.Array arrayCopy, int startIndex) {
			CopyTo(arrayCopy, startIndex, memPtr);
		}

		// The array has a fixed size: whatever would change the number of elements throws.
		int IList.Add(object value) { throw new NotImplementedException(ArrayExceptStrings.notImpl); }
		void IList.Insert(int index, object value) { throw new NotImplementedException(ArrayExceptStrings.notImpl); }
		void IList.Remove(object value) { throw new NotImplementedException(ArrayExceptStrings.notImpl); }
		void IList.RemoveAt(int index) { throw new NotImplementedException(ArrayExceptStrings.notImpl); }
		void IList.Clear() { throw new NotImplementedException(ArrayExceptStrings.notImpl); }
		void ICollection<int>.Add(int value) { throw new NotImplementedException(ArrayExceptStrings.notImpl); }
		void ICollection<int>.Clear() { throw new NotImplementedException(ArrayExceptStrings.notImpl); }
		bool ICollection<int>.Remove(int value) { throw new NotImplementedException(ArrayExceptStrings.notImpl); }
		void IList<int>.Insert(int index, int value) { throw new NotImplementedException(ArrayExceptStrings.notImpl); }
		void IList<int>.RemoveAt(int index) { throw new NotImplementedException(ArrayExceptStrings.notImpl); }
		#endregion

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			// Only a call with disposing true releases the block, and only if one was allocated;
			// that block is the one shared with views of this array.
			if (disposing && shomem != null) {
				shomem.Dispose();
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
