/*
 * Enumerators over an object array. One yields whole columns as slices. One walks elements in
 * row-major flat order between a start and stop index with a step. One takes its indices from
 * MultiDimIndexEnumerator and pairs each index with its value. Each starts positioned before the
 * first item, so MoveNext must be called before Current. Values are read from the array on each
 * Current access and are not cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MatrixInterf;

namespace Numerics.Array
{
	internal class ArrayColumnEnumerator : IEnumerator<IArray<object>>
	{
		/// <summary>
		/// Starts at -1 so that the first MoveNext moves to column 0.
		/// </summary>
		private int iCurCol;

		/// <summary>
		/// Last row index, fixed at construction from size0.
		/// </summary>
		private int maxRow;

		private IArray<object> curArray;

		object IEnumerator.Current
		{
			get
			{
				var column = iCurCol;
				// Giving the same column as start and end of the slice selects that one column
				// across rows 0 to maxRow.
				return curArray.GetSlice(0, maxRow, column, column);
			}
		}

		public virtual IArray<object> Current
		{
			get
			{
				var column = iCurCol;
				return curArray.GetSlice(0, maxRow, column, column);
			}
		}

		public ArrayColumnEnumerator(IArray<object> arr)
		{
			curArray = arr;
			iCurCol = -1;
			maxRow = arr.size0 - 1;
		}

		private void m_Dispose()
		{
		}

		public virtual void Reset()
		{
			iCurCol = -1;
		}

		public virtual bool MoveNext()
		{
			iCurCol++;
			// The column count is read live on each call; a 3-column array gives true for columns
			// 0, 1 and 2, then false on the fourth call.
			return iCurCol < curArray.size1;
		}

		private IArray<object> GetCurrent()
		{
			var column = iCurCol;
			return curArray.GetSlice(0, maxRow, column, column);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	internal class LinearArrayEnumerator : IEnumerator<ArrayEntry<object>>
	{
		protected IArray<object> arrayToEnumerate;

		/// <summary>
		/// Flat row-major position of the current element.
		/// </summary>
		protected int index;

		protected int startIndex;

		protected int stopIndex;

		protected int step;

		protected int arrsize1;

		object IEnumerator.Current
		{
			get
			{
				int row, col, cols;
				var flatIndex = index;
				cols = arrsize1;
				// Splits the flat index row-major: with arrsize1 = 4, index 9 gives row 2, column
				// 1.
				col = flatIndex % cols;
				row = flatIndex / cols;
				var result = new ArrayEntry<object>(row, col, arrayToEnumerate[row, col]);
				return result;
			}
		}

		public virtual ArrayEntry<object> Current
		{
			get
			{
				int row, col, cols;
				var flatIndex = index;
				cols = arrsize1;
				col = flatIndex % cols;
				row = flatIndex / cols;
				var result = new ArrayEntry<object>(row, col, arrayToEnumerate[row, col]);
				return result;
			}
		}

		public LinearArrayEnumerator(IArray<object> inputArray, int startIndex, int stopIndex, int step)
		{
			arrayToEnumerate = inputArray;
			this.startIndex = startIndex;
			this.stopIndex = stopIndex;
			this.step = step;
			arrsize1 = inputArray.size1;
			// Starting one step before startIndex makes the first MoveNext land exactly on it.
			index = startIndex - step;
		}

		/// <summary>
		/// Covers the whole array: startIndex keeps its default 0, step is 1 and stopIndex is the
		/// element count, for example 12 for a 3×4 array.
		/// </summary>
		public LinearArrayEnumerator(IArray<object> inputArray)
		{
			arrayToEnumerate = inputArray;
			step = 1;
			stopIndex = arrayToEnumerate.size1 * inputArray.size0;
			arrsize1 = arrayToEnumerate.size1;
			index = startIndex - step;
		}

		private void m_Dispose()
		{
		}

		public virtual void Reset()
		{
			index = startIndex - step;
		}

		public virtual bool MoveNext()
		{
			int newIndex;
			int stop;
			var oldIndex = index;
			stop = stopIndex;
			// The index advances only while it is at or below stopIndex, so calls after the end
			// stop moving it instead of growing it without bound.
			if (oldIndex <= stop)
			{
				index = step + oldIndex;
			}

			newIndex = index;
			// Valid only inside [startIndex, stopIndex). With start 0, stop 6 and step 2, the
			// calls yield 0, 2 and 4, and the move to 6 returns false.
			return newIndex >= startIndex && newIndex < stop;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	internal class MultiDimArrayEnumerator : IEnumerator<ArrayEntry<object>>
	{
		private IArray<object> arrayToEnumerate;

		private MultiDimIndexEnumerator indexEnumer;

		/// <summary>
		/// Result of the last MoveNext. Current throws InvalidOperationException while it is false,
		/// which covers both before the first move and after the end.
		/// </summary>
		private bool currentValid;

		public virtual ArrayEntry<object> Current
		{
			get
			{
				if (currentValid)
				{
					var current = indexEnumer.Current;
					var result = new ArrayEntry<object>(current, arrayToEnumerate[current]);
					return result;
				}

				throw new InvalidOperationException();
			}
		}

		object IEnumerator.Current
		{
			get
			{
				if (currentValid)
				{
					var current = indexEnumer.Current;
					var result = new ArrayEntry<object>(current, arrayToEnumerate[current]);
					return result;
				}

				throw new InvalidOperationException();
			}
		}

		public MultiDimArrayEnumerator(IArray<object> arrayToEnumerate, MultiDimIndex md)
		{
			this.arrayToEnumerate = arrayToEnumerate;
			// Indices come from the sizes and element count of md; this class only reads the array
			// at each index produced.
			indexEnumer = new MultiDimIndexEnumerator(md.sizes, md.numElements);
		}

		private void m_Dispose()
		{
			IDisposable disposable = indexEnumer;
			disposable?.Dispose();
		}

		public virtual void Reset()
		{
			indexEnumer.Reset();
		}

		public virtual bool MoveNext()
		{
			var valid = indexEnumer.MoveNext();
			currentValid = valid;
			return valid;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only the index enumerator is released here; the enumerated array is not disposed.
			if (disposing)
			{
				IDisposable disposable = indexEnumer;
				disposable?.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
