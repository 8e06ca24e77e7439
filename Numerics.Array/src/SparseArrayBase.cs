/*
 * Stores a float matrix or vector in compressed-row form. colIndx and val hold the stored cells
 * row after row, with column indexes ascending inside each row, and rowBegin[r]..rowBegin[r+1] is
 * the cell range of row r. Constructors and the import methods fill these buffers from index
 * lists, a dense array or a file, either by streaming ordered cells through SortedInsertor or by
 * sorting unordered input and then rebuilding rowBegin. Reads find a cell by binary search of its
 * row's column range; single writes insert into the buffers and shift later row starts, while
 * slice writes queue values in accumVals and rebuild everything in CommitValues. Extraction,
 * slicing and transposition build new CsrSingleGaussElimination results, and the nested
 * enumerators walk rows, columns, stored cells or every position.
 */
using System;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using I = System.Int32;

namespace Numerics.Array
{
    [Serializable]
    public abstract class SparseArrayBase : SparseArrayBaseSingle, IArray<float>, ISparseArray<float>, IArrayEnumerable<float>, IArrayAccessor<float>, IMelvaraInternalsComparer<float>
    {
        /// <summary>
        /// Column index of each stored cell, parallel to val. During unsorted imports it briefly
        /// holds row-major keys or row numbers before they are rewritten to columns.
        /// </summary>
        internal IndexBuffer colIndx;
        /// <summary>
        /// Row start offsets into colIndx and val, with sizedim0 + 1 entries. The offsets never
        /// decrease, rowBegin[0] is 0 and the last entry is the stored cell count, so an empty row
        /// has two equal neighbouring values.
        /// </summary>
        internal int[] rowBegin;

        /// <summary>
        /// Builds from parallel row, column and value lists, with the sizes set by the base
        /// constructor. The sumDuplicates argument, typeof(float) != typeof(object), is true for
        /// float, so repeated positions are added together.
        /// </summary>
        public SparseArrayBase(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(index0List, index1List, valList, SparseStorageFormat.CompressedRow)
        {
            // Set only after the fill succeeds. If any step throws, the finally block disposes the
            // base resources before the exception leaves the constructor.
            bool initialized = false;
            try
            {
                // Capacity is the entry count rounded up to a multiple of 131072: 5 entries give
                // 131072, 131073 give 262144 and 0 gives 0.
                colIndx = new IndexBuffer((((ulong)index0List.Count) + 131071UL) & 0xfffffffffffe0000uL);
                // A new int array starts at all zeros, which gives the rowBegin[0] = 0 that the
                // fill routines assume.
                rowBegin = new int[sizedim0 + 1];
                if (listIsSorted)
                {
                    InitFromSortedList(index0List, index1List, valList, typeof(float) != typeof(object));
                    initialized = true;
                }
                else
                {
                    InitFromUnsortedList(index0List, index1List, valList, typeof(float) != typeof(object));
                    initialized = true;
                }
            }
            finally
            {
                if (!initialized) base.Dispose(true);
            }
        }

        /// <summary>
        /// Same as the list constructor but with explicit dimensions. The base receives the same
        /// rounded capacity as colIndx, because + binds tighter than &amp;.
        /// </summary>
        public SparseArrayBase(int nRows, int nCols, IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(nRows, nCols, index0List.Count + 131071 & -131072, SparseStorageFormat.CompressedRow)
        {
            bool initialized = false;
            try
            {
                colIndx = new IndexBuffer((((ulong)index0List.Count) + 131071UL) & 0xfffffffffffe0000uL);
                rowBegin = new int[sizedim0 + 1];
                if (listIsSorted)
                {
                    InitFromSortedList(index0List, index1List, valList, typeof(float) != typeof(object));
                    initialized = true;
                }
                else
                {
                    InitFromUnsortedList(index0List, index1List, valList, typeof(float) != typeof(object));
                    initialized = true;
                }
            }
            finally
            {
                if (!initialized) base.Dispose(true);
            }
        }

        /// <summary>
        /// Vector form with one index list and one value list. Entries go through the one-index
        /// fill routines, which append cells and set rowBegin[1] either directly or when the
        /// insertor is disposed.
        /// </summary>
        public SparseArrayBase(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(index0List, valList, SparseStorageFormat.CompressedRow)
        {
            bool initialized = false;
            try
            {
                colIndx = new IndexBuffer((((ulong)index0List.Count) + 131071UL) & 0xfffffffffffe0000uL);
                rowBegin = new int[sizedim0 + 1];
                if (listIsSorted)
                {
                    InitFromSortedList(index0List, valList, typeof(float) != typeof(object));
                    initialized = true;
                }
                else
                {
                    InitFromUnsortedList(index0List, valList, typeof(float) != typeof(object));
                    initialized = true;
                }
            }
            finally
            {
                if (!initialized) base.Dispose(true);
            }
        }

        /// <summary>
        /// Builds a 1 x size row vector from column indexes and their values, rounding the base
        /// capacity the same way as colIndx.
        /// </summary>
        public SparseArrayBase(int size, IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(1, size, index0List.Count + 131071 & -131072, SparseStorageFormat.CompressedRow)
        {
            bool initialized = false;
            try
            {
                colIndx = new IndexBuffer((((ulong)index0List.Count) + 131071UL) & 0xfffffffffffe0000uL);
                rowBegin = new int[sizedim0 + 1];
                if (listIsSorted)
                    InitFromSortedList(index0List, valList, typeof(float) != typeof(object));
                else
                    InitFromUnsortedList(index0List, valList, typeof(float) != typeof(object));
                initialized = true;
            }
            finally
            {
                if (!initialized) base.Dispose(true);
            }
        }

        /// <summary>
        /// Empty 1 x size row vector with room for capacity cells, built through the three-argument
        /// constructor.
        /// </summary>
        public SparseArrayBase(int size, int capacity) : this(1, size, capacity)
        {
        }

        /// <summary>
        /// Copies a dense array and keeps only its nonzero elements. Capacity is sized for a fully
        /// dense result (size0 * size1 for matrices, Length otherwise), rounded up to a multiple of
        /// 131072.
        /// </summary>
        public SparseArrayBase(IArray<float> da) : base(da, SparseStorageFormat.CompressedRow)
        {
            bool initialized = false;
            try
            {
                int elementCount = da.NumDim > 1 ? da.size0 * da.size1 : da.Length;
                colIndx = new IndexBuffer((((ulong)elementCount) + 131071UL) & 0xfffffffffffe0000uL);
                rowBegin = new int[sizedim0 + 1];
                InitFromDenseMatrix(da);
                initialized = true;
            }
            finally
            {
                if (!initialized) base.Dispose(true);
            }
        }

        /// <summary>
        /// Empty nRows x nCols matrix. colIndx gets exactly capacity, with no rounding, and every
        /// rowBegin entry is zero, so all rows are empty.
        /// </summary>
        public SparseArrayBase(int nRows, int nCols, int capacity) : base(nRows, nCols, capacity, SparseStorageFormat.CompressedRow)
        {
            bool initialized = false;
            try
            {
                colIndx = new IndexBuffer((ulong)capacity);
                rowBegin = new int[sizedim0 + 1];
                initialized = true;
            }
            finally
            {
                if (!initialized) base.Dispose(true);
            }
        }

		/// <summary>
		/// Disposes the column buffer and drops the row starts; Dispose calls it when disposing.
		/// </summary>
		private void ReleaseStorage()
		{
			IDisposable disposable = colIndx;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			rowBegin = null;
		}
		
		/// <summary>
		/// Factory for the dense result of Densify; a subclass can override it to return another
		/// dense type.
		/// </summary>
		protected virtual IArray<float> NewDenseArray(int size0, int size1)
		{
			return new DenseSingleArray(size0, size1);
		}
		
		/// <summary>
		/// Streams the dense array's nonzero elements in row-major order through a SortedInsertor,
		/// which needs that order to fill rowBegin. One-dimensional input puts element i at row i,
		/// column 0. Arrays of a different shape throw ArgumentException.
		/// </summary>
		private void InitFromDenseMatrix(IArray<float> da)
		{
			if (!SameSize(da))
			{
				throw new ArgumentException(ArrayExceptStrings.invalidSize);
			}
			SortedInsertor insertor = new SortedInsertor(this);
			bool completed = false;
			try
			{
				if (da.NumDim <= 1)
				{
					for (int i = 0; i < da.size0; i++)
					{
						float value = da[i];
						if (value != 0f)
						{
							insertor.Insert(i, 0, value);
						}
					}
				}
				else
				{
					for (int row = 0; row < da.size0; row++)
					{
						for (int col = 0; col < da.size1; col++)
						{
							float value = da[row, col];
							if (value != 0f)
							{
								insertor.Insert(row, col, value);
							}
						}
					}
				}
				completed = true;
			}
			finally
			{
				// On failure the insertor is disposed here, so rowBegin is completed before the
				// exception propagates. On success it is disposed once, below. Disposal fills the
				// starts of all rows after the last one written.
				if (!completed)
				{
					insertor.Dispose();
				}
			}
			insertor.Dispose();
		}
		
		/// <summary>
		/// Fills from lists already ordered by row, then by column. Adjacent entries with the same
		/// position merge into the last stored cell: (1,2,0.5) then (1,2,0.25) give one cell 0.75
		/// when summing; without summing the later value wins. A position that comes back after a
		/// different one is out of order, and TestAndInsert throws ArgumentException.
		/// </summary>
		private void InitFromSortedList(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
		{
			int count = index0List.Count;
			// All three lists must have the same length.
			if (count != index1List.Count || count != valList.Count)
			{
				throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
			}
			SortedInsertor insertor = new SortedInsertor(this);
			bool completed = false;
			try
			{
				// -1 never matches a real index, so the first entry is always inserted.
				int lastRow = -1;
				int lastCol = -1;
				if (sumDuplicates)
				{
					for (int i = 0; i < count; i++)
					{
						float value = SingleOps.ConvertVal(valList[i]);
						if (lastRow == (int)index0List[i] && lastCol == (int)index1List[i])
						{
							// The merge writes val directly; the cell being merged was the last
							// one added, so val.Count - 1 addresses it. The sum is done in double
							// and rounded back to float.
							float previous = SingleOps.ConvertVal(val[val.Count - 1]);
							val[val.Count - 1] = (float)((double)previous + (double)value);
						}
						else
						{
							lastRow = (int)index0List[i];
							lastCol = (int)index1List[i];
							insertor.TestAndInsert(lastRow, lastCol, value);
						}
					}
					completed = true;
				}
				else
				{
					for (int i = 0; i < count; i++)
					{
						float value = SingleOps.ConvertVal(valList[i]);
						if (lastRow == (int)index0List[i] && lastCol == (int)index1List[i])
						{
							val[val.Count - 1] = value;
						}
						else
						{
							lastRow = (int)index0List[i];
							lastCol = (int)index1List[i];
							insertor.TestAndInsert(lastRow, lastCol, value);
						}
					}
					completed = true;
				}
			}
			finally
			{
				if (!completed)
				{
					insertor.Dispose();
				}
			}
			insertor.Dispose();
		}
		
		/// <summary>
		/// One-index version for vectors. Entries must come in ascending index order, and adjacent
		/// equal indexes merge as in the two-index version. TestAndInsert(j, v) does not touch
		/// rowBegin; disposing the insertor sets rowBegin[1] onward to the cell count.
		/// </summary>
		private void InitFromSortedList(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
		{
			int count = index0List.Count;
			if (count != valList.Count)
			{
				throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
			}
			SortedInsertor insertor = new SortedInsertor(this);
			bool completed = false;
			try
			{
				int lastIndex = -1;
				if (sumDuplicates)
				{
					for (int i = 0; i < count; i++)
					{
						float value = SingleOps.ConvertVal(valList[i]);
						if (lastIndex == (int)index0List[i])
						{
							float previous = SingleOps.ConvertVal(val[val.Count - 1]);
							val[val.Count - 1] = (float)((double)previous + (double)value);
						}
						else
						{
							lastIndex = (int)index0List[i];
							insertor.TestAndInsert(lastIndex, value);
						}
					}
					completed = true;
				}
				else
				{
					for (int i = 0; i < count; i++)
					{
						float value = SingleOps.ConvertVal(valList[i]);
						if (lastIndex == (int)index0List[i])
						{
							val[val.Count - 1] = value;
						}
						else
						{
							lastIndex = (int)index0List[i];
							insertor.TestAndInsert(lastIndex, value);
						}
					}
					completed = true;
				}
			}
			finally
			{
				if (!completed)
				{
					insertor.Dispose();
				}
			}
			insertor.Dispose();
		}
		
		/// <summary>
		/// Fills from unordered row, column and value lists by sorting. If nRows * nCols fits in an
		/// int, each position becomes one row-major key, so a single sort orders rows and columns
		/// together. Otherwise rows are sorted first and each row's cells are then sorted by
		/// column. In both cases duplicates are merged and rowBegin is rebuilt from the sorted
		/// rows.
		/// </summary>
		private void InitFromUnsortedList(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
		{
			int count = index0List.Count;
			if (count != index1List.Count || count != valList.Count)
			{
				throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
			}
			int nCols = sizedim1;
			int nRows = sizedim0;
			// The key path requires that the product divided by nCols gives back nRows, which
			// fails once the product wraps in int arithmetic. For 3 x 4, 12 / 4 = 3, so keys are
			// used.
			if (nRows * nCols / nCols == nRows)
			{
				if (sumDuplicates)
				{
					for (int i = 0; i < count; i++)
					{
						int row = (int)index0List[i];
						int col = (int)index1List[i];
						// The key is row * sizedim1 + col, computed in long and kept in colIndx
						// until it is decoded below. With 4 columns, (2,1) becomes 9.
						colIndx.Add((int)((long)sizedim1 * (long)row + col));
						val.Add(SingleOps.ConvertVal(valList[i]));
					}
					// Sorts the keys together with their values. SumDuplicates then merges equal
					// adjacent keys, and CountCells gives the merged count.
					global::ArrayHelpers.SortByKeys(colIndx, val, 0, CountCells - 1);
					SparseArrayBaseSingle.SumDuplicates(colIndx, val);
				}
				else
				{
					// order carries each entry's input position through the sort, so
					// KeepLastDuplicates can choose among equal keys by position.
					IndexBuffer order = new IndexBuffer((ulong)count);
					for (int i = 0; i < count; i++)
					{
						int row = (int)index0List[i];
						int col = (int)index1List[i];
						order.Add(i);
						colIndx.Add((int)((long)sizedim1 * (long)row + col));
						val.Add(SingleOps.ConvertVal(valList[i]));
					}
					global::ArrayHelpers.SortByKeys(colIndx, order, val, 0, CountCells - 1);
					SparseArrayBaseSingle.KeepLastDuplicates(colIndx, val, order);
				}
				// Decodes keys back to columns and records row starts. Every row from lastRow + 1
				// through the cell's row starts at k, so skipped empty rows get the same start.
				// With 4 columns and keys 1 and 9: key 1 is (0,1), and key 9 is (2,1), which sets
				// rowBegin[1] and rowBegin[2] to 1.
				count = CountCells;
				int lastRow = 0;
				for (int k = 0; k < count; k++)
				{
					long hash = colIndx[k];
					long width = sizedim1;
					int row = (int)(hash / width);
					int col = (int)(hash % width);
					if (row > lastRow)
					{
						for (int r = lastRow + 1; r <= row; r++)
						{
							rowBegin[r] = k;
						}
						lastRow = row;
					}
					colIndx[k] = col;
				}
				// Rows after the last non-empty one, and the end entry rowBegin[sizedim0], start
				// at the cell count.
				for (int r = lastRow + 1; r <= sizedim0; r++)
				{
					rowBegin[r] = count;
				}
			}
			else
			{
				// Row numbers get their own buffer here, because a single int key cannot hold both
				// row and column without wrapping.
				IndexBuffer rowIndices = new IndexBuffer((((ulong)count) + 131071UL) & 0xfffffffffffe0000uL);
				if (sumDuplicates)
				{
					for (int i = 0; i < count; i++)
					{
						rowIndices.Add((int)index0List[i]);
						colIndx.Add((int)index1List[i]);
						val.Add(SingleOps.ConvertVal(valList[i]));
					}
					// Sorts by row first, carrying columns and values along. Each run of equal
					// rows is then sorted by column when it holds at least two cells.
					global::ArrayHelpers.SortByKeys(rowIndices, colIndx, val, 0, CountCells - 1);
					int currentRow = 0;
					int rowStart = 0;
					for (int k = 0; k < count; k++)
					{
						if (rowIndices[k] > currentRow)
						{
							if (k > rowStart + 1)
							{
								global::ArrayHelpers.SortByKeys(colIndx, val, rowStart, k - 1);
							}
							rowStart = k;
							currentRow = rowIndices[k];
						}
					}
					// The last row's run is never closed inside the loop, so it is sorted here.
					if (count > rowStart + 1)
					{
						global::ArrayHelpers.SortByKeys(colIndx, val, rowStart, count - 1);
					}
					SparseArrayBaseSingle.SumDuplicates(rowIndices, colIndx, val);
					count = CountCells;
					int lastRow = 0;
					for (int k = 0; k < count; k++)
					{
						if (rowIndices[k] > lastRow)
						{
							for (int r = lastRow + 1; r <= rowIndices[k]; r++)
							{
								rowBegin[r] = k;
							}
							lastRow = rowIndices[k];
						}
					}
					for (int r = lastRow + 1; r <= sizedim0; r++)
					{
						rowBegin[r] = count;
					}
				}
				else
				{
					// colIndx temporarily holds row numbers and rowIndices holds input positions.
					// SortKeysWithPermutation orders the rows and permutes the positions to match,
					// and rowBegin is then built from the sorted rows.
					for (int i = 0; i < count; i++)
					{
						rowIndices.Add(i);
						colIndx.Add((int)index0List[i]);
					}
					global::ArrayHelpers.SortKeysWithPermutation(colIndx, rowIndices, 0, count - 1);
					int lastRow = 0;
					for (int k = 0; k < count; k++)
					{
						if (colIndx[k] > lastRow)
						{
							for (int r = lastRow + 1; r <= colIndx[k]; r++)
							{
								rowBegin[r] = k;
							}
							lastRow = colIndx[k];
						}
					}
					for (int r = lastRow + 1; r <= sizedim0; r++)
					{
						rowBegin[r] = count;
					}
					// Each sorted slot now takes the column and value of the entry whose input
					// position it carries, replacing the row number in colIndx.
					for (int k = 0; k < count; k++)
					{
						int source = rowIndices[k];
						colIndx[k] = (int)index1List[source];
						val.Add(SingleOps.ConvertVal(valList[source]));
					}
					// Sorts each row's cells by column while still carrying input positions, so
					// KeepLastDuplicates can work row by row using rowBegin.
					for (int r = 0; r < sizedim0; r++)
					{
						int start = rowBegin[r];
						int end = rowBegin[r + 1];
						if (end - start > 1)
						{
							global::ArrayHelpers.SortByKeys(colIndx, rowIndices, val, start, end - 1);
						}
					}
					SparseArrayBaseSingle.KeepLastDuplicates(sizedim0, rowBegin, colIndx, val, rowIndices);
				}
			}
		}
		
		/// <summary>
		/// Unordered fill for vectors, whose single row holds all cells. A wide vector with few
		/// entries is sorted and merged like the two-index version. Otherwise a bitmap marks the
		/// indexes already seen: first occurrences are stored and sorted, and each later duplicate
		/// is applied to the stored cell found by binary search.
		/// </summary>
		private void InitFromUnsortedList(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
		{
			int count = index0List.Count;
			if (count != valList.Count)
			{
				throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
			}
			// shift is 5, because each bitmap word holds 32 bits, so index >> 5 selects the word.
			int shift = (int)Math.Log(32d, 2d);
			// sizedim1 >> 5 is the bitmap's word count. The sort path is taken when that exceeds
			// the entry count: 10000 columns and 100 entries give 312 > 100.
			if (sizedim1 >> shift > count)
			{
				if (sumDuplicates)
				{
					for (int i = 0; i < count; i++)
					{
						colIndx.Add((int)index0List[i]);
						val.Add(SingleOps.ConvertVal(valList[i]));
					}
					global::ArrayHelpers.SortByKeys(colIndx, val, 0, CountCells - 1);
					SparseArrayBaseSingle.SumDuplicates(colIndx, val);
					// A vector has one row, so only the first two rowBegin entries matter.
					rowBegin[0] = 0;
					rowBegin[1] = CountCells;
				}
				else
				{
					IndexBuffer order = new IndexBuffer((ulong)count);
					for (int i = 0; i < count; i++)
					{
						order.Add(i);
						colIndx.Add((int)index0List[i]);
						val.Add(SingleOps.ConvertVal(valList[i]));
					}
					global::ArrayHelpers.SortByKeys(colIndx, order, val, 0, CountCells - 1);
					SparseArrayBaseSingle.KeepLastDuplicates(colIndx, val, order);
					rowBegin[0] = 0;
					rowBegin[1] = CountCells;
				}
			}
			else
			{
				// duplicates records the input positions of repeated indexes; its starting
				// capacity is at most 1024.
				IndexBuffer duplicates = new IndexBuffer((ulong)Math.Min(1024, count));
				// One bit per column index, plus one extra word for the remainder.
				int[] seen = new int[(sizedim1 >> shift) + 1];
				rowBegin[0] = 0;
				for (int i = 0; i < count; i++)
				{
					// Index 70 gives word 70 >> 5 = 2 and bit 70 - 64 = 6.
					int word = (int)index0List[i] >> shift;
					int bitIndex = (int)index0List[i] - (word << shift);
					int bit = 1 << bitIndex;
					if ((seen[word] & bit) != 0)
					{
						duplicates.Add(i);
					}
					else
					{
						colIndx.Add((int)index0List[i]);
						val.Add(SingleOps.ConvertVal(valList[i]));
						seen[word] = seen[word] | bit;
					}
				}
				// The sort below reorders cells but does not change their count, so rowBegin[1]
				// can be set first.
				rowBegin[1] = CountCells;
				global::ArrayHelpers.SortByKeys(colIndx, val, 0, CountCells - 1);
				count = CountCells;
				if (sumDuplicates)
				{
					for (int j = 0; j < duplicates.Count; j++)
					{
						int source = duplicates[j];
						// Each duplicated index was stored at its first occurrence, so the search
						// finds it. Duplicate values are added in input order; without summing,
						// the last duplicate's value stays.
						int position = colIndx.BinarySearch(0, count, (int)index0List[source], null);
						float added = SingleOps.ConvertVal(valList[source]);
						float current = val[position];
						val[position] = (float)((double)current + (double)added);
					}
				}
				else
				{
					for (int j = 0; j < duplicates.Count; j++)
					{
						int source = duplicates[j];
						int position = colIndx.BinarySearch(0, count, (int)index0List[source], null);
						val[position] = SingleOps.ConvertVal(valList[source]);
					}
				}
			}
		}
		
		/// <summary>
		/// Replaces the contents with the given lists while keeping the dimensions. Entries are
		/// treated as ordered by row, then column, only when inputOrder is SortOrder.SortedBy0; any
		/// other order goes through the sorting path.
		/// </summary>
		public virtual void ImportFromList(IList index0List, IList index1List, IList valList, SortOrder inputOrder)
		{
			int count = valList.Count;
			// When colIndx.Capacity is at most the new count, the existing buffers are cleared and
			// reused. Otherwise new buffers are made with the count rounded up to a multiple of
			// 131072.
			if (colIndx.Capacity <= count)
			{
				colIndx.Clear();
				val.Clear();
			}
			else
			{
				count = count + 131071 & -131072;
				ulong capacity = (ulong)count;
				colIndx = new IndexBuffer(capacity);
				val = new UnmanagedSingleList(capacity);
			}
			// The fill routines need rowBegin[0] to be 0, so every old start is cleared first.
			System.Array.Clear(rowBegin, 0, sizedim0 + 1);
			if (inputOrder == SortOrder.SortedBy0)
			{
				InitFromSortedList(index0List, index1List, valList, typeof(float) != typeof(object));
			}
			else
			{
				InitFromUnsortedList(index0List, index1List, valList, typeof(float) != typeof(object));
			}
		}
		
		/// <summary>
		/// Vector counterpart of the three-list import; sortedInput chooses between the ordered
		/// fill and the sorting fill.
		/// </summary>
		public virtual void ImportFromList(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sortedInput)
		{
			int count = valList.Count;
			if (colIndx.Capacity <= count)
			{
				colIndx.Clear();
				val.Clear();
			}
			else
			{
				count = count + 131071 & -131072;
				ulong capacity = (ulong)count;
				colIndx = new IndexBuffer(capacity);
				val = new UnmanagedSingleList(capacity);
			}
			System.Array.Clear(rowBegin, 0, sizedim0 + 1);
			if (sortedInput)
			{
				InitFromSortedList(index0List, valList, typeof(float) != typeof(object));
			}
			else
			{
				InitFromUnsortedList(index0List, valList, typeof(float) != typeof(object));
			}
		}
		
		/// <summary>
		/// Marked obsolete as an error, so calls to it do not compile; ExportToLists holds the same
		/// logic with typed lists.
		/// </summary>
		[Obsolete("ExportToList is going away, use ExportToLists instead", true)]
		public virtual void ExportToList(out IList index0List, out IList index1List, out IList valList, SortOrder outputOrder)
		{
			if (outputOrder == SortOrder.SortedBy1)
			{
				int cellCount = CountCells;
				index0List = new ArrayList(cellCount);
				index1List = new ArrayList(cellCount);
				valList = new ArrayList(cellCount);
				int[] colOffsets = new int[sizedim1];
				for (int i = 0; i < cellCount; i++)
				{
					index0List.Add(null);
					index1List.Add(null);
					valList.Add(null);
					colOffsets[colIndx[i]]++;
				}
				int previousCount = colOffsets[0];
				colOffsets[0] = 0;
				for (int j = 1; j < sizedim1; j++)
				{
					int offset = colOffsets[j - 1] + previousCount;
					previousCount = colOffsets[j];
					colOffsets[j] = offset;
				}
				for (int row = 0; row < sizedim0; row++)
				{
					int cell = rowBegin[row];
					while (cell < rowBegin[row + 1])
					{
						int target = colOffsets[colIndx[cell]]++;
						index0List[target] = row;
						index1List[target] = colIndx[cell];
						valList[target] = val[cell];
						cell++;
					}
				}
				return;
			}
			int totalCells = CountCells;
			index1List = new ArrayList(colIndx);
			valList = new ArrayList(val);
			index0List = new ArrayList(totalCells);
			int currentRow = 0;
			while (index0List.Count < totalCells)
			{
				int cell = rowBegin[currentRow];
				int nextRow = currentRow + 1;
				while (cell < rowBegin[nextRow])
				{
					index0List.Add(currentRow);
					cell++;
				}
				currentRow = nextRow;
				if (currentRow >= sizedim0)
				{
					break;
				}
			}
		}
		
		/// <summary>
		/// Also obsolete as an error. For a single-column matrix index0List is built from rowBegin,
		/// otherwise from colIndx.
		/// </summary>
		[Obsolete("ExportToList is going away, use ExportToLists instead", true)]
		public virtual void ExportToList(out IList index0List, out IList valList)
		{
			if (sizedim1 == 1)
			{
				index0List = new ArrayList(rowBegin);
			}
			else
			{
				index0List = new ArrayList(colIndx);
			}
			valList = new ArrayList(val);
		}
		
		/// <summary>
		/// Returns one triple per stored cell. With SortOrder.SortedBy1 the triples are ordered by
		/// column, then row, using a counting sort; any other order returns them in storage order,
		/// by row and then column.
		/// </summary>
		public virtual void ExportToLists(out List<int> index0List, out List<int> index1List, out List<float> valList, SortOrder outputOrder)
		{
			if (outputOrder == SortOrder.SortedBy1)
			{
				int cellCount = CountCells;
				index0List = new List<int>(cellCount);
				index1List = new List<int>(cellCount);
				valList = new List<float>(cellCount);
				int[] colOffsets = new int[sizedim1];
				// The lists are pre-filled with placeholders so they can be written by index, and
				// the same loop counts the cells in each column.
				for (int i = 0; i < cellCount; i++)
				{
					index0List.Add(-1);
					index1List.Add(-1);
					valList.Add(0f);
					colOffsets[colIndx[i]]++;
				}
				// Turns per-column counts into starting offsets, with previousCount keeping the
				// count of the column just overwritten. Counts [1,0,2] become offsets [0,1,1].
				int previousCount = colOffsets[0];
				colOffsets[0] = 0;
				for (int j = 1; j < sizedim1; j++)
				{
					int offset = colOffsets[j - 1] + previousCount;
					previousCount = colOffsets[j];
					colOffsets[j] = offset;
				}
				// Rows are visited in ascending order, so rows come out ascending within each
				// column. Each placement advances that column's offset by one.
				for (int row = 0; row < sizedim0; row++)
				{
					int cell = rowBegin[row];
					while (cell < rowBegin[row + 1])
					{
						int target = colOffsets[colIndx[cell]]++;
						index0List[target] = row;
						index1List[target] = colIndx[cell];
						valList[target] = val[cell];
						cell++;
					}
				}
				return;
			}
			// Columns and values are already in row-major order, so only each cell's row has to be
			// expanded from rowBegin, one entry per cell in each row's range.
			int totalCells = CountCells;
			index1List = new List<int>(colIndx);
			index0List = new List<int>(totalCells);
			valList = new List<float>(val);
			int currentRow = 0;
			while (index0List.Count < totalCells)
			{
				int cell = rowBegin[currentRow];
				int nextRow = currentRow + 1;
				while (cell < rowBegin[nextRow])
				{
					index0List.Add(currentRow);
					cell++;
				}
				currentRow = nextRow;
				if (currentRow >= sizedim0)
				{
					break;
				}
			}
		}
		
		public virtual void ExportToLists(out List<int> index0List, out List<float> valList)
		{
			// For a single-column matrix the index list holds the row of each stored cell, read
			// from rowBegin.
			if (sizedim1 == 1)
			{
				index0List = ArrayHelpers.OffsetsToIndices(rowBegin, sizedim0);
			}
			else
			{
				index0List = new List<int>(colIndx);
			}
			valList = new List<float>(val);
		}
		
		/// <summary>
		/// Loads a matrix from a text file, replacing its dimensions and contents. MatrixMarket
		/// reads a header and then the size line, MatrixMarketNoHeader starts at the size line, and
		/// Coordinate takes one "row col [value]" line per entry and derives the dimensions from
		/// the largest indexes. Fields are split on spaces and commas. All these paths end by
		/// sorting the entries and rebuilding rowBegin. Other formats return with nothing changed,
		/// except Harwell_Boeing, which throws NotImplementedException.
		/// </summary>
		public virtual void ImportFromFile(string fileName, SparseFileFormat sff, [MarshalAs(UnmanagedType.U1)] bool zeroIndexing)
		{
			Exception ee = null;
			try
			{
				using (StreamReader streamReader = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read)))
				{
					IndexBuffer rowIndices = null;
					bool patternOnly = false;
					bool symmetric = false;
					bool skewSymmetric = false;
					// Default value for pattern files, which list positions without values.
					float value = 1f;
					string line = null;
					char[] separators = new char[2]
					{
						' ',
						','
					};
					string[] parts = null;
					int nRows = 0;
					int nCols = 0;
					int nEntries = 0;
					int row;
					int col;
					if (sff == SparseFileFormat.MatrixMarket || sff == SparseFileFormat.MatrixMarketNoHeader)
					{
						if (sff == SparseFileFormat.MatrixMarket)
						{
							if ((line = streamReader.ReadLine()) == null)
							{
								throw new FormatException("Error reading matrix data file");
							}
							// Header fields are banner, object, format, field and symmetry. The
							// file must be a coordinate matrix whose field is not complex and
							// whose symmetry is not hermitian.
							parts = line.Split(separators, 6, StringSplitOptions.RemoveEmptyEntries);
							if (parts[0] != "%%MatrixMarket" || parts[1].ToLower() != "matrix" || parts[2].ToLower() != "coordinate" || parts[3].ToLower() == "complex" || parts[4].ToLower() == "hermitian")
							{
								throw new FormatException("Error reading matrix data file");
							}
							// A pattern field means entries carry no value, so each stored cell
							// gets 1.
							patternOnly = (parts[3].ToLower() == "pattern") || patternOnly;
							if (parts[4].ToLower() == "symmetric")
							{
								symmetric = true;
							}
							else if (parts[4].ToLower() == "skew-symmetric")
							{
								skewSymmetric = true;
							}
						}
						// Skips comment lines starting with '%' up to the size line; reaching the
						// end of the file first throws FormatException.
						do
						{
							line = streamReader.ReadLine();
							if (line == null)
							{
								throw new FormatException("Error reading matrix data file");
							}
						}
						while (line[0] == '%');
						// The size line holds rows, columns and entry count, and each must be
						// positive.
						parts = line.Split(separators, 4, StringSplitOptions.RemoveEmptyEntries);
						nRows = int.Parse(parts[0]);
						nCols = int.Parse(parts[1]);
						nEntries = int.Parse(parts[2]);
						if (nRows <= 0 || nCols <= 0 || nEntries <= 0)
						{
							throw new InvalidDataException();
						}
						UnmanagedSingleList existing;
						// Symmetric and skew-symmetric files list one triangle, and every
						// off-diagonal entry also adds its mirror, so room for twice nEntries is
						// reserved.
						if (!symmetric && !skewSymmetric)
						{
							existing = val;
							if (existing == null || nEntries > existing.Capacity)
							{
								ulong capacity = (ulong)nEntries;
								val = new UnmanagedSingleList(capacity);
								colIndx = new IndexBuffer(capacity);
							}
							else
							{
								val.Clear();
								colIndx.Clear();
							}
						}
						else
						{
							existing = val;
							if (existing == null || nEntries * 2 > existing.Capacity)
							{
								ulong capacity = (ulong)(nEntries * 2);
								val = new UnmanagedSingleList(capacity);
								colIndx = new IndexBuffer(capacity);
							}
							else
							{
								val.Clear();
								colIndx.Clear();
							}
						}
						// rowBegin is reallocated only when the row count changes; its entries
						// from 1 upward are rewritten by the rebuild below.
						if (nRows != sizedim0)
						{
							rowBegin = new int[nRows + 1];
						}
						sizedim0 = nRows;
						sizedim1 = nCols;
						rowIndices = ((!symmetric && !skewSymmetric) ? new IndexBuffer((ulong)nEntries) : new IndexBuffer((ulong)(nEntries * 2)));
						// Two fields on the first data line also mark a pattern file; otherwise
						// its third field is the value, parsed as double and rounded to float.
						if ((line = streamReader.ReadLine()) != null)
						{
							parts = line.Split(separators, 4, StringSplitOptions.RemoveEmptyEntries);
							if (parts.Length == 2)
							{
								patternOnly = true;
							}
							else
							{
								value = (float)double.Parse(parts[2]);
							}
							row = int.Parse(parts[0]);
							col = int.Parse(parts[1]);
							AddMatrixMarketEntry(rowIndices, row, col, value, nRows, nCols, zeroIndexing, symmetric, skewSymmetric);
						}
						// Reads the remaining nEntries - 1 lines; running out early throws
						// InvalidDataException.
						for (int i = 1; i < nEntries; i++)
						{
							if ((line = streamReader.ReadLine()) == null)
							{
								throw new InvalidDataException();
							}
							if (patternOnly)
							{
								parts = line.Split(separators, 3, StringSplitOptions.RemoveEmptyEntries);
							}
							else
							{
								parts = line.Split(separators, 4, StringSplitOptions.RemoveEmptyEntries);
								value = (float)double.Parse(parts[2]);
							}
							row = int.Parse(parts[0]);
							col = int.Parse(parts[1]);
							AddMatrixMarketEntry(rowIndices, row, col, value, nRows, nCols, zeroIndexing, symmetric, skewSymmetric);
						}
					}
					else if (sff == SparseFileFormat.Coordinate)
					{
						// Counts the lines and then rewinds. DiscardBufferedData is needed because
						// the reader has already buffered text past the new stream position.
						int lineCount = 0;
						while ((line = streamReader.ReadLine()) != null)
						{
							lineCount++;
						}
						streamReader.DiscardBufferedData();
						streamReader.BaseStream.Seek(0L, SeekOrigin.Begin);
						nEntries = lineCount;
						UnmanagedSingleList existing = val;
						if (existing == null || lineCount > existing.Capacity)
						{
							ulong capacity = (ulong)lineCount;
							colIndx = new IndexBuffer(capacity);
							val = new UnmanagedSingleList(capacity);
						}
						else
						{
							colIndx.Clear();
							val.Clear();
						}
						rowIndices = new IndexBuffer((ulong)lineCount);
						if ((line = streamReader.ReadLine()) != null)
						{
							parts = line.Split(separators, 4, StringSplitOptions.RemoveEmptyEntries);
							if (parts.Length == 2)
							{
								patternOnly = true;
							}
							else
							{
								value = (float)double.Parse(parts[2]);
							}
							row = int.Parse(parts[0]);
							col = int.Parse(parts[1]);
							// Zero-based indexes must be nonnegative and one-based ones at least
							// 1; one-based indexes are stored minus one. The dimensions grow to
							// cover the largest index, so one-based (5,3) makes the matrix at
							// least 5 x 3.
							if (zeroIndexing)
							{
								if (row < 0 || col < 0)
								{
									throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
								}
								rowIndices.Add(row);
								colIndx.Add(col);
								nRows = row + 1;
								nCols = col + 1;
							}
							else
							{
								if (row <= 0 || col <= 0)
								{
									throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
								}
								rowIndices.Add(row - 1);
								colIndx.Add(col - 1);
								nRows = row;
								nCols = col;
							}
							val.Add(value);
						}
						while ((line = streamReader.ReadLine()) != null)
						{
							if (patternOnly)
							{
								parts = line.Split(separators, 3, StringSplitOptions.RemoveEmptyEntries);
							}
							else
							{
								parts = line.Split(separators, 4, StringSplitOptions.RemoveEmptyEntries);
								value = (float)double.Parse(parts[2]);
							}
							row = int.Parse(parts[0]);
							col = int.Parse(parts[1]);
							if (zeroIndexing)
							{
								if (row < 0 || col < 0)
								{
									throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
								}
								rowIndices.Add(row);
								colIndx.Add(col);
								nRows = Math.Max(nRows, row + 1);
								nCols = Math.Max(nCols, col + 1);
							}
							else
							{
								if (row <= 0 || col <= 0)
								{
									throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
								}
								rowIndices.Add(row - 1);
								colIndx.Add(col - 1);
								nRows = Math.Max(nRows, row);
								nCols = Math.Max(nCols, col);
							}
							val.Add(value);
						}
						// Only a change in the row count triggers a new rowBegin; sizedim1 is
						// always updated.
						if (nRows != sizedim0)
						{
							sizedim0 = nRows;
							rowBegin = new int[nRows + 1];
						}
						sizedim1 = nCols;
					}
					else
					{
						if (sff == SparseFileFormat.Harwell_Boeing)
						{
							throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
						}
						return;
					}
					// Shared rebuild: sort the entries by row, sort each row's run by column,
					// merge repeated positions by summing, then set rowBegin from the sorted rows.
					// Rows with no cells take the start of the next stored cell.
					int currentRow = 0;
					int rowStart = 0;
					int count = val.Count;
					global::ArrayHelpers.SortByKeys(rowIndices, colIndx, val, 0, count - 1);
					for (int k = 0; k < count; k++)
					{
						if (rowIndices[k] > currentRow)
						{
							if (k > rowStart + 1)
							{
								global::ArrayHelpers.SortByKeys(colIndx, val, rowStart, k - 1);
							}
							rowStart = k;
							currentRow = rowIndices[k];
						}
					}
					// The last run ends at the buffer end, so it is sorted after the loop.
					if (count > rowStart + 1)
					{
						global::ArrayHelpers.SortByKeys(colIndx, val, rowStart, count - 1);
					}
					SparseArrayBaseSingle.SumDuplicates(rowIndices, colIndx, val);
					count = CountCells;
					currentRow = 0;
					for (int k = 0; k < count; k++)
					{
						if (rowIndices[k] > currentRow)
						{
							for (int r = currentRow + 1; r <= rowIndices[k]; r++)
							{
								rowBegin[r] = k;
							}
							currentRow = rowIndices[k];
						}
					}
					for (int r = currentRow + 1; r <= sizedim0; r++)
					{
						rowBegin[r] = count;
					}
				}
			}
			catch (Exception ex)
			{
				ee = ex;
				throw ee;
			}
		}
		
		/// <summary>
		/// Checks one MatrixMarket entry against the declared size, converts one-based indexes to
		/// zero-based, and appends it. Off-diagonal entries in symmetric files also add the
		/// mirrored cell, negated for skew-symmetric files: one-based (3,1,2.5) in a skew-symmetric
		/// file stores (2,0,2.5) and (0,2,-2.5).
		/// </summary>
		private void AddMatrixMarketEntry(IndexBuffer rowIndices, int row, int col, float value, int nRows, int nCols, bool zeroIndexing, bool symmetric, bool skewSymmetric)
		{
			if (zeroIndexing)
			{
				if (row < 0 || col < 0 || row >= nRows || col >= nCols)
				{
					throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
				}
			}
			else
			{
				if (row <= 0 || col <= 0 || row > nRows || col > nCols)
				{
					throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
				}
				row--;
				col--;
			}
			rowIndices.Add(row);
			colIndx.Add(col);
			val.Add(value);
			if (row != col)
			{
				if (symmetric)
				{
					rowIndices.Add(col);
					colIndx.Add(row);
					val.Add(value);
				}
				else if (skewSymmetric)
				{
					rowIndices.Add(col);
					colIndx.Add(row);
					val.Add(-value);
				}
			}
		}
		
		/// <summary>
		/// Appends one row's text. With truncation on and maxLength m, it prints columns 0..m-1,
		/// then " ...k cols... " when the row has more than 2m columns (k = columns - 2m), then the
		/// last m columns, starting no earlier than m. For m = 3 and 10 columns this prints 0-2,
		/// "...4 cols...", then 7-9; for 5 columns it prints 0-2 and then 3-4, so nothing repeats.
		/// </summary>
		private void BuildRowString(StringBuilder sb, int row)
		{
			int maxLength = ArrayInternalSettings.GetMaxOutputLength();
			if (!ArrayInternalSettings.GetTruncateMatrixOutput())
			{
				maxLength = sizedim1;
			}
			if (row != 0)
			{
				sb.Append(" ");
			}
			for (int i = 0; i < Math.Min(maxLength, sizedim1); i++)
			{
				string formatted = SingleOps.FormatVal(Get(row, i));
				sb.Append(formatted + " ");
			}
			int shownCount = maxLength * 2;
			int colCount = sizedim1;
			if (colCount > shownCount)
			{
				sb.Append(string.Format(" ...{0} cols... ", colCount - shownCount));
			}
			int tailStart = Math.Max(maxLength, sizedim1 - maxLength);
			if (tailStart < sizedim1)
			{
				for (int j = tailStart; j < sizedim1; j++)
				{
					string formatted = SingleOps.FormatVal(Get(row, j));
					sb.Append(formatted + " ");
				}
			}
			// The trailing space is dropped, and every row except the matrix's last ends with a
			// semicolon and a newline.
			if (row != sizedim0 - 1)
			{
				sb.Remove(sb.Length - 1, 1);
				sb.Append(";\n");
			}
			else
			{
				sb.Remove(sb.Length - 1, 1);
			}
		}
		
		/// <summary>
		/// Renders the matrix in brackets ending with "];", applying to rows the same head,
		/// ellipsis and tail scheme that BuildRowString applies to columns. With maxLength 2 and 6
		/// rows it shows rows 0-1, " ...2 rows...", then rows 4-5. With truncation off every row is
		/// shown.
		/// </summary>
		public override string ToString()
		{
			int maxLength = ArrayInternalSettings.GetMaxOutputLength();
			if (!ArrayInternalSettings.GetTruncateMatrixOutput())
			{
				maxLength = sizedim0;
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("[");
			for (int i = 0; i < Math.Min(maxLength, sizedim0); i++)
			{
				BuildRowString(stringBuilder, i);
			}
			int shownCount = maxLength * 2;
			int rowCount = sizedim0;
			if (rowCount > shownCount)
			{
				stringBuilder.Append(string.Format(" ...{0} rows...\n", rowCount - shownCount));
			}
			int tailStart = Math.Max(maxLength, sizedim0 - maxLength);
			if (tailStart < sizedim0)
			{
				for (int j = tailStart; j < sizedim0; j++)
				{
					BuildRowString(stringBuilder, j);
				}
			}
			stringBuilder.Append("];");
			return stringBuilder.ToString();
		}
		
		/// <summary>
		/// Storage position of (i,j), found by binary search of row i's column range; a negative
		/// result means the cell is not stored. Indexes are not bounds-checked.
		/// </summary>
		internal int FindIndex(int i, int j)
		{
			int start = rowBegin[i];
			return colIndx.BinarySearch(start, rowBegin[i + 1] - start, j, null);
		}
		
		/// <summary>
		/// For vectors: when sizedim0 is 1, idx is a column of row 0; otherwise it is a row with
		/// column 0.
		/// </summary>
		internal float Get(int idx)
		{
			if (sizedim0 == 1)
			{
				return Get(0, idx);
			}
			return Get(idx, 0);
		}
		
		/// <summary>
		/// Binary search in row i's cells; a cell that is not stored reads as 0.
		/// </summary>
		internal float Get(int i, int j)
		{
			int start = rowBegin[i];
			int position = colIndx.BinarySearch(start, rowBegin[i + 1] - start, j, null);
			if (position >= 0)
			{
				return val[position];
			}
			return 0f;
		}
		
		internal void Set(int idx, float val)
		{
			if (sizedim0 == 1)
			{
				Set(0, idx, val);
			}
			else
			{
				Set(idx, 0, val);
			}
		}
		
		/// <summary>
		/// Overwrites an existing cell, even with 0, which then stays stored. A missing cell is
		/// inserted only for a nonzero value: the negative search result is the complement of the
		/// insertion point, and every later row start rises by one. For example, setting (1,3)
		/// where row 1 occupies cells 2-3 with columns 1 and 4 inserts at 3, and
		/// rowBegin[2..sizedim0] each rise by 1.
		/// </summary>
		internal void Set(int i, int j, float value)
		{
			int nextRow = i + 1;
			int start = rowBegin[i];
			int position = colIndx.BinarySearch(start, rowBegin[nextRow] - start, j, null);
			if (position >= 0)
			{
				val[position] = value;
			}
			else if (value != 0f)
			{
				int insertAt = ~position;
				val.Insert(insertAt, value);
				colIndx.Insert(insertAt, j);
				for (int k = nextRow; k <= sizedim0; k++)
				{
					rowBegin[k]++;
				}
			}
		}
		
		/// <summary>
		/// Row-major key, row times the column count plus the column; DecodeLocationHash inverts
		/// it. With 4 columns, (2,1) becomes 9, and 9 decodes back to (2,1).
		/// </summary>
		private int GetLocationHash(int i, int j)
		{
			return sizedim1 * i + j;
		}
		
		private unsafe void DecodeLocationHash(I hash, I* i, I* j)
		{
			*i = hash / sizedim1;
			*j = hash % sizedim1;
		}
		
		/// <summary>
		/// Builds value and column lists over row rowidx's range of val and colIndx, from its row
		/// start for its cell count, and passes them with the column count to
		/// CsrSingleGaussElimination.
		/// </summary>
		public virtual unsafe ISparseArray<float> GetRowSparse(int rowidx)
		{
			CheckRowIndex(rowidx);
			int start = rowBegin[rowidx];
			int length = rowBegin[rowidx + 1] - start;
			UnmanagedSingleList values = new UnmanagedSingleList(start, val.memoryPointer, length);
			IndexBuffer columns = new IndexBuffer(start, colIndx.pMem, length);
			return new CsrSingleGaussElimination(sizedim1, columns, values, true);
		}
		
		/// <summary>
		/// Builds a sizedim0 x 1 result by searching each row for the column. Rows are visited in
		/// order, so SortedInsertor can append directly.
		/// </summary>
		public virtual ISparseArray<float> GetColSparse(int colidx)
		{
			CheckColIndex(colidx);
			CsrSingleGaussElimination result = new CsrSingleGaussElimination(sizedim0, 1);
			SortedInsertor insertor = new SortedInsertor(result);
			bool completed = false;
			try
			{
				for (int i = 0; i < sizedim0; i++)
				{
					int start = rowBegin[i];
					int length = rowBegin[i + 1] - start;
					if (length > 0)
					{
						int position = colIndx.BinarySearch(start, length, colidx, null);
						if (position >= 0)
						{
							insertor.Insert(i, 0, val[position]);
						}
					}
					else if (rowBegin[i] == CountCells)
					{
						// An empty row that starts at the cell count means every later row is
						// empty too, because row starts never decrease, so the scan stops.
						break;
					}
				}
				completed = true;
			}
			finally
			{
				if (!completed)
				{
					insertor.Dispose();
				}
			}
			insertor.Dispose();
			return result;
		}
		
		/// <summary>
		/// Copies the requested rows, in the order given and with repeats allowed, into a new
		/// rowsToGet.Count x sizedim1 matrix. Each row's column and value range is appended, and
		/// the running cell count becomes the next row start. The list must be non-empty and no
		/// longer than the row count, or ArgumentException is thrown.
		/// </summary>
		public virtual unsafe ISparseArray<float> GetRowsSparse(IList<int> rowsToGet)
		{
			if (rowsToGet.Count <= sizedim0 && rowsToGet.Count != 0)
			{
				CsrSingleGaussElimination result = new CsrSingleGaussElimination(rowsToGet.Count, sizedim1);
				result.rowBegin[0] = 0;
				for (int i = 0; i < rowsToGet.Count; i++)
				{
					int row = rowsToGet[i];
					CheckRowIndex(row);
					int start = rowBegin[row];
					int length = rowBegin[row + 1] - start;
					IndexBuffer columns = new IndexBuffer(start, colIndx.pMem, length);
					result.colIndx.AddRange(columns.pMem, columns.Count);
					UnmanagedSingleList values = new UnmanagedSingleList(start, val.memoryPointer, length);
					result.val.AddRange(values.memoryPointer, values.Count);
					result.rowBegin[i + 1] = result.CountCells;
				}
				return result;
			}
			throw new ArgumentException(ArrayExceptStrings.invalidSize);
		}
		
		/// <summary>
		/// Builds a sizedim0 x colsToGet.Count matrix whose column j holds source column
		/// colsToGet[j]. Cells are inserted in (row, j) order, which SortedInsertor requires. The
		/// same size rule as GetRowsSparse applies.
		/// </summary>
		public virtual ISparseArray<float> GetColsSparse(IList<int> colsToGet)
		{
			if (colsToGet.Count <= sizedim1 && colsToGet.Count != 0)
			{
				CsrSingleGaussElimination result = new CsrSingleGaussElimination(sizedim0, colsToGet.Count);
				SortedInsertor insertor = new SortedInsertor(result);
				bool completed = false;
				try
				{
					for (int i = 0; i < sizedim0; i++)
					{
						for (int j = 0; j < colsToGet.Count; j++)
						{
							int col = colsToGet[j];
							CheckColIndex(col);
							int start = rowBegin[i];
							int length = rowBegin[i + 1] - start;
							if (length > 0)
							{
								int position = colIndx.BinarySearch(start, length, col, null);
								if (position >= 0)
								{
									insertor.Insert(i, j, val[position]);
								}
							}
							else if (rowBegin[i] == CountCells)
							{
								break;
							}
						}
					}
					completed = true;
				}
				finally
				{
					if (!completed)
					{
						insertor.Dispose();
					}
				}
				insertor.Dispose();
				return result;
			}
			throw new ArgumentException(ArrayExceptStrings.invalidSize);
		}
		
		/// <summary>
		/// Value at a storage position, not a matrix position; positions outside the stored cells
		/// read as 0.
		/// </summary>
		public virtual float GetCellValue(int cellIndex)
		{
			int count = val.Count;
			if (cellIndex >= 0 && cellIndex < count)
			{
				return val[cellIndex];
			}
			return 0f;
		}
		
		/// <summary>
		/// Like FindIndex but with bounds checks; it returns the storage position, or a negative
		/// value when the cell is not stored.
		/// </summary>
		public virtual int GetCellIndex(int i, int j)
		{
			CheckRowIndex(i);
			CheckColIndex(j);
			int start = rowBegin[i];
			return colIndx.BinarySearch(start, rowBegin[i + 1] - start, j, null);
		}
		
		/// <summary>
		/// Number of stored cells in the row, explicit zeros included.
		/// </summary>
		public virtual int RowLength(int row)
		{
			CheckRowIndex(row);
			return rowBegin[row + 1] - rowBegin[row];
		}
		
		/// <summary>
		/// Scans every stored cell, because compressed rows keep no per-column index.
		/// </summary>
		public virtual int ColumnLength(int col)
		{
			int count = 0;
			CheckColIndex(col);
			for (int i = 0; i < colIndx.Count; i++)
			{
				if (colIndx[i] == col)
				{
					count++;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Swaps two rows in place. After ordering them so row1 &lt; row2, the first min(length)
		/// cells are exchanged pairwise. The longer row's leftover cells then move to the end of
		/// the other row's new content, and the starts of rows row1+1 through row2 shift by the
		/// length difference.
		/// </summary>
		public virtual void SwapRows(int row1, int row2)
		{
			CheckRowIndex(row1);
			CheckRowIndex(row2);
			if (row1 == row2)
			{
				return;
			}
			if (row1 > row2)
			{
				int largerRow = row1;
				row1 = row2;
				row2 = largerRow;
			}
			int pos1 = rowBegin[row1];
			int pos2 = rowBegin[row2];
			int length1 = rowBegin[row1 + 1] - pos1;
			int length2 = rowBegin[row2 + 1] - pos2;
			int common = Math.Min(length1, length2);
			for (int n = 0; n < common; n++)
			{
				float value = val[pos1];
				val[pos1] = val[pos2];
				val[pos2] = value;
				int col = colIndx[pos1];
				colIndx[pos1] = colIndx[pos2];
				colIndx[pos2] = col;
				pos1++;
				pos2++;
			}
			int extra = Math.Abs(length2 - length1);
			if (extra <= 0)
			{
				return;
			}
			float[] movedValues = new float[extra];
			int[] movedCols = new int[extra];
			// Row1 was longer. Its leftover cells move to the end of row2's region, which has
			// shifted left by extra after the removal, so the starts in between drop by extra.
			// With lengths 3 and 1, one pair swaps and two cells move.
			if (length1 > length2)
			{
				long count = extra;
				long index = pos1;
				val.CopyTo(index, movedValues, 0, count);
				colIndx.CopyTo(index, movedCols, 0, count);
				val.RemoveRange(pos1, extra);
				colIndx.RemoveRange(pos1, extra);
				val.InsertRange(pos2 - extra, movedValues);
				colIndx.InsertRange(pos2 - extra, movedCols);
				extra = -extra;
			}
			else if (length2 > length1)
			{
				// Row2 was longer. Its leftover cells move to just after row1's swapped cells; the
				// removal happens first at the later position, so pos1 stays valid, and the starts
				// in between rise by extra.
				long count = extra;
				long index = pos2;
				val.CopyTo(index, movedValues, 0, count);
				colIndx.CopyTo(index, movedCols, 0, count);
				val.RemoveRange(pos2, extra);
				colIndx.RemoveRange(pos2, extra);
				val.InsertRange(pos1, movedValues);
				colIndx.InsertRange(pos1, movedCols);
			}
			for (int i = row1 + 1; i <= row2; i++)
			{
				rowBegin[i] += extra;
			}
		}
		
		/// <summary>
		/// Removes stored cells whose value is 0, sliding the survivors left by the number removed
		/// so far. Each row start is lowered before that row's cells are scanned, while the loop
		/// still reads the old start of the next row, which is only updated in the next iteration.
		/// </summary>
		public virtual void RemoveZeros()
		{
			int removed = 0;
			int cellCount = CountCells;
			for (int i = 0; i < sizedim0; i++)
			{
				int cell = rowBegin[i];
				rowBegin[i] = cell - removed;
				while (cell < rowBegin[i + 1])
				{
					if (val[cell] != 0f)
					{
						if (removed > 0)
						{
							int target = cell - removed;
							val[target] = val[cell];
							colIndx[target] = colIndx[cell];
						}
					}
					else
					{
						removed++;
					}
					cell++;
				}
			}
			// The end entry becomes the new cell count, and the surplus tail of both buffers is
			// then cut off.
			rowBegin[sizedim0] -= removed;
			int index = cellCount - removed;
			val.RemoveRange(index, removed);
			colIndx.RemoveRange(index, removed);
		}
		
		/// <summary>
		/// Queues a value for (i,j) in accumVals under a row-major key; a second call for the same
		/// cell replaces the first. Storage does not change until CommitValues.
		/// </summary>
		public virtual void AccumulateValue(int i, int j, float val)
		{
			if (accumVals == null)
			{
				accumVals = new SortedDictionary<int, float>();
			}
			CheckRowIndex(i);
			CheckColIndex(j);
			int key = sizedim1 * i + j;
			if (accumVals.ContainsKey(key))
			{
				accumVals[key] = val;
			}
			else
			{
				accumVals.Add(key, val);
			}
		}
		
		/// <summary>
		/// Vector form, mapping idx to a position the same way as Get(int).
		/// </summary>
		public virtual void AccumulateValue(int idx, float val)
		{
			if (sizedim0 == 1)
			{
				AccumulateValue(0, idx, val);
			}
			else
			{
				AccumulateValue(idx, 0, val);
			}
		}
		
		/// <summary>
		/// Merges queued values into storage. Every stored cell without a queued value is added to
		/// accumVals, storage is cleared and sized for the merged count, and all entries are
		/// inserted in key order. SortedDictionary yields its keys ascending, which is row-major
		/// order, as SortedInsertor needs. Queued zeros are inserted too and remain stored cells.
		/// accumVals is reset to null afterwards.
		/// </summary>
		public virtual void CommitValues()
		{
			if (accumVals != null)
			{
				// row is one past the current cell's row: it advances until cell lies below
				// rowBegin[row], passing over empty rows, so row - 1 is the cell's row.
				int row = 1;
				for (int cell = 0; cell < CountCells; cell++)
				{
					if (cell >= rowBegin[row])
					{
						int rowCount = sizedim0;
						while (row <= rowCount)
						{
							row++;
							if (cell < rowBegin[row])
							{
								break;
							}
						}
					}
					int col = colIndx[cell];
					int key = sizedim1 * (row - 1) + col;
					if (!accumVals.ContainsKey(key))
					{
						accumVals.Add(key, val[cell]);
					}
				}
				colIndx.Clear();
				val.Clear();
				System.Array.Clear(rowBegin, 0, sizedim0 + 1);
				// Capacity is rounded up to a multiple of 131072, as elsewhere.
				colIndx.Capacity = (accumVals.Count + 131071 & -131072);
				val.Capacity = (accumVals.Count + 131071 & -131072);
				SortedInsertor insertor = new SortedInsertor(this);
				bool completed = false;
				try
				{
					foreach (int key in accumVals.Keys)
					{
						int width = sizedim1;
						int targetRow = key / width;
						int targetCol = key % width;
						insertor.Insert(targetRow, targetCol, accumVals[key]);
					}
					accumVals = null;
					completed = true;
				}
				finally
				{
					if (!completed)
					{
						insertor.Dispose();
					}
				}
				insertor.Dispose();
			}
		}
		
		/// <summary>
		/// Reads each listed entry after bounds checks, with cells that are not stored read as 0,
		/// and returns the values in a new sparse array built from the list.
		/// </summary>
		public virtual IArray<float> GetEntries(IEnumerable<IArrayEntry> entries)
		{
			List<float> list = new List<float>();
			using (IEnumerator<IArrayEntry> enumerator = entries.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IArrayEntry current = enumerator.Current;
					int row = current.Row;
					int col = current.Col;
					CheckRowIndex(row);
					CheckColIndex(col);
					list.Add(Get(current.Row, current.Col));
				}
			}
			return new CsrSingleGaussElimination(list);
		}
		
		/// <summary>
		/// Writes value to each listed entry through Set, so writing 0 creates no new cells.
		/// </summary>
		public virtual void SetEntries(float value, IEnumerable<IArrayEntry> entries)
		{
			using (IEnumerator<IArrayEntry> enumerator = entries.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IArrayEntry current = enumerator.Current;
					int row = current.Row;
					int col = current.Col;
					CheckRowIndex(row);
					CheckColIndex(col);
					Set(current.Row, current.Col, value);
				}
			}
		}
		
		/// <summary>
		/// Each row as a 1 x size1 sparse copy.
		/// </summary>
		public virtual IEnumerable<IArray<float>> Rows
		{
			get
			{
				return new RowEnumerator(this);
			}
		}
		
		/// <summary>
		/// Each column as a size0 x 1 sparse copy.
		/// </summary>
		public virtual IEnumerable<IArray<float>> Cols
		{
			get
			{
				return new ColEnumerator(this);
			}
		}
		
		/// <summary>
		/// Stored cells only, in storage order.
		/// </summary>
		public virtual IEnumerable<ArrayEntry<float>> Elements
		{
			get
			{
				return new SparseArrayElementEnumerator(this);
			}
		}
		
		public virtual IEnumerable<ArrayEntry<float>> ColumnElements(int colidx)
		{
			CheckColIndex(colidx);
			return new SparseArrayColumnEnumerator(colidx, this);
		}
		
		public virtual IEnumerable<ArrayEntry<float>> RowElements(int rowidx)
		{
			CheckRowIndex(rowidx);
			return new SparseArrayRowEnumerator(rowidx, this);
		}
		
		public virtual IEnumerable<IArray<float>> AlongDim(int dim)
		{
			throw new NotImplementedException();
		}
		
		/// <summary>
		/// Enumerates every position in row-major order, zeros included.
		/// </summary>
		public virtual IEnumerator<float> GetEnumerator()
		{
			return new SparseArrayEnumerator(this);
		}
		
		public virtual IEnumerator GetEnumeratorObj()
		{
			return new SparseArrayEnumerator(this);
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumeratorObj();
		}
		
		public virtual object SyncRoot
		{
			get
			{
				return this;
			}
		}
		
		public virtual bool IsSynchronized
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// The collection and list members from here through IList&lt;float&gt;.RemoveAt throw
		/// NotImplementedException, except Count, IsReadOnly and IsFixedSize.
		/// </summary>
		void ICollection.CopyTo(System.Array arr, int startIndex)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}
		
		public virtual int Add(object val)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}
		
		public virtual void Clear()
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		bool IList.Contains(object val)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}
		
		object IList.this[int index]
		{
			get
			{
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			}
			set
			{
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			}
		}
		
		public virtual int IndexOf(object val)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}
		
		public virtual void Insert(int index, object val)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}
		
		public virtual void Remove(object val)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}
		
		public virtual void RemoveAt(int index)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}
		
		/// <summary>
		/// Logical element count size0 * size1, not the stored cell count.
		/// </summary>
		public virtual int Count => size0 * size1;
		
		public virtual bool IsReadOnly
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return false;
			}
		}
		
		public virtual bool IsFixedSize
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return true;
			}
		}
		
		void ICollection<float>.Add(float val)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}
		
		void ICollection<float>.Clear()
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Contains(float val)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}
		
		public virtual void CopyTo(float[] arr, int startIndex)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}
		
		int IList<float>.IndexOf(float val)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}
		
		void IList<float>.Insert(int index, float val)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		bool ICollection<float>.Remove(float val)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}
		
		void IList<float>.RemoveAt(int index)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}
		
		/// <summary>
		/// Indexer by entry: Get and Set with bounds checks.
		/// </summary>
		public virtual float this[IArrayEntry entry]
		{
			get
			{
				int row = entry.Row;
				int col = entry.Col;
				CheckRowIndex(row);
				CheckColIndex(col);
				return Get(row, col);
			}
			set
			{
				int row = entry.Row;
				int col = entry.Col;
				CheckRowIndex(row);
				CheckColIndex(col);
				Set(row, col, value);
			}
		}
		
		/// <summary>
		/// Vectors, where one dimension is 1, take exactly one index and matrices exactly two; any
		/// other count throws ArgumentException.
		/// </summary>
		public virtual float this[IList<int> indices]
		{
			get
			{
				if (sizedim0 != 1 && sizedim1 != 1)
				{
					if (indices.Count == 2)
					{
						return this[indices[0], indices[1]];
					}
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
				}
				if (indices.Count != 1)
				{
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
				}
				return this[indices[0]];
			}
			set
			{
				if (sizedim0 != 1 && sizedim1 != 1)
				{
					if (indices.Count == 2)
					{
						this[indices[0], indices[1]] = value;
						return;
					}
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
				}
				if (indices.Count != 1)
				{
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
				}
				this[indices[0]] = value;
			}
		}
		
		/// <summary>
		/// Works only for vectors: a 1 x n vector maps idx to a column, an n x 1 vector maps it to
		/// a row.
		/// </summary>
		public virtual float this[int idx]
		{
			get
			{
				if (sizedim0 != 1 && sizedim1 != 1)
				{
					throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
				}
				CheckIndex(idx);
				float result;
				if (sizedim0 == 1)
				{
					result = Get(0, idx);
				}
				else
				{
					result = Get(idx, 0);
				}
				return result;
			}
			set
			{
				if (sizedim0 != 1 && sizedim1 != 1)
				{
					throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
				}
				CheckIndex(idx);
				if (sizedim0 == 1)
				{
					Set(0, idx, value);
				}
				else
				{
					Set(idx, 0, value);
				}
			}
		}
		
		/// <summary>
		/// Two-index access with bounds checks; setting 0 on a cell that is not stored stores
		/// nothing.
		/// </summary>
		public virtual float this[int idx0, int idx1]
		{
			get
			{
				CheckRowIndex(idx0);
				CheckColIndex(idx1);
				return Get(idx0, idx1);
			}
			set
			{
				CheckRowIndex(idx0);
				CheckColIndex(idx1);
				Set(idx0, idx1, value);
			}
		}
		
		/// <summary>
		/// Resolves the ISlice objects to start, stop and step and calls the six-argument form; a
		/// vector's missing dimension is fixed to index 0.
		/// </summary>
		public virtual IArray<float> GetSliceDeep(IList<ISlice> slices)
		{
			if (sizedim0 != 1 && sizedim1 != 1)
			{
				if (slices.Count != NumDim)
				{
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
				}
				ISlice rowSlice = slices[0];
				ISlice colSlice = slices[1];
				return GetSliceDeep(rowSlice.Start(size0), rowSlice.Stop(size0), rowSlice.Step(), colSlice.Start(size1), colSlice.Stop(size1), colSlice.Step());
			}
			if (slices.Count != 1)
			{
				throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
			}
			ISlice slice = slices[0];
			if (sizedim0 == 1)
			{
				return GetSliceDeep(0, 0, 1, slice.Start(size1), slice.Stop(size1), slice.Step());
			}
			return GetSliceDeep(slice.Start(size0), slice.Stop(size0), slice.Step(), 0, 0, 1);
		}
		
		/// <summary>
		/// Copies a stepped sub-range into a new sparse matrix. Negative first or last indexes
		/// count from the end. The counts are (last - first) / step + 1, so first 1, last 7, step 3
		/// gives rows 1, 4 and 7, and first 7, last 1, step -3 gives 7, 4 and 1. CheckSliceRange
		/// validates the ranges before they are used.
		/// </summary>
		public virtual IArray<float> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
		{
			int rowCount = sizedim0;
			int rowFirst = firstRow;
			if (firstRow < 0)
			{
				rowFirst = rowCount + firstRow;
			}
			int rowLast = lastRow;
			if (lastRow < 0)
			{
				rowLast = rowCount + lastRow;
			}
			int colCount = sizedim1;
			int colFirst = firstCol;
			if (firstCol < 0)
			{
				colFirst = colCount + firstCol;
			}
			int colLast = lastCol;
			if (lastCol < 0)
			{
				colLast = colCount + lastCol;
			}
			global::ArrayHelpers.CheckSliceRange(rowFirst, rowLast, stepRow, rowCount, colFirst, colLast, stepCol, colCount);
			int resultRows = (rowLast - rowFirst) / stepRow + 1;
			int resultCols = (colLast - colFirst) / stepCol + 1;
			CsrSingleGaussElimination result = new CsrSingleGaussElimination(resultRows, resultCols);
			SortedInsertor insertor = new SortedInsertor(result);
			bool completed = false;
			try
			{
				int sourceRow = rowFirst;
				// With increasing columns, a cursor walks forward through the row's sorted cells
				// as the target column rises, so each row is scanned once. With decreasing columns
				// it walks backward from the row's end instead.
				if (stepCol > 0)
				{
					for (int i = 0; i < resultRows; i++)
					{
						int position = rowBegin[sourceRow];
						int end = rowBegin[sourceRow + 1];
						if (position < end)
						{
							int col = colFirst;
							for (int j = 0; j < resultCols; j++)
							{
								while (position < end && colIndx[position] < col)
								{
									position++;
								}
								// No stored cell remains at or beyond the target column, so the
								// rest of this output row is empty.
								if (position >= end)
								{
									break;
								}
								// Stored cells for which IsNull returns true are not copied.
								if (colIndx[position] == col && !IsNull(val[position]))
								{
									insertor.Insert(i, j, val[position]);
								}
								col += stepCol;
							}
						}
						sourceRow += stepRow;
					}
				}
				else
				{
					for (int i = 0; i < resultRows; i++)
					{
						int start = rowBegin[sourceRow];
						int end = rowBegin[sourceRow + 1];
						int position = end - 1;
						if (start < end)
						{
							int col = colFirst;
							for (int j = 0; j < resultCols; j++)
							{
								while (position >= start && colIndx[position] > col)
								{
									position--;
								}
								// No stored cell remains at or below the target column, so the
								// rest of this output row is empty.
								if (position < start)
								{
									break;
								}
								if (colIndx[position] == col && !IsNull(val[position]))
								{
									insertor.Insert(i, j, val[position]);
								}
								col += stepCol;
							}
						}
						sourceRow += stepRow;
					}
				}
				completed = true;
			}
			finally
			{
				if (!completed)
				{
					insertor.Dispose();
				}
			}
			insertor.Dispose();
			return result;
		}
		
		public virtual IArray<float> GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
		{
			return GetSliceDeep(firstRow, lastRow, 1, firstCol, lastCol, 1);
		}
		
		public virtual IArray<float> GetSliceDeep(int firstIndex, int lastIndex)
		{
			return GetSliceDeep(firstIndex, lastIndex, 1);
		}
		
		/// <summary>
		/// One-index slice of a vector. It builds the index list first, first + step, ... and
		/// passes it to GetRowsSparse for a column vector or GetColsSparse for a row vector,
		/// keeping the vector's orientation.
		/// </summary>
		public virtual IArray<float> GetSliceDeep(int firstIndex, int lastIndex, int step)
		{
			if (sizedim0 != 1 && sizedim1 != 1)
			{
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			}
			bool isColumn = sizedim1 == 1;
			long length = isColumn ? sizedim0 : sizedim1;
			int first = firstIndex;
			if (firstIndex < 0)
			{
				first = (int)length + firstIndex;
			}
			int last = lastIndex;
			if (lastIndex < 0)
			{
				last = (int)length + lastIndex;
			}
			global::ArrayHelpers.CheckSliceRange(first, last, step, length);
			int count = (last - first) / step + 1;
			List<int> indices = new List<int>(count);
			int index = first;
			for (int i = 0; i < count; i++)
			{
				indices.Add(index);
				index += step;
			}
			if (isColumn)
			{
				return GetRowsSparse(indices);
			}
			return GetColsSparse(indices);
		}
		
		/// <summary>
		/// The GetSlice overloads throw NotImplementedException; sparse slices come from
		/// GetSliceDeep.
		/// </summary>
		public virtual IArray<float> GetSlice(IList<ISlice> slices)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}
		
		public virtual IArray<float> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}
		
		public virtual IArray<float> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}
		
		public virtual IArray<float> GetSlice(int firstIndex, int lastIndex, int step)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}
		
		public virtual IArray<float> GetSlice(int firstIndex, int lastIndex)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}
		
		/// <summary>
		/// Queues value for every selected position and commits once, so storage is rebuilt a
		/// single time; a value of 0 becomes stored zero cells.
		/// </summary>
		public virtual void SetSlice(float value, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
		{
			int rowFirst = firstRow;
			if (firstRow < 0)
			{
				rowFirst = sizedim0 + firstRow;
			}
			int rowLast = lastRow;
			if (lastRow < 0)
			{
				rowLast = sizedim0 + lastRow;
			}
			int colFirst = firstCol;
			if (firstCol < 0)
			{
				colFirst = sizedim1 + firstCol;
			}
			int colLast = lastCol;
			if (lastCol < 0)
			{
				colLast = sizedim1 + lastCol;
			}
			global::ArrayHelpers.CheckSliceRange(rowFirst, rowLast, stepRow, sizedim0, colFirst, colLast, stepCol, sizedim1);
			int rowCount = (rowLast - rowFirst) / stepRow + 1;
			int colCount = (colLast - colFirst) / stepCol + 1;
			int row = rowFirst;
			for (int i = 0; i < rowCount; i++)
			{
				int col = colFirst;
				for (int j = 0; j < colCount; j++)
				{
					AccumulateValue(row, col, value);
					col += stepCol;
				}
				row += stepRow;
			}
			CommitValues();
		}
		
		/// <summary>
		/// Copies arrayToCopy into the selected positions; its size0 and size1 must equal the
		/// slice's row and column counts. Elements are read with two indexes, queued, and then
		/// committed once.
		/// </summary>
		public virtual void SetSlice(IArray<float> arrayToCopy, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
		{
			int rowCount = sizedim0;
			int rowFirst = firstRow;
			if (firstRow < 0)
			{
				rowFirst = rowCount + firstRow;
			}
			int rowLast = lastRow;
			if (lastRow < 0)
			{
				rowLast = rowCount + lastRow;
			}
			int colCount = sizedim1;
			int colFirst = firstCol;
			if (firstCol < 0)
			{
				colFirst = colCount + firstCol;
			}
			int colLast = lastCol;
			if (lastCol < 0)
			{
				colLast = colCount + lastCol;
			}
			global::ArrayHelpers.CheckSliceRange(rowFirst, rowLast, stepRow, rowCount, colFirst, colLast, stepCol, colCount);
			int sliceRows = (rowLast - rowFirst) / stepRow + 1;
			int sliceCols = (colLast - colFirst) / stepCol + 1;
			if (arrayToCopy.size0 != sliceRows)
			{
				throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
			}
			if (arrayToCopy.size1 != sliceCols)
			{
				throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
			}
			int row = rowFirst;
			for (int i = 0; i < sliceRows; i++)
			{
				int col = colFirst;
				for (int j = 0; j < sliceCols; j++)
				{
					float value = arrayToCopy[i, j];
					AccumulateValue(row, col, value);
					col += stepCol;
				}
				row += stepRow;
			}
			CommitValues();
		}
		
		/// <summary>
		/// ISlice form for a scalar value; a vector's fixed dimension uses index 0 with step 1.
		/// </summary>
		public virtual void SetSlice(float value, IList<ISlice> slices)
		{
			if (sizedim0 != 1 && sizedim1 != 1)
			{
				if (slices.Count != NumDim)
				{
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
				}
				ISlice rowSlice = slices[0];
				ISlice colSlice = slices[1];
				SetSlice(value, rowSlice.Start(size0), rowSlice.Stop(size0), rowSlice.Step(), colSlice.Start(size1), colSlice.Stop(size1), colSlice.Step());
			}
			else
			{
				if (slices.Count != 1)
				{
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
				}
				ISlice slice = slices[0];
				if (sizedim0 == 1)
				{
					SetSlice(value, 0, 0, 1, slice.Start(size1), slice.Stop(size1), slice.Step());
				}
				else
				{
					SetSlice(value, slice.Start(size0), slice.Stop(size0), slice.Step(), 0, 0, 1);
				}
			}
		}
		
		public virtual void SetSlice(IArray<float> arr, IList<ISlice> slices)
		{
			if (sizedim0 != 1 && sizedim1 != 1)
			{
				if (slices.Count != NumDim)
				{
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
				}
				ISlice rowSlice = slices[0];
				ISlice colSlice = slices[1];
				SetSlice(arr, rowSlice.Start(size0), rowSlice.Stop(size0), rowSlice.Step(), colSlice.Start(size1), colSlice.Stop(size1), colSlice.Step());
			}
			else
			{
				if (slices.Count != 1)
				{
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
				}
				ISlice slice = slices[0];
				if (sizedim0 == 1)
				{
					SetSlice(arr, 0, 0, 1, slice.Start(size1), slice.Stop(size1), slice.Step());
				}
				else
				{
					SetSlice(arr, slice.Start(size0), slice.Stop(size0), slice.Step(), 0, 0, 1);
				}
			}
		}
		
		public virtual void SetSlice(float value, int firstRow, int lastRow, int firstCol, int lastCol)
		{
			SetSlice(value, firstRow, lastRow, 1, firstCol, lastCol, 1);
		}
		
		public virtual void SetSlice(IArray<float> arr, int firstRow, int lastRow, int firstCol, int lastCol)
		{
			SetSlice(arr, firstRow, lastRow, 1, firstCol, lastCol, 1);
		}
		
		/// <summary>
		/// Vector form: an n x 1 vector slices rows and a 1 x n vector slices columns.
		/// </summary>
		public virtual void SetSlice(float value, int firstIndex, int lastIndex, int step)
		{
			if (sizedim0 != 1 && sizedim1 != 1)
			{
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			}
			if (sizedim1 == 1)
			{
				SetSlice(value, firstIndex, lastIndex, step, 0, 0, 1);
			}
			else
			{
				SetSlice(value, 0, 0, 1, firstIndex, lastIndex, step);
			}
		}
		
		public virtual void SetSlice(IArray<float> arr, int firstIndex, int lastIndex, int step)
		{
			if (sizedim0 != 1 && sizedim1 != 1)
			{
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			}
			if (sizedim1 == 1)
			{
				SetSlice(arr, firstIndex, lastIndex, step, 0, 0, 1);
			}
			else
			{
				SetSlice(arr, 0, 0, 1, firstIndex, lastIndex, step);
			}
		}
		
		public virtual void SetSlice(float value, int firstIndex, int lastIndex)
		{
			SetSlice(value, firstIndex, lastIndex, 1);
		}
		
		public virtual void SetSlice(IArray<float> arr, int firstIndex, int lastIndex)
		{
			SetSlice(arr, firstIndex, lastIndex, 1);
		}
		
		/// <summary>
		/// Dense copies built from the sparse extractions.
		/// </summary>
		public virtual IArray<float> GetCol(int colidx)
		{
			return GetColSparse(colidx).Densify();
		}
		
		public virtual IArray<float> GetRow(int rowidx)
		{
			return GetRowSparse(rowidx).Densify();
		}
		
		public virtual IArray<float> GetCols(IList<int> colsToGet)
		{
			if (colsToGet.Count <= sizedim1 && colsToGet.Count != 0)
			{
				return GetColsSparse(colsToGet).Densify();
			}
			throw new ArgumentException(ArrayExceptStrings.invalidSize);
		}
		
		public virtual IArray<float> GetRows(IList<int> rowsToGet)
		{
			if (rowsToGet.Count <= sizedim0 && rowsToGet.Count != 0)
			{
				return GetRowsSparse(rowsToGet).Densify();
			}
			throw new ArgumentException(ArrayExceptStrings.invalidSize);
		}
		
		/// <summary>
		/// Writes this matrix's cells into arr as a row-major flat vector: cell (i, col) goes to
		/// index sizedim1 * i + col, so (2,1) with 4 columns goes to 9. Walking row by row keeps
		/// the indexes ascending. Insert(j, v) does not touch rowBegin; disposal sets rowBegin[1]
		/// onward to the cell count, which completes a single-row arr.
		/// </summary>
		internal void Flatten(SparseArrayBase arr)
		{
			CheckDim();
			SortedInsertor insertor = new SortedInsertor(arr);
			bool completed = false;
			try
			{
				for (int i = 0; i < sizedim0; i++)
				{
					for (int cell = rowBegin[i]; cell < rowBegin[i + 1]; cell++)
					{
						int col = colIndx[cell];
						int flatIndex = sizedim1 * i + col;
						insertor.Insert(flatIndex, val[cell]);
					}
				}
				completed = true;
			}
			finally
			{
				if (!completed)
				{
					insertor.Dispose();
				}
			}
			insertor.Dispose();
		}
		
		public virtual IArray<float> ToDenseArray()
		{
			return Densify();
		}

		/// <summary>
		/// The dense array of the same shape (NewDenseArray), with the stored cells written in.
		/// </summary>
		public virtual IArray<float> Densify()
		{
			return ArrayHelpers.Densify(NewDenseArray(sizedim0, sizedim1), sizedim0, rowBegin, colIndx, val, true);
		}
		
		/// <summary>
		/// The copy shares this object's val, colIndx and rowBegin, so a change through either
		/// object is seen by both, and disposing one disposes the shared colIndx. Deepen gives an
		/// object its own buffers.
		/// </summary>
		public virtual IArray<float> CopyShallow()
		{
			CsrSingleGaussElimination copy = new CsrSingleGaussElimination();
			copy.sizedim0 = sizedim0;
			copy.sizedim1 = sizedim1;
			copy.val = val;
			copy.colIndx = colIndx;
			copy.rowBegin = rowBegin;
			return copy;
		}
		
		public virtual IArray<float> CopyDeep()
		{
			return new CsrSingleGaussElimination(this);
		}
		
		/// <summary>
		/// Replaces the shared buffers with newly constructed ones built from the current contents,
		/// plus a copy of rowBegin.
		/// </summary>
		public virtual void Deepen()
		{
			UnmanagedSingleList values = new UnmanagedSingleList(val);
			IndexBuffer columns = new IndexBuffer(colIndx);
			int[] rows = new int[rowBegin.Length];
			rowBegin.CopyTo(rows, 0);
			val = values;
			colIndx = columns;
			rowBegin = rows;
		}
		
		/// <summary>
		/// Transposes by counting sort into a sizedim1 x sizedim0 matrix. Placeholders are added
		/// and cells counted per column, prefix sums become the result's row starts, and cells are
		/// then placed in row order, so each result row's column indexes, the source rows, come out
		/// ascending. Cells (0,2), (1,0) and (1,2) in 3 columns give counts 1, 0, 2 and row starts
		/// 0, 1, 1, 3.
		/// </summary>
		public virtual IArray<float> TransposeDeep()
		{
			int[] colOffsets = new int[sizedim1];
			int cellCount = CountCells;
			CsrSingleGaussElimination result = new CsrSingleGaussElimination(sizedim1, sizedim0, cellCount);
			for (int i = 0; i < cellCount; i++)
			{
				result.colIndx.Add(0);
				result.val.Add(0f);
				colOffsets[colIndx[i]]++;
			}
			int offset = 0;
			for (int col = 0; col < sizedim1; col++)
			{
				result.rowBegin[col] = offset;
				offset += colOffsets[col];
				// colOffsets now holds the next free slot of each result row.
				colOffsets[col] = result.rowBegin[col];
			}
			result.rowBegin[sizedim1] = offset;
			for (int row = 0; row < sizedim0; row++)
			{
				for (int cell = rowBegin[row]; cell < rowBegin[row + 1]; cell++)
				{
					int target = colOffsets[colIndx[cell]]++;
					result.colIndx[target] = row;
					result.val[target] = val[cell];
				}
			}
			return result;
		}
		
		public virtual IArray<float> T => TransposeDeep();
		
		public virtual IArray<float> Transpose()
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}
		
		/// <summary>
		/// The getter returns a length x 1 matrix of the diagonal, where length is the smaller
		/// dimension. Get supplies 0 for cells that are not stored, and those zeros are stored as
		/// well. An empty dimension gives a 0 x 0 result.
		/// </summary>
		public virtual IArray<float> Diagonal
		{
			get
			{
				if (sizedim0 == 0 || sizedim1 == 0)
				{
					return new CsrSingleGaussElimination(0, 0);
				}
				CheckDim();
				int length = Math.Min(sizedim0, sizedim1);
				CsrSingleGaussElimination result = new CsrSingleGaussElimination(length, 1);
				SortedInsertor insertor = new SortedInsertor(result);
				bool completed = false;
				try
				{
					for (int i = 0; i < length; i++)
					{
						insertor.Insert(i, 0, Get(i, i));
					}
					completed = true;
				}
				finally
				{
					if (!completed)
					{
						insertor.Dispose();
					}
				}
				insertor.Dispose();
				return result;
			}
			// The value must be a vector of length min(rows, cols). Each diagonal cell is
			// overwritten, or, when the new value is nonzero and the cell is not stored, inserted
			// as in Set, raising every later row start.
			set
			{
				CheckDim();
				int length = Math.Min(sizedim0, sizedim1);
				if ((value.size0 != 1 && value.size1 != 1) || value.Length != length)
				{
					throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);
				}
				for (int i = 0; i < length; i++)
				{
					float diagValue = value[i];
					int start = rowBegin[i];
					int position = colIndx.BinarySearch(start, rowBegin[i + 1] - start, i, null);
					if (position >= 0)
					{
						val[position] = diagValue;
						continue;
					}
					if (diagValue != 0f)
					{
						int insertAt = ~position;
						val.Insert(insertAt, diagValue);
						colIndx.Insert(insertAt, i);
						for (int j = i + 1; j <= sizedim0; j++)
						{
							rowBegin[j]++;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Dense 2-D copy; positions with no stored cell stay 0.
		/// </summary>
		public virtual float[,] ToSystemArray()
		{
			CheckDim();
			float[,] result = new float[sizedim0, sizedim1];
			for (int i = 0; i < sizedim0; i++)
			{
				for (int cell = rowBegin[i]; cell < rowBegin[i + 1]; cell++)
				{
					int col = colIndx[cell];
					result[i, col] = val[cell];
				}
			}
			return result;
		}
		
		/// <summary>
		/// Row-major flat copy, with cell (i, col) at sizedim1 * i + col.
		/// </summary>
		public virtual float[] ToFlatSystemArray()
		{
			CheckDim();
			int rowCount = sizedim0;
			float[] result = new float[sizedim1 * rowCount];
			for (int i = 0; i < rowCount; i++)
			{
				int rowOffset = sizedim1 * i;
				for (int cell = rowBegin[i]; cell < rowBegin[i + 1]; cell++)
				{
					int index = colIndx[cell] + rowOffset;
					result[index] = val[cell];
				}
			}
			return result;
		}
		
		/// <summary>
		/// Returns a 1 x (rows * cols) sparse vector built by Flatten.
		/// </summary>
		public virtual IArray<float> ToVector()
		{
			CsrSingleGaussElimination result = new CsrSingleGaussElimination(1, sizedim1 * sizedim0);
			Flatten(result);
			return result;
		}
		
		/// <summary>
		/// Releases the column buffer and row starts when disposing, then calls the base Dispose
		/// with the same flag even if releasing throws.
		/// </summary>
		[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			try
			{
				if (disposing)
				{
					ReleaseStorage();
				}
			}
			finally
			{
				if (disposing)
				{
					base.Dispose(true);
				}
				else
				{
					base.Dispose(false);
				}
			}
		}
		
		/// <summary>
		/// Appends cells in row-major order and keeps rowBegin current as rows advance. rowBegin[0]
		/// is set to 0 at construction, and each move to a higher row sets the start of every row
		/// passed to the current cell count. Dispose fills the starts of all remaining rows, so it
		/// must run after the last insert. Insert checks nothing, while TestAndInsert rejects rows
		/// or columns that go backward.
		/// </summary>
		protected class SortedInsertor : IDisposable
		{
			private int curCol;
			private int curRow;
			private SparseArrayBase curArray;
			
			public SortedInsertor(SparseArrayBase arr)
			{
				curArray = arr;
				curCol = 0;
				curRow = 0;
				arr.rowBegin[0] = 0;
			}
			
			/// <summary>
			/// Rows after curRow through size0, including the end entry, start at the final cell
			/// count.
			/// </summary>
			private void FillRemainingRows()
			{
				int count = curArray.CountCells;
				for (int row = curRow + 1; row <= curArray.size0; row++)
				{
					curArray.rowBegin[row] = count;
				}
			}
			
			/// <summary>
			/// Appends without touching rowBegin or curRow; it serves single-row targets, whose end
			/// entry is set on disposal.
			/// </summary>
			public void Insert(int j, float v)
			{
				curArray.val.Add(v);
				curArray.colIndx.Add(j);
			}
			
			/// <summary>
			/// Moving from row 1 to row 4 with 7 cells stored sets rowBegin[2..4] to 7, which
			/// leaves rows 2 and 3 empty.
			/// </summary>
			public void Insert(int i, int j, float v)
			{
				if (i > curRow)
				{
					int count = curArray.CountCells;
					for (int row = curRow + 1; row <= i; row++)
					{
						curArray.rowBegin[row] = count;
					}
					curRow = i;
				}
				curArray.val.Add(v);
				curArray.colIndx.Add(j);
			}
			
			/// <summary>
			/// An index lower than the previous one throws ArgumentException; an equal index is
			/// accepted and appended.
			/// </summary>
			public void TestAndInsert(int j, float v)
			{
				int lastCol = curCol;
				if (j > lastCol)
				{
					curCol = j;
				}
				else if (j < lastCol)
				{
					throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
				}
				curArray.val.Add(v);
				curArray.colIndx.Add(j);
			}
			
			/// <summary>
			/// A new row resets the column check to 0. Rows must not go back and, within a row,
			/// columns must not decrease. Equal positions are not rejected, and the sorted fill
			/// routines merge adjacent duplicates before calling.
			/// </summary>
			public void TestAndInsert(int i, int j, float v)
			{
				int lastRow = curRow;
				if (i > lastRow)
				{
					int count = curArray.CountCells;
					for (int row = curRow + 1; row <= i; row++)
					{
						curArray.rowBegin[row] = count;
					}
					curRow = i;
					curCol = 0;
				}
				else if (i < lastRow)
				{
					throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
				}

				int lastCol = curCol;
				if (j > lastCol)
				{
					curCol = j;
				}
				else if (j < lastCol)
				{
					throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
				}
				curArray.val.Add(v);
				curArray.colIndx.Add(j);
			}
			
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
				if (disposing)
				{
					FillRemainingRows();
				}
			}
			
			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
		
		/// <summary>
		/// Yields the stored cells of one column from top to bottom, searching each row in turn.
		/// The enumerator is its own enumerable, so every GetEnumerator call returns the same
		/// state.
		/// </summary>
		protected class SparseArrayColumnEnumerator : IEnumerator<ArrayEntry<float>>, IEnumerator, IDisposable, IEnumerable<ArrayEntry<float>>, IEnumerable
		{
			private SparseArrayBase sparseArray;
			
			private int row;
			
			private int col;
			
			private int indx;
			
			public SparseArrayColumnEnumerator(int colIndex, SparseArrayBase sa)
			{
				sparseArray = sa;
				row = -1;
				col = colIndex;
			}
			
			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}
			
			public virtual ArrayEntry<float> Current
			{
				get
				{
					ArrayEntry<float> result = new ArrayEntry<float>(row, col, sparseArray.val[indx]);
					return result;
				}
			}
			
			public virtual void Reset()
			{
				row = -1;
			}
			
			[return: MarshalAs(UnmanagedType.U1)]
			public virtual bool MoveNext()
			{
				// Each step searches the following rows until one holds the column; after the last
				// row it keeps returning false.
				indx = -1;
				while (true)
				{
					row = row + 1;
					if (row >= sparseArray.size0)
					{
						return false;
					}
					int start = sparseArray.rowBegin[row];
					indx = sparseArray.colIndx.BinarySearch(start, sparseArray.rowBegin[row + 1] - start, col, null);
					if (indx >= 0)
					{
						return true;
					}
				}
			}
			
			public virtual IEnumerator GetEnumeratorObject()
			{
				return this;
			}
			
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumeratorObject();
			}
			
			public virtual IEnumerator<ArrayEntry<float>> GetEnumerator()
			{
				return this;
			}
			
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}
			
			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
		
		/// <summary>
		/// Yields the stored cells of one row by stepping indx through the row's storage range,
		/// starting one before the range.
		/// </summary>
		protected class SparseArrayRowEnumerator : IEnumerator<ArrayEntry<float>>, IEnumerator, IDisposable, IEnumerable<ArrayEntry<float>>, IEnumerable
		{
			private SparseArrayBase sparseArray;
			
			private int row;
			
			private int indx;

			private ArrayEntry<float> GetCurrent()
			{
				ArrayEntry<float> result = new ArrayEntry<float>(row, sparseArray.colIndx[indx], sparseArray.val[indx]);
				return result;
			}
			
			public SparseArrayRowEnumerator(int rowIndex, SparseArrayBase sa)
			{
				sparseArray = sa;
				row = rowIndex;
				indx = sa.rowBegin[rowIndex] - 1;
			}
			
			object IEnumerator.Current
			{
				get
				{
					return GetCurrent();
				}
			}
			
			public virtual ArrayEntry<float> Current
			{
				get
				{
					return GetCurrent();
				}
			}
			
			public virtual void Reset()
			{
				indx = sparseArray.rowBegin[row] - 1;
			}
			
			[return: MarshalAs(UnmanagedType.U1)]
			public virtual bool MoveNext()
			{
				indx = indx + 1;
				return indx < sparseArray.rowBegin[row + 1];
			}
			
			public virtual IEnumerator GetEnumeratorObj()
			{
				return this;
			}
			
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumeratorObj();
			}
			
			public virtual IEnumerator<ArrayEntry<float>> GetEnumerator()
			{
				return this;
			}
			
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}
			
			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
		
		/// <summary>
		/// Visits every position in row-major order and reads each through Get, so cells that are
		/// not stored yield 0.
		/// </summary>
		protected class SparseArrayEnumerator : IEnumerator<float>, IEnumerator, IDisposable
		{
			private int iCurRow;
			
			private int iCurCol;
			
			private SparseArrayBase curArray;

			private float GetCurrent()
			{
				return curArray.Get(iCurRow, iCurCol);
			}
			
			public SparseArrayEnumerator(SparseArrayBase arr)
			{
				curArray = arr;
				iCurRow = -1;
				iCurCol = -1;
			}
			
			public virtual void Reset()
			{
				iCurRow = -1;
				iCurCol = -1;
			}
			
			[return: MarshalAs(UnmanagedType.U1)]
			public virtual bool MoveNext()
			{
				// -1, -1 marks the state before the first call. After that the column advances and
				// wraps to column 0 of the next row after size1 - 1.
				if (iCurRow == -1 && iCurCol == -1)
				{
					iCurRow = 0;
					iCurCol = 0;
				}
				else
				{
					int col = iCurCol;
					if (col == curArray.size1 - 1)
					{
						iCurRow = iCurRow + 1;
						iCurCol = 0;
					}
					else
					{
						iCurCol = col + 1;
					}
				}
				return iCurRow < curArray.size0;
			}
			
			public virtual float Current => GetCurrent();
			
			object IEnumerator.Current
			{
				get
				{
					float value = GetCurrent();
					return value;
				}
			}
			
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}
			
			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
		
		/// <summary>
		/// Yields each row as GetSliceDeep(row, row, 0, size1 - 1).
		/// </summary>
		protected class RowEnumerator : IEnumerator<IArray<float>>, IEnumerator, IDisposable, IEnumerable<IArray<float>>, IEnumerable
		{
			private int maxCol;
			
			private int iCurRow;
			
			private IArray<float> curArray;

			private IArray<float> GetCurrent()
			{
				int row = iCurRow;
				return curArray.GetSliceDeep(row, row, 0, maxCol);
			}
			
			public RowEnumerator(IArray<float> arr)
			{
				curArray = arr;
				maxCol = arr.size1 - 1;
				iCurRow = -1;
			}
			
			public virtual void Reset()
			{
				iCurRow = -1;
			}
			
			[return: MarshalAs(UnmanagedType.U1)]
			public virtual bool MoveNext()
			{
				iCurRow = iCurRow + 1;
				return iCurRow < curArray.size0;
			}
			
			object IEnumerator.Current
			{
				get
				{
					return GetCurrent();
				}
			}
			
			public virtual IArray<float> Current
			{
				get
				{
					return GetCurrent();
				}
			}
			
			public virtual IEnumerator GetEnumeratorObj()
			{
				return this;
			}
			
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumeratorObj();
			}
			
			public virtual IEnumerator<IArray<float>> GetEnumerator()
			{
				return this;
			}
			
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}
			
			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
		
		/// <summary>
		/// Yields each column as GetSliceDeep(0, size0 - 1, col, col).
		/// </summary>
		protected class ColEnumerator : IEnumerator<IArray<float>>, IEnumerator, IDisposable, IEnumerable<IArray<float>>, IEnumerable
		{
			private int maxRow;
			
			private int iCurCol;
			
			private IArray<float> curArray;

			private IArray<float> GetCurrent()
			{
				int col = iCurCol;
				return curArray.GetSliceDeep(0, maxRow, col, col);
			}
			
			public ColEnumerator(IArray<float> arr)
			{
				curArray = arr;
				maxRow = arr.size0 - 1;
				iCurCol = -1;
			}
			
			public virtual void Reset()
			{
				iCurCol = -1;
			}
			
			[return: MarshalAs(UnmanagedType.U1)]
			public virtual bool MoveNext()
			{
				iCurCol = iCurCol + 1;
				return iCurCol < curArray.size1;
			}
			
			object IEnumerator.Current
			{
				get
				{
					return GetCurrent();
				}
			}
			
			public virtual IArray<float> Current
			{
				get
				{
					return GetCurrent();
				}
			}
			
			public virtual IEnumerator GetEnumeratorObj()
			{
				return this;
			}
			
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumeratorObj();
			}
			
			public virtual IEnumerator<IArray<float>> GetEnumerator()
			{
				return this;
			}
			
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}
			
			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
		
		/// <summary>
		/// Yields every stored cell with its row and column by stepping indx through storage. row
		/// advances past rows whose range ends at or before indx, which skips empty rows.
		/// </summary>
		protected class SparseArrayElementEnumerator : IEnumerator<ArrayEntry<float>>, IEnumerator, IDisposable, IEnumerable<ArrayEntry<float>>, IEnumerable
		{
			private SparseArrayBase sparseArray;
			
			private int row;
			
			private int indx;

			private ArrayEntry<float> GetCurrent()
			{
				ArrayEntry<float> result = new ArrayEntry<float>(row, sparseArray.colIndx[indx], sparseArray.val[indx]);
				return result;
			}
			
			public SparseArrayElementEnumerator(SparseArrayBase sa)
			{
				sparseArray = sa;
				indx = -1;
				row = 0;
			}
			
			object IEnumerator.Current
			{
				get
				{
					return GetCurrent();
				}
			}
			
			public virtual ArrayEntry<float> Current
			{
				get
				{
					return GetCurrent();
				}
			}
			
			public virtual void Reset()
			{
				indx = -1;
				row = 0;
			}
			
			[return: MarshalAs(UnmanagedType.U1)]
			public virtual bool MoveNext()
			{
				indx = indx + 1;
				if (indx >= sparseArray.CountCells)
				{
					return false;
				}
				// With rowBegin [0,0,2], indx 0 lies past row 0's end of 0, so row becomes 1.
				if (sparseArray.rowBegin[row + 1] <= indx)
				{
					do
					{
						row = row + 1;
					}
					while (sparseArray.rowBegin[row + 1] <= indx);
				}
				return row < sparseArray.size0;
			}
			
			public virtual IEnumerator GetEnumeratorObj()
			{
				return this;
			}
			
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumeratorObj();
			}
			
			public virtual IEnumerator<ArrayEntry<float>> GetEnumerator()
			{
				return this;
			}
			
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}
			
			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
	}
}
