/*
 * Float storage for a strided array: each instance owns a MemoryBlock and caches a raw float
 * pointer into it, and every read, write, slice, copy and broadcast passes that pointer to the
 * StridedArray base helpers. The Init methods ask the base for the element count of a shape,
 * allocate the block, then cache its pointer, so the other members expect shomem and memPtr to
 * have been set by an Init method, a Create method or the deserialization constructor. Members
 * that take another IArray<float> use a fast path when the source is also a FloatArray, passing
 * both raw pointers, and a slow path through the interface otherwise. Defining DEBUG keeps the
 * Debug.Assert call in CreateFromIEnumerable active.
 */
#define DEBUG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Numerics.Array
{
	[Serializable]
	internal partial class FloatArray : StridedArray, ISerializable, IDisposable
	{
		/// <summary>
		/// Owns the element storage; it is always assigned together with memPtr.
		/// </summary>
		internal MemoryBlock shomem;

		/// <summary>
		/// Pointer into shomem, cached so each access skips the block lookup; it stays meaningful
		/// only while shomem is not disposed.
		/// </summary>
		internal unsafe float* memPtr;

		/// <summary>
		/// The null check covers an instance whose storage was never allocated.
		/// </summary>
		private void ReleaseMemory()
		{
			IDisposable obj = shomem;
			if (obj != null)
			{
				obj.Dispose();
			}
		}

		/// <summary>
		/// The base constructor restores shape first; the raw pointer cannot be serialized, so it
		/// is taken again from the block read back under the "shomem" key that GetObjectData
		/// writes.
		/// </summary>
		protected unsafe FloatArray(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			MemoryBlock memory = (MemoryBlock) info.GetValue("shomem", typeof(MemoryBlock));
			this.shomem = memory;
			this.memPtr = memory.MemoryPtr();
		}

		protected unsafe void Init1D(int size)
		{
			// The base computes the element count from the shape, and the block is sized to that
			// count.
			int count = (int)base.SizeInit1D(size);
			MemoryBlock memory = new MemoryBlock(count);
			this.shomem = memory;
			this.memPtr = memory.MemoryPtr();
		}

		protected unsafe void Init2D(int size0, int size1)
		{
			int count = (int)base.SizeInit2D(size0, size1);
			MemoryBlock memory = new MemoryBlock(count);
			this.shomem = memory;
			this.memPtr = memory.MemoryPtr();
		}

		/// <summary>
		/// Differs from Init2D only in passing false as MemoryBlock's second argument.
		/// </summary>
		protected unsafe void Init2DNoZero(int size0, int size1)
		{
			int count = (int)base.SizeInit2D(size0, size1);
			MemoryBlock memory = new MemoryBlock(count, false);
			this.shomem = memory;
			this.memPtr = memory.MemoryPtr();
		}

		protected unsafe void InitND(IList<int> sizes)
		{
			int count = (int)base.SizeInitND(sizes);
			MemoryBlock memory = new MemoryBlock(count);
			this.shomem = memory;
			this.memPtr = memory.MemoryPtr();
		}

		/// <summary>
		/// Calls the serialization constructor with a default context and null info.
		/// </summary>
		private FloatArray ForceISerializableCtor()
		{
			StreamingContext context = default(StreamingContext);
			return new FloatArray(null, context);
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The base writes shape data first; the key "shomem" must match the one the
			// deserialization constructor reads.
			base.GetObjectData(info, context);
			info.AddValue("shomem", this.shomem, typeof(MemoryBlock));
		}

		/// <summary>
		/// Calls base.Get rather than GetCheck, unlike the public int indexer.
		/// </summary>
		internal unsafe float Get(int index)
		{
			return base.Get(index, this.memPtr);
		}

		internal unsafe void Set(int index, float value)
		{
			base.Set(index, value, this.memPtr);
		}

		/// <summary>
		/// A zero-size array throws even when entries is empty.
		/// </summary>
		public virtual unsafe void SetEntries(float value, IEnumerable<IArrayEntry> entries)
		{
			if (!base.hasZeroSize)
			{
				base.SetEntries(entries, value, this.memPtr);
			}
			else
			{
				throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
			}
		}

		/// <summary>
		/// CheckZeroSize runs before the entry is touched, so an empty array throws for both get
		/// and set.
		/// </summary>
		public virtual unsafe float this[IArrayEntry entry]
		{
			get
			{
				base.CheckZeroSize();
				return base.GetEntry(entry, this.memPtr);
			}
			set
			{
				base.CheckZeroSize();
				base.SetEntry(entry, value, this.memPtr);
			}
		}

		public virtual unsafe float this[IList<int> indices]
		{
			get
			{
				return base.GetCheck(indices, this.memPtr);
			}
			set
			{
				base.SetCheck(indices, value, this.memPtr);
			}
		}

		public virtual unsafe float this[int index0, int index1]
		{
			get
			{
				return base.GetCheck(index0, index1, this.memPtr);
			}
			set
			{
				base.SetCheck(index0, index1, value, this.memPtr);
			}
		}

		public virtual unsafe float this[int index]
		{
			get
			{
				return base.GetCheck(index, this.memPtr);
			}
			set
			{
				base.SetCheck(index, value, this.memPtr);
			}
		}

		public virtual unsafe float[,] ToSystemArray()
		{
			// CheckDim runs before the conversion, since the result is always a float[,].
			base.CheckDim();
			return base.ToSystemArray(this.memPtr);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool Contains(float value)
		{
			return base.Contains(value, this.memPtr);
		}

		/// <summary>
		/// Only arrays of up to two dimensions of equal size are copied. A destination laid out
		/// row-major and contiguous takes CopyDeep; for example a 3x4 destination with strides
		/// (4,1) qualifies, while a view with strides (1,3) uses the strided base copy.
		/// </summary>
		protected unsafe void CopyTo(FloatArray destArray)
		{
			if (base.numdim > 2)
			{
				throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
			}
			if (!base.SameSize((IArrayBase)destArray))
			{
				throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
			}
			if (destArray.stride1 == 1L && destArray.stride0 == destArray.sizedim1)
			{
				base.CopyDeep(this.memPtr, destArray, destArray.memPtr);
			}
			else
			{
				base.CopyTo(this.memPtr, destArray, destArray.memPtr);
			}
		}

		public virtual unsafe void CopyTo(System.Array arrayCopy, int startIndex)
		{
			base.CopyTo(arrayCopy, startIndex, this.memPtr);
		}

		public virtual unsafe void CopyTo(float[] arrayCopy, int startIndex)
		{
			base.CopyTo(arrayCopy, startIndex, this.memPtr);
		}

		/// <summary>
		/// An empty array returns -1 without searching.
		/// </summary>
		public virtual unsafe int IndexOf(float value)
		{
			if (!base.hasZeroSize)
			{
				return base.IndexOf(value, this.memPtr);
			}
			return -1;
		}

		public virtual unsafe void SetSlice(float value, IList<ISlice> slices)
		{
			base.SetSliceValue(slices, this.memPtr, value);
		}

		/// <summary>
		/// Both paths write into this array through memPtr; only the way source values are read
		/// differs.
		/// </summary>
		public virtual unsafe void SetSlice(IArray<float> arrayToCopy, IList<ISlice> slices)
		{
			FloatArray source = arrayToCopy as FloatArray;
			if (source != null)
			{
				base.SetSliceFast(slices, this.memPtr, source, source.memPtr);
			}
			else
			{
				base.SetSliceSlow(slices, this.memPtr, arrayToCopy);
			}
		}

		public virtual unsafe void SetSlice(float value, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
		{
			base.Check2D();
			base.SetSliceValue(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, this.memPtr, value);
		}

		/// <summary>
		/// Check2D runs before the fast or slow choice, so a non-2D target fails either way.
		/// </summary>
		public virtual unsafe void SetSlice(IArray<float> arrayToCopy, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
		{
			base.Check2D();
			FloatArray source = arrayToCopy as FloatArray;
			if (source != null)
			{
				base.SetSliceFast(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, this.memPtr, source, source.memPtr);
			}
			else
			{
				base.SetSliceSlow(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol, this.memPtr, arrayToCopy);
			}
		}

		/// <summary>
		/// Row and column steps default to 1.
		/// </summary>
		public virtual void SetSlice(float value, int firstRow, int lastRow, int firstCol, int lastCol)
		{
			this.SetSlice(value, firstRow, lastRow, 1, firstCol, lastCol, 1);
		}

		public virtual void SetSlice(IArray<float> arrayToCopy, int firstRow, int lastRow, int firstCol, int lastCol)
		{
			this.SetSlice(arrayToCopy, firstRow, lastRow, 1, firstCol, lastCol, 1);
		}

		/// <summary>
		/// A row vector (sizedim0 == 1) slices its columns with the row range fixed at 0..0;
		/// otherwise the rows are sliced with column 0. For a 1x5 vector, firstIndex 1, lastIndex
		/// 3, step 1 sets columns 1 to 3 of row 0.
		/// </summary>
		public virtual unsafe void SetSlice(float value, int firstIndex, int lastIndex, int step)
		{
			base.CheckVector();
			if (base.sizedim0 == 1)
			{
				base.SetSliceValue(0, 0, 1, firstIndex, lastIndex, step, this.memPtr, value);
			}
			else
			{
				base.SetSliceValue(firstIndex, lastIndex, step, 0, 0, 1, this.memPtr, value);
			}
		}

		/// <summary>
		/// Unlike the value overload, orientation is not chosen here; the base vector helpers
		/// receive only the index range.
		/// </summary>
		public virtual unsafe void SetSlice(IArray<float> arrayToCopy, int firstIndex, int lastIndex, int step)
		{
			base.CheckVector();
			FloatArray source = arrayToCopy as FloatArray;
			if (source != null)
			{
				base.SetSliceFast(firstIndex, lastIndex, step, this.memPtr, source, source.memPtr);
			}
			else
			{
				base.SetSliceSlow(firstIndex, lastIndex, step, this.memPtr, arrayToCopy);
			}
		}

		/// <summary>
		/// Step defaults to 1.
		/// </summary>
		public virtual void SetSlice(float value, int firstIndex, int lastIndex)
		{
			this.SetSlice(value, firstIndex, lastIndex, 1);
		}

		public virtual void SetSlice(IArray<float> arrayToCopy, int firstIndex, int lastIndex)
		{
			this.SetSlice(arrayToCopy, firstIndex, lastIndex, 1);
		}

		/// <summary>
		/// Write-only; CheckDim runs before either path.
		/// </summary>
		public virtual unsafe IArray<float> Diagonal
		{
			set
			{
				base.CheckDim();
				FloatArray source = value as FloatArray;
				if (source != null)
				{
					base.SetDiagonalFast(this.memPtr, source, source.memPtr);
				}
				else
				{
					base.SetDiagonalSlow(this.memPtr, value);
				}
			}
		}

		/// <summary>
		/// An IList is read by index, an ICollection is sized from Count and then enumerated, and
		/// any other sequence is buffered first because its length is unknown until it has been
		/// read once.
		/// </summary>
		protected unsafe void CreateFromIEnumerableSameType(IEnumerable<float> enumer)
		{
			IList<float> list = enumer as IList<float>;
			if (list != null)
			{
				int count = list.Count;
				MemoryBlock memory = new MemoryBlock((int)base.SizeInit1D(count));
				this.shomem = memory;
				this.memPtr = memory.MemoryPtr();
				int index = 0;
				if (0 < count)
				{
					do
					{
						float value = list[index];
						base.Set(index, value, this.memPtr);
						index++;
					}
					while (index < count);
				}
			}
			else
			{
				// The enumerator is obtained before the ICollection test but is used only by the
				// two non-IList paths.
				IEnumerator<float> enumerator = enumer.GetEnumerator();
				ICollection<float> collection = enumer as ICollection<float>;
				if (collection != null)
				{
					// The block is sized from Count before enumeration starts.
					int collectionCount = collection.Count;
					MemoryBlock collectionMemory = new MemoryBlock((int)base.SizeInit1D(collectionCount));
					this.shomem = collectionMemory;
					this.memPtr = collectionMemory.MemoryPtr();
					int position = 0;
					if (enumerator.MoveNext())
					{
						int current;
						do
						{
							current = position;
							position++;
							float currentValue = enumerator.Current;
							base.Set(current, currentValue, this.memPtr);
						}
						while (enumerator.MoveNext());
					}
				}
				else
				{
					// Buffering lets the sequence be enumerated exactly once while the count is
					// found.
					UnmanagedSingleList buffer = new UnmanagedSingleList();
					int itemCount = 0;
					if (enumerator.MoveNext())
					{
						do
						{
							itemCount++;
							buffer.Add(enumerator.Current);
						}
						while (enumerator.MoveNext());
					}
					// Storage is allocated only after the full count is known.
					this.Init1D(itemCount);
					int item = 0;
					if (0 < itemCount)
					{
						do
						{
							float bufferedValue = buffer[item];
							base.Set(item, bufferedValue, this.memPtr);
							item++;
						}
						while (item < itemCount);
					}
				}
			}
		}

		/// <summary>
		/// With disposing false nothing is released.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				IDisposable obj = this.shomem;
				if (obj != null)
				{
					obj.Dispose();
				}
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			// Standard dispose pattern: the block has already been released, so finalization is
			// suppressed.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// An empty target returns silently; a FloatArray source that is empty throws, and any
		/// other source must have at most two dimensions.
		/// </summary>
		public unsafe void BroadcastCopy(IArray<float> arrayToCopy)
		{
			if (!base.hasZeroSize)
			{
				FloatArray source = arrayToCopy as FloatArray;
				if (source != null)
				{
					if (!source.hasZeroSize)
					{
						base.BroadcastCopyFast(this.memPtr, source, source.memPtr);
					}
					else
					{
						throw new ArgumentException(ArrayExceptStrings.arraySetSizeMismatch);
					}
				}
				else
				{
					if (arrayToCopy.NumDim <= 2)
					{
						base.BroadcastCopySlow(this.memPtr, arrayToCopy);
					}
					else
					{
						throw new ArgumentException(ArrayExceptStrings.invalidType);
					}
				}
			}
		}

		/// <summary>
		/// After CheckDim, the start offset is passed to the fast or slow base update.
		/// </summary>
		internal unsafe void Update(IArray<float> arrayToCopy, int firstRow, int firstCol)
		{
			base.CheckDim();
			FloatArray source = arrayToCopy as FloatArray;
			if (source != null)
			{
				base.UpdateFast(firstRow, firstCol, this.memPtr, source, source.memPtr);
			}
			else
			{
				base.UpdateSlow(firstRow, firstCol, this.memPtr, arrayToCopy);
			}
		}

		/// <summary>
		/// Storage is sized from the array length, then filled element by element through base.Set.
		/// </summary>
		protected unsafe void CreateFromSystemArray1D(float[] inputArray)
		{
			int length = inputArray.Length;
			MemoryBlock memory = new MemoryBlock((int)base.SizeInit1D(length));
			this.shomem = memory;
			this.memPtr = memory.MemoryPtr();
			int index = 0;
			if (0 < inputArray.Length)
			{
				do
				{
					float value = inputArray[index];
					base.Set(index, value, this.memPtr);
					index++;
				}
				while (index < inputArray.Length);
			}
		}

		/// <summary>
		/// Checks run in order: IArrayBase, then a non-jagged System.Array, then nested sequences;
		/// a jagged array falls through to the nested-sequence path.
		/// </summary>
		protected unsafe void CreateFromIEnumerable(IEnumerable enumer)
		{
			IArrayBase arrayBase = enumer as IArrayBase;
			if (arrayBase != null)
			{
				Debug.Assert(arrayBase.NumDim <= 2);
				int size0 = arrayBase.size0;
				int size1 = arrayBase.size1;
				MemoryBlock memory = new MemoryBlock((int)base.SizeInit2D(size0, size1));
				this.shomem = memory;
				float* ptr = memory.MemoryPtr();
				this.memPtr = ptr;
				// Copying is skipped for an empty shape; otherwise a false result from
				// SetFromArray throws.
				if (base.hasZeroSize || this.SetFromArray(ptr, arrayBase, size0, size1))
				{
					return;
				}
				throw new ArgumentException(ArrayExceptStrings.notImplementedType);
			}
			System.Array systemArray = enumer as System.Array;
			if (systemArray != null)
			{
				if (!global::Module1.IsJagged(systemArray))
				{
					int rank = systemArray.Rank;
					if (rank == 1)
					{
						this.Init1D(systemArray.GetLength(0));
					}
					else if (rank == 2)
					{
						this.Init2D(systemArray.GetLength(0), systemArray.GetLength(1));
					}
					else
					{
						// For rank above 2 the lengths of every dimension are collected, so a
						// float[2,3,4] gives [2,3,4].
						List<int> lengths = new List<int>();
						int dim = 0;
						if (0 < rank)
						{
							do
							{
								lengths.Add(systemArray.GetLength(dim));
								dim++;
							}
							while (dim < rank);
						}
						this.InitND(lengths);
					}
					this.SetFromSystemArray(this.memPtr, systemArray);
					return;
				}
			}
			List<int> dimensions = null;
			// A null result means the input could not be flattened into floats; dimensions is
			// filled through the ref argument.
			IList<float> values = global::Module1.FlattenNestedFloats(enumer, ref dimensions);
			if (values != null)
			{
				if (dimensions.Count == 1)
				{
					this.Init1D(dimensions[0]);
				}
				else if (dimensions.Count == 2)
				{
					this.Init2D(dimensions[0], dimensions[1]);
				}
				else
				{
					// Only an empty dimension list reaches this check and throws; more than two
					// dimensions go to InitND.
					if (dimensions.Count <= 2)
					{
						throw new ArgumentException(ArrayExceptStrings.invalidType);
					}
					this.InitND(dimensions);
				}
				this.SetFromList(this.memPtr, values);
				return;
			}
			throw new ArgumentException(ArrayExceptStrings.invalidType);
		}

		/// <summary>
		/// After CheckDim, the fast path is taken only when the source is a FloatArray.
		/// </summary>
		internal unsafe void SetCols(IList<int> colsToSet, IArray<float> arrayToCopy)
		{
			base.CheckDim();
			FloatArray source = arrayToCopy as FloatArray;
			if (source != null)
			{
				base.SetColsFast(colsToSet, this.memPtr, source, source.memPtr);
			}
			else
			{
				base.SetColsSlow(colsToSet, this.memPtr, arrayToCopy);
			}
		}

		/// <summary>
		/// Same pattern as SetCols, applied to the listed rows.
		/// </summary>
		internal unsafe void SetRows(IList<int> rowsToSet, IArray<float> arrayToCopy)
		{
			base.CheckDim();
			FloatArray source = arrayToCopy as FloatArray;
			if (source != null)
			{
				base.SetRowsFast(rowsToSet, this.memPtr, source, source.memPtr);
			}
			else
			{
				base.SetRowsSlow(rowsToSet, this.memPtr, arrayToCopy);
			}
		}
	}
}
