using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Globalization;
using System.Numerics;

namespace Numerics.Array
{
	/// <summary>
	/// Methods shared between <see cref="Array"/> and <see cref="IntArray"/>
	/// </summary>
	[Serializable]
	internal partial class ArrayStorage : System.Runtime.Serialization.ISerializable {
		/// <summary>Number of rows</summary>
		internal int sizedim0;

		/// <summary>Number of columns</summary>
		internal int sizedim1;

		/// <summary>Offset from one row to the next</summary>
		internal long stride0;

		/// <summary>Offset from one column to the next</summary>
		internal long stride1;

		/// <summary>Step size for rows</summary>
		internal int step0;

		/// <summary>Step size for columns</summary>
		internal int step1;

		/// <summary>Mininum row index</summary>
		internal int minidx0;

		/// <summary>Minimum column index</summary>
		internal int minidx1;

		/// <summary>Offset</summary>
		internal long offset;

		/// <summary>If the number of dimensions is greater than 2, a <see cref="MultiDimIndex"/> object stores information about the dimensions.
		/// If the array only has 2 dimensions, this will be null</summary>
		internal MultiDimIndex MultiIndex;

		/// <summary>Number of elements in the array</summary>
		internal long len;

		/// <summary>Number of dimensions in the array</summary>
		internal int numdim;

		/// <summary>True if the array is a vector</summary>
		internal bool isVector;

		/// <summary>True if any dimension has zero size</summary>
		internal bool hasZeroSize;

		/// <summary>
		/// Parameterless constructor leaves every field at its default, so the shape is unset until
		/// one of the SizeInit methods or a copy routine fills it in.
		/// </summary>
		internal ArrayStorage() { }

		/// <summary>
		/// Serializes the layout fields only. The element memory is not written here, so whatever
		/// deserializes this must restore it separately.
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			if (info == null) {
				throw new ArgumentNullException("info");
			}

			info.AddValue("sd0", sizedim0);
			info.AddValue("sd1", sizedim1);
			// The strides and the offset are 64-bit values, so they go through IntTSerializer
			// instead of AddValue.
			IntTSerializer.Set(info, "str0", stride0);
			IntTSerializer.Set(info, "str1", stride1);
			info.AddValue("st0", step0);
			info.AddValue("st1", step1);
			info.AddValue("mi0", minidx0);
			info.AddValue("mi1", minidx1);
			IntTSerializer.Set(info, "of", offset);
			info.AddValue("numdim", numdim);
			// MultiIndex is null for 2D arrays, so a null value here is the normal 2D case.
			info.AddValue("multidim", MultiIndex, typeof(MultiDimIndex));
		}

		/// <summary>Gets the number of rows of the array</summary>
		public virtual int size0 {
			get {
				return sizedim0;
			}
		}

		/// <summary>Gets the number of columns of the array</summary>
		public virtual int size1 {
			get {
				return sizedim1;
			}
		}

		/// <summary>If the array is a vector, gets the number of elements  in the array.
		/// If the array is a matrix, gets the number of rows of the array.
		/// Throws an exception if the array has more than 2 dimensions.
		/// If the array is 2D and one of the dimensions has zero size, the length will be zero.</summary>
		public virtual int Length {
			get {
				// A vector reports len even if one of its dimensions is zero, so a 1x0 array
				// returns 0 through this branch.
				if (isVector) {
					return (int)len;
				} else if (hasZeroSize) {
					return 0;
				} else {
					throw new Exception("Cannot take length of array unless it is a vector");
				}
			}
		}

		/// <summary>Gets the number of elements in the array</summary>
		public virtual long NumElements {
			get {
				return len;
			}
		}

		/// <summary>Gets the number of dimensions of the array</summary>
		public virtual int NumDim {
			get {
				return numdim;
			}
		}

		/// <summary>
		/// Gets the size of each dimension of the array
		/// </summary>
		public virtual int[] Size {
			get {
				int[] sizes;
				
				// For 2D arrays the sizes live only in sizedim0 and sizedim1. MultiIndex is null
				// there, so it must not be read.
				if (numdim == 2) {
					sizes = new int[2];
					sizes[0] = sizedim0;
					sizes[1] = sizedim1;
				} else {
					// With three or more dimensions, MultiIndex is required to be set. This is
					// asserted in debug builds only.
					bool hasValue = MultiIndex != null;
					Debug.Assert(hasValue);
					int size = numdim;
					sizes = new int[size];
					for (int i = 0; i < numdim; i++) {
						sizes[i] = MultiIndex.sizes[i];
					}
				}
				return sizes;
			}
		}

		/// <summary>
		/// Gets the length of the dimension specified by the parameter
		/// </summary>
		/// <param name="dim">Gets the length of the specified dimension</param>
		/// <returns>The length of the specified dimension</returns>
		public virtual int GetLength(int dim) {
			if (dim < 0 || dim >= numdim) {
				throw new ArgumentOutOfRangeException("dim");
			}

			// dim has already been checked against numdim, so in the 2D case any value other than
			// 0 means column.
			if (numdim == 2) {
				int size;
				if (dim == 0) {
					size = sizedim0;
				} else {
					size = sizedim1;
				}
				return size;
			} else {
				return MultiIndex.sizes[dim];
			}
		}

		/// <summary>
		/// Determines whether the specified array is the same size as this array
		/// </summary>
		/// <param name="otherArray">The array to check</param>
		/// <returns>True if dimensions match</returns>
		public virtual bool SameSize(IArrayBase otherArray) {
			int clThisNumDim = numdim;
			int clOtherNumDim = otherArray.NumDim;
			int i;
			int compareNumDim;

			// if both are 2D, we can use the fields
			if (clThisNumDim == 2 && clOtherNumDim == 2) {
				bool areSame;
				// NOTE: using fields is faster than using the properties here
				if (otherArray.size0 == sizedim0 && otherArray.size1 == sizedim1) {
					areSame = true;
				} else {
					areSame = false;
				}
				return areSame;
			} else if (clThisNumDim != clOtherNumDim) {
				// if the number of dimensions is not the same, they are unmatched
				return false;
			} else {
				// Size allocates a new array each time, so both lists are built once before the
				// loop.
				int[] thisArraySizes = Size;
				int[] otherArraySizes = otherArray.Size;

				compareNumDim = clThisNumDim;
				for (i = 0; i < compareNumDim; i++) {
					if (thisArraySizes[i] != otherArraySizes[i]) {
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// The number of elements in the array
		/// </summary>
		public virtual int Count {
			get {
				long numEl = len;
				// len is 64-bit, but the collection count is an int. An array with more than
				// Int32.MaxValue elements throws instead of wrapping to a negative count.
				if (numEl > Int32.MaxValue) {
					throw new System.Exception("Cannot express number of elements as 32-bit integer");
				}
				return (int)numEl;
			}
		}

		/// <summary>
		/// Gets whether the collection is read-only.
		/// </summary>
		public virtual bool IsReadOnly {
			get {
				return false;
			}
		}

		/// <summary>
		/// Gets whether the collection is of a fixed size.
		/// </summary>
		public virtual bool IsFixedSize {
			get {
				return true;
			}
		}

		/// <summary>
		/// Gets whether the object is synchronized
		/// </summary>
		public virtual bool IsSynchronized {
			get {
				return false;
			}
		}

		#region implementation methods

		/// <summary>
		/// Squeezes the array, making each dimension greater than 2 of length 1 into two dimensions,
		/// as long as the array has more than 2 dimensions.
		/// </summary>
		/// <param name="squeezedArray">The squeezed array</param>
		protected void Squeeze(ArrayStorage squeezedArray) {
			// copy from this array to squeezedArray
			CopyShallow(squeezedArray);

			// only arrays with more than 2 dimensions are squeezed
			if (numdim != 2) {
				// Size is read from the copy, so the sizes come from squeezedArray after
				// CopyShallow rather than from this array.
				int[] sizes = squeezedArray.Size;

				// if there are only 3 dimensions, returns a 2D array
				int newDim = numdim;
				// Indices are added from the last dimension down, so the list is in descending
				// order. DoSqueeze walks it from its end to get ascending order.
				List<int> dimsToReduce = new List<int>();

				// go through the size array
				for (int i = sizes.Length - 1; i >= 0; i--) {
					if (sizes[i] == 1) {
						dimsToReduce.Add(i);
						newDim--;

						if (newDim == 2) {
							break;
						}
					}
				}

				// if we found dimensions to reduce
				if (dimsToReduce.Count > 0) {
					// squeeze the array
					squeezedArray.DoSqueeze(dimsToReduce, newDim);
				}
			}
		}

		/// <summary>
		/// Squeeze the "squeezedArray" array, reducing on certain dimensions
		/// </summary>
		/// <param name="dimsToReduce">Dimensions of the "squeezedArray" array to remove</param>
		/// <param name="newNumDim">Number of dimensions for the new array</param>
		protected void DoSqueeze(IList<int> dimsToReduce, int newNumDim) {
			int i, j;

			// get the new dimensions, etc.
			int[] newSizes = new int[newNumDim];
			long[] newStrides = new long[newNumDim];
			int[] newSteps = new int[newNumDim];
			int[] newMinidxs = new int[newNumDim];

			// dimsToReduce is in descending order, so its last entry is the lowest dimension to
			// remove, and the walk over i below goes upward.
			int dim = dimsToReduce.Count - 1;

			// find the first item to remove
			int itemToRemove = dimsToReduce[dim];
			j = 0;
			for (i = 0; i < numdim; i++) {
				// if index doesn't match item to remove
				if (i != itemToRemove) {
					// copy current value
					newSizes[j] = MultiIndex.sizes[i];
					newStrides[j] = MultiIndex.strides[i];
					newSteps[j] = MultiIndex.steps[i];
					newMinidxs[j] = MultiIndex.minidxs[i];
					j++;
				} else {
					// otherwise, if we have more dimensions to remove,
					// decrement index and look at next index
					if (dim > 0) {
						dim--;
						itemToRemove = dimsToReduce[dim];
					}
				}
			}

			// set new dimensions
			sizedim0 = newSizes[0];
			sizedim1 = newSizes[1];
			step0 = newSteps[0];
			step1 = newSteps[1];
			stride0 = newStrides[0];
			stride1 = newStrides[1];
			minidx0 = newMinidxs[0];
			minidx1 = newMinidxs[1];

			// if the new dimension is 2D
			numdim = newNumDim;
			if (newNumDim == 2) {
				// set "MultiIndex" field to null
				MultiIndex = null;

				// set the vector flag
				if (sizedim0 == 1 || sizedim1 == 1) {
					isVector = true;
				} else {
					isVector = false;
				}
			} else {
				// construct a new MultiDimIndex object for MultiIndex field
				MultiDimIndex newMd = new MultiDimIndex(MultiIndex);
				MultiIndex = newMd;
				MultiIndex.sizes = newSizes;
				MultiIndex.strides = newStrides;
				MultiIndex.steps = newSteps;
				MultiIndex.minidxs = newMinidxs;
			}
		}

		/// <summary>
		/// Creates a string representation of the array
		/// </summary>
		/// <param name="memPtr">Pointer to the memory containing the elements of the array</param>
		/// <returns>The string</returns>
		unsafe protected string CreateString(int* memPtr) {
			StringBuilder output = new StringBuilder();
			// Arrays with more than two dimensions get an extra pair of brackets. Only sizedim0
			// rows are printed, through BuildRowString.
			if (numdim > 2) {
				output.Append("[");
			}

			// determine if we have to limit dimensions of output
			int numOutputElements = ArrayInternalSettings.GetMaxOutputLength() / 2;
			if (!ArrayInternalSettings.GetTruncateMatrixOutput()) {
				// With truncation off, the head loop prints every row. startRow then equals
				// sizedim0, so the tail loop prints nothing.
				numOutputElements = sizedim0;
			}

			output.Append("[");
			// loop over first dimension
			int maxDim = Math.Min(numOutputElements, sizedim0);
			for (int i = 0; i < maxDim; i++) {
				BuildRowString(output, i, memPtr);
			}

			// if we haven't printed all the rows, skip some rows in middle
			int dim = sizedim0;
			// The gap message appears only when more than 2*numOutputElements rows exist. For
			// example, 25 rows with a half-limit of 5 prints "...15 rows...".
			int bound = numOutputElements * 2;
			if (dim > bound) {
				output.Append(String.Format(CultureInfo.CurrentCulture,
					" ...{0} rows...\n", (dim - bound)));
			}

			// now print the last rows
			int startRow = Math.Max(numOutputElements, sizedim0 - numOutputElements);
			for (int i = startRow; i < sizedim0; i++) {
				BuildRowString(output, i, memPtr);
			}

			// close the string
			output.Append("]");
			if (numdim > 2) {
				output.Append("]");
			}

			return output.ToString();
		}

		/// <summary>
		/// Determines whether the specified array is the same size as this array
		/// </summary>
		/// <param name="otherArray">The array to check</param>
		/// <returns>True if dimensions match</returns>
		bool IsSameSize(ArrayStorage otherArray) {
			int i;
			int compareNumDim;
			int clOtherNumDim = otherArray.NumDim;

			// Two vectors match when their element counts match, whatever their orientation. This
			// means a 1xN and an Nx1 vector compare as the same size.
			if (isVector && otherArray.isVector) {
				return otherArray.len == len;
			}

			int clThisNumDim = numdim;
			// if both are 2D, we can use the fields
			if (clThisNumDim <= 2 && clOtherNumDim <= 2) {
				// NOTE: using fields is faster than using the properties here
				if (otherArray.size0 == sizedim0 && otherArray.size1 == sizedim1) {
					return true;
				} else {
					return false;
				}
			} else if (clThisNumDim != clOtherNumDim) {
				// if the number of dimensions is not the same, they are unmatched
				return false;
			} else {
				// Both arrays are known to have the same dimension count above 2 at this point, so
				// each has a MultiIndex.
				int[] thisSizes = MultiIndex.sizes;
				int[] otherSizes = otherArray.MultiIndex.sizes;
				compareNumDim = clThisNumDim;
				for (i = 0; i < compareNumDim; i++) {
					if (thisSizes[i] != otherSizes[i]) {
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Gets the number of dimensions of the array
		/// </summary>
		/// <returns>The number of dimensions</returns>
		internal int GetNumDim() {
			return numdim;
		}

		/// <summary>
		/// Gets whether the array has dimension whose size is zero, such
		/// that the array has no elements
		/// </summary>
		/// <returns>True if one or more dimensions have no size</returns>
		internal bool IsZeroSize() {
			return hasZeroSize;
		}

		/// <summary>
		/// Returns whether the array is a vector
		/// </summary>
		/// <returns>True if array is a vector</returns>
		internal bool IsVector() {
			return isVector;
		}

		/// <summary>
		/// Gets the number of dimensions after trimming off dimensions with no size from the end
		/// of the dimension list
		/// </summary>
		/// <returns>The number of non-trailing dimensions</returns>
		internal  int GetNumDimTrim() {
			int clNumDim = numdim;
			int newDim = clNumDim;
			// Only trailing size-1 dimensions above index 1 are trimmed, so the result is never
			// below 2. For example, sizes {4,5,1,1} give 2, and {4,1,5,1} give 3.
			for (int i = clNumDim - 1; i >= 2; i--) {
				int[] relSizes = MultiIndex.sizes;

				if (relSizes[i] == 1) {
					newDim--;
				} else {
					break;
				}
			}
			return newDim;
		}

		/// <summary>
		/// Checks the flag for whether one or more dimensions is of zero size
		/// </summary>
		internal void CheckZeroSize() {
			// This throws for any array with a zero-size dimension, so callers that need at least
			// one element should call it before indexing.
			if (hasZeroSize == true) {
				throw new System.ArgumentException(ArrayExceptStrings.zeroSize);
			}
		}

		/// <summary>
		/// Checks whether the array has more than two dimensions
		/// </summary>
		internal void CheckDim() {
			// throw if the number of dimensions is greater than 2
			if (numdim > 2) {
				throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
			}
		}

		/// <summary>
		/// Check one-dimensional indexing
		/// </summary>
		/// <param name="size">Number of elements</param>
		/// <returns>Number of elements as 64-bit signed integer</returns>
		protected long SizeInit1D(int size) {
			if (size < 0) {
				throw new ArgumentException(ArrayExceptStrings.negIndex);
			}

			// A 1D request is stored as a 1 x size row vector with contiguous strides.
			isVector = true;
			if (size == 0) {
				hasZeroSize = true;
			}
			long sz64 = size;
			// size is an int, so this comparison can never be true. The real range checks are the
			// negative test above and the int parameter type.
			if (sz64 > Int32.MaxValue) {
				throw new ArgumentException(ArrayExceptStrings.createArrayFail);
			}

			sizedim0 = 1;
			sizedim1 = size;
			numdim = 2;

			len = sz64;
			stride0 = 1;
			stride1 = 1;
			minidx1 = 0;
			minidx0 = 0;
			step1 = 1;
			step0 = 1;
			offset = 0;

			return sz64;
		}

		/// <summary>
		/// Check two-dimensional indexing
		/// </summary>
		/// <param name="size0">First index</param>
		/// <param name="size1">Second index</param>
		/// <returns>Number of elements as 64-bit signed integer</returns>
		protected long SizeInit2D(int size0, int size1) {
			if (size0 < 0 || size1 < 0) { 
				throw new ArgumentException(ArrayExceptStrings.negIndex);
			}

			if (size0 == 0 || size1 == 0) {
				hasZeroSize = true;
			}
			// The product is formed in 64 bits, so for example 50000 x 50000 = 2.5e9 is detected
			// as too large instead of overflowing an int.
			long mulSize64 = (long) size0 * size1;
			if (mulSize64 > Int32.MaxValue) {
				throw new ArgumentException(ArrayExceptStrings.createArrayFail);
			}
			sizedim0 = size0;
			sizedim1 = size1;
			len = mulSize64;
			numdim = 2;

			if (size0 == 1 || size1 == 1) {
				isVector = true;
			} else {
				isVector = false;
			}

			// set strides
			stride0 = size1;
			stride1 = 1;

			// set indices
			minidx1 = 0;
			minidx0 = 0;
			step1 = 1;
			step0 = 1;
			offset = 0;

			return mulSize64;
		}

		/// <summary>
		/// Check N-dimensional indexing
		/// </summary>
		/// <param name="sizes">List of sizes of each dimension</param>
		/// <returns>Number of elements as 64-bit signed integer</returns>
		protected long SizeInitND(IList<int> sizes) {
			bool sizesIsNotNull = (null != sizes);
			Debug.Assert(sizesIsNotNull);

			int numDim = sizes.Count;
			numdim = numDim;
			// The sizes are copied so that later changes to the caller's list do not change this
			// array's shape.
			int[] clones = new int[numDim];
			for (int i = 0; i < clones.Length; i++) {
				clones[i] = sizes[i];
			}

			// compute total length of each dimension
			foreach (int currSize in sizes) {
				// if current size is zero, just construct MultiDimIndex now
				if (currSize == 0) {
					hasZeroSize = true;

					// construct MultiDimIndex
					MultiIndex = new MultiDimIndex(clones, 0);

					return 0;
				}

				ArgumentException ae;

				// error checks: cannot be negative
				if (currSize < 0) {
					ae = new ArgumentException(ArrayExceptStrings.negIndex);
					throw ae;
				}
			}

			// since no size was zero, can calculate length
			long len64 = 1;
			for (int i = 0; i < numdim; i++) {
				len64 *= sizes[i];
			}

			// construct an MultiDimIndex
			MultiIndex = new MultiDimIndex(clones, len64);

			len = len64;
			// This assumes at least two sizes. The first two dimensions are mirrored into the 2D
			// fields so that 2D code paths still see a valid shape.
			sizedim0 = sizes[0];
			sizedim1 = sizes[1];
			minidx1 = 0;
			minidx0 = 0;
			step1 = 1;
			step0 = 1;
			offset = 0;

			MultiDimIndex localMd = MultiIndex;
			// set 2D fields
			stride0 = localMd.strides[0];
			stride1 = localMd.strides[1];

			return len64;
		}

		/// <summary>
		/// Ensures that the index list begins with two indices
		/// or if not, inserts to beginning of list
		/// </summary>
		/// <param name="indices">List of indices to test</param>
		protected void CheckIndices(IList<int> indices) {
			int clNumDim = numdim;

			// The count must equal numdim exactly; no implicit leading indices are added.
			if (indices.Count != clNumDim) {
				throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
			}

			// check indices
			for (int i = 0; i < clNumDim; i++) {
				// This reads MultiIndex, so it only works for arrays with three or more
				// dimensions. For 2D arrays MultiIndex is null.
				if (indices[i] < 0 || indices[i] >= MultiIndex.sizes[i]) {
					throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
				}
			}
		}

		/// <summary>
		/// Checks that the current array is a vector 
		/// </summary>
		protected void CheckVector() {
			if (!isVector) {
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			}
		}

		/// <summary>
		/// Checks that the current array is 2-dimensional
		/// </summary>
		protected void Check2D() {
			if (numdim != 2) {
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly2D);
			}
		}

		/// <summary>
		/// Determines whether specified array is the same size as this array
		/// </summary>
		/// <param name="otherArray"></param>
		protected void CheckSameSize(IArray<int> otherArray) {
			if (!SameSize(otherArray)) {
				throw new System.ArgumentException(ArrayExceptStrings.arrayMismatch);
			}
		}

		/// <summary>
		/// Copies itself to the target array with the row and column dimensions transposed
		/// </summary>
		/// <param name="transposedArray">The target array to which we are copying</param>
		/// <remarks>Returns the copied array as fast as possible (no error checks, etc.)
		/// Transpose and related functions have special implementations for "Array" because it is the
		/// base array and thus should be as fast as possible.</remarks>
		protected void Transpose(ArrayStorage transposedArray) {
			// get values from multidim index
			if (numdim > 2) {
				throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
			}

			// set fields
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
		/// Copies the state of the current array to another array (copy-on-write implementation)
		/// </summary>
		/// <param name="copiedArray">The array to which the current array will be copied"/></param>
		protected void CopyShallow(ArrayStorage copiedArray) {
			// copy state of the other array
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
			copiedArray.MultiIndex = MultiIndex;
		}

		/// <summary>
		/// Copies elements to a one-dimensional Array
		/// </summary>
		/// <param name="arrayCopy">One-dimensional Array to receive output</param>
		/// <param name="startIndex">Element of the vector at which copy is to begin</param>
		/// <param name="memPtr">Pointer to the memory containing elements of the current array</param>
		unsafe protected void CopyTo(System.Array arrayCopy, int startIndex, int* memPtr) {
			// if 1D
			if (isVector) {
				// Length includes the zero-size case, so an empty vector copies nothing.
				int numElements = Length;

				// copy elements to the array
				for (int i = 0; i < numElements; i++) {
					// SetValue boxes each element and checks the target array's type at run time.
					// The typed int[] overload below avoids this.
					arrayCopy.SetValue(Get(i, memPtr), i + startIndex);
				}
			} else {
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			}
		}

		/// <summary>
		/// Copies elements to a one-dimensional C# array with rows concatenated 
		/// </summary>
		/// <param name="arrayCopy">One-dimensional C# array to receive output</param>
		/// <param name="startIndex">Element of the vector at which copy is to begin</param>
		/// <param name="memPtr">Pointer to the memory containing elements of the current array</param>
		unsafe protected void CopyTo(int[] arrayCopy, int startIndex, int* memPtr) {
			// if 1D
			if (isVector) {
				int numElements = Length;

				// copy elements to the array
				for (int i = 0; i < numElements; i++) {
					arrayCopy[i + startIndex] = Get(i, memPtr);
				}
			} else {
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			}
		}

		/// <summary>
		/// Get the 1D index into the array for 2-dimensional indexing
		/// </summary>
		/// <param name="index0">Row index</param>
		/// <param name="index1">Column index</param>
		/// <returns>Index of desired element in the array</returns>
		protected long GetIndex(int index0, int index1) {
			// This is the linear position in the underlying buffer. For example, with stride0 = 4,
			// stride1 = 1 and offset = 2, element (1,3) is at 4 + 3 + 2 = 9.
			long rval = stride0 * index0 + stride1 * index1 + offset;
			return rval;
		}

		/// <summary>
		/// Gets the index into the underlying 1D pointer as computed by multi-dimensional indexing
		/// </summary>
		/// <param name="indices">Indices on all dimensions at which to find the index</param>
		/// <returns>The computed index</returns>
		protected long GetIndexMultiDim(IList<int> indices) {
			bool hasMdIdx = MultiIndex != null;
			Debug.Assert(hasMdIdx);
			MultiDimIndex localMd = MultiIndex;
			// This accumulates offset plus index[i]*stride[i] over however many indices are
			// passed. It does not check the indices against the sizes; callers must do that.
			long returnCount = offset;
			int clIndicesSize = indices.Count;

			for (int i = 0; i < clIndicesSize; i++) {
				returnCount = indices[i] * localMd.strides[i] + returnCount;
			}

			return returnCount;
		}

		/// <summary>
		/// Gets a value from the array and normalizes it to a CLR type
		/// </summary>
		/// <param name="entry">An array entry (vector or matrix style) that specifies indices</param>
		/// <param name="memPtr">Pointer to the memory containing elements of the current array</param>
		/// <returns>The value as a CLR type</returns>
		/// <remarks>This can only be called on a RealArray or IntArray</remarks>
		unsafe protected int GetEntry(IArrayEntry entry, int* memPtr) {
			// if the array is a vectors get entries as a vector
			if (isVector) {
				// For vectors, both Row and Col are passed and GetCheck resolves the orientation,
				// so IndexList length is not checked here.
				return GetCheck(entry.Row, entry.Col, memPtr);
			} else {
				int clNumDim = numdim;
				if (entry.IndexList.Count == clNumDim) {
					// set all dimensions at one time

					// get 2D entries
					if (clNumDim == 2) {
						return GetCheck(entry.Row, entry.Col, memPtr);
					} else {
						return GetCheck(entry.IndexList, memPtr);
					}
				} else {
					throw new ArgumentException(ArrayExceptStrings.arrayEntryMismatch);
				}
			}
		}

		/// <summary>
		/// Obtains the value at the specified indices in the array 
		/// </summary>
		/// <param name="entries">List of entries to get</param>
		/// <param name="memPtr">Pointer to the memory containing elements of the current array</param>
		/// <returns>A <see cref="IList{Int32}"/> containing the values at the specified indices as CLR types</returns>
		unsafe protected IList<int> GetEntries(IEnumerable<IArrayEntry> entries, int* memPtr) {
			// The results are gathered into an IndexBuffer in the order the entries are
			// enumerated.
			IndexBuffer values = new IndexBuffer();

			// if the values are vectors, check indices in one dimension
			if (isVector) {
				// get the values from the array
				foreach (IArrayEntry entry in entries) {
					// one of the indices will be ignored
					int value = GetCheck(entry.Row, entry.Col, memPtr);
					values.Add(value);
				}
			} else {
				// if the values are matrices, check indices in two dimensions
				if (numdim == 2) {
					foreach (IArrayEntry entry in entries) {
						// get the value and add it to return List
						int value = GetCheck(entry.Row, entry.Col, memPtr);
						values.Add(value);
					}
				} else {
					// if not 2D, assume 3+ dimensional
					foreach (IArrayEntry entry in entries) {
						// get the value and add it to return List
						int value = GetCheck(entry.IndexList, memPtr);
						values.Add(value);
					}
				}
			}
			return values;
		}

		/// <summary>
		/// Sets the element at the specified indices
		/// </summary>
		/// <param name="entry">An <see cref="IArrayEntry"/> to set</param>
		/// <param name="value">The value to set</param>
		/// <param name="memPtr">Pointer to the memory containing elements of the current array</param>
		unsafe protected void SetEntry(IArrayEntry entry, int value, int* memPtr) {
			// if the array is a vectors get entries as a vector
			if (isVector) {
				SetCheck(entry.Row, entry.Col, value, memPtr);
			} else {
				int clNumDim = numdim;
				if (entry.IndexList.Count == clNumDim) {
					// set all dimensions at one time
					if (clNumDim == 2) {
						SetCheck(entry.Row, entry.Col, value, memPtr);
					} else {
						SetCheck(entry.IndexList, value, memPtr);
					}
				} else {
					throw new ArgumentException(ArrayExceptStrings.arrayEntryMismatch);
				}
			}
		}

		/// <summary>
		/// Sets the elements at the specified indices
		/// </summary>
		/// <param name="entries">The indices and values to set</param>
		/// <param name="value">The value to set</param>
		/// <param name="memPtr">Pointer to the memory containing elements of the current array</param>
		unsafe protected void SetEntries(IEnumerable<IArrayEntry> entries, int value, int* memPtr) {
			// if the values are vectors, check indices in one dimension
			if (isVector) {
				// get correct values from entries enumeration
				foreach (IArrayEntry entry in entries) {
					// one of the indices will be ignored
					SetCheck(entry.Row, entry.Col, value, memPtr);
				}
			} else {
				if (numdim == 2) {
					// if the values are matrices, check indices in two dimensions
					foreach (IArrayEntry entry in entries) {
						SetCheck(entry.Row, entry.Col, value, memPtr);
					}
				} else {
					// if not 2D, assume 3+ dimensional
					foreach (IArrayEntry entry in entries) {
						SetCheck(entry.IndexList, value, memPtr);
					}
				}
			}
		}

		/// <summary>
		/// Get the size of an array if element-wise operations or other binary operations are performed
		/// </summary>
		/// <param name="otherArray">Array with which calling array will be combined</param>
		/// <param name="resultSize0">[out] First size of the resulting array</param>
		/// <param name="resultSize1">[out] Second size of the resulting array</param>
		protected void GetBroadcastSize(INumArray<int> otherArray, ref int resultSize0, ref int resultSize1) {
			// get sizes
			int size0 = otherArray.size0;
			int size1 = otherArray.size1;

			// check current dimension 1
			int currSize1 = sizedim1;
			// Dimensions are compatible when they are equal or when either is 1. A zero in either
			// size gives a zero result. For example, 1 and 5 give 5, and 0 and 1 give 0.
			if (currSize1 != size1 && currSize1 != 1 && size1 != 1) {
				throw new System.ArgumentException(ArrayExceptStrings.broadcastSize);
			} else {
				if (currSize1 != 0 && size1 != 0) {
					resultSize1 = Math.Max(currSize1, size1);
				} else {
					resultSize1 = 0;
				}
			}

			// check current dimension 0
			int currSize0 = sizedim0;
			if (currSize0 != size0 && currSize0 != 1 && size0 != 1) {
				throw new System.ArgumentException(ArrayExceptStrings.broadcastSize);
			} else {
				if (currSize0 != 0 && size0 != 0) {
					resultSize0 = Math.Max(currSize0, size0);
				} else {
					resultSize0 = 0;
				}
			}
		}

		/// <summary>
		/// Add the specified array to the specified output array
		/// </summary>
		/// <param name="thisMemPtr">Pointer to the contained memory</param>
		/// <param name="otherArray">The array to add</param>
		/// <param name="otherMemPtr">Pointer to the second array's contained memory</param>
		/// <param name="outputArray">[out] Outputted array</param>
		/// <param name="outputMemPtr">[out] Cointained data for the output array</param>
		/// <param name="resultSize0">Number of rows of the arrays</param>
		/// <param name="resultSize1">Number of columns of the arrays</param>
		unsafe protected void BroadcastAdd(int *thisMemPtr, ArrayStorage otherArray, int *otherMemPtr, ArrayStorage outputArray, int *outputMemPtr, int resultSize0, int resultSize1) {
			// loop over the result rows
			for (int i = 0; i < resultSize0; i++) {
				// A size-1 dimension always reads index 0, so a single row or column is reused
				// across the whole result. For example, a 1x3 plus 4x3 repeats the single row four
				// times.
				int idx0a = sizedim0 == 1 ? 0 : i;
				int idx0b = otherArray.sizedim0 == 1 ? 0 : i;
				for (int j = 0; j < resultSize1; j++) {
					int idx1a = sizedim1 == 1 ? 0 : j;
					int idx1b = otherArray.sizedim1 == 1 ? 0 : j;

					// get values
					int valThis = Get(idx0a, idx1a, thisMemPtr);
					int valOther = otherArray.Get(idx0b, idx1b, otherMemPtr);

					// add
					outputArray.Set(i, j, valThis + valOther, outputMemPtr);
				}
			}
		}

		/// <summary>
		/// Subtracts the specified array from the current array element by element, broadcasting dimensions of size 1
		/// </summary>
		/// <param name="thisMemPtr">Pointer to the contained memory</param>
		/// <param name="otherArray">The array to subtract</param>
		/// <param name="otherMemPtr">Pointer to the second array's contained memory</param>
		/// <param name="outputArray">[out] Outputted array</param>
		/// <param name="outputMemPtr">[out] Cointained data for the output array</param>
		/// <param name="resultSize0">The first size of the result arrays</param>
		/// <param name="resultSize1">The second size of the result arrays</param>
		unsafe protected void BroadcastSubtract(int *thisMemPtr, ArrayStorage otherArray, int *otherMemPtr, ArrayStorage outputArray, int *outputMemPtr, int resultSize0, int resultSize1) {
			// loop over the result rows
			for (int i = 0; i < resultSize0; i++) {
				int idx0a = sizedim0 == 1 ? 0 : i;
				int idx0b = otherArray.sizedim0 == 1 ? 0 : i;
				for (int j = 0; j < resultSize1; j++) {
					int idx1a = sizedim1 == 1 ? 0 : j;
					int idx1b = otherArray.sizedim1 == 1 ? 0 : j;

					// get values
					int valThis = Get(idx0a, idx1a, thisMemPtr);
					int valOther = otherArray.Get(idx0b, idx1b, otherMemPtr);

					// subtract
					outputArray.Set(i, j, valThis - valOther, outputMemPtr);
				}
			}
		}

		/// <summary>
		/// Multiplies the current array by the specified array element by element, broadcasting dimensions of size 1
		/// </summary>
		/// <param name="thisMemPtr">Pointer to the contained memory</param>
		/// <param name="otherArray">The array to multiply by</param>
		/// <param name="otherMemPtr">Pointer to the second array's contained memory</param>
		/// <param name="outputArray">[out] Outputted array</param>
		/// <param name="outputMemPtr">[out] Cointained data for the output array</param>
		/// <param name="resultSize0">The first size of the result arrays</param>
		/// <param name="resultSize1">The second size of the result arrays</param>
		unsafe protected void BroadcastMultiply(int *thisMemPtr, ArrayStorage otherArray, int *otherMemPtr, ArrayStorage outputArray, int *outputMemPtr, int resultSize0, int resultSize1) {
			// loop over the result rows
			for (int i = 0; i < resultSize0; i++) {
				int idx0a = sizedim0 == 1 ? 0 : i;
				int idx0b = otherArray.sizedim0 == 1 ? 0 : i;
				for (int j = 0; j < resultSize1; j++) {
					int idx1a = sizedim1 == 1 ? 0 : j;
					int idx1b = otherArray.sizedim1 == 1 ? 0 : j;

					// get values
					int valThis = Get(idx0a, idx1a, thisMemPtr);
					int valOther = otherArray.Get(idx0b, idx1b, otherMemPtr);

					// multiply
					outputArray.Set(i, j, valOther * valThis, outputMemPtr);
				}
			}
		}

		/// <summary>
		/// Divides the current array by the specified array element by element, broadcasting dimensions of size 1
		/// </summary>
		/// <param name="thisMemPtr">Pointer to the contained memory</param>
		/// <param name="otherArray">The array to divide by</param>
		/// <param name="otherMemPtr">Pointer to the second array's contained memory</param>
		/// <param name="outputArray">[out] Outputted array</param>
		/// <param name="outputMemPtr">[out] Cointained data for the output array</param>
		/// <param name="resultSize0">The first size of the result arrays</param>
		/// <param name="resultSize1">The second size of the result arrays</param>
		unsafe protected void BroadcastDivide(int *thisMemPtr, ArrayStorage otherArray, int *otherMemPtr, ArrayStorage outputArray, int *outputMemPtr, int resultSize0, int resultSize1) {
			// loop over the result rows
			for (int i = 0; i < resultSize0; i++) {
				int idx0a = sizedim0 == 1 ? 0 : i;
				int idx0b = otherArray.sizedim0 == 1 ? 0 : i;
				for (int j = 0; j < resultSize1; j++) {
					int idx1a = sizedim1 == 1 ? 0 : j;
					int idx1b = otherArray.sizedim1 == 1 ? 0 : j;

					// get values
					int valThis = Get(idx0a, idx1a, thisMemPtr);
					int valOther = otherArray.Get(idx0b, idx1b, otherMemPtr);

					// divide
					outputArray.Set(i, j, valThis / valOther, outputMemPtr);
				}
			}
		}

		/// <summary>
		/// Get the size of an array if element-wise operations or other binary operations are performed, for ND case
		/// </summary>
		/// <param name="thisSize">Size of the current array</param>
		/// <param name="otherArray">Array with which calling array will be combined</param>
		/// <param name="otherSize">Size of the second array</param>
		/// <param name="outputHasZeroSize">Output whether the resulting size of broadcasting is zero</param>
		/// <returns>The unified size for use in the output array</returns>
		protected int[] GetBroadcastSizeMultid(int[] thisSize, ArrayStorage otherArray, int[] otherSize, ref bool outputHasZeroSize) {
			int i;
			int[] resultSize;
			int thisIdx;
			int otherIdx;

			int otherNumDim = otherArray.numdim;
			// check broadcasting sizes
			int outputNumDim = Math.Max(numdim, otherNumDim);
			resultSize = new int[outputNumDim];

			thisIdx = thisSize.Length - 1;
			otherIdx = otherSize.Length - 1;

			// set output information
			int outputDim = outputNumDim - 1;

			outputHasZeroSize = false;

			for (; thisIdx >= 0; --thisIdx, --otherIdx, --outputDim) {
				if (otherIdx < 0) {
					// copy the remaining dimensions of this array
					for (int j = thisIdx; j >= 0; --j, --outputDim) {
						resultSize[outputDim] = thisSize[j];
					}

					break;
				}

				int currSize = thisSize[thisIdx];
				int nextSize = otherSize[otherIdx];

				bool isSequenceDelimited = (currSize == nextSize) || (currSize == 1) || (nextSize == 1);

				if (!isSequenceDelimited) {
					throw new System.ArgumentException(ArrayExceptStrings.broadcastSize);
				}

				if (currSize != 0 && nextSize != 0) {
					resultSize[outputDim] = Math.Max(currSize, nextSize);
				} else {
					resultSize[outputDim] = 0;
					outputHasZeroSize = true;
				}
			}

			// If this shape ran out first, the other shape's remaining leading sizes fill the
			// front of the result. outputDim - otherIdx maps index i onto its output slot.
			if (otherIdx >= 0) {
				int otherResultOffset = outputDim - otherIdx;
				for (i = otherIdx; i >= 0; --i) {
					resultSize[otherResultOffset + i] = otherSize[i];
				}
			}

			return resultSize;
		}

		/// <summary>
		/// Gets a subarray giving a range of rows and columns of the current array
		/// </summary>
		/// <param name="slicedArray">Subarray to return</param>
		/// <param name="firstRow">First row to get</param>
		/// <param name="lastRow">Last row to get</param>
		/// <param name="stepRow">Step, or rate of decimation, to take over rows</param>
		/// <param name="firstCol">First column to get</param>
		/// <param name="lastCol">Last column to get</param>
		/// <param name="stepCol">Step, or rate of decimation, to take over columns</param>
		protected void GetSlice(ArrayStorage slicedArray, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol) {
			// set the row size
			int startRow = firstRow;
			// Negative bounds count from the end, and both bounds are inclusive. For example, with
			// 5 rows, -1 becomes row 4.
			if (firstRow < 0) {
				startRow = sizedim0 + firstRow;
			}

			int endRow = lastRow;
			if (lastRow < 0) {
				endRow = sizedim0 + lastRow;
			}

			// set the col size
			int startCol = firstCol;
			if (firstCol < 0) {
				startCol = sizedim1 + firstCol;
			}

			int endCol = lastCol;
			if (lastCol < 0) {
				endCol = sizedim1 + lastCol;
			}

			// check that at least 1 element is in the range of the requested range,
			// else raise exception
			global::ArrayHelpers.CheckSliceRange(startRow, endRow, stepRow, sizedim0, startCol, endCol, stepCol, sizedim1);
			
			// compute the new size of the window
			int colSize = (endCol - startCol) / stepCol + 1;
			int rowSize = (endRow - startRow) / stepRow + 1;

			// set fields in subarray
			slicedArray.sizedim0 = rowSize;
			slicedArray.sizedim1 = colSize;

			// compute length as 64-bit variable
			long len64 = (long) colSize * (long) rowSize;

			slicedArray.len = len64;
			slicedArray.numdim = numdim;

			// numdim is set to 0 only when neither size is 1 and one of them is 0. isVector is set
			// only when a size is 1 and is never cleared here, so slicedArray must start out
			// false.
			if (rowSize != 1 && colSize != 1) {
				if (rowSize == 0 || colSize == 0) {
					slicedArray.numdim = 0;
				}
			} else {
				slicedArray.isVector = true;
			}

			// set strides
			slicedArray.stride0 = stride0 * stepRow;
			slicedArray.stride1 = stride1 * stepCol;
			slicedArray.step0 = step0 * stepRow;
			slicedArray.step1 = step1 * stepCol;

			// set offsets
			slicedArray.minidx0 = step0 * startRow + minidx0;
			int clMinIdx1 = step1 * startCol + minidx1;
			slicedArray.minidx1 = clMinIdx1;
			// stride/step gives the base stride per base index. Multiplying it by the
			// base-relative minidx gives the absolute offset. For example, stride0 = 8, step0 = 2
			// and minidx0 = 6 give an offset of 24.
			slicedArray.offset = stride0 / step0 * slicedArray.minidx0 + stride1 / step1 * clMinIdx1;
		}

		/// <summary>
		/// Gets a range of rows and columns of the current array, including
		/// all possible strides
		/// </summary>
		/// <param name="slicedArray">The array range to get</param>
		/// <param name="firstRow">First row</param>
		/// <param name="lastRow">Last row</param>
		/// <param name="firstCol">First column</param>
		/// <param name="lastCol">Last column</param>
		internal void GetSlice(ArrayStorage slicedArray, int firstRow, int lastRow, int firstCol,
			int lastCol) {
			GetSlice(slicedArray, firstRow, lastRow, 1, firstCol, lastCol, 1);
		}

		/// <summary>
		/// Getnew vector whose elements span a given range of the current array
		/// </summary>
		/// <param name="slicedArray">The array slice to get</param>
		/// <param name="firstIndex">Index of the first element of the vector</param>
		/// <param name="lastIndex">Index of the last element of the vector</param>
		/// <param name="step">Step value to increment by</param>
		protected void GetSlice(ArrayStorage slicedArray, int firstIndex, int lastIndex, int step) {
			int startIndex = firstIndex;
			if (firstIndex < 0) {
				// The vector slice measures negative indices from len, so -1 is the last element
				// whatever the orientation.
				startIndex = (int) len + firstIndex;
			}

			int endIndex = lastIndex;
			if (lastIndex < 0) {
				endIndex = (int) len + lastIndex;
			}

			// check that at least 1 element is in the range of the requested range,
			// else raise exception
			global::ArrayHelpers.CheckSliceRange(startIndex, endIndex, step, len);

			// compute the new size
			int size = (endIndex - startIndex) / step + 1;
			slicedArray.len = size;
			slicedArray.numdim = numdim;
			slicedArray.isVector = true;

			// A row vector (one row) slices along columns and keeps row 0. Otherwise the array is
			// treated as a column vector and slices along rows.
			if (sizedim0 == 1) {
				// the new sizes
				slicedArray.sizedim0 = 1;
				slicedArray.sizedim1 = size;

				// the new strides and steps
				slicedArray.stride0 = stride0;
				slicedArray.stride1 = stride1 * step;
				slicedArray.step0 = step0;
				slicedArray.step1 = step1 * step;

				// the minimum indices
				slicedArray.minidx0 = minidx0;
				int clMinIdx1 = step1 * startIndex + minidx1;
				slicedArray.minidx1 = clMinIdx1;
				slicedArray.offset = stride0 / step0 * slicedArray.minidx0 + stride1 / step1 * clMinIdx1;
			} else {

				// the new sizes
				slicedArray.sizedim0 = size;
				slicedArray.sizedim1 = 1;

				// the new strides and steps
				slicedArray.stride0 = stride0 * step;
				slicedArray.stride1 = stride1;
				slicedArray.step0 = step0 * step;
				slicedArray.step1 = step1;

				// the new minimum indices
				slicedArray.minidx0 = step0 * startIndex + minidx0;
				int clMinIdx1 = minidx1;
				slicedArray.minidx1 = clMinIdx1;
				slicedArray.offset = stride0 / step0 * slicedArray.minidx0 + stride1 / step1 * clMinIdx1;
			}
		}

		/// <summary>
		/// Gets new vector whose elements span a given range of the current array
		/// </summary>
		/// <param name="slicedArray">The array slice to get</param>
		/// <param name="firstIndex">Index of the first element of the vector</param>
		/// <param name="lastIndex">Index of the last element of the vector</param>
		protected void GetSlice(ArrayStorage slicedArray, int firstIndex, int lastIndex) {
			GetSlice(slicedArray, firstIndex, lastIndex, 1);
		}

		/// <summary>
		/// Implements ease of slicing, resulting in a subarray of the current array
		/// Checks slice list for proper values in the list
		/// </summary>
		/// <param name="slices">List of dimension slices (each dimension requires one entry in the list</param>
		/// <param name="shallow">Whether to copy the object shallow or not</param>
		/// <param name="containsEnumer">[out] True if slice contains a list of indices, in which case shallow must be false.</param>
		/// <param name="hasNewAxis">[out] True if slice contains a new axis object</param>
		protected void GetSliceState(IList<ISlice> slices, bool shallow,
									 ref bool containsEnumer, ref bool hasNewAxis) {
			// check the slice list for errors
			containsEnumer = false;
			hasNewAxis = false;
			for (int i = 0; i < slices.Count; i++) {
				ISlice slice = slices[i];
				if (null != slice.Indices) {
					// An index list cannot be shown as a fixed stride view, so it is rejected when
					// a shallow view is requested.
					if (shallow) {
						ArgumentException ae =
							new ArgumentException("Cannot create a shallow slice if specifying a list of indices: call GetSliceDeep instead.");

						throw ae;
					} else {
						containsEnumer = true;
					}
				} else if (slice.IsNewAxis) {
					hasNewAxis = true;
				}
			}

			// raise an exception if newAxis and containsEnumer are both true
			if (hasNewAxis && containsEnumer) {
				throw new ArgumentException("Cannot specify a list of indices and a new axis.");
			}

		}

		/// <summary>
		/// Implements ease of slicing, resulting in a copied subarray of the current array, including new dimensions
		/// </summary>
		/// <param name="slicedArray">The array slice to get</param>
		/// <param name="slices">List of dimension slices (each dimension requires one entry in the list</param>
		protected void GetSliceNewAxis(ArrayStorage slicedArray, IList<ISlice> slices) {
			// get the new axes object
			IList<ISlice> slicesNoNew = new List<ISlice>();
			List<int> newAxisDims = new List<int>();
			for (int i = 0; i < slices.Count; i++) {
				ISlice slice = slices[i];
				if (slice.IsNewAxis) {
					newAxisDims.Add(i);
				} else {
					slicesNoNew.Add(slice);
				}
			}

			// make sure the size of the new list is correct
			int clNumDim = numdim;
			// After new-axis entries are removed, exactly one slice per real dimension must
			// remain.
			if (slicesNoNew.Count != clNumDim) {
				throw new ArgumentException("Invalid number of slice objects.");
			}

			// create a temporary subarray
			ArrayStorage subarray = new ArrayStorage();
			// The real dimensions are sliced first into a temporary view. The new size-1 axes are
			// then inserted around its sizes and strides.
			GetSlice(subarray, slicesNoNew);

			// create a new output array
			int outDim = subarray.numdim + newAxisDims.Count;
			if (outDim > 2) {
				slicedArray.numdim = outDim;

				// create the new dimensions
				int[] sizes = new int[outDim];
				long[] strides = new long[outDim];
				int[] steps = new int[outDim];
				int[] minidxs = new int[outDim];

				// get the sizes, strides, steps, etc... from the subarray
				int[] subarraySizes;
				long[] subarrayStrides;
				int[] subarraySteps;
				int[] subarrayMinidxs;
				if (subarray.numdim == 2) {
					subarraySizes = new int[] { subarray.sizedim0, subarray.sizedim1 };
					subarrayStrides = new long[] { subarray.stride0, subarray.stride1 };
					subarraySteps = new int[] { subarray.step0, subarray.step1 };
					subarrayMinidxs = new int[] { subarray.minidx0, subarray.minidx1 };
				} else {
					// declare a multidim index
					MultiDimIndex mdSubarray = subarray.MultiIndex;
					subarraySizes = mdSubarray.sizes;
					subarrayStrides = mdSubarray.strides;
					subarraySteps = mdSubarray.steps;
					subarrayMinidxs = mdSubarray.minidxs;
				}

				// get the dimension in the out array with value 1
				int idxInNewAxis = newAxisDims[0];
				int j = 0;
				int k = 1;
				int endNewAxisIdx = newAxisDims.Count - 1;
				for (int i = 0; i < outDim; i++) {
					if (i == idxInNewAxis) {
						// set the size, etc. of the new axis index to 1
						sizes[i] = 1;
						// A size-1 axis is never stepped along, so its stride of 1 never changes
						// the computed address.
						strides[i] = 1;
						steps[i] = 1;
						minidxs[i] = 0;

						// get the next new axis index
						if (k <= endNewAxisIdx) {
							// get current index into new axis
							int clIdxInNewAxis = k;
							k++;

							// use this new axis and continue
							idxInNewAxis = newAxisDims[clIdxInNewAxis];
						}
					} else {
						sizes[i] = subarraySizes[j];
						strides[i] = subarrayStrides[j];
						steps[i] = subarraySteps[j];
						minidxs[i] = subarrayMinidxs[j];
						j++;
					}
				}

				// set the output fields
				MultiDimIndex newMd = new MultiDimIndex(sizes, strides, steps, minidxs, false);
				slicedArray.MultiIndex = newMd;
				slicedArray.offset = subarray.offset;
				slicedArray.sizedim0 = sizes[0];
				slicedArray.sizedim1 = sizes[1];
				slicedArray.stride0 = strides[0];
				slicedArray.stride1 = strides[1];
				slicedArray.step0 = steps[0];
				slicedArray.step1 = steps[1];
				slicedArray.minidx0 = minidxs[0];
				slicedArray.minidx1 = minidxs[1];
				slicedArray.len = subarray.len;
				slicedArray.hasZeroSize = subarray.len == 0;
			} else {
				// if newDims[0] is 0, the array is transposed
				if (newAxisDims[0] == 0) {
					subarray.Transpose(slicedArray);
				} else {
					subarray.CopyShallow(slicedArray);
				}

				slicedArray.numdim = outDim;
				slicedArray.isVector = true;
			}
		}

		/// <summary>
		/// Places data values in a generalized range of this array
		/// </summary>
		/// <param name="indices">List of indices to set</param>
		/// <param name="strides">The strides of each of the dimensions</param>
		/// <param name="srcMemPtr">Pointer to the memory containing elements of the current array</param>
		/// <param name="destMemPtr">Pointer to the memory containing elements of the new array whose entries are being set</param>
		unsafe protected void FillArray(List<IList<int>> indices, long[] strides, int *srcMemPtr, int *destMemPtr) {
			int[] locs;

			// get indexes for the first dimensions and call recursive function
			int clNumDim = numdim;
			locs = new int[clNumDim];
			// Enumeration starts at dimension 0 with the first selected index. destMemPtr is
			// passed by ref so that the recursion can advance the write position.
			EnumerateIndex(0, indices[0][0], indices, strides, srcMemPtr, ref destMemPtr, locs);
		}


		/// <summary>
		/// Sets a slice of the current array to copy values from another array
		/// </summary>
		/// <param name="firstRow">First row</param>
		/// <param name="lastRow">Last row</param>
		/// <param name="stepRow">Step</param>
		/// <param name="firstCol">First column</param>
		/// <param name="lastCol">Last column</param>
		/// <param name="stepCol">Col</param>
		/// <param name="thisMemPtr">Pointer to the memory containing elements of the current array</param>
		/// <param name="arrayToCopy">The array to copy values from into the range</param>
		/// <param name="arrayToCopyMemPtr">Pointer to the memory containing elements of the array to copy into current array</param>
		unsafe protected void SetSliceFast(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, int* thisMemPtr, ArrayStorage arrayToCopy, int* arrayToCopyMemPtr) {
			int size0 = sizedim0;

			// set the start values (if row < 0 or col < 0, it means to add to the
			// length of the dimension
			int startRow = firstRow;
			if (firstRow < 0) {
				startRow = size0 + firstRow;
			}
			int endRow = lastRow;
			if (lastRow < 0) {
				endRow = size0 + lastRow;
			}
			int startCol = firstCol;
			int size1 = sizedim1;
			if (firstCol < 0) {
				startCol = size1 + firstCol;
			}
			int endCol = lastCol;
			if (lastCol < 0) {
				endCol = size1 + lastCol;
			}

			// check that at least 1 element is in the range, else raise exception
			global::ArrayHelpers.CheckSliceRange(startRow, endRow, stepRow, size0, startCol, endCol, stepCol, size1);

			// Raise an exception if the copy matrix sizes are different from those expected
			int colSize = (endCol - startCol) / stepCol + 1;
			int rowSize = (endRow - startRow) / stepRow + 1;
			// The source must match the selected range's shape exactly; no broadcasting is done on
			// this path.
			if (arrayToCopy.sizedim0 != rowSize) {
				throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
			}
			if (arrayToCopy.sizedim1 != colSize) {
				throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
			}

			// copy elements
			int idx0 = startRow;

			for (int i = 0; i < rowSize; ++i) {
				int idx1 = startCol;
				for (int j = 0; j < colSize; ++j) {
					// Each target cell advances by the slice steps from the resolved start, and
					// the source is read contiguously at (i,j).
					Set(idx0, idx1, arrayToCopy.Get(i, j, arrayToCopyMemPtr), thisMemPtr);
					idx1 += stepCol;
				}
				idx0 += stepRow;
			}
		}

		/// <summary>
		/// copies data (IntArray version) into a vector subset of the current vector
		/// Version that uses the indexing functions of the current IntArray and
		/// the size and 1D/2D attributes of the current IntArray
		/// </summary>
		/// <param name="first">Index of the first element of the vector</param>
		/// <param name="last">Index of the last element of the vector</param>
		/// <param name="step">Step to take between retrieving values</param>
		/// <param name="thisMemPtr">Pointer to the memory containing elements of the current array</param>
		/// <param name="arrayToCopy">The data (values) to be copied into the vector</param>
		/// <param name="arrayToCopyMemPtr">Pointer to the memory containing elements of the array to copy into current array</param>
		unsafe protected void SetSliceFast(int first, int last, int step, int* thisMemPtr, ArrayStorage arrayToCopy, int* arrayToCopyMemPtr) {
			long length = len;
			
			// set the start values (if i < 0 or j < 0, it means to add to the
			// length of the dimension
			long d = length;
			long startIdx = first;
			if (first < 0) {
				// Negative indices are resolved against len cast to int, so vectors longer than
				// Int32.MaxValue are not supported here.
				startIdx = (int) d + first;
			}
			long e = length;
			long endIdx = last;
			if (last < 0) {
				endIdx = (int) e + last;
			}

			// check that at least 1 element is in the range, else raise exception
			global::ArrayHelpers.CheckSliceRange(startIdx, endIdx, step, length);

			// raise an exception if the copy matrix sizes are different from those expected
			int elementSize64 = (int) ((int) endIdx - (int) startIdx) / step + 1;
			// The source element count must equal the number of selected positions. For example,
			// indices 0..9 with step 2 need exactly 5 values.
			if (arrayToCopy.len != elementSize64) {
				throw new System.ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
			}

			// copy elements
			int idx = (int) startIdx;
			for (int i = 0; i < elementSize64; ++i) {
				Set(idx, arrayToCopy.Get(i, arrayToCopyMemPtr), thisMemPtr);
				idx += step;
			}
		}

		/// <summary>
		/// copies data (IArray version) into a vector subset of the current vector
		/// Version that uses the indexing functions of the current IntArray and
		/// the size and 1D/2D attributes of the current IntArray
		/// </summary>
		/// <param name="first">Index of the first element of the vector</param>
		/// <param name="last">Index of the last element of the vector</param>
		/// <param name="step">Step to take between retrieving values</param>
		/// <param name="thisMemPtr">Pointer to the memory containing elements of the current array</param>
		/// <param name="arrayToCopy">The data (values) to be copied into the vector</param>
		unsafe protected void SetSliceSlow(int first, int last, int step, int *thisMemPtr, IArray<int> arrayToCopy) {
			long length = len;

			// set the start values (if i < 0 or j < 0, it means to add to the
			// length of the dimension
			long d = length;
			long startIdx = first;
			if (first < 0) {
				startIdx = (int) d + first;
			}
			long e = length;
			long endIdx = last;
			if (last < 0) {
				endIdx = (int) e + last;
			}

			// check that at least 1 element is in the range, else raise exception
			global::ArrayHelpers.CheckSliceRange(startIdx, endIdx, step, length);

			// raise an exception if the copy matrix sizes are different from those expected
			int elementSize64 = (int) ((int) endIdx - (int) startIdx) / step + 1;
			if (arrayToCopy.NumElements != elementSize64) {
				throw new System.ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
			}

			// copy elements
			int idx = (int) startIdx;
			for (int i = 0; i < elementSize64; ++i) {
				// This reads through the IArray indexer, so any element type implementing
				// IArray<int> works, at the cost of an interface call per element.
				Set(idx, arrayToCopy[i], thisMemPtr);
				idx += step;
			}
		}

		/// <summary>
		/// copies data (IArray version) into a matrix subset of the current matrix
		/// Version that uses the indexing functions of the current IArray and
		/// the size of the current IArray
		/// </summary>
		/// <param name="firstRow">First row</param>
		/// <param name="lastRow">Last row</param>
		/// <param name="stepRow">Step along columns</param>
		/// <param name="firstCol">First column</param>
		/// <param name="lastCol">Last column</param>
		/// <param name="stepCol">Step along rows</param>
		/// <param name="thisMemPtr">Pointer to the memory containing elements of the current array</param>
		/// <param name="arrayToCopy">The data (values) to be copied into the vector</param>
		unsafe protected void SetSliceSlow(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, int* thisMemPtr, IArray<int> arrayToCopy) {
			int size0 = sizedim0;

			// set the start values (if row < 0 or col < 0, it means to add to the
			// length of the dimension
			int d = size0;
			int startRow = firstRow;
			if (firstRow < 0) {
				startRow = d + firstRow;
			}
			int e = size0;
			int endRow = lastRow;
			if (lastRow < 0) {
				endRow = e + lastRow;
			}
			int f = sizedim1;
			int startCol = firstCol;
			if (firstCol < 0) {
				startCol = f + firstCol;
			}
			int clsizedim1 = sizedim1;
			int endCol = lastCol;
			if (lastCol < 0) {
				endCol = clsizedim1 + lastCol;
			}

			// check that at least 1 element is in the range, else raise exception
			global::ArrayHelpers.CheckSliceRange(startRow, endRow, stepRow, size0, startCol, endCol, stepCol, sizedim1);

			// copy the array into the range
			int clNumDim0 = arrayToCopy.size0;
			int clNumDim1 = arrayToCopy.size1;

			// Rows and columns are compared separately, so a source with the same element count
			// but a different shape is rejected.
			if (clNumDim0 == (endRow - startRow) / stepRow + 1 && clNumDim1 ==
				(endCol - startCol) / stepCol + 1) {
					int idx0 = startRow;
					for (int i = 0; i < clNumDim0; i++) {
						int idx1 = startCol;
						for (int j = 0; j < clNumDim1; j++) {
							Set(idx0, idx1, arrayToCopy[i, j], thisMemPtr);
							idx1 += stepCol;
						}
						idx0 += stepRow;
					}
			} else {
				throw new System.ArgumentException(ArrayExceptStrings.arrayMismatch);
			}
		}

		/// <summary>
		/// Sets a range of the current array to a constant value
		/// </summary>
		/// <param name="firstRow">First row</param>
		/// <param name="lastRow">Last row</param>
		/// <param name="stepRow">Step size for each row</param>
		/// <param name="firstCol">First column</param>
		/// <param name="lastCol">Last column</param>
		/// <param name="stepCol">Step size for each column</param>
		/// <param name="thisMemPtr">Pointer to the memory containing elements of the current array</param>
		/// <param name="value">The value to set the range to</param>
		unsafe protected void SetSliceValue(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, int* thisMemPtr, int value) {
			// get bounding of each dimension
			int d = sizedim0;
			int startRow = firstRow;
			if (firstRow < 0) {
				startRow = d + firstRow;
			}
			int size0 = sizedim0;
			int endRow = lastRow;
			if (lastRow < 0) {
				endRow = size0 + lastRow;
			}
			int clNumDim1 = sizedim1;

			int startCol = firstCol;
			if (firstCol < 0) {
				startCol = clNumDim1 + firstCol;
			}
			int clsizedim1 = sizedim1;
			int endCol = lastCol;
			if (lastCol < 0) {
				endCol = clsizedim1 + lastCol;
			}

			// check that at least 1 element is in the range, else raise exception
			global::ArrayHelpers.CheckSliceRange(startRow, endRow, stepRow, sizedim0, startCol, endCol, stepCol, sizedim1);

			// go over range, setting to value
			int clDim0size = (endRow - startRow) / stepRow + 1;
			int clDim1size = (endCol - startCol) / stepCol + 1;

			// The range is resolved and checked in the same way as SetSliceFast, but every
			// selected cell receives the same value.
			int idx0 = startRow;
			for (int i = 0; i < clDim0size; i++) {
				int idx1 = startCol;
				for (int j = 0; j < clDim1size; j++) {
					Set(idx0, idx1, value, thisMemPtr);
					idx1 += stepCol;
				}
				idx0 += stepRow;
			}
		}

		/// <summary>
		/// Assign an array to a range of indicies of the current array
		/// </summary>
		/// <param name="indices">The indices to copy to</param>
		/// <param name="strides">The strides of each dimension</param>
		/// <param name="value">The value to copy into the range of indices</param>
		/// <param name="destMemPtr">Pointer to the memory containing elements of the new array</param>
		unsafe protected void FillSliceWithValue(List<IList<int>> indices, long[] strides, int value, int *destMemPtr) {
			// get indexes for the first dimensions and call recursive function
			int clNumDim = numdim;
			int[] locs = new int[clNumDim];
			// Unlike FillArray, this passes destMemPtr by value, so any advancing must be done
			// inside the recursion.
			EnumerateToSetValue(0, indices[0][0], indices, strides, value, destMemPtr, locs);
		}

		/// <summary>
		/// Assign an array to a range of indices of the current array
		/// </summary>
		/// <param name="indices">The indices to copy to</param>
		/// <param name="strides">The strides of each dimension</param>
		/// <param name="arrayToCopy">The array to copy into the range of indices</param>
		/// <param name="destMemPtr">Pointer to the memory containing elements of the new array</param>
		unsafe protected void FillSliceFromArray(List<IList<int>> indices, long[] strides, IArray<int> arrayToCopy, int *destMemPtr) {
			int clNumDim = numdim;
			int[] locs = new int[clNumDim];
			int[] srcLocs = new int[clNumDim];
			EnumerateToSetSlice(0, indices[0][0], indices, strides, arrayToCopy, destMemPtr, locs, srcLocs);
		}

		unsafe protected void FillSliceFromArray(List<IList<int>> indices, long[] strides, ArrayStorage arrayToCopy, int *arrMemPtr, int *destMemPtr) {
			int[] locs = new int[numdim];
			int[] srcLocs = new int[numdim];
			EnumerateToSetSlice(0, indices[0][0], indices, strides, arrayToCopy, arrMemPtr, destMemPtr, locs, srcLocs);
		}

		/// <summary>
		/// Minimum of row and column (used by diagonal)
		/// </summary>
		/// <returns>Returns the minimum of size0 and size1</returns>
		protected int MinDim() {
			int size0 = sizedim0;
			int size1 = sizedim1;
			// The diagonal length of a rectangular matrix is the smaller dimension. For example,
			// 3x5 gives 3.
			int minDim = size0 < size1 ? size0 : size1;
			return minDim;
		}

		/// <summary>
		/// Check whether a diagonal operation is valid on this array
		/// </summary>
		/// <param name="mindim">Expected length of the diagonal</param>
		/// <param name="isVector">Whether the array is a diagonal</param>
		/// <param name="diagonalLength">Length of the diagonal</param>
		protected void CheckDiagonal(int mindim, bool isVector, long diagonalLength) {
			// if arguments ask for it, raise an exception because there are more than 2 dims
			if (numdim > 2) {
				throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
			}

			// if not a vector, raise exception
			if (!isVector) {
				throw new ArgumentException(ArrayExceptStrings.inputArray1D);
			}

			if (diagonalLength != mindim) {
				throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);
			}
		}

		// private	methods

		/// <summary>
		/// Get the Start, Stop, and Step attributes from a slice if one was specified
		/// </summary>
		/// <param name="slice">Slice to get attributes from (if not null)</param>
		/// <param name="start">[out] Start value</param>
		/// <param name="stop">[out] Stop value</param>
		/// <param name="step">[out] Step value</param>
		unsafe void GetStartStopStepFromSlice(ISlice slice, int *start, int *stop, int *step) {
			// get length of array given this slice
			int lengthOfArray = (int) len;

			// A null slice means the whole extent: 0 to length-1, with step 1.
			if (slice != null) {
				*start = slice.Start(lengthOfArray);
				*stop = slice.Stop(lengthOfArray);
				*step = slice.Step();
			} else {
				*start = 0;
				*stop = lengthOfArray - 1;
				*step = 1;
			}
		}

		/// <summary>
		/// Get the Start, Stop, and Step attributes from a slice if one was specified
		/// </summary>
		/// <param name="rowSlice">Row slice to get attributes from (if not null)</param>
		/// <param name="colSlice">Column slice to get attributes from (if not null)</param>
		/// <param name="rowStart">[out] Row start value</param>
		/// <param name="rowStop">[out] Row stop value</param>
		/// <param name="rowStep">[out] Row step value</param>
		/// <param name="colStart">[out] Column start value</param>
		/// <param name="colStop">[out] Column stop value</param>
		/// <param name="colStep">[out] Column step value</param>
		unsafe void GetStartStopStepFromSlice(ISlice rowSlice, ISlice colSlice, int *rowStart, int *rowStop, int *rowStep, int *colStart, int *colStop, int *colStep) {
			// assign tmp values to row slice
			if (rowSlice != null) {
				*rowStart = rowSlice.Start(sizedim0);
				*rowStop = rowSlice.Stop(sizedim0);
				*rowStep = rowSlice.Step();
			} else {
				*rowStart = 0;
				*rowStop = sizedim0 - 1;
				*rowStep = 1;
			}

			// assign tmp values to col slice
			if (colSlice != null) {
				*colStart = colSlice.Start(sizedim1);
				*colStop = colSlice.Stop(sizedim1);
				*colStep = colSlice.Step();
			} else {
				*colStart = 0;
				*colStop = sizedim1 - 1;
				*colStep = 1;
			}
		}

		/// <summary>
		/// Returns a boolean value indicating whether the array is square
		/// </summary>
		/// <returns>True if the rows and columns of the array are of the same size</returns>
		internal bool IsSquare() {
			return sizedim0 == sizedim1;
		}

		/// <summary>
		/// Check indices for array update
		/// </summary>
		/// <param name="firstRow">First row to update</param>
		/// <param name="lastRow">Last row to update</param>
		/// <param name="firstCol">First column to update</param>
		/// <param name="lastCol">Last column to update</param>
		protected void CheckUpdateIndices(int firstRow, int lastRow, int firstCol, int lastCol) {
			// check that exactly two dimensions and that both have non-zero size
			int clsizedim0 = sizedim0;
			if (clsizedim0 != 0) {
				int clsizedim1 = sizedim1;
				if (clsizedim1 != 0) {

					// lastRow and lastCol may equal the dimension size, which fits an exclusive
					// upper bound.
					if ((firstRow >= 0) && (firstCol >= 0)) {
						if (lastRow <= clsizedim0) {
							if (lastCol > clsizedim1) {
								throw new ArgumentException(ArrayExceptStrings.tooSmallCols);
							}
						} else {
							throw new ArgumentException(ArrayExceptStrings.tooSmallRows);
						}
					} else {
						throw new ArgumentException(ArrayExceptStrings.startNeg);
					}
				} else {
					throw new System.ArgumentException(ArrayExceptStrings.zeroSize);
				}
			} else {
				throw new System.ArgumentException(ArrayExceptStrings.zeroSize);
			}
		}

		/// <summary>
		/// Gets the correct broadcasting size for a range of values of the current array
		/// </summary>
		/// <param name="copyArray">The array to copy into the range</param>
		/// <param name="copySizes">The dimension sizes of the array to copy into the range</param>
		/// <param name="thisSizes">The dimension sizes of the current array</param>
		/// <returns>The size of each dimension of the output array</returns>
		protected int[] GetBroadcastSizeForSlicing(ArrayStorage copyArray, int[] copySizes, int[] thisSizes) {
			int i;
			int destIdx;
			int srcIdx;
			bool isSequenceCompatible;

			int leftDim = numdim;
			int[] resultSize = new int[leftDim];

			// get the minimum and maximum sizes out of the arrays
			destIdx = thisSizes.Length - 1;
			srcIdx = copySizes.Length - 1;

			// set which dimension we are validating and set width of the current dimension
			int resDim = leftDim - 1;

			isSequenceCompatible = true;

			while (destIdx >= 0) {
				if (srcIdx < 0) {
					break;
				}

				int currSize = thisSizes[destIdx];
				int nextSize = copySizes[srcIdx];

				// see if the two match or one is 1
				if (currSize != nextSize && nextSize != 1) {
					// if not, the array is not valid, throw exception
					isSequenceCompatible = false;
				}

				resultSize[resDim] = currSize;
				--destIdx;
				--srcIdx;
				--resDim;
			}

			// any remaining dimensions of the copied array must have size 1
			if (isSequenceCompatible && srcIdx >= 0) {
				do {
					int currSize = copySizes[srcIdx];

					if (currSize == 1) {
						--srcIdx;
						continue;
					}

					isSequenceCompatible = false;

					break;
				} while (srcIdx >= 0);
			}

			if (!isSequenceCompatible) {
				throw new System.ArgumentException(ArrayExceptStrings.broadcastSize);
			}

			// Target dimensions that the source did not reach are copied unchanged into the front
			// of the result.
			if (destIdx >= 0) {
				int inputResultOffset = resDim - destIdx;
				for (i = destIdx; i >= 0; --i) {
					resultSize[inputResultOffset + i] = thisSizes[i];
				}
			}

			return resultSize;
		}

		/// <summary>
		/// Gets the correct broadcasting size for a range of values of the current array
		/// </summary>
		/// <param name="otherSize0">The first dimension of the range to get (rows)</param>
		/// <param name="otherSize1">The second dimension of the range to get (columns)</param>
		/// <param name="resultSize0">The first dimension of the output range</param>
		/// <param name="resultSize1">The second dimension of the output range</param>
		protected void GetBroadcastSizeForSlicing(int otherSize0, int otherSize1, ref int resultSize0, ref int resultSize1) {
			// check and assign the first dimension
			int rows = sizedim0;
			// As with N-D slicing, only the other operand may be 1. The result keeps this array's
			// rows and columns.
			if ((rows != otherSize0) && (otherSize0 != 1)) {
				throw new ArgumentException(ArrayExceptStrings.broadcastSize);
			} else {
				resultSize0 = rows;
			}

			// check and assign the second dimension
			int cols = sizedim1;
			if ((cols != otherSize1) && (otherSize1 != 1)) {
				throw new ArgumentException(ArrayExceptStrings.broadcastSize);
			} else {
				resultSize1 = cols;
			}
		}

		/// <summary>
		/// Attempt to set array from inputArray by first trying to downcast to a set of required types
		/// </summary>
		/// <param name="thisMemPtr">Pointer to the memory containing elements of the current array</param>
		/// <param name="inputArray">The array with original values</param>
		/// <param name="sizes">List of sizes of each dimension</param>
		/// <returns>True if set operation was successful</returns>
		unsafe protected bool SetFromArray(int *thisMemPtr, IArrayBase inputArray, IList<int> sizes) {
			// Each attempt returns false if it cannot handle inputArray's type, so the next is
			// tried in order. The first success stops the chain.
			bool rval = SetFromIntArray(thisMemPtr, inputArray, sizes);
			
			if (!rval) {
				rval = SetFromDoubleArray(thisMemPtr, inputArray, sizes);
				if (!rval) {
					rval = SetFromFloatArray(thisMemPtr, inputArray, sizes);
					if (!rval) {
						rval = SetFromLongArray(thisMemPtr, inputArray, sizes);
						if (!rval) {
							rval = SetFromBoolArray(thisMemPtr, inputArray, sizes);
							if (!rval) {
								rval = SetFromObjectArray(thisMemPtr, inputArray, sizes);
							}
						}
					}
				}
			}

			return rval;
		}

		/// <summary>
		/// Attempt to set values from inputArray by first trying to downcast to a set of required types
		/// </summary>
		/// <param name="thisMemPtr">Pointer to the memory containing elements of the current array</param>
		/// <param name="inputArray">The input array</param>
		/// <param name="numRows">Number of rows in this array</param>
		/// <param name="numCols">Number of columns in this array</param>
		/// <returns>True if set operation is successful</returns>
		unsafe protected bool SetFromArray(int *thisMemPtr, IArrayBase inputArray, int numRows, int numCols) {
			// An IArray<int> source is copied directly without conversion, ahead of the typed
			// attempts.
			IArray<int> typed = inputArray as IArray<int>;
			if (null != typed) {
				SetArrayValsSameType(thisMemPtr, typed, numRows, numCols);
				return true;
			}

			bool rval = SetFromDoubleArray(thisMemPtr, inputArray, numRows, numCols);

			// possible descendants
			if (!rval) {
				rval = SetFromFloatArray(thisMemPtr, inputArray, numRows, numCols);
				if (!rval) {
					rval = SetFromLongArray(thisMemPtr, inputArray, numRows, numCols);
					if (!rval) {
						rval = SetFromShortArray(thisMemPtr, inputArray, numRows, numCols);
						if (!rval) {
							rval = SetFromBoolArray(thisMemPtr, inputArray, numRows, numCols);
							if (!rval) {
								rval = SetFromObjectArray(thisMemPtr, inputArray, numRows, numCols);
							}
						}
					}
				}
			}
			return rval;
		}
		#endregion
	}
}
