/*
 * Keeps an array of any rank whose elements are objects, in an ObjectBuffer, and leaves shape,
 * index and stride arithmetic to ArrayStorage3. Each constructor sizes the storage through Init,
 * which allocates the buffer, and then copies the input into it through a pinned pointer. Slices,
 * transposes and shallow copies come from NewView, which shares the buffer; the storage's methods
 * then give the new array its shape. Every element operation pins the buffer in a fixed block for
 * that one call and passes the pointer to the storage's Get and Set helpers. Operations that would
 * change the element count throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Numerics.Array
{
	/// <summary>
	/// What MultiDimEnumerator asks of the array it walks. It names the implementation's own
	/// MultiDimIndex, so it is declared here and not in MatrixInterf.
	/// </summary>
	internal interface IArrayOps<T>
	{
		/// <summary>
		/// The implementation below builds the enumerator from the index's sizes and element count.
		/// </summary>
		MultiDimIndexEnumerator MultiDimIndexEnumerator(MultiDimIndex md);
	}

	/// <summary>
	/// The dense array of objects (the front end's ObjArray): ArrayStorage3 over an ObjectBuffer.
	/// Slices, transposes and shallow copies share the buffer; CopyDeep and the Deep forms do not.
	/// </summary>
	[Serializable]
	internal class DenseMatrix2 : ArrayStorage3, IArray<object>, IArrayEnumerable<object>, IArrayAccessor<object>, IArrayOps<object>
	{
		/// <summary>
		/// The element buffer, which other arrays made by NewView can share, so a write through any
		/// of them is seen through all. Deepen replaces it with a new buffer; it is never resized
		/// here.
		/// </summary>
		internal ObjectBuffer shomem;

		/// <summary>
		/// Read again on each access and pinned in a fixed block that lasts one operation, so no
		/// pointer into the buffer outlives a call.
		/// </summary>
		private object[] Memory
		{
			get { return this.shomem.Memory(); }
		}

		#region constructors

		/// <summary>
		/// Leaves shomem unset. NewView assigns it at once, and a slicing or copy method then sets
		/// the shape.
		/// </summary>
		private DenseMatrix2()
		{
		}

		public DenseMatrix2(int length)
		{
			this.Init(new int[] { length });
		}

		public DenseMatrix2(int size0, int size1)
		{
			this.Init(new int[] { size0, size1 });
		}

		public DenseMatrix2(IList<int> sizes)
		{
			this.Init(sizes);
		}

		/// <summary>
		/// Converts an array of any element type; the values are boxed.
		/// </summary>
		public DenseMatrix2(IArrayBase input)
		{
			this.CreateFromArray(input);
		}

		public DenseMatrix2(IArray<object> input)
		{
			this.CreateFromArray(input);
		}

		public DenseMatrix2(object[] input)
		{
			this.CreateFromList(input);
		}

		public DenseMatrix2(IEnumerable<object> input)
		{
			// A list is used as it is. Any other sequence is enumerated once into a List, so its
			// Count is known before the buffer is sized.
			this.CreateFromList(input as IList<object> ?? new List<object>(input));
		}

		/// <summary>
		/// From nested lists (Python lists of lists), .NET arrays of any rank, or another array.
		/// </summary>
		public DenseMatrix2(IEnumerable input)
		{
			this.CreateFromIEnumerable(input);
		}

		/// <summary>
		/// The base restores the shape, and the buffer is read back under the same key that
		/// GetObjectData writes.
		/// </summary>
		public DenseMatrix2(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			this.shomem = (ObjectBuffer)info.GetValue("shomem", typeof(ObjectBuffer));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("shomem", this.shomem, typeof(ObjectBuffer));
		}

		/// <summary>
		/// Chooses the sizing routine by rank (one, two, or more sizes) and allocates the buffer
		/// with the count that routine returns. An empty size list is rejected before anything is
		/// allocated.
		/// </summary>
		private void Init(IList<int> sizes)
		{
			long count;
			if (sizes.Count == 1)
			{
				count = this.SizeInit1D(sizes[0]);
			}
			else if (sizes.Count == 2)
			{
				count = this.SizeInit2D(sizes[0], sizes[1]);
			}
			else if (sizes.Count > 2)
			{
				count = this.SizeInitND(sizes);
			}
			else
			{
				throw new ArgumentException(ArrayExceptStrings.invalidSize);
			}
			this.shomem = new ObjectBuffer((int)count);
		}

		/// <summary>
		/// Takes the input's shape first, so Init sets hasZeroSize. An empty shape returns before
		/// anything is pinned or copied.
		/// </summary>
		private unsafe void CreateFromArray(IArrayBase inputArray)
		{
			int[] sizes = inputArray.Size;
			this.Init(sizes);
			if (this.hasZeroSize)
			{
				return;
			}
			bool approved;
			fixed (object* p = this.Memory)
			{
				// 2-D inputs are copied by row and column, other ranks through the size list.
				approved = inputArray.NumDim == 2 ? this.SetFromArray(p, inputArray, sizes[0], sizes[1]) : this.SetFromArray(p, inputArray, sizes);
			}
			// SetFromArray reports false when it cannot copy the input's element type, and that is
			// turned into an ArgumentException.
			if (!approved)
			{
				throw new ArgumentException(ArrayExceptStrings.notImplementedType);
			}
		}

		/// <summary>
		/// Always gives a 1-D array with one element per list entry, in list order. An empty list
		/// gives length 0, and the loop does not run.
		/// </summary>
		private unsafe void CreateFromList(IList<object> values)
		{
			this.Init(new int[] { values.Count });
			fixed (object* p = this.Memory)
			{
				for (int i = 0; i < values.Count; i++)
				{
					this.Set(i, values[i], p);
				}
			}
		}

		private unsafe void CreateFromIEnumerable(IEnumerable enumer)
		{
			// Arrays of this library keep their shape by going through CreateFromArray instead of
			// being flattened.
			IArrayBase arrayBase = enumer as IArrayBase;
			if (arrayBase != null)
			{
				this.CreateFromArray(arrayBase);
				return;
			}
			// Nested lists (the first elements give the dimensions, every list at one depth must
			// have the same length, and whatever is not a list at the last depth is an element) or
			// a .NET array of any rank.
			List<int> dims = null;
			// FlattenNested fills dims and returns the elements in flat order. The identity
			// selector stores each element unchanged.
			IList<object> values = Module1.FlattenNested(enumer, ref dims, item => item);
			// A null result means no shape could be taken from the input, so it is rejected before
			// Init is reached.
			if (values == null)
			{
				throw new ArgumentException(ArrayExceptStrings.invalidSize);
			}
			this.Init(dims);
			fixed (object* p = this.Memory)
			{
				for (int i = 0; i < values.Count; i++)
				{
					this.Set(i, values[i], p);
				}
			}
		}

		#endregion

		#region element access

		/// <summary>
		/// The checked accessors test the index against the shape before touching memory. The
		/// buffer is pinned only for that one read or write.
		/// </summary>
		public virtual unsafe object this[int index]
		{
			get { fixed (object* p = this.Memory) return this.GetCheck(index, p); }
			set { fixed (object* p = this.Memory) this.SetCheck(index, value, p); }
		}

		public virtual unsafe object this[int index0, int index1]
		{
			get { fixed (object* p = this.Memory) return this.GetCheck(index0, index1, p); }
			set { fixed (object* p = this.Memory) this.SetCheck(index0, index1, value, p); }
		}

		public virtual unsafe object this[IList<int> indices]
		{
			get { fixed (object* p = this.Memory) return this.GetCheck(indices, p); }
			set { fixed (object* p = this.Memory) this.SetCheck(indices, value, p); }
		}

		/// <summary>
		/// Unlike the integer indexers, this one checks for an empty array itself before the entry
		/// is resolved.
		/// </summary>
		public virtual unsafe object this[IArrayEntry entry]
		{
			get
			{
				this.CheckZeroSize();
				fixed (object* p = this.Memory) return this.GetEntry(entry, p);
			}
			set
			{
				this.CheckZeroSize();
				fixed (object* p = this.Memory) this.SetEntry(entry, value, p);
			}
		}

		/// <summary>
		/// Gathers the chosen elements into a new array with a buffer of its own. An empty array
		/// throws before any entry is read.
		/// </summary>
		public virtual unsafe IArray<object> GetEntries(IEnumerable<IArrayEntry> entries)
		{
			if (this.hasZeroSize)
			{
				throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
			}
			fixed (object* p = this.Memory) return new DenseMatrix2(this.GetEntries(entries, p));
		}

		/// <summary>
		/// Writes the same value at every listed entry. An empty array throws before any entry is
		/// read.
		/// </summary>
		public virtual unsafe void SetEntries(object value, IEnumerable<IArrayEntry> entries)
		{
			if (this.hasZeroSize)
			{
				throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
			}
			fixed (object* p = this.Memory) this.SetEntries(entries, value, p);
		}

		#endregion

		#region slices

		/// <summary>
		/// A new array over the same buffer; the storage's slicing methods give it its shape.
		/// </summary>
		private DenseMatrix2 NewView()
		{
			// Only the buffer reference is shared. The new array has no shape until the caller's
			// slicing or copy method sets it.
			DenseMatrix2 ret = new DenseMatrix2();
			ret.shomem = this.shomem;
			return ret;
		}

		public virtual IArray<object> GetSlice(int firstIndex, int lastIndex)
		{
			return this.GetSlice(firstIndex, lastIndex, 1);
		}

		/// <summary>
		/// CheckVector rejects arrays that are not vectors before the view is made. The result
		/// shares the buffer, so writing to it changes this array.
		/// </summary>
		public virtual IArray<object> GetSlice(int firstIndex, int lastIndex, int step)
		{
			this.CheckVector();
			DenseMatrix2 ret = this.NewView();
			this.GetSlice(ret, firstIndex, lastIndex, step);
			return ret;
		}

		public virtual IArray<object> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
		{
			return this.GetSlice(firstRow, lastRow, 1, firstCol, lastCol, 1);
		}

		public virtual IArray<object> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
		{
			// Check2D rejects other ranks before any view is created.
			this.Check2D();
			DenseMatrix2 ret = this.NewView();
			this.GetSlice(ret, firstRow, lastRow, stepRow, firstCol, lastCol, stepCol);
			return ret;
		}

		public virtual IArray<object> GetSlice(IList<ISlice> slices)
		{
			bool containsEnumer = false, hasNewAxis = false;
			// The true flag is passed only here; GetSliceDeep passes false. The call also reports
			// whether any slice adds a new axis, and that case has its own shaping path.
			this.GetSliceState(slices, true, ref containsEnumer, ref hasNewAxis);
			DenseMatrix2 ret = this.NewView();
			if (hasNewAxis)
			{
				this.GetSliceNewAxis(ret, slices);
			}
			else
			{
				this.GetSlice(ret, slices);
			}
			return ret;
		}

		public virtual IArray<object> GetSliceDeep(int firstIndex, int lastIndex)
		{
			// The view is built first and then copied, so the result no longer shares the buffer.
			return this.GetSlice(firstIndex, lastIndex).CopyDeep();
		}

		public virtual IArray<object> GetSliceDeep(int firstIndex, int lastIndex, int step)
		{
			return this.GetSlice(firstIndex, lastIndex, step).CopyDeep();
		}

		public virtual IArray<object> GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
		{
			return this.GetSlice(firstRow, lastRow, firstCol, lastCol).CopyDeep();
		}

		public virtual IArray<object> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
		{
			return this.GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol).CopyDeep();
		}

		/// <summary>
		/// Slices may hold index lists here: the chosen elements are gathered into a new array
		/// with one entry per chosen index in every dimension.
		/// </summary>
		public virtual unsafe IArray<object> GetSliceDeep(IList<ISlice> slices)
		{
			bool containsEnumer = false, hasNewAxis = false;
			// Slices that add an axis are not gathered here; they go through the view and a deep
			// copy.
			this.GetSliceState(slices, false, ref containsEnumer, ref hasNewAxis);
			if (hasNewAxis)
			{
				return this.GetSlice(slices).CopyDeep();
			}
			List<IList<int>> indices = this.GetSliceIndices(slices);
			// Each output size is the count of chosen indices in that dimension. Choosing rows {0,
			// 2} and columns {1, 3, 4} gives a 2 by 3 result.
			int[] sizes = new int[indices.Count];
			for (int d = 0; d < sizes.Length; d++)
			{
				sizes[d] = indices[d].Count;
			}
			DenseMatrix2 ret = new DenseMatrix2(sizes);
			fixed (object* p = this.Memory, q = ret.Memory)
			{
				// FillArray walks the index lists with this array's strides, reading through p and
				// writing into the new buffer through q.
				this.FillArray(indices, this.GetStrides(), p, q);
			}
			return ret;
		}

		/// <summary>
		/// The chosen indices of every dimension (ArrayHelpers.SliceIndexLists).
		/// </summary>
		private List<IList<int>> GetSliceIndices(IList<ISlice> slices)
		{
			return ArrayHelpers.SliceIndexLists(slices, this.Size, this.isVector, this.sizedim0 == 1);
		}

		public virtual unsafe void SetSlice(object value, IList<ISlice> slices)
		{
			// Writes the one value at every position the index lists choose.
			List<IList<int>> indices = this.GetSliceIndices(slices);
			fixed (object* p = this.Memory)
			{
				this.FillSliceWithValue(indices, this.GetStrides(), value, p);
			}
		}

		public virtual unsafe void SetSlice(IArray<object> arrayToCopy, IList<ISlice> slices)
		{
			List<IList<int>> indices = this.GetSliceIndices(slices);
			// The number of selected positions must match the source's element count before
			// anything is written.
			ArrayHelpers.CheckSelectionCount(indices, arrayToCopy.NumElements);
			DenseMatrix2 source = arrayToCopy as DenseMatrix2;
			fixed (object* p = this.Memory)
			{
				// A DenseMatrix2 source is read through its own pinned buffer. Any other source is
				// read through its interface.
				if (source != null)
				{
					fixed (object* q = source.Memory)
					{
						this.FillSliceFromArray(indices, this.GetStrides(), source, q, p);
					}
				}
				else
				{
					this.FillSliceFromArray(indices, this.GetStrides(), arrayToCopy, p);
				}
			}
		}

		public virtual unsafe void SetSlice(object value, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
		{
			// Check2D runs before the buffer is pinned, so a wrong rank throws without writing
			// anything.
			this.Check2D();
			fixed (object* p = this.Memory)
			{
				this.SetSliceValue(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, p, value);
			}
		}

		public virtual unsafe void SetSlice(IArray<object> arrayToCopy, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
		{
			this.Check2D();
			DenseMatrix2 source = arrayToCopy as DenseMatrix2;
			fixed (object* p = this.Memory)
			{
				// The fast path reads the source's buffer directly. Other IArray types go through
				// the slow path, which reads through the interface.
				if (source != null)
				{
					fixed (object* q = source.Memory)
					{
						this.SetSliceFast(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, p, source, q);
					}
				}
				else
				{
					this.SetSliceSlow(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, p, arrayToCopy);
				}
			}
		}

		public virtual void SetSlice(object value, int firstRow, int lastRow, int firstCol, int lastCol)
		{
			this.SetSlice(value, firstRow, lastRow, 1, firstCol, lastCol, 1);
		}

		public virtual void SetSlice(IArray<object> arrayToCopy, int firstRow, int lastRow, int firstCol, int lastCol)
		{
			this.SetSlice(arrayToCopy, firstRow, lastRow, 1, firstCol, lastCol, 1);
		}

		public virtual unsafe void SetSlice(object value, int firstIndex, int lastIndex, int step)
		{
			// CheckVector runs first, so the row-or-column choice below always applies to a
			// vector.
			this.CheckVector();
			fixed (object* p = this.Memory)
			{
				// A row vector is addressed along its columns, any other vector along its rows.
				if (this.sizedim0 == 1)
				{
					// For a 1 by 5 row vector, the range selects columns of row 0.
					this.SetSliceValue(0, 0, 1, firstIndex, lastIndex, step, p, value);
				}
				else
				{
					this.SetSliceValue(firstIndex, lastIndex, step, 0, 0, 1, p, value);
				}
			}
		}

		/// <summary>
		/// Unlike the value overload, this one leaves the choice between row and column to
		/// SetSliceFast and SetSliceSlow.
		/// </summary>
		public virtual unsafe void SetSlice(IArray<object> arrayToCopy, int firstIndex, int lastIndex, int step)
		{
			this.CheckVector();
			DenseMatrix2 source = arrayToCopy as DenseMatrix2;
			fixed (object* p = this.Memory)
			{
				if (source != null)
				{
					fixed (object* q = source.Memory)
					{
						this.SetSliceFast(firstIndex, lastIndex, step, p, source, q);
					}
				}
				else
				{
					this.SetSliceSlow(firstIndex, lastIndex, step, p, arrayToCopy);
				}
			}
		}

		public virtual void SetSlice(object value, int firstIndex, int lastIndex)
		{
			this.SetSlice(value, firstIndex, lastIndex, 1);
		}

		public virtual void SetSlice(IArray<object> arrayToCopy, int firstIndex, int lastIndex)
		{
			this.SetSlice(arrayToCopy, firstIndex, lastIndex, 1);
		}

		#endregion

		#region copies and shapes

		public virtual IArray<object> T
		{
			// The same as Transpose(): a view over the shared buffer, not a copy.
			get { return this.Transpose(); }
		}

		public virtual IArray<object> Transpose()
		{
			// The storage's Transpose sets the view's shape, so writes through the result show up
			// in this array.
			DenseMatrix2 ret = this.NewView();
			this.Transpose(ret);
			return ret;
		}

		public virtual IArray<object> TransposeDeep()
		{
			return this.Transpose().CopyDeep();
		}

		/// <summary>
		/// A compact copy with a buffer of its own; the elements themselves are shared.
		/// </summary>
		public virtual IArray<object> CopyDeep()
		{
			// Goes through CreateFromArray, which reads this array's shape and elements, so a
			// strided view comes out compact.
			return new DenseMatrix2(this);
		}

		public virtual IArray<object> CopyShallow()
		{
			// A second array over the same buffer, with this array's shape copied onto it by the
			// storage.
			DenseMatrix2 ret = this.NewView();
			this.CopyShallow(ret);
			return ret;
		}

		/// <summary>
		/// Gives a view a compact buffer of its own, so it no longer shares memory.
		/// </summary>
		public virtual void Deepen()
		{
			// Both the buffer and the shape must be replaced. This view's offsets and strides do
			// not fit the compact buffer, so the copy's shape is copied back onto this array.
			DenseMatrix2 copy = (DenseMatrix2)this.CopyDeep();
			this.shomem = copy.shomem;
			copy.CopyShallow(this);
		}

		/// <summary>
		/// The elements in "Fortran order": the first index changes fastest.
		/// </summary>
		public virtual IArray<object> ToVector()
		{
			// len is a long, but the vector constructor takes an int, so longer arrays are
			// refused.
			if (this.len > int.MaxValue)
			{
				throw new Exception("Array too long to convert to vector in 32-bit");
			}
			DenseMatrix2 ret = new DenseMatrix2((int)this.len);
			// A 2 by 3 matrix comes out as a00, a10, a01, a11, a02, a12.
			ArrayHelpers.FlattenFortran(this, ret);
			return ret;
		}

		public virtual unsafe IArray<object> Diagonal
		{
			get
			{
				// CheckDim runs before MinDim sizes the result.
				this.CheckDim();
				DenseMatrix2 ret = new DenseMatrix2(this.MinDim());
				fixed (object* p = this.Memory, q = ret.Memory)
				{
					for (int i = 0; i < ret.len; i++)
					{
						// Reads element (i, i) for each i below the result's length and stores it
						// at flat index i.
						ret.Set(i, this.Get(i, i, p), q);
					}
				}
				return ret;
			}
			set
			{
				this.CheckDim();
				int mindim = this.MinDim();
				// The value is checked against MinDim, whether it is a row or column vector, and
				// its element count before any write. It is then read by flat index.
				this.CheckDiagonal(mindim, value.size0 == 1 || value.size1 == 1, value.NumElements);
				fixed (object* p = this.Memory)
				{
					for (int i = 0; i < mindim; i++)
					{
						this.Set(i, i, value[i], p);
					}
				}
			}
		}

		public virtual unsafe object[,] ToSystemArray()
		{
			// CheckDim runs before the sizes are read. Elements are copied one at a time through
			// Get, in row and column order.
			this.CheckDim();
			object[,] ret = new object[this.sizedim0, this.sizedim1];
			fixed (object* p = this.Memory)
			{
				for (int i = 0; i < this.sizedim0; i++)
				{
					for (int j = 0; j < this.sizedim1; j++)
					{
						ret[i, j] = this.Get(i, j, p);
					}
				}
			}
			return ret;
		}

		public virtual unsafe object[] ToFlatSystemArray()
		{
			// Reads flat indices 0 up to Count through Get, in the storage's flat order.
			object[] ret = new object[this.Count];
			fixed (object* p = this.Memory)
			{
				for (int i = 0; i < ret.Length; i++)
				{
					ret[i] = this.Get(i, p);
				}
			}
			return ret;
		}

		public override unsafe string ToString()
		{
			// The buffer stays pinned while CreateFromString builds the text.
			fixed (object* p = this.Memory) return this.CreateString(p);
		}

		#endregion

		#region enumerators

		public virtual IEnumerator<object> GetEnumerator()
		{
			// The enumerator is chosen by shape: vectors use their length, arrays of up to two
			// dimensions use rows and columns, and higher ranks use the multi-index.
			if (this.isVector)
			{
				return new VectorEnumerator(this, this.len);
			}
			if (this.numdim <= 2)
			{
				return new MatrixEnumerator(this, this.sizedim0, this.sizedim1);
			}
			return new MultiDimEnumerator(this, this.MultiIndex);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// Gives internal callers the explicitly implemented interface without a cast.
		/// </summary>
		internal IArrayOps<object> Ops
		{
			get { return this; }
		}

		MultiDimIndexEnumerator IArrayOps<object>.MultiDimIndexEnumerator(MultiDimIndex md)
		{
			return new MultiDimIndexEnumerator(md.sizes, md.numElements);
		}

		public virtual IEnumerable<IArray<object>> Rows
		{
			get
			{
				this.CheckDim();
				return new RowEnumerable2(this);
			}
		}

		public virtual IEnumerable<IArray<object>> Cols
		{
			get
			{
				this.CheckDim();
				return new ColumnEnumerable2(this);
			}
		}

		public virtual IEnumerable<ArrayEntry<object>> Elements
		{
			get
			{
				// Arrays of up to two dimensions walk a flat range. Higher ranks walk the
				// multi-index.
				if (this.numdim <= 2)
				{
					return new RangeEnumerable(this);
				}
				return new IndexEnumerable(this, this.MultiIndex);
			}
		}

		/// <summary>
		/// The elements of one row: flat row-major indices row*size1 up to (row+1)*size1.
		/// </summary>
		public virtual IEnumerable<ArrayEntry<object>> RowElements(int rowIndex)
		{
			this.Check2D();
			// In a 3 by 4 array, row 1 covers flat indices 4 up to 8.
			return new RangeEnumerable(this, rowIndex * this.sizedim1, (rowIndex + 1) * this.sizedim1, 1);
		}

		public virtual IEnumerable<ArrayEntry<object>> ColumnElements(int colIndex)
		{
			this.Check2D();
			// Starts at colIndex and steps by the row length. Column 2 of a 3 by 4 array gives
			// flat indices 2, 6 and 10.
			return new RangeEnumerable(this, colIndex, this.sizedim0 * this.sizedim1, this.sizedim1);
		}

		public virtual IEnumerable<IArray<object>> AlongDim(int dim)
		{
			// Built on the shape's multi-index, with dim choosing the dimension to walk.
			return new DimSliceEnumerable(this, this.MultiIndex, dim);
		}

		#endregion

		#region IList members

		public virtual object SyncRoot
		{
			get { return this; }
		}

		/// <summary>
		/// A linear search over flat indices using object.Equals, so a null value matches a null
		/// element. It returns -1 when nothing matches or the array is empty.
		/// </summary>
		public virtual unsafe int IndexOf(object value)
		{
			fixed (object* p = this.Memory)
			{
				for (int i = 0; i < this.len; i++)
				{
					if (object.Equals(this.Get(i, p), value))
					{
						return i;
					}
				}
			}
			return -1;
		}

		public virtual bool Contains(object value)
		{
			// Costs a full scan when the value is absent.
			return this.IndexOf(value) >= 0;
		}

		public virtual unsafe void CopyTo(object[] arrayCopy, int startIndex)
		{
			// The buffer stays pinned while the storage copies into arrayCopy from startIndex.
			fixed (object* p = this.Memory) this.CopyTo(arrayCopy, startIndex, p);
		}

		public virtual unsafe void CopyTo(System.Array arrayCopy, int startIndex)
		{
			fixed (object* p = this.Memory) this.CopyTo(arrayCopy, startIndex, p);
		}

		// The array has a fixed size: every operation that would change the element count throws.
		int IList.Add(object value)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}

		void ICollection<object>.Add(object value)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}

		bool ICollection<object>.Remove(object value)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}

		public virtual void Clear()
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}

		public virtual void Insert(int index, object value)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}

		public virtual void Remove(object value)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}

		public virtual void RemoveAt(int index)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}

		/// <summary>
		/// The elements are managed objects, so there is nothing to release.
		/// </summary>
		public void Dispose()
		{
		}

		#endregion
	}
}
