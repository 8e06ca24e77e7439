using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.ExceptionServices;

namespace Numerics.Array
{

    #region Sparse arrays
    /// <summary>
    /// The base class for sparse two-dimensional arrays of boolean
    /// values.  The storage format is Compressed Sparse Column (CSC):
    /// the row indices and values of the stored entries are kept in
    /// column order, and colBegin holds the position where each column
    /// starts in those lists.  Most of the common sparse array behaviour
    /// is inherited from the base class.
    /// </summary>
    [Serializable]
	public abstract class SparseBoolMatrix : SparseBoolArray, IArray<bool>, ISparseArray<bool>, IArrayEnumerable<bool>, IArrayAccessor<bool>, IMelvaraInternalsComparer<bool>
    {
        /// <summary>
        /// Capacities are rounded up to a multiple of this block size with (n + BlockSize - 1)
        /// &amp; ~(BlockSize - 1). The mask only works because 131072 is a power of two (2^17). For
        /// example, 5 entries round up to 131072, 131073 round up to 262144, and 0 stays 0.
        /// </summary>
        private const int BlockSize = 131072;

        /// <summary>
        /// Row index of each stored entry, grouped by column. Within one column the rows are kept
        /// in ascending order, because every lookup in this class binary-searches that range.
        /// Parallel to val: position k of rowIndx and position k of val describe the same cell.
        /// </summary>
        internal IndexBuffer rowIndx;
        /// <summary>
        /// Column offsets, sizedim1 + 1 of them. The entries of column j occupy positions
        /// colBegin[j] up to but not including colBegin[j + 1]. colBegin[0] is 0 and
        /// colBegin[sizedim1] equals the stored count. The values never decrease, so an empty
        /// column has two equal offsets.
        /// </summary>
        internal int[] colBegin;

        /// <summary>
        /// Constructor that takes three IList's as input instead of collections.
        /// The first list is of indices in the row dimension (i), the second is
        /// in the column dimension (j), the values list has the actual
        /// stored element (val).  If a row/col index pair is repeated, the
        /// values are combined with a logical or.  The base class infers the
        /// matrix size from the input lists.
        /// </summary>
        /// <param name="index0List">IList of row (i) indices</param>
        /// <param name="index1List">IList of col (j) indices</param>
        /// <param name="valList">IList of values (val)</param>
        /// <param name="listIsSorted">
        /// Flag that tells if the input list is already sorted in column-major order</param>
        public SparseBoolMatrix(IList index0List, IList index1List,
            IList valList, bool listIsSorted)
            : base(index0List, index1List, valList,
                SparseStorageFormat.ColumnCompressed)
        {
            // On failure the base is disposed here, because the caller never receives a half-built
            // object to dispose itself. The flag is set only after the whole fill has finished.
            bool fSuccess = false;
            try
            {
                // Row storage is sized up front to the rounded input count, so adding the input
                // entries does not have to grow it block by block.
                rowIndx = new IndexBuffer((ulong)((index0List.Count + BlockSize - 1) & ~(BlockSize - 1)));
                // One slot per column plus a closing slot that holds the total count.
                colBegin = new int[sizedim1 + 1];
                if (listIsSorted)
                {
                    // typeof(bool) is never typeof(object), so this argument is always true.
                    // Repeated coordinates are therefore combined with logical or, not
                    // overwritten.
                    InitFromSortedList(index0List, index1List, valList,
                        (typeof(bool) != typeof(System.Object)));
                    fSuccess = true;
                }
                else
                {
                    // The unsorted path sorts the coordinates into column-major order before it
                    // fills the column offsets.
                    InitFromUnsortedList(index0List, index1List, valList,
                        (typeof(bool) != typeof(System.Object)));
                    fSuccess = true;
                }

            }
            finally
            {
                // The success path skips this because the fill has already completed.
                if (!fSuccess)
                    base.Dispose(true);
            }

        }


        /// <summary>
        /// Constructor that takes three IList's as input instead of collections.
        /// The first list is of indices in the row dimension (i), the second is
        /// in the column dimension (j), the values list has the actual
        /// stored element (val).  If a row/col index pair is repeated, the
        /// values are combined with a logical or.
        /// </summary>
        /// <param name="nRows">The total number of rows in the matrix</param>
        /// <param name="nCols">The total number of columns in the matrix</param>
        /// <param name="index0List">IList of row (i) indices</param>
        /// <param name="index1List">IList of column (j) indices</param>
        /// <param name="valList">IList of the actual values</param>
        /// <param name="listIsSorted">Flag to tell if the input lists
        /// are already sorted in column-major order and need not be resorted</param>
        public SparseBoolMatrix(int nRows, int nCols, IList index0List, IList index1List,
            IList valList, bool listIsSorted)
            : base(nRows, nCols, ((index0List.Count + BlockSize - 1) & ~(BlockSize - 1)),
                SparseStorageFormat.ColumnCompressed)
        {
            // The same failure-only cleanup as the inferred-size constructor, but here the base
            // takes the size explicitly together with the rounded capacity.
            bool fSuccess = false;
            try
            {
                // Rounded the same way as the capacity passed to the base, so the row storage and
                // the value storage start with matching room.
                rowIndx = new IndexBuffer((ulong)((index0List.Count + BlockSize - 1) & ~(BlockSize - 1)));
                // Sized from the column count given by the caller, not from the largest column
                // index in the list.
                colBegin = new int[sizedim1 + 1];
                if (listIsSorted)
                {
                    // Always combines repeats with logical or, since the type test is always true.
                    InitFromSortedList(index0List, index1List, valList,
                        (typeof(bool) != typeof(System.Object)));
                    fSuccess = true;
                }
                else
                {
                    // Sorting is done here, so the input lists may arrive in any order.
                    InitFromUnsortedList(index0List, index1List, valList,
                        (typeof(bool) != typeof(System.Object)));
                    fSuccess = true;
                }
            }
            finally
            {
                // Disposing the base on failure releases whatever it allocated before the
                // exception.
                if (!fSuccess)
                    base.Dispose(true);
            }
        }


        /// <summary>
        /// Constructor that takes as input for values two objects
        /// with the IList interface.  This constructor is meant for
        /// constructing a column vector (one column)
        /// and uses an IList of indexes and
        /// IList of actual values.  The input value of this
        /// should be the row indices, so they will go in the rowIndx list,
        /// and the valList will go in the val list.
        /// </summary>
        /// <param name="index0List">IList of indices</param>
        /// <param name="valList">IList of actual values</param>
        /// <param name="listIsSorted">True if the input lists are already sorted</param>
        public SparseBoolMatrix(IList index0List,
            IList valList, bool listIsSorted)
            : base(index0List, valList, SparseStorageFormat.ColumnCompressed)
        {
            // Column-vector form: the base is built with one column, so colBegin ends up with two
            // slots.
            bool fSuccess = false;
            try
            {
                // Row storage is rounded up to the block size, just as in the matrix constructors.
                rowIndx = new IndexBuffer((ulong)((index0List.Count + BlockSize - 1) & ~(BlockSize - 1)));
                colBegin = new int[sizedim1 + 1];
                if (listIsSorted)
                {
                    // This is the vector overload: only row indices are compared, and each new row
                    // must not be smaller than the previous one.
                    InitFromSortedList(index0List, valList,
                        (typeof(bool) != typeof(System.Object)));
                    fSuccess = true;
                }
                else
                {
                    // The vector overload that sorts rows and merges repeats before it sets both
                    // column offsets.
                    InitFromUnsortedList(index0List, valList,
                        (typeof(bool) != typeof(System.Object)));
                    fSuccess = true;
                }

            }
            finally
            {
                // Runs only when the fill threw before setting the flag.
                if (!fSuccess)
                    base.Dispose(true);
            }
        }


        /// <summary>
        /// Constructor that takes as input for values two objects
        /// with the IList interface.  This constructor is meant for
        /// constructing a column vector of a given size
        /// and uses an IList of indexes and
        /// IList of actual values.  The input indices go in the rowIndx list,
        /// and the valList will go in the val list.
        /// </summary>
        /// <param name="size">The dimension of the column vector</param>
        /// <param name="index0List">IList of indices</param>
        /// <param name="valList">IList of actual values</param>
        /// <param name="listIsSorted">Flag to tell if the input
        /// lists are already sorted, otherwise they are sorted
        /// during construction</param>
        public SparseBoolMatrix(int size, IList index0List,
            IList valList, bool listIsSorted)
            : base(size, 1, ((index0List.Count + BlockSize - 1) & ~(BlockSize - 1)),
                SparseStorageFormat.ColumnCompressed)
        {
            // Same pattern as the other vector constructor, with the row count given explicitly.
            bool fSuccess = false;
            try
            {
                // The capacity here is rounded exactly as in the call to the base.
                rowIndx = new IndexBuffer((ulong)((index0List.Count + BlockSize - 1) & ~(BlockSize - 1)));
                // sizedim1 is 1 here, so this allocates two offsets.
                colBegin = new int[sizedim1 + 1];
                if (listIsSorted)
                {
                    // Repeated rows are ored together because the type test is always true.
                    InitFromSortedList(index0List, valList,
                    (typeof(bool) != typeof(System.Object)));
                    fSuccess = true;
                }
                else
                {
                    // Repeated rows are merged once the rows have been sorted.
                    InitFromUnsortedList(index0List, valList,
                        (typeof(bool) != typeof(System.Object)));
                    fSuccess = true;
                }
            }
            finally
            {
                // The base is released only when construction did not finish.
                if (!fSuccess)
                    base.Dispose(true);
            }

        }


        /// <summary>
        /// Construct a sparse bool array from an existing dense array.
        /// </summary>
        /// <param name="da">A dense bool array</param>
		public SparseBoolMatrix(IArray<bool> da)
            : base(da, SparseStorageFormat.ColumnCompressed)
        {
            // Building from a dense source can hit an exception in the element access, so the
            // usual failure-only cleanup applies.
            bool fSuccess = false;
            try
            {
                // Worst case, every cell is true, so the storage is reserved for rows times
                // columns. For example, a 1000 by 1000 source reserves a rounded 1,000,000 slots
                // even if few cells are set.
                int nMax = da.size0 * da.size1;
                // Rounded up to the block size; a 3 by 4 source (12 cells) still gets 131072
                // slots.
                rowIndx = new IndexBuffer((ulong)((nMax + BlockSize - 1) & ~(BlockSize - 1)));
                // One offset per column plus the closing total.
                colBegin = new int[sizedim1 + 1];
                // Throws if the sizes differ; the failure path then disposes the base.
                InitFromDenseMatrix(da);
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }


        /// <summary>
        /// Constructor to pre-allocate memory for the underlying
        /// i, j and val lists.  This overload takes explicit size arguments in
        /// row and column dimension, as well as a capacity.
        /// </summary>
        /// <param name="nRows">Size to initialize the array to be in row dimension</param>
        /// <param name="nCols">Size to initialize the array to be in column dimension</param>
        /// <param name="capacity">The initial capacity of the i, j and val lists</param>
		public SparseBoolMatrix(int nRows, int nCols, int capacity)
            : base(nRows, nCols, capacity, SparseStorageFormat.ColumnCompressed)
        {
            // Preallocation only: no entries are added, so every offset stays 0 and the matrix
            // reads as all false.
            bool fSuccess = false;
            try
            {
                // The capacity is used as given, not rounded to the block size.
                rowIndx = new IndexBuffer((ulong)capacity);
                // A zeroed offset array is the valid empty form: every column range is empty.
                colBegin = new int[sizedim1 + 1];
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }


        /// <summary>
        /// Constructor to pre-allocate memory for the underlying
        /// i, j and val lists.  This overload takes an explicit
        /// size and assumes that it is a column vector.
        /// </summary>
        /// <param name="size">Size to initialize the array to be in the row dimension</param>
        /// <param name="capacity">The initial capacity of the i and val lists</param>
        public SparseBoolMatrix(int size, int capacity)
            : base(size, 1, capacity, SparseStorageFormat.ColumnCompressed)
        {
            bool fSuccess = false;
            try
            {
                // The capacity is taken exactly as passed, with no rounding.
                rowIndx = new IndexBuffer((ulong)capacity);
                // Two zero offsets, which describe an empty column vector.
                colBegin = new int[sizedim1 + 1];
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }


        /// <summary>
        /// Releases the row storage and drops the column offsets. val is left to the base class.
        /// </summary>
        private void DisposeManaged()
        {
            // The row buffer is disposed through IDisposable only when it is present, so a failure
            // before it was assigned does not throw again here.
            IDisposable rowIndxDisposable = rowIndx;
            if (rowIndxDisposable != null)
                rowIndxDisposable.Dispose();
            colBegin = null;
        }


        /// <summary>
        /// There is nothing unmanaged to release at this level; the base handles its own.
        /// </summary>
        private void DisposeUnmanaged()
        {
        }

        /// <summary>
        /// Subclasses can override this to choose which dense type is produced.
        /// </summary>
        protected virtual IArray<bool> NewDenseArray(int size0, int size1)
        {
            return new DenseBoolMatrix(size0, size1);
        }


        /// <summary>
        /// Copies only the true cells of a dense array of the same shape. The loop is column-major,
        /// rows inside columns, which is exactly the order that SortedInsertor.Insert requires.
        /// </summary>
        private void InitFromDenseMatrix(IArray<bool> da)
        {
            int i;
            int j;
            SparseBoolMatrix.SortedInsertor spIns = null;
            // Shapes must match exactly; the dense source is never resized or clipped.
            if (!SameSize(da))
                throw new ArgumentException(ArrayExceptStrings.invalidSize);
            bool tempVal;
            bool alwaysZero;
            bool fSuccess = false;
            try
            {
                // The insertor sets colBegin[0] and then fills each offset as the columns advance.
                spIns = new SparseBoolMatrix.SortedInsertor(this);
            
                for (j = 0; j < da.size1; j++)
                {
                    for (i = 0; i < da.size0; i++)
                    {
                        tempVal = da[i, j];
                        // False is the zero value, so those cells are not stored, which keeps the
                        // result sparse.
                        alwaysZero = !tempVal;
                        if (!alwaysZero)
                            spIns.Insert(i, j, tempVal);
                    }
                }
                // Marks that every column was visited, so the normal dispose after the finally
                // block can close the offsets.
                fSuccess = true;
            }
            finally
            {
                // On failure the insertor is still disposed so the offsets are closed. The
                // exception then skips the dispose below.
                if (!fSuccess)
                    spIns.Dispose();
            }
            // Dispose runs fmtExtend, which writes the stored count into every offset after the
            // last column that was used. Leaving it out would leave trailing empty columns with
            // offset 0.
            spIns.Dispose();
        }


        /// <summary>
        /// Calls the constructor routine to initialize based on 
        /// sorted input lists (of i, j, val).
        /// </summary>
        /// <param name="index0List">The i list (row indices)</param>
        /// <param name="index1List">The j list (col indices)</param>
        /// <param name="valList">The list of values, these must have the
        /// length of the input lists</param>
        /// <param name="sumDuplicates">True if repeated row/col index pairs 
        /// (interpreted as a coordinate) are to be combined with a logical or,
        /// otherwise the last value is assigned</param>
        private void InitFromSortedList(IList index0List, IList index1List,
            IList valList, bool sumDuplicates)
        {
            // Fills from lists that are already sorted column-major. Repeats of a coordinate must
            // be adjacent for this to merge them; TestAndInsert throws when a row or column goes
            // backwards.
            int i;
            int nInp;
            SparseBoolMatrix.SortedInsertor spIns = null;

            // All three lists must be the same length, otherwise ArgumentException is thrown.
            nInp = index0List.Count;
            int nIdx = index1List.Count;
            int nVal = valList.Count;
            if (nInp == nIdx && nInp == nVal)
            {
                // The insertor is created before the try block, so a failure while creating it
                // leaves nothing to dispose.
                SparseBoolMatrix.SortedInsertor tempVar = new SparseBoolMatrix.SortedInsertor(this);
                bool fSuccess = false;
                try
                {
                    spIns = tempVar;
                    // -1 can never be a valid index, so the first entry never counts as a repeat.
                    int lastRow = -1;
                    int lastCol = -1;
                    bool tempVal;
                    if (sumDuplicates)
                    {
                        for (i = 0; i < nInp; i++)
                        {
                            tempVal = (bool)valList[i];
                            // Only a repeat of the immediately preceding coordinate is merged. The
                            // same coordinate seen again later would reach TestAndInsert with an
                            // equal row, which it allows, and would be stored twice.
                            if (lastRow == (int)index0List[i] &&
                                lastCol == (int)index1List[i])
                            {
                                // The most recent stored value is the last cell added, so it is
                                // always the cell being merged.
                                bool convVal1 = BoolOps.ConvertVal(val[val.Count - 1]);
                                // Or-merge: a coordinate stays true if any of its repeats is true.
                                val[val.Count - 1] = convVal1 || tempVal;
                            }
                            else
                            {
                                lastRow = (int)index0List[i];
                                lastCol = (int)index1List[i];
                                // TestAndInsert checks column-major order and moves colBegin to
                                // any new column.
                                spIns.TestAndInsert(lastRow, lastCol, tempVal);
                            }
                        }
                    }
                    else
                    {
                        // Last-write-wins variant. It is reachable only if the type test were
                        // false, which never happens for bool.
                        for (i = 0; i < nInp; i++)
                        {
                            tempVal = (bool)valList[i];
                            if (lastRow == (int)index0List[i] &&
                                lastCol == (int)index1List[i])
                            {
                                // Overwrites the previous value for the same coordinate with the
                                // later one.
                                val[val.Count - 1] = tempVal;
                            }
                            else
                            {
                                lastRow = (int)index0List[i];
                                lastCol = (int)index1List[i];
                                spIns.TestAndInsert(lastRow, lastCol, tempVal);
                            }
                        }
                    }
                    fSuccess = true;
                }
                finally
                {
                    if (!fSuccess)
                        spIns.Dispose();
                }
                // Closes the trailing column offsets.
                spIns.Dispose();
            }
            else
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
        }


        /// <summary>
        /// Calls the constructor routine to initialize based on 
        /// sorted input lists (of i, val).  This overload
        /// assumes that the input is a column vector.
        /// </summary>
        /// <param name="index0List">The i list (row indices)</param>
        /// <param name="valList">The list of values, these must have the
        /// length of the input lists</param>
        /// <param name="sumDuplicates">True if repeated indices 
        /// are to be combined with a logical or, otherwise the last
        /// value is assigned</param>
        private void InitFromSortedList(IList index0List,
            IList valList, bool sumDuplicates)
        {
            // Vector version: one column, so only the row index has to be non-decreasing.
            int i;
            int nInp;
            SparseBoolMatrix.SortedInsertor spIns = null;
            nInp = index0List.Count;
            // Both lists must be the same length.
            if (nInp == valList.Count)
            {
                SparseBoolMatrix.SortedInsertor tempVar = new SparseBoolMatrix.SortedInsertor(this);
                bool fSuccess = false;
                try
                {
                    spIns = tempVar;
                    // -1 means no row seen yet, so the first entry is always inserted.
                    int lastRow = -1;
                    bool xVal;
                    if (sumDuplicates)
                    {
                        for (i = 0; i < nInp; i++)
                        {
                            xVal = (bool)valList[i];
                            // Adjacent repeats of a row are merged into the value that was stored
                            // last.
                            if (lastRow == (int)index0List[i])
                            {
                                bool convVal2 = BoolOps.ConvertVal(val[val.Count - 1]);
                                // Logical or of the stored value and the repeated value.
                                val[val.Count - 1] = convVal2 || xVal;
                            }
                            else
                            {
                                lastRow = (int)index0List[i];
                                // Throws if the row decreases, because a column-vector range must
                                // be ascending.
                                spIns.TestAndInsert(lastRow, xVal);
                            }
                        }
                    }
                    else
                    {
                        for (i = 0; i < nInp; i++)
                        {
                            xVal = (bool)valList[i];
                            if (lastRow == (int)index0List[i])
                            {
                                // The later value replaces the earlier one.
                                val[val.Count - 1] = xVal;
                            }
                            else
                            {
                                lastRow = (int)index0List[i];
                                spIns.TestAndInsert(lastRow, xVal);
                            }
                        }
                    }
                    fSuccess = true;
                }
                finally
                {
                    if (!fSuccess)
                        spIns.Dispose();
                }
                // Sets colBegin[1] to the stored count.
                spIns.Dispose();
            }
            else
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
        }


        /// <summary>
        /// Calls the constructor routine to initialize based on 
        /// unsorted input lists (of i, j, val).
        /// </summary>
        /// <param name="index0List">The i list (row indices)</param>
        /// <param name="index1List">The j list (col indices)</param>
        /// <param name="valList">The list of values, these must have the
        /// length of the input lists</param>
        /// <param name="sumDuplicates">True if repeated row/col index pairs 
        /// (interpreted as a coordinate) are to be combined with a logical or,
        /// otherwise they are just assigned</param>
        private void InitFromUnsortedList(IList index0List, IList index1List,
            IList valList, bool sumDuplicates)
        {
            // Fills from lists in any order and builds the column-compressed form. There are two
            // strategies, depending on whether the rows times columns product fits in an int.
            int nInp = index0List.Count;
            int nIdx = index1List.Count;
            int nVal = valList.Count;
            if (nInp == nIdx && nInp == nVal)
            {
                int tempIndx;
                int i;
                int j;
                IndexBuffer tempindx;
                long nMemSize;
                long index0;
                int colno;
                int rowno;
                int unique0;
                int next;
                int prev;

                // The product is computed in long, so a huge matrix does not overflow while this
                // test is made.
                nMemSize = (long)sizedim1 * sizedim0;
                // Fast path: each coordinate becomes one linear key, col * rows + row, so a single
                // sort gives column-major order. For example, with 3 rows, (row 2, col 1) gives
                // key 5.
                if (nMemSize <= Int32.MaxValue)
                {
                    if (sumDuplicates)
                    {
                        for (i = 0; i < nInp; i++)
                        {
                            rowno = (int)index0List[i];
                            colno = (int)index1List[i];
                            // The key must fit in an int, which the size test above guarantees.
                            // rowIndx briefly holds keys here, not rows.
                            rowIndx.Add((int)((long)sizedim0 * colno + rowno));
                            val.Add((bool)valList[i]);
                        }
                        // Sorting the keys sorts by column first and then by row, which is the
                        // storage order.
                        Module1.Introsort(rowIndx, val, 0, CountCells - 1);
                        // After sorting, equal keys are neighbours, so repeats can be merged in a
                        // single pass. The result is shorter, which is why the count is read again
                        // below.
                        SparseBoolArray.CombineDuplicates(rowIndx, val);
                    }
                    else
                    {
                        // tempindx records each entry's original input position and travels with
                        // it through the sort, so repeats can be resolved by input order.
                        tempindx = new IndexBuffer((ulong)nInp);
                        for (i = 0; i < nInp; i++)
                        {
                            rowno = (int)index0List[i];
                            colno = (int)index1List[i];
                            tempindx.Add(i);
                            rowIndx.Add((int)((long)sizedim0 * colno + rowno));
                            val.Add((bool)valList[i]);
                        }
                        // A three-way sort keeps keys, original positions and values aligned.
                        Module1.Introsort(rowIndx, tempindx, val, 0, CountCells - 1);
                        SparseBoolArray.CompactDuplicates(rowIndx, val, tempindx);
                    }
                    // The count is reread because merging repeats may have removed entries.
                    nInp = CountCells;
                    prev = 0;
                    for (i = 0; i < nInp; i++)
                    {
                        index0 = rowIndx[i];
                        // The key is decoded back: key 5 with 3 rows gives column 5 / 3 = 1 and
                        // row 5 % 3 = 2.
                        colno = (int)(index0 / sizedim0);
                        rowno = (int)(index0 % sizedim0);
                        // When one or more columns are skipped, every skipped column gets the same
                        // start offset i, so each of them has an empty range.
                        if (colno > prev)
                        {
                            next = prev + 1;
                            while (next <= colno)
                            {
                                colBegin[next] = i;
                                next++;
                            }
                            prev = colno;
                        }
                        // The key is replaced with the plain row, leaving the final CSC contents.
                        rowIndx[i] = rowno;
                    }
                    // Columns after the last occupied one all start at the total count, which
                    // closes the offsets.
                    next = prev + 1;
                    while (next <= sizedim1)
                    {
                        colBegin[next] = nInp;
                        next++;
                    }
                }
                else
                {
                    // Large-matrix path: the column index is kept in its own buffer, so no key can
                    // overflow.
                    IndexBuffer index1templist = new IndexBuffer((ulong)((nInp + BlockSize - 1) & ~(BlockSize - 1)));
                    if (sumDuplicates)
                    {
                        for (i = 0; i < nInp; i++)
                        {
                            // index1templist holds the columns, while rowIndx holds the rows
                            // directly.
                            index1templist.Add((int)index1List[i]);
                            rowIndx.Add((int)index0List[i]);
                            val.Add((bool)valList[i]);
                        }
                        // First sort by column only. Within one column the rows are still in any
                        // order at this point.
                        Module1.Introsort(index1templist, rowIndx, val, 0, CountCells - 1);
                        prev = 0;
                        unique0 = 0;
                        for (i = 0; i < nInp; i++)
                        {
                            // Each time the column increases, the run of the previous column ends.
                            // That run is sorted by row if it has more than one entry.
                            if (index1templist[i] > prev)
                            {
                                // A one-entry run is already sorted, so the sort is skipped.
                                if (i > unique0 + 1)
                                    Module1.Introsort(rowIndx, val, unique0, i - 1);
                                unique0 = i;
                                prev = index1templist[i];
                            }
                        }
                        // The final run is not followed by a column change, so it is sorted here.
                        if (nInp > unique0 + 1)
                        {
                            Module1.Introsort(rowIndx, val, unique0, nInp - 1);
                        }
                        // Merges repeats, which are now adjacent because both column and row are
                        // sorted, in all three buffers together.
                        SparseBoolArray.CombineDuplicates(index1templist, rowIndx, val);
                        // The count is reread after merging.
                        nInp = CountCells;
                        prev = 0;
                        for (i = 0; i < nInp; i++)
                        {
                            // Same offset fill as the fast path, but reading the column from the
                            // separate buffer.
                            if (index1templist[i] > prev)
                            {
                                next = prev + 1;
                                while (next <= index1templist[i])
                                {
                                    colBegin[next] = i;
                                    next++;
                                }
                                prev = index1templist[i];
                            }
                        }
                        // Offsets after the last used column are closed with the total count.
                        next = prev + 1;
                        while (next <= sizedim1)
                        {
                            colBegin[next] = nInp;
                            next++;
                        }
                    }
                    else
                    {
                        // The preallocated buffer is reused to carry the original input positions.
                        tempindx = index1templist;
                        for (j = 0; j < nInp; j++)
                        {
                            tempindx.Add(j);
                            // rowIndx temporarily holds column indices, so the position-carrying
                            // sort orders entries by column.
                            rowIndx.Add((int)index1List[j]);
                        }
                        // After this sort, tempindx lists the input positions in column order.
                        Module1.SortIndices(rowIndx, tempindx, 0, nInp - 1);
                        prev = 0;
                        for (j = 0; j < nInp; j++)
                        {
                            // Offsets are built while rowIndx still holds the columns.
                            if (rowIndx[j] > prev)
                            {
                                next = prev + 1;
                                while (next <= rowIndx[j])
                                {
                                    colBegin[next] = j;
                                    next++;
                                }
                                prev = rowIndx[j];
                            }
                        }
                        next = prev + 1;
                        while (next <= sizedim1)
                        {
                            colBegin[next] = nInp;
                            next++;
                        }
                        // rowIndx now gets the real rows and val the values, both gathered through
                        // the sorted positions.
                        for (j = 0; j < nInp; j++)
                        {
                            tempIndx = tempindx[j];
                            rowIndx[j] = (int)index0List[tempIndx];
                            val.Add((bool)valList[tempIndx]);
                        }
                        // Each column range is then sorted by row. Ranges of zero or one entry
                        // need no sort.
                        for (j = 0; j < sizedim1; j++)
                        {
                            int colStart = colBegin[j];
                            int colEnd = colBegin[j + 1];
                            if (colEnd - colStart > 1)
                            {
                                Module1.Introsort(rowIndx, tempindx, val, colStart, colEnd - 1);
                            }
                        }
                        // Repeats are removed column by column. The offsets are passed in, so they
                        // can be kept consistent with the shortened buffers.
                        SparseBoolArray.CompactDuplicates(sizedim1, colBegin, rowIndx, val, tempindx);
                    }
                }
            }
            else
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
        }


        /// <summary>
        /// Calls the constructor routine to initialize based on 
        /// unsorted input lists (of i, val).  Assumes a 
        /// one column vector.
        /// </summary>
        /// <param name="index0List">The i list (row indices)</param>
        /// <param name="valList">The list of values, these must have the
        /// length of the input lists</param>
        /// <param name="sumDuplicates">True if repeated indices 
        /// are to be combined with a logical or, otherwise they are
        /// just assigned</param>
        private void InitFromUnsortedList(IList index0List,
            IList valList, bool sumDuplicates)
        {
            // Column-vector fill from unsorted input. For sparse input it chooses between sorting
            // and a row bitmap.
            int nInp = index0List.Count;
            int nVal = valList.Count;
            if (nInp == nVal)
            {
                int i;
                IndexBuffer tempindx;

                int nMemSize;
                // log2(32) is 5, so each int in the bitmap covers 32 rows and row r maps to word r
                // >> 5.
                int rowShift = (int)(Math.Log(32, 2));
                // Sorting is used when the bitmap (rows / 32 words) would be larger than the
                // input. For example, 10,000 rows with 100 entries gives 312 words, which is more
                // than 100, so the sort path runs.
                if ((sizedim0 >> rowShift) > nInp)
                {
                    if (sumDuplicates)
                    {
                        for (i = 0; i < nInp; i++)
                        {
                            rowIndx.Add((int)index0List[i]);
                            val.Add((bool)valList[i]);
                        }
                        // Sorting brings repeats next to each other, so they can be merged.
                        Module1.Introsort(rowIndx, val, 0, CountCells - 1);
                        SparseBoolArray.CombineDuplicates(rowIndx, val);
                        // A single column, so the offsets are simply 0 and the stored count.
                        colBegin[0] = 0;
                        colBegin[1] = CountCells;
                    }
                    else
                    {
                        tempindx = new IndexBuffer((ulong)nInp);
                        for (i = 0; i < nInp; i++)
                        {
                            // Records the input position of each entry; this carries order through
                            // the sort.
                            tempindx.Add(i);
                            rowIndx.Add((int)index0List[i]);
                            val.Add((bool)valList[i]);
                        }
                        Module1.Introsort(rowIndx, tempindx, val, 0, CountCells - 1);
                        // Repeats are resolved using the recorded input positions.
                        SparseBoolArray.CompactDuplicates(rowIndx, val, tempindx);
                        colBegin[0] = 0;
                        colBegin[1] = CountCells;
                    }
                }
                else
                {
                    // The bitmap path for dense input. Repeats are set aside here and applied
                    // after the first occurrences have been sorted.
                    IndexBuffer tempList = new IndexBuffer((ulong)(Math.Min(1024, nInp)));
                    // One bit per row. The extra word covers a remainder of fewer than 32 rows.
                    int[] occupiedRows = new int[(sizedim0 >> rowShift) + 1];
                    colBegin[0] = 0;
                    int k = 0;
                    for (i = 0; i < nInp; i++)
                    {
                        // Word index: row 70 falls in word 70 >> 5 = 2.
                        k = (int)(index0List[i]) >> rowShift;
                        // Bit within the word: 70 - (2 << 5) = 6, so the mask is 1 << 6.
                        int ind = (int)(index0List[i]) - (k << rowShift);
                        int mask = 1 << ind;
                        // The bit is already set, so this row was seen before. The entry goes to
                        // the later pass instead of being stored twice.
                        if ((occupiedRows[k] & mask) != 0)
                        {
                            tempList.Add(i);
                        }
                        else
                        {
                            rowIndx.Add((int)index0List[i]);
                            val.Add((bool)valList[i]);
                            // Marks the row, so that any later repeat of it is deferred.
                            occupiedRows[k] |= mask;
                        }
                    }
                    // Only first occurrences are stored, so this count is final: the deferred pass
                    // never adds cells.
                    nMemSize = CountCells;
                    colBegin[1] = nMemSize;
                    // Sorting the unique rows makes the binary search below possible.
                    Module1.Introsort(rowIndx, val, 0, nMemSize - 1);
                    if (sumDuplicates)
                    {
                        for (i = 0; i < tempList.Count; i++)
                        {
                            int xi = tempList[i];
                            // A deferred repeat's row always has a first occurrence, so this
                            // search finds an existing cell.
                            int cellIdx = rowIndx.BinarySearch(0, nMemSize, (int)index0List[xi], null);
                            bool convVal1 = BoolOps.ConvertVal(valList[xi]);
                            bool isNonZero = val[cellIdx];
                            // Or-merge of the repeat into the stored value.
                            val[cellIdx] = isNonZero || convVal1;
                        }
                    }
                    else
                    {
                        for (i = 0; i < tempList.Count; i++)
                        {
                            int xi = tempList[i];
                            int cellIdx = rowIndx.BinarySearch(0, nMemSize, (int)index0List[xi], null);
                            // Last-write variant: deferred repeats are applied in input order, so
                            // the final repeat wins.
                            val[cellIdx] = (bool)valList[xi];
                        }
                    }
                }
            }
            else
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
        }


        /// <summary>
        /// Allows assignment of the contents of this array from the
        /// external i, j, val lists that are usually accessible
        /// in a sparse matrix in another package.
        /// </summary>
        /// <param name="index0List"> The rowlist
        /// of all row indices that have data.  This will start at 
        /// index zero, so the user needs to convert, if they
        /// were instead using a one-based index
        /// </param>
        /// <param name="index1List">This 
        /// IList contains the index of the column for the data.  This
        /// will start at index zero, so the user needs to convert, if they
        /// were instead using a one-based index
        /// </param>
        /// <param name="valList">
        /// This IList contains the actual values of the nonzero
        /// values assigned into the array
        /// </param>
        /// <param name="inputOrder">This lists which order the input values are
        /// stored in</param>
        public virtual void ImportFromList(IList index0List, IList index1List,
            IList valList, SortOrder inputOrder)
        {
            // Replaces the whole contents with the given coordinate lists. The matrix size itself
            // does not change.
            int nCap = valList.Count;
            if (rowIndx.Capacity <= nCap)
            {
                rowIndx.Clear();
                val.Clear();
            }
            else
            {
                nCap = (nCap + BlockSize - 1) & ~(BlockSize - 1);
                rowIndx = new IndexBuffer((ulong)nCap);
                val = new List<bool>(nCap);
            }
            // Offsets are cleared, so no column range from the old contents survives into the new
            // fill.
            System.Array.Clear(colBegin, 0, sizedim1 + 1);
            // Only SortOrder.SortedBy1 takes the sorted path. Every other order is treated as
            // unsorted and gets sorted.
            if (inputOrder == SortOrder.SortedBy1)
                InitFromSortedList(index0List, index1List, valList,
                    (typeof(bool) != typeof(System.Object)));
            else
                InitFromUnsortedList(index0List, index1List, valList,
                    (typeof(bool) != typeof(System.Object)));
        }


        /// <summary>
        /// Allows assignment of the contents of this array from the
        /// external i, val lists that are usually accessible
        /// in a sparse vector in another package.
        /// </summary>
        /// <param name="index0List"> The rowlist
        /// of all row indices that have data.  This will start at 
        /// index zero, so the user needs to convert, if they
        /// were instead using a one-based index
        /// </param>
        /// <param name="valList">
        /// This IList contains the actual values of the nonzero
        /// values assigned into the array
        /// </param>
        /// <param name="sortedInput">
        /// Notifies the method implementation if the input data is already
        /// sorted by index.</param>
		public virtual void ImportFromList(IList index0List,
            IList valList, bool sortedInput)
        {
            // Vector form of the import; the current size is kept.
            int nCap = valList.Count;
            if (rowIndx.Capacity <= nCap)
            {
                rowIndx.Clear();
                val.Clear();
            }
            else
            {
                nCap = (nCap + BlockSize - 1) & ~(BlockSize - 1);
                rowIndx = new IndexBuffer((ulong)nCap);
                val = new List<bool>(nCap);
            }
			// Both vector offsets are cleared before the new fill.
			System.Array.Clear(colBegin, 0, sizedim1 + 1);
            // The sorted path throws if the rows go backwards.
            if (sortedInput)
                InitFromSortedList(index0List, valList,
                    (typeof(bool) != typeof(System.Object)));
            else
                InitFromUnsortedList(index0List, valList,
                    (typeof(bool) != typeof(System.Object)));
        }


		[Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public virtual void ExportToList(out IList index0List, out IList index1List,
            out IList valList, SortOrder outputOrder) 
        {
            // Lists the stored cells either row-major or in storage order.
            int i;
            int j;
            int nErr;
            int c;
            int k;
            // SortedBy0 gives row-major output through a counting sort on row.
            if (outputOrder == SortOrder.SortedBy0)
            {
                j = CountCells;
                index0List = new ArrayList(j);
                valList = new ArrayList(j);
                index1List = new ArrayList(j);
                // First pass: count how many stored cells each row has.
                int[] rowtemp = new int[sizedim0];
                for (k = 0; k < j; k++)
                {
                    // Placeholders, so the scatter below can write by position.
                    index0List.Add(null);
                    index1List.Add(null);
                    valList.Add(null);
                    rowtemp[rowIndx[k]] += 1;
                }
                // Turns the counts into start offsets in place. Counts [2,1,3] become [0,2,3].
                int accumulate = rowtemp[0];
                rowtemp[0] = 0;
                for (i = 1; i < sizedim0; i++)
                {
                    int temp = rowtemp[i - 1] + accumulate;
                    accumulate = rowtemp[i];
                    rowtemp[i] = temp;
                }
                // Walking the columns in ascending order means each row's cells land in ascending
                // column order.
                for (c = 0; c < sizedim1; c++)
                {
                    k = colBegin[c];
                    while (k < colBegin[c + 1])
                    {
                        // Takes the next free slot for this row and then advances it.
                        nErr = rowtemp[rowIndx[k]]++;
                        index1List[nErr] = c;
                        index0List[nErr] = rowIndx[k];
                        valList[nErr] = val[k];
                        k++;
                    }
                }
            }
            else
            {
                // Storage order, which is column-major: rows and values are copied as they are.
                j = CountCells;
                index0List = new ArrayList(rowIndx);
                valList = new ArrayList(val);
                index1List = new ArrayList(j);
                // Each column index is repeated as many times as the column has cells.
                for (c = 0; c < sizedim1; c++)
                {
                    // Stops once every cell has a column, which skips the trailing empty columns.
                    if (index1List.Count == j)
                        break;
                    k = colBegin[c];
                    int position = c + 1;
                    if (k < colBegin[position])
                    {
                        do
                        {
                            index1List.Add(c);
                            k++;
                        } while (k < colBegin[position]);
                    }
                }
            }
        }


		[Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public virtual void ExportToList(out IList index0List,
            out IList valList) 
        {
			if (sizedim0 == 1)
				index0List = new ArrayList(colBegin);
			else
				index0List = new ArrayList(rowIndx);
			valList = new ArrayList(val);
		}


        /// <summary>
        /// Typed counterpart of the export. Row-major when SortedBy0 is asked for, column-major
        /// otherwise.
        /// </summary>
        public virtual void ExportToLists(out List<int> index0List,
            out List<int> index1List, out List<bool> valList, SortOrder outputOrder) 
        {
            int i;
            int j;
            int nErr;
            int c;
            int k;
            if (outputOrder == SortOrder.SortedBy0)
            {
                // List entries are created up front, so the scatter can index them directly.
                j = CountCells;
                index0List = new List<int>(j);
                index1List = new List<int>(j);
                valList = new List<bool>(j);
                int[] rowtemp = new int[sizedim0];
                for (k = 0; k < j; k++)
                {
                    // -1 and false are placeholders; the scatter overwrites every one of them,
                    // since each stored cell gets exactly one slot.
                    index0List.Add(-1);
                    index1List.Add(-1);
                    valList.Add(false);
                    // Number of stored cells per row.
                    rowtemp[rowIndx[k]] += 1;
                }
                // Exclusive prefix sum. For example, counts [2,1,3] become starts [0,2,3].
                int accumulate = rowtemp[0];
                rowtemp[0] = 0;
                for (i = 1; i < sizedim0; i++)
                {
                    int temp = rowtemp[i - 1] + accumulate;
                    accumulate = rowtemp[i];
                    rowtemp[i] = temp;
                }

                // Column order within each row comes from visiting the columns in ascending order.
                for (c = 0; c < sizedim1; c++)
                {
                    k = colBegin[c];
                    while (k < colBegin[c + 1])
                    {
                        // The post-increment reserves the slot and moves this row's cursor
                        // forward.
                        nErr = rowtemp[rowIndx[k]]++;
                        index1List[nErr] = c;
                        index0List[nErr] = rowIndx[k];
                        valList[nErr] = val[k];
                        k++;
                    }
                }
            }
            else
            {
                // Column-major export: rows and values are copied straight from storage.
                j = CountCells;
                index0List = new List<int>(rowIndx);
                index1List = new List<int>(j);
                valList = new List<bool>(val);
                // Builds the column list by repeating c once for each cell in column c.
                for (c = 0; c < sizedim1; c++)
                {
                    // Once every cell has its column, the remaining columns must be empty.
                    if (index1List.Count == j)
                        break;
                    k = colBegin[c];
                    int position = c + 1;
                    if (k < colBegin[position])
                    {
                        do
                        {
                            index1List.Add(c);
                            k++;
                        } while (k < colBegin[position]);
                    }
                }
            }
        }


        /// <summary>
        /// Rows and values in storage order.
        /// </summary>
        public virtual void ExportToLists(out List<int> index0List,
            out List<bool> valList) 
        {
			if (sizedim0 == 1)
				index0List = ArrayHelpers.OffsetsToIndices(colBegin, sizedim1);
			else
				index0List = new List<int>(rowIndx);
			// Values are copied into a new list.
			valList = new List<bool>(val);
		}


		/// <summary>
		/// Reads a coordinate file into this matrix and replaces the size and contents. Text infers
		/// the size from the largest index; MatrixMarket reads it from the size line.
		/// </summary>
		public virtual void ImportFromFile(string fileName, SparseFileFormat sff, bool zeroIndexing)
		{
			int i;
			int j;
			int capacity;
			IndexBuffer tempi = null;
            string[] splitstr;
			bool cellVal;
            string line;
            bool isptrn;
            bool issymm;
            bool isskew;
            StreamReader fs;
            try
            {
                // The reader is disposed in the inner finally block.
                fs = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read));
                try
                {
                    // Pattern files carry no value column, so every entry keeps cellVal = true.
                    isptrn = (issymm = (isskew = (false)));
                    cellVal = true;
                    line = null;
                    // Fields may be separated by spaces or commas; empty fields are dropped.
                    char[] delim = new char[2] { ' ', ',' };
                    splitstr = null;
                    capacity = 0;
                    j = 0;
                    i = 0;
                    switch (sff)
                    {
                        case SparseFileFormat.Coordinate:
                            // The lines are counted first to size the buffers, and then the stream
                            // is read again from the start.
                            int numlines = 0;
                            while ((line = fs.ReadLine()) != null)
                            {
                                numlines++;
                            }
                            // The reader's buffer must be discarded along with the seek, otherwise
                            // text already buffered would be returned again after the rewind.
                            fs.DiscardBufferedData();
                            fs.BaseStream.Seek(0, SeekOrigin.Begin);
                            // Every line is treated as one entry; no header or comment lines are
                            // expected in the text format.
                            capacity = numlines;
                            if (val == null || numlines > val.Capacity)
                            {
                                rowIndx = new IndexBuffer((ulong)numlines);
                                val = new List<bool>(numlines);
                            }
                            else
                            {
                                rowIndx.Clear();
                                val.Clear();
                            }
                            // Collects column indices, parallel to rowIndx, until the final sort.
                            tempi = new IndexBuffer((ulong)numlines);
                            line = fs.ReadLine();
                            if (line != null)
                            {
                                splitstr = line.Split(delim, 4, StringSplitOptions.RemoveEmptyEntries);
                                // Two fields on the first line mark the whole file as a pattern.
                                // Later lines then skip value parsing.
                                if (splitstr.Length == 2)
                                {
                                    isptrn = true;
                                }
                                else
                                {
                                    // Any nonzero number reads as true.
                                    cellVal = (double.Parse(splitstr[2]) != 0) ? true : false;
                                }
                                int nRow = int.Parse(splitstr[0]);
                                int nCol = int.Parse(splitstr[1]);
                                // Zero-based indices are taken as they are; one-based indices are
                                // shifted down by one.
                                if (zeroIndexing)
                                {
                                    if (nRow < 0 || nCol < 0)
                                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                    rowIndx.Add(nRow);
                                    tempi.Add(nCol);
                                    // i and j track the size implied by the largest index, so they
                                    // hold index + 1.
                                    i = nRow + 1;
                                    j = nCol + 1;
                                }
                                else
                                {
                                    // One-based files must not contain 0.
                                    if (nRow <= 0 || nCol <= 0)
                                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                    rowIndx.Add(nRow - 1);
                                    tempi.Add(nCol - 1);
                                    // For one-based input, the largest index itself is the size.
                                    i = nRow;
                                    j = nCol;
                                }
                                val.Add(cellVal);
                            }
                            while ((line = fs.ReadLine()) != null)
                            {
                                if (isptrn)
                                {
                                    splitstr = line.Split(delim, 3, StringSplitOptions.RemoveEmptyEntries);
                                }
                                else
                                {
                                    splitstr = line.Split(delim, 4, StringSplitOptions.RemoveEmptyEntries);
                                    // In a non-pattern file each line sets cellVal. A pattern file
                                    // keeps true.
                                    cellVal = (double.Parse(splitstr[2]) != 0) ? true : false;
                                }
                                int nRow = int.Parse(splitstr[0]);
                                int nCol = int.Parse(splitstr[1]);
                                if (zeroIndexing)
                                {
                                    if (nRow < 0 || nCol < 0)
                                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);

                                    rowIndx.Add(nRow);
                                    tempi.Add(nCol);
                                    // Keeps the running maximum row count.
                                    i = (i >= nRow + 1) ? i : (nRow + 1);
                                    j = (j >= nCol + 1) ? j : (nCol + 1);
                                }
                                else
                                {
                                    if (nRow <= 0 || nCol <= 0)
                                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                    rowIndx.Add(nRow - 1);
                                    tempi.Add(nCol - 1);
                                    // Running maximum for one-based input.
                                    i = (i >= nRow) ? i : nRow;
                                    j = (j >= nCol) ? j : nCol;
                                }
                                val.Add(cellVal);
                            }
                            // The offsets are reallocated only when the column count changes;
                            // otherwise the existing array is reused and fully rewritten below.
                            if (j != sizedim1)
                            {
                                sizedim1 = j;
                                colBegin = new int[j + 1];
                            }
                            // The row count becomes the largest row seen.
                            sizedim0 = i;
                            break;
                        case SparseFileFormat.MatrixMarket:
                        case SparseFileFormat.MatrixMarketNoHeader:
                            // Only the headed variant reads and checks the banner line.
                            if (sff == SparseFileFormat.MatrixMarket)
                            {
                                line = fs.ReadLine();
                                if (line == null)
                                    throw new FormatException("Error reading matrix data file");
                                splitstr = line.Split(delim, 6, StringSplitOptions.RemoveEmptyEntries);
                                // Only the coordinate matrix form is accepted, and complex or
                                // hermitian data is refused.
                                if (splitstr[0] != "%%MatrixMarket" ||
                                    splitstr[1].ToLower() != "matrix" ||
                                    splitstr[2].ToLower() != "coordinate" ||
                                    splitstr[3].ToLower() == "complex" ||
                                    splitstr[4].ToLower() == "hermitian"
                                    )
                                {
                                    throw new FormatException("Error reading matrix data file");
                                }
                                // A pattern field means the entries have no value column.
                                if (splitstr[3].ToLower() == "pattern")
                                    isptrn = true;
                                // Symmetric and skew-symmetric files store only one triangle, so
                                // off-diagonal entries are mirrored below.
                                if (splitstr[4].ToLower() == "symmetric")
                                    issymm = true;
                                else if (splitstr[4].ToLower() == "skew-symmetric")
                                    isskew = true;
                            }
                            // Skips comment lines that start with '%'. The first other line is the
                            // size line.
                            do
                            {
                                line = fs.ReadLine();
                                if (line == null)
                                    throw new FormatException("Error reading matrix data file");
                            } while (line[0] == '%');
                            splitstr = line.Split(delim, 4, StringSplitOptions.RemoveEmptyEntries);
                            // Size line: rows, columns and the number of entries.
                            i = int.Parse(splitstr[0]);
                            j = int.Parse(splitstr[1]);
                            capacity = int.Parse(splitstr[2]);
                            // Zero or negative sizes or entry counts are rejected.
                            if (i <= 0 || j <= 0 || capacity <= 0)
                                throw new InvalidDataException();
                            // Symmetric forms can double the entries, so their buffers are sized
                            // at twice the file count.
                            if ((!issymm && !isskew) && (val == null || capacity > val.Capacity))
                            {
                                val = new List<bool>(capacity);
                                rowIndx = new IndexBuffer((ulong)capacity);
                            }
                            else if ((issymm || isskew) && (val == null || (capacity * 2) > val.Capacity))
                            {
                                int capsymm = capacity * 2;
                                val = new List<bool>(capsymm);
                                rowIndx = new IndexBuffer((ulong)capsymm);
                            }
                            else
                            {
                                rowIndx.Clear();
                                val.Clear();
                            }
                            // The offsets are reallocated only when the column count changes.
                            if (j != sizedim1)
                                colBegin = new int[j + 1];
                            sizedim0 = i;
                            sizedim1 = j;
                            // Column buffer, sized to match the row and value buffers.
                            if ((issymm == false) && (isskew == false))
                            {
                                tempi = new IndexBuffer((ulong)capacity);
                            }
                            else
                            {
                                tempi = new IndexBuffer((ulong)(capacity * 2));
                            }
                            line = fs.ReadLine();
                            if (line != null)
                            {
                                splitstr = line.Split(delim, 4, StringSplitOptions.RemoveEmptyEntries);
                                // Two fields mean a pattern entry, even when the banner did not
                                // say so.
                                if (splitstr.Length == 2)
                                {
                                    isptrn = true;
                                }
                                else
                                {
                                    cellVal = (double.Parse(splitstr[2]) != 0) ? true : false;
                                }
                                int nRow = int.Parse(splitstr[0]);
                                int nCol = int.Parse(splitstr[1]);
                                if (zeroIndexing)
                                {
                                    // Indices are checked against the declared size, not inferred
                                    // from the data.
                                    if (nRow < 0 || nCol < 0 || nRow >= i || nCol >= j)
                                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);

                                    // Symmetric: the entry (r, c) also stands for (c, r). The
                                    // diagonal is not duplicated.
                                    if (issymm)
                                    {
                                        tempi.Add(nCol);
                                        rowIndx.Add(nRow);
                                        val.Add(cellVal);
                                        if (nRow != nCol)
                                        {
                                            tempi.Add(nRow);
                                            rowIndx.Add(nCol);
                                            val.Add(cellVal);
                                        }
                                    }
                                    else if (isskew)
                                    {
                                        tempi.Add(nCol);
                                        rowIndx.Add(nRow);
                                        val.Add(cellVal);
                                        if (nRow != nCol)
                                        {
                                            tempi.Add(nRow);
                                            rowIndx.Add(nCol);
                                            val.Add(cellVal);
                                        }
                                    }
                                    else
                                    {
                                        tempi.Add(nCol);
                                        rowIndx.Add(nRow);
                                        val.Add(cellVal);
                                    }
                                }
                                else
                                {
                                    // One-based indices must lie between 1 and the declared size.
                                    if (nRow <= 0 || nCol <= 0 || nRow > i || nCol > j)
                                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                    if (issymm)
                                    {
                                        // Shifted to zero-based before storing.
                                        int nCol0 = nCol - 1;
                                        tempi.Add(nCol0);
                                        int nRow0 = nRow - 1;
                                        rowIndx.Add(nRow0);
                                        val.Add(cellVal);
                                        if (nRow != nCol)
                                        {
                                            tempi.Add(nRow0);
                                            rowIndx.Add(nCol0);
                                            val.Add(cellVal);
                                        }
                                    }
                                    else if (isskew)
                                    {
                                        int nCol0 = nCol - 1;
                                        tempi.Add(nCol0);
                                        int nRow0 = nRow - 1;
                                        rowIndx.Add(nRow0);
                                        val.Add(cellVal);
                                        if (nRow != nCol)
                                        {
                                            tempi.Add(nRow0);
                                            rowIndx.Add(nCol0);
                                            val.Add(cellVal);
                                        }
                                    }
                                    else
                                    {
                                        tempi.Add(nCol - 1);
                                        rowIndx.Add(nRow - 1);
                                        val.Add(cellVal);
                                    }
                                }
                            }
                            // The first entry was handled above, so the remaining count - 1 lines
                            // are read here.
                            for (int t = 1; t < capacity; t++)
                            {
                                line = fs.ReadLine();
                                // A file with fewer lines than its declared count is rejected.
                                if (line == null)
                                    throw new InvalidDataException();
                                if (isptrn)
                                {
                                    splitstr = line.Split(delim, 3, StringSplitOptions.RemoveEmptyEntries);
                                }
                                else
                                {
                                    splitstr = line.Split(delim, 4, StringSplitOptions.RemoveEmptyEntries);
                                    cellVal = (double.Parse(splitstr[2]) != 0) ? true : false;
                                }
                                int nRow = int.Parse(splitstr[0]);
                                int nCol = int.Parse(splitstr[1]);
                                if (zeroIndexing)
                                {
                                    if (nRow < 0 || nCol < 0 || nRow >= i || nCol >= j)
                                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                    if (issymm)
                                    {
                                        tempi.Add(nCol);
                                        rowIndx.Add(nRow);
                                        val.Add(cellVal);
                                        if (nRow != nCol)
                                        {
                                            tempi.Add(nRow);
                                            rowIndx.Add(nCol);
                                            val.Add(cellVal);
                                        }
                                    }
                                    else if (isskew)
                                    {
                                        tempi.Add(nCol);
                                        rowIndx.Add(nRow);
                                        val.Add(cellVal);
                                        if (nRow != nCol)
                                        {
                                            tempi.Add(nRow);
                                            rowIndx.Add(nCol);
                                            val.Add(cellVal);
                                        }
                                    }
                                    else
                                    {
                                        tempi.Add(nCol);
                                        rowIndx.Add(nRow);
                                        val.Add(cellVal);
                                    }
                                }
                                else
                                {
                                    if (nRow <= 0 || nCol <= 0 || nRow > i || nCol > j)
                                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                                    if (issymm)
                                    {
                                        int nCol0 = nCol - 1;
                                        tempi.Add(nCol0);
                                        int nRow0 = nRow - 1;
                                        rowIndx.Add(nRow0);
                                        val.Add(cellVal);
                                        if (nRow != nCol)
                                        {
                                            tempi.Add(nRow0);
                                            rowIndx.Add(nCol0);
                                            val.Add(cellVal);
                                        }
                                    }
                                    else if (isskew)
                                    {
                                        int nCol0 = nCol - 1;
                                        tempi.Add(nCol0);
                                        int nRow0 = nRow - 1;
                                        rowIndx.Add(nRow0);
                                        val.Add(cellVal);
                                        if (nRow != nCol)
                                        {
                                            tempi.Add(nRow0);
                                            rowIndx.Add(nCol0);
                                            val.Add(cellVal);
                                        }
                                    }
                                    else
                                    {
                                        tempi.Add(nCol - 1);
                                        rowIndx.Add(nRow - 1);
                                        val.Add(cellVal);
                                    }
                                }
                            }
                            // Usually a no-op, since the size was already taken from the size
                            // line.
                            if (j != sizedim1)
                            {
                                sizedim1 = j;
                                colBegin = new int[j + 1];
                            }
                            sizedim0 = i;
                            break;
                        default:
                            // Any other format is ignored without change, except the one that
                            // throws.
                            if (sff == SparseFileFormat.Harwell_Boeing)
								throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
							return;
                    }
                    // Common tail: sort by column, sort each column's run by row, merge repeats,
                    // then build the offsets.
                    int rowprev = 0;
					int colprev = 0;
					int ctempi = val.Count;
                    // Sort keyed on the column buffer, moving rows and values along with it.
                    Module1.Introsort(tempi, rowIndx, val, 0, ctempi - 1);
                    int cii = 0;
                    for (cii = 0; cii < ctempi; cii++)
                    {
                        // A column change ends the previous run, which is sorted by row if it has
                        // more than one entry.
                        if (tempi[cii] > rowprev)
                        {
                            if (cii > colprev + 1)
                                Module1.Introsort(rowIndx, val, colprev, cii - 1);
                            colprev = cii;
                            rowprev = tempi[cii];
                        }
                    }
                    // The last run has no following column change, so it is sorted here.
                    if (ctempi > colprev + 1)
                    {
                        Module1.Introsort(rowIndx, val, colprev, ctempi - 1);
                    }
                    // Repeats, including a mirrored diagonal that would never arise, are merged by
                    // logical or.
                    SparseBoolArray.CombineDuplicates(tempi, rowIndx, val);
                    // The count after merging is used for the offsets.
                    ctempi = CountCells;
                    rowprev = 0;
                    for (cii = 0; cii < ctempi; cii++)
                    {
                        if (tempi[cii] > rowprev)
                        {
                            // Every column up to and including this one that does not yet have a
                            // start gets the current position.
                            for (int ej = rowprev + 1; ej <= tempi[cii]; ej++)
                            {
                                colBegin[ej] = cii;
                            }
                            rowprev = tempi[cii];
                        }
                    }
                    // Trailing empty columns close at the total.
                    int ek = rowprev + 1;
                    while (ek <= sizedim1)
                    {
                        colBegin[ek] = ctempi;
                        ek++;
                    }
				}
                finally
                {
                    if (fs != null)
                        ((IDisposable)fs).Dispose();
                }

            }
            catch (Exception e)
            {

                throw e;
            }
		}


        /// <summary>
        /// Appends one row. When truncation is on, it shows the first and last maxOut columns with
        /// a count of the hidden ones. For example, 10 columns with maxOut 3 give columns 0-2, "
        /// ...4 cols... ", then 7-9.
        /// </summary>
        private void BuildRowString(StringBuilder sb, int row)
        {
            int maxOut = ArrayInternalSettings.GetMaxOutputLength();
            if (!ArrayInternalSettings.GetTruncateMatrixOutput())
            {
                // With truncation off every column is printed, and the elision test below can
                // never fire.
                maxOut = sizedim1;
            }
            // Rows after the first start with a space, lining up under the opening bracket.
            if (row != 0)
            {
                sb.Append(" ");
            }
            string valstr;
            for (int j = 0; j < Math.Min(maxOut, sizedim1); j++)
            {
                valstr = BoolOps.FormatVal(Get(row, j));
                sb.Append(valstr + " ");
            }
            int maxColOut2 = maxOut * 2;
            int maxColOut = sizedim1;
            // The gap is counted as total minus both shown edges: 10 - 6 = 4.
            if (maxColOut > maxColOut2)
            {
                sb.Append(string.Format(" ...{0} cols... ", maxColOut - maxColOut2));
            }

            // Starting at the larger of maxOut and size - maxOut prevents printing a column twice
            // when the matrix is narrow. For 5 columns with maxOut 3 this prints columns 3 and 4.
            for (int j = Math.Max(maxOut, sizedim1 - maxOut); j < sizedim1; j++)
            {
                valstr = BoolOps.FormatVal(Get(row, j));
                sb.Append(valstr + " ");
            }
            // The trailing space is dropped. Every row except the last then ends with ";\n".
            if (row != sizedim0 - 1)
            {
                sb.Remove(sb.Length - 1, 1);
                sb.Append(";" + "\n");
            }
            else
            {
                sb.Remove(sb.Length - 1, 1);
            }
        }


        #region To String

        /// <summary>
        /// Converts this matrix to a string listing its rows, separated by
        /// semicolons and enclosed in brackets.  Long outputs are truncated
        /// according to the array output settings.
        /// </summary>
        /// <returns>A string containing the rows of this matrix</returns>
        public override string ToString()
        {
            // Row truncation mirrors the column truncation done in BuildRowString.
            int maxRowOut = ArrayInternalSettings.GetMaxOutputLength();
            if (!ArrayInternalSettings.GetTruncateMatrixOutput())
            {
                maxRowOut = sizedim0;
            }
            StringBuilder sb;
            sb = new StringBuilder();
            sb.Append("[");
            for (int i = 0; i < Math.Min(maxRowOut, sizedim0); i++)
            {
                BuildRowString(sb, i);
            }
            int maxRowOut2 = maxRowOut * 2;
            int maxRowOut3 = sizedim0;
            // Printed only when rows exist beyond both shown edges.
            if (maxRowOut3 > maxRowOut2)
            {
                sb.Append(string.Format(" ...{0} rows...\n", maxRowOut3 - maxRowOut2));
            }

            // The same non-overlap rule as for the columns.
            for (int i = Math.Max(maxRowOut, sizedim0 - maxRowOut); i < sizedim0; i++)
            {
                BuildRowString(sb, i);
            }
            sb.Append("];");
            return sb.ToString();
        }
        #endregion

        #region Internal Methods


        /// <summary>
        /// Returns the storage position of (i, j), or a negative value whose complement is where it
        /// would be inserted. No bounds checks are done here.
        /// </summary>
        internal int FindIndex(int i, int j)
        {
            int j2plus1 = j + 1;
            int colStart = colBegin[j];
            int colRangeSize = colBegin[j2plus1] - colStart;
            int cellFound = rowIndx.BinarySearch(colStart, colRangeSize, i, null);
            return cellFound;
        }

        

        /// <summary>
        /// Uses linear indexing to find and return an element in the
        /// sparse array.  If the element isn't in the array, then the
        /// zero value is returned.
        /// </summary>
        /// <param name="idx">The index into the array to access</param>
        /// <returns>
        /// Either the value at the given index if it is set, otherwise
        /// the zero value, since sparse arrays don't set zeros</returns>
		internal bool Get(int idx)
        {
            // Vector indexing: a row vector indexes columns and anything else indexes rows. A
            // matrix with more than one column only ever reaches column 0 here.
            if (sizedim0 == 1)
                return Get(0, idx);
            else
                return Get(idx, 0);
        }


        /// <summary>
        /// Uses row/col indexing to find and return an element in the
        /// sparse array.  If the element isn't in the array, then the
        /// zero value is returned.
        /// </summary>
        /// <param name="i">The row index</param>
        /// <param name="j">The column index</param>
        /// <returns>
        /// Either the value at the given row/col index if it is set, otherwise
        /// the zero value, since sparse arrays don't set zeros</returns>
        internal bool Get(int i, int j)
        {
            // No bounds checks; callers validate. A j outside the columns would read offsets out
            // of range.
            int idx;
            int j2plus1 = j + 1;
            int colStart = colBegin[j];
            int colRangeSize = colBegin[j2plus1] - colStart;
            // Binary search on the sorted rows of column j only.
            idx = rowIndx.BinarySearch(colStart, colRangeSize, i, null);
            if (idx >= 0)
                return val[idx];
            else
            {
                // A cell that is not stored reads as false, the zero value.
                return false;
            }
        }


        /// <summary>
        /// Same vector mapping as Get(int): row vectors index by column.
        /// </summary>
        internal void Set(int idx, bool val)
        {
            if (sizedim0 == 1)
                Set(0, idx, val);
            else
                Set(idx, 0, val);
        }


        /// <summary>
        /// Uses row/col indexing to set an element in the sparse array.
        /// If the element already exists it is replaced, otherwise a true
        /// value is inserted into the array.
        /// </summary>
        /// <param name="i">The row index</param>
        /// <param name="j">The column index</param>
        /// <param name="value">The value to be assigned into the sparse array</param>
		internal void Set(int i, int j, bool value)
        {
            int j2plus1;
            int[] colBeginArray = colBegin;
            int cellFound;

            int colStart = colBeginArray[j];
            int colRangeSize = colBeginArray[j + 1] - colStart;
            // A negative result is the complement of the position where row i would keep the
            // column sorted.
            cellFound = rowIndx.BinarySearch(colStart, colRangeSize, i, null);
            if (cellFound >= 0)
            {
                // An existing cell is overwritten even with false, so an explicit false can remain
                // stored until RemoveZeros runs.
                val[cellFound] = value;
            }
            else
            {
                // Setting a missing cell to false stores nothing, since absent already reads as
                // false.
                if (value)
                {
                    // Inserting at the complement position keeps the column's rows ascending.
                    int insertIntoCell = ~cellFound;
                    val.Insert(insertIntoCell, value);
                    rowIndx.Insert(insertIntoCell, i);
                    j2plus1 = j + 1;
                    // Each later column start, and the closing total, moves up by one to cover the
                    // new cell.
                    while (j2plus1 <= sizedim1)
                    {
                        colBeginArray = colBegin;
                        colBeginArray[j2plus1] = colBeginArray[j2plus1] + 1;
                        j2plus1++;
                    }
                }
            }
        }


        /// <summary>
        /// Column-major linear position: with 3 rows, (2, 1) gives 5.
        /// </summary>
        private int GetLocationHash(int i, int j)
        {
            return sizedim0 * j + i;
        }


        #endregion


		#region Selection
		/// <summary>
		/// The indices come from a buffer over this matrix's row memory at the column's start; the
		/// values are a GetRange of val. Both are handed to a sorted-input column constructor.
		/// </summary>
		public virtual unsafe ISparseArray<bool> GetColSparse(int colidx)
        {
            CheckColIndex(colidx);
            int colStart = colBegin[colidx];
            int colRange = colBegin[colidx + 1] - colStart;
            var rowindices = new IndexBuffer(colStart, rowIndx.pMem, colRange);
            // listIsSorted is true because the rows within one column are already ascending.
            return new ConcreteSparseBoolMatrix(sizedim0, rowindices, val.GetRange(colStart, colRange), true);
        }

        /// <summary>
        /// Builds a 1 by n matrix from one row, searching each column for that row.
        /// </summary>
        public virtual ISparseArray<bool> GetRowSparse(int rowidx)
        {
            int i;
            SparseBoolMatrix.SortedInsertor spIns = null;
            CheckRowIndex(rowidx);
			ConcreteSparseBoolMatrix denseRowVector = new ConcreteSparseBoolMatrix(1, sizedim1);
            // Columns are visited in ascending order, which satisfies Insert's column-major
            // requirement.
            SparseBoolMatrix.SortedInsertor tempVar = new SparseBoolMatrix.SortedInsertor(denseRowVector);
            bool fSuccess = false;
            try
            {
                spIns = tempVar;
                int cellFound;
                int colStart;
                int colRange;
                int[] colStartArray;
                for (i = 0; i < sizedim1; i++)
                {
                    colStartArray = colBegin;
                    colStart = colStartArray[i];
                    colRange = colStartArray[i + 1] - colStart;
                    // Empty columns are skipped without a search.
                    if (colRange > 0)
                    {
                        cellFound = rowIndx.BinarySearch(colStart, colRange, rowidx, null);
                        if (cellFound >= 0)
                            spIns.Insert(0, i, val[cellFound]);
                    }
                    else if (colBegin[i] == CountCells)
                        break;
                }
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    spIns.Dispose();
            }
            // Closes the offsets for the columns after the last one found.
            spIns.Dispose();
			return denseRowVector;
		}

        /// <summary>
        /// Copies whole columns in the given order into a new matrix. The same column may be listed
        /// more than once.
        /// </summary>
        public virtual unsafe ISparseArray<bool> GetColsSparse(IList<int> colsToGet)
        {
            // An empty list, or more columns than exist, throws ArgumentException.
            if (colsToGet.Count <= sizedim1 && colsToGet.Count != 0)
            {
                ConcreteSparseBoolMatrix retobj = new ConcreteSparseBoolMatrix(sizedim0, colsToGet.Count);
                // Output column i gets source column colsToGet[i], and its end offset is the
                // running count.
                retobj.colBegin[0] = 0;
                for (int i = 0; i < colsToGet.Count; i++)
                {
                    int colStart;
                    int colIdx = colsToGet[i];
                    CheckColIndex(colIdx);
                    IndexBuffer inds;
                    int colRangeSize;
                    int[] colStartArray = colBegin;

                    colStart = colStartArray[colIdx];
                    colRangeSize = colStartArray[colIdx + 1] - colStart;

                    // The range of this column's rows is appended as one block.
                    inds = new IndexBuffer(colStart, rowIndx.pMem, colRangeSize);
                    retobj.rowIndx.AddRange(inds.pMem, inds.Count);
                    retobj.val.AddRange(val.GetRange(colStart, colRangeSize));
                    int colidxp1 = i + 1;
                    // After the append, the stored count is where output column i ends.
                    retobj.colBegin[colidxp1] = retobj.CountCells;
                }
                return retobj;
            }
            else
                throw new ArgumentException(ArrayExceptStrings.invalidSize);
        }


        /// <summary>
        /// Gets an arbitrary collection of rows from the current Sparse Matrix
        /// and returns it as a new Sparse Matrix
        /// </summary>
        /// <param name="rowsToGet">Collection of row indices to get</param>
        /// <returns>New Sparse Matrix with the selected rows</returns>
		public virtual ISparseArray<bool> GetRowsSparse(IList<int> rowsToGet)
        {
            // Builds a matrix whose row j is source row rowsToGet[j]. The outer loop over columns
            // keeps the inserts column-major.
            int i;
            int j;
            SparseBoolMatrix.SortedInsertor spIns = null;
            // An empty list, or more rows than the matrix has, throws.
            if (rowsToGet.Count <= sizedim0 && rowsToGet.Count != 0)
            {
                int cellFound;
                int colStart;
                int colRange;
                int[] colStartArray;
                ConcreteSparseBoolMatrix retobj = new ConcreteSparseBoolMatrix(rowsToGet.Count, sizedim1);
                SparseBoolMatrix.SortedInsertor tempVar = new SparseBoolMatrix.SortedInsertor(retobj);
                bool fSuccess = false;
                try
                {
                    spIns = tempVar;
                    for (i = 0; i < sizedim1; i++)
                    {
                        for (j = 0; j < rowsToGet.Count; j++)
                        {
                            int k = rowsToGet[j];
                            // Each index is checked again for every column, so an invalid row
                            // throws even if it has no entries.
                            CheckRowIndex(k);
                            colStartArray = colBegin;
                            colStart = colStartArray[i];
                            colRange = colStartArray[i + 1] - colStart;
                            if (colRange > 0)
                            {
                                cellFound = rowIndx.BinarySearch(colStart, colRange, k, null);
                                // Output row j is used, not source row k, so repeated or reordered
                                // picks are placed by their position in the list.
                                if (cellFound >= 0)
                                    spIns.Insert(j, i, val[cellFound]);
                            }
                            else if (colBegin[i] == CountCells)
                                break;
                        }
                    }
                    fSuccess = true;
                }
                finally
                {
                    if (!fSuccess)
                        spIns.Dispose();
                }
                spIns.Dispose();
                return retobj;
            }
            else
                throw new ArgumentException(ArrayExceptStrings.invalidSize);
        }


        /// <summary>
        /// Uses linear indexing to obtain a value at a particular cell index, and
        /// doesn't actually use any of the logic to look up and set values in the
        /// sparse or dense representation.
        /// </summary>
        /// <param name="cellIndex">The linearized index</param>
        /// <returns>The value of the linearized cell index</returns>
		public virtual bool GetCellValue(int cellIndex)
        {
            // cellIndex is a position in storage, as from GetCellIndex, not a matrix coordinate.
            // Anything out of range reads as false.
            int n = val.Count;
            if (cellIndex >= 0 && cellIndex < n)
                return val[cellIndex];
            else
                return false;
        }


        /// <summary>
        /// Storage position of (i, j), or the negative complement of its insertion point when the
        /// cell is not stored.
        /// </summary>
        public virtual int GetCellIndex(int i, int j)
        {
            CheckRowIndex(i);
            CheckColIndex(j);
            int j2plus1 = j + 1;
            int colStart = colBegin[j];
            int colRangeSize = colBegin[j2plus1] - colStart;
            int cellFound = rowIndx.BinarySearch(colStart, colRangeSize, i, null);
            return cellFound;
        }
        /// <summary>
        /// Number of stored cells in the column, which can include explicit falses.
        /// </summary>
        public virtual int ColumnLength(int col)
        {
            CheckColIndex(col);
            int[] colBeginArray = colBegin;
            return colBeginArray[col + 1] - colBeginArray[col];
        }
        /// <summary>
        /// Rows are not indexed for lookup, so this scans every stored cell.
        /// </summary>
        public virtual int RowLength(int row)
        {
            int i;
            int rowcount = 0;
            CheckRowIndex(row);
            for (i = 0; i < rowIndx.Count; i++)
            {
                if (rowIndx[i] == row)
                    rowcount++;
            }
            return rowcount;
        }

        #endregion

        #region Moving Elements

        /// <summary>
        /// Swaps two rows column by column. Where only one of the two rows is stored in a column,
        /// that cell is moved by inserting the other row and removing the old one, which keeps the
        /// rows sorted.
        /// </summary>
        public virtual void SwapRows(int row1, int row2)
        {
            CheckRowIndex(row1);
            CheckRowIndex(row2);
            // Swapping a row with itself changes nothing.
            if (row1 != row2)
            {
                int colStart;
                int colRange;
                int column;
                int row1CellIndex;
                int row2CellIndex;
                int[] colStartArray;
                for (column = 0; column < sizedim1; column++)
                {
                    colStartArray = colBegin;
                    colStart = colStartArray[column];
                    colRange = colStartArray[column + 1] - colStart;
                    if (colRange > 0)
                    {
                        row1CellIndex = rowIndx.BinarySearch(colStart, colRange, row1, null);
                        row2CellIndex = rowIndx.BinarySearch(colStart, colRange, row2, null);
                        // Both rows stored: only the values are exchanged, and the row indices
                        // stay in place.
                        if (row1CellIndex >= 0)
                        {
                            if (row2CellIndex >= 0)
                            {
                                bool bTemp = val[row1CellIndex];
                                val[row1CellIndex] = val[row2CellIndex];
                                val[row2CellIndex] = bTemp;
                            }
                            else
                            {
                                // Where row2 would go. Inserting there keeps the column sorted.
                                row2CellIndex = ~row2CellIndex;
                                val.Insert(row2CellIndex, val[row1CellIndex]);
                                rowIndx.Insert(row2CellIndex, row2);
                                // If the insert landed at or before row1's cell, that cell has
                                // moved one place right.
                                if (row2CellIndex <= row1CellIndex)
                                {
                                    // Removing one and inserting one keeps this column's length,
                                    // so colBegin does not change.
                                    val.RemoveAt(row1CellIndex + 1);
                                    rowIndx.RemoveAt(row1CellIndex + 1);
                                }
                                else
                                {
                                    val.RemoveAt(row1CellIndex);
                                    rowIndx.RemoveAt(row1CellIndex);
                                }
                            }
                        }
                        else if (row2CellIndex >= 0)
                        {
                            // The mirror case: row2 is stored and row1 is not.
                            row1CellIndex = ~row1CellIndex;
                            val.Insert(row1CellIndex, val[row2CellIndex]);
                            rowIndx.Insert(row1CellIndex, row1);
                            // The insert shifts row2's cell right when it lands at or before it.
                            if (row1CellIndex <= row2CellIndex)
                            {
                                int row2at = row2CellIndex + 1;
                                val.RemoveAt(row2at);
                                rowIndx.RemoveAt(row2at);
                            }
                            else
                            {
                                val.RemoveAt(row2CellIndex);
                                rowIndx.RemoveAt(row2CellIndex);
                            }
                        }
                    }
                    else if (colBegin[column] == CountCells)
                        break;
                }
            }
        }

        /// <summary>
        /// Drops stored false cells in place, shifting the survivors left and lowering the offsets
        /// by the number removed so far.
        /// </summary>
        public virtual void RemoveZeros()
        {
            int removed = 0;
            int i;
            int j;
            int scratch;
            int newPos;
            int[] colBeginArray;
            int oldMem = CountCells;
            // left shift nonzeros, resize value lists
            for (j = 0; j < sizedim1; j++)
            {
                colBeginArray = colBegin;
                scratch = colBeginArray[j];
                i = scratch;
                // This column's start is lowered before its cells are scanned. The loop bound
                // still reads the old colBegin[j + 1], because that offset is not adjusted until
                // the next pass.
                colBeginArray[j] = scratch - removed;
                while (i < colBegin[j + 1])
                {
                    if (val[i])
                    {
                        // When nothing has been removed yet, the cell is already in place.
                        if (removed > 0)
                        {
                            newPos = i - removed;
                            val[newPos] = val[i];
                            rowIndx[newPos] = rowIndx[i];
                        }
                    }
                    else
                        removed++;
                    i++;
                }
            }
            colBeginArray = colBegin;
            // The closing offset was never visited as a column start, so it is adjusted here.
            colBeginArray[sizedim1] = colBeginArray[sizedim1] - removed;
            int newMem = oldMem - removed;
            // The tail left empty by the compaction is trimmed from both buffers.
            val.RemoveRange(newMem, removed);
            rowIndx.RemoveRange(newMem, removed);
        }

        #endregion

        #region Matrix Assembly


        /// <summary>
        /// Stages a value for CommitValues instead of editing storage straight away. A later value
        /// for the same cell replaces an earlier one.
        /// </summary>
        public virtual void AccumulateValue(int i, int j, bool val)
        {
            if (accumVals == null)
            {
                accumVals = new SortedDictionary<int,bool>();
            }
            CheckRowIndex(i);
            CheckColIndex(j);
            // Column-major key: 3 rows, (2, 1) gives 5. The ascending key order of the sorted
            // dictionary is therefore the storage order.
            int key = sizedim0 * j + i;
            SortedDictionary<int, bool> info;
            info = accumVals;
            if (info.ContainsKey(key))
            {
                info[key] = val;
            }
            else
            {
                info.Add(key, val);
            }
        }

        public virtual void AccumulateValue(int idx, bool val)
        {
            // Vector form, using the same row-vector and column-vector mapping as Get.
            if (sizedim0 == 1)
                AccumulateValue(0, idx, val);
            else
                AccumulateValue(idx, 0, val);
        }


        /// <summary>
        /// Merges the staged values with the current contents and rebuilds storage. Staged values
        /// take precedence over existing cells.
        /// </summary>
        public virtual void CommitValues()
        {
            int i;
            int j;
            SparseBoolMatrix.SortedInsertor spIns = null;

            if (accumVals != null)
            {
                // j tracks the column of the cell being visited, one ahead of it, advancing past
                // empty columns.
                j = 1;
                for (i = 0; i < CountCells; i++)
                {
                    // Once i reaches the next column start, j moves forward until i lies inside a
                    // column again.
                    if (i >= colBegin[j])
                    {
                        while (j <= sizedim1)
                        {
                            j++;
                            if (i < colBegin[j])
                                break;
                        }
                    }
                    int cellRow = rowIndx[i];
                    int cellCol = j - 1;
                    int totKey = sizedim0 * cellCol + cellRow;
                    // An existing cell is added only when nothing was staged for it, so staged
                    // values win.
                    if (!accumVals.ContainsKey(totKey))
                    {
                        accumVals.Add(totKey, val[i]);
                    }
                }
                // Storage is cleared before the rebuild; the merged dictionary now holds every
                // cell.
                rowIndx.Clear();
                val.Clear();
                System.Array.Clear(colBegin, 0, sizedim1 + 1);
                // Capacity is rounded up to the block size. For example, 5 merged cells reserve
                // 131072.
                rowIndx.Capacity = (accumVals.Count + BlockSize - 1) & ~(BlockSize - 1);
                val.Capacity = (accumVals.Count + BlockSize - 1) & ~(BlockSize - 1);
                SparseBoolMatrix.SortedInsertor tempVar = new SparseBoolMatrix.SortedInsertor(this);
                bool fSuccess = false;
                try
                {
                    spIns = tempVar;
                    int row;
                    int col;
                    // Keys come out in ascending order, which is column-major and so valid for
                    // Insert. False values are stored too.
                    foreach (int key in accumVals.Keys)
                    {
                        col = key / sizedim0;
                        row = key % sizedim0;
                        spIns.Insert(row, col, accumVals[key]);
                    }
                    // Staging is cleared only after every cell has been inserted.
                    accumVals = null;
                    fSuccess = true;
                }
                finally
                {
                    if (!fSuccess)
                        spIns.Dispose();
                }
                spIns.Dispose();
            }
        }


		/// <summary>
		/// Reads each entry, with bounds checks, and returns the values in order as a new matrix.
		/// </summary>
		public virtual IArray<bool> GetEntries(IEnumerable<IArrayEntry> entries)
		{
			List<bool> retvalEntries = new List<bool>();
			foreach (IArrayEntry entry in entries)
			{
				CheckRowIndex(entry.Row);
				CheckColIndex(entry.Col);
				retvalEntries.Add(Get(entry.Row, entry.Col));
			}
			return new ConcreteSparseBoolMatrix(retvalEntries);
		}


		/// <summary>
		/// Writes one value to every entry. Writing false to a cell that is not stored adds
		/// nothing.
		/// </summary>
		public virtual void SetEntries(bool value, IEnumerable<IArrayEntry> entries)
        {
            foreach (IArrayEntry entry in entries)
            {
                CheckRowIndex(entry.Row);
                CheckColIndex(entry.Col);
                Set(entry.Row, entry.Col, value);
            }
        }
        #endregion


        #region IEnumerable Visitation

        /// <summary>
        /// Each row is produced as a one-row deep slice while enumerating.
        /// </summary>
        public virtual IEnumerable<IArray<bool>> Rows
		{
			get
			{
				return new RowEnumerator(this);
			}
		}


        /// <summary>
        /// Not supported for sparse arrays.
        /// </summary>
        public virtual IEnumerable<IArray<bool>> AlongDim(int dim)
        {
            throw new NotImplementedException();
        }

		/// <summary>
		/// Each column is produced as a one-column deep slice while enumerating.
		/// </summary>
		public virtual IEnumerable<IArray<bool>> Cols
		{
			get
			{
				return new ColEnumerator(this);
			}
		}


		/// <summary>
		/// Enumerates only the stored cells, in storage order.
		/// </summary>
		public virtual IEnumerable<ArrayEntry<bool>> Elements
		{
			get
			{
				return new SparseArrayElementEnumerator(this);
			}
		}


		/// <summary>
		/// The column is checked here, so the enumerator can assume it is valid.
		/// </summary>
		public virtual IEnumerable<ArrayEntry<bool>> ColumnElements(int colidx)
		{
			CheckColIndex(colidx);
			return new SparseArrayColumnEnumerator ( colidx, this );
		}

		
		/// <summary>
		/// The row is checked here, before the enumerator is built.
		/// </summary>
		public virtual IEnumerable<ArrayEntry<bool>> RowElements(int rowidx)
		{
			CheckRowIndex(rowidx);
			return new SparseArrayRowEnumerator(rowidx, this);
		}

		#endregion


		#region Element Visitation

		/// <summary>
		/// A variation of the IEnumerable interface.  This one visits the entire array.
		/// </summary>
		/// <returns>An enumerator of type bool for visiting elements</returns>
		public virtual IEnumerator<bool> GetEnumerator()
		{
			// Visits every cell, stored or not, column-major.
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
        #endregion


        #region IList Interface
		/// <summary>
		/// Gets the sync root object for this array.
		/// Currently returns the array itself.
		/// </summary>
		public virtual object SyncRoot
		{
			get
			{
				// Locking on this array is the synchronization contract offered to callers.
				return this;
			}
		}

		
		/// <summary>
		/// Is this array synchronized (thread-safe)? Always false.
		/// </summary>
		public virtual bool IsSynchronized
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		/// Not supported for sparse matrices.
		/// </summary>
		/// <param name="arr">The array to copy the data to</param>
		/// <param name="startIndex">The index at which to begin writing</param>
		void ICollection.CopyTo(System.Array arr, int startIndex)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}
        

		/// <summary>
		/// The IList add function.  Not implemented for bool array because sizes are immutable.  Only here to complete the interface.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown when this function is called because add isn't supported</exception>
		public virtual int Add(object val)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// The IList clear function.  Not implemented for bool array because sizes are immutable.  Only here to complete the interface.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown when this function is called because clear isn't supported</exception>
		public virtual void Clear()
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// Not supported for sparse matrices.
		/// </summary>
		/// <param name="val">The value to search for</param>
		/// <exception cref="System.NotImplementedException">Always thrown</exception>
		bool IList.Contains(object val)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}


		/// <summary>
		/// Not supported for sparse matrices.
		/// </summary>
		/// <param name="index">The index of the element</param>
		/// <exception cref="System.NotImplementedException">Always thrown</exception>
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


		/// <summary>
		/// Not supported for sparse matrices.
		/// </summary>
		/// <param name="val">The element to find</param>
		/// <exception cref="System.NotImplementedException">Always thrown</exception>
		public virtual int IndexOf(object val)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}


		/// <summary>
		/// Unimplemented IList function.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown because insert isn't supported</exception>
		public virtual void Insert(int index, object val)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// Unimplemented IList function.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown because remove isn't supported</exception>
        public virtual void Remove(object val)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// Unimplemented IList function.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown because remove isn't supported</exception>
		public virtual void RemoveAt(int index)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// Gets the number of elements in the array (rows times columns).
		/// </summary>
		public virtual int Count
		{
			// Counts every cell of the matrix, not the stored ones. For example, a 3 by 4 matrix
			// gives 12.
			get
			{
				return size0 * size1;
			}
		}


		/// <summary>
		/// Returns true if the array is read-only.  Always returns false.
		/// </summary>
		public virtual bool IsReadOnly
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		/// Returns true if the size of this array can't change.  Always returns true.
		/// </summary>
		public virtual bool IsFixedSize
		{
			get
			{
				return true;
			}
		}
		#endregion


		#region ICollection Interface

		/// <summary>
		/// Unimplemented IList function.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown because add isn't supported</exception>
		void ICollection<bool>.Add(bool val)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// Unimplemented IList function.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown because clear isn't supported</exception>
		void ICollection<bool>.Clear()
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// Unimplemented IList function.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown when this function is called because sparse arrays don't know whether they
		/// contain an element, as they only know what is nonzero</exception>
		public virtual bool Contains(bool val)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}


		/// <summary>
		/// Unimplemented IList function.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown because sparse arrays don't copy themselves to a dense array</exception>
		public virtual void CopyTo(bool[] arr, int startIndex)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}


		/// <summary>
		/// Unimplemented IList function.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown when this function is called because sparse arrays don't know whether they
		/// contain an element, as they only know what is nonzero</exception>
		int IList<bool>.IndexOf(bool val)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}


		/// <summary>
		/// Unimplemented IList function.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown because sparse arrays are not resizable.</exception>
		void IList<bool>.Insert(int index, bool val)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// Unimplemented IList function.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown because sparse arrays are not resizable.</exception>
		bool ICollection<bool>.Remove(bool val)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// Unimplemented IList function.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Thrown because sparse arrays are not resizable.</exception>
		void IList<bool>.RemoveAt(int index)
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// Gets or sets the element at the row and column of an entry.
		/// </summary>
		/// <param name="entry">The entry containing the index to access/set</param>
		/// <returns>The element found in the array, false if it isn't stored.</returns>
		public virtual bool this [IArrayEntry entry]
		{
			get
			{
				// Bounds are checked before Get, which itself does no checking.
				int i = entry.Row; int j = entry.Col;
				CheckRowIndex(i);
				CheckColIndex(j);
				return Get(i, j);
			}
			set
			{
				// Set with false on a cell that is not stored leaves it absent.
				int i = entry.Row; int j = entry.Col;
				CheckRowIndex(i);
				CheckColIndex(j);
				Set(i, j, value);
			}
		}


		/// <summary>
		/// Get or set for a list of indices: one index for vectors, two for matrices.
		/// </summary>
		/// <param name="indices">The list of indices</param>
		/// <returns></returns>
		public virtual bool this [IList<int> indices]
		{
			get
			{
				// A matrix with one row or one column takes a single index; any other matrix needs
				// exactly two.
				if (sizedim0 == 1 || sizedim1 == 1)
				{
					if (indices.Count != 1)
						throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
					return this[indices[0]];
				}
				else
				{
					if (indices.Count == 2)
						return this[indices[0], indices[1]];
					else
						throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
				}
			}
			set
			{
				if (sizedim0 == 1 || sizedim1 == 1)
				{
					if (indices.Count != 1)
						throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
					this[indices[0]] = value;
					return;
				}
				if (indices.Count == 2)
					this[indices[0], indices[1]] = value;
				else
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
			}
		}


		/// <summary>
		/// The core implementation of [] for vectors, for internal use and use from subclasses.
		/// </summary>
		/// <param name="idx"></param>
		/// <returns></returns>
		public virtual bool this [int idx]
		{
			get
			{
				bool retval;
				// Single-index access is allowed only for vectors.
				if (sizedim0 != 1 && sizedim1 != 1)
					throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
				CheckIndex(idx);
				// A row vector indexes columns; a column vector indexes rows.
				if (sizedim0 == 1)
					retval = Get(0, idx);
				else
					retval = Get(idx, 0);
				return retval;
			}
			set
			{
				if (sizedim0 != 1 && sizedim1 != 1)
					throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
				CheckIndex(idx);
				// The same mapping when setting.
				if (sizedim0 == 1)
					Set(0, idx, value);
				else
					Set(idx, 0, value);
			}
		}


		/// <summary>
		/// The core function for the 2D implementation for internal use and from subclass use.
		/// </summary>
		/// <param name="idx0"></param>
		/// <param name="idx1"></param>
		/// <returns></returns>
		public virtual bool this [int idx0, int idx1]
		{
			get
			{
				// Both indices are checked before the unchecked Get.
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

		#region Sub-array access

		/// <summary>
		/// Gets a deep copy of the subarray/matrix specified by a list of slice specifications
		/// </summary>
		/// <param name="slices">A list of slice specifications indicating rows and columns to return</param>
		/// <returns>
		/// A new array containing a deep copy of the specified rows and columns in the slice specification
		/// </returns>
        public virtual IArray<bool> GetSliceDeep(IList<ISlice> slices)
        {
            ISlice rowspec;
            ISlice colspec;
			// Vectors take one slice, which is applied along their long dimension.
			if (sizedim0 == 1 || sizedim1 == 1)
            {
                if (slices.Count != 1)
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                rowspec = slices[0];
                if (sizedim0 == 1)
                    // Vector
					return this.GetSliceDeep(0, 0, 1, rowspec.Start(size1), rowspec.Stop(size1), rowspec.Step());
                else
                    return this.GetSliceDeep(rowspec.Start(size0), rowspec.Stop(size0), rowspec.Step(), 0, 0, 1);
            }
			// Matrices need one slice per dimension.
			if (slices.Count == NumDim)
            {
                rowspec = slices[0];
                colspec = slices[1];
                return this.GetSliceDeep(rowspec.Start(size0), rowspec.Stop(size0), rowspec.Step(), colspec.Start(size1), colspec.Stop(size1), colspec.Step());
            }
            else
				throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
        }

		/// <summary>
		/// Gets a deep copy of the subarray/matrix specified by a set of parameters to be used to define a slice.
		/// </summary>
		/// <param name="firstRow">The initial row index</param>
		/// <param name="lastRow">The last row index in the slice</param>
		/// <param name="stepRow">The step size by which to subindex the row dimension</param>
		/// <param name="firstCol">The initial column index</param>
		/// <param name="lastCol">The last column index in the slice</param>
		/// <param name="stepCol">The step size by which to subindex the column dimension</param>
		/// <returns>A new array containing a deep copy of the specified slice of the current array</returns>
        public virtual IArray<bool> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            // Copies a stepped slice into a new matrix. Negative indices count from the end: with
            // 5 rows, -1 means 4.
            int sizeRow;
            int sizeCol;
            SparseBoolMatrix.SortedInsertor spIns = null;
            int i, j, k, l, n, m, q, p, colStart, colEnd;

			k = firstRow; if (firstRow < 0) k = sizedim0 + firstRow;
			l = lastRow; if (lastRow < 0) l = sizedim0 + lastRow;
			n = firstCol; if (firstCol < 0) n = sizedim1 + firstCol;
			m = lastCol; if (lastCol < 0) m = sizedim1 + lastCol;
            Module1.FixEndIndices(k, l, stepRow, sizedim0, n, m, stepCol, sizedim1);
            // Inclusive count: rows 1 to 7 with step 3 give (7 - 1) / 3 + 1 = 3 rows, namely 1, 4
            // and 7.
            sizeRow = (l - k) / stepRow + 1;
            sizeCol = (m - n) / stepCol + 1;
            ConcreteSparseBoolMatrix retobj = new ConcreteSparseBoolMatrix(sizeRow, sizeCol);
            SparseBoolMatrix.SortedInsertor tempVar = new SparseBoolMatrix.SortedInsertor(retobj);
            bool fSuccess = false;
            try
            {
                spIns = tempVar;
                // Columns are visited in slice order, so output column p is filled after p - 1, as
                // Insert requires.
                j = n;
                // A positive row step walks each column's rows upward in a merge-like scan; a
                // negative step walks them downward.
                if (stepRow > 0)
                {
                    for (p = 0; p < sizeCol; p++)
                    {
                        colStart = colBegin[j];
                        colEnd = colBegin[j + 1];
                        if (colStart < colEnd)
                        {
                            i = k;
                            for (q = 0; q < sizeRow; q++)
                            {
                                // The cursor only moves forward, so each column is scanned once in
                                // total rather than searched once per row.
                                while (colStart < colEnd && rowIndx[colStart] < i)
                                {
                                    colStart++;
                                }
                                // No stored rows remain at or beyond i, so the rest of this output
                                // column is empty.
                                if (colStart >= colEnd)
                                    break;
                                if ((rowIndx[colStart] == i) && !IsNull(val[colStart]))
                                {
                                    spIns.Insert(q ,p, val[colStart]);
                                }
                                i += stepRow;
                            }
                        }
                        j += stepCol;
                    }
                }
                else
                {
                    for (p = 0; p < sizeCol; p++)
                    {
                        colStart = colBegin[j];
                        colEnd = colBegin[j + 1];
                        // For a descending step the scan starts from the last stored cell of the
                        // column.
                        int colIndex = colEnd - 1;
                        if (colStart < colEnd)
                        {
                            i = k;
                            for (q = 0; q < sizeRow; q++)
                            {
                                // Skips stored rows above the target, moving toward the column
                                // start.
                                while (colIndex >= colStart && rowIndx[colIndex] > i)
                                {
                                    colIndex += -1;
                                }
                                // No stored rows remain at or below i.
                                if (colIndex < colStart)
                                    break;
                                if ((rowIndx[colIndex] == i) && !IsNull(val[colIndex]))
                                {
                                    spIns.Insert(q, p, val[colIndex]);
                                }
                                i += stepRow;
                            }

                        }
                        j += stepCol;
                    }
                }
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    spIns.Dispose();
            }
            // Closes the offsets after the last output column.
            spIns.Dispose();
            return retobj;
        }


		/// <summary>
		/// Gets a deep copy of a submatrix of this array. The stepping sizes for all dimensions in
		/// the slice are assumed to be one.
		/// </summary>
		/// <param name="firstRow">The initial row index in the submatrix</param>
		/// <param name="maxRow">The last row index in the submatrix</param>
		/// <param name="firstCol">The initial column index in the submatrix</param>
		/// <param name="maxCol">The last column index in the submatrix</param>
		/// <returns>A new array containing a deep copy of the indicated submatrix of this array.</returns>
        public virtual IArray<bool> GetSliceDeep(int firstRow, int maxRow,
         int firstCol, int maxCol)
        {
            return GetSliceDeep(firstRow, maxRow, 1, firstCol, maxCol, 1);
        }


		/// <summary>
		/// Gets a deep copy of a subvector of this array. The stepping size
		/// for the index is assumed to be one.
		/// </summary>
		/// <param name="firstIndex">The first index of the subvector</param>
		/// <param name="lastIndex">The last index of the subvector</param>
		/// <returns>A new array containing a deep copy of the indicated subvector of this array.</returns>
        public virtual IArray<bool> GetSliceDeep(int firstIndex, int lastIndex)
        {
            return GetSliceDeep(firstIndex, lastIndex, 1);
        }


		/// <summary>
		/// Gets a deep copy of a subvector of this array.
		/// </summary>
		/// <param name="firstIndex">The first index of the subvector</param>
		/// <param name="lastIndex">The last index of the subvector</param>
		/// <param name="step">The stepping size of the subvector to be indexed</param>
		/// <returns>A new array containing a deep copy of the indicated subvector of this array.</returns>
        public virtual IArray<bool> GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            // Only vectors can be sliced with one set of indices.
            if (sizedim0 != 1 && sizedim1 != 1)
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            bool isColumn = (sizedim1 == 1);
            int maxRowCol = isColumn ? sizedim0 : sizedim1;
            // Negative indices count back from the vector length.
            int first = firstIndex; if (firstIndex < 0) first = maxRowCol + firstIndex;
            int last = lastIndex; if (lastIndex < 0) last = maxRowCol + lastIndex;
            Module1.FixEndIndices(first, last, step, maxRowCol);
            // Inclusive count: 0 to 9 with step 2 gives 5 indices.
            int amount = ((last - first) / step + 1);
            List<int> inds = new List<int>(amount);
            int cur = first;
            int i;
            for (i = amount; i > 0; cur += step, i--)
                inds.Add(cur);
            // A column vector is sliced by picking rows; a row vector by picking columns.
            if (isColumn)
                return GetRowsSparse(inds);
            else
                return GetColsSparse(inds);
        }


		/// <summary>
		/// Gets a sparse (reference) copy of the subarray/matrix specified by a list of 
		/// slice specifications.  Only supported for dense arrays.
		/// </summary>
		/// <param name="slices">A list of slice specifications indicating rows and columns to return</param>
		/// <exception cref="System.NotImplementedException">Always thrown</exception>
		public virtual IArray<bool> GetSlice(IList<ISlice> slices)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}


		/// <summary>
		/// Gets a reference to the subarray/matrix specified by a set of 
		/// parameters to be used to define a slice.  Only supported for dense arrays.
		/// </summary>
		/// <param name="firstRow">The initial row index</param>
		/// <param name="lastRow">The last row index in the slice</param>
		/// <param name="stepRow">The step size by which to subindex the row dimension</param>
		/// <param name="firstCol">The initial column index</param>
		/// <param name="lastCol">The last column index in the slice</param>
		/// <param name="stepCol">The step size by which to subindex the column dimension</param>
		/// <exception cref="System.NotImplementedException">Always thrown</exception>
		public virtual IArray<bool> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}


		/// <summary>
		/// Gets a reference to a submatrix of this array.  Only supported for dense arrays.
		/// </summary>
		/// <param name="firstRow">The initial row index in the submatrix</param>
		/// <param name="lastRow">The last row index in the submatrix</param>
		/// <param name="firstCol">The initial column index in the submatrix</param>
		/// <param name="lastCol">The last column index in the submatrix</param>
		/// <exception cref="System.NotImplementedException">Always thrown</exception>
		public virtual IArray<bool> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}


		/// <summary>
		/// Gets a reference to a subvector of this array.  Only supported for dense arrays.
		/// </summary>
		/// <param name="firstIndex">The first index of the subvector</param>
		/// <param name="lastIndex">The last index of the subvector</param>
		/// <param name="step">The stepping size of the subvector</param>
		/// <exception cref="System.NotImplementedException">Always thrown</exception>
		public virtual IArray<bool> GetSlice(int firstIndex, int lastIndex, int step)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}


		/// <summary>
		/// Gets a reference to a subvector of this array.  Only supported for dense arrays.
		/// </summary>
		/// <param name="firstIndex">The first index of the subvector</param>
		/// <param name="lastIndex">The last index of the subvector</param>
		/// <exception cref="System.NotImplementedException">Always thrown</exception>
		public virtual IArray<bool> GetSlice(int firstIndex, int lastIndex)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}


		/// <summary>
		/// Sets the elements of the array to an assigned value using subscripts consisting of
		/// slice specifications for each dimension.
		/// </summary>
		/// <param name="value">The new value of the specified elements</param>
		/// <param name="firstRow">The initial row index to replace</param>
		/// <param name="lastRow">The last row index to replace</param>
		/// <param name="stepRow">The stepping to apply to the row dimension</param>
		/// <param name="firstCol">The initial column index to replace</param>
		/// <param name="lastCol">The last column index to replace</param>
		/// <param name="stepCol">The stepping to apply to the column dimension</param>
		public virtual void SetSlice(bool value, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            // Assigns one value across a stepped region. The values are staged and committed in
            // one rebuild, not inserted cell by cell.
            int i;
            int j;
			int lastColVal;
			int lastRowVal;
			int firstCol1;
			int firstRow1;

			firstRow1 = firstRow; if (firstRow < 0) firstRow1 = sizedim0 + firstRow;
			lastRowVal = lastRow; if (lastRow < 0) lastRowVal = sizedim0 + lastRow;
			firstCol1 = firstCol; if (firstCol < 0) firstCol1 = sizedim1 + firstCol;
			lastColVal = lastCol; if (lastCol < 0) lastColVal = sizedim1 + lastCol;
            Module1.FixEndIndices(firstRow1, lastRowVal, stepRow, sizedim0, firstCol1, lastColVal, stepCol, sizedim1);
            // Inclusive extent: rows 0 to 4 with step 2 give 3 rows.
            int rowLength = (lastRowVal - firstRow1) / stepRow + 1;
            int colLength = (lastColVal - firstCol1) / stepCol + 1;
            i = firstRow1;
            for (int p = 0; p < rowLength; p++)
            {
                j = firstCol1;
                for (int q = 0; q < colLength; q++)
                {
                    // Staging allows false to overwrite stored cells. CommitValues then keeps them
                    // as explicit falses.
                    AccumulateValue(i, j, value);
                    j += stepCol;
                }
                i += stepRow;
            }
            // One rebuild for the whole slice.
            CommitValues();
        }


		/// <summary>
		/// Sets the elements of the array to an assigned value using subscripts consisting of
		/// slice specifications for each dimension.
		/// </summary>
		/// <param name="arr">The dense array which holds the new values</param>
		/// <param name="firstRow">The initial row index to replace</param>
		/// <param name="lastRow">The last row index to replace</param>
		/// <param name="stepRow">The stepping to apply to the row dimension</param>
		/// <param name="firstCol">The initial column index to replace</param>
		/// <param name="lastCol">The last column index to replace</param>
		/// <param name="stepCol">The stepping to apply to the column dimension</param>
		public virtual void SetSlice(IArray<bool> arr, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            // Same as the scalar form, but value (p, q) of arr goes to the p-th sliced row and
            // q-th sliced column.
            int i, j;
			int lastColVal;
			int lastRowVal;
			int firstCol1;
			int firstRow1;

			firstRow1 = firstRow; if (firstRow < 0) firstRow1 = sizedim0 + firstRow;
			lastRowVal = lastRow; if (lastRow < 0) lastRowVal = sizedim0 + lastRow;
			firstCol1 = firstCol; if (firstCol < 0) firstCol1 = sizedim1 + firstCol;
			lastColVal = lastCol; if (lastCol < 0) lastColVal = sizedim1 + lastCol;
            Module1.FixEndIndices(firstRow1, lastRowVal, stepRow, sizedim0, firstCol1, lastColVal, stepCol, sizedim1);
            int rowLength = (lastRowVal - firstRow1) / stepRow + 1;
            int colLength = (lastColVal - firstCol1) / stepCol + 1;
            i = firstRow1;
            for (int p = 0; p < rowLength; p++)
            {
                j = firstCol1;
                for (int q = 0; q < colLength; q++)
                {
                    // arr is indexed by slice position, not by target position, so it must be at
                    // least rowLength by colLength.
                    bool y = arr[p, q];
                    AccumulateValue(i, j, y);
                    j += stepCol;
                }
                i += stepRow;
            }
            // All staged values are committed together.
            CommitValues();
        }
        

		/// <summary>
		/// Sets the elements of the array to an assigned value using subscripts consisting of
		/// slice specifications for each dimension.
		/// </summary>
		/// <param name="value">The new value of the specified elements</param>
		/// <param name="slices">The list of slice specifications</param>
		public virtual void SetSlice(bool value, IList<ISlice> slices)
        {
            ISlice rowspec;
            ISlice colspec;
            // Vectors take one slice along their long dimension.
            if (sizedim0 == 1 || sizedim1 == 1)
            {
                if (slices.Count != 1)
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                rowspec = slices[0];
                if (sizedim0 == 1)
                    // Vector
                    SetSlice(value, 0, 0, 1, rowspec.Start(size1), rowspec.Stop(size1), rowspec.Step());
                else
                    SetSlice(value, rowspec.Start(size0), rowspec.Stop(size0), rowspec.Step(), 0, 0, 1);
                return;
            }
			// Matrices need one slice for rows and one for columns.
			if (slices.Count == NumDim)
            {
                rowspec = slices[0];
                colspec = slices[1];
                SetSlice(value, rowspec.Start(size0), rowspec.Stop(size0), rowspec.Step(), colspec.Start(size1), colspec.Stop(size1), colspec.Step());
            }
            else
				throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
        }

		/// <summary>
		/// Sets the elements of the array to an assigned value using subscripts consisting of
		/// slice specifications for each dimension.
		/// </summary>
		/// <param name="arr">A dense array of values</param>
		/// <param name="slices">The list of slice specifications</param>
		public virtual void SetSlice(IArray<bool> arr, IList<ISlice> slices)
        {
            ISlice rowspec;
            ISlice colspec;
            // Vector dispatch, the same as the scalar overload.
            if (sizedim0 == 1 || sizedim1 == 1)
            {
                if (slices.Count != 1)
					throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                rowspec = slices[0];
                if (sizedim0 == 1)
                    // Vector
                    SetSlice(arr, 0, 0, 1, rowspec.Start(size1), rowspec.Stop(size1), rowspec.Step());
                else
                    SetSlice(arr, rowspec.Start(size0), rowspec.Stop(size0), rowspec.Step(), 0, 0, 1);
                return;
            }
			// Two slices are required for a matrix.
			if (slices.Count == NumDim)
            {
                rowspec = slices[0];
                colspec = slices[1];
                SetSlice(arr, rowspec.Start(size0), rowspec.Stop(size0), rowspec.Step(), colspec.Start(size1), colspec.Stop(size1), colspec.Step());
            }
            else
				throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
        }


		/// <summary>
		/// Sets a submatrix of this array to a specified value.  This method assumes that the
		/// stepping size of any of the dimensions of the slice is equal to one.
		/// </summary>
		/// <param name="value">The value to set in the submatrix</param>
		/// <param name="firstRow">The initial row index of the submatrix</param>
		/// <param name="lastRow">The last row index of the submatrix</param>
		/// <param name="firstCol">The initial column index of the submatrix</param>
		/// <param name="lastCol">The last column index of the submatrix</param>
		public virtual void SetSlice(bool value, int firstRow, int lastRow,
         int firstCol, int lastCol)
        {
            // Unit steps in both dimensions.
            SetSlice(value, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }


		/// <summary>
		/// Sets a submatrix of this array to a specified value.  This method assumes that the
		/// stepping size of any of the dimensions of the slice is equal to one.
		/// </summary>
		/// <param name="arr">A dense array of values to set in the submatrix</param>
		/// <param name="firstRow">The initial row index of the submatrix</param>
		/// <param name="lastRow">The last row index of the submatrix</param>
		/// <param name="firstCol">The initial column index of the submatrix</param>
		/// <param name="lastCol">The last column index of the submatrix</param>
		public virtual void SetSlice(IArray<bool> arr, int firstRow, int lastRow,
         int firstCol, int lastCol)
        {
            // Unit steps, with values from arr.
            SetSlice(arr, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }


		/// <summary>
		/// Sets a subvector of this array to a specified value.
		/// </summary>
		/// <param name="value">The value to set for the subvector</param>
		/// <param name="firstIndex">The first linear index of the vector to set</param>
		/// <param name="lastIndex">The last linear index of the vector to set</param>
		/// <param name="step">The step size in the dimension of the subvector</param>
		public virtual void SetSlice(bool value, int firstIndex, int lastIndex, int step)
        {
			// Single-range setting is allowed only for vectors.
			if (sizedim0 != 1 && sizedim1 != 1)
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            // For a column vector the range runs over rows; for a row vector over columns.
            if (sizedim1 == 1)
                SetSlice(value, firstIndex, lastIndex, step, 0, 0, 1);
            else
                SetSlice(value, 0, 0, 1, firstIndex, lastIndex, step);
        }


		/// <summary>
		/// Sets a subvector of this array to a specified value.
		/// </summary>
		/// <param name="arr">A dense array of values for the subvector</param>
		/// <param name="firstIndex">The first linear index of the vector to set</param>
		/// <param name="lastIndex">The last linear index of the vector to set</param>
		/// <param name="step">The step size in the dimension of the subvector</param>
		public virtual void SetSlice(IArray<bool> arr, int firstIndex, int lastIndex, int step)
        {
			// Vector only, as in the scalar overload.
			if (sizedim0 != 1 && sizedim1 != 1)
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            if (sizedim1 == 1)
                SetSlice(arr, firstIndex, lastIndex, step, 0, 0, 1);
            else
                SetSlice(arr, 0, 0, 1, firstIndex, lastIndex, step);
        }


		/// <summary>
		/// Sets a subvector of this array to a specified value.  This method assumes that the stepping size in the dimension
		/// of the vector to set is equal to one.
		/// </summary>
		/// <param name="value">The value to set for the subvector</param>
		/// <param name="firstIndex">The first linear index of the vector to set</param>
		/// <param name="lastIndex">The last linear index of the vector to set</param>
		public virtual void SetSlice(bool value, int firstIndex, int lastIndex)
        {
            // Unit step.
            SetSlice(value, firstIndex, lastIndex, 1);
        }


		/// <summary>
		/// Sets a subvector of this array to a specified value.  This method assumes that the stepping size in the dimension
		/// of the vector to set is equal to one.
		/// </summary>
		/// <param name="arr">A dense array of values for the subvector</param>
		/// <param name="firstIndex">The first linear index of the vector to set</param>
		/// <param name="lastIndex">The last linear index of the vector to set</param>
		public virtual void SetSlice(IArray<bool> arr, int firstIndex, int lastIndex)
        {
            // Unit step, with values from arr.
            SetSlice(arr, firstIndex, lastIndex, 1);
        }
        #endregion

		/// <summary>
		/// Fills the given array with a flattened version of this two-dimensional array, useful for converting an n by m
		/// array into an (nm) by 1 array, in column-major order.
		/// </summary>
		/// <param name="arr">The array that receives the flattened values</param>
        internal void Flatten(SparseBoolMatrix arr)
        {
            // Writes each stored cell to its column-major position in a one-column target. The
            // cells are visited in storage order, so the positions only increase, as the vector
            // Insert expects.
            int i;
            int j;
            int[] colBeginArray;
            SparseBoolMatrix.SortedInsertor spIns = null;
            CheckDim();
            SparseBoolMatrix.SortedInsertor tempVar = new SparseBoolMatrix.SortedInsertor(arr);
            bool fSuccess = false;
            try
            {
                spIns = tempVar;
                for (j = 0; j < sizedim1; j++)
                {
                    colBeginArray = colBegin;
                    i = colBeginArray[j];
                    while (i < colBegin[j + 1])
                    {
                        int k = rowIndx[i];
                        // 3 rows, (2, 1) gives position 5.
                        int inspos = sizedim0 * j + k;
                        spIns.Insert(inspos, val[i]);
                        i++;
                    }
                }
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    spIns.Dispose();
            }
            // Closes the target's offsets.
            spIns.Dispose();
        }


        #region Conversion functions

        /// <summary>
        /// Converts this array to a dense array.
        /// </summary>
        /// <returns></returns>
        public virtual IArray<bool> ToDenseArray()
        {
            return Densify();
        }

        /// <summary>
        /// The dense copy of the array: stored cells are written into a new dense array of the
        /// same shape, every other cell stays false.
        /// </summary>
        public virtual IArray<bool> Densify()
        {
            return ArrayHelpers.Densify(NewDenseArray(sizedim0, sizedim1), sizedim1, colBegin, rowIndx, val, false);
        }


        /// <summary>
        /// Copies this array making a new structure, but leaving the underlying lists and
        /// other data structures that are pointed to as references intact.
        /// </summary>
        /// <returns>The new array from the copy</returns>
        public virtual IArray<bool> CopyShallow()
        {
			// The copy shares val, rowIndx and colBegin with this matrix, so changes through
			// either one are seen by both. Call Deepen to separate them.
			ConcreteSparseBoolMatrix retobj = new ConcreteSparseBoolMatrix();
            retobj.sizedim0 = sizedim0;
            retobj.sizedim1 = sizedim1;
            retobj.val = val;
            retobj.rowIndx = rowIndx;
			retobj.colBegin = colBegin;
            return retobj;
        }


        /// <summary>
        /// Copies this array making a new structure with new copies of
        /// the underlying data.
        /// </summary>
        /// <returns>The new array from the copy</returns>
        public virtual IArray<bool> CopyDeep()
        {
			// A separate copy built through the sparse-array constructor.
			return new ConcreteSparseBoolMatrix(this);
		}


        /// <summary>
        /// Makes deep copies of values, rowIndx and colBegin to ensure they don't share mem.
        /// </summary>
        public virtual void Deepen()
        {
            // New buffers replace the shared ones, breaking any sharing created by CopyShallow.
            List<bool> ntv = new List<bool>(val);
            IndexBuffer nti = new IndexBuffer(rowIndx);
            int[] cb = colBegin;
			int[] ncb = new int[cb.Length];
            cb.CopyTo(ncb, 0);
			val = ntv;
			rowIndx = nti;
            colBegin = ncb;
        }


        /// <summary>
        /// Returns a matrix transposed without lazy evaluation.
        /// This function is useful for changing
        /// the orientation of an array in preparation for passing it to
        /// a constructor or other function.  Use this one if you want
        /// to make a full copy of the array before transposing.
        /// </summary>
        /// <returns>A new array of opposite orientation.</returns>
        public virtual IArray<bool> TransposeDeep()
        {
            // Counting-sort transpose. Each row of this matrix becomes a column of the result. The
            // rows come out ascending within each new column because the source columns are
            // visited in order.
            int nMemSize = CountCells;
			ConcreteSparseBoolMatrix retobj = new ConcreteSparseBoolMatrix(sizedim1,
                sizedim0, ((nMemSize + BlockSize - 1) & ~(BlockSize - 1)));
            int i;
            int[] colBeginArray;
            int[] colstart = new int[sizedim0];
            int k;
            int newRow;
            for (k = 0; k < nMemSize; k++)
            {
                // Slots are filled with placeholders, so the scatter below can write by position.
                retobj.rowIndx.Add(0);
                retobj.val.Add(default(bool));
                // Counts cells per source row, which is the length of each output column.
                colstart[rowIndx[k]] += 1;
            }
            int accumulate = 0;
            // Exclusive prefix sum into the output offsets, and a copy kept as a write cursor.
            // Counts [2,0,1] give offsets [0,2,2] and a closing 3.
            for (i = 0; i < sizedim0; i++)
            {
                retobj.colBegin[i] = accumulate;
                accumulate += colstart[i];
                colstart[i] = retobj.colBegin[i];
            }
            retobj.colBegin[sizedim0] = accumulate;
            for (int col = 0; col < sizedim1; col++)
            {
                colBeginArray = colBegin;
                i = colBeginArray[col];
                while (i < colBegin[col + 1])
                {
                    // The post-increment reserves the next slot in output column rowIndx[i].
                    newRow = colstart[rowIndx[i]]++;
                    retobj.rowIndx[newRow] = col;
                    retobj.val[newRow] = val[i];
                    i++;
                }
            }
            return retobj;
        }


        /// <summary>
        /// Returns a transposed copy of this array immediately,
        /// without lazy evaluation.
        /// </summary>
        public virtual IArray<bool> T
        {
            get
            {
                return TransposeDeep();
            }
        }


        /// <summary>
        /// Transposes the array.  Only supported for dense arrays.
        /// </summary>
        public virtual IArray<bool> Transpose()
        {
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }


        /// <summary>
        /// Returns the diagonal of this matrix as a one column vector.
        /// Also provides a set function to set the diagonal from a vector
        /// of length min(m, n), otherwise it is the same matrix, and
        /// just the main diagonal is changed.  New entries are inserted as necessary.
        /// </summary>
        public virtual IArray<bool> Diagonal
        {
            get
            {
                // An empty dimension gives a 0 by 0 result.
                if (sizedim0 != 0 && sizedim1 != 0)
                {
                    CheckDim();
                    int i;
                    // The diagonal length is the smaller dimension: a 3 by 5 matrix has 3 diagonal
                    // cells.
                    int diagsize = (sizedim0 < sizedim1) ? sizedim0 : sizedim1;
                    ConcreteSparseBoolMatrix retval = new ConcreteSparseBoolMatrix(diagsize, 1);
                    SparseBoolMatrix.SortedInsertor spIns = null;
                    SparseBoolMatrix.SortedInsertor tempVar = new SparseBoolMatrix.SortedInsertor(retval);
                    bool fSuccess = false;
                    try
                    {
                        spIns = tempVar;
                        for (i = 0; i < diagsize; i++)
                        {
                            // Inserts every diagonal value, so false values are stored in the
                            // result too.
                            spIns.Insert(i, 0, Get(i, i));
                        }
                        fSuccess = true;
                    }
                    finally
                    {
                        if (!fSuccess)
                            spIns.Dispose();
                    }
                    spIns.Dispose();
                    return retval;
                }
                else
					return new ConcreteSparseBoolMatrix(0, 0);
            }
            set
            {
                CheckDim();

                int diagsize;
                int i;
                int[] colBeginArray;
                int j;
                bool val;
                int row;
                diagsize = (sizedim0 < sizedim1) ? sizedim0 : sizedim1;
                // The input must be a vector of exactly the diagonal length.
                if ((value.size0 != 1 && value.size1 != 1) || value.Length != diagsize)
                    throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);
                for (i = 0; i < diagsize; i++)
                {
                    val = value[i];
                    colBeginArray = colBegin;
                    row = colBeginArray[i];
                    // Searches column i for row i, the same lookup as Set.
                    int cellIndex = rowIndx.BinarySearch(row, colBeginArray[i + 1] - row, i, null);
                    if (cellIndex >= 0)
                    {
                        // An existing diagonal cell is overwritten, even with false.
                        this.val[cellIndex] = val;
                    }
                    else
                    {
                        // A missing cell is added only when the value is true.
                        if (val)
                        {
                            int insertIntoCell = ~cellIndex;
                            this.val.Insert(insertIntoCell, val);
                            rowIndx.Insert(insertIntoCell, i);
                            // Later column starts move up by one to cover the inserted cell.
                            j = i + 1;
                            while (j <= sizedim1)
                            {
                                colBeginArray = colBegin;
                                colBeginArray[j] = colBeginArray[j] + 1;
                                j++;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Converts this sparse matrix to a C# two-dimensional array.
        /// </summary>
        /// <returns>A dense C# array</returns>
		public virtual bool[,] ToSystemArray()
        {
            CheckDim();
            int i;
            int j;
            int[] colBeginArray;
            // Unstored cells keep the array default, false.
            bool[,] retobj = new bool[sizedim0, sizedim1];
            for (j = 0; j < sizedim1; j++)
            {
                colBeginArray = colBegin;
                i = colBeginArray[j];
                while (i < colBegin[j + 1])
                {
                    int position = rowIndx[i];
                    retobj[position, j] = val[i];
                    i++;
                }
            }
            return retobj;
        }


        /// <summary>
        /// Converts this sparse matrix to a 1D C# array.  The array is in
        /// column-major storage.
        /// </summary>
        /// <returns>A 1D array of length N * M where N is the row count and M 
        /// is the column count of this matrix</returns>
		public virtual bool[] ToFlatSystemArray()
        {
            CheckDim();
            int i;
            int j;
            int[] colBeginArray;
            bool[] retobj;
            int sd1 = sizedim1;
			// Column-major: the cell (r, c) goes to r + rows * c.
			retobj = new bool[sizedim0 * sd1];
            for (j = 0; j < sizedim1; j++)
            {
                int j2 = sizedim0 * j;
                colBeginArray = colBegin;
                i = colBeginArray[j];
                while (i < colBegin[j + 1])
                {
                    int position = rowIndx[i] + j2;
                    retobj[position] = val[i];
                    i++;
                }
            }
            return retobj;
        }


        /// <summary>
        /// This turns a 2D sparse array into a one-column vector.
        /// </summary>
        /// <returns>N * M by 1 vector where N is the row count and M 
        /// is the column count of this matrix</returns>
        public virtual IArray<bool> ToVector()
        {
			// The target is rows times columns long, with one column.
			ConcreteSparseBoolMatrix retval = new ConcreteSparseBoolMatrix(sizedim1 * sizedim0, 1);
            Flatten(retval);
            return retval;
        }
        #endregion


        #region Disposable Implementation
		/// <summary>
		/// Disposing is allowed to run even when corrupted-state exceptions occur.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The base is disposed in the finally block, so it is released even if the managed
                // release throws.
                try
                {
                    DisposeManaged();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    DisposeUnmanaged();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }


        #endregion
		#region Sparse helpers
		/// <summary>
		/// Appends cells in column-major order without searching. Each call fills colBegin up to
		/// the column being inserted; Dispose fills the rest. Dispose must be called, or columns
		/// after the last insert keep stale offsets.
		/// </summary>
		protected class SortedInsertor : IDisposable
        {
            private int curCol;
            private int curRow;
            private SparseBoolMatrix curArray;
			
			
			public SortedInsertor(SparseBoolMatrix arr)
            {
                curArray = arr;
                curCol = 0;
                curRow = 0;
                // The first column always starts at 0.
                arr.colBegin[0] = 0;
            }


            /// <summary>
            /// This fills out colBegin, completing the CSC form
            /// </summary>
            private void fmtExtend()
            {
                // Columns after the current one all close at the stored count.
                int k = curCol + 1;
                int sz = curArray.CountCells;
                while (k <= curArray.size1)
                {
                    curArray.colBegin[k] = sz;
                    k++;
                }
            }


            /// <summary>
            /// Inserts a value, assuming that the values are inserted
            /// in order into a one-column vector.  Calls to Insert
            /// must be all calls to Insert for one-col vectors or calls to Insert(int, int, bool).
            /// Compare with TestAndInsert which will test the input for correct sort
            /// order.  Use Insert when you know you are putting elements in column major order,
            /// and when you don't want what could be a fairly significant performance hit.
            /// </summary>
            /// <param name="i">Row index</param>
            /// <param name="v">Value</param>
            public void Insert(int i, bool v)
            {
                // Appends without touching colBegin; the final offset is written by Dispose.
                curArray.val.Add(v);
                curArray.rowIndx.Add(i);
            }


            /// <summary>
            /// This is the sorted insert presuming the matrix is sorted
            /// by columns.
            /// Note that calls to the insert function must be calls only for
            /// one col vectors with calls to Insert(int, bool) or two-dimensional inserts with
            /// Insert(int, int, bool).  No mixing of these, otherwise the algorithm fails.
            /// Also, calls to TestAndInsert must be similarly restricted.
            /// </summary>
            /// <param name="i">Row index</param>
            /// <param name="j">Column index</param>
            /// <param name="v">Value</param>
            public void Insert(int i, int j, bool v)
            {
                // Moving to a later column gives every column in between, and the new one, the
                // current count as its start.
                if (j > curCol)
                {
                    int sz = curArray.CountCells;
                    // fill colstart out
                    int k = curCol + 1;
                    while (k <= j)
                    {
                        curArray.colBegin[k] = sz;
                        k++;
                    }
                    // Equal or earlier columns are not checked here.
                    curCol = j;
                }
                curArray.val.Add(v);
                curArray.rowIndx.Add(i);
            }


            /// <summary>
            /// This insert assumes that inserts are done in row-sorted order
            /// for values in one-column arrays.  No mixing of calls to
            /// Insert and TestAndInsert is permitted without undefined behavior.
            /// At the end, Dispose must be called to finalize and ensure that the
            /// internal memory structures are consistent.
            /// </summary>
            /// <param name="i">The row index</param>
            /// <param name="v">The value</param>
            public void TestAndInsert(int i, bool v)
            {
                // Equal rows are accepted, so repeats are stored as they come. Callers merge them
                // beforehand.
                int cr = curRow;
                if (i > cr)
                {
                    curRow = i;
                }
                else if (i < cr)
                {
                    // A lower row would break the ascending order that lookups rely on.
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
                }
                curArray.val.Add(v);
                curArray.rowIndx.Add(i);
            }


            /// <summary>
            /// This insert validates that the input to be inserted is already sorted
            /// in column-major order.  This is slower than calling Insert.
            /// If unknown input is given to this function, it will throw an exception if the
            /// input is not sorted.
            /// </summary>
            /// <param name="i">Row index</param>
            /// <param name="j">Column index</param>
            /// <param name="v">Value</param>
            public void TestAndInsert(int i, int j, bool v)
            {
                if (j > curCol)
                {
                    int sz = curArray.CountCells;
                    // fill colbegin out
                    int k = curCol + 1;
                    while (k <= j)
                    {
                        curArray.colBegin[k] = sz;
                        k++;
                    }
                    curCol = j;
                    // Rows restart at 0 in a new column.
                    curRow = 0;
                }
                else if (j < curCol)
                {
                    // Going back to an earlier column is rejected.
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
                }
                int cr = curRow;
                if (i > cr)
                {
                    curRow = i;
                }
                else if (i < cr)
                {
                    // Rows must not decrease within one column.
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
                }
                curArray.val.Add(v);
                curArray.rowIndx.Add(i);
            }
            virtual protected void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Closing the offsets is the only finalization.
                    fmtExtend();
                }
            }
            public void Dispose()
            {
                Dispose(true);
                System.GC.SuppressFinalize(this);
            }

		}

        /// <summary>
        /// Visits the nonzero elements of a specific column of a sparse array.
        /// </summary>
        protected class SparseArrayColumnEnumerator : IEnumerator<ArrayEntry<bool>>, 
            IEnumerable<ArrayEntry<bool>>
        {
            private SparseBoolMatrix sparseArray;
            private int col;
            private int indx;
            
			
			private ArrayEntry<bool> GetCurrent()
            {
                ArrayEntry<bool> retval = new ArrayEntry<bool>(sparseArray.rowIndx[indx], col, sparseArray.val[indx]);
                return retval;
            }
			
			
			public SparseArrayColumnEnumerator(int colIndex, SparseBoolMatrix sa)
            {
                sparseArray = sa;
                col = colIndex;
                // Starts one before the column's first cell, so the first MoveNext lands on it.
                indx = sa.colBegin[colIndex] - 1;
            }


            object System.Collections.IEnumerator.Current
            {

                get
                {
                    return GetCurrent();
                }
            }

            public virtual ArrayEntry<bool> Current
            {
                get
                {
                    return GetCurrent();
                }
            }


            public virtual void Reset()
            {
                indx = sparseArray.colBegin[col] - 1;
            }


            public virtual bool MoveNext()
            {
                // The index moves even past the end; Current is valid only after MoveNext has
                // returned true.
                int nextIndex = indx + 1;
                indx = nextIndex;
                // Stops at the next column's start.
                return (nextIndex < sparseArray.colBegin[col + 1]) ? true : false;
            }

			public virtual IEnumerator GetEnumeratorObj()
			{
				return this;
			}
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumeratorObj();
			}

			public virtual IEnumerator<ArrayEntry<bool>> GetEnumerator()
			{
				return this;
			}


			protected virtual void Dispose(bool disposing)
			{
			}
			public  void Dispose()
			{
				Dispose(true);
				System.GC.SuppressFinalize(this);
			}
		}


        /// <summary>
        /// Visits the nonzero values of a specific row of a sparse array.
        /// </summary>
        protected class SparseArrayRowEnumerator : IEnumerator<ArrayEntry<bool>>, 
            IEnumerable<ArrayEntry<bool>>
        {
            private SparseBoolMatrix sparseArray;
            private int row;
            private int col;
            private int indx;
            
			
			
			public SparseArrayRowEnumerator(int rowIndex, SparseBoolMatrix sa)
            {
                sparseArray = sa;
                // -1, so the first MoveNext begins at column 0.
                col = -1;
                row = rowIndex;
            }
            object System.Collections.IEnumerator.Current
            {

                get
                {
                    return Current;
                }
            }

            public virtual ArrayEntry<bool> Current
            {
                get
                {
                    ArrayEntry<bool> retval = new ArrayEntry<bool>(row, col, sparseArray.val[indx]);
                    return retval;
                }
            }


            public virtual void Reset()
            {
                col = -1;
            }


            public virtual bool MoveNext()
            {
                // Each call searches the following columns one by one for the row, so a full pass
                // costs one binary search per column.
                int d = -1;
                indx = d;
                int c = col;
                while (true)
                {
                    col = c + 1;
                    {
                        c = col;
                        // Past the last column: d stays negative and false is returned.
                        if (c >= sparseArray.size1)
                            break;
                        int[] colBeginArray;
                        colBeginArray = sparseArray.colBegin;
                        int e = colBeginArray[c];
                        d = sparseArray.rowIndx.BinarySearch(e, colBeginArray[c + 1] - e, row, null);
                        indx = d;
                    }
                    // Stops at the first column that stores this row.
                    if (indx >= 0)
                        break;
                }
                return d < 0 ? false : true;
            }

			public virtual IEnumerator GetEnumeratorObject()
			{
				return this;
			}
            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumeratorObject();
            }

			public virtual IEnumerator<ArrayEntry<bool>> GetEnumerator()
			{
				return this;
			}


			protected virtual void Dispose(bool disposing)
			{
			}
			public  void Dispose()
			{
				Dispose(true);
				System.GC.SuppressFinalize(this);
			}
		}


        /// <summary>
        /// This visits all the elements in an array, including null (zero) elements.
        /// </summary>
        protected class SparseArrayEnumerator : IEnumerator<bool>
        {
            private int iCurRow;
            private int iCurCol;
            private SparseBoolMatrix curArray;
            
			
			private bool GetCurrent()
            {
                return curArray.Get(iCurRow, iCurCol);
            }
			
			
			public SparseArrayEnumerator(SparseBoolMatrix arr)
            {
                curArray = arr;
                // -1 for both marks "before the start"; the first MoveNext moves to (0, 0).
                iCurRow = -1;
                iCurCol = -1;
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
                    int ir = iCurRow;
                    // Column-major order: after the last row, move to the next column.
                    if (ir == curArray.size0 - 1)
                    {
                        iCurCol = iCurCol + 1;
                        iCurRow = 0;
                    }
                    else
                        iCurRow = ir + 1;
                }
                // Finished once the column runs past the end.
                return (iCurCol < curArray.size1) ? true : false;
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

            protected virtual void Dispose(bool disposing)
            {
            }
            public  void Dispose()
            {
                Dispose(true);
                System.GC.SuppressFinalize(this);
            }
		}


        /// <summary>
        /// This visits all the rows of an array, including rows that are entirely null (zero).
        /// </summary>
        protected class RowEnumerator : IEnumerator<IArray<bool>>, 
            IEnumerable<IArray<bool>>
        {
            private int iCurRow;
            private int maxCol;
            private IArray<bool> curArray;
            
			
			private IArray<bool> GetCurrent()
            {
                int ir = iCurRow;
                return curArray.GetSliceDeep(ir, ir, 0, maxCol);
            }
			
			
			public RowEnumerator(IArray<bool> arr)
            {
                // The column bound is fixed at construction; a size change afterwards is not seen.
                maxCol = arr.size1 - 1;
                curArray = arr;
                iCurRow = -1;
            }


            public virtual void Reset()
            {
                iCurRow = -1;
            }


            public virtual bool MoveNext()
            {
                // Each MoveNext moves to the next row, and Current slices that row anew on every
                // read.
                iCurRow = iCurRow + 1;
                return (iCurRow < curArray.size0) ? true : false;
            }


            object System.Collections.IEnumerator.Current
            {

                get
                {
                    int ir = iCurRow;
                    return curArray.GetSliceDeep(ir, ir, 0, maxCol);
                }
            }

            public virtual IArray<bool> Current
            {
                get
                {
                    int ir = iCurRow;
                    return curArray.GetSliceDeep(ir, ir, 0, maxCol);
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

			public virtual IEnumerator<IArray<bool>> GetEnumerator()
			{
				return this;
			}


			protected virtual void Dispose(bool disposing)
			{
			}
			public  void Dispose()
			{
				Dispose(true);
				System.GC.SuppressFinalize(this);
			}
		}


        /// <summary>
        /// This visits all the columns of an array, including columns that are entirely null or zero.
        /// </summary>
        protected class ColEnumerator : IEnumerator<IArray<bool>>, 
            IEnumerable<IArray<bool>>
        {
            private int maxRow;
            private int iCurCol;
            private IArray<bool> curArray;
            
			
			
			private IArray<bool> GetCurrent()
            {
                int i = iCurCol;
                return curArray.GetSliceDeep(0, maxRow, i, i);
            }
			
			
			public ColEnumerator(IArray<bool> arr)
            {
                curArray = arr;
                // The row bound is fixed at construction.
                maxRow = arr.size0 - 1;
                iCurCol = -1;
            }


            public virtual void Reset()
            {
                iCurCol = -1;
            }


            public virtual bool MoveNext()
            {
                // Current builds a new column slice each time it is read.
                iCurCol = iCurCol + 1;
                return (iCurCol < curArray.size1) ? true : false;
            }


            object System.Collections.IEnumerator.Current
            {

                get
                {
                    int i = iCurCol;
                    return curArray.GetSliceDeep(0, maxRow, i, i);
                }
            }

            public virtual IArray<bool> Current
            {
                get
                {
                    int i = iCurCol;
                    return curArray.GetSliceDeep(0, maxRow, i, i);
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

			public virtual IEnumerator<IArray<bool>> GetEnumerator()
			{
				return this;
			}


			protected virtual void Dispose(bool disposing)
			{
			}
			public  void Dispose()
			{
				Dispose(true);
				System.GC.SuppressFinalize(this);
			}
		}


        /// <summary>
        /// This visits all the index/value pairs in a sparse array, bypassing zero values (as they don't exist).
        /// </summary>
        protected class SparseArrayElementEnumerator : IEnumerator<ArrayEntry<bool>>, 
            IEnumerable<ArrayEntry<bool>>
        {
            private SparseBoolMatrix sparseArray;
            private int col;
            private int indx;
            
			
			
			private ArrayEntry<bool> GetCurrent()
            {
                ArrayEntry<bool> retval = new ArrayEntry<bool>(
                    sparseArray.rowIndx[indx], col, sparseArray.val[indx]);
                return retval;
            }
			
			
			public SparseArrayElementEnumerator(SparseBoolMatrix sa)
            {
                sparseArray = sa;
                // Starts before the first stored cell, in column 0.
                indx = -1;
                col = 0;
            }
            object System.Collections.IEnumerator.Current
            {

                get
                {
                    return GetCurrent();
                }
            }

            public virtual ArrayEntry<bool> Current
            {
                get
                {
                    return GetCurrent();
                }
            }


            public virtual void Reset()
            {
                indx = -1;
                col = 0;
            }


            public virtual bool MoveNext()
            {
                // Walks the stored cells one by one; the column is derived from the offsets.
                indx = indx + 1;
                // Stops after the last stored cell.
                if (indx >= sparseArray.CountCells)
                    return false;
                int c = col;
                SparseBoolMatrix spa = sparseArray;
                int nxcb = spa.colBegin[c + 1];
                // Moves forward past every column whose range ends at or before this cell, which
                // also skips empty columns.
                if (nxcb <= indx)
                {
                    int cc = c;
                    do
                    {
                        cc = cc + 1;
                        col = cc;
                    } while (sparseArray.colBegin[col + 1] <= indx);
                }
                // Holds while the offsets are consistent, because every stored cell lies in some
                // column.
                return (col < spa.size1);
            }

			public virtual IEnumerator GetEnumeratorObj()
			{
				return this;
			}
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumeratorObj();
			}

			public virtual IEnumerator<ArrayEntry<bool>> GetEnumerator()
			{
				return this;
			}


			protected virtual void Dispose(bool disposing)
			{
			}
			public  void Dispose()
			{
				Dispose(true);
				System.GC.SuppressFinalize(this);
			}
		}

        #endregion
    }
    #endregion
}
