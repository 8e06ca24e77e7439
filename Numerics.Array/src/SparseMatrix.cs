/*
 * Stores a two-dimensional object matrix in compressed sparse column form: rowIndx holds the row
 * of each stored entry in column-major order, the val list holds the matching values, and colBegin
 * marks where each column's run starts, so column j occupies positions colBegin[j] up to
 * colBegin[j+1]. Constructors and the import methods build this layout from coordinate lists, a
 * dense array or a text file. Sorted input goes through SortedInsertor; unsorted input is sorted
 * first and colBegin is derived from the sorted column numbers. Reads go through Get, which
 * binary-searches one column's row range, and absent cells read as null. Single writes go through
 * Set, which inserts in place and shifts later column starts, while slice writes stage values with
 * AccumulateValue and rebuild storage in CommitValues. Most extracts, slices and transposes build
 * new ConcreteSparseMatrix results through SortedInsertor, which must be disposed so the trailing
 * colBegin slots get filled.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace Numerics.Array
{
	/// <summary>
	/// Abstract compressed-sparse-column matrix of objects that returns its derived results as
	/// ConcreteSparseMatrix instances; the value list val and the dimensions sizedim0 and sizedim1
	/// come from the base class.
	/// </summary>
	[Serializable()]
	public abstract class SparseMatrix : SparseObjectArray, IArray<object>, ISparseArray<object>, IArrayEnumerable<object>, IArrayAccessor<object>, IMelvaraInternalsComparer<object>
	{
        /// <summary>
        /// Row index of each stored entry, in column-major order and ascending within a column;
        /// parallel to val, so position k in both buffers describes one entry.
        /// </summary>
        internal IndexBuffer rowIndx;
        /// <summary>
        /// Column starts, length sizedim1 + 1: column j's entries sit at positions colBegin[j]
        /// through colBegin[j+1]-1, the values never decrease, and the last slot is the entry
        /// count. Three columns holding 2, 0 and 1 entries give [0,2,2,3].
        /// </summary>
        internal int[] colBegin;

		#region Constructors

		/// <summary>
		/// Builds the matrix from three parallel coordinate lists. The base constructor runs first,
		/// so sizedim1 is already set when colBegin is sized. The index lists must hold boxed ints,
		/// because their entries are unboxed with (int) casts.
		/// </summary>
		public SparseMatrix(IList index0List, IList index1List,
                  IList valList, bool listIsSorted)
            : base(index0List, index1List, valList,
            SparseStorageFormat.ColumnCompressed)
		{
            // Disposing becomes true only after initialization finishes. If an Init call throws,
            // the finally block runs with it still false and disposes the base storage before the
            // exception propagates.
            bool Disposing = false;
            try
            {
                // (n + 131071) & ~131071 rounds the entry count up to the next multiple of 131072:
                // 10 entries give 131072, 131073 give 262144, and zero stays zero.
                this.rowIndx = new IndexBuffer((ulong)((index0List.Count + (131071)) & ~(131071)));
                // colBegin needs one slot per column plus a closing slot that ends the last
                // column's range.
                this.colBegin = new int[sizedim1 + 1];
                // Sorted input takes a single checking pass that throws on out-of-order
                // coordinates; any other input is sorted here. Both paths pass false for
                // sumDuplicates, and on the sorted path a repeated coordinate keeps the last value
                // given.
                if (listIsSorted)
                {
                    InitFromSortedList(index0List, index1List, valList, false);
                    Disposing = true;
                }
                else
                {
                    InitFromUnsortedList(index0List, index1List, valList, false);
                    Disposing = true;
                }
            }
            finally
            {
                if (!Disposing) base.Dispose(true);
            }
        }

		/// <summary>
		/// Explicit-size form: the base receives the row and column counts plus a capacity equal to
		/// the entry count rounded up to a multiple of 131072.
		/// </summary>
		public SparseMatrix(int nRows, int nCols,
                  IList index0List, IList index1List,
                  IList valList, bool listIsSorted)
            : base(nRows, nCols, ((index0List.Count + (131071)) & ~(131071)),
                   SparseStorageFormat.ColumnCompressed)
		{
            bool Disposing = false;
            try
            {
                this.rowIndx = new IndexBuffer((ulong)((index0List.Count + (131071)) & ~(131071)));
                this.colBegin = new int[sizedim1 + 1];
                if (listIsSorted)
                {
                    InitFromSortedList(index0List, index1List, valList, false);
                    Disposing = true;
                }
                else
                {
                    InitFromUnsortedList(index0List, index1List, valList, false);
                    Disposing = true;
                }
            }
            finally
            {
                if (!Disposing) base.Dispose(true);
            }
		}

		// vector constructor
		public SparseMatrix(IList index0List, IList valList, bool listIsSorted)
            : base(index0List, valList, SparseStorageFormat.ColumnCompressed)
		{
            // Vector form: only row indices are given and the column is implicit, so the
            // single-list initializers fill rowIndx and val without a column list.
            bool Disposing = false;
            try
            {
                this.rowIndx = new IndexBuffer((ulong)((index0List.Count + (131071)) & ~(131071)));
                this.colBegin = new int[sizedim1 + 1];
                if (listIsSorted)
                {
                    InitFromSortedList(index0List, valList, false);
                    Disposing = true;
                }
                else
                {
                    InitFromUnsortedList(index0List, valList, false);
                    Disposing = true;
                }
            }
            finally
            {
                if (!Disposing) base.Dispose(true);
            }
		}

		/// <summary>
		/// Vector form with an explicit length: the base receives size rows and one column, so the
		/// result is a column vector.
		/// </summary>
		public SparseMatrix(int size,
                  IList index0List, IList valList,
                  bool listIsSorted)
            : base(size, 1, (index0List.Count + (131071)) & ~(131071),
                   SparseStorageFormat.ColumnCompressed)
		{
            bool Disposing = false;
            try
            {
                this.rowIndx = new IndexBuffer((ulong)((index0List.Count + (131071)) & ~(131071)));
                this.colBegin = new int[sizedim1 + 1];
                if (listIsSorted)
                {
                    InitFromSortedList(index0List, valList, false);
                    Disposing = true;
                }
                else
                {
                    InitFromUnsortedList(index0List, valList, false);
                    Disposing = true;
                }
            }
            finally
            {
                if (!Disposing) base.Dispose(true);
            }
		}

		/// <summary>
		/// Converts a dense array, reserving room for every cell (size0 * size1, rounded up to a
		/// multiple of 131072) because any of them may be non-null.
		/// </summary>
		public SparseMatrix(IArray<object> da) : base(da, SparseStorageFormat.ColumnCompressed)
		{
            bool Disposing = false;
            try
            {
                int size = da.size0 * da.size1;
                this.rowIndx = new IndexBuffer((ulong)((size + (131071)) & ~(131071)));
                this.colBegin = new int[sizedim1 + 1];
                this.InitFromDenseMatrix(da);
                Disposing = true;
            }
            finally
            {
                if (!Disposing) base.Dispose(true);
            }
		}

		/// <summary>
		/// Creates an empty matrix whose row-index buffer is reserved for capacity entries. The new
		/// colBegin is all zeros, which is the correct layout for a matrix with no entries.
		/// </summary>
		public SparseMatrix(int nRows, int nCols, int capacity) : base(nRows, nCols, capacity, SparseStorageFormat.ColumnCompressed)
		{
            bool Disposing = false;
            try
            {
                this.rowIndx = new IndexBuffer((ulong)capacity);
                this.colBegin = new int[sizedim1 + 1];
                Disposing = true;
            }
            finally
            {
                if (!Disposing) base.Dispose(true);
            }
		}

		/// <summary>
		/// Empty column-vector form: size rows, one column, room for capacity entries.
		/// </summary>
		public SparseMatrix(int size, int capacity) : base(size, 1, capacity, SparseStorageFormat.ColumnCompressed)
		{
            bool Disposing = false;
            try
            {
                this.rowIndx = new IndexBuffer((ulong)capacity);
                this.colBegin = new int[sizedim1 + 1];
                Disposing = true;
            }
            finally
            {
                if (!Disposing) base.Dispose(true);
            }
        }

		#endregion //Constructors

        /// <summary>
        /// Disposes the row-index buffer and drops colBegin; val is left to the base class.
        /// </summary>
        private void ReleaseStorage()
        {
            IDisposable buffer = rowIndx;
            if (buffer != null)
                buffer.Dispose();
            colBegin = null;
        }

        /// <summary>
        /// On an explicit dispose, local storage is released first, and the finally block makes
        /// sure the base is disposed even if releasing the buffer throws. A call with disposing
        /// false goes straight to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseStorage();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

		#region Public Methods

		#region Construction Helpers

        /// <summary>
        /// Factory for the dense array that Densify fills; a subclass can override it to produce a
        /// different dense type of the given shape.
        /// </summary>
        virtual protected IArray<object> NewDenseArray(int size0, int size1)
        {
            return new DenseMatrix2(size0, size1);
        }

		/// <summary>
		/// Fills an empty matrix from a dense array of the same shape, treating null cells as
		/// absent. A shape mismatch throws ArgumentException.
		/// </summary>
		private void InitFromDenseMatrix(IArray<object> da)
		{
			if (!this.SameSize(da))
				throw new ArgumentException(ArrayExceptStrings.invalidSize);

			SortedInsertor si = null;

			try 
			{
				si = new SortedInsertor(this);
				object x;
				// Columns outer, rows inner: this visits cells in the column-major, row-ascending
				// order that SortedInsertor.Insert needs, because Insert appends without checking.
				for (int j = 0; j < da.size1; j++)
				{
					for (int i = 0; i < da.size0; i++)
					{
						x = da[i, j];
						if (x != null)
							si.Insert(i, j, x);
					}
				}
			}
			finally
			{
				// Disposing the insertor writes colBegin for the columns after the last one that
				// received an entry; without it those slots would stay unset.
				if (si != null)
					((IDisposable)si).Dispose();
			}
		}

		#region Initialization Constructors

		/// <summary>
		/// Sort by columns and then rows
		/// </summary>
		/// <param name="index0List"></param>
		/// <param name="index1List"></param>
		/// <param name="valList"></param>
        /// <param name="sumDuplicates"></param>
        private void InitFromSortedList(IList index0List, IList index1List,
                             IList valList, bool sumDuplicates)
		{
			// Loads coordinate lists already ordered by column, then by row within a column.
			// TestAndInsert throws ArgumentException on a step backwards in either index, and
			// lists of different lengths are rejected first.
			int inputSize = index0List.Count;
			if ( inputSize != index1List.Count ||
				inputSize != valList.Count )
				throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);

            SortedInsertor si = null;
            object currentVal;
			// Starting at -1 keeps the first valid coordinate from matching a "previous" one.
			int current0 = -1;
			int current1 = -1;

            try
            {
                si = new SortedInsertor(this);
                object val;
                // The constructors and ImportFromList in this class pass false, so the else branch
                // below is the path they run.
                if (sumDuplicates)
                {
                    for (int i = 0; i < inputSize; i++)
                    {
                        val = valList[i];

                        if (current0 == (int)index0List[i] && current1 == (int)index1List[i] )
                        {
                            currentVal = this.val[this.val.Count - 1];
                            this.val[this.val.Count - 1] = currentVal;
                        }
                        else
                        {
                            current0 = (int)index0List[i];
                            current1 = (int)index1List[i];
                            si.TestAndInsert(current0, current1, val);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < inputSize; i++)
                    {
                        val = valList[i];

                        // A coordinate equal to the one just inserted overwrites the last stored
                        // value instead of adding an entry: input (0,1,a),(0,1,b) leaves one entry
                        // holding b. Only adjacent repeats are caught, and sorted input places
                        // every repeat next to its twin.
                        if (current0 == (int)index0List[i] && current1 == (int)index1List[i])
                            this.val[this.val.Count - 1] = val;
                        else
                        {
                            current0 = (int)index0List[i];
                            current1 = (int)index1List[i];
                            // A new coordinate goes through TestAndInsert, which advances colBegin
                            // when the column grows and throws if the column, or the row within
                            // the column, went backwards.
                            si.TestAndInsert(current0, current1, val);
                        }
                    }
                }
            }
            finally
            {
                if (si != null)
                    ((IDisposable)si).Dispose();
            }
		}

		/// <summary>
		/// Index 1 implicit done by counting columns
		/// </summary>
		/// <param name="valList"></param>
        /// <param name="sumDuplicates"></param>
        private void InitFromSortedList(IList index0List, IList valList,
                                        bool sumDuplicates)
		{
			// Single-column version: the row indices must be non-decreasing. TestAndInsert(i, v)
			// checks this and appends; disposing the insertor then sets colBegin[1..size1] to the
			// final count.
			int inputSize = index0List.Count;
			if ( inputSize != valList.Count)
				throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);

			SortedInsertor si = null;
			int current0 = -1;

            try
            {
                si = new SortedInsertor(this);
                object currentVal;
                object val;
                if (sumDuplicates)
                {
                    for (int i = 0; i < inputSize; i++)
                    {
                        val = valList[i];
                        if (current0 == (int)index0List[i])
                        {
                            currentVal = this.val[this.val.Count - 1];
                            this.val[this.val.Count - 1] = currentVal;
                        }
                        else
                        {
                            current0 = (int)index0List[i];
                            si.TestAndInsert(current0, val);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < inputSize; i++)
                    {
                        val = valList[i];

                        // An index equal to the previous one replaces the last stored value, so
                        // the last of a run of repeats is kept.
                        if (current0 == (int)index0List[i])
                            this.val[this.val.Count - 1] = val;
                        else
                        {
                            current0 = (int)index0List[i];
                            si.TestAndInsert(current0, val);
                        }
                    }
                }
            }
            finally
            {
                if (si != null)
                    ((IDisposable)si).Dispose();
            }
		}

		/// <summary>
		/// Column-major
		/// </summary>
		/// <param name="index0List"></param>
		/// <param name="index1List"></param>
		/// <param name="valList"></param>
        /// <param name="sumDuplicates"></param>
        private void InitFromUnsortedList(IList index0List, IList index1List,
                                          IList valList, bool sumDuplicates)
		{

			// Loads coordinate lists in any order. Entries are sorted into column-major order,
			// repeated coordinates are merged by the SparseObjectArray helpers, and colBegin is
			// derived from the sorted column numbers.
			int inputSize = index0List.Count; // input size
			if ( inputSize != index1List.Count || inputSize != valList.Count )
				throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);

			// int product of the dimensions. When it is non-negative the entries are sorted by one
			// combined key; otherwise they are sorted by column and row separately.
			int totalSize = sizedim1 * sizedim0;

			if (totalSize <= int.MaxValue && totalSize >= 0)
			{ // do linear index sorting
				IndexBuffer index1;

				if (sumDuplicates)
				{
					for (int i = 0; i < inputSize; i++) 
					{
						int idx0, idx1;
						idx0 = (int)index0List[i];
						idx1 = (int)index1List[i];
						// Each coordinate becomes one column-major key, sizedim0 * column + row,
						// computed in long before the cast. With 3 rows, (row 2, column 1) gives
						// 3*1+2 = 5, and sorting these keys orders entries by column, then row.
						rowIndx.Add((int)(sizedim0 * (long)idx1 + idx0)); // build column, row
						val.Add(valList[i]);
					}
						
					// qsorti sorts the keys over [0, CountCells-1] and moves the values along with
					// them; CombineDuplicates then handles equal keys.
					Module1.qsorti(rowIndx, val, 0, CountCells - 1);
					SparseObjectArray.CombineDuplicates(rowIndx, val);
				}
				else
				{
					// index1 records each entry's input position. It is permuted together with the
					// keys during the sort and then handed to CompactDuplicates along with the
					// keys and values.
					index1 = new IndexBuffer((ulong)inputSize);
					for (int i = 0; i < inputSize; i++) 
					{
						int idx0, idx1;
						idx0 = (int)index0List[i];
						idx1 = (int)index1List[i];
						index1.Add(i); // build column, row
						rowIndx.Add((int)(sizedim0 * (long)idx1 + idx0)); // build column, row
						val.Add(valList[i]);
					}
						
					Module1.qsorti(rowIndx, index1, val, 0, CountCells - 1);
					SparseObjectArray.CompactDuplicates(rowIndx, val, index1);
				}

				// rowIndx now holds sorted linear keys. This pass splits each key into column (key
				// / sizedim0) and row (key % sizedim0), writes the row over the key, and records
				// where each column starts.
				int prevC = 0;

				inputSize = CountCells;
				for (int i = 0; i < inputSize; i++)
				{ // get column starts
					long div = rowIndx[i];
					long tDim = sizedim0;
					// Key 5 with 3 rows gives column 5/3 = 1 and row 5%3 = 2, which inverts the
					// encoding above; here idx0 is the column and idx1 the row.
					int idx0 = (int)(div / tDim); // column number
					int idx1 = (int)(div % tDim); // row number

					// On reaching a higher column, every column from prevC+1 up to that one starts
					// at i, so skipped empty columns get zero-length ranges: moving from column 0
					// to column 3 at i = 4 sets colBegin[1..3] = 4.
					if (idx0 > prevC)
					{
						for (int j = prevC + 1; j <= idx0; j++)
							colBegin[j] = i;

						prevC = idx0;
					}

					rowIndx[i] = idx1;
				}

				// Columns after the last occupied one start at the end. This gives them empty
				// ranges and sets colBegin[sizedim1] to the entry count.
				for (int i = prevC + 1; i <= sizedim1; i++)
					colBegin[i] = CountCells;
			}
			else
			{ // do regular sorting
                // Two-key path: columns and rows are sorted in separate passes instead of through
                // one combined key.
                IndexBuffer index1 = new IndexBuffer((ulong)((inputSize + (131071)) & ~(131071)));

                int val1;
                if (sumDuplicates)
                {
                    for (int i = 0; i < inputSize; i++)
                    { // just sort input and add to sparse matrix
                        index1.Add((int)index1List[i]); // build column, row
                        rowIndx.Add((int)index0List[i]);
                        val.Add(valList[i]);
                    }

                    // First sort by column number (index1), moving rows and values along with it.
                    Module1.qsorti(index1, rowIndx, val, 0, CountCells - 1);

                    // Then each run of equal columns is sorted by row. When the column changes at
                    // i, the run [colStart, i-1] is sorted if it holds at least two entries.
                    int curCol = 0, colStart = 0;
                    for (int i = 0; i < inputSize; i++)
                    { // sort rows within each column
                        if (index1[i] > curCol)
                        {
                            if (i > colStart + 1)
                                Module1.qsorti(rowIndx, val, colStart, i - 1);

                            colStart = i;
                            curCol = index1[i];
                        }
                    }

                    // The last run has no later column change to trigger its sort, so it is sorted
                    // here.
                    if (inputSize > colStart + 1)
                        Module1.qsorti(rowIndx, val, colStart, inputSize - 1);

                    // CombineDuplicates receives the column, row and value buffers, so equal
                    // (column, row) pairs are handled across all three.
                    SparseObjectArray.CombineDuplicates(index1, rowIndx, val);

                    int prevC = 0;

                    inputSize = CountCells;
                    for (int i = 0; i < inputSize; i++)
                    { // get column starts
                        if (index1[i] > prevC)
                        {
                            for (int j = prevC + 1; j <= index1[i]; j++)
                                colBegin[j] = i;

                            prevC = index1[i];
                        }
                    }

                    for (int i = prevC + 1; i <= sizedim1; i++)
                        colBegin[i] = inputSize;
                }
                else
                {
                    // Without duplicate merging, rowIndx temporarily holds column numbers and
                    // index1 holds input positions. Sorting them together tells, for each sorted
                    // slot, which input entry belongs there.
                    for (int i = 0; i < inputSize; i++)
                    { // sort column indices together with their input positions
                        index1.Add(i);
                        rowIndx.Add((int)index1List[i]);
                    }

                    // qsortiIndexed orders the column numbers and moves the positions along with
                    // them.
                    Module1.qsortiIndexed(rowIndx, index1, 0, inputSize - 1);

					int prevC = 0, prevIdx = 0;

					for (int i = 0; i < inputSize; i++)
					{ // get column starts
						if (rowIndx[i] > prevC)
						{
							for (int j = prevC + 1; j <= rowIndx[i]; j++)
								colBegin[j] = i;

							prevC = rowIndx[i];
						}
					}

					for (int i = prevC + 1; i <= sizedim1; i++)
						colBegin[i] = inputSize;

					// Using the moved positions, slot i is refilled with its entry's row and
					// value. This replaces the column numbers in rowIndx, so it must come after
					// colBegin has been derived from them.
					for (int i = 0; i < inputSize; i++) // rearrange to correspond to column sorted order
					{
						val1 = index1[i];
						rowIndx[i] = (int)index0List[val1];
						val.Add(valList[val1]);
					}

					// Rows inside each column range [colBegin[j], colBegin[j+1]) are sorted when
					// the range holds more than one entry; prevIdx and prevC are reused here as
					// the range start and end.
					for (int j = 0; j < sizedim1; j++)
					{
						if ((prevC = colBegin[j + 1]) - (prevIdx = colBegin[j]) > 1)
							Module1.qsorti(rowIndx, index1, val, prevIdx, prevC - 1);
					}

					SparseObjectArray.CompactDuplicates(sizedim1, colBegin, rowIndx, val, index1);
				}
			}
		}

		/// <summary>
		/// Column-major
		/// </summary>
		/// <param name="index0List"></param>
		/// <param name="valList"></param>
        /// <param name="sumDuplicates"></param>
        private void InitFromUnsortedList(IList index0List, IList valList,
                                          bool sumDuplicates)
		{
			// Unsorted single-column load. It either sorts the input directly or first uses a
			// bitmask over the rows to set repeats aside, depending on how many entries there are
			// compared with the row count.
			int inputSize = index0List.Count;
			if ( inputSize != valList.Count)
				throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);

            // thresh is the truncated base-2 logarithm of 32. A row index r splits into a word
            // number, r >> thresh, and a bit position, r - (word << thresh), within that word.
            int thresh = (int)Math.Log(32, 2);

            // When sizedim0 >> thresh exceeds the input count (few entries for many rows), the
            // input is sorted directly. Otherwise a bitmask with one int per 2^thresh rows tracks
            // which rows have already been seen.
            if ((sizedim0 >> thresh) > inputSize)
            { // column sort
                if (sumDuplicates)
                { // build rows-list
                    for (int i = 0; i < inputSize; i++)
                    { // just build indexed rows and add vals
                        rowIndx.Add((int)index0List[i]);
                        val.Add(valList[i]);
                    }

                    // Sorting keeps each value with its row, and CombineDuplicates then deals with
                    // equal rows.
                    Module1.qsorti(rowIndx, val, 0, CountCells - 1);
                    SparseObjectArray.CombineDuplicates(rowIndx, val);

					// A single column spans all stored entries: colBegin[0] = 0 and colBegin[1] =
					// the stored count.
					colBegin[0] = 0;
					colBegin[1] = CountCells;
                }
                else
                { // build auxillary indices
                    IndexBuffer indx;

                    // indx moves the input positions through the sort so CompactDuplicates
                    // receives them alongside rows and values.
                    indx = new IndexBuffer((ulong)inputSize);
                    
                    for (int i = 0; i < inputSize; i++)
                    { 
                        indx.Add(i);
                        rowIndx.Add((int)index0List[i]);
                        val.Add(valList[i]);
                    }

                    Module1.qsorti(rowIndx, indx, val, 0, CountCells - 1);
                    SparseObjectArray.CompactDuplicates(rowIndx, val, indx);

					colBegin[0] = 0;
					colBegin[1] = CountCells;
                }
            }
            else
            {
                IndexBuffer colIdx;
                int[] subRows;

                int nRows = sizedim0;

                colIdx = new IndexBuffer((ulong)Math.Min(1024, inputSize));
                // One int word per 2^thresh rows, plus one word so the word for the highest row
                // exists.
                subRows = new int[(nRows >> thresh) + 1];

                int val0, val1, val2;


                colBegin[0] = 0;

                for (int i = 0; i < inputSize; i++)
                {
                    // If thresh is 5, row 70 gives word 70 >> 5 = 2, bit 70 - 64 = 6 and mask 1 <<
                    // 6.
                    val0 = (int)index0List[i] >> thresh;
                    val1 = (int)index0List[i] - (val0 << thresh);
                    val2 = 1 << val1;

                    // A set bit means this row has already appeared. The later occurrence is
                    // remembered in colIdx by its input position, and only the first occurrence is
                    // stored, so rowIndx holds no repeats before the sort.
                    if ((subRows[val0] & val2) != 0)
                        colIdx.Add(i);
                    else
                    {
                        rowIndx.Add((int)index0List[i]);
                        val.Add(valList[i]);
                        subRows[val0] |= val2;
                    }
                }
                    
                // The stored count now excludes repeats, and colBegin[1] takes that count.
                inputSize = CountCells;
                
                colBegin[1] = inputSize;
                
                Module1.qsorti(rowIndx, val, 0, inputSize - 1);

                // After the unique rows are sorted, each remembered repeat is found by binary
                // search and its value written over the stored one. Repeats are processed in input
                // order, so the last occurrence of a row is the value left stored; both branches
                // do this.
                if (sumDuplicates)
                {
                    for (int i = 0; i < colIdx.Count; i++)
                    {
                        val1 = colIdx[i];
                        val0 = rowIndx.BinarySearch(0, inputSize, (int)index0List[val1], null);
                        object sumVal = valList[val1];
                        val[val0] = sumVal;
                    }
                }
                else
                { // need to assign ...
                    for (int i = 0; i < colIdx.Count; i++)
                    {
                        val1 = colIdx[i];
                        val0 = rowIndx.BinarySearch(0, inputSize, (int)index0List[val1], null);
                        val[val0] = valList[val1];
                    }
                }
            }
		}

		#endregion //Initialization Constructors
		#endregion

        //Set I, J, V
        /// <summary>
        /// Import list-type data in coordinate form
        /// </summary>
        /// <param name="index0List"></param>
        /// <param name="index1List"></param>
        /// <param name="valList"></param>
        /// <param name="inputOrder"></param>
        public virtual void ImportFromList(IList index0List, IList index1List, IList valList, SortOrder inputOrder)
        {
            // Replaces the contents with coordinate data while keeping the current dimensions.
            // Storage is cleared or reallocated, colBegin is zeroed, and then the sorted or
            // unsorted initializer runs.
            int count = valList.Count;
            IndexBuffer rbuf = this.rowIndx;
            if (rbuf.Capacity <= count)
            {
                rbuf.Clear();
                this.val.Clear();
            }
            else
            {   // force a new array
                // The new capacity is count rounded up to a multiple of 131072; for example 200000
                // becomes 262144.
                count = ((count + 131071) & ~131071);
                this.rowIndx = new IndexBuffer((ulong)count);
                this.val = new List<object>(count);
            }
            // Zeroing colBegin gives the initializers a clean start. The two-list unsorted path
            // never writes colBegin[0] and relies on it already being zero.
            System.Array.Clear(this.colBegin, 0, sizedim1 + 1);
            // SortedBy1 means the input is already ordered by column, then row; any other order
            // takes the sorting path.
            if (inputOrder == SortOrder.SortedBy1)
                this.InitFromSortedList(index0List, index1List, valList, false);
            else
                this.InitFromUnsortedList(index0List, index1List, valList, false);
        }

        //Set V
        /// <summary>
        /// Import list-type data that corresponds to a single column 
        /// </summary>
        /// <param name="index0List"></param>
        /// <param name="valList"></param>
        /// <param name="sortedInput"></param>
        public virtual void ImportFromList(IList index0List, IList valList,
                                           bool sortedInput)
        {
            int count = valList.Count;
            IndexBuffer rbuf = this.rowIndx;
            if (rbuf.Capacity <= count)
            {
                rbuf.Clear();
                this.val.Clear();
            }
            else
            {   // force a new array
                count = ((count + 131071) & ~131071);
                this.rowIndx = new IndexBuffer((ulong)count);
                this.val = new List<object>(count);
            }
            System.Array.Clear(this.colBegin, 0, sizedim1 + 1);
            if (sortedInput)
                this.InitFromSortedList(index0List, valList, false);
            else
                this.InitFromUnsortedList(index0List, valList, false);
        }

        //Get I, J, V
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public virtual void ExportToList(out IList index0List, out IList index1List,
                                 out IList valList, SortOrder outputOrder)
        {
            // Marked Obsolete with the error flag, so calls to it do not compile; it fills untyped
            // ArrayLists.
            int size, j, nextIndex;
            int[] ii;

            if (outputOrder == SortOrder.SortedBy0)
            {
                size = CountCells;

                index0List = new ArrayList(size);
                valList = new ArrayList(size);
                index1List = new ArrayList(size);

                ii = new int[sizedim0];

                for (int j1 = 0; j1 < size; j1++)
                {
                    // size of each row
                    index0List.Add(null);
                    index1List.Add(null);
                    valList.Add(null);
                    ii[this.rowIndx[j1]]++;
                }

                // rowbeg
                int val1 = ii[0];

                // set first element
                ii[0] = 0;
                for (int i = 1; i < sizedim0; i++)
                {
                    int next = ii[i - 1] + val1;
                    val1 = ii[i];
                    ii[i] = next;
                }

                for (int ii1 = 0; ii1 < sizedim1; ii1++)
                {
                    for (int jj = colBegin[ii1]; jj < colBegin[ii1 + 1]; jj++)
                    {
                        nextIndex = ii[this.rowIndx[jj]];
                        ii[this.rowIndx[jj]] = nextIndex + 1;
                        index1List[nextIndex] = ii1;
                        index0List[nextIndex] = this.rowIndx[jj];
                        valList[nextIndex] = this.val[jj];
                    }
                }
            }
            else
            {
                size = this.CountCells;
                index0List = new ArrayList(rowIndx);
                valList = new ArrayList(this.val);
                index1List = new ArrayList(size);

                // Column based export
                // create the j indices
                for (int i = 0; i < sizedim1; i++)
                {
                    while (index1List.Count < size)
                    {
                        int[] colBranch = colBegin;
                        j = colBranch[i];
                        nextIndex = i + 1;
                        if (j < colBranch[nextIndex])
                        {
                            do
                            {
                                index1List.Add(i);
                                j++;
                            } while (j < colBegin[nextIndex]);
                        }
                        i = nextIndex;
                        if (i >= sizedim1)
                            break;
                    }
                }
            }
        }

        // for vector
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public virtual void ExportToList(out IList index0List, out IList valList)
        {
            // A one-row matrix copies colBegin itself into the index list, while any other shape
            // copies the row indices.
            if (this.sizedim0 == 1) // row vector
                index0List = new ArrayList(colBegin);
            else
                index0List = new ArrayList(rowIndx);
            valList = new ArrayList(this.val);
        }

        //Get I, J, V
        public virtual void ExportToLists(out List<int> index0List, out List<int> index1List,
                                 out List<object> valList, SortOrder outputOrder)
        {
            // Converts the matrix to coordinate lists. SortedBy0 orders them by row, then column,
            // using a counting sort; any other order returns storage order, column by column with
            // rows ascending.
            int size;
            int[] ii;
            int j, nextIndex;

            if (outputOrder == SortOrder.SortedBy0)
            {
                size = CountCells;

                index0List = new List<int>(size);
                index1List = new List<int>(size);
                valList = new List<object>(size);

                // ii first counts the entries in each row and then becomes each row's next output
                // slot. The lists are pre-filled with placeholders so slots can be written by
                // index.
                ii = new int[sizedim0];

                for (int j1 = 0; j1 < size; j1++)
                {
                    // size of each row
                    index0List.Add(-1);
                    index1List.Add(-1);
                    valList.Add(null);
                    ii[this.rowIndx[j1]]++;
                }

                // rowbeg
                int val1 = ii[0];

                // set first element
                ii[0] = 0;
                // In-place exclusive prefix sum, with val1 holding the previous row's original
                // count: counts [2,0,1] become starts [0,2,2].
                for (int i = 1; i < sizedim0; i++)
                {
                    int next = ii[i - 1] + val1;
                    val1 = ii[i];
                    ii[i] = next;
                }

                nextIndex = 0;
                // Visiting columns in order and writing each entry at its row's cursor keeps
                // columns ascending within every row.
                for (int ii1 = 0; ii1 < sizedim1; ii1++)
                {
                    for (int jj = colBegin[ii1]; jj < colBegin[ii1+1]; jj++)
                    {
                        int jjj = ii[this.rowIndx[jj]];
                        nextIndex = jjj;
                        ii[this.rowIndx[jj]] = jjj + 1;
                        index1List[nextIndex] = ii1;
                        index0List[nextIndex] = this.rowIndx[jj];
                        valList[nextIndex] = this.val[jj];
                    }
                }
            }
            else
            {
                // Row indices and values are already in column-major order, so they are copied as
                // they are and only the column list has to be built.
                size = this.CountCells;
                index0List = new List<int>(this.rowIndx);
                index1List = new List<int>(size);
                valList = new List<object>(this.val);

                // Column based export
                // create the j indices
                for (int i = 0; i < sizedim1; i++)
                {
                    // Each column number is appended once per entry in that column (colBegin[i+1]
                    // - colBegin[i] times), stopping once the list reaches the entry count; empty
                    // columns add nothing.
                    while (index1List.Count < size)
                    {
                        int[] colBranch = colBegin;
                        j = colBranch[i];
                        nextIndex = i + 1;
                        if (j < colBranch[nextIndex])
                        {
                            do
                            {
                                index1List.Add(i);
                                j++;
                            } while (j < colBegin[nextIndex]);
                        }
                        i = nextIndex;
                        if (i >= sizedim1)
                            break;
                    }
                }
            }   
        }

        // for vector
        public virtual void ExportToLists(out List<int> index0List, out List<object> valList)
        {
            // For a one-row matrix the positions are column numbers, recovered from the colBegin
            // offsets by ArrayHelpers.OffsetsToIndices; otherwise rowIndx already holds them.
            if (this.sizedim0 == 1) // row vector
                index0List = ArrayHelpers.OffsetsToIndices(colBegin, sizedim1);
            else
                index0List = new List<int>(rowIndx);
            valList = new List<object>(this.val);
        }

		// **** FROM FILE *****

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="sff"></param>
        /// <param name="zeroIndexing"></param>
		public virtual void ImportFromFile(string fileName, SparseFileFormat sff,
                                           bool zeroIndexing)
		{
			// Replaces the contents from a text file in Matrix Market or plain coordinate form,
			// and the file's dimensions replace the current ones. Entries are gathered unsorted
			// into rowIndx, I (column numbers) and val, then sorted, merged and turned into
			// colBegin at the end.
			FileStream curFile = null;
			StreamReader sr;

			int index0;
			int index1;
			IndexBuffer I = null;
			
            object val;

			string nextLine;
			string[] inputSplit;

			int i, maxIndex0 = 0, maxIndex1 = 0, currentCount, maxCount = 0;
			// isDefaultVals marks pattern data without values, in which case entries keep val = 1.
			// The symmetry flags make each off-diagonal entry also store its mirror.
			bool isDefaultVals = false;
			bool isSymmetric = false;
			bool isSkewSymmetric = false;

			Exception ex = null;

			try
			{
				curFile = new FileStream(fileName, FileMode.Open, FileAccess.Read);

				sr = new StreamReader(curFile);
				try
				{
					// Fields may be separated by spaces or commas; the empty pieces produced by
					// repeated separators are dropped.
					char[] splitDeli = {' ', ','};

					val = 1;

					switch(sff)
					{
						case SparseFileFormat.MatrixMarket:
						case SparseFileFormat.MatrixMarketNoHeader:
							if (sff == SparseFileFormat.MatrixMarket)
							{
								nextLine = sr.ReadLine();
								if (nextLine == null)
									throw new FormatException("Error reading matrix data file");

								// The banner must read %%MatrixMarket matrix coordinate, followed
								// by the field and symmetry words. Complex fields and hermitian
								// symmetry are rejected, and every word except the first is
								// compared in lower case.
								inputSplit = nextLine.Split(splitDeli, 6, StringSplitOptions.RemoveEmptyEntries);

								if (inputSplit[0] != "%%MatrixMarket" || inputSplit[1].ToLower() != "matrix" || inputSplit[2].ToLower() != "coordinate" ||
									inputSplit[3].ToLower() == "complex" ||
									inputSplit[4].ToLower() == "hermitian" )
									throw new FormatException("Error reading matrix data file");

								if (inputSplit[3].ToLower() == "pattern")
									isDefaultVals = true;

								if (inputSplit[4].ToLower() == "symmetric")
									isSymmetric = true;
								else if (inputSplit[4].ToLower() == "skew-symmetric")
									isSkewSymmetric = true;
							}

							// First, locate the beginning of the data (after comments --- Matlab uses %)
							do
							{
								// Lines starting with '%' are comments and are skipped until the
								// size line is reached.
								nextLine = sr.ReadLine();
								if (nextLine == null)
									throw new FormatException("Error reading matrix data file");
							} while (nextLine[0] == '%');

							// Read header
							inputSplit = nextLine.Split(splitDeli, 4, StringSplitOptions.RemoveEmptyEntries); 
							// Size line: rows, columns and entry count. All three must be
							// positive, otherwise InvalidDataException is thrown.
							maxIndex0 = int.Parse(inputSplit[0]);
							maxIndex1 = int.Parse(inputSplit[1]);
							maxCount = int.Parse(inputSplit[2]);

							if (maxIndex0 > 0 && maxIndex1 > 0 && maxCount > 0)
							{
								// Buffers are reused when val's capacity already covers the entry
								// count; otherwise both are reallocated at that size.
								if (!isSymmetric && !isSkewSymmetric)
								{
									if (this.val == null || maxCount > this.val.Capacity)
									{
										this.val = new List<object>(maxCount);
										rowIndx = new IndexBuffer((ulong)maxCount);
									}
								}
								else
								{
									// Symmetric files can expand to twice the listed entries,
									// because each off-diagonal line adds its mirror, so the
									// capacity is doubled.
									if (this.val == null || (maxCount << 1) > this.val.Capacity)
									{
										this.val = new List<object>(maxCount << 1);
										rowIndx = new IndexBuffer((ulong)(maxCount << 1));
									}
								}

								this.val.Clear();
								rowIndx.Clear();

								if (maxIndex1 != sizedim1)
									colBegin = new int[maxIndex1 + 1];

								// The matrix takes the header's dimensions here.
								sizedim0 = maxIndex0;
								sizedim1 = maxIndex1;

								if (!isSymmetric && !isSkewSymmetric)
									I = new IndexBuffer((ulong)maxCount);
								else
									I = new IndexBuffer((ulong)(maxCount << 1));

								// Read data
								nextLine = sr.ReadLine();
								if (nextLine != null)
								{
                                    // The first data line decides whether values are present: two
                                    // fields mean pattern data for the rest of the file, and
                                    // otherwise the third field is parsed as a double.
                                    inputSplit = nextLine.Split(splitDeli, 4, StringSplitOptions.RemoveEmptyEntries);

                                    if (inputSplit.Length == 2)
										isDefaultVals = true;
									else
										val = double.Parse(inputSplit[2]);
                                    
                                    index0 = int.Parse(inputSplit[0]);
                                    index1 = int.Parse(inputSplit[1]);

#region Handle Zero Indexing
                                    // With zeroIndexing, indices run from 0 to size-1; otherwise
                                    // they run from 1 to size and are shifted down by one.
                                    // Anything outside the range throws
                                    // ArgumentOutOfRangeException.
                                    if (zeroIndexing)
                                    {
                                        if (index0 >= 0 && index1 >= 0 && index0 < maxIndex0 && index1 < maxIndex1)
                                        {
                                            if (isSymmetric)
                                            {
                                                I.Add(index1);
                                                rowIndx.Add(index0);
                                                this.val.Add(val);

                                                // An off-diagonal symmetric entry (r, c) also stores
                                                // (c, r) with the same value; a diagonal entry is
                                                // stored once.
                                                if (index0 != index1)
                                                {
                                                    I.Add(index0);
                                                    rowIndx.Add(index1);
                                                    this.val.Add(val);
                                                }
                                            }
                                            else if (isSkewSymmetric)
                                            {
                                                I.Add(index1);
                                                rowIndx.Add(index0);
                                                this.val.Add(val);

                                                if (index0 != index1)
                                                {
                                                    I.Add(index0);
                                                    rowIndx.Add(index1);
                                                    // The skew-symmetric mirror receives the value
                                                    // negated as a double.
                                                    this.val.Add(-(double)val);
                                                }
                                            }
                                            else
                                            {
                                                I.Add(index1);
                                                rowIndx.Add(index0);
                                                this.val.Add(val);
                                            }
                                        }
                                        else
                                            throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                    }
                                    else
                                    {
                                        // One-based indices must lie between 1 and the declared
                                        // size, and one is subtracted when storing: the line "3 5
                                        // 2.0" becomes row 2, column 4.
                                        if (index0 > 0 && index1 > 0 && index0 <= maxIndex0 && index1 <= maxIndex1)
                                        {
                                            if (isSymmetric)
                                            {
                                                I.Add(index1 - 1);
                                                rowIndx.Add(index0 - 1);
                                                this.val.Add(val);

                                                if (index0 != index1)
                                                {
                                                    I.Add(index0 - 1);
                                                    rowIndx.Add(index1 - 1);
                                                    this.val.Add(val);
                                                }
                                            }
                                            else if (isSkewSymmetric)
                                            {
                                                I.Add(index1 - 1);
                                                rowIndx.Add(index0 - 1);
                                                this.val.Add(val);

                                                if (index0 != index1)
                                                {
                                                    I.Add(index0 - 1);
                                                    rowIndx.Add(index1 - 1);
                                                    this.val.Add(-(double)val);
                                                }
                                            }
                                            else
                                            {
                                                I.Add(index1 - 1);
                                                rowIndx.Add(index0 - 1);
                                                this.val.Add(val);
                                            }
                                        }
                                        else
                                            throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                    }
#endregion
                                }

								// The remaining maxCount-1 entry lines are read, and running out
								// of lines early throws InvalidDataException.
								for (i = 1; i < maxCount; i++)
								{
									nextLine = sr.ReadLine();
									if (nextLine == null)
										throw new InvalidDataException();

                                    // With pattern data, val keeps its current value and only the
                                    // indices are parsed.
                                    if (isDefaultVals)
                                        inputSplit = nextLine.Split(splitDeli, 3, StringSplitOptions.RemoveEmptyEntries);
                                    else
                                    {
                                        inputSplit = nextLine.Split(splitDeli, 4, StringSplitOptions.RemoveEmptyEntries);
                                        val = double.Parse(inputSplit[2]);
                                    }
									index0 = int.Parse(inputSplit[0]);
									index1 = int.Parse(inputSplit[1]);

#region Handle Zero Indexing
                                    if (zeroIndexing)
									{
										if (index0 >= 0 && index1 >= 0 && index0 < maxIndex0 && index1 < maxIndex1)
										{
											if (isSymmetric)
											{
												I.Add(index1);
												rowIndx.Add(index0);
												this.val.Add(val);

												if (index0 != index1)
												{
													I.Add(index0);
													rowIndx.Add(index1);
													this.val.Add(val);
												}
											}
											else if (isSkewSymmetric)
											{
												I.Add(index1);
												rowIndx.Add(index0);
												this.val.Add(val);

												if (index0 != index1)
												{
													I.Add(index0);
													rowIndx.Add(index1);
													this.val.Add(-(double)val);
												}
											}
											else
											{
												I.Add(index1);
												rowIndx.Add(index0);
												this.val.Add(val);
											}
										}
										else
											throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
									}
									else
									{
										if (index0 > 0 && index1 > 0 && index0 <= maxIndex0 && index1 <= maxIndex1)
										{
											if (isSymmetric)
											{
												I.Add(index1 - 1);
												rowIndx.Add(index0 - 1);
												this.val.Add(val);

												if (index0 != index1)
												{
													I.Add(index0 - 1);
													rowIndx.Add(index1 - 1);
													this.val.Add(val);
												}
											}
											else if (isSkewSymmetric)
											{
												I.Add(index1 - 1);
												rowIndx.Add(index0 - 1);
                                                this.val.Add(val);

												if (index0 != index1)
												{
													I.Add(index0 - 1);
													rowIndx.Add(index1 - 1);
													this.val.Add(-(double)val);
												}
											}
											else
											{
												I.Add(index1 - 1);
												rowIndx.Add(index0 - 1);
												this.val.Add(val);
											}
										}
										else
											throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
									}
#endregion
								}
							}
							else
								throw new InvalidDataException();

							// The header's column count sets sizedim1 and the length of colBegin
							// before the shared finish below fills it.
							if (maxIndex1 != sizedim1)
							{
								sizedim1 = maxIndex1;
								this.colBegin = new int[maxIndex1+1];
							}

							sizedim0 = maxIndex0;

							break;
						// Plain coordinate file: no header, one "row column [value]" line per
						// entry, with the dimensions taken from the largest indices seen.
						case SparseFileFormat.Coordinate:
							// count the entries, then start over
							maxCount = 0;
							// Every line is counted to size the buffers, and then the stream is
							// rewound so it can be read again.
							while (sr.ReadLine() != null)
								maxCount++;

							// The reader buffers ahead, so its buffer must be discarded before
							// seeking the base stream; otherwise reads would continue from stale
							// buffered text.
							sr.DiscardBufferedData();
							sr.BaseStream.Seek(0L, SeekOrigin.Begin);

							// Buffers are reused when val can already hold the line count;
							// otherwise both are reallocated.
							if (this.val == null || maxCount > this.val.Capacity)
							{
								rowIndx = new IndexBuffer((ulong)maxCount);
								this.val = new List<object>(maxCount);
							}
							this.val.Clear();
							rowIndx.Clear();

							I = new IndexBuffer((ulong)maxCount);

							nextLine = sr.ReadLine();
							if (nextLine != null)
							{
								inputSplit = nextLine.Split(splitDeli, 4, StringSplitOptions.RemoveEmptyEntries);

								// As in the Matrix Market path, two fields on the first line mean
								// the whole file carries no values.
								if (inputSplit.Length == 2)
									isDefaultVals = true;
								else
									val = double.Parse(inputSplit[2]);

								index0 = int.Parse(inputSplit[0]);
								index1 = int.Parse(inputSplit[1]);

								// The first entry sets the running dimensions: a zero-based index
								// k implies k+1 rows or columns, and a one-based index k implies
								// k.
								if (zeroIndexing)
								{
									if (index0 >= 0 && index1 >= 0)
									{
										rowIndx.Add(index0);
										I.Add(index1);
										maxIndex0 = index0 + 1;
										maxIndex1 = index1 + 1;
									}
									else
										throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
								}
								else if (index0 > 0 && index1 > 0)
								{
									rowIndx.Add(index0 - 1);
									I.Add(index1 - 1);
									maxIndex0 = index0;
									maxIndex1 = index1;
								}
								else
									throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);

								this.val.Add(val);
							}

							while ((nextLine = sr.ReadLine()) != null)
							{
								if (isDefaultVals)
									inputSplit = nextLine.Split(splitDeli, 3, StringSplitOptions.RemoveEmptyEntries);
								else
								{
									inputSplit = nextLine.Split(splitDeli, 4, StringSplitOptions.RemoveEmptyEntries);
									val = double.Parse(inputSplit[2]);
								}

								index0 = int.Parse(inputSplit[0]);
								index1 = int.Parse(inputSplit[1]);

								if (zeroIndexing)
								{
									if (index0 >= 0 && index1 >= 0)
									{
										rowIndx.Add(index0);
										I.Add(index1);

										// The dimensions grow to cover each new index: zero-based
										// row 9 needs 10 rows.
										currentCount = index0 + 1;

										if (maxIndex0 < currentCount)
											maxIndex0 = currentCount;

										currentCount = index1 + 1;

										if (maxIndex1 < currentCount)
											maxIndex1 = currentCount;
									}
									else
										throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
								}
								else if (index0 > 0 && index1 > 0)
								{
									rowIndx.Add(index0 - 1);
									I.Add(index1 - 1);

									// One-based index k needs at least k rows or columns.
									if (maxIndex0 < index0)
										maxIndex0 = index0;

									if (maxIndex1 < index1)
										maxIndex1 = index1;
								}
								else
									throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);

								this.val.Add(val);
							}

							// colBegin is reallocated when the inferred column count differs, and
							// sizedim0 takes the inferred row count.
							if (maxIndex1 != sizedim1)
							{
								sizedim1 = maxIndex1;
								this.colBegin = new int[maxIndex1 + 1];
							}

							sizedim0 = maxIndex0;
							break;
						// Any other format throws NotImplementedException before any data is read.
						default:
							throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
					}

                    #region Finish Building Data
                    // Shared finish: sort by column (I), sort rows inside each column run, merge
                    // equal coordinates, then derive colBegin the same way the unsorted list
                    // loader does.
                    int currentLineIdx = 0;
                    int endLineIdx = 0;

                    int vc = this.val.Count;

                    Module1.qsorti(I, rowIndx, this.val, 0, vc - 1);

                    // When the column changes at i, the previous run [endLineIdx, i-1] is sorted
                    // by row if it holds at least two entries; the final run is handled after the
                    // loop.
                    for (i = 0; i < vc; i++)
                    {
                        if (I[i] > currentLineIdx)
                        {
                            if (i > endLineIdx + 1)
                                Module1.qsorti(rowIndx, this.val, endLineIdx, i - 1);

                            endLineIdx = i;
                            currentLineIdx = I[i];
                        }
                    }

                    if (vc > endLineIdx + 1)
                        Module1.qsorti(rowIndx, this.val, endLineIdx, vc - 1);

                    // CombineDuplicates receives the column, row and value buffers. The stored
                    // count may change, so vc is read again afterwards.
                    SparseObjectArray.CombineDuplicates(I, rowIndx, this.val);

                    // inputSize changes
                    vc = CountCells;

                    // Reaching a higher column number at i sets that column's start, and the
                    // starts of any skipped empty columns, to i; columns after the last used one
                    // get the final count below.
                    currentLineIdx = 0;
                    for (i = 0; i < vc; i++)
                    {
                        if (I[i] > currentLineIdx)
                        {
                            for (int j = currentLineIdx + 1; j <= I[i]; j++)
                                this.colBegin[j] = i;

                            currentLineIdx = I[i];
                        }
                    }

                    for (i = currentLineIdx + 1; i <= sizedim1; i++)
                        this.colBegin[i] = vc;
                    #endregion
				}
				finally
				{
					// The reader is disposed whether parsing succeeded or not.
					if (sr != null)
						((IDisposable)sr).Dispose();
				}
			} // end try
			catch (Exception e)
			{
				ex = e;
				throw ex;
			}

		}

		#region Utility
		/// <summary>
		/// Appends one row's text: the first maxcols columns, a "...N cols..." marker when there
		/// are more than twice that many columns, then the last maxcols columns.
		/// </summary>
		private void BuildRowString(StringBuilder sb, int row)
		{
		    int maxcols = ArrayInternalSettings.GetMaxOutputLength();

			// With truncation off, maxcols is the full width, so the head loop prints every column
			// and the tail loop starts at the end and prints nothing.
			if (!ArrayInternalSettings.GetTruncateMatrixOutput())
				maxcols = sizedim1;
			
			object val;
			string curVal;
			// Rows after the first begin with a space so they line up after the opening bracket.
			if (row != 0)
				sb.Append(" ");
			
			for (int j = 0; j < Math.Min(maxcols, sizedim1); j++)
			{ // starting columns
				val = Get(row, j);
				if (val == null)
					curVal = "null";
				else
					curVal = val.ToString();
				sb.Append(curVal + " ");
			}

			int nCols = sizedim1;
			// With maxcols 3 and 10 columns, columns 0-2 print, then "...4 cols..." (10 - 6), then
			// columns 7-9. With 5 columns there is no marker, and the tail starts at max(3, 2) =
			// 3, so no column is printed twice.
			if (nCols > maxcols * 2)
				sb.Append(string.Format(" ...{0} cols... ", (nCols - (maxcols << 1))));

            for (int j = Math.Max(maxcols, nCols - maxcols); j < nCols; j++)
			{ // ending columns
				val = Get(row, j);
				if (val == null)
					curVal = "null";
				else
					curVal = val.ToString();
				sb.Append(curVal + " ");
			}

			// Every value is followed by a space. The last space is removed, and every row except
			// the final one ends with ";\n".
			if (row != sizedim0 - 1)
			{
				sb.Remove(sb.Length - 1, 1);
				sb.Append(";\n");
			}
			else
				sb.Remove(sb.Length - 1, 1);
		}

		/// <summary>
		/// Formats the matrix as "[a b;\n c d];" and applies to rows the same head, marker and tail
		/// truncation that BuildRowString applies to columns. Absent cells print as null.
		/// </summary>
		public override string ToString()
		{
		    int maxrows = ArrayInternalSettings.GetMaxOutputLength();

			if (!ArrayInternalSettings.GetTruncateMatrixOutput())
				maxrows = sizedim0;
			//Build output string

			StringBuilder sb = new StringBuilder();

			sb.Append("[");

			for (int i = 0; i < Math.Min(maxrows, sizedim0); i++)
				BuildRowString(sb, i);

			int nRows = sizedim0;
			// Rows beyond twice maxrows are summarized: 10 rows with maxrows 3 print rows 0-2, "
			// ...4 rows...", then rows 7-9.
			if (nRows > maxrows * 2)
				sb.Append(string.Format(" ...{0} rows...\n", (nRows - (maxrows<<1))));

            for (int i = Math.Max(maxrows, nRows - maxrows); i < nRows; i++)
				BuildRowString(sb, i);
			
			sb.Append("];");

			return sb.ToString();
		}

		#endregion // Utility
		//##### ACCESS

		#region 0: Raw Internal Access
		//////// Internal Access Functions
		// "0" Functions - low level -- no bounds checking, etc 
		// used internally by other functions, never externally

		#region Find
		/// <summary>
		/// Locate cell with specific col/row inex.
		/// </summary>
		internal int FindIndex(int i, int j)
		{
			// Binary search over column j's slice of rowIndx. It returns the position, or, when
			// the cell is absent, a negative value whose complement is the insertion point; Set
			// and the other callers rely on this.
			int start = colBegin[j];
			return this.rowIndx.BinarySearch(start, colBegin[j+1] - start, i, null);
		}
		#endregion //Find

		#region Get
		/// <summary>
		/// Get value from sparse array.
		/// </summary>
		internal object Get(int idx)
		{
			// Vector access: a one-row matrix takes idx as a column, and any other shape takes it
			// as a row in column 0. No bounds are checked here.
			if (sizedim0 == 1)
				return Get(0, idx);
			else
				return Get(idx, 0);
		}

        /// <summary>
        /// Reads cell (i, j) by binary search within the column's row range, which must be sorted
        /// for the search to work. Absent cells return null, so null is the background value.
        /// </summary>
        internal object Get(int i, int j)
		{
			// binary search for column entry
            int start;
			start = this.colBegin[j];
			int index = (int)this.rowIndx.BinarySearch(start, colBegin[j+1] - start, i, null);

			if (index >= 0)
                return this.val[index]; // data found
			else // no data at specified index, return null
                return null;
		}
		#endregion //Get

		#region Set
		/// <summary>
		/// Insert or set value in sparse array.
		/// </summary>
		internal void Set(int idx, object val)
		{
			// Vector write with the same shape rule as Get(int).
			if (sizedim0 == 1)
				this.Set(0, idx, val);
			else
				this.Set(idx, 0, val);
		}

		/// <summary>
		/// This uses binary search to find the cell index in order to set the value
		/// </summary>
		internal void Set(int i, int j, object value)
		{
			// Writes cell (i, j). An existing entry is overwritten, even with null, which keeps
			// the entry stored with a null value. A null written to an absent cell changes
			// nothing. A non-null value for an absent cell is inserted in row order, and all later
			// column starts move up by one.
			int start;
			start = this.colBegin[j];
			int index = (int)this.rowIndx.BinarySearch(start, colBegin[j+1] - start, i, null); // binary search for column entry
			if (index >= 0) // value already exists in sparse array
				this.val[index] = value; // data found
			else if (value != null)
			{// need to expand array
				int idx2;
				// ~index turns the negative search result into the insertion point, which keeps
				// rows sorted within the column.
				index = ~index;
				this.val.Insert(index, value);
				this.rowIndx.Insert(index, i);

				// update colBegin idx
				idx2 = j + 1;
				// Every column after j now starts one slot later: with colBegin [0,2,2,5],
				// inserting into column 1 gives [0,2,3,6]. The cost is linear in the column count,
				// on top of the inserts into val and rowIndx.
				if (idx2 <= sizedim1)
				{
					do
					{
						colBegin[idx2] = colBegin[idx2] + 1;
						idx2 = idx2 + 1;
					} while (idx2 <= sizedim1);
				}
			}
		}
        #endregion //Set

        /// <summary>
        /// Column-major linear index: with 4 rows, cell (1, 2) maps to 4*2 + 1 = 9.
        /// </summary>
        private int GetLocationHash(int i, int j)
        {
            return sizedim0 * j + i;
        }
		#endregion // 0: Raw Internal Access

		#region SparseArray-Dependent Access

		/// <summary>
		/// Returns column colidx as a one-column sparse matrix. The rows come from an IndexBuffer
		/// constructed over this buffer's raw memory (pMem) at the column's offset and length, and
		/// the values from List.GetRange, which copies references rather than the objects.
		/// </summary>
		public virtual unsafe ISparseArray<object> GetColSparse(int colidx)
		{
			CheckColIndex(colidx);
			int startIdx = colBegin[colidx];
			int count = colBegin[colidx + 1] - startIdx;


			IndexBuffer rowIndxArr = new IndexBuffer(startIdx, this.rowIndx.pMem, count);
            return new ConcreteSparseMatrix(this.sizedim0, rowIndxArr, this.val.GetRange(startIdx, count), true);
		}

		/// <summary>
		/// Builds a 1-by-size1 sparse row by searching each column for rowidx. Entries go in
		/// through SortedInsertor in column order, and disposing it fills colBegin for the columns
		/// after the last hit.
		/// </summary>
		public virtual ISparseArray<object> GetRowSparse(int rowidx)
		{
			SortedInsertor si = null;
			CheckRowIndex(rowidx);
			ConcreteSparseMatrix sparse = new ConcreteSparseMatrix(1, sizedim1);
			try
			{
				si = new SortedInsertor(sparse);
				int count, idx;
	
				for (int j = 0; j < sizedim1; j++)
				{

					int[] colBranch = this.colBegin;
					int start = colBranch[j];
					count = colBranch[j + 1] - start;

					// An empty column whose start equals the entry count means every later column
					// is empty as well, because colBegin never decreases and ends at that count;
					// the scan stops there.
					if (count > 0)
					{
                        idx = rowIndx.BinarySearch(start, count, rowidx, null);

						if (idx >= 0)
							si.Insert(0, j, this.val[idx]);
					}
					else if (this.colBegin[j] == this.CountCells)
						break;
				}

				return sparse;
			}
			finally
			{
				if (si != null)
					((IDisposable)si).Dispose();
			}
		}

		/// <summary>
		/// Copies the listed columns, in list order, into a new sizedim0-by-count matrix, and a
		/// column may appear more than once. The list must be non-empty and no longer than the
		/// column count.
		/// </summary>
		public virtual unsafe ISparseArray<object> GetColsSparse(IList<int> colsToGet)
		{
			if (colsToGet.Count > sizedim1 || colsToGet.Count == 0)
				throw new ArgumentException(ArrayExceptStrings.invalidSize);

			ConcreteSparseMatrix sparse = new ConcreteSparseMatrix(this.sizedim0, colsToGet.Count);
			sparse.colBegin[0] = 0;

			int colToGet, idx;
			IndexBuffer rowIndxArr;

			for (int count = 0; count < colsToGet.Count; count++)
			{
				colToGet = colsToGet[count];

                CheckColIndex(colToGet);
                
                int[] colBranch = colBegin;
                int start = colBranch[colToGet];
				idx = colBranch[colToGet + 1] - start;

				rowIndxArr = new IndexBuffer(start, this.rowIndx.pMem, idx);

				// Each column's rows and values are appended, and the result's next column start
				// is its running entry count: copying columns with 2 and 3 entries gives colBegin
				// [0,2,5].
				sparse.rowIndx.AddRange(rowIndxArr.pMem, rowIndxArr.Count);
				sparse.val.AddRange(this.val.GetRange(start,idx));

				int count1 = count + 1;
				sparse.colBegin[count1] = sparse.CountCells;
			}

			return sparse;
		}

		/// <summary>
		/// Selects the listed rows into a count-by-size1 matrix; output row i holds input row
		/// rowsToGet[i], and every listed row is bounds-checked when it is reached.
		/// </summary>
		public virtual ISparseArray<object> GetRowsSparse(IList<int> rowsToGet)
		{
			SortedInsertor si = null;

			if (rowsToGet.Count > sizedim0 || rowsToGet.Count == 0)
				throw new ArgumentException(ArrayExceptStrings.invalidSize);

			int i, count, idx;
			int[] colBranch;
			int iCur;
			ConcreteSparseMatrix retVal = new ConcreteSparseMatrix(rowsToGet.Count, sizedim1);
			try
			{
				si = new SortedInsertor(retVal);
	
				for (int j = 0; j < sizedim1; j++)
				{
					// Rows are inserted by their position i in the list, which ascends within each
					// column, so SortedInsertor's unchecked appends stay sorted even when
					// rowsToGet itself is not.
					for (i = 0; i < rowsToGet.Count; i++)
					{
						iCur = rowsToGet[i];
						CheckRowIndex(iCur);
					    colBranch = this.colBegin;
						int start = colBranch[j];
						count = colBranch[j + 1] - start;

						// When an empty column sits at the end of storage, the inner loop stops
						// early and moves on to the next column.
						if (count > 0)
						{
							idx = rowIndx.BinarySearch(start, count, iCur, null);

							if (idx >= 0)
								si.Insert(i, j, val[idx]);
						}
						else if (this.colBegin[j] == this.CountCells)
							break;
					}
				}

				return retVal;
			} 
			finally
			{
				if (si != null)
					((IDisposable)si).Dispose();
			}
		}

		/// <summary>
		/// Get value from sparse array by specifying an index into the spasre cells.
		/// </summary>
		public virtual object GetCellValue(int cellIndex)
		{
			// Takes an index into the stored cells, not a matrix position; an out-of-range index
			// returns null instead of throwing.
			int size = this.val.Count;
			
			if (cellIndex < 0 || cellIndex >= size)
				return null;

			return val[cellIndex];
		}

		/// <summary>
		/// Get index into cells for the specified location.
		/// </summary>

		public virtual int GetCellIndex(int i, int j)
		{
			// Returns the position of cell (i, j) in the stored buffers, usable with GetCellValue;
			// absent cells give a negative value whose complement is the insertion point.
			CheckRowIndex(i);
			CheckColIndex(j);

			int start;
			start = this.colBegin[j];
			return this.rowIndx.BinarySearch(start, this.colBegin[j+1] - start, i, null);
		}

		// Length along a dimension
		public virtual int ColumnLength(int col)
		{
			// Number of stored entries in a column, read from two consecutive colBegin slots.
			CheckColIndex(col);

			int[] colBranch = colBegin;
			return colBranch[col + 1] - colBranch[col];
		}

		public virtual int RowLength(int row)
		{
			// Storage has no index by row, so this scans every stored entry and counts those in
			// the given row.
			int iRem = 0;

			CheckRowIndex(row);

			int length = rowIndx.Count;
			for (int i = 0; i < length; i++)
			{
				if (rowIndx[i] == row)
					iRem++;
			}

			return iRem;
		}

        // ## linear rearrangement
        virtual public void SwapRows(int row1, int row2)
        {
            // Swaps two rows column by column. In a column where only one of the two rows has an
            // entry, that entry is moved: it is inserted at the other row's sorted position and
            // the original is removed, so the column's entry count and colBegin stay unchanged.
            CheckRowIndex(row1);
            CheckRowIndex(row2);

            if (row1 == row2)
                return;

            int val1, val2;
            int count;

            for (int i = 0; i < sizedim1; i++)
            {
                int[] branch = colBegin;
                int start = branch[i];
                count = branch[i + 1] - start;

                if (count > 0)
                {
                    // binary search columns to find first entry
                    val1 = rowIndx.BinarySearch(start, count, row1, null);
                    val2 = rowIndx.BinarySearch(start, count, row2, null);

                    if (val1 >= 0)
                    {
                        if (val2 >= 0)
                        {
                            // swap elements
                            object curVal = val[val1];
                            val[val1] = val[val2];
                            val[val2] = curVal;
                        }
                        else
                        {
                            // Moving row1's value to row2: in a column with rows [1,4,6] starting
                            // at s, swapping rows 4 and 8 inserts at s+3 and removes the original
                            // at s+1, leaving [1,6,8].
                            val2 = ~val2;
                            val.Insert(val2, val[val1]);
                            rowIndx.Insert(val2, row2);

                            // If the insertion landed at or before the original, the original has
                            // shifted up by one and is removed at val1 + 1.
                            if (val2 <= val1)
                            {
                                val.RemoveAt(val1 + 1);
                                rowIndx.RemoveAt(val1 + 1);
                            }
                            else
                            {
                                val.RemoveAt(val1);
                                rowIndx.RemoveAt(val1);
                            }
                        }
                    }
                    else if (val2 >= 0)
                    {
                        // Mirror case: row2 has the entry and row1 does not.
                        val1 = ~val1;
                        val.Insert(val1, val[val2]);
                        rowIndx.Insert(val1, row1);

                        if (val1 <= val2)
                        {
                            count = val2 + 1;
                            val.RemoveAt(count);
                            rowIndx.RemoveAt(count);
                        }
                        else
                        {
                            val.RemoveAt(val2);
                            rowIndx.RemoveAt(val2);
                        }
                    }
                }
                else if (colBegin[i] == CountCells)
                    break;
            }
        }

        // ## Data Manipulation
        public virtual void RemoveZeros()
        {
            // assumes sorted matrix
            int nRm = 0;
            // Removes stored entries whose value is null. Surviving entries slide down by nRm, the
            // number removed so far, and each column start is lowered by the removals in earlier
            // columns: entries [a, null, b] in one column with colBegin [0,3] become [a, b] with
            // colBegin [0,2].
            int newIdx, iCur, endOfIdx;
            int[] tmpBranch;

            int size = CountCells;
            object zero = null;

            for (int j = 0; j < sizedim1; j++)
            {
                tmpBranch = colBegin;
                iCur = tmpBranch[j];
                newIdx = iCur;
                // The column start is lowered before this column's own removals, because those
                // removals only affect later starts.
                tmpBranch[j] = iCur - nRm;

                if (newIdx < colBegin[j+1])
                {
                    do
                    {
                        // This compares the reference against null, so stored objects that
                        // represent zero are kept.
                        if (val[newIdx] != zero)
                        {
                            if (nRm > 0)
                            {
                                endOfIdx = newIdx - nRm;
                                val[endOfIdx] = val[newIdx];
                                rowIndx[endOfIdx] = rowIndx[newIdx];
                            }
                        }
                        else
                            nRm++;

                        newIdx++;
                    } while (newIdx < colBegin[j+1]);
                }
            }

            tmpBranch = colBegin;
            endOfIdx = sizedim1;
            // The closing slot drops by the total removed and again equals the entry count.
            tmpBranch[endOfIdx] = tmpBranch[endOfIdx] - nRm;

            endOfIdx = size - nRm;
            // The last nRm slots now hold stale copies and are trimmed from both buffers.
            val.RemoveRange(endOfIdx, nRm);
            rowIndx.RemoveRange(endOfIdx, nRm);

            return;
        }

        /// <summary>
        /// Stages a value for cell (i, j) in accumVals, keyed by column-major linear index; a later
        /// value for the same cell replaces the earlier one. Storage does not change until
        /// CommitValues runs.
        /// </summary>
        virtual public void AccumulateValue(int i, int j, object val)
        {
            if (accumVals == null)
                accumVals = new SortedDictionary<int, object>();

            CheckRowIndex(i);
            CheckColIndex(j);

            // Key = sizedim0 * j + i: with 5 rows, (2, 3) gives 17.
            int idx = sizedim0 * j + i;

            if (accumVals.ContainsKey(idx))
                accumVals[idx] = val;
            else
                accumVals.Add(sizedim0 * j + i, val);
        }

        /// <summary>
        /// Vector staging with the same shape rule as Get(int).
        /// </summary>
        virtual public void AccumulateValue(int idx, object val)
        {
            if (sizedim0 == 1)
                this.AccumulateValue(0, idx, val);
            else
                this.AccumulateValue(idx, 0, val);
        }

        /// <summary>
        /// Merges staged values into storage by rebuilding it. Every existing cell is added to
        /// accumVals unless a value is already staged for it, storage is cleared, and the sorted
        /// dictionary is replayed through SortedInsertor. Nothing happens when nothing is staged.
        /// </summary>
        virtual public void CommitValues()
        {
            int curCell, endCol;

            if (accumVals != null)
            {
                // first, unpack and clear the sparse array
                endCol = 1;
                curCell = 0;

                int numCells = CountCells;
                for (; curCell < numCells; curCell++)
                {
                    // endCol is one past the current column, and the cell belongs to column endCol
                    // - 1 once curCell < colBegin[endCol]. With colBegin [0,0,2], cell 0 skips the
                    // empty column 0 and lands in column 1.
                    if (curCell >= colBegin[endCol])
                    {
                        int sizeCols = sizedim1;
                        for (; endCol <= sizeCols; )
                        {
                            endCol++;
                            if (curCell < colBegin[endCol])
                                break;
                        }
                    }

                    int curRow = rowIndx[curCell];

                    int curIndex = sizedim0 * (endCol - 1) + curRow; // compute linear index

                    // A staged value takes precedence over the stored one for the same cell.
                    if (!accumVals.ContainsKey(curIndex))
                        accumVals.Add(curIndex, val[curCell]);
                }

                rowIndx.Clear();
                val.Clear();
                System.Array.Clear(colBegin, 0, sizedim1 + 1);

                // Capacity for the combined cell count, rounded up to a multiple of 131072.
                rowIndx.Capacity = (((accumVals.Count) + (131071)) & ~(131071));
                val.Capacity = (((accumVals.Count) + (131071)) & ~(131071));

                int idx, col, row;

                SortedInsertor si = null;
                try
                {
                    si = new SortedInsertor(this);

                    // SortedDictionary enumerates keys in ascending order, and column-major keys
                    // ascend by column, then row, which is the order SortedInsertor.Insert needs.
                    foreach (int key in accumVals.Keys)
                    {
                        idx = key;
                        col = sizedim0;

                        // Here row receives the column number (key / sizedim0) and col the row
                        // (key % sizedim0): with 3 rows, key 7 gives column 2, row 1, and Insert
                        // takes the row first.
                        row = idx / col;
                        col = idx % col;

                        // Staged nulls are inserted as stored entries holding null.
                        si.Insert(col, row, accumVals[idx]);
                    }

                    // Clearing accumVals ends staging, so the next AccumulateValue starts a new
                    // dictionary.
                    accumVals = null; // this discards staggered values
                }
                finally
                {
                    if (si != null)
                        ((IDisposable)si).Dispose();
                }
            }
        }

		#endregion // SparseArray-Dependent Access

		#region TypeT-Generic Array Access

		/// <summary>
		/// Reads each listed entry with bounds checks and returns the values in entry order,
		/// wrapped by the ConcreteSparseMatrix list constructor; absent cells contribute null.
		/// </summary>
		virtual public IArray<object> GetEntries(IEnumerable<IArrayEntry> entries)
		{
			List<object> retVal = new List<object>();
			foreach (IArrayEntry entry in entries)
			{
                int row = entry.Row;
                int col = entry.Col;

				CheckRowIndex(row);
				CheckColIndex(col);
                retVal.Add(Get(entry.Row, entry.Col));
			}

			return new ConcreteSparseMatrix(retVal);
		}

        /// <summary>
        /// Writes the same value to each listed entry through Set, one insertion at a time. Bounds
        /// are checked per entry, so entries before a bad one are already written when it throws.
        /// </summary>
        virtual public void SetEntries(object value,  IEnumerable<IArrayEntry> entries)
        {
            foreach (IArrayEntry entry in entries)
            {
                int row = entry.Row;
                int col = entry.Col;

                CheckRowIndex(row);
                CheckColIndex(col);
                Set(entry.Row, entry.Col, value);
            }
        }

		/// <summary>
		/// Obtain an IEnumerable over the rows of the ndarray.
		/// </summary>
		virtual public IEnumerable<IArray<object>> Rows
		{
			// Each enumerated row is a new matrix built by GetSliceDeep, not a view.
			get
			{
				return new RowEnumerator(this);
			}
		}

		/// <summary>
		/// Obtain an IEnumerable over the cols of the ndarray.
		/// </summary>
		virtual public IEnumerable<IArray<object>> Cols
		{
			get
			{
				return new ColEnumerator(this);
			}
		}

        virtual public IEnumerable<ArrayEntry<object>> Elements
        {
            get
            {
                // Enumerates stored entries only, column by column, as (row, column, value)
                // triples.
                return new SparseArrayElementEnumerator(this);
            }
        }

        /// <summary>
        /// Stored entries of one column, in row order.
        /// </summary>
        virtual public IEnumerable<ArrayEntry<object>> ColumnElements(int colidx)
        {
            CheckColIndex(colidx);
            return new SparseArrayColumnEnumerator(colidx, this);
        }

        /// <summary>
        /// Stored entries of one row, in column order, found with one binary search per column.
        /// </summary>
        virtual public IEnumerable<ArrayEntry<object>> RowElements(int rowidx)
        {
            CheckRowIndex(rowidx);
            return new SparseArrayRowEnumerator(rowidx, this);
        }

		virtual public IEnumerable<IArray<object>> AlongDim(int dim)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Get an enumerator for the ndarray. The enumerator provides updating of ranks.
		/// </summary>
		public virtual IEnumerator<object> GetEnumerator()
		{
			// Enumerates every logical cell in column-major order, returning null for absent ones.
			return new SparseArrayEnumerator(this);
		}
        
        /// <summary>
		/// Get an enumerator for the ndarray. The enumerator provides updating of ranks.
		/// </summary>
		public virtual IEnumerator GetEnumeratorObj()
		{
			return new SparseArrayEnumerator(this);
		}

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorObj();
        }

        #region ICollection<object>

        /// <summary>
        /// Gets an object that can be used to synchronize access to the ndarray.
        /// </summary>
        virtual public Object SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Gets a boolean indicating whether access to the ndarray is synchronized (thread safe).
        /// </summary>
        virtual public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Copy the ndarray contents to an ndarray.
        /// </summary>
        /// <param name="arr">The destination array to receive the values.</param>
        /// <param name="startIndex">The linear offset within the destination to write values from the array.</param>
        void ICollection.CopyTo(System.Array arr, int startIndex)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        virtual public int Add(object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        /// <summary>
        /// Clear the array contents to default value (all zeros).
        /// </summary>
        virtual public void Clear()
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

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

        virtual public int IndexOf(object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        virtual public void Insert(int index, object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        virtual public void Remove(object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        virtual public void RemoveAt(int index)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        virtual public int Count
        {
            // Logical element count, rows times columns, not the number of stored entries.
            get { return size0 * size1; }
        }

        virtual public bool IsReadOnly
        {
            get { return false; }
        }

        virtual public bool IsFixedSize
        {
            get { return true; }
        }



        void ICollection<object>.Add(object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        void ICollection<object>.Clear()
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        virtual public bool Contains(object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        virtual public void CopyTo(object[] arr, int startIndex)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        int IList<object>.IndexOf(object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        void IList<object>.Insert(int index, object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        bool ICollection<object>.Remove(object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        void IList<object>.RemoveAt(int index)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }


        #endregion

        #region IArray<object>

        /// <summary>
        /// Entry-based access with row and column bounds checks; the setter follows Set's rules for
        /// null and new entries.
        /// </summary>
        virtual public object this[IArrayEntry entry]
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
        /// Access element(s) in the ndarray.
        /// </summary>
        /// <param name="indices"></param>
        /// <returns>A reference to a value or a ndarray reference.</returns>
        virtual public object this[IList<int> indices]
        {
            // A matrix with one row or one column takes exactly one index, and other shapes take
            // exactly two; any other count throws ArgumentException.
            get
            {
                if (sizedim0 == 1 || sizedim1 == 1)
                {
                    if (indices.Count != 1)
                        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);

                    return this[indices[0]];
                }
                else if (indices.Count == 2)
                    return this[indices[0], indices[1]];
                else
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
            }
            set
            {
                if (sizedim0 == 1 || sizedim1 == 1)
                {
                    if (indices.Count != 1)
                        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);

                    this[indices[0]] = value;
                }
                else if (indices.Count == 2)
                    this[indices[0], indices[1]] = value;
                else
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
            }
        }

        virtual public object this[int idx]
        {
            
            // Single-index access is allowed only for vectors: a one-row matrix maps idx to a
            // column, and any other vector to a row in column 0.
            get
            {
                
                if (sizedim0 == 1 || sizedim1 == 1)
                {
                    CheckIndex(idx);

                    if (sizedim0 == 1) // row vector
                        return Get(0, idx);
                    else
                        return Get(idx, 0);
                }
                else
                    throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            }
            set
            {
                if (sizedim0 == 1 || sizedim1 == 1)
                {
                    CheckIndex(idx);

                    if (sizedim0 == 1) // row vector
                        Set(0, idx, value);
                    else
                        Set(idx, 0, value);
                }
                else
                    throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            }
        }

        /// <summary>
        /// Access element in an ndarray.
        /// </summary>
        /// <returns>A reference to a value.</returns>
        virtual public object this[int idx0, int idx1]
        {
            // Checked two-index access that forwards to Get and Set.
            get
            {
                CheckRowIndex(idx0);
                CheckColIndex(idx1);

                return this.Get(idx0, idx1);
            }
            set
            {
                CheckRowIndex(idx0);
                CheckColIndex(idx1);
                this.Set(idx0, idx1, value);
            }
        }

		#region GetSlice 2.0.0.0 Ref6.1.1.1.1
		/// <summary>
		/// Turns slice objects into start/stop/step triples resolved against the matching
		/// dimension. Vectors take one slice and fix the other dimension to 0..0 with step 1.
		/// </summary>
		virtual public IArray<object> GetSliceDeep(IList<ISlice> slices)
		{
			if (sizedim0 == 1 || sizedim1 == 1)
			{
				if (slices.Count != 1)
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);

				ISlice slice = slices[0];
				if (sizedim0 == 1)
					return GetSliceDeep(0, 0, 1,
						slice.Start(size1),
						slice.Stop(size1),
						slice.Step());
				else
					// Col Vector
					return GetSliceDeep(slice.Start(size0),
						slice.Stop(size0),
						slice.Step(), 0, 0, 1);
			}
			else if (slices.Count == NumDim)
			{
				ISlice last = slices[1];
				ISlice first = slices[0];
					
				return GetSliceDeep(first.Start(size0),
					first.Stop(size0),
					first.Step(),
					last.Start(size1),
					last.Stop(size1),
					last.Step());
			}
			else
				throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
		}

		/// <summary>
		/// Get sub-array slice.
		/// </summary>
		/// <returns>An array reference slice.</returns>
		virtual public IArray<object> GetSliceDeep(int firstRow, int lastRow, int stepRow,
										   int firstCol, int lastCol, int stepCol)
		{
			// Copies a strided rectangular region into a new sparse matrix. Negative bounds count
			// from the end (-1 is the last row or column), Module1.CheckSliceBounds validates the
			// bounds, and each source column is scanned once with a pointer moving in the step's
			// direction.
			SortedInsertor si = null;
			
			int sz0 = sizedim0;
			int norm_firstRow, norm_lastRow, norm_firstCol, norm_lastCol;
			norm_firstRow = firstRow;

			if (firstRow < 0)
				norm_firstRow = sz0 + firstRow;

			norm_lastRow = lastRow;
			if (lastRow < 0)
				norm_lastRow = sz0 + lastRow;

			int sz1 = sizedim1;
			norm_firstCol = firstCol;
			if (firstCol < 0)
				norm_firstCol = sz1 + firstCol;

			norm_lastCol = lastCol;
			if (lastCol < 0)
				norm_lastCol = sz1 + lastCol;

            Module1.CheckSliceBounds(norm_firstRow, norm_lastRow, stepRow, sz0, norm_firstCol, norm_lastCol, stepCol, sz1);
			
			// Bounds are inclusive: rows 1..7 with step 3 give (7-1)/3+1 = 3 rows (1, 4, 7), and
			// 6..0 with step -2 give (0-6)/-2+1 = 4 rows (6, 4, 2, 0).
			int retSz0 = (norm_lastRow - norm_firstRow)/stepRow + 1;
			int retSz1 = (norm_lastCol - norm_firstCol)/stepCol + 1;

			ConcreteSparseMatrix retVal = new ConcreteSparseMatrix(retSz0, retSz1);
			try
			{
				si = new SortedInsertor(retVal);

				int start, count, idx1, copyCol = norm_firstCol;

				if (stepRow > 0)
				{
					for (int j = 0; j < retSz1; j++)
					{
						int[] cB = this.colBegin;

						// iterate over specified ranges
						start = cB[copyCol]; // get start point for column
						// Here count is the column's end position, not a length.
						count = cB[copyCol + 1]; // get end point for column

						if (start < count)
						{
							int curRow = norm_firstRow;

							for (idx1 = 0; idx1 < retSz0; idx1++)
							{
								// Target rows increase, so the pointer only moves forward past
								// smaller stored rows. A stored row equal to curRow is copied; a
								// larger one means the target cell is absent.
								while (start < count && rowIndx[start] < curRow)
									start++;

								// Once the column's entries run out, no later target row can be
								// found in it.
								if (start >= count)
									break;

								// Entries for which IsNull is true are left out of the slice.
								if (rowIndx[start] == curRow && !IsNull(this.val[start]))
									si.Insert(idx1, j, this.val[start]);

								curRow += stepRow;
							}
						}

						copyCol += stepCol;
					}
				}
				else
				{
					for (int j = 0; j < retSz1; j++)
					{
						int[] cB = this.colBegin;

						// iterate over specified ranges
						start = cB[copyCol]; // get start point for column
						count = cB[copyCol + 1]; // get end point for column
						// Negative row step: the pointer starts at the column's last entry and
						// moves backward past stored rows larger than the target.
						idx1 = count - 1;

						if (start < count)
						{// special case for decr. values
							int curRow = norm_firstRow;
							for (int idx0 = 0; idx0 < retSz0; idx0++)
							{
								while (idx1 >= start && rowIndx[idx1] > curRow)
									idx1--; // continue to next point

								if (idx1 < start)
									break;

								if (rowIndx[idx1] == curRow && !IsNull(this.val[idx1]))
									si.Insert(idx0, j, this.val[idx1]);

								curRow += stepRow;
							}
						}

						copyCol += stepCol;
					}
				}
	
				return retVal;
			} 
			finally
			{
				if (si != null)
					((IDisposable)si).Dispose();
			}
		}

		/// <summary>
		/// Unit-step rectangular slice with inclusive bounds.
		/// </summary>
		virtual public IArray<object> GetSliceDeep(int firstRow, int maxRow,
													  int firstCol, int maxCol)
		{
			return this.GetSliceDeep(firstRow, maxRow, 1, firstCol, maxCol, 1);
		}

		virtual public IArray<object> GetSliceDeep(int firstIndex, int lastIndex)
		{
			return GetSliceDeep(firstIndex, lastIndex, 1);
		}

		/// <summary>
		/// Vector slice: the strided positions are listed explicitly and passed to GetRowsSparse
		/// for a column vector or GetColsSparse for a row vector. Any other shape throws.
		/// </summary>
		virtual public IArray<object> GetSliceDeep(int firstIndex, int lastIndex, int step)
		{
			int sz0 = sizedim0;
			int sz1 = sizedim1;

			if (sz0 == 1 || sz1 == 1)
			{
				bool isColVector = sz1 == 1;

				long vecSz = isColVector ? sz0 : sz1;

				int norm_firstIndex, norm_lastIndex;
				norm_firstIndex = firstIndex;
				if (firstIndex < 0)
					norm_firstIndex = (int)vecSz + firstIndex;

				norm_lastIndex = lastIndex;
				if (lastIndex < 0)
					norm_lastIndex = (int)vecSz + lastIndex;

				Module1.CheckSliceBounds(norm_firstIndex, norm_lastIndex, step, vecSz);

				int retSz = (norm_lastIndex - norm_firstIndex)/step + 1;

				int i;
				List<int> indices = new List<int>(retSz);

				int start = norm_firstIndex;
				// Lists retSz positions starting at the normalized first index: first 2, step 3
				// and retSz 3 give [2, 5, 8].
				for (i = retSz; i > 0; i--)
				{
					indices.Add(start);
					start = start + step;
				}
                
				if (isColVector)
					return GetRowsSparse(indices);
				else
					return GetColsSparse(indices);
			}
			else
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}
		#endregion


		#region GetSlice Ref6.1.1.1.2
		/// <summary>
		/// Non-deep slices are not supported for sparse storage, and each GetSlice overload here
		/// throws.
		/// </summary>
		public virtual IArray<object> GetSlice(IList<ISlice> slices)
		{
			throw new System.NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}

		public virtual IArray<object> GetSlice(int firstRow, int lastRow, int stepRow,
			int firstCol, int lastCol, int stepCol)
		{
			throw new System.NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}

		public virtual IArray<object> GetSlice(int firstRow, int lastRow,
			int firstCol, int lastCol)
		{
			throw new System.NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}

		public virtual IArray<object> GetSlice(int firstIndex, int lastIndex, int step)
		{
			throw new System.NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}

		public virtual IArray<object> GetSlice(int firstIndex, int lastIndex)
		{
			throw new System.NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}
		#endregion


		#region SetSlice
		/// <summary>
		/// Set value(s) in sub-array slice.
		/// </summary>
		virtual public void SetSlice(object value, int firstRow, int lastRow, int stepRow,
									 int firstCol, int lastCol, int stepCol)
		{
			// Writes one value to every cell of a strided region. Cells are staged with
			// AccumulateValue and storage is rebuilt once by CommitValues. A null value is staged
			// and then stored as an entry holding null.
			int i, j, idx1, idx0, count;
            int norm_firstRow, norm_lastRow, norm_firstCol, norm_lastCol;
			norm_firstRow = firstRow;
			if (firstRow < 0)
				norm_firstRow = sizedim0 + firstRow;

			norm_lastRow = lastRow;
			if (lastRow < 0)
				norm_lastRow = sizedim0 + lastRow;

			norm_firstCol = firstCol;
			if (firstCol < 0)
				norm_firstCol = sizedim1 + firstCol;

			norm_lastCol = lastCol;
			if (lastCol < 0)
				norm_lastCol = sizedim1 + lastCol;

            Module1.CheckSliceBounds(norm_firstRow, norm_lastRow, stepRow, sizedim0, norm_firstCol, norm_lastCol, stepCol, sizedim1);

			// assumes correct bounds, optimize bounds check off of loop...
			count = (norm_lastRow - norm_firstRow) / stepRow + 1; // size of each column
			// Inclusive counts: count is the number of rows and idx0 the number of columns; rows
			// 0..4 with step 2 give 3.
			idx0 = (norm_lastCol - norm_firstCol) / stepCol + 1; // number columns

			// iterate over specified ranges
			for (i = norm_firstRow; count > 0; count--)
			{
				idx1 = norm_firstCol;
				for (j = idx0; j > 0; j--)
				{
					// Rows are the outer loop; staging order does not matter, because CommitValues
					// inserts in key order.
					AccumulateValue(i, idx1, value);
					idx1 += stepCol;
				}
				i += stepRow;
			}

			CommitValues();
		}

		/// <summary>
		/// Insert an array into a slice.
		/// </summary>
		virtual public void SetSlice(IArray<object> arr, int firstRow, int lastRow, int stepRow,
									 int firstCol, int lastCol, int stepCol)
		{
			// Copies arr into a strided region: arr[idx0, j] lands at row first + idx0*stepRow and
			// column first + j*stepCol, so arr is read over the region's own row and column
			// counts.
			int i, j, idx1, idx0, count, nCols;
            int norm_firstRow, norm_lastRow, norm_firstCol, norm_lastCol;
			norm_firstRow = firstRow;
			if (firstRow < 0)
				norm_firstRow = sizedim0 + firstRow;

			norm_lastRow = lastRow;
			if (lastRow < 0)
				norm_lastRow = sizedim0 + lastRow;

			norm_firstCol = firstCol;
			if (firstCol < 0)
				norm_firstCol = sizedim1 + firstCol;

			norm_lastCol = lastCol;
			if (lastCol < 0)
				norm_lastCol = sizedim1 + lastCol;

            Module1.CheckSliceBounds(norm_firstRow, norm_lastRow, stepRow, sizedim0, norm_firstCol, norm_lastCol, stepCol, sizedim1);

			// assumes correct bounds, optimize bounds check off of loop...
			count = (norm_lastRow - norm_firstRow) / stepRow + 1; // size of each column
			nCols = (norm_lastCol - norm_firstCol) / stepCol + 1; // number columns

			// iterate over specified ranges
			for (i = norm_firstRow, idx0 = 0; idx0 < count; idx0++)
			{
				for (idx1 = norm_firstCol, j = 0; j < nCols; j++)
				{
					object curVal = arr[idx0, j];
					AccumulateValue(i, idx1, curVal);
					idx1 += stepCol;
				}
				i += stepRow;
			}

			// Storage is rebuilt once, after every cell has been staged.
			CommitValues();
		}

		/// <summary>
		/// Set value(s) in sub-array slice.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="slices"></param>
		virtual public void SetSlice(object value, IList<ISlice> slices)
		{
			// Slice-object form of the value writer: vectors take one slice and matrices take two,
			// as in GetSliceDeep.
			if (sizedim0 == 1 || sizedim1 == 1)
			{
				if (slices.Count != 1)
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);

				ISlice slice = slices[0];
				if (sizedim0 == 1)
					SetSlice(value, 0, 0, 1,
						slice.Start(size1),
						slice.Stop(size1),
						slice.Step());
				else
					// Col Vector
					SetSlice(value, 
						slice.Start(size0),
						slice.Stop(size0),
						slice.Step(), 0, 0, 1);
			}
			else if (slices.Count == NumDim)
			{
				ISlice last = slices[1];
				ISlice first = slices[0];

					
				SetSlice(value,
					first.Start(size0),
					first.Stop(size0),
					first.Step(),
					last.Start(size1),
					last.Stop(size1),
					last.Step());
			}
			else
				throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
		}

		/// <summary>
		/// Insert an array into a slice.
		/// </summary>
		/// <param name="arr"></param>
		/// <param name="slices"></param>
		virtual public void SetSlice(IArray<object> arr, IList<ISlice> slices)
		{
			// Slice-object form of the array writer, with the same shape rules.
			if (sizedim0 == 1 || sizedim1 == 1)
			{
				if (slices.Count != 1)
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);

				ISlice slice = slices[0];
				if (sizedim0 == 1)
					SetSlice(arr, 0, 0, 1,
						slice.Start(size1),
						slice.Stop(size1),
						slice.Step());
				else
					// Col Vector
					SetSlice(arr,
						slice.Start(size0),
						slice.Stop(size0),
						slice.Step(), 0, 0, 1);
			}
			else if (slices.Count == NumDim)
			{
				ISlice last = slices[1];
				ISlice first = slices[0];

					
				SetSlice(arr,
					first.Start(size0),
					first.Stop(size0),
					first.Step(),
					last.Start(size1),
					last.Stop(size1),
					last.Step());
			}
			else
				throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
		}

		/// <summary>
		/// Set value(s) in sub-array slice.
		/// </summary>
		virtual public void SetSlice(object value, int firstRow, int lastRow, int firstCol, int lastCol)
		{
			// Unit-step forms forward to the strided writers.
			SetSlice(value, firstRow, lastRow, 1, firstCol, lastCol, 1);
		}

		/// <summary>
		/// Insert an array into a slice.
		/// </summary>
		/// <param name="arr"></param>
		/// <param name="firstRow"></param>
		/// <param name="lastRow"></param>
		/// <param name="firstCol"></param>
		/// <param name="lastCol"></param>
		virtual public void SetSlice(IArray<object> arr, int firstRow, int lastRow, int firstCol, int lastCol)
		{
			SetSlice(arr, firstRow, lastRow, 1, firstCol, lastCol, 1);
		}

		/// <summary>
		/// Vector-only strided write; any other shape throws.
		/// </summary>
		virtual public void SetSlice(object value, int firstIndex, int lastIndex, int step)
		{
			if (sizedim0 != 1 && sizedim1 != 1)
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);

			// A column vector slices rows within column 0, and a row vector slices columns within
			// row 0.
			if (sizedim1 == 1) // column vector
				SetSlice(value, firstIndex, lastIndex, step, 0, 0, 1);
			else
				SetSlice(value, 0, 0, 1, firstIndex, lastIndex, step);
		}

		virtual public void SetSlice(IArray<object> arr, int firstIndex, int lastIndex, int step)
		{
            if (sizedim0 != 1 && sizedim1 != 1)
				throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);

			if (sizedim1 == 1) // column vector
				SetSlice(arr, firstIndex, lastIndex, step, 0, 0, 1);
			else
				SetSlice(arr, 0, 0, 1, firstIndex, lastIndex, step);
		}

		virtual public void SetSlice(object value, int firstIndex, int lastIndex)
		{
			SetSlice(value, firstIndex, lastIndex, 1);
		}

		virtual public void SetSlice(IArray<object> arr, int firstIndex, int lastIndex)
		{
			SetSlice(arr, firstIndex, lastIndex, 1);
		}

		#endregion
		#endregion
		#endregion


		#region IArrayEnumerable<object>, IArrayAccessor<object>
        
		/// <summary>
		/// Writes this matrix's entries into arr as a vector keyed by column-major linear index.
		/// The traversal goes column by column with rows ascending, so the indices reach arr's
		/// vector Insert in ascending order, as that method needs.
		/// </summary>
		internal void Flatten(SparseMatrix arr)
		{
			CheckDim();
			int idx0, idx1;
			int[] cB;

			SortedInsertor si = null;

			try
			{
				si = new SortedInsertor(arr);

				for (int j = 0; j < sizedim1; j++)
				{
					cB = this.colBegin;
					idx1 = cB[j];

					if (idx1 < cB[j + 1])
					{
						do
						{
							int curRow = rowIndx[idx1];
							// With 3 rows, (row 2, column 1) goes to position 3*1+2 = 5.
							idx0 = sizedim0 * j + curRow;
							si.Insert(idx0, val[idx1]);
							idx1++;
                            cB = colBegin;
						} while (idx1 < colBegin[j + 1]);
					}
				}

			}
			finally
			{
				if (si != null)
					((IDisposable)si).Dispose();
			}
		}


		/// <summary>
		/// Returns the same result as Densify.
		/// </summary>
		virtual public IArray<object> ToDenseArray()
		{
			return this.Densify();
		}

		/// <summary>
		/// The dense array of the same shape (NewDenseArray), with the stored cells written in.
		/// </summary>
		virtual public IArray<object> Densify()
		{
			return ArrayHelpers.Densify(this.NewDenseArray(this.sizedim0, this.sizedim1), this.sizedim1, this.colBegin, this.rowIndx, this.val, false);
		}
		#endregion //ADDITIONS

		/// <summary>
		/// Shallow copy: the new matrix shares val, rowIndx and colBegin with this one. A write
		/// through either shows in both, and disposing either disposes the shared row-index buffer.
		/// Deepen on one of them separates the storage.
		/// </summary>
		virtual public IArray<object> CopyShallow()
		{
			ConcreteSparseMatrix retV = new ConcreteSparseMatrix();
			retV.sizedim0 = this.sizedim0;
			retV.sizedim1 = this.sizedim1;
			retV.val = this.val;
            retV.rowIndx = rowIndx;
			retV.colBegin = this.colBegin;
			return retV;
		}

		virtual public IArray<object> CopyDeep()
		{
			return new ConcreteSparseMatrix(this);
		}

		/// <summary>
		/// Replaces the three storage objects with new copies, so a matrix made by CopyShallow
		/// stops sharing them; the stored values themselves remain shared references.
		/// </summary>
		virtual public void Deepen()
		{
            List<object> newVal = new List<object>(val);
			
            IndexBuffer newRIndx = new IndexBuffer(rowIndx);
			
			int[] newCBgn = colBegin;
			int[] cBgn2 = new int[newCBgn.Length];
			newCBgn.CopyTo(cBgn2, 0);

			this.val = newVal;
			this.rowIndx = newRIndx;
			this.colBegin = cBgn2;
		}

        #region Transpose

        /// <summary>
        /// Transposes with a counting sort. The entry count of each source row becomes the length
        /// of the matching result column, and each entry is then placed at its new column's cursor
        /// while source columns are visited in order, which keeps rows sorted inside every result
        /// column.
        /// </summary>
        virtual public IArray<object> TransposeDeep()
        {
            // Result capacity is the entry count rounded up to a multiple of 131072.
            int newMaxIJ = ((CountCells) + (131071)) & ~(131071);

            ConcreteSparseMatrix retVal = new ConcreteSparseMatrix(sizedim1, sizedim0, newMaxIJ);

            int[] tmpBeg = new int[sizedim0];
            int count = CountCells;
            int idx;
            int outIdx = 0;

            // create lengths
            for (idx = 0; idx < count; idx++)
            {
                // Placeholders give both result buffers their final length so entries can be
                // written by position; every boxed 0 is overwritten below.
                retVal.rowIndx.Add(0);
                retVal.val.Add(0);
                tmpBeg[rowIndx[idx]] = tmpBeg[rowIndx[idx]] + 1;
            }

            // Prefix sum: source row counts [1,0,2] give result colBegin [0,1,1] with closing slot
            // 3, and tmpBeg becomes each result column's write cursor.
            for (idx = 0; idx < sizedim0; idx++)
            {
                retVal.colBegin[idx] = outIdx;
                outIdx += tmpBeg[idx];
                tmpBeg[idx] = retVal.colBegin[idx];
            }

            retVal.colBegin[sizedim0] = outIdx; // set last index

            int curCol;
            int outIdx2;

            int timesToRun = sizedim1;
            for (outIdx = 0; outIdx < timesToRun; outIdx++)
            {
                int[] arrayBranch = colBegin;
                int currentIdx = arrayBranch[outIdx];
                if (currentIdx < arrayBranch[outIdx + 1]) // branch to simplify loop
                {
                    do
                    {
                        // Source row r becomes result column r; its cursor gives the slot, and the
                        // source column number becomes the result's row.
                        curCol = tmpBeg[rowIndx[currentIdx]];
                        tmpBeg[rowIndx[currentIdx]] = curCol + 1;
                        outIdx2 = curCol;  // sets row and column
                        retVal.rowIndx[outIdx2] = outIdx;
                        retVal.val[outIdx2] = this.val[currentIdx];

                        currentIdx++;
                        arrayBranch = colBegin;
                    } while (currentIdx < arrayBranch[outIdx+1]);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Each access builds a new transposed matrix.
        /// </summary>
        public virtual IArray<object> T
        {
            get { return this.TransposeDeep(); }
        }

        /// <summary>
        /// Only the deep transpose is supported.
        /// </summary>
        public virtual IArray<object> Transpose()
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        /// <summary>
        /// Main diagonal, of length min(rows, columns), as a column vector; an empty shape gives a
        /// 0-by-0 matrix.
        /// </summary>
        virtual public IArray<object> Diagonal
        {
            get
            {
                SortedInsertor si = null;
                if (sizedim0 == 0 || sizedim1 == 0)
                    return new ConcreteSparseMatrix(0, 0);
                else
                {
                    CheckDim();

                    int i;
                    int colSZ = sizedim0 < sizedim1 ? sizedim0 : sizedim1;
                    
                    ConcreteSparseMatrix diag = new ConcreteSparseMatrix(colSZ, 1);

                    try 
                    {
                        si = new SortedInsertor(diag);

                        for (i = 0; i < colSZ; i++)
						{
							// Get returns null for absent diagonal cells and Insert appends
							// whatever it receives, so those cells become stored entries holding
							// null.
							si.Insert(i, 0, Get(i, i));
                        }
                        
                        return diag;
                    }
                    finally
                    {
                        if (si != null)
                            ((IDisposable)si).Dispose();
                    }
                }
            }
            set
            {
                // Writes value[i] to cell (i, i) with the same rules as Set: overwrite an existing
                // entry, skip a null for an absent cell, and otherwise insert and shift the later
                // column starts.
                CheckDim();

                int i, idx2, idx3, idx4;
                int[] tmpBranch;

                object insertVal;

                int sZ = sizedim0 < sizedim1 ? sizedim0 : sizedim1;

                // value must be a vector (one row or one column) with exactly min(rows, columns)
                // elements.
                if (value.size0 != 1 && value.size1 != 1 || value.Length != sZ)
                    throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);
                
                for (i = 0; i < sZ; i++)
                {
                    insertVal = value[i];

                    tmpBranch = colBegin;
					int val = tmpBranch[i];
					idx2 = tmpBranch[i + 1] - val;
					idx3 = rowIndx.BinarySearch(val, idx2, i, null);

                    if (idx3 >= 0) // insert command moves data
                        this.val[idx3] = insertVal; // data found
                    else if (insertVal != null)
                    {// need to expand array
                        idx4 = ~idx3;
                        this.val.Insert(idx4, insertVal);
                        rowIndx.Insert(idx4, i);

                        // update colBegin idx
                        idx2 = i + 1;
                        if (idx2 <= sizedim1)
                        {
                            do
                            {
                                tmpBranch = colBegin;
                                tmpBranch[idx2] = tmpBranch[idx2] + 1;
                                idx2 = idx2 + 1;
                            } while (idx2 <= sizedim1);
                        }
                    }
                }
            }
        }

        #endregion

        #region ToSystemArray

        /// <summary>
        /// Dense object[,] in which absent cells stay null.
        /// </summary>
        virtual public object[,] ToSystemArray()
        {
            CheckDim();

            int i, j;
            int[] cB;
            object[,] retVal = new object[sizedim0, sizedim1];

            for (j = 0; j < sizedim1; j++)
            {
                cB = colBegin;
                i = cB[j];

                if (i < cB[j + 1])
                {
                    do
                    {
                        int curRow = rowIndx[i];
                        retVal[curRow, j] = val[i];
                        i++;
                        cB = colBegin;
                    } while (i < colBegin[j + 1]);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Flat object[] in column-major order: cell (i, j) lands at sizedim0 * j + i, and absent
        /// cells stay null.
        /// </summary>
        virtual public object[] ToFlatSystemArray()
        {
            CheckDim();

            int i, j;
            int[] cB;
            object[] retVal;

            int tmpSz1 = sizedim1;
            retVal = new object[sizedim0 * tmpSz1];

            for (j = 0; j < sizedim1; j++)
            {
                int dim0j = sizedim0 * j;

                cB = colBegin;
                i = cB[j];

                if (i < cB[j + 1])
                {
                    do
                    {
                        int curRow = rowIndx[i] + dim0j;
                        retVal[curRow] = val[i];
                        i++;
                        cB = colBegin;
                    } while (i < colBegin[j + 1]);
                }
            }

            return retVal;
        }
        #endregion // ToSystemArray

        #region	ArrayLib3	
        /// <summary>
        /// Convert an array into a column vector.
        /// </summary>
        /// <returns></returns>
        virtual public IArray<object> ToVector()
        {
            // Column vector of length rows*columns, filled by Flatten in column-major order.
            ConcreteSparseMatrix resRet = new ConcreteSparseMatrix(sizedim1 * sizedim0, 1);
            this.Flatten(resRet);
            return resRet;
        }
        #endregion // ArrayLib3

		#region ENUMERATOR UTILITIES
		
		//Allows itteration across all items (rows, columns sheets etc...)
		protected class SparseArrayColumnEnumerator : IEnumerator<ArrayEntry<object>>, IEnumerable<ArrayEntry<object>>
		{
			/// <summary>
			/// Walks the stored entries of one column by position. It is its own enumerable, so
			/// GetEnumerator returns this same instance, and a second pass continues from where the
			/// first stopped unless Reset is called.
			/// </summary>
			private SparseMatrix sparseArray;
			private int col;
			private int indx;

			private ArrayEntry<object> GetCurrent()
			{
				ArrayEntry<object> retVal = new ArrayEntry<object>(sparseArray.rowIndx[indx], col, sparseArray.val[indx]);
				return retVal;
			}

            public SparseArrayColumnEnumerator(int colIndex, SparseMatrix sa)
            {
				sparseArray = sa;
                col = colIndex;
                // Starts one before the column's first entry, so the first MoveNext lands on it.
                indx = sa.colBegin[colIndex] - 1;
            }

            object System.Collections.IEnumerator.Current
            {
                get { return GetCurrent(); }
            }

            public virtual ArrayEntry<object> Current
            {
                get { return GetCurrent(); }
            }

            /// <summary>
            /// Reset enumerator
            /// </summary>
            public virtual void Reset()
            {
                indx = sparseArray.colBegin[col] - 1;
            }

            /// <summary>
            /// Move to next entry in enumeration.
            /// </summary>
            /// <returns>Returns true if there is another entry in the enumeration.</returns>
            public virtual bool MoveNext()
            {
                // Returns true while the position is before the next column's start.
                int indxToSet = indx + 1;
                indx = indxToSet;
                return indxToSet < sparseArray.colBegin[col + 1];
            }

            public virtual System.Collections.IEnumerator GetEnumeratorObj()
            {
                return this;
            }

			IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
                return this.GetEnumeratorObj();
			}

            public virtual IEnumerator<ArrayEntry<object>> GetEnumerator()
            {
                return this;
            }

            protected virtual void Dispose(bool disposing)
            {
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
		}

		protected class SparseArrayRowEnumerator : IEnumerator<ArrayEntry<object>>, IEnumerable<ArrayEntry<object>>
		{
			/// <summary>
			/// Row enumerator: col is the last column visited and indx the entry position found
			/// there; it returns itself from GetEnumerator.
			/// </summary>
			private SparseMatrix sparseArray;
			private int row;
			private int col;
			private int indx;

			public SparseArrayRowEnumerator(int rowIndex, SparseMatrix sa)
			{
				sparseArray = sa;
				col = -1;
				row = rowIndex;
			}

			object System.Collections.IEnumerator.Current
			{
				get { return this.Current; }
			}

			public virtual ArrayEntry<object> Current
			{
				get 
				{
					ArrayEntry<object> retVal = new ArrayEntry<object>(row, col, sparseArray.val[indx]);
					 return retVal;
				}
			}

			public virtual void Reset()
			{
				col = -1;
			}

			/// <summary>
			/// Advances to the next column that holds the row, binary-searching each column in
			/// turn, and returns false once the columns run out. Current is valid only after
			/// MoveNext has returned true.
			/// </summary>
			public virtual bool MoveNext()
			{
				indx = -1;
				int colIndex = col;

                int tmpIdx;
                while (true)
                {
                    colIndex++;
                    col = colIndex;
                    if (colIndex >= sparseArray.size1)
                        return false;

					int[] colBranch;
                    SparseMatrix sparseArr = sparseArray;
                    colBranch = sparseArr.colBegin;
                    int start = colBranch[colIndex];
                    tmpIdx = sparseArr.rowIndx.BinarySearch(start, colBranch[colIndex + 1] - start, row, null);
                    indx = tmpIdx;

                    if (indx >= 0)
                        return true;
                }
            }

            public virtual System.Collections.IEnumerator GetEnumeratorObject() 
            {
				return this;
            }

			IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return this.GetEnumeratorObject();
			}

			public virtual IEnumerator<ArrayEntry<object>> GetEnumerator()
			{
				return this;
			}

			protected virtual void Dispose(bool disposing)
			{
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}


		/// <summary>
		/// Element enumerator for array.
		/// </summary>
		protected class SparseArrayEnumerator : IEnumerator<object>
		{
			/// <summary>
			/// Visits every logical cell in column-major order and reads each one with Get, so
			/// absent cells come back as null.
			/// </summary>
			private int iCurRow;
			private int iCurCol;
			private SparseMatrix curArray;

			private object GetCurrent()
			{
                return curArray.Get(iCurRow, iCurCol);
			}

			public SparseArrayEnumerator(SparseMatrix arr)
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

			/// <summary>
			/// The first call starts at (0, 0); later calls step down the rows and wrap to the next
			/// column after the last row. A 2-by-2 matrix yields (0,0), (1,0), (0,1), (1,1).
			/// </summary>
			public virtual bool MoveNext()
			{
				if (iCurRow == -1 && iCurCol == -1)
				{
					iCurRow = 0;
					iCurCol = 0;
				}
				else
				{
					int curRow = iCurRow;
					if (curRow == curArray.size0 - 1)
					{ // last row
						iCurCol++;
						iCurRow = 0;
					}
					else
						iCurRow = curRow + 1;
				}

                // Enumeration ends once the column index passes the last column.
                return iCurCol < curArray.size1;
			}

			public virtual object Current
			{
				get
				{
					return curArray.Get(iCurRow, iCurCol);
				}
			}

			object System.Collections.IEnumerator.Current
			{
				get
				{
					return curArray.Get(iCurRow, iCurCol);
				}
			}

			protected virtual void Dispose(bool disposing)
			{
			}

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

		/// <summary>
		/// Row enumerator for ndarray.
		/// </summary>
		protected class RowEnumerator : IEnumerator<IArray<object>>, IEnumerable<IArray<object>>
		{
			/// <summary>
			/// Yields each row as a 1-by-size1 deep slice. maxCol is fixed at construction, so a
			/// later change in width is not seen.
			/// </summary>
			private int iCurRow;
			private int maxCol;
			private IArray<object> curArray;

			private IArray<object> GetCurrent()
			{
                int curRow = iCurRow;

                // GetSliceDeep(row, row, 0, maxCol) takes inclusive bounds, so this covers the
                // whole row.
                return curArray.GetSliceDeep(curRow, curRow, 0, maxCol);
			}

			public RowEnumerator(IArray<object> arr)
			{
                // get max col
                maxCol = arr.size1 - 1;
                
                curArray = arr;
                
                iCurRow = -1;
			}

            /// <summary>
            /// Reset enumerator
            /// </summary>
            public virtual void Reset()
            {
                iCurRow = -1;
            }

            /// <summary>
            /// Move to next entry in enumeration.
            /// </summary>
            /// <returns>Returns true if there is another entry in the enumeration.</returns>
            public virtual bool MoveNext()
            {
                iCurRow++;
                return iCurRow < curArray.size0;
            }

			object System.Collections.IEnumerator.Current
			{
				get
				{
                    int curRow = iCurRow;

                    return curArray.GetSliceDeep(curRow, curRow, 0, maxCol);
				}
			}

			public virtual IArray<object> Current
			{
				get
				{
                    int curRow = iCurRow;

                    return curArray.GetSliceDeep(curRow, curRow, 0, maxCol);
				}
			}

            public virtual System.Collections.IEnumerator GetEnumeratorObj()
            {
                return this;
            }

			IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
                return this.GetEnumeratorObj();
			}

            public virtual IEnumerator<IArray<object>> GetEnumerator()
            {
                return this;
            }

			protected virtual void Dispose(bool disposing)
			{
			}

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
		}

		/// <summary>
		/// Col enumerator for array.
		/// </summary>
		protected class ColEnumerator : IEnumerator<IArray<object>>, IEnumerable<IArray<object>>
		{
			/// <summary>
			/// Yields each column as a size0-by-1 deep slice, with maxRow fixed at construction.
			/// </summary>
			private int maxRow;
			private int iCurCol;
			private IArray<object> curArray;

			private IArray<object> GetCurrent()
			{
                int curCol = iCurCol;
                return curArray.GetSliceDeep(0, maxRow, curCol, curCol);
			}

			public ColEnumerator(IArray<object> arr)
			{
                curArray = arr;
				maxRow = arr.size0 - 1;
				iCurCol = -1;
			}

            /// <summary>
            /// Reset enumerator
            /// </summary>
            public virtual void Reset()
            {
                iCurCol = -1;
            }

            /// <summary>
            /// Move to next entry in enumeration.
            /// </summary>
            /// <returns>Returns true if there is another entry in the enumeration.</returns>
            public virtual bool MoveNext()
            {
                iCurCol++;
                return iCurCol < curArray.size1;
            }

			object System.Collections.IEnumerator.Current
			{
				get
				{
                    int curCol = iCurCol;
                    return curArray.GetSliceDeep(0, maxRow, curCol, curCol);
				}
			}

			public virtual IArray<object> Current
			{
				get
				{
                    int curCol = iCurCol;
                    return curArray.GetSliceDeep(0, maxRow, curCol, curCol);
				}
			}

            public virtual System.Collections.IEnumerator GetEnumeratorObj()
            {
                return this;
            }

			IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
                return this.GetEnumeratorObj();
			}

            public virtual IEnumerator<IArray<object>> GetEnumerator()
            {
                return this;
            }

			protected virtual void Dispose(bool disposing)
			{
			}

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
		}

        /// <summary>
        /// Walks all stored entries in storage order and tracks which column the current position
        /// falls in.
        /// </summary>
        protected class SparseArrayElementEnumerator : IEnumerator<ArrayEntry<object>>, IEnumerable<ArrayEntry<object>>
        {
            private SparseMatrix sparseArray;
            private int col;
            private int indx;

            private ArrayEntry<object> GetCurrent()
            {
                ArrayEntry<object> retVal = new ArrayEntry<object>(sparseArray.rowIndx[indx], col, sparseArray.val[indx]);
                return retVal;
            }

            public SparseArrayElementEnumerator(SparseMatrix sa)
            {
                sparseArray = sa;
                indx = -1;
                col = 0;
            }

            object System.Collections.IEnumerator.Current
            {
                get { return GetCurrent(); }
            }

            public virtual ArrayEntry<object> Current
            {
                get { return GetCurrent(); }
            }

            /// <summary>
            /// Reset enumerator
            /// </summary>
            public virtual void Reset()
            {
                indx = -1;
                col = 0;
            }

            /// <summary>
            /// Move to next entry in enumeration.
            /// </summary>
            /// <returns>Returns true if there is another entry in the enumeration.</returns>
            public virtual bool MoveNext()
            {
                indx = indx + 1;

				int indxTmp = indx;
				if (indxTmp >= sparseArray.CountCells)
					return false;

                int colTmp = col;
                // When the position reaches the next column's start, col advances past every
                // column whose range ends at or before it, which skips empty columns: with
                // colBegin [0,2,2,3], position 2 moves col from 0 to 2.
                if (sparseArray.colBegin[colTmp+1] <= indxTmp)
                {
                    int tmpCol = colTmp;
                    do
                        col = ++tmpCol;
                    while (sparseArray.colBegin[col+1] <= indx);
                        
                }
                
                // Ends after the last stored entry, or when col passes the last column.
                return col < sparseArray.size1;
            }

            public virtual System.Collections.IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumeratorObj();
            }

            public virtual IEnumerator<ArrayEntry<object>> GetEnumerator()
            {
                return this;
            }

            protected virtual void Dispose(bool disposing)
            {
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
            
		#endregion // ENUMERATOR UTILITIES

        /// <summary>
        /// Appends entries to a matrix whose storage is being built from scratch in column-major
        /// order, keeping colBegin in step. Entries must arrive sorted: Insert trusts the caller,
        /// while TestAndInsert checks. Dispose must run at the end, because it writes the column
        /// starts after the last column touched.
        /// </summary>
        protected class SortedInsertor : IDisposable
        {
            private int curCol;
            private int curRow;
            private SparseMatrix curArray;

            public SortedInsertor(SparseMatrix arr)
            {
                curArray = arr;
                curCol = 0;
                curRow = 0;
                // colBegin[0] is 0 in every layout.
                arr.colBegin[0] = 0;
            }

            /// <summary>
            /// Every slot from the current column + 1 to the end is set to the final count; this
            /// closes the last used column's range and leaves all later columns empty.
            /// </summary>
            private void FinalizeCols()
            {
                int count = curArray.CountCells;
                int i = curCol + 1;
                if (i <= curArray.size1)
                {
                    do
                    {
                        curArray.colBegin[i] = count;
                        i++;
                    } while (i <= curArray.size1);
                }
            }

            /// <summary>
            /// Vector append: only rowIndx and val grow. colBegin is left to FinalizeCols, which,
            /// with curCol still 0, sets every start from column 1 onward to the count.
            /// </summary>
            public void Insert(int i, object v) // vector only
            {
                curArray.val.Add(v);
                curArray.rowIndx.Add(i);
            }
            
            public void Insert(int i, int j, object v)
            {
                // Moving to a later column closes the current one and any skipped ones at the
                // current count: with curCol 0 and 3 entries stored, an entry in column 3 sets
                // colBegin[1..3] = 3, which leaves columns 1 and 2 empty.
                if (j > curCol)
                {
                    int count = curArray.CountCells;
                    int i1 = curCol + 1;
                    if (i1 <= j)
                    {
                        do
                        {
                            curArray.colBegin[i1] = count;
                            i1++;
                        } while (i1 <= j);
                    }

                    curCol = j;
                }
                
                curArray.val.Add(v);
                curArray.rowIndx.Add(i);
            }

            /// <summary>
            /// Vector append with an order check: an equal row is accepted, and a row smaller than
            /// the last one throws ArgumentException.
            /// </summary>
            public void TestAndInsert(int i, object v) // vector only
            {
                int curIRow = curRow;
                if (i > curIRow)
                    curRow = i;
                else if (i < curIRow)
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);

                curArray.val.Add(v);
                curArray.rowIndx.Add(i);
            }

            /// <summary>
            /// Checked append: a column smaller than the current one throws, and within a column a
            /// row smaller than the last one throws. Equal rows are accepted, so callers must
            /// handle repeats themselves.
            /// </summary>
            public void TestAndInsert(int i, int j, object v)
            {
                if (j > curCol)
                {
                    int count = curArray.CountCells;
                    int i1 = curCol + 1;
                    if (i1 <= j)
                    {
                        do
                        {
                            curArray.colBegin[i1] = count;
                            i1++;
                        } while (i1 <= j);
                    }

                    curCol = j;
                    // A new column resets the row check, because rows start over from any value in
                    // a new column.
                    curRow = 0;
                }
                else if (j < curCol)
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
                

                int curIRow = curRow;
                if (i > curIRow)
                    curRow = i;
                else if (i < curIRow)
                throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);

                curArray.val.Add(v);
                curArray.rowIndx.Add(i);
            }

            /// <summary>
            /// Only an explicit Dispose runs FinalizeCols; without it colBegin stays incomplete.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                    FinalizeCols();
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        #endregion // Public Methods
    }
}
