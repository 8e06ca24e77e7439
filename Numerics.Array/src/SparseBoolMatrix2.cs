using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Collections.Generic;

namespace Numerics.Array
{
    /// <summary>
    /// Sparse BOOL Array Class
    /// </summary>
    [Serializable]
    public abstract class SparseBoolMatrix2 : SparseBoolArray, IArray<bool>, ISparseArray<bool>, IArrayEnumerable<bool>, IArrayAccessor<bool>, IMelvaraInternalsComparer<bool>
    {
        internal IndexBuffer colIndx;
        internal int[] rowBegin;

        /// <summary>
        /// Create a new Sparse BOOL Matrix from a list of indices and values.
        /// </summary>
        /// <param name="index0List">Row indices of non-zero elements.</param>
        /// <param name="index1List">Column indices of non-zero elements.</param>
        /// <param name="valList">Values of non-zero elements.</param>
        /// <param name="listIsSorted">Whether the list is sorted in row-minor column-major order.  If not, the lists will be sorted.</param>
        public SparseBoolMatrix2(System.Collections.IList index0List, System.Collections.IList index1List, System.Collections.IList valList, bool listIsSorted) : base(index0List, index1List, valList, SparseStorageFormat.CompressedRow)
        {
            bool initialized = false;
            try
            {
                // Storage capacity is rounded up to a multiple of 131072 (0x20000). For example, a
                // count of 5 becomes 131072, and 131073 becomes 262144. A count of 0 gives 0.
                this.colIndx = new IndexBuffer(((ulong) (((long) index0List.Count) + 0x1ffffL)) & 0xfffffffffffe0000L);
                // rowBegin has one more slot than there are rows. rowBegin[r] up to rowBegin[r+1]
                // is row r's range in colIndx and val, and the last slot holds the total cell
                // count.
                this.rowBegin = new int[(this.sizedim0 + 1)];
                if (listIsSorted)
                {
                    // The last argument is always true for bool, so repeated (row, column) pairs
                    // are merged by logical OR, not overwritten.
                    this.InitFromSortedList(index0List, index1List, valList, typeof(bool) != typeof(object));
                    initialized = true;
                }
                else
                {
                    this.InitFromUnsortedList(index0List, index1List, valList, typeof(bool) != typeof(object));
                    initialized = true;
                }
            }
            finally
            {
                // If sizing or filling throws, the base resources are released before the
                // exception leaves the constructor, since the caller never gets an object to
                // dispose.
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Create a new Sparse BOOL Matrix from a list of indices and values.
        /// </summary>
        /// <param name="nRows">Number of rows in the matrix.</param>
        /// <param name="nCols">Number of columns in the matrix.</param>
        /// <param name="index0List">Row indices of non-zero elements.</param>
        /// <param name="index1List">Column indices of non-zero elements.</param>
        /// <param name="valList">Values of non-zero elements.</param>
        /// <param name="listIsSorted">Whether the list is sorted in row-minor column-major order.  If not, the lists will be sorted.</param>
        public SparseBoolMatrix2(int nRows, int nCols, System.Collections.IList index0List, System.Collections.IList index1List, System.Collections.IList valList, bool listIsSorted) : base(nRows, nCols, ((index0List.Count + 0x1ffff) & -131072), SparseStorageFormat.CompressedRow)
        {
            bool initialized = false;
            try
            {
                this.colIndx = new IndexBuffer(((ulong) (((long) index0List.Count) + 0x1ffffL)) & 0xfffffffffffe0000L);
                this.rowBegin = new int[(this.sizedim0 + 1)];
                if (listIsSorted)
                {
                    this.InitFromSortedList(index0List, index1List, valList, typeof(bool) != typeof(object));
                    initialized = true;
                }
                else
                {
                    this.InitFromUnsortedList(index0List, index1List, valList, typeof(bool) != typeof(object));
                    initialized = true;
                }
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Create a new Sparse BOOL Matrix from a list of indices and values.
        /// </summary>
        /// <param name="index0List">(0-based) Row indices of non-zero coefficients.</param>
        /// <param name="valList">Values of non-zero coefficients.</param>
        /// <param name="listIsSorted">Whether the list is sorted in ascending order by increasing row index.  If not, the lists will be sorted.</param>
        public SparseBoolMatrix2(System.Collections.IList index0List, System.Collections.IList valList, bool listIsSorted) : base(index0List, valList, SparseStorageFormat.CompressedRow)
        {
            bool initialized = false;
            try
            {
                this.colIndx = new IndexBuffer(((ulong) (((long) index0List.Count) + 0x1ffffL)) & 0xfffffffffffe0000L);
                this.rowBegin = new int[(this.sizedim0 + 1)];
                if (listIsSorted)
                {
                    this.InitFromSortedList(index0List, valList, typeof(bool) != typeof(object));
                    initialized = true;
                }
                else
                {
                    this.InitFromUnsortedList(index0List, valList, typeof(bool) != typeof(object));
                    initialized = true;
                }
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Create a new Sparse BOOL Vector from a list of indices and values.
        /// </summary>
        /// <param name="size">Size of vector.</param>
        /// <param name="index0List">(0-based) Indices of non-zero coefficients.</param>
        /// <param name="valList">Values of non-zero coefficients.</param>
        /// <param name="listIsSorted">Whether the list is sorted in ascending numerical order.  If not, the lists will be sorted.</param>
        public SparseBoolMatrix2(int size, System.Collections.IList index0List, System.Collections.IList valList, bool listIsSorted) : base(1, size, ((index0List.Count + 0x1ffff) & -131072), SparseStorageFormat.CompressedRow)
        {
            bool initialized = false;
            try
            {
                this.colIndx = new IndexBuffer(((ulong) (((long) index0List.Count) + 0x1ffffL)) & 0xfffffffffffe0000L);
                this.rowBegin = new int[(this.sizedim0 + 1)];
                if (listIsSorted)
                {
                    this.InitFromSortedList(index0List, valList, typeof(bool) != typeof(object));
                    initialized = true;
                }
                else
                {
                    this.InitFromUnsortedList(index0List, valList, typeof(bool) != typeof(object));
                    initialized = true;
                }
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Create a new Sparse BOOL Matrix from an input Dense array
        /// </summary>
        /// <param name="da">Dense array to take data from.</param>
        public SparseBoolMatrix2(IArray<bool> da) : base(da, SparseStorageFormat.CompressedRow)
        {
            bool initialized = false;
            try
            {
                int nCells;
                // The buffer is sized for every cell holding a value. For example, a 3x4 dense
                // input reserves room for 12 cells before rounding up to 131072.
                if (da.NumDim > 1)
                {
                    nCells = da.size0 * da.size1;
                }
                else
                {
                    nCells = da.Length;
                }
                this.colIndx = new IndexBuffer(((ulong) (((long) nCells) + 0x1ffffL)) & 0xfffffffffffe0000L);
                this.rowBegin = new int[(this.sizedim0 + 1)];
                this.InitFromDenseMatrix(da);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Create a new Sparse BOOL Matrix with capacity for a number of non-zero entries.
        /// </summary>
        /// <param name="nRows">Number of rows in the matrix.</param>
        /// <param name="nCols">Number of columns in the matrix.</param>
        /// <param name="capacity">Size of internal storage.</param>
        public SparseBoolMatrix2(int nRows, int nCols, int capacity) : base(nRows, nCols, capacity, SparseStorageFormat.CompressedRow)
        {
            bool initialized = false;
            try
            {
                // This capacity is used exactly as given, with no rounding, unlike the list-based
                // constructors.
                this.colIndx = new IndexBuffer((ulong) capacity);
                this.rowBegin = new int[(this.sizedim0 + 1)];
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Create a new Sparse BOOL Vector with capacity for a number of non-zero entries.
        /// </summary>
        /// <param name="size">Size of vector.</param>
        /// <param name="capacity">Size of internal storage.</param>
        public SparseBoolMatrix2(int size, int capacity) : base(1, size, capacity, SparseStorageFormat.CompressedRow)
        {
            bool initialized = false;
            try
            {
                this.colIndx = new IndexBuffer((ulong) capacity);
                this.rowBegin = new int[(this.sizedim0 + 1)];
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Frees resources owned by this class.  Base class must also be called.
        /// </summary>
        void ClearThis()
        {
            IDisposable d = this.colIndx;
            if (d != null)
                d.Dispose();
            this.rowBegin = null;
        }

        /// <summary>
        /// Frees externally-owned resources. native PM pointers, etc.  
        /// </summary>
        void ClearNative() { }

        /// <summary>
        /// Creates a new dense array
        /// </summary>
        protected virtual IArray<bool> NewDenseArray(int size0, int size1)
        {
            return new DenseBoolMatrix(size0, size1);
        }


        void InitFromDenseMatrix(IArray<bool> da)
        {
            // The dense source must match this array's shape exactly. Otherwise nothing is
            // inserted and ArgumentException is thrown.
            if (!SameSize(da))
            {
                throw new ArgumentException(ArrayExceptStrings.invalidSize);
            }

            using (SparseBoolMatrix2.SortedInsertor d = new SparseBoolMatrix2.SortedInsertor(this))
            {
                if (da.NumDim > 1)
                {
                    for (int i = 0; i < da.size0; i++)
                    {
                        for (int j = 0; j < da.size1; j++)
                        {
                            bool v = da[i, j];
                            // Only true cells are stored. A false cell is the implicit default and
                            // takes no storage.
                            if ((byte)(v ? 1 : 0) != 0)
                            {
                                d.Insert(i, j, v);
                            }
                        }
                    }
                }
                else
                {
                    // For a 1-D source, each element i goes to (row i, column 0), which lays it
                    // out as a column.
                    for (int i = 0; i < da.size0; i++)
                    {
                        bool v = da[i];
                        if ((byte)(v ? 1 : 0) != 0)
                        {
                            d.Insert(i, 0, v);
                        }
                    }
                }
            }
        }

        void InitFromSortedList(System.Collections.IList index0List, System.Collections.IList index1List, System.Collections.IList valList, bool sumDuplicates)
        {
            int i, j, k, m;
            // All three lists must have the same length, or ArgumentException is thrown before
            // anything is inserted.
            if ((m = index0List.Count) != (j = index1List.Count) || m != (i = valList.Count))
            {
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
            }

            using (SparseBoolMatrix2.SortedInsertor a = new SparseBoolMatrix2.SortedInsertor(this))
            {
                // The -1 starting values cannot equal any valid index, so the first entry is never
                // treated as a repeat.
                k = -1; j = -1;
                if (sumDuplicates)
                {
                    for (i = 0; i < m; i++)
                    {
                        bool n = (bool)valList[i];
                        // Only a repeat of the previous pair is merged into the last stored value.
                        // For example, (0,1,false),(0,1,true) stores one cell holding true. A
                        // repeat further back goes through TestAndInsert unchanged.
                        if (k == (int)index0List[i] && j == (int)index1List[i])
                        {
                            bool v = BoolOps.ConvertVal(val[val.Count - 1]);
                            val[val.Count - 1] = (byte)(v || n ? 1 : 0) != 0;
                        }
                        else
                        {
                            k = (int)(index0List[i]);
                            j = (int)(index1List[i]);
                            a.TestAndInsert(k, j, n);
                        }
                    }
                }
                else
                {
                    for (i = 0; i < m; i++)
                    {
                        bool n = (bool)valList[i];
                        if (k == (int)index0List[i] && j == (int)index1List[i])
                        {
                            // When duplicates are not summed, the later value replaces the earlier
                            // one.
                            val[val.Count - 1] = n;
                        }
                        else
                        {
                            k = (int)(index0List[i]);
                            j = (int)(index1List[i]);
                            a.TestAndInsert(k, j, n);
                        }
                    }
                }
            }
        }

        void InitFromSortedList(System.Collections.IList index0List, System.Collections.IList valList, bool sumDuplicates)
        {
            int i, j, k;
            if ((k = index0List.Count) != (j = valList.Count))
            {
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
            }

            using (SparseBoolMatrix2.SortedInsertor a = new SparseBoolMatrix2.SortedInsertor(this))
            {
                j = -1;
                if (sumDuplicates)
                {
                    for (i = 0; i < k; i++)
                    {
                        bool n = (bool)valList[i];
                        // Same rule as the 2-D version: only adjacent equal indices are merged,
                        // with OR.
                        if (j == (int)index0List[i])
                        {
                            bool v = BoolOps.ConvertVal(val[val.Count - 1]);
                            val[val.Count - 1] = (byte)(v || n ? 1 : 0) != 0;
                        }
                        else
                        {
                            j = (int)(index0List[i]);
                            a.TestAndInsert(j, n);
                        }
                    }
                }
                else
                {
                    for (i = 0; i < k; i++)
                    {
                        bool n = (bool)valList[i];
                        if (j == (int)index0List[i])
                        {
                            val[val.Count - 1] = n;
                        }
                        else
                        {
                            j = (int)(index0List[i]);
                            a.TestAndInsert(j, n);
                        }
                    }
                }
            }
        }

        void InitFromUnsortedList(System.Collections.IList index0List, System.Collections.IList index1List, System.Collections.IList valList, bool sumDuplicates)
        {
            int nCells = index0List.Count, i, j, k, m;
            if (nCells != (j = index1List.Count) || nCells != (k = valList.Count))
            {
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
            }

            m = sizedim0;
            i = sizedim1;
            // This checks that rows times columns does not overflow int. If it fits, each entry is
            // packed as row*cols+col so that one sort orders by row and then by column. For
            // example, with 10 columns, (3,7) becomes 37.
            if (m * i / i == m) // the linear cell index fits in an int
            {
                // Build the initial COO-ordered sparse matrix
                // Need to re-sort it in the end unfortunately.
                IndexBuffer originalPositions;

                if (sumDuplicates)
                {
                    for (i = 0; i < nCells; i++)
                    {
                        colIndx.Add((int)((long)sizedim1 * (long)(int)(index0List[i]) + (int)(index1List[i])));
                        val.Add((bool)valList[i]);
                    }
                    IndexBuffer index1tmp = colIndx;
                    List<bool> tmpVal = val;
                    // Sorting by the packed key lines entries up row by row, so equal positions
                    // sit next to each other for merging.
                    NativeHelpers.SortByKey(index1tmp, tmpVal, 0, CountCells - 1);
                    SparseBoolArray.CombineDuplicates(index1tmp, tmpVal);
                }
                else
                {
                    // originalPositions records each entry's original position, so duplicates can be resolved by
                    // input order after sorting.
                    originalPositions = new IndexBuffer((ulong)nCells);
                    for (i = 0; i < nCells; i++)
                    {
                        int row = (int)(index0List[i]);
                        int col = (int)(index1List[i]);
                        originalPositions.Add(i);
                        colIndx.Add((int)((long)sizedim1 * (long)row + col));
                        val.Add((bool)valList[i]);
                    }
                    IndexBuffer index1Tmp = colIndx;
                    List<bool> valTmp = val;
                    NativeHelpers.SortByKey(index1Tmp, originalPositions, valTmp, 0, CountCells - 1);
                    SparseBoolArray.CompactDuplicates(index1Tmp, valTmp, originalPositions);
                }

                // Build the CSR-ordered sparse matrix.
                nCells = CountCells;
                int oldrow = 0;
                for (k = 0; k < nCells; k++)
                {
                    // The packed key is split back apart. For example, key 37 with 10 columns
                    // gives row 3 and column 7. colIndx is overwritten in place with the bare
                    // column.
                    long index1Val = colIndx[k];
                    long numCols = sizedim1;
                    int newrow = (int)(index1Val / numCols);
                    int newcol = (int)(index1Val % numCols);
                    if (newrow > oldrow)
                    {
                        // Every row jumped over, plus the new row, starts at cell k, so empty rows
                        // in between get a zero-length range.
                        for (int l = oldrow + 1; l <= newrow; l++)
                        {
                            rowBegin[l] = k;
                        }
                        oldrow = newrow;
                    }
                    colIndx[k] = newcol;
                }
                // Rows after the last occupied row start at the final count, which gives them
                // empty ranges.
                for (int l = oldrow + 1; l <= sizedim0; l++)
                {
                    rowBegin[l] = nCells;
                }
            }
            else
            {
                // This path avoids the packed key by sorting on the row alone, then sorting
                // columns inside each row run.
                IndexBuffer tmpIdx = new IndexBuffer(((ulong) (((long) nCells) + 0x1ffffL)) & 0xfffffffffffe0000L);
                if (sumDuplicates)
                {
                    // tmpIdx holds the row indices.
                    for (i = 0; i < nCells; i++)
                    {
                        tmpIdx.Add((int)index0List[i]);
                        colIndx.Add((int)index1List[i]);
                        val.Add((bool)valList[i]);
                    }
                    NativeHelpers.SortByKey(tmpIdx, colIndx, val, 0, CountCells - 1);
                    int maxRow = 0, runStart = 0;
                    for (i = 0; i < nCells; i++)
                    {
                        // A rise in the row value marks the end of a run. A run of two or more
                        // entries has its columns sorted so duplicates end up adjacent.
                        if (tmpIdx[i] > maxRow)
                        {
                            if (i > runStart + 1)
                            {
                                NativeHelpers.SortByKey(colIndx, val, runStart, i - 1);
                            }
                            runStart = i;
                            maxRow = tmpIdx[i];
                        }
                    }
                    // The last run has no following row change, so it is sorted here.
                    if (nCells > runStart + 1)
                    {
                        NativeHelpers.SortByKey(colIndx, val, runStart, nCells - 1);
                    }
                    SparseBoolArray.CombineDuplicates(tmpIdx, colIndx, val);
                    nCells = CountCells;
                    maxRow = 0;
                    for (i = 0; i < nCells; i++)
                    {
                        if (tmpIdx[i] > maxRow)
                        {
                            for (k = maxRow + 1; k <= tmpIdx[i]; k++)
                            {
                                rowBegin[k] = i;
                            }
                            maxRow = tmpIdx[i];
                        }
                    }
                    for (k = maxRow + 1; k <= sizedim0; k++)
                    {
                        rowBegin[k] = nCells;
                    }
                }
                else
                {
                    // tmpIdx holds the original position of each entry.
                    for (i = 0; i < nCells; i++)
                    {
                        tmpIdx.Add(i);
                        colIndx.Add((int)index0List[i]);
                    }
                    // colIndx holds row numbers for now. It is sorted together with the original
                    // positions so that column values can be gathered afterwards.
                    NativeHelpers.SortIndicesByKey(colIndx, tmpIdx, 0, nCells - 1);
                    int maxRow = 0;
                    for (i = 0; i < nCells; i++)
                    {
                        if (colIndx[i] > maxRow)
                        {
                            for (k = maxRow + 1; k <= colIndx[i]; k++)
                            {
                                rowBegin[k] = i;
                            }
                            maxRow = colIndx[i];
                        }
                    }
                    for (k = maxRow + 1; k <= sizedim0; k++)
                    {
                        rowBegin[k] = nCells;
                    }
                    // The sorted order is used to pull each entry's real column and value from the
                    // input lists, which turns colIndx back into column indices.
                    for (i = 0; i < nCells; i++)
                    {
                        int src = tmpIdx[i];
                        colIndx[i] = (int)index1List[src];
                        val.Add((bool)valList[src]);
                    }
                    for (i = 0; i < sizedim0; i++)
                    {
                        int rowStart = rowBegin[i];
                        int rowEnd = rowBegin[i + 1];
                        // Each row's entries are sorted by column, carrying their original
                        // positions, so CompactDuplicates can tell which of two equal columns came
                        // later.
                        if (rowEnd - rowStart > 1)
                        {
                            NativeHelpers.SortByKey(colIndx, tmpIdx, val, rowStart, rowEnd - 1);
                        }
                    }
                    SparseBoolArray.CompactDuplicates(sizedim0, rowBegin, colIndx, val, tmpIdx);
                }
            }
        }

        void InitFromUnsortedList(System.Collections.IList index0List, System.Collections.IList valList, bool sumDuplicates)
        {
            int nCells = index0List.Count;
            if (nCells != valList.Count)
            {
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
            }

            // Build the CSR-ordered sparse matrix directly.
            int i, j, k, newrow, oldrow;
            int[] tempForUniqueness;
            IndexBuffer dupes;
            // This evaluates to 5, so each int in the bitmap covers 32 indices. For example, index
            // 70 falls in bin 2 (70>>5) at bit 6.
            int rowBits = (int)Math.Log(32, 2); // rows per bin

            // When the vector is long compared with the number of entries, the bitmap would be
            // larger than the data. In that case the entries are sorted and merged directly.
            if (((sizedim1) >> rowBits) > (nCells)) // Avoid the putative bit bin counting
            {
                // Insert the values naively into the sparse array.
                if (sumDuplicates)
                {
                    for (i = 0; i < nCells; i++)
                    {
                        colIndx.Add((int)index0List[i]);
                        val.Add((bool)valList[i]);
                    }
                    NativeHelpers.SortByKey(colIndx, val, 0, CountCells - 1);
                    SparseBoolArray.CombineDuplicates(colIndx, val);
                    // The vector forms one row, so its range runs from 0 to the cell count.
                    rowBegin[0] = 0;
                    rowBegin[1] = CountCells;
                }
                else
                {
                    IndexBuffer originalPositions = new IndexBuffer(((ulong)nCells));
                    for (i = 0; i < nCells; i++)
                    {
                        originalPositions.Add(i);
                        colIndx.Add((int)index0List[i]);
                        val.Add((bool)valList[i]);
                    }
                    NativeHelpers.SortByKey(colIndx, originalPositions, val, 0, CountCells - 1);
                    SparseBoolArray.CompactDuplicates(colIndx, val, originalPositions);
                    rowBegin[0] = 0;
                    rowBegin[1] = CountCells;
                }

                return;
            }

            // Repeats are set aside here so that the first occurrence of each index is the only
            // one stored and sorted.
            dupes = new IndexBuffer((ulong)Math.Min(0x400, nCells));
            tempForUniqueness = new int[((((sizedim1) >> rowBits)) + 1)];
            rowBegin[0] = 0;
            for (i = 0; i < nCells; i++)
            {
                j = (int)(index0List[i]);
                // A set bit means this index has already been stored, and the entry is recorded as
                // a repeat.
                k = j >> rowBits; // We use each 32-bit value of the array to serve as a bin covering a range of 32 indices
                int bitNum = j - (k << rowBits);
                int bitToCheck = 1 << bitNum;
                if ((tempForUniqueness[k] & bitToCheck) != 0)
                {
                    // If an index is repeated, we add it to the dupes pile.
                    dupes.Add(i);
                    continue;
                }
                colIndx.Add((int)index0List[i]);
                val.Add((bool)valList[i]);
                tempForUniqueness[k] |= bitToCheck;
            }
            rowBegin[1] = CountCells;
            NativeHelpers.SortByKey(colIndx, val, 0, CountCells - 1);
            nCells = CountCells;

            // Sum any duplicates that were found. 
            if (sumDuplicates)
            {
                for (i = 0; i < dupes.Count; i++)
                {
                    j = dupes[i];
                    // After the sort, each repeat's index is found by binary search. Every repeat
                    // has a stored first occurrence, so the search finds a match.
                    k = colIndx.BinarySearch(0, nCells, (int)index0List[j], null);
                    bool dupeval = BoolOps.ConvertVal(valList[j]);
                    bool val1 = val[k];
                    // Repeats are combined with OR. For example, false then true at the same index
                    // gives true.
                    val[k] = (byte)(val1 || dupeval ? 1 : 0) != 0;
                }
            }
            else // take the last inserted value
            {
                for (i = 0; i < dupes.Count; i++)
                {
                    j = dupes[i];
                    k = colIndx.BinarySearch(0, nCells, (int)index0List[j], null);
                    // Repeats are applied in input order, so the last value listed wins.
                    val[k] = (bool)valList[j];
                }
            }
        }

        /// <summary>
        /// Replace the contents of this Sparse BOOL Matrix with the contents of the input lists.
        /// </summary>
        /// <param name="index0List">Row indices of non-zero elements.</param>
        /// <param name="index1List">Column indices of non-zero elements.</param>
        /// <param name="valList">Values of non-zero elements.</param>
        /// <param name="inputOrder">Order of input (see SortOrder enum for choices).</param>
        public virtual void ImportFromList(System.Collections.IList index0List, System.Collections.IList index1List, System.Collections.IList valList, SortOrder inputOrder)
        {
            int nCells = valList.Count, i;
            IndexBuffer tmpColIndx = colIndx;
            // The existing buffers are cleared and reused only when their capacity is at most the
            // incoming count. Otherwise new buffers are allocated with the count rounded up to a
            // multiple of 131072.
            if (tmpColIndx.Capacity <= nCells)
            {
                tmpColIndx.Clear();
                val.Clear();
            }
            else
            {
                nCells = (int)(nCells + 0x1ffffL) & -131072;
                colIndx = new IndexBuffer((ulong)nCells);
                val = new List<bool>(nCells);
            }
            // Row offsets are zeroed so that no value left over from the previous contents
            // survives the rebuild.
            System.Array.Clear(rowBegin, 0, sizedim0 + 1);
            if (inputOrder == SortOrder.SortedBy0)
            {
                this.InitFromSortedList(index0List, index1List, valList, typeof(bool) != typeof(object));
            }
            else
            {
                this.InitFromUnsortedList(index0List, index1List, valList, typeof(bool) != typeof(object));
            }
        }

        /// <summary>
        /// Replace the contents of this Sparse BOOL Vector with the contents of the input lists.
        /// </summary>
        /// <param name="index0List">Indices of non-zero elements.</param>
        /// <param name="valList">Values of non-zero elements.</param>
        /// <param name="sortedInput">If true, the input is already sorted by row in ascending order</param>
        public virtual void ImportFromList(System.Collections.IList index0List, System.Collections.IList valList, bool sortedInput)
        {
            int nCells = valList.Count, i;
            IndexBuffer tmpColIndx = colIndx;
            if (tmpColIndx.Capacity <= nCells)
            {
                tmpColIndx.Clear();
                val.Clear();
            }
            else
            {
                nCells = (int)(nCells + 0x1ffffL) & -131072;
                colIndx = new IndexBuffer((ulong)nCells);
                val = new List<bool>(nCells);
            }
            System.Array.Clear(rowBegin, 0, sizedim0 + 1);
            if (sortedInput)
            {
                this.InitFromSortedList(index0List, valList, typeof(bool) != typeof(object));
            }
            else
            {
                this.InitFromUnsortedList(index0List, valList, typeof(bool) != typeof(object));
            }
        }

        /// <summary>
        /// Populates input lists with the contents of the Sparse BOOL Matrix.
        /// </summary>
        /// <param name="index0List">Row indices of non-zero elements.</param>
        /// <param name="index1List">Column indices of non-zero elements.</param>
        /// <param name="valList">Values of non-zero elements.</param>
        /// <param name="outputOrder">Order of input (see SortOrder enum for choices).</param>
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public virtual void ExportToList(out System.Collections.IList index0List, out System.Collections.IList index1List, out System.Collections.IList valList, SortOrder outputOrder)
        {
            int index1, i, j;
            int[] indxRadixSort, rowBeginLocal;
            int k, index0, vPtr;

            if (outputOrder == SortOrder.SortedBy1)
            {
                index1 = CountCells;
                index0List = new System.Collections.ArrayList(index1); // should use an array, but trivial
                index1List = new System.Collections.ArrayList(index1);
                valList = new System.Collections.ArrayList(index1);
                // Counting sort by column: the first pass counts the entries in each column.
                indxRadixSort = new int[sizedim1];
                for (k = 0; k < index1; k++)
                {
                    index0List.Add(null);
                    index1List.Add(null);
                    valList.Add(null);
                    indxRadixSort[colIndx[k]]++;
                }
                int columnStart;
                // The counts become exclusive prefix sums, giving each column's starting slot. For
                // example, counts [2,0,3] become starts [0,2,2].
                int curVal = indxRadixSort[0];
                indxRadixSort[0] = 0;
                for (i = 1; i < sizedim1; i++)
                {
                    columnStart = indxRadixSort[i - 1] + curVal;
                    curVal = indxRadixSort[i];
                    indxRadixSort[i] = columnStart;
                }
                for (i = 0; i < sizedim0; i++)
                {
                    j = (rowBeginLocal = rowBegin)[i];
                    if (j < rowBeginLocal[i + 1])
                        do
                        {
                            // The start slot is taken and then advanced, so entries land in
                            // column-major order, with rows rising inside each column.
                            vPtr = indxRadixSort[colIndx[j]]++;
                            index0List[vPtr] = i;
                            index1List[vPtr] = colIndx[j];
                            valList[vPtr] = val[j];
                            rowBeginLocal = rowBegin;
                        } while (++j < rowBeginLocal[i + 1]);
                }
            }
            else
            {
                index1 = CountCells;
                index1List = new System.Collections.ArrayList(colIndx);
                valList = new System.Collections.ArrayList(val);
                index0List = new System.Collections.ArrayList(index1);
                index0 = 0;
                if (0 < sizedim0)
                {
                    // Row numbers are rebuilt by repeating each row index once per cell in that
                    // row. Empty rows add nothing.
                    while (index0List.Count < index1)
                    {
                        vPtr = (rowBeginLocal = rowBegin)[index0];
                        if (vPtr < rowBeginLocal[index0 + 1])
                            do
                            {
                                index0List.Add(index0);
                            } while (++vPtr < rowBegin[index0 + 1]);
                        if (++index0 >= sizedim0)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Populates input lists with the contents of the Sparse BOOL Vector.
        /// </summary>
        /// <param name="index0List">Indices of non-zero elements.</param>
        /// <param name="valList">Values of non-zero elements.</param>
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public virtual void ExportToList(out System.Collections.IList index0List, out System.Collections.IList valList)
        {
            // For a column vector, rowBegin is returned as the index list.
            if (this.sizedim1 == 1)
            {
                index0List = new System.Collections.ArrayList(rowBegin);
            }
            else // must sizedim0 == 1, length > 1, or it's a scalar
            {
                index0List = new System.Collections.ArrayList(colIndx);
            }
            valList = new System.Collections.ArrayList(val);
        }

        /// <summary>
        /// Populates input lists with the contents of the Sparse BOOL Matrix.
        /// </summary>
        /// <param name="index0List">Row indices of non-zero elements.</param>
        /// <param name="index1List">Column indices of non-zero elements.</param>
        /// <param name="valList">Values of non-zero elements.</param>
        /// <param name="outputOrder">Order of input (see SortOrder enum for choices).</param>
        public virtual void ExportToLists(out System.Collections.Generic.List<int> index0List, out System.Collections.Generic.List<int> index1List, out System.Collections.Generic.List<bool> valList, SortOrder outputOrder)
        {
            int index1, i, j;
            int[] indxRadixSort, rowBeginLocal;
            int k, index0, vPtr;

            if (outputOrder == SortOrder.SortedBy1)
            {
                index1 = CountCells;
                index0List = new System.Collections.Generic.List<int>(index1); // should use an array, but trivial
                index1List = new System.Collections.Generic.List<int>(index1);
                valList = new System.Collections.Generic.List<bool>(index1);
                // Same counting sort as ExportToList, with -1 and false as placeholders that every
                // slot overwrites.
                indxRadixSort = new int[sizedim1];
                for (k = 0; k < index1; k++)
                {
                    index0List.Add(-1);
                    index1List.Add(-1);
                    valList.Add(false);
                    indxRadixSort[colIndx[k]]++;
                }
                int columnStart;
                int curVal = indxRadixSort[0];
                indxRadixSort[0] = 0;
                for (i = 1; i < sizedim1; i++)
                {
                    columnStart = indxRadixSort[i - 1] + curVal;
                    curVal = indxRadixSort[i];
                    indxRadixSort[i] = columnStart;
                }
                for (i = 0; i < sizedim0; i++)
                {
                    j = (rowBeginLocal = rowBegin)[i];
                    if (j < rowBeginLocal[i + 1])
                        do
                        {
                            vPtr = indxRadixSort[colIndx[j]]++;
                            index0List[vPtr] = i;
                            index1List[vPtr] = colIndx[j];
                            valList[vPtr] = val[j];
                            rowBeginLocal = rowBegin;
                        } while (++j < rowBeginLocal[i + 1]);
                }
            }
            else
            {
                index1 = CountCells;
                index1List = new System.Collections.Generic.List<int>(colIndx);
                index0List = new System.Collections.Generic.List<int>(index1);
                valList = new System.Collections.Generic.List<bool>(val);
                index0 = 0;
                if (0 < sizedim0)
                {
                    // Stops once every cell has a row, or once all rows have been walked.
                    while (index0List.Count < index1)
                    {
                        vPtr = (rowBeginLocal = rowBegin)[index0];
                        if (vPtr < rowBeginLocal[index0 + 1])
                            do
                            {
                                index0List.Add(index0);
                            } while (++vPtr < rowBegin[index0 + 1]);
                        if (++index0 >= sizedim0)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Populates input lists with the contents of the Sparse BOOL Vector.
        /// </summary>
        /// <param name="index0List">Indices of non-zero elements.</param>
        /// <param name="valList">Values of non-zero elements.</param>
        public virtual void ExportToLists(out System.Collections.Generic.List<int> index0List, out System.Collections.Generic.List<bool> valList)
        {
            // For a column vector (one column), the list holds the row of each stored cell.
            if (this.sizedim1 == 1)
            {
                index0List = ArrayHelpers.OffsetsToIndices(rowBegin, sizedim0);
            }
            else // must sizedim0 == 1, length > 1, or it's a scalar
            {
                index0List = new System.Collections.Generic.List<int>(colIndx);
            }
            valList = new System.Collections.Generic.List<bool>(val);
        }

        /// <summary>
        /// A function to read a sparse matrix from file.  Not built for security.
        /// Subsequent calls to this function will overwrite any existing data that was previously in the array for efficiency.
        /// </summary>
        /// <param name="fileName">Filename of the sparse matrix.</param>
        /// <param name="sff">SparseFileFormat to read.</param>
        /// <param name="zeroIndexing">Indicates whether the file indices should be interpreted as 0-based (if false then 1-based).</param>
        public virtual void ImportFromFile(string fileName, SparseFileFormat sff, bool zeroIndexing)
        {
            int i, j;
            IndexBuffer tmpIdx1 = null;
            string[] splitLine;
            bool value;

            try
            {
                using (System.IO.StreamReader fin = new System.IO.StreamReader(new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read)))
                {
                    bool isPatternFile = false, isSymmetric = false, isSkewSymmetric = false;
                    value = true;
                    string curLine = null;
                    char[] splitters = new char[] {' ', ','};
                    splitLine = null;
                    int rows = 0, cols = 0;

                    switch (sff)
                    {
                        case SparseFileFormat.Coordinate:
                        {
                            // The file is read once to count its lines, which sets the buffer
                            // sizes, and then rewound for the real parse.
                            i = 0;
                            while ((curLine = fin.ReadLine()) != null)
                            {
                                i++;
                            }
                            // The reader's buffer must be discarded along with the seek. Otherwise
                            // the next ReadLine would return buffered text from the end of the
                            // file.
                            fin.DiscardBufferedData();
                            fin.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                            if (this.val == null || i > this.val.Capacity)
                            {
                                this.colIndx = new IndexBuffer((ulong)i);
                                this.val = new List<bool>(i);
                            }
                            this.colIndx.Clear();
                            this.val.Clear();
                            tmpIdx1 = new IndexBuffer((ulong)i);
                            curLine = fin.ReadLine();
                            if (curLine != null)
                            {
                                splitLine = curLine.Split(splitters, 4, StringSplitOptions.RemoveEmptyEntries);
                                // The first line fixes the format for the whole file. A line with
                                // two fields means pattern entries, which are all true. Otherwise
                                // the third field is parsed and any non-zero number means true.
                                if (splitLine.Length == 2)
                                {
                                    isPatternFile = true;
                                }
                                else
                                {
                                    value = Double.Parse(splitLine[2]) != 0 ? true : false;
                                }
                                i = Int32.Parse(splitLine[0]);
                                j = Int32.Parse(splitLine[1]);
                                if (zeroIndexing)
                                {
                                    if (i >= 0 && j >= 0)
                                    {
                                        tmpIdx1.Add(i);
                                        colIndx.Add(j);
                                        // The dimensions are inferred as the largest index seen
                                        // plus one. A 1-based index already equals that count.
                                        rows = i + 1;
                                        cols = j + 1;
                                    }
                                    else
                                    {
                                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                    }
                                }
                                else
                                {
                                    if (i > 0 && j > 0)
                                    {
                                        tmpIdx1.Add(i - 1);
                                        colIndx.Add(j - 1);
                                        rows = i;
                                        cols = j;
                                    }
                                    else
                                    {
                                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                    }
                                }
                                val.Add(value);
                            }
                            while ((curLine = fin.ReadLine()) != null)
                            {
                                if (isPatternFile)
                                {
                                    splitLine = curLine.Split(splitters, 3, StringSplitOptions.RemoveEmptyEntries);
                                }
                                else
                                {
                                    splitLine = curLine.Split(splitters, 4, StringSplitOptions.RemoveEmptyEntries);
                                    value = Double.Parse(splitLine[2]) != 0 ? true : false;
                                }
                                i = Int32.Parse(splitLine[0]);
                                j = Int32.Parse(splitLine[1]);
                                if (zeroIndexing)
                                {
                                    if (i >= 0 && j >= 0)
                                    {
                                        tmpIdx1.Add(i);
                                        colIndx.Add(j);
                                        rows = (rows >= i + 1 ? rows : i + 1);
                                        cols = (cols >= j + 1 ? cols : j + 1);
                                    }
                                    else
                                    {
                                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                    }
                                }
                                else
                                {
                                    if (i > 0 && j > 0)
                                    {
                                        tmpIdx1.Add(i - 1);
                                        colIndx.Add(j - 1);
                                        rows = (rows >= i ? rows : i);
                                        cols = (cols >= j ? cols : j);
                                    }
                                    else
                                    {
                                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                    }
                                }
                                val.Add(value);
                            }
                            // rowBegin is reallocated only when the row count changes. The final
                            // packing step overwrites every slot after the first, so no reset is
                            // needed.
                            if (rows != sizedim0)
                            {
                                this.sizedim0 = rows;
                                this.rowBegin = new int[rows + 1];
                            }
                            sizedim1 = cols;
                            break;
                        }

                        case SparseFileFormat.MatrixMarket:
                        case SparseFileFormat.MatrixMarketNoHeader:
                        {
                            if (sff == SparseFileFormat.MatrixMarket)
                            {
                                curLine = fin.ReadLine();
                                if (curLine == null)
                                {
                                    throw new System.FormatException("Error reading matrix data file");
                                }
                                splitLine = curLine.Split(splitters, 6, StringSplitOptions.RemoveEmptyEntries);
                                // Only coordinate-format matrices are accepted. Complex values and
                                // Hermitian symmetry are rejected.
                                if (splitLine[0] != "%%MatrixMarket" || splitLine[1].ToLower() != "matrix" || splitLine[2].ToLower() != "coordinate" || splitLine[3].ToLower() == "complex" || splitLine[4].ToLower() == "hermitian")
                                {
                                    throw new System.FormatException("Error reading matrix data file");
                                }
                                isPatternFile |= (splitLine[3].ToLower() == "pattern" ? true : false);
                                if (splitLine[4].ToLower() == "symmetric")
                                {
                                    isSymmetric = true;
                                }
                                else
                                {
                                    isSkewSymmetric |= (splitLine[4].ToLower() == "skew-symmetric" ? true : false);
                                }
                            }
                            do
                            {
                                curLine = fin.ReadLine();
                                if (curLine == null)
                                {
                                    throw new System.FormatException("Error reading matrix data file");
                                }
                            } while (curLine[0] == '%');
                            splitLine = curLine.Split(splitters, 4, StringSplitOptions.RemoveEmptyEntries);
                            rows = Int32.Parse(splitLine[0]);
                            cols = Int32.Parse(splitLine[1]);
                            int nnz = Int32.Parse(splitLine[2]);
                            // The size line must give positive rows, columns and nonzero count.
                            // Anything else throws InvalidDataException.
                            if (rows > 0 && cols > 0 && nnz > 0)
                            {
                                if (!isSymmetric && !isSkewSymmetric)
                                {
                                    if (val == null || nnz > val.Capacity)
                                    {
                                        val = new List<bool>(nnz); // we can re-allocate without data duplication.
                                        colIndx = new IndexBuffer((ulong)nnz);
                                    }
                                }
                                else
                                {
                                    // Symmetric files store one triangle, so room is made for
                                    // twice the listed count to hold the mirrored entries.
                                    if (val == null || nnz * 2 > val.Capacity)
                                    {
                                        int capacity = nnz * 2;
                                        val = new List<bool>(capacity);
                                        colIndx = new IndexBuffer((ulong)capacity);
                                    }
                                }
                                colIndx.Clear();
                                val.Clear();
                                if (rows != sizedim0)
                                {
                                    rowBegin = new int[rows + 1];
                                }
                                this.sizedim0 = rows;
                                this.sizedim1 = cols;
                                
                                if (!isSymmetric && !isSkewSymmetric)
                                {
                                    tmpIdx1 = new IndexBuffer((ulong)nnz);
                                }
                                else
                                {
                                    tmpIdx1 = new IndexBuffer((ulong)(nnz * 2));
                                }
                                curLine = fin.ReadLine();
                                if (curLine != null)
                                {
                                    splitLine = curLine.Split(splitters, 4, StringSplitOptions.RemoveEmptyEntries);
                                    if (splitLine.Length == 2)
                                    {
                                        isPatternFile = true;
                                    }
                                    else
                                    {
                                        value = Double.Parse(splitLine[2]) != 0 ? true : false;
                                    }
                                    i = Int32.Parse(splitLine[0]);
                                    j = Int32.Parse(splitLine[1]);
                                    if (zeroIndexing)
                                    {
                                        if (i >= 0 && j >= 0 && i < sizedim0 && j < sizedim1)
                                        {
                                            if (isSymmetric)
                                            {
                                                tmpIdx1.Add(i);
                                                colIndx.Add(j);
                                                val.Add(value);
                                                // Off-diagonal entries are mirrored to (j,i).
                                                // Diagonal entries are stored once.
                                                if (i != j)
                                                {
                                                    tmpIdx1.Add(j);
                                                    colIndx.Add(i);
                                                    val.Add(value);
                                                }
                                            }
                                            else if (isSkewSymmetric)
                                            {
                                                tmpIdx1.Add(i);
                                                colIndx.Add(j);
                                                val.Add(value);
                                                // Skew-symmetric entries are mirrored with the same
                                                // value, because a boolean has no sign to flip.
                                                if (i != j)
                                                {
                                                    tmpIdx1.Add(j);
                                                    colIndx.Add(i);
                                                    val.Add(value);
                                                }
                                            }
                                            else
                                            {
                                                tmpIdx1.Add(i);
                                                colIndx.Add(j);
                                                val.Add(value);
                                            }
                                        }
                                        else
                                        {
                                            throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                        }
                                    }
                                    else
                                    {
                                        if (i > 0 && j > 0 && i <= sizedim0 && j <= sizedim1)
                                        {
                                            if (isSymmetric)
                                            {
                                                int i0 = i - 1, j0 = j - 1;
                                                tmpIdx1.Add(i0);
                                                colIndx.Add(j0);
                                                val.Add(value);
                                                if (i != j)
                                                {
                                                    tmpIdx1.Add(j0);
                                                    colIndx.Add(i0);
                                                    val.Add(value);
                                                }
                                            }
                                            else if (isSkewSymmetric)
                                            {
                                                int i0 = i - 1, j0 = j - 1;
                                                tmpIdx1.Add(i0);
                                                colIndx.Add(j0);
                                                val.Add(value);
                                                if (i != j)
                                                {
                                                    tmpIdx1.Add(j0);
                                                    colIndx.Add(i0);
                                                    val.Add(value);
                                                }
                                            }
                                            else
                                            {
                                                tmpIdx1.Add(i - 1);
                                                colIndx.Add(j - 1);
                                                val.Add(value);
                                            }
                                        }
                                        else
                                        {
                                            throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                        }
                                    }
                                }
                                // The first entry was read above, so this loop reads the remaining
                                // nnz-1 lines. Lines after the declared count are ignored.
                                for (int k = 1; k < nnz; k++)
                                {
                                    curLine = fin.ReadLine();
                                    if (curLine == null)
                                    {
                                        throw new System.IO.InvalidDataException();
                                    }
                                    if (isPatternFile)
                                    {
                                        splitLine = curLine.Split(splitters, 3, StringSplitOptions.RemoveEmptyEntries);
                                    }
                                    else
                                    {
                                        splitLine = curLine.Split(splitters, 4, StringSplitOptions.RemoveEmptyEntries);
                                        value = Double.Parse(splitLine[2]) != 0 ? true : false;
                                    }
                                    i = Int32.Parse(splitLine[0]);
                                    j = Int32.Parse(splitLine[1]);
                                    if (zeroIndexing)
                                    {
                                        if (i >= 0 && j >= 0 && i < sizedim0 && j < sizedim1)
                                        {
                                            if (isSymmetric)
                                            {
                                                tmpIdx1.Add(i);
                                                colIndx.Add(j);
                                                val.Add(value);
                                                if (i != j)
                                                {
                                                    tmpIdx1.Add(j);
                                                    colIndx.Add(i);
                                                    val.Add(value);
                                                }
                                            }
                                            else if (isSkewSymmetric)
                                            {
                                                tmpIdx1.Add(i);
                                                colIndx.Add(j);
                                                val.Add(value);
                                                if (i != j)
                                                {
                                                    tmpIdx1.Add(j);
                                                    colIndx.Add(i);
                                                    val.Add(value);
                                                }
                                            }
                                            else
                                            {
                                                tmpIdx1.Add(i);
                                                colIndx.Add(j);
                                                val.Add(value);
                                            }
                                        }
                                        else
                                        {
                                            throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                        }
                                    }
                                    else
                                    {
                                        if (i > 0 && j > 0 && i <= sizedim0 && j <= sizedim1)
                                        {
                                            if (isSymmetric)
                                            {
                                                int i0 = i - 1, j0 = j - 1;
                                                tmpIdx1.Add(i0);
                                                colIndx.Add(j0);
                                                val.Add(value);
                                                if (i != j)
                                                {
                                                    tmpIdx1.Add(j0);
                                                    colIndx.Add(i0);
                                                    val.Add(value);
                                                }
                                            }
                                            else if (isSkewSymmetric)
                                            {
                                                int i0 = i - 1, j0 = j - 1;
                                                tmpIdx1.Add(i0);
                                                colIndx.Add(j0);
                                                val.Add(value);
                                                if (i != j)
                                                {
                                                    tmpIdx1.Add(j0);
                                                    colIndx.Add(i0);
                                                    val.Add(value);
                                                }
                                            }
                                            else
                                            {
                                                tmpIdx1.Add(i - 1);
                                                colIndx.Add(j - 1);
                                                val.Add(value);
                                            }
                                        }
                                        else
                                        {
                                            throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                        }
                                    }
                                }
                                if (sizedim0 != rows)
                                {
                                    sizedim0 = rows;
                                    rowBegin = new int[rows + 1];
                                }
                                sizedim1 = cols;
                            }
                            else
                            {
                                throw new System.IO.InvalidDataException();
                            }
                            break;
                        }

                        case SparseFileFormat.Harwell_Boeing:
                        {
                            throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
                        }

                        default:
                            return;
                    }

 
                    // Now pack it into a compressed row structure sorted in ascending order along columns.
                    int maxcol = 0;
                    int oldIdx = 0;
                    j = val.Count;
                    // Entries are sorted by row. Each row's run is then sorted by column, so
                    // merging only has to look at neighbours.
                    NativeHelpers.SortByKey(tmpIdx1, colIndx, val, 0, j - 1);
                    for (i = 0; i < j; i++)
                    {
                        if (tmpIdx1[i] > maxcol)
                        {
                            if (i > oldIdx + 1)
                            {
                                NativeHelpers.SortByKey(colIndx, val, oldIdx, i - 1);
                            }
                            oldIdx = i;
                            maxcol = tmpIdx1[i];
                        }
                    }
                    if (j > oldIdx + 1)
                    {
                        NativeHelpers.SortByKey(colIndx, val, oldIdx, j - 1);
                    }
                    // Duplicates are merged before the row offsets are built, because the offsets
                    // depend on the final cell count.
                    SparseBoolArray.CombineDuplicates(tmpIdx1, colIndx, val);
                    j = CountCells;
                    maxcol = 0;
                    for (i = 0; i < j; i++)
                    {
                        if (tmpIdx1[i] > maxcol)
                        {
                            int oldpos = maxcol + 1;
                            while (oldpos <= tmpIdx1[i])
                            {
                                rowBegin[oldpos] = i;
                                oldpos++;
                            }
                            maxcol = tmpIdx1[i];
                        }
                    }
                    i = maxcol + 1;
                    while (i <= sizedim0)
                    {
                        rowBegin[i] = j;
                        i++;
                    }

                    return;
                }
            }
            catch (Exception e)
            {
                // Rethrowing this way resets the exception's stack trace to this method.
                throw e;
            }
        }

        void BuildRowString(StringBuilder sb, int row)
        {
            int maxOutputLengths = ArrayInternalSettings.GetMaxOutputLength();
            if (!ArrayInternalSettings.GetTruncateMatrixOutput())
                maxOutputLengths = sizedim1;

            if (row != 0)
                sb.Append(" ");
            for (int i = 0; i < System.Math.Min(maxOutputLengths, sizedim1); i++)
            {
                string strVal = BoolOps.FormatVal(Get(row, i));
                sb.Append(strVal + " ");
            }
            // Columns past twice the output limit are shown as a count. For example, with a limit
            // of 3 and 10 columns, columns 0-2 and 7-9 are printed and the 4 in between are
            // summarised.
            int stop1 = maxOutputLengths * 2;
            int sizeMinusStep = sizedim1;
            if (sizeMinusStep > stop1)
                sb.Append(string.Format(" ...{0} cols... ", sizeMinusStep - stop1));
            // The tail never starts before the head ends, so a short row prints no column twice.
            int startPoint2 = System.Math.Max(maxOutputLengths, sizeMinusStep - maxOutputLengths);
            for (int i = startPoint2; i < sizedim1; i++)
            {
                string strVal = BoolOps.FormatVal(Get(row, i));
                sb.Append(strVal + " ");
            }
            if (row != sizedim0 - 1)
            {
                sb.Remove(sb.Length - 1, 1);
                sb.Append(";\n");
            }
            else
                sb.Remove(sb.Length - 1, 1);
        }

        /// <summary>
        /// Generates a string representation of the BOOL object. 
        /// </summary>
        public override string ToString()
        {
            int maxOutputLengths = ArrayInternalSettings.GetMaxOutputLength();
            if (!ArrayInternalSettings.GetTruncateMatrixOutput())
                maxOutputLengths = sizedim0;
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            for (int i = 0; i < System.Math.Min(maxOutputLengths, sizedim0); i++)
            {
                BuildRowString(sb, i);
            }
            // The same head/tail truncation as for columns, applied to rows.
            int stop1 = maxOutputLengths * 2;
            int sizeMinusStep = sizedim0;
            if (sizeMinusStep > stop1)
                sb.Append(string.Format(" ...{0} rows...\n", sizeMinusStep - stop1));
            int startPoint2 = System.Math.Max(maxOutputLengths, sizeMinusStep - maxOutputLengths);
            for (int i = startPoint2; i < sizedim0; i++)
            {
                BuildRowString(sb, i);
            }
            sb.Append("];");
            return sb.ToString();
        }


        /// <summary>
        /// Binary search locates a particular column index within a row in CSR, or a row in CSC.
        /// </summary>
        /// <param name="i">The row of interest</param>
        /// <param name="j">The column value to search within the row</param>
        /// <returns>The index in colIndx (and val) array containing column value j.
        /// Returns a negative number if j not found.</returns>
        internal int FindIndex(int i, int j)
        {
            int start, end;
            int[] rowBeginLocal = this.rowBegin;
            start = rowBeginLocal[i];
            // The search covers only row i's range. A negative result is the bitwise complement of
            // the insertion point inside that range.
            return colIndx.BinarySearch(start, rowBeginLocal[i + 1] - start, j, null);
        }
        #region Internals: Random-access getters

        /// <summary>
        /// Returns the value stored at the index supplied.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        internal bool Get(int idx)
        {
            if (sizedim0 == 1)
                return Get(0, idx);
            return Get(idx, 0);
        }

        /// <summary>
        /// Returns the value stored at the index <paramref name="i"/>,<paramref name="j"/>.
        /// </summary>
        internal bool Get(int i, int j)
        {
            int lookupIdx, start, end;
            int[] rowBeginLocal = this.rowBegin;
            // Based on a binary lookup
            start = rowBeginLocal[i];
            lookupIdx =  colIndx.BinarySearch(start, rowBeginLocal[i + 1] - start, j, null);
            if (lookupIdx >= 0) 
                return val[lookupIdx];
            return false;
        }
        #endregion
        #region Internals: Random-access setters

        /// <summary>
        /// Sets the value at the given zero-based index idx.
        /// </summary>
        /// <param name="idx">The zero-based index to set the value.</param>
        /// <param name="val">The value to set at the specified location.</param>
        internal void Set(int idx, bool val)
        {
            if (sizedim0 == 1)
                Set(0, idx, val);
            else
                Set(idx, 0, val);
        }

        /// <summary>
        /// Sets the value <paramref name="value"/> at the location given by the row / column pair <paramref name="i"/>,<paramref name="j"/>.
        /// </summary>
        internal void Set(int i, int j, bool value)
        {
            int start, end;
            int lookupIdx;
            int[] rowBeginLocal = this.rowBegin;
            // Based on a binary lookup
            start = rowBeginLocal[i];
            lookupIdx = colIndx.BinarySearch(start, rowBeginLocal[i + 1] - start, j, null);
            // Only a missing true entry is inserted. Setting false on an absent cell stores
            // nothing, and setting false on a present cell keeps the entry with a false value.
            if (lookupIdx >= 0)
                val[lookupIdx] = value;
            else if (value)
            {
                // ~lookupIdx is the insertion point that keeps the row's columns sorted. Every
                // later rowBegin slot must then shift by one to cover the new cell.
                lookupIdx = ~lookupIdx;
                val.Insert(lookupIdx, value);
                colIndx.Insert(lookupIdx, j);
                int rowMinor;
                if ((rowMinor = i + 1) <= sizedim0)
                {
                    do
                    {
                        (rowBeginLocal = this.rowBegin)[rowMinor]++;
                    } while (++rowMinor <= sizedim0);
                }
            }
        }

        #endregion

        #region Value indexing functions

        int GetLocationHash(int i, int j)
        {
            // This is a row-major linear index. For example, (2,3) in 5 columns gives 13. It can
            // overflow int for very large matrices.
            return this.sizedim1 * i + j;
        }

        unsafe void DecodeLocationHash(int hash, int* i, int* j)
        {
            *i = hash / sizedim1;
            *j = hash % sizedim1;
        }

        /// <summary>
        /// Returns a copy of a row vector from a sparse matrix without trigging a densification op.
        /// </summary>
        /// <param name="rowidx"></param>
        /// <returns></returns>
        public virtual unsafe ISparseArray<bool> GetRowSparse(int rowidx)
        {
            CheckRowIndex(rowidx);

            int start, runLength; int[] rowBeginLocal = this.rowBegin;
            start = (rowBeginLocal)[rowidx];
            runLength = (rowBeginLocal)[rowidx + 1] - start;
            IndexBuffer tmpColIndx;
            IndexBuffer curColIndx = this.colIndx;
            // The buffer is built over the existing storage at offset start, and the constructor's
            // sorted path copies it into the new vector.
            tmpColIndx = new IndexBuffer(start, curColIndx.pMem, runLength);
            return new ConcreteSparseBoolMatrix2(sizedim1,
                                          tmpColIndx,
                                          val.GetRange(start, runLength), true);
        }

        /// <summary>
        /// Returns a copy of a column vector from a sparse matrix without trigging a densification op.
        /// </summary>
        /// <param name="colidx"></param>
        /// <returns></returns>
        public virtual ISparseArray<bool> GetColSparse(int colidx)
        {
            int cellIndex;
            CheckColIndex(colidx);
            ConcreteSparseBoolMatrix2 arr = new ConcreteSparseBoolMatrix2(sizedim0, 1);
            using (SortedInsertor inserter = new SortedInsertor(arr))
            {
                for (int rowidx = 0; rowidx < sizedim0; rowidx++) // this could be really slow if sizedim0 is large and the number of non-zeros in each row is small
                {
                    int start, runLength; int[] rowBeginLocal = this.rowBegin;
                    start = rowBeginLocal[rowidx];
                    runLength = rowBeginLocal[rowidx + 1] - start;
                    if (runLength > 0)
                    {
                        cellIndex = colIndx.BinarySearch(start, runLength, colidx, null);
                        if (cellIndex >= 0) // add non-zero result
                        {
                            inserter.Insert(rowidx, 0, val[cellIndex]);
                        }
                    }
                    else if (rowBegin[rowidx] == CountCells)
                        break;
                }
            }
            return arr;
        }

        /// <summary>
        /// Returns a copy of a row/column vector from a sparse matrix without trigging a densification op.
        /// </summary>
        /// <param name="rowsToGet"></param>
        /// <returns></returns>
        /// Note that the current implementation constructor sorts columns in ascending order,
        /// which limits performance when the user expects rows not in ascending order.
        public virtual unsafe ISparseArray<bool> GetRowsSparse(IList<int> rowsToGet)
        {
            // Between 1 and sizedim0 rows may be requested. Repeated or unordered row numbers are
            // copied in the order given.
            if (rowsToGet.Count > sizedim0 || rowsToGet.Count == 0)
                throw new ArgumentException(ArrayExceptStrings.invalidSize);
            ConcreteSparseBoolMatrix2 arr = new ConcreteSparseBoolMatrix2(rowsToGet.Count, sizedim1);
            (arr).rowBegin[0] = 0;
            for (int i = 0; i < rowsToGet.Count; i++)
            {
                int rowidx = rowsToGet[i], runLength;
                CheckRowIndex(rowidx);
                int[] rowBeginLocal = this.rowBegin;
                int start = rowBeginLocal[rowidx];
                runLength = rowBeginLocal[rowidx + 1] - start;
                IndexBuffer tmpColIndx;
                IndexBuffer curColIndx = this.colIndx;
                tmpColIndx = new IndexBuffer(start, curColIndx.pMem, runLength);
                arr.colIndx.AddRange(tmpColIndx.pMem, tmpColIndx.Count);
                (arr).val.AddRange(this.val.GetRange(start, runLength));
                (arr).rowBegin[i + 1] = (arr).CountCells;
            }
            return arr;
        }

        /// <summary>
        /// Returns a copy of a row/column vector from a sparse matrix without trigging a densification op.
        /// </summary>
        /// Note that the current implementation constructor sorts columns in ascending order,
        /// which limits performance when the user expects rows not in ascending order.
        public virtual ISparseArray<bool> GetColsSparse(IList<int> colsToGet)
        {
            int i, j, cellIndex;
            if (colsToGet.Count > sizedim1 || colsToGet.Count == 0)
                throw new ArgumentException(ArrayExceptStrings.invalidSize);
            ConcreteSparseBoolMatrix2 arr = new ConcreteSparseBoolMatrix2(sizedim0, colsToGet.Count);
            using (SortedInsertor inserter = new SortedInsertor(arr))
            {
                // The result's columns follow the order of colsToGet. SortedInsertor needs j to
                // rise inside each row, and it does, since j is the loop counter.
                for (i = 0; i < sizedim0; i++) // this could be really slow if sizedim0 is large and the number of non-zeros in each row is small
                {
                    int start, runLength, colIdx;
                    int[] rowBeginLocal = this.rowBegin;
                    for (j = 0; j < colsToGet.Count; j++)
                    {
                        colIdx = colsToGet[j];
                        CheckColIndex(colIdx);
                        start = rowBeginLocal[i];
                        runLength = rowBeginLocal[i+ 1] - start;
                        if (runLength > 0)
                        {
                            cellIndex = colIndx.BinarySearch(start, runLength, colIdx, null);
                            if (cellIndex >= 0) // add non-zero result
                            {
                                inserter.Insert(i, j, val[cellIndex]);
                            }
                        }
                        else if (rowBegin[i] == CountCells)
                            break;
                    }
                }
            }
            return arr;
        }
        #endregion


        /// <summary>
        /// Get the value stored at the linear index <paramref name="cellIndex"/>.
        /// </summary>
        public virtual bool GetCellValue(int cellIndex)
        {
            int valCount;
            // cellIndex is a position in the stored-cell list, not a matrix position. Any position
            // outside it reads as false.
            if (cellIndex >= 0 && cellIndex < (valCount = val.Count))
            {
                return val[cellIndex];
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the linear index into the Value Array of the entry at row <paramref name="i"/> and column <paramref name="j"/>.
        /// </summary>
        public virtual int GetCellIndex(int i, int j)
        {
            CheckRowIndex(i);
            CheckColIndex(j);
            int start;
            int[] rowBeginLocal = this.rowBegin;
            start = rowBeginLocal[i];
            return colIndx.BinarySearch(start, rowBeginLocal[i + 1] - start, j, null);
        }

        /// <summary>    
        /// Returns the number of elements in the specified row.
        /// </summary>
        public virtual int RowLength(int row)
        {
            CheckRowIndex(row);
            int[] rowBeginLocal = this.rowBegin;
            return rowBeginLocal[row + 1] - rowBeginLocal[row];
        }

        /// <summary>
        /// Returns the number of elements in the specified column.
        /// </summary>
        public virtual int ColumnLength(int col)
        {
            int rowPtr;
            int cnt = 0;
            CheckColIndex(col);
            // Every stored cell is scanned, because the row-major layout has no per-column index.
            for (rowPtr = 0; rowPtr < colIndx.Count; rowPtr++) // slow, but this is for completeness sake.
                if (colIndx[rowPtr] == col)
                    cnt++;
            return cnt;
        }

        /// <summary>
        /// Swaps rows <paramref name="row1"/> and <paramref name="row2"/>.
        /// </summary>
        public virtual void SwapRows(int row1, int row2)
        {
            CheckRowIndex(row1);
            CheckRowIndex(row2);

            if (row1 != row2)
            {
                // The rows are ordered so that row1 comes before row2 in storage, which the block
                // moves below rely on.
                if (row1 > row2)
                {
                    int largerRow; 
                    largerRow = row1;
                    row1 = row2;
                    row2 = largerRow;
                }

                int rowLength;
                int curIdx1, curIdx2;
                int diff, p;
                int[] rowStart;
                int row1RunLength, row2RunLength;
                int i;

                rowStart = this.rowBegin;
                curIdx1 = rowStart[row1];
                curIdx2 = rowStart[row2];
                row1RunLength = rowStart[row1 + 1] - curIdx1;
                row2RunLength = rowStart[row2 + 1] - curIdx2;

                i = Math.Min(row1RunLength, row2RunLength);
                // The first min(len1,len2) cells are swapped in place. Columns within each row
                // keep their order.
                if (i > 0) // Swap member to member.
                {
                    do
                    {
                        bool t1;
                        int t2;
                        t1 = val[curIdx1];
                        val[curIdx1] = val[curIdx2];
                        val[curIdx2] = t1;
                        t2 = colIndx[curIdx1];
                        colIndx[curIdx1] = colIndx[curIdx2];
                        colIndx[curIdx2] = t2;
                        curIdx1++;
                        curIdx2++;
                    } while (--i > 0);
                }

                diff = Math.Abs(row2RunLength - row1RunLength);
                if (diff > 0) // Now move any remaining elements.
                {
                    bool[] movedValues;
                    int[] movedColumns;
                    movedValues = new bool[diff];
                    movedColumns = new int[diff];
                    if (row1RunLength > row2RunLength)
                    {
                        // Row1 is longer: its extra tail is cut out and reinserted just before
                        // row2's end. The removal has already shifted row2 left by diff, hence
                        // curIdx2-diff.
                        val.CopyTo(curIdx1, movedValues, 0, diff);
                        colIndx.CopyTo(curIdx1, movedColumns, 0, diff);
                        val.RemoveRange(curIdx1, diff);
                        colIndx.RemoveRange(curIdx1, diff);
                        val.InsertRange(curIdx2 - diff, movedValues);
                        colIndx.InsertRange(curIdx2 - diff, movedColumns);
                        diff = -diff;
                    }
                    else if (row2RunLength > row1RunLength)
                    {
                        // Row2 is longer: its extra tail moves to the end of the new row1 region,
                        // right after the swapped cells.
                        val.CopyTo(curIdx2, movedValues, 0, diff);
                        colIndx.CopyTo(curIdx2, movedColumns, 0, diff);
                        val.RemoveRange(curIdx2, diff);
                        colIndx.RemoveRange(curIdx2, diff);
                        val.InsertRange(curIdx1, movedValues);
                        colIndx.InsertRange(curIdx1, movedColumns);
                    }

                    // Every row start after row1, up to and including row2, shifts by diff. That
                    // is negative when row1 was longer and positive otherwise.
                    p = row1 + 1;
                    if (p <= row2)
                    {
                        do
                        {
                            (rowStart = this.rowBegin)[p] += diff;
                        } while (++p <= row2);
                    }
                }
            }
        }

        /// <summary>
        /// Removes elements declared in the Cell Array that are actually zero.
        /// Lowers internal CellArray size, which also improves speed.
        /// </summary>
        public virtual void RemoveZeros()
        {
            int k = 0, i = 0;
            int curRow, row;
            int curIdx, newEntries, newSize;
            int[] arr;
            int colcount = CountCells;
            for (row = 0; row < sizedim0; row++)
            {
                curIdx = (arr = this.rowBegin)[row];
                i = curIdx;
                (arr)[row] = curIdx - k;
                if (i < rowBegin[row + 1])
                    do
                    {
                        // True cells are kept and packed forward over the gaps. False cells just
                        // add to the removal count.
                        if (val[i])
                        {
                            if (k > 0)
                            {
                                curRow = i - k;
                                val[curRow] = val[i];
                                colIndx[curRow] = colIndx[i];
                            }
                        }
                        else
                            k++;
                    } while (++i < rowBegin[row + 1]);
            }
            arr = this.rowBegin;
            // The end sentinel shrinks by the total removed, and the now-unused tail of the
            // buffers is trimmed.
            arr[i = sizedim0] = arr[i] - k;
            newEntries = colcount - k;
            val.RemoveRange(newEntries, k);
            colIndx.RemoveRange(newEntries, k);
        }

        /// <summary>
        /// Add a the input value to the designated cell in the array.
        /// Safe to call from a non-constant loop.
        /// </summary>
        /// <param name="i">0-based i index of cell to set.</param>
        /// <param name="j">0-based j index of cell to set.</param>
        /// <param name="val">New cell value.</param>
        public virtual void AccumulateValue(int i, int j, bool val)
        {
            if (this.accumVals == null)
                this.accumVals = new System.Collections.Generic.SortedDictionary<int, bool>();

            CheckRowIndex(i);
            CheckColIndex(j);
            // Pending writes are kept in a SortedDictionary by row-major index, so later writes to
            // the same cell replace earlier ones and commit happens in insertion order.
            int idx = this.sizedim1 * i + j;
            if (this.accumVals.ContainsKey(idx))
                this.accumVals[idx] = val;
            else
                this.accumVals.Add(idx, val);
        }
        /// <summary>
        /// Add a the input value to the designated cell in the array.
        /// Safe to call from a non-constant loop.
        /// </summary>
        /// <param name="idx">0-based linear index of cell to set.</param>
        /// <param name="val">New cell value.</param>
        public virtual void AccumulateValue(int idx, bool val)
        {
            if (sizedim0 == 1)
                AccumulateValue(0, idx, val);
            else
                AccumulateValue(idx, 0, val);
        }
        /// <summary>
        /// Commit the values to the arrays. 
        /// Not thread safe.
        /// </summary>
        public virtual void CommitValues()
        {
            bool aVal;
            int i, j, curIdx;
            int nextRow, lastRow;
            SortedInsertor insertor = null;

            if (this.accumVals != null)
            {
                lastRow = 0; nextRow = 1;
                // Existing cells are merged into the pending writes without overwriting them, so
                // accumulated values take precedence.
                for (i = 0; i < CountCells; i++)
                {
                    // Moves forward to the row that owns cell i, passing over empty rows.
                    if (i >= rowBegin[nextRow])
                    {
                        while (nextRow <= sizedim0)
                            if (i < rowBegin[++nextRow])
                                break;
                    }
                    curIdx = colIndx[i];
                    j = this.sizedim1 * (nextRow - 1) + curIdx;
                    if (!this.accumVals.ContainsKey(j))
                        this.accumVals.Add(j, val[i]);
                }
                colIndx.Clear();
                val.Clear();
                System.Array.Clear(rowBegin, 0, sizedim0 + 1);
                // Storage is rebuilt with capacity rounded up to a multiple of 131072, and keys
                // are inserted in ascending order, which gives sorted CSR.
                colIndx.Capacity = (int)(this.accumVals.Count + 0x1ffffL) & -131072;
                val.Capacity = (int)(this.accumVals.Count + 0x1ffffL) & -131072;

                using (SortedInsertor tmpIns = new SortedInsertor(this))
                {
                    insertor = tmpIns;
                    foreach (int key in this.accumVals.Keys)
                    {
                        int tmpRow = key, tmpDim1 = this.sizedim1;
                        curIdx = (tmpRow / tmpDim1);
                        int tmpCol = tmpRow % tmpDim1;
                        insertor.Insert(curIdx, tmpCol, this.accumVals[key]);
                    }
                    // Cleared inside the using block so a later commit starts fresh.
                    // FinishTransaction still runs when the block ends.
                    this.accumVals = null;
                }
            }
        }
        #region IArray<bool> Members

        /// <summary>
        /// Take the contents of a table of labeled entries and copy the corresponding value from this sparse array
        /// into a dense one element wide in the secondary  dimension.  No internal checks, and no
        /// bounds checking is performed for efficiency.
        /// </summary>
        /// <param name="entries"></param>
        public virtual IArray<bool> GetEntries(IEnumerable<IArrayEntry> entries)
        {
            IArrayEntry entry;
            IEnumerator<IArrayEntry> enumerator;
            List<bool> curResult = new List<bool>();
            enumerator = entries.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {

                    int i, j;
                    int index0;
                    int index1;
                    entry = enumerator.Current;
                    index0 = entry.Row;
                    CheckRowIndex(index0);
                    index1 = entry.Col;
                    CheckColIndex(index1);
                    curResult.Add(this.Get(entry.Row, entry.Col));
                }
            } finally {
                enumerator.Dispose();
            }
            // The results come back in the order the entries were enumerated.
            return new ConcreteSparseBoolMatrix2(curResult);
        }

        /// <summary>
        /// Take the contents of a table of entries and set the corresponding set of values to the input value.  No internal checks, and no
        /// bounds checking is performed for efficiency.
        /// </summary>
        /// <param name="entries"></param>
        /// <param name="value"></param>
        public virtual void SetEntries(bool value, IEnumerable<IArrayEntry> entries)
        {
            IArrayEntry entry;
            IEnumerator<IArrayEntry> enumerator;
            enumerator = entries.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {

                    int i, j;
                    int index0;
                    int index1;
                    entry = enumerator.Current;
                    index0 = entry.Row;
                    CheckRowIndex(index0);
                    index1 = entry.Col;
                    CheckColIndex(index1);

                    this.Set(entry.Row, entry.Col, value);
                }
            } finally {
                enumerator.Dispose();
            }
        }

        /// <summary>
        /// <para>Gets an IEnumerable interface to a list of IArray&lt;T&gt; elements, each corresponding to a row of the array, suitable for use in a “foreach“ block.</para>
        /// </summary>
        /// <returns>a list of column-major elements of the SubMatrix.</returns>
        /// <remarks>
        /// </remarks>
        public virtual IEnumerable<IArray<bool>> Rows
        {
            get
            {
                return new SparseBoolMatrix2.RowEnumerator(this);
            }
        }

        /// <summary>
        /// <para>Gets an IEnumerable interface to a list of IArray&lt;T&gt; elements, each corresponding to a column of the array, suitable for use in a “foreach“ block.</para>
        /// </summary>
        /// <returns>a list of column-major elements of the SubMatrix.</returns>
        /// <remarks>
        /// </remarks>
        public virtual IEnumerable<IArray<bool>> Cols
        {
            get
            {
                return new SparseBoolMatrix2.ColEnumerator(this);
            }
        }

        /// <summary>
        /// <para>Gets an IEnumerable interface to a list of ArrayEntry&lt;T&gt; elements in no particular order suitable for use in a “foreach“ block.</para>
        /// </summary>
        /// <returns>a list of elements and their locations in the array.</returns>
        /// <remarks>
        /// Using the alternate 1-d access pattern for the individual elements, it is possible to (ab)use this enumeration to do
        /// forward and backwards stepping along each row, each column, or the Matrix as a whole by sorting the arrays in a different way.
        /// </remarks>
        public virtual IEnumerable<ArrayEntry<bool>> Elements
        {
            get
            {
                return new SparseBoolMatrix2.SparseArrayElementEnumerator(this);
            }
        }

        /// <summary>
        /// <para>Gets an IEnumerable interface to a list of ArrayEntry&lt;T&gt; elements in no particular order suitable for use in a “foreach“ block.</para>
        /// </summary>
        /// <returns>a list of elements and their locations along a column in the underlying matrix.</returns>
        public virtual IEnumerable<ArrayEntry<bool>> ColumnElements(int colidx)
        {
            CheckColIndex(colidx);
            return new SparseBoolMatrix2.SparseArrayColumnEnumerator(colidx, this);
        }

        /// <summary>
        /// <para>Gets an IEnumerable interface to a list of ArrayEntry&lt;T&gt; elements in no particular order suitable for use in a “foreach“ block.</para>
        /// </summary>
        /// <returns>a list of elements and their locations along a row in the underlying matrix.</returns>
        public virtual IEnumerable<ArrayEntry<bool>> RowElements(int rowidx)
        {
            CheckRowIndex(rowidx);
            return new SparseBoolMatrix2.SparseArrayRowEnumerator(rowidx, this);
        }


        /// <summary>
        ///     <para>Gets an IEnumerable interface to a list of IArray&lt;T&gt; interfaces each representing a linear slice along the specified dimension, suitable for use in a “foreach“ block.</para>
        /// </summary>
        /// <returns>A list of lower-dimensional slices along the specified dimension.</returns>
        /// <remarks>
        ///     Not supported for sparse arrays.
        /// </remarks>
        public virtual IEnumerable<IArray<bool>> AlongDim(int dim)
        {
            throw new NotImplementedException();
        }

        public virtual IEnumerator<bool> GetEnumerator()
        {
            return new SparseBoolMatrix2.SparseArrayEnumerator(this);
        }

        public virtual System.Collections.IEnumerator GetEnumeratorObj()
        {
            return new SparseBoolMatrix2.SparseArrayEnumerator(this);
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }

        #endregion

        #region System.Collections.Generic.IList<Object> and System.Collections.IList

        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// This property always returns 'this'.
        /// </summary>
        public virtual object SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread safe).
        /// This property always returns false.
        /// </summary>
        public virtual bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Copies the entire BOOL array to a one-dimensional <see cref="System.Array"/> instance, starting at the specified <paramref name="startIndex"/> in the array.
        /// Unsupported for Sparse arrays.
        /// </summary>
        /// <param name="arr">The one-dimensional <see cref="System.Array"/>  that is the destination of the elements copied from the collection.</param>
        /// <param name="startIndex">The zero-based index where copying begins.</param>
        void System.Collections.ICollection.CopyTo(System.Array arr, int startIndex)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        /// <summary>
        /// Adds an item to the <see cref="IList"/> bool BOOL array.
        /// Always throws IllegalOp exception, as resizing is not supported for fixed-size arrays.
        /// </summary>
        /// <param name="val">The <see cref="Object"/> to add to the <see cref="IList"/>.</param>
        public virtual int Add(Object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        /// <summary>
        /// Removes all items from the <see cref="IList"/> bool BOOL array.
        /// Always throws IllegalOp exception, as resizing is not supported for fixed-size arrays.
        /// </summary>
        public virtual void Clear()
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        /// <summary>
        /// Determines whether the <see cref="IList"/> bool BOOL array contains a specific value.
        /// Unsupported for Sparse arrays.
        /// </summary>
        /// <returns>true if the <see cref="Object"/> is found in the <see cref="IList"/>; otherwise, false.</returns>
        /// <param name="val">The <see cref="Object"/> to locate in the <see cref="IList"/>.</param>
        bool System.Collections.IList.Contains(Object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        /// <summary>
        /// Gets or sets the element at the specified index <paramref name="index"/>.
        /// Unsupported for Sparse arrays.
        /// </summary>
        Object System.Collections.IList.this[int index]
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

        /// <summary>
        /// Determines the index of a specific item in the <see cref="IList"/>.
        /// Unsupported for Sparse arrays.
        /// </summary>
        /// <returns>The index of <paramref name="val"/> if found in the list; otherwise, -1.</returns>
        /// <param name="val">The <see cref="Object"/> to locate in the <see cref="IList"/>.</param>
        public virtual int IndexOf(Object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        /// <summary>
        /// Inserts an item to the <see cref="IList"/> at the specified index <paramref name="index"/>.
        /// Always throws IllegalOp exception, as resizing is not supported for fixed-size arrays.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="val"/> should be inserted.</param>
        /// <param name="val">The object to insert into the <see cref="IList"/>.</param>
        public virtual void Insert(int index, Object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="IList"/>.
        /// Always throws IllegalOp exception, as resizing is not supported for fixed-size arrays.
        /// </summary>
        /// <param name="val">The object to remove from the <see cref="IList"/>.</param>
        public virtual void Remove(Object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        /// <summary>
        /// Removes the <see cref="IList"/> item at the specified index <paramref name="index"/>.
        /// Always throws IllegalOp exception, as resizing is not supported for fixed-size arrays.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public virtual void RemoveAt(int index)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="IList"/> bool BOOL array.
        /// </summary>
        public virtual int Count
        {
            get { return size0 * size1; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance of the BOOL array is read-only.
        /// </summary>
        /// <returns>true if the BOOL array is read-only; otherwise, false.</returns>
        /// <remarks>BOOL arrays are not read-only unless explicitly set as such</remarks>
        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Returns whether the BOOL Collection is fixed size.
        /// </summary>
        /// <returns>Always returns true, as sparse array collections are fixed size.</returns>
        public virtual bool IsFixedSize
        {
            get { return true; }
        }

        #endregion

        #region System.Collections.Generic.IList<Object> Members

        /// <summary>
        /// Adds an item to the System.Collections.Generic.ICollection&lt;T&gt;.
        /// Always throws IllegalOp exception, as resizing is not supported for fixed-size arrays.
        /// </summary>
        void System.Collections.Generic.ICollection<bool>.Add(bool val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        /// <summary>
        /// Removes all items from the System.Collections.Generic.ICollection&lt;T&gt;
        /// Always throws IllegalOp exception, as resizing is not supported for fixed-size arrays.
        /// </summary>
        void System.Collections.Generic.ICollection<bool>.Clear()
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        /// <summary>
        /// Determines whether the System.Collections.Generic.ICollection&lt;T&gt; contains a specific value.
        /// Unsupported for Sparse arrays.
        /// </summary>
        /// <returns>true if val is found in the System.Collections.Generic.ICollection&lt;T&gt;; otherwise, false.</returns>
        public virtual bool Contains(bool val)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        /// <summary>
        /// Copies the System.Collections.Generic.ICollection&lt;T&gt; to a System.Array, starting at startIndex.
        /// Unsupported for Sparse arrays.
        /// </summary>
        /// <param name="arr">The one-dimensional array that is the destination of the elements copied from System.Collections.Generic.ICollection&lt;T&gt;. The System.Array must have zero-based indexing.</param>
        /// <param name="startIndex">The zero-based index in array at which copying begins.</param>
        public virtual void CopyTo(bool[] arr, int startIndex)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        /// <summary>
        /// Determines the index of a specific item in the System.Collections.Generic.IList&lt;T&gt;.
        /// Unsupported for Sparse arrays.
        /// </summary>
        /// <returns>The index of val if found in the list; otherwise, -1.</returns>
        int System.Collections.Generic.IList<bool>.IndexOf(bool val)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        /// <summary>
        /// Inserts an item to the System.Collections.Generic.IList&lt;T&gt; at the specified index.
        /// Always throws IllegalOp exception, as resizing is not supported for fixed-size arrays.
        /// </summary>
        /// <param name="index">The zero-based index at which val should be inserted.</param>
        /// <param name="val">The object to insert into the System.Collections.Generic.IList&lt;T&gt;.</param>
        void System.Collections.Generic.IList<bool>.Insert(int index, bool val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the System.Collections.Generic.ICollection&lt;T&gt;.
        /// Always throws IllegalOp exception, as resizing is not supported for fixed-size arrays.
        /// </summary>
        bool System.Collections.Generic.ICollection<bool>.Remove(bool val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        /// <summary>
        /// Removes the System.Collections.Generic.IList&lt;T&gt; item at the specified index.
        /// Always throws IllegalOp exception, as resizing is not supported for fixed-size arrays.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        void System.Collections.Generic.IList<bool>.RemoveAt(int index)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        #endregion

        #region IArrayAccessor<bool>
        /// <summary>
        /// Linearly indexes elements in the BOOL array.  Name in the .NET runtime is "Item".
        /// </summary>
        /// <param name="entry">Entry to retrieve.  Name in the .NET runtime is "index".</param>
        /// <returns>Element at the linear offset given by the internal offset calculation</returns>
        public virtual bool this[IArrayEntry entry]
        {
            get
            {
                int row;
                int col;
                row = entry.Row;
                col = entry.Col;
                CheckRowIndex(row);
                CheckColIndex(col);
                return this.Get(row, col);
            }
            set
            {
                int row;
                int col;
                row = entry.Row;
                col = entry.Col;
                CheckRowIndex(row);
                CheckColIndex(col);
                this.Set(row, col, value);
            }
        }

        /// <summary>
        /// 2D-access to the BOOL array.
        /// </summary>
        /// <param name="indices">The list of indices of the element to access.</param>
        /// <returns>BOOL value.</returns>
        public virtual bool this[IList<int> indices]
        {
            get
            {
                if ((sizedim0 == 1 || sizedim1 == 1))
                {
                    if (indices.Count != 1)
                        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                    return this[indices[0]];
                }
                if (indices.Count == 2)
                    return this[indices[0], indices[1]];
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
            }
            set
            {
                if ((sizedim0 == 1 || sizedim1 == 1))
                {
                    if (indices.Count != 1)
                        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                    this[indices[0]] = value;
                    return;
                }
                if (indices.Count == 2)
                {
                    this[indices[0], indices[1]] = value;
                    return;
                }
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
            }
        }

        /// <summary>
        /// Linear indexer to the array.
        /// </summary>
        /// <param name="idx">Index number, 0-based.</param>
        /// <returns>BOOL value.</returns>
        public virtual bool this[int idx]
        {
            get
            {
                if (!(sizedim0 == 1 || sizedim1 == 1))
                    throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
                CheckIndex(idx);
                // For a row vector the index selects a column. For a column vector it selects a
                // row.
                return sizedim0 == 1 ? this.Get(0, idx) : this.Get(idx, 0);
            }
            set
            {
                if (!(sizedim0 == 1 || sizedim1 == 1))
                    throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
                CheckIndex(idx);
                if (sizedim0 == 1)
                    this.Set(0, idx, value);
                else // must be that sizedim1 == 1
                    this.Set(idx, 0, value);
            }
        }

        /// <summary>
        /// 2D-indexer
        /// </summary>
        /// <param name="idx0">Index into Row dimension, 0-based.</param>
        /// <param name="idx1">Index into Column dimension, 0-based.</param>
        /// <returns></returns>
        /// <value>BOOL value.</value>
        public virtual bool this[int idx0, int idx1]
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

        #endregion

        #region IArray<bool>

        /// <summary>
        /// Copy-based „▒slice“▒ (sub-matrix) operator.  Supports stepping.
        /// </summary>
        public virtual IArray<bool> GetSliceDeep(IList<ISlice> slices)
        {
            int i, j;
            ISlice curSlice;

            if (sizedim0 == 1 || sizedim1 == 1)
            {
                if (slices.Count != 1)
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                curSlice = slices[0];
                if (sizedim0 == 1)
                    return GetSliceDeep(0, 0, 1, curSlice.Start(sizedim1), curSlice.Stop(sizedim1), curSlice.Step());
                else // sizedim1 == 1
                    return GetSliceDeep(curSlice.Start(sizedim0), curSlice.Stop(sizedim0), curSlice.Step(), 0, 0, 1);
            }

            if (slices.Count == NumDim)
            {
                curSlice = slices[0];
                i = curSlice.Start(sizedim0); j = curSlice.Stop(sizedim0);
                int k, l;
                ISlice slice2;
                slice2 = slices[1];
                k = slice2.Start(sizedim1); l = slice2.Stop(sizedim1);
                return GetSliceDeep(i, j, curSlice.Step(),
                    k, l, slice2.Step());

            }
            throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
        }

        /// <summary>
        /// Copy-based „▒slice“▒ (sub-matrix) operator.  Supports stepping.
        /// </summary>
        /// <param name="firstRow">First included row-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastRow">Last included row-index of the slice to get, 0-based and inclusive.</param>
        /// <param name="stepRow">Step size in the row-dimension.</param>
        /// <param name="firstCol">First included column-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastCol">Last included column-index of the slice to get, 0-based and inclusive.</param>
        /// <param name="stepCol">Step size in the column-dimension.</param>
        public virtual IArray<bool> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            int i, j, n, t, s, curVal, step;
            int rows = sizedim0;
            int cols = sizedim1;
            // Negative bounds count from the end. For example, -1 on 5 rows means row 4.
            curVal = firstRow; if (firstRow < 0) firstRow = rows + firstRow;
            int stop0 = lastRow; if (lastRow < 0) stop0 = rows + lastRow;
            curVal = firstCol; if (firstCol < 0) firstCol = cols + firstCol;
            int stop1 = lastCol; if (lastCol < 0) stop1 = cols + lastCol;
            NativeHelpers.CheckSliceBounds(firstRow, stop0, stepRow, rows, firstCol, stop1, stepCol, cols);
            // The count is inclusive of both ends. For example, rows 1 to 7 in steps of 3 give 3
            // rows: 1, 4 and 7.
            int numRepeatsRow = (stop0 - firstRow) / stepRow + 1;
            int numRepeatsCol = (stop1 - firstCol) / stepCol + 1;
            ConcreteSparseBoolMatrix2 ret = new ConcreteSparseBoolMatrix2(numRepeatsRow, numRepeatsCol);
            using (SortedInsertor inserter = new SortedInsertor(ret))
            {
                curVal = firstRow;
                if (stepCol > 0)
                {
                    for (i = 0; i < numRepeatsRow; i++)
                    {
                        int curColIdx1, curEle, curCol2;
                        int curEle2, limitRowIdx;
                        curEle = rowBegin[curVal];
                        limitRowIdx = rowBegin[curVal + 1];
                        if (curEle < limitRowIdx)
                        {
                            curCol2 = firstCol; j = 0;
                            for (; j < numRepeatsCol; j++)
                            {
                                // Stored columns below the target are skipped. Because targets
                                // rise, the cursor never needs to move back within the row.
                                if (colIndx[curEle] < curCol2)
                                {
                                    while (true)
                                    {
                                        if (++curEle >= limitRowIdx)
                                            break;
                                        if (!(colIndx[curEle] < curCol2))
                                            break;
                                    }
                                }
                                // If the row runs out of cells, no later target in this row can
                                // match.
                                if (curEle >= limitRowIdx)
                                    break;
                                curEle2 = colIndx[curEle];
                                if (curEle2 == curCol2)
                                {
                                    if (!IsNull(val[curEle]))
                                        inserter.Insert(i, j, val[curEle]);
                                }
                                curCol2 += stepCol;
                            }

                        }
                        curVal += stepRow;
                    }
                }
                else
                {
                    for (i = 0; i < numRepeatsRow; i++)
                    {
                        int curColIdx1, curEle, curCol2;
                        int curEle2, limitRowIdx;
                        // With a negative column step, targets fall, so the row is walked from its
                        // last cell backwards.
                        curEle = rowBegin[curVal + 1] - 1;
                        limitRowIdx = rowBegin[curVal];
                        if (limitRowIdx < rowBegin[curVal + 1])
                        {
                            curCol2 = firstCol; j = 0;
                            for (; j < numRepeatsCol; j++)
                            {
                                if (colIndx[curEle] > curCol2)
                                {
                                    while (true)
                                    {
                                        if (--curEle < limitRowIdx)
                                            break;
                                        if (!(colIndx[curEle] > curCol2))
                                            break;
                                    }
                                }
                                if (curEle < limitRowIdx)
                                    break;
                                curEle2 = colIndx[curEle];
                                if (curEle2 == curCol2)
                                {
                                    if (!IsNull(val[curEle]))
                                        inserter.Insert(i, j, val[curEle]);
                                }
                                curCol2 += stepCol;
                            }

                        }
                        curVal += stepRow;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Copy-based „▒slice“▒ (sub-matrix) operator.
        /// </summary>
        /// <param name="firstRow">First included row-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastRow">Last included row-index of the slice to get, 0-based and inclusive.</param>
        /// <param name="firstCol">First included column-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastCol">Last included column-index of the slice to get, 0-based and inclusive.</param>
        public virtual IArray<bool> GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return GetSliceDeep(firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        /// <summary>
        /// Copy-based „▒slice“▒ (sub-matrix) operator.  Supports stepping, only defined for vectors.
        /// </summary>
        /// <param name="firstIndex">First included index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastIndex">Last included row-index of the slice to get, 0-based and inclusive.</param>
        public virtual IArray<bool> GetSliceDeep(int firstIndex, int lastIndex)
        {
            return GetSliceDeep(firstIndex, lastIndex, 1);
        }

        /// <summary>
        /// Copy-based „▒slice“▒ (sub-matrix) operator.  
        /// </summary>
        /// <param name="firstIndex">First index to get, 0-based and exclusive.</param>
        /// <param name="lastIndex">Last index to get, 0-based and inclusive.</param>
        /// <param name="step">Step size to use.</param>
        public virtual IArray<bool> GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            int i, j;
            List<int> list;
            int numrepeats, curIdx, curIdx2, curVal;
            long arraylength;
            bool isTall;


            if (sizedim0 == 1 || sizedim1 == 1)
            { }
            else
                throw new System.NotImplementedException(ArrayExceptStrings.supportedOnly1D);

            int curDim = sizedim1;
            if ((isTall = (curDim == 1)) == true)
                curDim = sizedim0;
            arraylength = curDim;
            curIdx = firstIndex; if (firstIndex < 0) curIdx = (int)arraylength + firstIndex;
            curIdx2 = lastIndex; if (lastIndex < 0) curIdx2 = (int)arraylength + lastIndex;
            NativeHelpers.CheckSliceBounds(curIdx, curIdx2, step, arraylength);
            // For example, indices 2 to 8 in steps of 3 give 3 entries: 2, 5 and 8.
            numrepeats = 1 + ((curIdx2 - curIdx) / step);

            list = new List<int>(numrepeats);
            curVal = curIdx;
            if (numrepeats > 0)
            {
                i = 0;
                do
                {
                    list.Add(curVal);
                    curVal += step;
                } while (--numrepeats > 0);
            }
            // A column vector is sliced by picking rows. A row vector is sliced by picking
            // columns.
            if (isTall)
                return GetRowsSparse(list);
            return GetColsSparse(list);
        }
        /// <summary>
        /// Copy-based „▒slice“▒ (sub-matrix) operator.  Supports stepping.
        /// </summary>
        /// <param name="slices"> A list of ISlice types.  </param>
        /// <returns>The new array.</returns>
        public virtual IArray<bool> GetSlice(IList<ISlice> slices)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        /// <summary>
        /// Copy-based „▒slice“▒ (sub-matrix) operator.  Supports stepping.
        /// </summary>
        /// <param name="firstRow">First included row-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastRow">Last included row-index of the slice to get, 0-based and inclusive.</param>
        /// <param name="stepRow">Step size in the row-dimension.</param>
        /// <param name="firstCol">First included column-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastCol">Last included column-index of the slice to get, 0-based and inclusive.</param>
        /// <param name="stepCol">Step size in the column-dimension.</param>
        public virtual IArray<bool> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        /// <summary>
        /// Copy-based „▒slice“▒ (sub-matrix) operator.  Only supports stepping forward.
        /// </summary>
        /// <param name="firstRow">First included row-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastRow">Last included row-index of the slice to get, 0-based and inclusive.</param>
        /// <param name="firstCol">First included column-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastCol">Last included column-index of the slice to get, 0-based and inclusive.</param>
        public virtual IArray<bool> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        /// <summary>
        /// Copy-based „▒slice“▒ (sub-matrix) operator.  
        /// </summary>
        /// <param name="firstIndex">First index to get, 0-based and exclusive.</param>
        /// <param name="lastIndex">Last index to get, 0-based and inclusive.</param>
        /// <param name="step">Step size to use.</param>
        public virtual IArray<bool> GetSlice(int firstIndex, int lastIndex, int step)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        /// <summary>
        /// Copy-based „▒slice“▒ (sub-matrix) operator.  Supports stepping forward.
        /// </summary>
        /// <param name="firstIndex">First index to get, 0-based and exclusive.</param>
        /// <param name="lastIndex">Last index to get, 0-based and inclusive.</param>
        public virtual IArray<bool> GetSlice(int firstIndex, int lastIndex)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        /// <summary>
        /// Copy-based assign to „▒slice“▒ (sub-matrix) operator.  Supports stepping.
        /// </summary>
        /// <param name="value">BOOL value to set the slice to.</param>
        /// <param name="firstRow">First included row-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastRow">Last included row-index of the slice to get, 0-based and inclusive.</param>
        /// <param name="stepRow">Step size in the row-dimension.</param>
        /// <param name="firstCol">First included column-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastCol">Last included column-index of the slice to get, 0-based and inclusive.</param>
        /// <param name="stepCol">Step size in the column-dimension.</param>
        public virtual void SetSlice(bool value, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            int i, j, curRow, rows = sizedim0, cols = sizedim1;
            int radix;
            curRow = firstRow; if (firstRow < 0) firstRow = rows + firstRow;
            int stopRow = lastRow; if (lastRow < 0) stopRow = rows + lastRow;
            curRow = firstCol; if (firstCol < 0) firstCol = cols + firstCol;
            int stopCol = lastCol; if (lastCol < 0) stopCol = cols + lastCol;
            NativeHelpers.CheckSliceBounds(firstRow, stopRow, stepRow, rows, firstCol, stopCol, stepCol, cols);
            int numRepCols;
            int numRepRows = 1 + ((stopRow - firstRow) / stepRow);
            numRepCols = 1 + ((stopCol - firstCol) / stepCol);
            curRow = firstRow;
            for (i = 0; i < numRepRows; i++)
            {
                int top = firstCol;
                for (j = 0; j < numRepCols; j++)
                {
                    // All writes are queued first and applied in one rebuild, instead of one
                    // shifting insert per cell.
                    AccumulateValue(curRow, top, value);
                    top += stepCol;
                }
                curRow += stepRow;
            }
            CommitValues();
        }

        /// <summary>
        /// Copy-based assign to „▒slice“▒ (sub-matrix) operator.  Supports stepping forward.
        /// </summary>
        /// <param name="arrayToCopy">BOOL value to fill the array with.</param>
        /// <param name="firstRow">First included row-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastRow">Last included row-index of the slice to get, 0-based and inclusive.</param>
        /// <param name="stepRow">The number of input cells to check against the value.  Should be fixed at 1.</param>
        /// <param name="firstCol">First included column-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastCol">Last included column-index of the slice to get, 0-based and inclusive.</param>
        /// <param name="stepCol">The number of input cells to check against the value.  Should be fixed at 1.</param>
        public virtual void SetSlice(IArray<bool> arrayToCopy, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            int i, j, curRow, rows = sizedim0, cols = sizedim1;
            int radix; bool cellValue;
            curRow = firstRow; if (firstRow < 0) firstRow = rows + firstRow;
            int stopRow = lastRow; if (lastRow < 0) stopRow = rows + lastRow;
            curRow = firstCol; if (firstCol < 0) firstCol = cols + firstCol;
            int stopCol = lastCol; if (lastCol < 0) stopCol = cols + lastCol;
            NativeHelpers.CheckSliceBounds(firstRow, stopRow, stepRow, rows, firstCol, stopCol, stepCol, cols);
            int numRepRows = 1 + ((stopRow - firstRow) / stepRow);
            int numRepCols = 1 + ((stopCol - firstCol) / stepCol);
            // The source shape must equal the slice's row and column counts.
            if (arrayToCopy.size0 != numRepRows)
                throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
            if (arrayToCopy.size1 != numRepCols)
                throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
            curRow = firstRow;
            for (i = 0; i < numRepRows; i++)
            {
                int left = firstCol;
                for (j = 0; j < numRepCols; j++)
                {
                    cellValue = arrayToCopy[i, j];
                    AccumulateValue(curRow, left, cellValue);
                    left += stepCol;
                }
                curRow += stepRow;
            }
            CommitValues();
        }

        /// <summary>
        /// Copy-based assign to „▒slice“▒ (sub-matrix) operator.  Supports stepping.
        /// </summary>
        /// <param name="value">BOOL value to fill the array with.</param>
        /// <param name="slices">List of IIndexControllers to fill the Matrix.</param>
        public virtual void SetSlice(bool value, IList<ISlice> slices)
        {
            ISlice curSlice;
            if (sizedim0 == 1 || sizedim1 == 1)
            {
                if (slices.Count != 1)
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                curSlice = slices[0];
                if (sizedim0 == 1)
                    SetSlice(value, 0, 0, 1, curSlice.Start(sizedim1), curSlice.Stop(sizedim1), curSlice.Step());
                else // sizedim1 == 1
                    SetSlice(value, curSlice.Start(sizedim0), curSlice.Stop(sizedim0), curSlice.Step(), 0, 0, 1);
                return;
            }

            if (slices.Count == NumDim)
            {
                ISlice vIndxCtrlr;
                curSlice = slices[0];
                vIndxCtrlr = slices[1];
                SetSlice(value, curSlice.Start(sizedim0), curSlice.Stop(sizedim0), curSlice.Step(),
                   vIndxCtrlr.Start(sizedim1), vIndxCtrlr.Stop(sizedim1), vIndxCtrlr.Step());

            }
            else
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
        }

        /// <summary>
        /// 2D copy-based assign to „▒slice“▒ (sub-matrix) operator.  Supports stepping.
        /// </summary>
        /// <param name="arr">A BOOL array whose values will be used to fill the array with.</param>
        /// <param name="slices">List of IIndexControllers to fill the Matrix.</param>
        public virtual void SetSlice(IArray<bool> arr, IList<ISlice> slices)
        {
            ISlice curSlice;
            if (sizedim0 == 1 || sizedim1 == 1)
            {
                if (slices.Count != 1)
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                curSlice = slices[0];
                if (sizedim0 == 1)
                    SetSlice(arr, 0, 0, 1, curSlice.Start(sizedim1), curSlice.Stop(sizedim1), curSlice.Step());
                else // sizedim1 == 1
                    SetSlice(arr, curSlice.Start(sizedim0), curSlice.Stop(sizedim0), curSlice.Step(), 0, 0, 1);
                return;
            }

            if (slices.Count == NumDim)
            {
                ISlice vIndxCtrlr;
                curSlice = slices[0];
                vIndxCtrlr = slices[1];
                SetSlice(arr, curSlice.Start(sizedim0), curSlice.Stop(sizedim0), curSlice.Step(),
                   vIndxCtrlr.Start(sizedim1), vIndxCtrlr.Stop(sizedim1), vIndxCtrlr.Step());

            }
            else
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
        }

        /// <summary>
        /// Copy-based assign to „▒slice“▒ (sub-matrix) operator.  Supports stepping.
        /// </summary>
        /// <param name="value">BOOL value to set the slice to.</param>
        /// <param name="firstRow">First included row-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastRow">Last included row-index of the slice to get, 0-based and inclusive.</param>
        /// <param name="firstCol">First included column-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastCol">Last included column-index of the slice to get, 0-based and inclusive.</param>
        public virtual void SetSlice(bool value, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            SetSlice(value, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        /// <summary>
        /// 2D copy-based assign to „▒slice“▒ (sub-matrix) operator.  Supports stepping.
        /// </summary>
        /// <param name="arr">A BOOL array whose values will be used to fill the array with.</param>
        /// <param name="firstRow">First included row-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastRow">Last included row-index of the slice to get, 0-based and inclusive.</param>
        /// <param name="firstCol">First included column-index of the slice to get, 0-based and exclusive.</param>
        /// <param name="lastCol">Last included column-index of the slice to get, 0-based and inclusive.</param>
        public virtual void SetSlice(IArray<bool> arr, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            SetSlice(arr, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        /// <summary>
        /// Copy-based assign to „▒slice“▒ (sub-matrix) operator.  Supports stepping.
        /// </summary>
        /// <param name="value">BOOL value to set the slice to.</param>
        /// <param name="firstIndex">First index to get, 0-based and exclusive.</param>
        /// <param name="lastIndex">Last index to get, 0-based and inclusive.</param>
        /// <param name="step">Step size to use.</param>
        public virtual void SetSlice(bool value, int firstIndex, int lastIndex, int step)
        {
            if (!(sizedim0 == 1 || sizedim1 == 1))
                throw new System.NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            if (sizedim1 == 1)
                SetSlice(value, firstIndex, lastIndex, step, 0, 0, 1);
            else
                SetSlice(value, 0, 0, 1, firstIndex, lastIndex, step);
        }

        /// <summary>
        /// 2D copy-based assign to „▒slice“▒ (sub-matrix) operator.  Supports stepping.
        /// </summary>
        /// <param name="arr">A BOOL array whose values will be used to fill the array with.</param>
        /// <param name="firstIndex">First index to get, 0-based and exclusive.</param>
        /// <param name="lastIndex">Last index to get, 0-based and inclusive.</param>
        /// <param name="step">Step size to use.</param>
        public virtual void SetSlice(IArray<bool> arr, int firstIndex, int lastIndex, int step)
        {
            if (!(sizedim0 == 1 || sizedim1 == 1))
                throw new System.NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            if (sizedim1 == 1)
                SetSlice(arr, firstIndex, lastIndex, step, 0, 0, 1);
            else
                SetSlice(arr, 0, 0, 1, firstIndex, lastIndex, step);
        }

        /// <summary>
        /// Copy-based assign to „▒slice“▒ (sub-matrix) operator.  Only supports stepping forward.
        /// </summary>
        /// <param name="value">BOOL value to set the slice to.</param>
        /// <param name="firstIndex">First index to set, 0-based.</param>
        /// <param name="lastIndex">Last index to set, 0-based and inclusive.</param>
        public virtual void SetSlice(bool value, int firstIndex, int lastIndex)
        {
            SetSlice(value, firstIndex, lastIndex, 1);
        }

        /// <summary>
        /// 2D copy-based assign to „▒slice“▒ (sub-matrix) operator.  Only supports stepping forward.
        /// </summary>
        /// <param name="arr">A BOOL array whose values will be used to fill the array with.</param>
        /// <param name="firstIndex">First index to set, 0-based.</param>
        /// <param name="lastIndex">Last index to set, 0-based and inclusive.</param>
        public virtual void SetSlice(IArray<bool> arr, int firstIndex, int lastIndex)
        {
            SetSlice(arr, firstIndex, lastIndex, 1);
        }

        /// <summary>
        /// Gets a copy-version of a column vector.  Faster than the non-contiguous implementations for Dense and Sparse matrices.
        /// </summary>
        public virtual IArray<bool> GetCol(int colidx)
        {
            return GetColSparse(colidx).Densify();
        }

        /// <summary>
        /// Gets a copy-version of a row vector.  Faster than the non-contiguous implementations for Dense and Sparse matrices.
        /// </summary>
        public virtual IArray<bool> GetRow(int rowidx)
        {
            return GetRowSparse(rowidx).Densify();
        }
        /// <summary>
        /// Gets a copy-version of a list of columns.  Faster than the non-contiguous implementations for Dense and Sparse matrices.
        /// </summary>
        public virtual IArray<bool> GetCols(IList<int> colsToGet)
        {
            if (colsToGet.Count > sizedim1 || colsToGet.Count == 0)
                throw new ArgumentException(ArrayExceptStrings.invalidSize);
            return GetColsSparse(colsToGet).Densify();
        }

        /// <summary>
        /// Gets a copy-version of a list of row vectors.  Faster than the non-contiguous implementations for Dense and Sparse matrices.
        /// </summary>
        public virtual IArray<bool> GetRows(IList<int> rowsToGet)
        {
            if (rowsToGet.Count > sizedim0 || rowsToGet.Count == 0)
                throw new ArgumentException(ArrayExceptStrings.invalidSize);
            return GetRowsSparse(rowsToGet).Densify();
        }

        internal void Flatten(SparseBoolMatrix2 arr)
        {
            int j, cellIdx, linIdx;
            SortedInsertor inserter = null;

            try
            {
                this.CheckDim();
                inserter = new SortedInsertor(arr);
                for (int rowidx = 0; rowidx < sizedim0; rowidx++)
                {
                    int[] rowBeginLocal = this.rowBegin;
                    for (j = rowBeginLocal[rowidx]; j < rowBeginLocal[rowidx + 1]; j++)
                    {
                        cellIdx = colIndx[j];
                        linIdx = this.sizedim1 * rowidx + cellIdx;
                        // Row-major flattening. For example, cell (1,2) in 4 columns goes to index
                        // 6. The target must be freshly built, since its insertor appends.
                        inserter.Insert(linIdx, val[j]);
                    }
                }
            }
            finally
            {
                if (inserter != null)
                    inserter.Dispose();
            }
        }

        /// <summary>
        /// Converts a sparse array to a dense array.
        /// </summary>
        public virtual IArray<bool> ToDenseArray()
        {
            return this.Densify();
        }

        /// <summary>
        /// The dense copy of the array: stored cells are written into a new dense array of the
        /// same shape, every other cell stays false.
        /// </summary>
        public virtual IArray<bool> Densify()
        {
            return ArrayHelpers.Densify(NewDenseArray(sizedim0, sizedim1), sizedim0, rowBegin, colIndx, val, true);
        }

        /// <summary>
        /// Returns a shallow copy of an array.
        /// </summary>
        public virtual IArray<bool> CopyShallow()
        {
            ConcreteSparseBoolMatrix2 ret = new ConcreteSparseBoolMatrix2();
            ret.sizedim0 = this.sizedim0;
            ret.sizedim1 = this.sizedim1;
            // The new object shares the buffers with this one, so a change through either shows in
            // both until Deepen is called.
            ret.val = this.val;
            ret.colIndx = this.colIndx;
            ret.rowBegin = this.rowBegin;
            return ret;
        }
        /// <summary>
        /// Returns a deep copy of an array.
        /// </summary>
        public virtual IArray<bool> CopyDeep()
        {
            return new ConcreteSparseBoolMatrix2(this);
        }
        /// <summary>
        /// Converts a shallow BOOL Array into a deep BOOL Array instance.
        /// </summary>
        public virtual void Deepen()
        {
            int i = val.Count;
            List<bool> outVal = new List<bool>(this.val);
            IndexBuffer outColIndx = new IndexBuffer(this.colIndx);
            int[] outRowBegin = this.rowBegin;
            int[] outRowBegin2 = new int[outRowBegin.Length];
            outRowBegin.CopyTo(outRowBegin2, 0);
            this.val = outVal;
            this.colIndx = outColIndx;
            this.rowBegin = outRowBegin2;
        }

        /// <summary>
        /// Returns the transposition of the sparse array in CSR format.
        /// </summary>
        public virtual IArray<bool> TransposeDeep()
        {
            ConcreteSparseBoolMatrix2 ret;
            int outCellIdx, inCellIdx, outputMajor;
            int[] inputMinor, outputMinorTemp;
            int elemIdx, inputMajor;
            outputMinorTemp = new int[sizedim1];
            int cellCount = CountCells;
            ret = new ConcreteSparseBoolMatrix2(sizedim1, sizedim0, cellCount);

            for (elemIdx = 0; elemIdx < cellCount; elemIdx++)
            {
                ret.colIndx.Add(0);
                ret.val.Add(false);
                // Counting sort by column: each column's count becomes a row length in the
                // transpose.
                outputMinorTemp[colIndx[elemIdx]]++;
            }

            outCellIdx = 0;
            for (outputMajor = 0; outputMajor < sizedim1; outputMajor++)
            {
                ret.rowBegin[outputMajor] = outCellIdx;
                outCellIdx += outputMinorTemp[outputMajor];
                // outputMinorTemp now holds each output row's next free slot.
                outputMinorTemp[outputMajor] = ret.rowBegin[outputMajor];
            }
            ret.rowBegin[sizedim1] = outCellIdx;

            for (inputMajor = 0; inputMajor < sizedim0; inputMajor++)
            {
                inputMinor = rowBegin;
                for (inCellIdx = inputMinor[inputMajor]; inCellIdx < inputMinor[inputMajor + 1]; inCellIdx++)
                {
                    // Input rows are walked in order, so each output row's columns (the original
                    // rows) come out ascending.
                    int coltemp = outputMinorTemp[colIndx[inCellIdx]]++;
                    ret.colIndx[coltemp] = inputMajor;
                    ret.val[coltemp] = val[inCellIdx];
                    inputMinor = rowBegin;
                }
            }

            return ret;
        }

        /// <summary>
        /// Transpose of the cell array, returned as a new copy.
        /// </summary>
        public virtual IArray<bool> T
        {
            get
            {
                return TransposeDeep();
            }
        }

        /// <summary>
        /// Placeholder for standard IArray&lt;bool&gt; interface.
        /// </summary>
        public virtual IArray<bool> Transpose()
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        /// <summary>
        /// Access the diagonal of a sparse array the same way as a dense array.
        /// It is also possible to assign a vector to the diagonal with this property.
        /// </summary>
        public virtual IArray<bool> Diagonal
        {
            get
            {
                SortedInsertor inserter = null;
                if (sizedim0 != 0 && sizedim1 != 0)
                {
                    CheckDim();
                    int i; int len;
                    ConcreteSparseBoolMatrix2 outArr = new ConcreteSparseBoolMatrix2(len = (sizedim0 < sizedim1 ? sizedim0 : sizedim1), 1);
                    try
                    {
                        inserter = new SortedInsertor(outArr);
                        for (i = 0; i < len; i++)
                        {
                            // Every diagonal position is inserted, false ones included, so the
                            // result holds stored false cells.
                            inserter.Insert(i, 0, Get(i, i));
                        }
                    } finally {
                        inserter.Dispose();
                    }
                    return outArr;
                }
                return new ConcreteSparseBoolMatrix2(0, 0);
            }
            set
            {
                CheckDim();
                int i, j, cellIndex;
                int[] arr;
                bool val1, val2;
                int maxLen = (sizedim0 < sizedim1 ? sizedim0 : sizedim1), k;
                // The value must be a vector whose length equals the shorter dimension.
                if (!((value.size0 == 1 || value.size1 == 1) && value.Length == maxLen))
                    throw new System.ArgumentException(ArrayExceptStrings.diagonalMismatch);
                for (i = 0; i < maxLen; i++)
                {
                    val1 = value[i];
                    arr = this.rowBegin;
                    // Based on a binary lookup
                    k = arr[i];
                    cellIndex = colIndx.BinarySearch(k, arr[i + 1] - k, i, null);
                    // Same insertion rule as Set: a missing false cell is not stored, and an
                    // inserted true cell shifts the later row starts by one.
                    if (cellIndex >= 0)
                        val[cellIndex] = val1;
                    else if (val1)
                    {
                        j = ~cellIndex;
                        val.Insert(j, val1);
                        colIndx.Insert(j, i);
                        int k2;
                        if ((k2 = i + 1) <= sizedim0)
                        {
                            do
                            {
                                (arr = this.rowBegin)[k2]++;
                            } while (++k2 <= sizedim0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes a copy of this n-D array and stores it into a newly allocated .NET System n-D Array
        /// </summary>
        /// <returns>System.Array</returns>
        public virtual bool[,] ToSystemArray()
        {
            CheckDim();
            int j, k;
            int[] arr;
            bool[,] vals = new bool[sizedim0, sizedim1];
            for (int i = 0; i < sizedim0; i++)
            {
                j = (arr = this.rowBegin)[i];
                if (j < arr[i + 1])
                    do
                    {
                        k = colIndx[j];
                        vals[i, k] = val[j];
                    } while (++j < rowBegin[i + 1]);
            }
            return vals;
        }

        public virtual bool[] ToFlatSystemArray()
        {
            CheckDim();
            int j, k, rows;
            int[] arr;
            // Row-major layout: cell (i,k) goes to i*cols+k.
            bool[] vals = new bool[sizedim1 * (rows = sizedim0)];
            for (int i = 0; i < rows; i++)
            {
                int rowOffset = sizedim1 * i;
                j = (arr = this.rowBegin)[i];
                if (j < arr[i + 1])
                    do
                    {
                        k = colIndx[j] + rowOffset;
                        vals[k] = val[j];
                    } while (++j < rowBegin[i + 1]);
            }
            return vals;
        }

        /// <summary>
        /// Flatten the given sparse array into a row vector.
        /// </summary>
        public virtual IArray<bool> ToVector()
        {
            ConcreteSparseBoolMatrix2 arr = new ConcreteSparseBoolMatrix2(1, sizedim1 * sizedim0);
            this.Flatten(arr);
            return arr;
        }
        #endregion

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool a)
        {
            if (a)
            {
                try
                {
                    ClearThis(); // Cleanup & free managed objects.
                }
                finally
                {
                    // The base dispose runs in a finally block, so base resources are released
                    // even if freeing this class's buffers throws.
                    base.Dispose(true); // Do not re-create Dispose clean-up code here. Base call is fine
                }
                return;
            }

            // Always use a finally block for unmanaged objects.
            try
            {
                ClearNative();
            }
            finally
            {
                base.Dispose(false); // Do not re-create Dispose clean-up code here. Base call is fine
            }
        }


        #region Enumerator helper classes

        protected class SortedInsertor : System.IDisposable
        {
            private int curCol;
            private int curRow;
            private SparseBoolMatrix2 curArray;

            /// <summary>
            /// Can only be used on a newly instantiated array.
            /// </summary>
            /// <param name="arr"></param>
            public SortedInsertor(SparseBoolMatrix2 arr)
            {
                // Entries are appended, never placed, so the target array must start with no cells
                // and get its inserts in row order, with columns rising inside each row.
                curArray = arr; curCol = 0; curRow = 0;
                arr.rowBegin[0] = 0;
            }

            /// <summary>
            /// Sets the row offsets of all rows after the last inserted one.
            /// </summary>
            void FinishTransaction()
            {
                int rowptr;
                int cnt = curArray.CountCells;
                // Every rowBegin slot after the last row touched is set to the final cell count.
                // Without this, trailing empty rows would keep stale offsets. For example, with 3
                // rows and inserts that stop at row 0 after 2 cells, rowBegin[1..3] all become 2.
                if ((rowptr = curRow + 1) <= curArray.size0)
                {
                    do
                    {
                        curArray.rowBegin[rowptr] = cnt;
                    } while (++rowptr <= curArray.size0);
                }
            }

            /// <summary>
            /// Inserts element at next available position in a 1-dimensional array.
            /// </summary>
            public void Insert(int j, bool v)
            {
                curArray.val.Add(v);
                curArray.colIndx.Add(j);
            }
            /// <summary>
            /// Inserts element at next available position in a 2-dimensional array.
            /// </summary>
            public void Insert(int i, int j, bool v)
            {
                // Row i goes backwards: this plain Insert does not check it. An out-of-order row
                // would append cells under the wrong offsets. Only the TestAndInsert methods throw
                // on unsorted input.
                if (i > curRow)
                {
                    int rowptr;
                    int cnt = curArray.CountCells;
                    if ((rowptr = curRow + 1) <= i)
                    {
                        do
                        {
                            curArray.rowBegin[rowptr] = cnt;
                        } while (++rowptr <= i);
                    }
                    curRow = i;
                }
                curArray.val.Add(v);
                curArray.colIndx.Add(j);

            }

            /// <summary>
            /// Inserts element at next available position in a 1-dimensional array, but first verifies that the insertion is valid by ensuring the index has not yet been inserted.
            /// </summary>
            public void TestAndInsert(int j, bool v)
            {
                int k = curCol;
                if (j > k)
                {
                    curCol = j;
                }
                else if (j < k)
                {
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
                }
                curArray.val.Add(v);
                curArray.colIndx.Add(j);
            }
            /// <summary>
            /// Inserts element at next available position in a 2-dimensional array, but first verifies that the insertion is valid by ensuring that the index has not yet been inserted.
            /// </summary>
            public void TestAndInsert(int i, int j, bool v)
            {
                int rowptr, k, l;

                if (i > (k = curRow))
                {
                    int cnt = curArray.CountCells;
                    if ((rowptr = curRow + 1) <= i)
                    {
                        do
                        {
                            curArray.rowBegin[rowptr] = cnt;
                        } while (++rowptr <= i);
                    }
                    curRow = i;
                    // A new row restarts the column order check, so column 0 is allowed again.
                    curCol = 0;
                }
                else if (i < k)
                {
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
                }
                // An equal column is let through and appended. The sorted-list initialisers catch
                // a repeated (row, column) pair before calling here, so a repeat only reaches this
                // method when it is not adjacent to its twin.
                if (j > (l = curCol))
                {
                    curCol = j;
                }
                else if (j < l)
                {
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
                }
                curArray.val.Add(v);
                curArray.colIndx.Add(j);
            }


            protected virtual void Dispose(bool a)
            {
                // Only a real Dispose closes off the row offsets. Code that builds through this
                // type must dispose it, for example with a using block, or the trailing rowBegin
                // entries stay unset.
                if (a)
                {
                    FinishTransaction();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        protected class SparseArrayColumnEnumerator : IEnumerator<ArrayEntry<bool>>, IEnumerable<ArrayEntry<bool>>
        {
            private SparseBoolMatrix2 sparseArray;
            private int row;
            private int col;
            private int indx;

            public SparseArrayColumnEnumerator(int colIndex, SparseBoolMatrix2 sa)
            {
                sparseArray = sa;
                row = -1; col = colIndex;
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }

            public virtual ArrayEntry<bool> Current
            {
                get
                {
                    return new ArrayEntry<bool>(row, col, sparseArray.val[indx]);
                }
            }

            public virtual void Reset()
            {
                row = -1;
            }

            public virtual bool MoveNext()
            {
                int endIdx;
                int curIdx;
                indx = -1;
                // Each row is tested with a binary search for the column. Rows without that column
                // are passed over.
                while (++row < sparseArray.size0)
                {
                    SparseBoolMatrix2 tmpArray;
                    curIdx = row;
                    tmpArray = sparseArray;
                    int[] rowBegin = tmpArray.rowBegin;
                    int start = rowBegin[curIdx];
                    endIdx = tmpArray.colIndx.BinarySearch(start, rowBegin[curIdx + 1] - start, col, null);
                    indx = endIdx;
                    if (endIdx >= 0)
                        return true;
                }
                return false;
            }

            public virtual System.Collections.IEnumerator GetEnumeratorObject()
            {
                return this;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumeratorObject();
            }

            public virtual System.Collections.Generic.IEnumerator<ArrayEntry<bool>> GetEnumerator()
            {
                return this;
            }

            protected virtual void Dispose(bool a)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        protected class SparseArrayRowEnumerator : IEnumerator<ArrayEntry<bool>>, IEnumerable<ArrayEntry<bool>>
        {
            private SparseBoolMatrix2 sparseArray;
            private int row;
            private int indx;

            private ArrayEntry<bool> GetCurrent()
            {
                return new ArrayEntry<bool>(row, sparseArray.colIndx[indx], sparseArray.val[indx]);
            }

            public SparseArrayRowEnumerator(int rowIndex, SparseBoolMatrix2 sa)
            {
                sparseArray = sa;
                row = rowIndex;
                // The index starts one before the row's first cell, so the first MoveNext lands on
                // it.
                indx = sa.rowBegin[rowIndex] - 1;
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            public virtual ArrayEntry<bool> Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            public virtual void Reset()
            {
                indx = sparseArray.rowBegin[row] - 1;
            }

            public virtual bool MoveNext()
            {
                return (++indx < sparseArray.rowBegin[row + 1]);
            }

            public virtual System.Collections.IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumeratorObj();
            }

            public virtual System.Collections.Generic.IEnumerator<ArrayEntry<bool>> GetEnumerator()
            {
                return this;
            }

            protected virtual void Dispose(bool a)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }


        protected class SparseArrayEnumerator : IEnumerator<bool>
        {
            private int iCurRow;
            private int iCurCol;
            private SparseBoolMatrix2 curArray;
            private bool GetCurrent()
            {
                return curArray.Get(iCurRow, iCurCol);
            }
            public SparseArrayEnumerator(SparseBoolMatrix2 arr)
            {
                curArray = arr;
                iCurRow = -1; iCurCol = -1;
            }

            public virtual void Reset()
            {
                iCurRow = -1;
                iCurCol = -1;
            }

            public virtual bool MoveNext()
            {
                if (iCurRow == -1 && iCurCol == -1)
                {
                    iCurRow = 0;
                    iCurCol = 0;
                }
                else
                {
                    int s;
                    // Position is reached by walking every cell in row-major order, stored or not,
                    // and each value is read through Get.
                    if ((s = iCurCol) == curArray.size1 - 1) // are we at the end
                    {
                        iCurRow++;
                        iCurCol = 0;
                    }
                    else
                    {
                        iCurCol = s + 1;
                    }
                }
                return (iCurRow < curArray.size0);
            }

            public virtual bool Current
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

            protected virtual void Dispose(bool a)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        protected class RowEnumerator : IEnumerator<IArray<bool>>, IEnumerable<IArray<bool>>
        {
            private int maxCol;
            private int iCurRow;
            private IArray<bool> curArray;
            private IArray<bool> GetCurrent()
            {
                int l;
                // Each row is returned as a 1 x cols copy made by slicing.
                return curArray.GetSliceDeep(l = iCurRow, l, 0, maxCol);
            }
            public RowEnumerator(IArray<bool> arr)
            {
                curArray = arr;
                maxCol = arr.size1 - 1;
                iCurRow = -1;
            }

            public virtual void Reset()
            {
                iCurRow = -1;
            }

            public virtual bool MoveNext()
            {
                return ++iCurRow < curArray.size0;
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    int l;
                    return curArray.GetSliceDeep(l = iCurRow, l, 0, maxCol);
                }
            }

            public virtual IArray<bool> Current
            {
                get
                {
                    return curArray.GetSliceDeep(iCurRow, iCurRow, 0, maxCol);
                }
            }

            public virtual System.Collections.IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumeratorObj();
            }

            public virtual System.Collections.Generic.IEnumerator<IArray<bool>> GetEnumerator()
            {
                return this;
            }

            protected virtual void Dispose(bool a)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        protected class ColEnumerator : IEnumerator<IArray<bool>>, IEnumerable<IArray<bool>>
        {
            private int maxRow;
            private int iCurCol;
            private IArray<bool> curArray;
            private IArray<bool> GetCurrent()
            {
                int l;
                return curArray.GetSliceDeep(0, maxRow, l = iCurCol, l);
            }
            public ColEnumerator(IArray<bool> arr)
            {
                curArray = arr;
                maxRow = arr.size0 - 1;
                iCurCol = -1;
            }

            public virtual void Reset()
            {
                iCurCol = -1;
            }

            public virtual bool MoveNext()
            {
                return ++iCurCol < curArray.size1;
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    int l;
                    return curArray.GetSliceDeep(0, maxRow, l = iCurCol, l);
                }
            }

            public virtual IArray<bool> Current
            {
                get
                {
                    return curArray.GetSliceDeep(0, maxRow, iCurCol, iCurCol);
                }
            }

            public virtual System.Collections.IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumeratorObj();
            }

            public virtual IEnumerator<IArray<bool>> GetEnumerator()
            {
                return this;
            }

            protected virtual void Dispose(bool a)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        protected class SparseArrayElementEnumerator : IEnumerator<ArrayEntry<bool>>, IEnumerable<ArrayEntry<bool>>
        {
            private SparseBoolMatrix2 sparseArray;
            private int row;
            private int indx;

            private ArrayEntry<bool> GetCurrent()
            {
                return new ArrayEntry<bool>(row, sparseArray.colIndx[indx], sparseArray.val[indx]);
            }

            public SparseArrayElementEnumerator(SparseBoolMatrix2 sa)
            {
                sparseArray = sa;
                indx = -1;
                row = 0;
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            public virtual ArrayEntry<bool> Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            public virtual void Reset()
            {
                indx = -1;
                row = 0;
            }

            public virtual bool MoveNext()
            {
                indx++;
                int ccnt;
                SparseBoolMatrix2 obarr;
                int j;
                int md = indx;
                if (md >= (ccnt = sparseArray.CountCells))
                {
                    return false;
                }
                obarr = sparseArray;
                j = row;
                // Moves the row forward past any empty rows until it owns the cell at indx.
                if (md >= obarr.rowBegin[j + 1])
                {
                    do
                    {
                        row = j += 1;
                    } while (sparseArray.rowBegin[row + 1] <= indx);
                }
                return row < obarr.size0;
            }

            public virtual System.Collections.IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumeratorObj();
            }

            public virtual IEnumerator<ArrayEntry<bool>> GetEnumerator()
            {
                return this;
            }

            protected virtual void Dispose(bool a)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
        #endregion // Enumerator helper classes
    }
}
