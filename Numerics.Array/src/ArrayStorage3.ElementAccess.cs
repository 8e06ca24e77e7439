using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Runtime.Serialization;
using System.Text;

namespace Numerics.Array
{
	/// <summary>
	/// The rest of ArrayStorage3: the reader of GetObjectData, sizes of N-D arrays, element access,
	/// slicing by ISlice lists, the index walks behind FillArray and FillSlice*, the typed copies
	/// behind SetFromArray, and the text form.
	/// </summary>
	internal partial class ArrayStorage3
	{
		protected ArrayStorage3(SerializationInfo info, StreamingContext context)
		{
			this.sizedim0 = info.GetInt32("sd0");
			this.sizedim1 = info.GetInt32("sd1");
			this.stride0 = IntTSerializer.Get(info, "str0");
			this.stride1 = IntTSerializer.Get(info, "str1");
			this.step0 = info.GetInt32("st0");
			this.step1 = info.GetInt32("st1");
			this.minidx0 = info.GetInt32("mi0");
			this.minidx1 = info.GetInt32("mi1");
			this.offset = IntTSerializer.Get(info, "of");
			this.numdim = info.GetInt32("numdim");
			this.MultiIndex = (MultiDimIndex)info.GetValue("multidim", typeof(MultiDimIndex));
			// len, isVector and hasZeroSize were not written, so they are rebuilt from the sizes.
			this.len = this.MultiIndex != null ? this.MultiIndex.numElements : this.sizedim0 * (long)this.sizedim1;
			this.isVector = this.numdim <= 2 && (this.sizedim0 == 1 || this.sizedim1 == 1);
			this.hasZeroSize = this.len == 0;
		}

		public virtual int[] Size
		{
			get
			{
				// A copy, so the caller cannot reshape this array through it.
				if (this.numdim > 2)
				{
					return (int[])this.MultiIndex.sizes.Clone();
				}
				return new int[] { this.sizedim0, this.sizedim1 };
			}
		}

		protected long SizeInitND(IList<int> sizes)
		{
			int[] clones = new int[sizes.Count];
			sizes.CopyTo(clones, 0);
			long len64 = 1;
			foreach (int currSize in clones)
			{
				if (currSize < 0)
				{
					throw new ArgumentException(ArrayExceptStrings.negIndex);
				}
				len64 *= currSize;
			}
			if (len64 > Int32.MaxValue)
			{
				throw new ArgumentException(ArrayExceptStrings.createArrayFail);
			}
			// Row-major strides; the first two dimensions are mirrored into the 2-D fields.
			this.MultiIndex = new MultiDimIndex(clones, len64);
			this.numdim = clones.Length;
			this.len = len64;
			this.hasZeroSize = len64 == 0;
			this.isVector = false;
			this.sizedim0 = clones[0];
			this.sizedim1 = clones[1];
			this.stride0 = this.MultiIndex.strides[0];
			this.stride1 = this.MultiIndex.strides[1];
			this.step0 = this.step1 = 1;
			this.minidx0 = this.minidx1 = 0;
			this.offset = 0;
			return len64;
		}

		protected long GetIndexMultiDim(IList<int> indices)
		{
			long pos = this.offset;
			for (int i = 0; i < indices.Count; i++)
			{
				pos += indices[i] * this.MultiIndex.strides[i];
			}
			return pos;
		}

		/// <summary>
		/// Flat position of the index-th element in row-major order; a vector is walked along its
		/// long side whatever its orientation.
		/// </summary>
		protected long GetIndexLinear(int index)
		{
			if (this.numdim <= 2)
			{
				return this.GetIndex(index / this.sizedim1, index % this.sizedim1);
			}
			long pos = this.offset;
			for (int d = this.numdim - 1; d >= 0; d--)
			{
				int size = this.MultiIndex.sizes[d];
				pos += (index % size) * this.MultiIndex.strides[d];
				index /= size;
			}
			return pos;
		}

		/// <summary>
		/// The strides of every dimension, as the index walks below take them.
		/// </summary>
		protected long[] GetStrides()
		{
			return this.numdim > 2 ? this.MultiIndex.strides : new long[] { this.stride0, this.stride1 };
		}

		internal unsafe object Get(int index, object* memPtr)
		{
			return memPtr[this.GetIndexLinear(index)];
		}

		internal unsafe object Get(int index0, int index1, object* memPtr)
		{
			return memPtr[this.GetIndex(index0, index1)];
		}

		internal unsafe object Get(IList<int> indices, object* memPtr)
		{
			return memPtr[this.GetIndexMultiDim(indices)];
		}

		internal unsafe void Set(int index, object value, object* memPtr)
		{
			memPtr[this.GetIndexLinear(index)] = value;
		}

		internal unsafe void Set(int index0, int index1, object value, object* memPtr)
		{
			memPtr[this.GetIndex(index0, index1)] = value;
		}

		internal unsafe void Set(IList<int> indices, object value, object* memPtr)
		{
			memPtr[this.GetIndexMultiDim(indices)] = value;
		}

		private void CheckIndex(int index)
		{
			if (index < 0 || index >= this.len)
			{
				throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
			}
		}

		private void CheckIndex(int index0, int index1)
		{
			if (index0 < 0 || index0 >= this.sizedim0 || index1 < 0 || index1 >= this.sizedim1)
			{
				throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
			}
		}

		internal unsafe object GetCheck(int index, object* memPtr)
		{
			this.CheckIndex(index);
			return this.Get(index, memPtr);
		}

		internal unsafe object GetCheck(int index0, int index1, object* memPtr)
		{
			this.CheckDim();
			this.CheckIndex(index0, index1);
			return this.Get(index0, index1, memPtr);
		}

		internal unsafe object GetCheck(IList<int> indices, object* memPtr)
		{
			// One index reads a vector, two a matrix; more go through MultiIndex.
			if (indices.Count == 1)
			{
				return this.GetCheck(indices[0], memPtr);
			}
			if (indices.Count == 2 && this.numdim <= 2)
			{
				return this.GetCheck(indices[0], indices[1], memPtr);
			}
			this.CheckIndices(indices);
			return this.Get(indices, memPtr);
		}

		internal unsafe void SetCheck(int index, object value, object* memPtr)
		{
			this.CheckIndex(index);
			this.Set(index, value, memPtr);
		}

		internal unsafe void SetCheck(int index0, int index1, object value, object* memPtr)
		{
			this.CheckDim();
			this.CheckIndex(index0, index1);
			this.Set(index0, index1, value, memPtr);
		}

		internal unsafe void SetCheck(IList<int> indices, object value, object* memPtr)
		{
			if (indices.Count == 1)
			{
				this.SetCheck(indices[0], value, memPtr);
			}
			else if (indices.Count == 2 && this.numdim <= 2)
			{
				this.SetCheck(indices[0], indices[1], value, memPtr);
			}
			else
			{
				this.CheckIndices(indices);
				this.Set(indices, value, memPtr);
			}
		}

		/// <summary>
		/// A strided view from one slice per dimension (or one slice of a vector). Index lists and
		/// new axes are not taken here: GetSliceState sorts those out first.
		/// </summary>
		protected unsafe void GetSlice(ArrayStorage3 slicedArray, IList<ISlice> slices)
		{
			int start, stop, step, colStart, colStop, colStep;
			if (this.isVector && slices.Count == 1)
			{
				this.GetStartStopStepFromSlice(slices[0], &start, &stop, &step);
				this.GetSlice(slicedArray, start, stop, step);
				return;
			}
			if (slices.Count != this.numdim)
			{
				throw new ArgumentException(ArrayExceptStrings.sliceMismatch);
			}
			if (this.numdim == 2)
			{
				this.GetStartStopStepFromSlice(slices[0], slices[1], &start, &stop, &step, &colStart, &colStop, &colStep);
				this.GetSlice(slicedArray, start, stop, step, colStart, colStop, colStep);
				return;
			}
			MultiDimIndex md = this.MultiIndex;
			int n = this.numdim;
			int[] sizes = new int[n], steps = new int[n], minidxs = new int[n];
			long[] strides = new long[n];
			long off = this.offset;
			for (int d = 0; d < n; d++)
			{
				ArrayHelpers.ResolveSlice(slices[d], md.sizes[d], out start, out stop, out step);
				sizes[d] = ((stop - start) / step) + 1;
				strides[d] = md.strides[d] * step;
				steps[d] = md.steps[d] * step;
				minidxs[d] = md.steps[d] * start + md.minidxs[d];
				off += md.strides[d] * start;
			}
			slicedArray.MultiIndex = new MultiDimIndex(sizes, strides, steps, minidxs, false);
			slicedArray.numdim = n;
			slicedArray.len = slicedArray.MultiIndex.numElements;
			slicedArray.hasZeroSize = slicedArray.len == 0;
			slicedArray.isVector = false;
			slicedArray.offset = off;
			slicedArray.sizedim0 = sizes[0];
			slicedArray.sizedim1 = sizes[1];
			slicedArray.stride0 = strides[0];
			slicedArray.stride1 = strides[1];
			slicedArray.step0 = steps[0];
			slicedArray.step1 = steps[1];
			slicedArray.minidx0 = minidxs[0];
			slicedArray.minidx1 = minidxs[1];
		}

		/// <summary>
		/// Position of the selected element in this array's memory: basei holds its index in every
		/// dimension and strides the stride of each.
		/// </summary>
		private long GetIndexFromBase(int[] basei, long[] strides)
		{
			long pos = this.offset;
			for (int d = 0; d < basei.Length; d++)
			{
				pos += basei[d] * strides[d];
			}
			return pos;
		}

		/// <summary>
		/// Walks every combination of indices[0] x indices[1] x ... in row-major order (index is
		/// the first entry of indices[dim]) and copies each selected element to destMemPtr, which
		/// advances by one each time.
		/// </summary>
		protected unsafe void EnumerateIndex(int dim, int index, List<IList<int>> indices, long[] strides, object* srcMemPtr, ref object* destMemPtr, int[] basei)
		{
			IList<int> dimIndices = indices[dim];
			for (int k = 0; k < dimIndices.Count; k++)
			{
				basei[dim] = dimIndices[k];
				if (dim + 1 < indices.Count)
				{
					this.EnumerateIndex(dim + 1, indices[dim + 1][0], indices, strides, srcMemPtr, ref destMemPtr, basei);
				}
				else
				{
					*destMemPtr = srcMemPtr[this.GetIndexFromBase(basei, strides)];
					destMemPtr++;
				}
			}
		}

		/// <summary>
		/// The same walk, writing value to every selected element of destMemPtr.
		/// </summary>
		protected unsafe void EnumerateToSetValue(int dim, int index, List<IList<int>> indices, long[] strides, object value, object* destMemPtr, int[] basei)
		{
			IList<int> dimIndices = indices[dim];
			for (int k = 0; k < dimIndices.Count; k++)
			{
				basei[dim] = dimIndices[k];
				if (dim + 1 < indices.Count)
				{
					this.EnumerateToSetValue(dim + 1, indices[dim + 1][0], indices, strides, value, destMemPtr, basei);
				}
				else
				{
					destMemPtr[this.GetIndexFromBase(basei, strides)] = value;
				}
			}
		}

		/// <summary>
		/// The same walk, writing the elements of arrayToCopy in flat order; index2 is the position
		/// in the selection along every dimension.
		/// </summary>
		protected unsafe void EnumerateToSetSlice(int dim, int index, List<IList<int>> indices, long[] strides, IArray<object> arrayToCopy, object* destMemPtr, int[] index2, int[] basei)
		{
			IList<int> dimIndices = indices[dim];
			for (int k = 0; k < dimIndices.Count; k++)
			{
				basei[dim] = dimIndices[k];
				index2[dim] = k;
				if (dim + 1 < indices.Count)
				{
					this.EnumerateToSetSlice(dim + 1, indices[dim + 1][0], indices, strides, arrayToCopy, destMemPtr, index2, basei);
				}
				else
				{
					destMemPtr[this.GetIndexFromBase(basei, strides)] = ArrayHelpers.SelectionSource(arrayToCopy, index2, indices);
				}
			}
		}

		protected unsafe void EnumerateToSetSlice(int dim, int index, List<IList<int>> indices, long[] strides, ArrayStorage3 arrayToCopy, object* arrMemPtr, object* destMemPtr, int[] index2, int[] basei)
		{
			IList<int> dimIndices = indices[dim];
			for (int k = 0; k < dimIndices.Count; k++)
			{
				basei[dim] = dimIndices[k];
				index2[dim] = k;
				if (dim + 1 < indices.Count)
				{
					this.EnumerateToSetSlice(dim + 1, indices[dim + 1][0], indices, strides, arrayToCopy, arrMemPtr, destMemPtr, index2, basei);
				}
				else
				{
					destMemPtr[this.GetIndexFromBase(basei, strides)] = arrayToCopy.Get(ArrayHelpers.FlatSelection(index2, indices), arrMemPtr);
				}
			}
		}

		protected unsafe void SetArrayValsSameType(object* thisMemPtr, IArray<object> inputArray, int numRows, int numCols)
		{
			for (int i = 0; i < numRows; i++)
			{
				for (int j = 0; j < numCols; j++)
				{
					this.Set(i, j, inputArray[i, j], thisMemPtr);
				}
			}
		}

		/// <summary>
		/// Takes the values of inputArray when it holds elements of type T, boxed; false when it
		/// does not.
		/// </summary>
		private unsafe bool SetFromTypedArray<T>(object* thisMemPtr, IArrayBase inputArray, int numRows, int numCols)
		{
			IArray<T> typed = inputArray as IArray<T>;
			if (typed == null)
			{
				return false;
			}
			for (int i = 0; i < numRows; i++)
			{
				for (int j = 0; j < numCols; j++)
				{
					this.Set(i, j, typed[i, j], thisMemPtr);
				}
			}
			return true;
		}

		private unsafe bool SetFromTypedArray<T>(object* thisMemPtr, IArrayBase inputArray, IList<int> sizes)
		{
			IArray<T> typed = inputArray as IArray<T>;
			if (typed == null)
			{
				return false;
			}
			MultiDimIndexEnumerator indexEnumer = new MultiDimIndexEnumerator(sizes, this.len);
			while (indexEnumer.MoveNext())
			{
				IList<int> indices = indexEnumer.Current;
				this.Set(indices, typed[indices], thisMemPtr);
			}
			return true;
		}

		/// <summary>
		/// One row: elements separated by spaces, null shown as "null". When output is truncated
		/// only the first and last GetMaxOutputLength columns are shown.
		/// </summary>
		protected unsafe void BuildRowString(StringBuilder sb, int row, object* memPtr)
		{
			int numToPrint = ArrayInternalSettings.GetMaxOutputLength();
			if (!ArrayInternalSettings.GetTruncateMatrixOutput())
			{
				numToPrint = this.sizedim1;
			}
			if (row != 0)
			{
				sb.Append(" ");
			}
			for (int j = 0; j < Math.Min(numToPrint, this.sizedim1); j++)
			{
				sb.Append(ObjectOps.FormatVal(this.Get(row, j, memPtr)) + " ");
			}
			if (this.sizedim1 > numToPrint * 2)
			{
				sb.Append(String.Format(CultureInfo.CurrentCulture, " ...{0} cols... ", this.sizedim1 - numToPrint * 2));
			}
			for (int j = Math.Max(numToPrint, this.sizedim1 - numToPrint); j < this.sizedim1; j++)
			{
				sb.Append(ObjectOps.FormatVal(this.Get(row, j, memPtr)) + " ");
			}
			// Rows are separated by ";\n"; every row loses its trailing space.
			if (sb.Length > 0 && sb[sb.Length - 1] == ' ')
			{
				sb.Remove(sb.Length - 1, 1);
			}
			if (row != this.sizedim0 - 1)
			{
				sb.Append(";\n");
			}
		}

		/// <summary>
		/// The text of the array: its rows in brackets, the middle rows left out when output is
		/// truncated. Arrays of more than two dimensions get a second pair of brackets.
		/// </summary>
		protected unsafe string CreateString(object* memPtr)
		{
			StringBuilder output = new StringBuilder();
			if (this.numdim > 2)
			{
				output.Append("[");
			}
			int numOutputElements = ArrayInternalSettings.GetMaxOutputLength() / 2;
			if (!ArrayInternalSettings.GetTruncateMatrixOutput())
			{
				numOutputElements = this.sizedim0;
			}
			output.Append("[");
			for (int i = 0; i < Math.Min(numOutputElements, this.sizedim0); i++)
			{
				this.BuildRowString(output, i, memPtr);
			}
			if (this.sizedim0 > numOutputElements * 2)
			{
				output.Append(String.Format(CultureInfo.CurrentCulture, " ...{0} rows...\n", this.sizedim0 - numOutputElements * 2));
			}
			for (int i = Math.Max(numOutputElements, this.sizedim0 - numOutputElements); i < this.sizedim0; i++)
			{
				this.BuildRowString(output, i, memPtr);
			}
			output.Append("]");
			if (this.numdim > 2)
			{
				output.Append("]");
			}
			return output.ToString();
		}
	}
}
