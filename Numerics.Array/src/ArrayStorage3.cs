/*
 * Keeps the shape and memory-layout bookkeeping of an array: sizes, strides, steps, minimum
 * indices and an offset. The element data itself is reached through object pointers that callers
 * pass in. For two-dimensional layouts the sizedim/stride/step/minidx fields describe the shape
 * directly and MultiIndex is null. For more dimensions a MultiDimIndex holds per-dimension arrays,
 * and the paired fields mirror its first two entries. SizeInit1D and SizeInit2D set up a fresh
 * contiguous row-major layout; slicing, transposing, squeezing and new-axis insertion write a
 * derived layout into a second ArrayStorage3 without moving any elements. Element reads and writes
 * take the memory pointer and go through Get, Set, GetCheck and SetCheck, which use these fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Numerics.Array
{
	[Serializable]
	internal partial class ArrayStorage3 : ISerializable
	{
		/// <summary>
		/// Row count. In layouts with more than two dimensions this mirrors MultiIndex.sizes[0];
		/// DoSqueeze and GetSliceNewAxis keep the two in step.
		/// </summary>
		internal int sizedim0;

		internal int sizedim1;

		/// <summary>
		/// Distance in storage positions between consecutive row indices; GetIndex multiplies it by
		/// the row index.
		/// </summary>
		internal long stride0;

		internal long stride1;

		/// <summary>
		/// Step factor picked up from slicing. GetSlice divides stride0 by step0 to get back the
		/// unsliced stride when it rebuilds offset.
		/// </summary>
		internal int step0;

		internal int step1;

		/// <summary>
		/// Starting index along dimension 0, in units of the unsliced layout. GetSlice adds step0
		/// times the first selected row to it, so it grows with nested slices.
		/// </summary>
		internal int minidx0;

		internal int minidx1;

		/// <summary>
		/// Added by GetIndex to every linear position; the init methods set it to zero and slicing
		/// makes it nonzero.
		/// </summary>
		internal long offset;

		/// <summary>
		/// Per-dimension sizes, strides, steps and minimum indices, used when numdim is above 2.
		/// SizeInit2D does not build one, and DoSqueeze sets it to null when the result is
		/// two-dimensional.
		/// </summary>
		internal MultiDimIndex MultiIndex;

		/// <summary>
		/// Total element count. It is a long, but SizeInit2D rejects products above Int32.MaxValue,
		/// so Length and Count can narrow it.
		/// </summary>
		internal long len;

		/// <summary>
		/// A one-dimensional array built by SizeInit1D is stored as a 1×n layout, so numdim is 2
		/// there too.
		/// </summary>
		internal int numdim;

		/// <summary>
		/// True when either of the two sizes is 1. GetEntry, SetEntry and CopyTo switch to their
		/// vector paths on it.
		/// </summary>
		internal bool isVector;

		internal bool hasZeroSize;

		/// <summary>
		/// Leaves every field at its default. Before use, an init method must run, or another
		/// instance must copy, slice or transpose into this one.
		/// </summary>
		internal ArrayStorage3()
		{
		}

		/// <summary>
		/// Writes each layout field under a short key, with long values going through
		/// IntTSerializer.Set. len, isVector and hasZeroSize are not written.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true), SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			info.AddValue("sd0", this.sizedim0);
			info.AddValue("sd1", this.sizedim1);
			IntTSerializer.Set(info, "str0", this.stride0);
			IntTSerializer.Set(info, "str1", this.stride1);
			info.AddValue("st0", this.step0);
			info.AddValue("st1", this.step1);
			info.AddValue("mi0", this.minidx0);
			info.AddValue("mi1", this.minidx1);
			IntTSerializer.Set(info, "of", this.offset);
			info.AddValue("numdim", this.numdim);
			info.AddValue("multidim", this.MultiIndex, typeof (MultiDimIndex));
		}

		public virtual int size0
		{
			get { return this.sizedim0; }
		}

		public virtual int size1
		{
			get { return this.sizedim1; }
		}

		/// <summary>
		/// Returns len only for vectors and 0 for empty non-vectors; a 3×4 matrix throws here,
		/// while NumElements and Count still return 12.
		/// </summary>
		public virtual int Length
		{
			get
			{
				if (this.isVector)
				{
					return (int) this.len;
				}
				if (this.hasZeroSize)
				{
					return 0;
				}
				throw new Exception("Cannot take length of array unless it is a vector");
			}
		}

		public virtual long NumElements
		{
			get { return this.len; }
		}

		public virtual int NumDim
		{
			get { return this.numdim; }
		}

		/// <summary>
		/// For numdim 2 the answer comes from sizedim0/sizedim1, because MultiIndex is null in that
		/// case; otherwise it comes from MultiIndex.sizes. For a 3×4 array, GetLength(1) returns 4;
		/// a negative dim or one at or above numdim throws ArgumentOutOfRangeException.
		/// </summary>
		public virtual int GetLength(int dim)
		{
			if (dim >= 0)
			{
				int thisNumdim = numdim;
				if (dim < thisNumdim)
				{
					return thisNumdim == 2 ? (dim == 0 ? this.sizedim0 : this.sizedim1) : MultiIndex.sizes[dim]  ;
				}
			}
			throw new ArgumentOutOfRangeException("dim");
		}

		/// <summary>
		/// Compares shapes through the interface. When both arrays are 2D only size0/size1 are
		/// compared; otherwise the dimension counts must agree and then every entry of the Size
		/// arrays. A 1×5 and a 5×1 array therefore give false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SameSize(IArrayBase otherArray)  
		{
			int i;
			int otherNumdim = otherArray.NumDim;
			i = this.numdim;
			if (i == 2 && otherNumdim == 2)
			{
				int otherSize0 = otherArray.size0;
				int otherSize1 = otherArray.size1;
				int lsizedim0 = this.sizedim0;
				int lsizedim1 = this.sizedim1;
				bool flag = (otherSize0 == lsizedim0 && otherSize1 == lsizedim1);
				return flag;
			}
			if (i != otherNumdim)
			{
				return false;
			}
			int[] sizes = otherArray.Size;
			int[] thisSizes = this.Size;
			for (int k = 0; k < i; k++)
			{
				if (thisSizes[k] != sizes[k])
				{
					return false;
				}
			}

			return true;
		}

		public virtual int Count
		{
			get
			{
				// Narrows len to int, throwing instead of truncating when the count exceeds
				// Int32.MaxValue.
				long thelen = this.len;
				if (thelen > Int32.MaxValue)
				{
					throw new Exception("Cannot express number of elements as 32-bit integer");
				}
				return (int)thelen;
			}
		}

		/// <summary>
		/// Constant answers: elements are writable, the element count cannot change, and no
		/// synchronization is provided.
		/// </summary>
		public virtual bool IsReadOnly
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return false; }
		}

		public virtual bool IsFixedSize
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return true; }
		}

		public virtual bool IsSynchronized
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return false; }
		}

		/// <summary>
		/// Copies this layout into squeezedArray, then, for N-D layouts only, scans dimensions from
		/// last to first for size-1 entries. It stops once two dimensions would remain, so the
		/// result never drops below 2D. Example: sizes {3,1,4,1} collect dimensions 3 then 1,
		/// newNumDim reaches 2, and the result is 3×4. A 2D array is copied unchanged.
		/// </summary>
		protected void Squeeze(ArrayStorage3 squeezedArray)
		{
			this.CopyShallow(squeezedArray);
			if (numdim != 2)
			{
				List<int> dimsToReduce = new List<int>();
				int newNumDim = numdim;
				int[] sizes = squeezedArray.Size;
				// The list is built in descending order; DoSqueeze relies on that when it consumes
				// it from the end.
				for (int i = sizes.Length-1; i >= 0; i--)
				{
					if (sizes[i] == 1)
					{
						dimsToReduce.Add(i);
						newNumDim -= 1;
						if (newNumDim == 2)
							break;
					}
				}

				if (dimsToReduce.Count > 0)
				{
					squeezedArray.DoSqueeze(dimsToReduce, newNumDim);
				}
			}
		}

		/// <summary>
		/// Walks dimensions in ascending order while consuming dimsToReduce from its last entry, so
		/// the list must be sorted descending. Kept dimensions are copied from MultiIndex, so this
		/// only works when the current layout is N-D. Example: dimsToReduce {3,1} on sizes
		/// {3,1,4,1} skips i=1 and then i=3, which leaves {3,4}.
		/// </summary>
		protected void DoSqueeze(IList<int> dimsToReduce, int newNumDim)
		{
			int i, k;
			int lRed = dimsToReduce.Count - 1;
			int list_idx = dimsToReduce[lRed];

			int[] newSizes = new int[newNumDim];
			long[] newStrides = new long[newNumDim];
			int[] newSteps = new int[newNumDim];
			int[] newMinIdxs = new int[newNumDim];
			//fill the new size arrays
			k = 0;
			for (i = 0; i < numdim; i++)
			{
				if (i != list_idx)
				{
					newSizes[k] = MultiIndex.sizes[i];
					newStrides[k] = MultiIndex.strides[i];
					newSteps[k] = MultiIndex.steps[i];
					newMinIdxs[k] = MultiIndex.minidxs[i];
					k++;
				}
				else
				{
					// After the final entry is used, list_idx stays on the largest index, which i
					// has already passed, so no later dimension is skipped.
					if (lRed > 0) //advance to the next dimension to reduce
					{
						lRed--;
						list_idx = dimsToReduce[lRed];
					}
				}
			}

			//set stuff
			this.sizedim0 = newSizes[0];
			this.sizedim1 = newSizes[1];
			this.step0 = newSteps[0];
			this.step1 = newSteps[1];
			this.stride0 = newStrides[0];
			this.stride1 = newStrides[1];
			this.minidx0 = newMinIdxs[0];
			this.minidx1 = newMinIdxs[1];
			this.numdim = newNumDim;
			// A 2D result drops MultiIndex and recomputes the vector flag from the two remaining
			// sizes.
			if (newNumDim == 2)
			{
				this.MultiIndex = null;
				this.isVector = newSizes[0] == 1 || newSizes[1] == 1;
			}
			else
			{
				// A new MultiDimIndex receives the new arrays, so the object that the source still
				// references after CopyShallow is not modified.
				MultiDimIndex thisMidx = new MultiDimIndex(MultiIndex);
				MultiIndex = thisMidx;
				thisMidx.sizes = newSizes;
				this.MultiIndex.strides = newStrides;
				this.MultiIndex.steps = newSteps;
				this.MultiIndex.minidxs = newMinIdxs;
			}
		}

		/// <summary>
		/// Unlike SameSize, this treats two vectors as equal when their lengths match, whatever
		/// their orientation. A 1×5 row and a 5×1 column give true here; for N-D layouts it
		/// compares MultiIndex.sizes entry by entry.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsSameSize(ArrayStorage3 otherArray)
		{
			int i = 0;
			int otherNumDim = otherArray.NumDim;
			if (this.isVector && otherArray.isVector)
			{
				long lothLen = otherArray.len;
				long lLen = this.len;
				bool flag = (lothLen == lLen);
				return flag;
			}
			int thisNumDim = this.numdim;
			// If both sides have at most two dimensions, the paired size fields describe them
			// fully and MultiIndex is not needed.
			if (thisNumDim <= 2 && otherNumDim <= 2)
			{
				int otherSize0 = otherArray.size0;
				int otherSize1 = otherArray.size1;
				int lsizedim0 = this.sizedim0;
				int lsizedim1 = this.sizedim1;
				bool flag = (otherSize0 == lsizedim0 && otherSize1 == lsizedim1);
				return flag;
			}
			if (thisNumDim != otherNumDim)
			{
				return false;
			}
			int count = thisNumDim;
			if (0 < count)
			{
				int[] sizes = otherArray.MultiIndex.sizes;
				int[] thisSizes = this.MultiIndex.sizes;
				do
				{
					if (thisSizes[i] != sizes[i])
					{
						return false;
					}
					i++;
				} while (i < count);
			}

			return true;
		}

		internal int GetNumDim()
		{
			return this.numdim;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal bool IsZeroSize()
		{
			return this.hasZeroSize;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal bool IsVector()
		{
			return this.isVector;
		}

		/// <summary>
		/// Counts dimensions while ignoring trailing size-1 ones, never going below 2. Sizes
		/// {2,3,1,1} give 2 and {2,1,4} give 3. When numdim is 2 the loop does not run and
		/// MultiIndex is never read.
		/// </summary>
		internal int GetNumDimTrim()
		{
			int thisNumDim = this.numdim;
			int val = thisNumDim;
			for (int i = thisNumDim - 1; i >= 2; i--)
			{
				int[] sizes = this.MultiIndex.sizes;
				if (sizes[i] != 1)
				{
					return val;
				}
				val--;
			}
			return val;
		}

		internal void CheckZeroSize()
		{
			if (this.hasZeroSize)
			{
				throw new ArgumentException(ArrayExceptStrings.zeroSize);
			}
		}

		internal void CheckDim()
		{
			if (this.numdim > 2)
			{
				throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
			}
		}

		/// <summary>
		/// Builds a 1×size row vector with unit strides, unit steps and zero offset. The vector
		/// flag is set even when size is 0, in which case hasZeroSize is also set; a negative size
		/// throws before any field changes.
		/// </summary>
		protected long SizeInit1D(int size)
		{
			long len;
			long dsize;

			//negative dim
			if (size < 0)
			{
				throw new ArgumentException(ArrayExceptStrings.negIndex);
			}
			//this is a 1d array by construction
			this.isVector = true;
			//if dim == 0 => 0 element array
			if (size == 0)
			{
				this.hasZeroSize = true;
			}
			dsize = size;
			len = dsize;
			if (len > Int32.MaxValue)
			{
				throw new ArgumentException(ArrayExceptStrings.createArrayFail);
			}
			//set sizes
			this.sizedim0 = 1;
			this.sizedim1 = size;
			this.numdim = 2;
			//set length
			this.len = dsize;
			//and the strides
			this.stride0 =  1;
			this.stride1 = 1;
			//and minidxs
			this.minidx1 = 0;
			this.minidx0 = 0;
			//and steps
			this.step1 = 1;
			this.step0 = 1;
			//and offset
			this.offset = 0;
			return len;
		}

		/// <summary>
		/// Sets up a row-major layout: stride0 equals size1, so element (r,c) sits at r*size1+c. In
		/// a 3×4 array, (2,1) is at 2*4+1 = 9. A negative size throws in the else branch.
		/// </summary>
		protected long SizeInit2D(int size0, int size1) 
		{
			long lenAsLong2D;
			int lsize0 = size0;
			int lsize1 = size1;
			//params nonneg
			if (lsize0 >= 0 && lsize1 >= 0)
			{
					//2 dims, compute num elts  
				//If either sizedim is 0, then the array is 0-dim 
				if (lsize0 == 0 || lsize1 == 0)
				{
						//0 size array
					this.hasZeroSize = true;
				}

				// The cast makes the multiplication run in long, so 50000×50000 gives 2.5e9 and
				// fails the check below instead of wrapping to a wrong int.
				long lLen2D = lsize0 * (long)lsize1;
				//length must fit in an int (this is important because len is type long and Length returns an int)
				if (lLen2D > Int32.MaxValue)
				{
					throw new ArgumentException(ArrayExceptStrings.createArrayFail);
				}
				//set the size
				this.sizedim0 = lsize0;
				this.sizedim1 = lsize1;
				this.len = lLen2D;
				lenAsLong2D = lLen2D;
				this.numdim = 2;
				//test for vector
				this.isVector = lsize0 == 1 || lsize1 == 1;
				//compute the stride
				this.stride0 = lsize1;
				this.stride1 = 1;
				//and the base
				this.minidx1 = 0;
				this.minidx0 = 0;
				//and steps
				this.step1 = 1;
				this.step0 = 1;
				//and offset
				this.offset = 0;
				// and mdidx isnt constructed (always null for 2d arrays;)
				return lenAsLong2D;
			}
			else //negative!
			{
				throw new ArgumentException(ArrayExceptStrings.negIndex);
			}

		}

		/// <summary>
		/// The index count must equal numdim, and each index must lie in [0, size). Sizes are read
		/// from MultiIndex, so this only serves N-D layouts.
		/// </summary>
		protected void CheckIndices(IList<int> indices)
		{
			int numDim = this.numdim;
			if (indices.Count != numDim)
			{
				throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
			}
			for (int i = 0; i < numDim; i++)
			{
				int[] sizes = this.MultiIndex.sizes;
				if (indices[i] < 0 || indices[i] >= sizes[i])
				{
					throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
				}
			}
		}

		protected void CheckVector()
		{
			if (!this.isVector)
			{
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			}
		}

		protected void Check2D()
		{
			if (this.numdim != 2)
			{
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly2D);
			}
		}

		/// <summary>
		/// Rejects empty arrays and negative starts. Ends are compared with &gt;, so a lastRow
		/// equal to sizedim0 passes, and first is not compared with last.
		/// </summary>
		protected void CheckUpdateIndices(int firstRow, int lastRow, int firstCol, int lastCol)
		{
			int size0 = this.sizedim0;
			if (size0 == 0 || this.sizedim1 == 0)
			{
				throw new ArgumentException(ArrayExceptStrings.zeroSize);
			}
			if (firstRow < 0 || firstCol < 0)
			{
				throw new ArgumentException(ArrayExceptStrings.startNeg);
			}
			if (lastRow > size0)
			{
				throw new ArgumentException(ArrayExceptStrings.tooSmallRows);
			}
			if (lastCol > this.sizedim1)
			{
				throw new ArgumentException(ArrayExceptStrings.tooSmallCols);
			}
		}

		/// <summary>
		/// Swaps each pair of per-dimension fields into the target, so target element (r,c) maps to
		/// the same storage position as source (c,r), and no data moves. A 3×4 layout with strides
		/// 4,1 becomes 4×3 with strides 1,4: target (1,2) gives 1+2*4 = 9, the same as source (2,1)
		/// at 2*4+1 = 9. Only 2D layouts are accepted, and MultiIndex is left untouched.
		/// </summary>
		protected void Transpose(ArrayStorage3 transposedArray)
		{
			if (this.numdim > 2)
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

		/// <summary>
		/// Copies every layout field, including the MultiIndex reference, so both instances then
		/// share one MultiDimIndex object.
		/// </summary>
		protected void CopyShallow(ArrayStorage3 copiedArray)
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
			copiedArray.MultiIndex = this.MultiIndex;
		}

		/// <summary>
		/// Copies Length elements, read by linear index through Get, into arrayCopy starting at
		/// startIndex. Array.SetValue lets the target be any element type the values can be stored
		/// into; non-vectors throw.
		/// </summary>
		protected unsafe void CopyTo(System.Array arrayCopy, int startIndex, object* memPtr) 
		{
			if (isVector)
			{
				for (int j = 0, lLen = Length; j < lLen; j++)
				{
					arrayCopy.SetValue(Get(j, memPtr), j + startIndex);
				}
			}
			else
			{
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			}
		}

		/// <summary>
		/// Same copy as above, but storing directly into an object array.
		/// </summary>
		protected unsafe void CopyTo(object[] arrayCopy, int startIndex, object* memPtr) 
		{
			if (this.isVector)
			{
				for (int j = 0, lLen = this.Length; j < lLen; j++)
				{
					arrayCopy[j + startIndex] = Get(j, memPtr);
				}
			}
			else
			{
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			}
		}

		/// <summary>
		/// Linear position is stride0*r + stride1*c + offset. With strides 20 and 1 and offset 21,
		/// (1,2) gives 20+2+21 = 43.
		/// </summary>
		protected long GetIndex(int index0, int index1)
		{
			return this.stride0 *index0 + this.stride1 * index1 + this.offset;
		}

		/// <summary>
		/// Vectors always use Row/Col, whatever the IndexList length. Other layouts require
		/// IndexList.Count to equal numdim and then use Row/Col for 2D or the full list for N-D; a
		/// count mismatch throws.
		/// </summary>
		protected unsafe object GetEntry(IArrayEntry entry, object* memPtr)
		{
			if (this.isVector)
			{
				return this.GetCheck(entry.Row, entry.Col, memPtr);
			}
			int nd = this.numdim;
			if (entry.IndexList.Count == nd)
			{
				if (nd == 2)
				{
					return this.GetCheck(entry.Row, entry.Col, memPtr);
				}
				return this.GetCheck(entry.IndexList, memPtr);
			}
			else
			{
				throw new ArgumentException(ArrayExceptStrings.arrayEntryMismatch);
			}
		}

		/// <summary>
		/// Chooses the indexing form once, from the layout, and then reads every entry with it;
		/// results keep input order, and an empty sequence gives an empty list. Unlike GetEntry, no
		/// IndexList count check is made here.
		/// </summary>
		protected unsafe IList<object> GetEntries(IEnumerable<IArrayEntry> entries, object* memPtr)
		{
			List<object> objList = new List<object>();
			if (this.isVector)
			{
				foreach (IArrayEntry entry in entries)
				{
					object val = this.GetCheck(entry.Row, entry.Col, memPtr);
					objList.Add(val);
				}
			}
			else if (this.numdim == 2)
			{
				foreach (IArrayEntry entry in entries)
				{
					object val = this.GetCheck(entry.Row, entry.Col, memPtr);
					objList.Add(val);
				}
			}
			else
			{
				foreach (IArrayEntry entry in entries)
				{
					object val = this.GetCheck(entry.IndexList, memPtr);
					objList.Add(val);
				}
			}

			return objList;
		}

		/// <summary>
		/// Mirrors GetEntry's dispatch for writes, including the count check for non-vectors.
		/// </summary>
		protected unsafe void SetEntry(IArrayEntry entry, object value, object* memPtr)
		{
			if (this.isVector)
			{
				this.SetCheck(entry.Row, entry.Col, value, memPtr);
			}
			else
			{
				int nd = this.numdim;
				if (entry.IndexList.Count == nd)
				{
					if (nd == 2)
					{
						this.SetCheck(entry.Row, entry.Col, value, memPtr);
						return;
					}
					this.SetCheck(entry.IndexList, value, memPtr);
					return;
				}
				else
				{
					throw new ArgumentException(ArrayExceptStrings.arrayEntryMismatch);
				}
			}
		}

		/// <summary>
		/// Writes the same value at every listed entry, with the indexing form chosen once from the
		/// layout.
		/// </summary>
		protected unsafe void SetEntries(IEnumerable<IArrayEntry> entries, object value, object* memPtr)
		{
			if (this.isVector)
			{
				foreach (IArrayEntry entry in entries)
				{
					this.SetCheck(entry.Row, entry.Col, value, memPtr);
				}
			}
			else if (this.numdim == 2)
			{
				foreach (IArrayEntry entry in entries)
				{
					this.SetCheck(entry.Row, entry.Col, value, memPtr);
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

		/// <summary>
		/// Aligns the two size lists from their last entries. Each copy size must equal this
		/// array's size there or be 1, and any extra leading copy sizes must be 1. The result
		/// always equals this array's sizes. Example: this {4,3,5} with copy {3,1} passes and gives
		/// {4,3,5}; copy {2,4,3,5} throws because its leftover leading 2 is not 1.
		/// </summary>
		protected int[] GetBroadcastSizeForSlicing(ArrayStorage3 copyArray, int[] copySizes, int[] thisSizes)
		{
			int thisIndex;
			int copyArrayIndex;
			int newIndex;
			int thisNumDim = this.numdim;
			int[] result = new int[thisNumDim];
			bool thisCanBroadCast = true;
			for (thisIndex = thisSizes.Length - 1, copyArrayIndex = copySizes.Length - 1, newIndex = thisNumDim - 1; thisIndex >= 0 && copyArrayIndex >= 0; thisIndex--, copyArrayIndex--, newIndex--)
			{
				int thisnum = thisSizes[thisIndex];
				int arraynum = copySizes[copyArrayIndex];
				if (thisnum != arraynum && arraynum != 1)
				{
					thisCanBroadCast = false;
					break;
				}
				result[newIndex] = thisnum;
			}
			while (copyArrayIndex >= 0)
			{
				int anum = copySizes[copyArrayIndex];
				copyArrayIndex--;
				if (anum != 1)
				{
					thisCanBroadCast = false;
					break;
				}
			}
			if (!thisCanBroadCast)
			{
				throw new ArgumentException(ArrayExceptStrings.broadcastSize);
			}
			//fill the front with the remaining sizes of this array
			if (thisIndex >= 0)
			{
				int shift = newIndex - thisIndex;
				do
				{
					result[shift + thisIndex] = thisSizes[thisIndex];
					thisIndex--;
				} while (thisIndex >= 0);
			}
			return result;
		}

		/// <summary>
		/// 2D form of the broadcast check: each of the other sizes must equal this array's or be 1,
		/// and the result is always this array's sizes. This 3×4 accepts 1×4 and rejects 2×4.
		/// </summary>
		protected void GetBroadcastSizeForSlicing(int otherSize0, int otherSize1, ref int resultSize0, ref int resultSize1)
		{
			int thisSizeDim0 = this.sizedim0;
			if ((thisSizeDim0 != otherSize0 && otherSize0 != 1) || (this.sizedim1 != otherSize1 && otherSize1 != 1))
			{
				throw new ArgumentException(ArrayExceptStrings.broadcastSize);
			}
			resultSize0 = thisSizeDim0;
			resultSize1 = this.sizedim1;
		}

		/// <summary>
		/// Writes a view of the selected rows and columns into slicedArray. Negative bounds count
		/// from the end (-1 on 5 rows means 4), bounds are inclusive, and the count is
		/// (last-first)/step+1. Rows 1..7 with step 3 give 3 rows: 1, 4 and 7.
		/// </summary>
		protected void GetSlice(ArrayStorage3 slicedArray, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
		{
			int i;
			int j;

			int fr = firstRow;
			if (firstRow < 0)
			{
				fr = this.sizedim0 + firstRow;
			}
			int lr = lastRow;
			if (lastRow < 0)
			{
				lr = this.sizedim0 + lastRow;
			}
			int fc = firstCol;
			if (firstCol < 0)
			{
				fc = this.sizedim1 + firstCol;
			}
			int lc = lastCol;
			if (lastCol < 0)
			{
				lc = this.sizedim1 + lastCol;
			}
			ArrayHelpers.CheckSliceRange(fr, lr, stepRow, this.sizedim0, fc, lc, stepCol, this.sizedim1);
			// Bounds that are equal as given skip the division and give a count of 1.
			if (firstRow == lastRow)
			{
				i = 1;
			}
			else
			{
				i = ((lr - fr) / stepRow) + 1;
			}
			if (firstCol == lastCol)
			{
				j = 1;
			}
			else
			{
				j = ((lc - fc) / stepCol) + 1;
			}
			slicedArray.sizedim0 = i;
			slicedArray.sizedim1 = j;
			slicedArray.len = j * (long)i;
			slicedArray.numdim = numdim;

			if (i == 1 || j == 1)
			{
				slicedArray.isVector = true;
			}
			else if (i == 0 || j == 0)
			{
				slicedArray.numdim = 0;
			}
			// Strides and steps are both multiplied by the slice step, so their ratio stays the
			// unsliced stride through nested slices.
			slicedArray.stride0 = stride0 * stepRow;
			slicedArray.stride1 = stride1 * stepCol;
			slicedArray.step0 = step0 * stepRow;
			slicedArray.step1 = step1 * stepCol;
			slicedArray.minidx0 = step0 * fr + minidx0;
			slicedArray.minidx1 = step1 * fc + minidx1;
			// Rebuilds offset from the unsliced strides and the new minimum indices. Example on a
			// fresh 10×10 array, rows 2..8 step 2 and cols 1..5: stride0 20, minidx0 2, minidx1 1,
			// offset 10*2+1*1 = 21. Sliced (1,2) then gives 20+2+21 = 43, which is unsliced (4,3).
			slicedArray.offset = (stride0 / step0) * slicedArray.minidx0 + (stride1 / step1) * slicedArray.minidx1;
		}

		/// <summary>
		/// Unit steps in both dimensions.
		/// </summary>
		internal void GetSlice(ArrayStorage3 slicedArray, int firstRow, int lastRow, int firstCol, int lastCol)
		{
			this.GetSlice(slicedArray, firstRow, lastRow, 1, firstCol, lastCol, 1);
		}

		/// <summary>
		/// Slices a vector by linear index, with negative bounds counted from len. Orientation is
		/// kept: a row vector (sizedim0 == 1) is sliced along dimension 1, anything else along
		/// dimension 0. On a fresh length-10 row vector, -3..-1 becomes 7..9, giving newLen 3,
		/// minidx1 7 and offset 7.
		/// </summary>
		protected void GetSlice(ArrayStorage3 slicedArray, int firstIndex, int lastIndex, int step)
		{
			int fi = firstIndex;
			long lLen = this.len;
			if (firstIndex < 0)
			{
				fi = (int)lLen + firstIndex;
			}
			int li = lastIndex;
			if (lastIndex < 0)
			{
				li = (int)lLen + lastIndex;
			}
			ArrayHelpers.CheckSliceRange(fi, li, step, lLen);
			int newLen;
			if (firstIndex != lastIndex)
			{
				newLen = ((li - fi) / step) + 1;
			}
			else
			{
				newLen = 1;
			}
			slicedArray.len = newLen;
			slicedArray.numdim = numdim;
			slicedArray.isVector = true;
			if (this.sizedim0 == 1)
			{
				//row vector
				slicedArray.sizedim0 = 1;
				slicedArray.sizedim1 = newLen;
				slicedArray.stride0 = stride0;
				slicedArray.stride1 = stride1 * step;
				slicedArray.step0 = step0;
				slicedArray.step1 = step1 * step;
				slicedArray.minidx0 = minidx0;
				slicedArray.minidx1 = step1 * fi + minidx1;
				slicedArray.offset = (stride0 / step0) * slicedArray.minidx0 + (stride1 / step1) * slicedArray.minidx1;
			}
			else
			{
				slicedArray.sizedim0 = newLen;
				slicedArray.sizedim1 = 1;
				slicedArray.stride0 = stride0 * step;
				slicedArray.stride1 = stride1;
				slicedArray.step0 = step0 * step;
				slicedArray.step1 = step1;
				slicedArray.minidx0 = step0 * fi + minidx0;
				slicedArray.minidx1 = minidx1;
				slicedArray.offset = (stride0 / step0) * slicedArray.minidx0 + (stride1 / step1) * minidx1;
			}
		}

		/// <summary>
		/// Unit step.
		/// </summary>
		protected void GetSlice(ArrayStorage3 slicedArray, int firstIndex, int lastIndex)
		{
			this.GetSlice(slicedArray, firstIndex, lastIndex, 1);
		}

		/// <summary>
		/// Both flags are reset first. A slice carrying an index list sets containsEnumer, and
		/// throws if a shallow slice was asked for; a new-axis slice sets hasNewAxis. Having both
		/// kinds in one list throws.
		/// </summary>
		protected void GetSliceState(IList<ISlice> slices, [MarshalAs(UnmanagedType.U1)] bool shallow, ref bool containsEnumer, ref bool hasNewAxis)
		{
			containsEnumer = false;
			hasNewAxis = false;
			for (int j = 0; j < slices.Count; j++)
			{
				ISlice objectobj = slices[j];
				if (objectobj.Indices != null)
				{
					if (shallow)
						throw new ArgumentException(
							"Cannot create a shallow slice if specifying a list of indices: call " + "GetSliceDeep instead.");
					containsEnumer = true;
				}
				else if (objectobj.IsNewAxis)
				{
					hasNewAxis = true;
				}
			}
			if (hasNewAxis && containsEnumer)
			{
				throw new ArgumentException("Cannot specify a list of indices and a new axis.");
			}

		}

		/// <summary>
		/// Separates new-axis markers from real slices and records their positions. The real slices
		/// must number exactly numdim; the sliced layout is then rebuilt with size-1 dimensions at
		/// the recorded positions. Example: a 3×4 array sliced whole with a new axis at position 1
		/// gives sizes {3,1,4}.
		/// </summary>
		protected void GetSliceNewAxis(ArrayStorage3 slicedArray, IList<ISlice> slices)
		{
			ArrayStorage3 clonedArray;
			int i, k, j;
			List<int> newAxis = new List<int>();
			IList<ISlice> lSlices = new List<ISlice>();
			//first filter out new axis and save to new slices list
			//save the newAxis list indices as this will be the indices of the added ones
			for (j = 0; j < slices.Count; j++)
			{
				ISlice slice = slices[j];
				if (slice.IsNewAxis)
				{
					newAxis.Add(j);
				}
				else
				{
					lSlices.Add(slice);
				}
			}

			if (lSlices.Count != this.numdim)
			{
				throw new ArgumentException("Invalid number of slice objects.");
			}
			//Do the slice and save the slicedArray
			clonedArray = new ArrayStorage3();
			GetSlice(clonedArray, lSlices);
			int newdim = newAxis.Count + clonedArray.numdim;
			//now use newAxis to insert in new sizes
			if (newdim > 2)
			{
				slicedArray.numdim = newdim;
				//new vectors to assign to mdidx (need subarrays);
				int[] newSizes = new int[newdim];
				long[] newStrides = new long[newdim];
				int[] newSteps = new int[newdim];
				int[] newMinIdxs = new int[newdim];
				int[] tSizes;
				long[] tStrides;
				int[] tSteps, tMinIdxs;
				// Gathers the sliced layout as arrays so that both 2D and N-D results can be
				// merged the same way.
				if (clonedArray.numdim == 2)
				{
					//2 dim
					tSizes = new int[] { clonedArray.sizedim0, clonedArray.sizedim1 };
					tStrides = new long[] { clonedArray.stride0, clonedArray.stride1 };
					tSteps = new int[] { clonedArray.step0, clonedArray.step1 };
					tMinIdxs = new int[] { clonedArray.minidx0, clonedArray.minidx1 };
				}
				else
				{
					//gt 2 dim
					MultiDimIndex indices = clonedArray.MultiIndex;
					tSizes = indices.sizes;
					tStrides = indices.strides;
					tSteps = indices.steps;
					tMinIdxs = indices.minidxs;
				}
				//next si the index we want the new dimension to go in
				int nextNew = newAxis[0];
				//k is the index into the sliced sub arrays
				k = 0;
				int whichNewAxis = 1;
				int numNewAxes = newAxis.Count-1;
				//these should all be same length
				for (i = 0; i < newdim; i++)
				{
					// Inserted axes get size 1, stride 1, step 1 and minidx 0; they add no
					// elements, so len and offset are copied unchanged below.
					if (i == nextNew)
					{
						newSizes[i] = 1;
						newStrides[i] = 1;
						newSteps[i] = 1;
						newMinIdxs[i] = 0;
						// After the last recorded position is used, nextNew stays on a position
						// that i has already passed, so the remaining iterations copy sliced
						// dimensions.
						if (whichNewAxis <= numNewAxes)
						{
							nextNew = newAxis[whichNewAxis++];
						}
					}
					else
					{
						newSizes[i] = tSizes[k];
						newStrides[i] = tStrides[k];
						newSteps[i] = tSteps[k];
						newMinIdxs[i] = tMinIdxs[k];
						k++;
					}
				}
				slicedArray.MultiIndex = new MultiDimIndex(newSizes, newStrides, newSteps, newMinIdxs, false);
				slicedArray.len = clonedArray.len;
				slicedArray.offset = clonedArray.offset;
				slicedArray.sizedim0 = newSizes[0];
				slicedArray.sizedim1 = newSizes[1];
				slicedArray.stride0 = newStrides[0];
				slicedArray.stride1 = newStrides[1];
				slicedArray.step0 = newSteps[0];
				slicedArray.step1 = newSteps[1];
				slicedArray.minidx0 = newMinIdxs[0];
				slicedArray.minidx1 = newMinIdxs[1];
			}
			else
			{
				//tranposed - adding a dimension that doesnt matter
				//but result is same as transpose
				if (newAxis[0] == 0)
				{
					clonedArray.Transpose(slicedArray);
				}
				else //just copy shallow
				{
					clonedArray.CopyShallow(slicedArray);
				}
				slicedArray.numdim = newdim;
				slicedArray.isVector = true;
			}
		}

		/// <summary>
		/// Starts the recursive enumeration at dimension 0 with the first index of the first list,
		/// using a scratch index array of numdim entries. indices[0] must therefore hold at least
		/// one value.
		/// </summary>
		protected unsafe void FillArray(List<IList<int>> indices, long[] strides, object* srcMemPtr, object* destMemPtr)
		{
			int[] basei = new int[this.numdim];
			this.EnumerateIndex(0, indices[0][0], indices, strides, srcMemPtr, ref destMemPtr, basei);
		}

		/// <summary>
		/// Normalizes bounds as GetSlice does, then requires the source to match the selected rows
		/// and columns exactly, with no broadcasting. Rows 0..4 with step 2 select 3 rows, so the
		/// source must have 3 rows. Each element is read through the source's own layout and
		/// pointer and written through this one's.
		/// </summary>
		protected unsafe void SetSliceFast(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, object* thisMemPtr, ArrayStorage3 arrayToCopy, object* arrayToCopyMemPtr)
		{
			int j, k, rowStart, rowStop, colStart, colStop, numRows, numCols;
			int lSizedim0 = this.sizedim0;
			rowStart = firstRow;
			if (firstRow < 0)
			{
				rowStart = lSizedim0 + firstRow;
			}
			rowStop = lastRow;
			if (lastRow < 0)
			{
				rowStop = lSizedim0 + lastRow;
			}
			int lSizedim1 = this.sizedim1;
			colStart = firstCol;
			if (firstCol < 0)
			{
				colStart = lSizedim1 + firstCol;
			}
			colStop = lastCol;
			if (lastCol < 0)
			{
				colStop = lSizedim1 + lastCol;
			}
			ArrayHelpers.CheckSliceRange(rowStart, rowStop, stepRow, lSizedim0, colStart, colStop, stepCol, lSizedim1);
			numRows = ((rowStop - rowStart) / stepRow) + 1;
			numCols = ((colStop - colStart) / stepCol) + 1;
			if (arrayToCopy.sizedim0 != numRows)
			{
				throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
			}
			if (arrayToCopy.sizedim1 != numCols)
			{
				throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
			}
			//I needed to get base arrays since in this case, they may be different
			int thisRow = rowStart;
			for (j = 0; j < numRows; j++)
			{
				int thisCol = colStart;
				for (k = 0; k < numCols; k++)
				{
					Set(thisRow, thisCol, arrayToCopy.Get(j, k, arrayToCopyMemPtr), thisMemPtr);
					thisCol += stepCol;
				}
				thisRow += stepRow;
			}
		}

		/// <summary>
		/// Vector form: bounds count from len, and the source's len must equal the selected count.
		/// The source's orientation does not matter, since it is read by linear index.
		/// </summary>
		protected unsafe void SetSliceFast(int first, int last, int step, object* thisMemPtr, ArrayStorage3 arrayToCopy, object* arrayToCopyMemPtr)
		{
			int i, start, count, stop;
			long lLen = this.len;
			start = first;
			if (first < 0)
			{
				start = (int)lLen + first;
			}
			stop = last;
			if (last < 0)
			{
				stop = (int)lLen + last;
			}
			ArrayHelpers.CheckSliceRange(start, stop, step, lLen);
			count = ((stop - start) / step) + 1;
			if (arrayToCopy.len != count)
			{
				throw new ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
			}
			int thisRow = start;
			for (i = 0; i < count; i++)
			{
				Set(thisRow, arrayToCopy.Get(i, arrayToCopyMemPtr), thisMemPtr);
				thisRow += step;
			}
		}

		/// <summary>
		/// Like the vector fast path, but the source is read through its IArray&lt;object&gt;
		/// indexer and its NumElements is compared with the count.
		/// </summary>
		protected unsafe void SetSliceSlow(int first, int last, int step, object* thisMemPtr, IArray<object> arrayToCopy)
		{
			int i, start, count, stop;
			long lLen = this.len;
			start = first;
			if (first < 0)
			{
				start = (int)lLen + first;
			}
			stop = last;
			if (last < 0)
			{
				stop = (int)lLen + last;
			}
			ArrayHelpers.CheckSliceRange(start, stop, step, lLen);
			count = ((stop - start) / step) + 1;
			if (arrayToCopy.NumElements != count)
			{
				throw new ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
			}
			int thisRow = start;
			for (i = 0; i < count; i++)
			{
				Set(thisRow, arrayToCopy[i], thisMemPtr);
				thisRow += step;
			}
		}

		/// <summary>
		/// 2D form that reads the source through its [row, col] indexer. The range check runs
		/// before the size comparison, so bad bounds throw first.
		/// </summary>
		protected unsafe void SetSliceSlow(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, object* thisMemPtr, IArray<object> arrayToCopy)
		{
			int j, k, rowStart, rowStop, colStart, colStop, numRows, numCols;
			int lSizedim0 = this.sizedim0;
			rowStart = firstRow;
			if (firstRow < 0)
			{
				rowStart = lSizedim0 + firstRow;
			}
			rowStop = lastRow;
			if (lastRow < 0)
			{
				rowStop = lSizedim0 + lastRow;
			}
			int lSizedim1 = this.sizedim1;
			colStart = firstCol;
			if (firstCol < 0)
			{
				colStart = lSizedim1 + firstCol;
			}
			colStop = lastCol;
			if (lastCol < 0)
			{
				colStop = lSizedim1 + lastCol;
			}
			ArrayHelpers.CheckSliceRange(rowStart, rowStop, stepRow, lSizedim0, colStart, colStop, stepCol, lSizedim1);
			numRows = ((rowStop - rowStart) / stepRow) + 1;
			numCols = ((colStop - colStart) / stepCol) + 1;
			if (arrayToCopy.size0 == numRows && arrayToCopy.size1 == numCols)
			{
				int thisRow = rowStart;
				for (j = 0; j < numRows; j++)
				{
					int thisCol = colStart;
					for (k = 0; k < numCols; k++)
					{
						Set(thisRow, thisCol, arrayToCopy[j, k], thisMemPtr);
						thisCol += stepCol;
					}
					thisRow += stepRow;
				}
			}
			else
			{
				throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
			}
		}

		/// <summary>
		/// Writes one value into every selected position. The loops count down, but thisRow and
		/// thisCol still move forward from the start bounds; on 4 rows, rows 0..-1 cover 0..3.
		/// </summary>
		protected unsafe void SetSliceValue(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol, object* thisMemPtr, object value)
		{
			int lSizedim0 = this.sizedim0;
			int rowStart = firstRow;
			if (firstRow < 0)
			{
				rowStart = lSizedim0 + firstRow;
			}
			int rowStop = lastRow;
			if (lastRow < 0)
			{
				rowStop = lSizedim0 + lastRow;
			}
			int lSizedim1 = this.sizedim1;
			int colStart = firstCol;
			if (firstCol < 0)
			{
				colStart = lSizedim1 + firstCol;
			}
			int colStop = lastCol;
			if (lastCol < 0)
			{
				colStop = lSizedim1 + lastCol;
			}
			ArrayHelpers.CheckSliceRange(rowStart, rowStop, stepRow, this.sizedim0, colStart, colStop, stepCol, this.sizedim1);
			int numRows = ((rowStop - rowStart) / stepRow) + 1;
			int numCols = ((colStop - colStart) / stepCol) + 1;
			int thisRow = rowStart;
			int i;
			for (i = numRows; i > 0; i--)
			{
				int thisCol = colStart;
				for (int j = numCols; j > 0; j--)
				{
					Set(thisRow, thisCol, value, thisMemPtr);
					thisCol += stepCol;
				}
				thisRow += stepRow;
			}
		}

		/// <summary>
		/// Starts the recursive fill at dimension 0 from the first index list, with a scratch index
		/// array of numdim entries.
		/// </summary>
		protected unsafe void FillSliceWithValue(List<IList<int>> indices, long[] strides, object value, object* destMemPtr)
		{
			int[] basei = new int[this.numdim];
			this.EnumerateToSetValue(0, indices[0][0], indices, strides, value, destMemPtr, basei);
		}

		/// <summary>
		/// Allocates two scratch index arrays of numdim entries and starts the recursive copy from
		/// an IArray&lt;object&gt; source.
		/// </summary>
		protected unsafe void FillSliceFromArray(List<IList<int>> indices, long[] strides, IArray<object> arrayToCopy, object* destMemPtr)
		{
			int[] basei, index2;
			int i;

			index2 = new int[i = this.numdim];
			basei = new int[i];
			this.EnumerateToSetSlice(0, indices[0][0], indices, strides, arrayToCopy, destMemPtr, index2, basei);
		}

		/// <summary>
		/// Same as the overload above, but the source is an ArrayStorage3 read through its own
		/// memory pointer.
		/// </summary>
		protected unsafe void FillSliceFromArray(List<IList<int>> indices, long[] strides, ArrayStorage3 arrayToCopy, object* arrMemPtr, object* destMemPtr)
		{
			int[] basei, index2;
			int i;

			index2 = new int[i = this.numdim];
			basei = new int[i];
			this.EnumerateToSetSlice(0, indices[0][0], indices, strides, arrayToCopy, arrMemPtr, destMemPtr, index2, basei);
		}

		/// <summary>
		/// The smaller of the two sizes, which is the main-diagonal length; a 3×5 array gives 3.
		/// </summary>
		protected int MinDim()
		{
			int min;
			int sizedim0 = this.sizedim0;
			int sizedim1 = this.sizedim1;
			if (sizedim0 >= sizedim1)
			{
				min = sizedim1;
			}
			else
			{
				min = sizedim0;
			}
			return min;
		}

		/// <summary>
		/// Checks the isVector argument, which describes the input, not this array, and requires
		/// diagonalLength to equal mindim. It throws for N-D layouts of this array.
		/// </summary>
		protected void CheckDiagonal(int mindim, [MarshalAs(UnmanagedType.U1)] bool isVector, long diagonalLength)
		{
			if (this.numdim > 2)
			{
				throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
			}
			if (!isVector)
			{
				throw new ArgumentException(ArrayExceptStrings.inputArray1D);
			}
			if (diagonalLength != mindim)
			{
				throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);
			}
		}

		/// <summary>
		/// Tries the element types in a fixed order (int, float, double, bool, Complex, object) and
		/// stops at the first SetFromTypedArray call that returns true. It returns false if none
		/// did.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected unsafe bool SetFromArray(object* thisMemPtr, IArrayBase inputArray, IList<int> sizes)
		{
			bool succeeded;
			succeeded = SetFromTypedArray<int>(thisMemPtr, inputArray, sizes);
			if (!succeeded)
			{
				succeeded = SetFromTypedArray<float>(thisMemPtr, inputArray, sizes);
			}
			if (!succeeded)
			{
				succeeded = SetFromTypedArray<double>(thisMemPtr, inputArray, sizes);
			}
			if (!succeeded)
			{
				succeeded = SetFromTypedArray<bool>(thisMemPtr, inputArray, sizes);
			}
			if (!succeeded)
			{
				succeeded = SetFromTypedArray<System.Numerics.Complex>(thisMemPtr, inputArray, sizes);
			}
			if (!succeeded)
			{
				succeeded = SetFromTypedArray<object>(thisMemPtr, inputArray, sizes);
			}
			return succeeded;
		}

		/// <summary>
		/// An IArray&lt;object&gt; input is copied directly and always reports success. Other
		/// inputs try the same type order as the N-D overload, each attempt running only if the
		/// previous one failed.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected unsafe bool SetFromArray(object* thisMemPtr, IArrayBase inputArray, int numRows, int numCols)
		{
			bool lret;
			IArray<object> objectArray = inputArray as IArray<object>;
			if (null != objectArray)
			{
				//special case when same type also can be N-D
				SetArrayValsSameType(thisMemPtr, objectArray, numRows, numCols);
				return true;
			}
			//general case - cast from any types
			lret = SetFromTypedArray<int>(thisMemPtr, inputArray, numRows, numCols);
			if (!lret)
			{
				lret = SetFromTypedArray<float>(thisMemPtr, inputArray, numRows, numCols);
				if (!lret)
				{
					lret = SetFromTypedArray<double>(thisMemPtr, inputArray, numRows, numCols);
					if (!lret)
					{
						lret = SetFromTypedArray<bool>(thisMemPtr, inputArray, numRows, numCols);
						if (!lret)
						{
							lret = SetFromTypedArray<System.Numerics.Complex>(thisMemPtr, inputArray, numRows, numCols);
							if (!lret)
							{
								lret = SetFromTypedArray<object>(thisMemPtr, inputArray, numRows, numCols);
							}
						}
					}
				}
			}
			return lret;
		}

		/// <summary>
		/// A null slice means the whole vector: 0 to len-1 with step 1, an inclusive stop as the
		/// slice methods expect. The results are written through the pointers.
		/// </summary>
		private unsafe void GetStartStopStepFromSlice(ISlice slice, int* start, int* stop, int* step)
		{
			int lLen = (int)this.len;
			if (slice != null)
			{
				*start = slice.Start(lLen);
				*stop = slice.Stop(lLen);
				*step = slice.Step();
			}
			else
			{
				*start = 0;
				*stop = lLen - 1;
				*step = 1;
			}
		}

		/// <summary>
		/// Resolves each dimension on its own: a null row or column slice covers that whole
		/// dimension, and a non-null one is evaluated against that dimension's size.
		/// </summary>
		private unsafe void GetStartStopStepFromSlice(ISlice rowSlice, ISlice colSlice, int* rowStart, int* rowStop, int* rowStep, int* colStart, int* colStop, int* colStep)
		{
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
	}
}
