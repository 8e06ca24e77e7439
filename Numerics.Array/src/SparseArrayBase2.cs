/*
 * Stores a double-valued sparse matrix or vector in compressed row form and implements reading,
 * writing, slicing, export and enumeration over that storage. colIndx holds the column of every
 * stored cell, the inherited val list holds the values in the same order, and rowBegin[r] up to
 * rowBegin[r + 1] bounds row r's run, with columns ascending inside each run. Constructors and the
 * Import methods fill these buffers in one of two ways: by appending cells in row-major order
 * through the nested SortedInsertor, or by sorting first and then splitting into rows. Get and Set
 * binary-search a single row's run, while bulk writes are staged by AccumulateValue and applied by
 * CommitValues, which rebuilds the whole storage. Every other member reads the same three buffers,
 * so any change has to keep rowBegin consistent with colIndx and val.
 */
namespace Numerics.Array
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Runtime.ExceptionServices;

    using Tfloat = System.Double;

#region Sparse Array Types

    /// <summary>
    /// Base class for sparse array classes of various types
    ///
    /// The sparse array is stored in compressed row form: a list of the column indices
    /// of the non-zero entries, a list of the non-zero entries themselves, and for each
    /// row the position of its first entry in those lists.
    /// </summary>
    [Serializable]
    public abstract class SparseArrayBase2 : SparseStorage, IArray<double>, ISparseArray<double>, IArrayEnumerable<double>,
                                             IArrayAccessor<double>, IMelvaraInternalsComparer<double>
    {
        #region Fields

        /// <summary>
        /// Column index of each stored cell, parallel to val. Within one row's run the columns
        /// ascend, and every BinarySearch call in this class depends on that. Some import routines
        /// put linear positions or row numbers here for a while and rewrite them with real columns
        /// before they return.
        /// </summary>
        internal IndexBuffer colIndx;                   // column indices for each non-zero entry
        /// <summary>
        /// Has sizedim0 + 1 entries. rowBegin[r] is the position of row r's first cell in colIndx
        /// and val, and rowBegin[sizedim0] equals the stored-cell count. An empty row has
        /// rowBegin[r] == rowBegin[r + 1]. For example, three rows holding 2, 0 and 1 cells give
        /// [0, 2, 2, 3].
        /// </summary>
        internal int[] rowBegin;                        // indices in colind and val matching first element of each row

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Generic constructor for sparse array arrays
        /// </summary>
        /// <param name="index0List"></param>
        /// <param name="index1List"></param>
        /// <param name="valList"></param>
        public SparseArrayBase2(System.Collections.IList index0List, System.Collections.IList index1List,
                  System.Collections.IList valList, bool listIsSorted) :
            base(index0List, index1List, valList, SparseStorageFormat.CompressedRow)
        {
            // Builds a matrix from three parallel coordinate lists of row, column and value, with
            // the shape taken by the base constructor from the lists. A failure anywhere in the
            // block releases what was already allocated, and the exception is rethrown with
            // throw;, which keeps its stack trace.
            try
            {
                // Reserves the entry count rounded up to a multiple of 131072: adding 131071 and
                // clearing the low 17 bits gives 131072 slots for 5 entries, 131072 for exactly
                // 131072 entries, and 262144 for 131073.
                colIndx = new IndexBuffer((ulong)(index0List.Count + 131071) & ~131071UL);
                // One start slot per row plus a final slot, which ends up holding the stored-cell
                // count.
                rowBegin = new int[sizedim0 + 1];

                // The duplicate flag passed on is typeof(double) != typeof(object), which is
                // always true, so duplicated coordinates in the input are summed rather than
                // overwritten. Sorted input is checked as it is appended by SortedInsertor.
                // Unsorted input is sorted inside the Init routine first.
                if (listIsSorted)
                    InitFromSortedList(index0List, index1List, valList, typeof(double) != typeof(object));
                else
                    InitFromUnsortedList(index0List, index1List, valList, typeof(double) != typeof(object));
            }
            catch
            {
                base.Dispose(true); // clean up any arrays that were created, but not all of them yet.
                throw;
            }

        }

        /// <summary>
        /// Same as the list constructor, but the shape is given explicitly. The capacity handed to
        /// the base, index0List.Count + 131071 &amp; -131072, parses as (count + 131071) &amp;
        /// -131072 because + binds tighter than &amp;. It gives the same multiple-of-131072
        /// rounding as the colIndx allocation below.
        /// </summary>
        public SparseArrayBase2(int nRows, int nCols, System.Collections.IList index0List,
                  System.Collections.IList index1List, System.Collections.IList valList,
                  bool listIsSorted) : base(nRows, nCols, index0List.Count + 131071 & -131072,
                                                            SparseStorageFormat.CompressedRow)
        {
            try
            {
                colIndx = new IndexBuffer((ulong)(index0List.Count + 131071) & ~131071UL);
                rowBegin = new int[sizedim0 + 1];

                if (listIsSorted)
                    InitFromSortedList(index0List, index1List, valList, typeof(double) != typeof(object));
                else
                    InitFromUnsortedList(index0List, index1List, valList, typeof(double) != typeof(object));
            }
            catch
            {
                base.Dispose(true); // clean up any arrays that were created, but not all of them yet.
                throw;
            }
        }

        /// <summary>
        /// Constructor for vector
        /// </summary>
        public SparseArrayBase2(System.Collections.IList index0List, System.Collections.IList valList,
                  bool listIsSorted) : base(index0List, valList, SparseStorageFormat.CompressedRow)
        {
            // Vector form with one index list and one value list. The single-index Init overloads
            // fill only rowBegin[0] and rowBegin[1], so the whole vector is kept as one stored row
            // whose columns are the given indices.
            try
            {
                colIndx = new IndexBuffer((ulong)(index0List.Count + 131071) & ~131071UL);
                rowBegin = new int[sizedim0 + 1];

                if (listIsSorted)
                    InitFromSortedList(index0List, valList, typeof(double) != typeof(object));
                else
                    InitFromUnsortedList(index0List, valList, typeof(double) != typeof(object));
            }
            catch
            {
                base.Dispose(true); // clean up any arrays that were created, but not all of them yet.
                throw;
            }
        }

        /// <summary>
        /// Vector of explicit length. The base is given 1 row and size columns, so the values in
        /// index0List are column numbers within that single row.
        /// </summary>
        public SparseArrayBase2(int size, System.Collections.IList index0List, System.Collections.IList valList,
                  bool listIsSorted) : base(1, size, index0List.Count + 131071 & -131072, SparseStorageFormat.CompressedRow)
        {
            try
            {
                colIndx = new IndexBuffer((ulong)(index0List.Count + 131071) & ~131071UL);
                rowBegin = new int[sizedim0 + 1];

                if (listIsSorted)
                    InitFromSortedList(index0List, valList, typeof(double) != typeof(object));
                else
                    InitFromUnsortedList(index0List, valList, typeof(double) != typeof(object));
            }
            catch
            {
                base.Dispose(true); // clean up any arrays that were created, but not all of them yet.
                throw;
            }
        }

        /// <summary>
        /// Empty one-row vector of length size, with room reserved for capacity cells.
        /// </summary>
        public SparseArrayBase2(int size, int capacity) : this(1, size, capacity)
        {
        }

        public SparseArrayBase2(IArray<Tfloat> da) : base(da, SparseStorageFormat.CompressedRow)
        {
            try
            {
                int len;
                // The reserve covers every cell of the dense source: rows times columns for a
                // matrix, or Length for a vector. No growth is then needed even when nothing is
                // zero. A 3 × 4 source has 12 cells, which rounds up to 131072 slots.
                if (da.NumDim > 1)
                    len = da.size0*da.size1;
                else
                    len = da.Length;
                colIndx = new IndexBuffer((ulong)(len + 131071) & ~131071UL);
                rowBegin = new int[sizedim0 + 1];
                InitFromDenseMatrix(da);
            }
            catch
            {
                base.Dispose(true); // clean up any arrays that were created, but not all of them yet.
                throw;
            }
        }

        /// <summary>
        /// Empty matrix of the given shape. Unlike the list constructors, this one uses the
        /// capacity as given, without rounding. rowBegin starts all zero, which already describes a
        /// matrix with no stored cells.
        /// </summary>
        public SparseArrayBase2(int nRows, int nCols, int capacity) : base(nRows, nCols, capacity, SparseStorageFormat.CompressedRow)
        {
            try
            {
                colIndx = new IndexBuffer((ulong)capacity);
                rowBegin = new int[sizedim0 + 1];
            } 
            catch
            {
                base.Dispose(true); // clean up any arrays that were created, but not all of them yet.
                throw;
            }
        }

        #endregion // Constructors

        #region IDispose

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The managed cleanup runs inside try, so base.Dispose(true) in finally still releases
            // the inherited storage if disposing colIndx throws. The else branch only forwards to
            // the base.
            if (disposing)
            {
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
                // No unmanaged resouces
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Disposes colIndx through IDisposable when it is not null and drops the rowBegin
        /// reference. val is not touched here and is left to the base class.
        /// </summary>
        private void DisposeManaged()
        {
            IDisposable disposable = colIndx;
            if (disposable != null)
                disposable.Dispose();
            rowBegin = null;
        }

        #endregion // IDispose

        #region Methods

        /// <summary>
        /// Factory for the dense result that Densify fills. Subclasses can override it to return
        /// another dense type of the same shape.
        /// </summary>
        protected virtual IArray<Tfloat> NewDenseArray(int size0, int size1)
        {
            return new DenseMatrix(size0, size1);
        }

        /// <summary>
        /// Copies every non-zero cell of the dense source in row-major order, so SortedInsertor can
        /// append without sorting. A one-dimensional source is stored as a column: element i goes
        /// to row i, column 0.
        /// </summary>
        private void InitFromDenseMatrix(IArray<Tfloat> da)
        {
            int i, row, col;
            Tfloat v;

            // The shapes must match according to SameSize, otherwise ArgumentException is thrown
            // before any cell is inserted.
            if(!SameSize(da))
                throw new ArgumentException(ArrayExceptStrings.invalidSize);

            // si is disposed on both the normal and the failing path, because Dispose is what
            // writes rowBegin for the rows after the last inserted one, setting them to the final
            // cell count.
            SortedInsertor si = new SortedInsertor(this);
            try
            {
                if (da.NumDim > 1)
                {
                    for (row = 0; row < da.size0; row++)
                    {
                        for (col = 0; col < da.size1; col++)
                        {
                            v = da[row, col];
                            if (v != 0)
                                si.Insert(row, col, v);
                        }
                    }
                }
                else
                {
                    for (i = 0; i < da.size0; i++)
                    {
                        v = da[i];
                        if (v != 0)
                            si.Insert(i, 0, v);
                    }
                }
            }
            catch
            {
                si.Dispose();
                throw;
            }
            si.Dispose();
        }

        /// <summary>
        /// Appends coordinate triples that are already ordered by row and then by column. Only a
        /// repeat of the immediately preceding (row, column) pair counts as a duplicate and is
        /// merged into the last stored value. An out-of-order entry makes TestAndInsert throw
        /// ArgumentException.
        /// </summary>
        private void InitFromSortedList(
                                    IList index0List,
                                    IList index1List,
                                    IList valList,
                                    bool sumDuplicates
                                  )
        {
            int i, prev_idx0, prev_idx1, sizedim;
            Tfloat v;

            sizedim = index0List.Count;
            // All three lists must have the same length. The check runs before any cell is added.
            if(sizedim != index1List.Count || sizedim != valList.Count)
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);

            SortedInsertor si = new SortedInsertor(this);

            try
            {
                prev_idx0 = -1;  // Cannot be a valid row or col number
                prev_idx1 = -1;

                // Example with summing: (0,1,2), (0,1,3), (1,0,4) stores 5 at (0,1) and 4 at
                // (1,0). Without summing, the same input keeps 3 at (0,1).
                if (sumDuplicates)
                {
                    for (i = 0; i < sizedim; ++i)
                    {
                        v = (Tfloat)valList[i];
                        // Check for duplicate lines, which should never happen for sorted arrays,
                        // but won't hurt to check anyway.
                        if (prev_idx0 == (int)index0List[i] && prev_idx1 == (int)index1List[i])
                        {
                            // It's a duplicate, so sum the values 
                            double temp = DoubleOps.ConvertVal(val[val.Count - 1]);
                            // Writing to val[val.Count - 1] is correct only because the duplicate
                            // is adjacent, so the matching cell is the last one appended.
                            val[val.Count - 1] = temp + v;
                        }
                        else
                        {
                            // Don't duplicate, usual case
                            prev_idx0 = (int)index0List[i];
                            prev_idx1 = (int)index1List[i];
                            // When the row number grows, TestAndInsert also writes the rowBegin
                            // entries for the rows it passes. Rows skipped in between get the same
                            // start, which makes them empty.
                            si.TestAndInsert(prev_idx0, prev_idx1, v);
                        }
                    }
                }
                else
                {
                    for (i = 0; i < sizedim; ++i)
                    {
                        v = (Tfloat)valList[i];
                        // Check for duplicate lines, which should never happen for sorted arrays,
                        // but won't hurt to check anyway.
                        if (prev_idx0 == (int)index0List[i] && prev_idx1 == (int)index1List[i])
                        {
                            // It's a duplicate, so overwrite with the new value 
                            val[val.Count - 1] = v;
                        }
                        else
                        {
                            // Don't duplicate, usual case
                            prev_idx0 = (int)index0List[i];
                            prev_idx1 = (int)index1List[i];
                            si.TestAndInsert(prev_idx0, prev_idx1, v);
                        }
                    }
                }
            }
            catch 
            {
                si.Dispose();
                throw;
            }
            si.Dispose();
        }

        /// <summary>
        /// Single-index version for vectors. The indices must not decrease, and equal adjacent
        /// indices are merged into the last stored value. rowBegin[1] is set only when si is
        /// disposed, through FinishRows.
        /// </summary>
        private void InitFromSortedList(
                                      IList index0List,
                                      IList valList,
                                      bool sumDuplicates
                                    )
        {
            int i, prev_idx0, N;

            N = index0List.Count;
            // The index list and the value list must have the same length. The check runs before
            // anything is stored.
            if(N != valList.Count)
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);

            SortedInsertor si = new SortedInsertor(this);

            try
            {
                prev_idx0 = -1;  // Cannot be a valid row or col number

                if (sumDuplicates)
                {
                    for (i = 0; i < N; ++i)
                    {
                        var v = (Tfloat)valList[i];
                        // Check for duplicate lines, which should never happen for sorted arrays,
                        // but won't hurt to check anyway.
                        if (prev_idx0 == (int)index0List[i])
                        {
                            // It's a duplicate, so sum the values 
                            double temp = DoubleOps.ConvertVal(val[val.Count - 1]);
                            val[val.Count - 1] = temp + v;
                        }
                        else
                        {
                            // Don't duplicate, usual case
                            prev_idx0 = (int)index0List[i];
                            // TestAndInsert(j, v) compares j only with the previous column, so an
                            // index smaller than the last one throws ArgumentException.
                            si.TestAndInsert(prev_idx0, v);
                        }
                    }
                }
                else
                {
                    for (i = 0; i < N; ++i)
                    {
                        var v = (Tfloat)valList[i];
                        // Check for duplicate lines, which should never happen for sorted arrays,
                        // but won't hurt to check anyway.
                        if (prev_idx0 == (int)index0List[i])
                        {
                            // It's a duplicate, so overwrite with the new value 
                            val[val.Count - 1] = v;
                        }
                        else
                        {
                            // Don't duplicate, usual case
                            prev_idx0 = (int)index0List[i];
                            si.TestAndInsert(prev_idx0, v);
                        }
                    }
                }
            }
            catch 
            {
                si.Dispose();
                throw;
            }
            si.Dispose();
        }

        /// <summary>
        /// Builds storage from coordinate lists given in any order. The route depends on whether
        /// rows × columns fits in an int. If it does, each cell becomes one linear key and a single
        /// sort orders everything. If not, cells are sorted by row and then each row by column.
        /// Both routes merge duplicates and then derive rowBegin from the sorted row numbers.
        /// </summary>
        private void InitFromUnsortedList(
                                           IList index0List,
                                           IList index1List,
                                           IList valList,
                                           bool sumDuplicates
                                         )
        {
            int sizedim = index0List.Count;

            if (sizedim != index1List.Count || sizedim != valList.Count)
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);

            int nCols = sizedim1;
            int nRows = sizedim0;
            // Tests the product for int overflow. With 100000 rows and 100000 columns, the product
            // 10^10 wraps around, so dividing it by nCols no longer gives nRows back, and the
            // second route is taken.
            if (nRows * nCols / nCols == nRows)
            {
                // The linear position row * cols + col fits in an int, so sort on that directly.
                if (sumDuplicates)
                {
                    for (int i = 0; i < sizedim; i++)
                    {
                        int idx0 = (int)index0List[i];
                        int idx1 = (int)index1List[i];
                        // The linear key is row × sizedim1 + column, computed in long and then
                        // cast to int. With 4 columns, (2, 3) becomes 11. Sorting by this key
                        // orders cells by row and then by column in one pass.
                        colIndx.Add((int)((long)sizedim1 * (long)idx0 + idx1));
                        val.Add((Tfloat)valList[i]);
                    }
                    // SortByKeys reorders colIndx and val together between the inclusive positions
                    // 0 and CountCells - 1. SumDuplicates then handles repeated keys. Because the
                    // lists may be shorter afterwards, sizedim is reread from CountCells before
                    // the split.
                    global::ArrayHelpers.SortByKeys(colIndx, val, 0, CountCells - 1);
                    ArrayHelpers.SumDuplicates(colIndx, val);
                }
                else
                {
                    // order holds each cell's input position and moves with the key through the
                    // sort. KeepLastDuplicates therefore receives the input positions of cells
                    // that share a key.
                    var order = new IndexBuffer((ulong)sizedim);
                    for (int i = 0; i < sizedim; i++)
                    {
                        int idx0 = (int)index0List[i];
                        int idx1 = (int)index1List[i];
                        order.Add(i);
                        colIndx.Add((int)((long)sizedim1 * (long)idx0 + idx1));
                        val.Add((Tfloat)valList[i]);
                    }
                    global::ArrayHelpers.SortByKeys(colIndx, order, val, 0, CountCells - 1);
                    ArrayHelpers.KeepLastDuplicates(colIndx, val, order);
                }

                // Split the linear positions back into rows and columns
                sizedim = CountCells;
                int lastRow = 0;
                for (int iElem = 0; iElem < sizedim; iElem++)
                {
                    // Splits each key back into row and column. With 4 columns, key 11 gives row
                    // 11 / 4 = 2 and column 11 % 4 = 3, and colIndx is overwritten in place with
                    // the column.
                    long position = colIndx[iElem];
                    long cols = sizedim1;
                    int row = (int)(position / cols);
                    int col = (int)(position % cols);
                    // When the row jumps, every start from lastRow + 1 up to the new row gets the
                    // current position, so skipped rows become zero-length runs.
                    if (row > lastRow)
                    {
                        for (int r = lastRow + 1; r <= row; r++)
                            rowBegin[r] = iElem;
                        lastRow = row;
                    }
                    colIndx[iElem] = col;
                }
                // Rows after the last stored one, and the final slot, all start at the cell count.
                // Example with 4 columns, 4 rows and keys 1, 6, 13: the cells are (0,1), (1,2) and
                // (3,1), and rowBegin becomes [0, 1, 2, 2, 3].
                for (int r = lastRow + 1; r <= sizedim0; r++)
                    rowBegin[r] = sizedim;
            }
            else
            {
                // Second route, used when linear keys would overflow. buffer is a scratch index
                // list sized to the entry count rounded up to a multiple of 131072.
                var buffer = new IndexBuffer((ulong)(sizedim + 131071) & ~131071UL);
                if (sumDuplicates)
                {
                    // buffer holds the row index of each entry
                    for (int i = 0; i < sizedim; i++)
                    {
                        buffer.Add((int)index0List[i]);
                        colIndx.Add((int)index1List[i]);
                        val.Add((Tfloat)valList[i]);
                    }
                    // After this sort, entries are grouped by row with buffer ascending, but the
                    // columns inside each row are still in input order.
                    global::ArrayHelpers.SortByKeys(buffer, colIndx, val, 0, CountCells - 1);

                    // Sort each row on column number
                    int curRow = 0;
                    int rowStart = 0;
                    // Looks for the points where the row number rises and sorts each finished run
                    // by column, skipping runs of a single entry. The last run has no following
                    // rise, so it is sorted after the loop.
                    for (int i = 0; i < sizedim; i++)
                    {
                        if (buffer[i] > curRow)
                        {
                            if (i > rowStart + 1)
                                global::ArrayHelpers.SortByKeys(colIndx, val, rowStart, i - 1);
                            rowStart = i;
                            curRow = buffer[i];
                        }
                    }
                    if (sizedim > rowStart + 1)
                        global::ArrayHelpers.SortByKeys(colIndx, val, rowStart, sizedim - 1);

                    // SumDuplicates also gets the row list, so it can compare whole (row, column)
                    // pairs. rowBegin is built only afterwards, from the lists as they are after
                    // merging.
                    ArrayHelpers.SumDuplicates(buffer, colIndx, val);

                    sizedim = CountCells;
                    int lastRow = 0;
                    // Uses the same row-start fill as the first route, but reads row numbers from
                    // buffer instead of decoding keys.
                    for (int i = 0; i < sizedim; i++)
                    {
                        if (buffer[i] > lastRow)
                        {
                            for (int r = lastRow + 1; r <= buffer[i]; r++)
                                rowBegin[r] = i;
                            lastRow = buffer[i];
                        }
                    }
                    for (int r = lastRow + 1; r <= sizedim0; r++)
                        rowBegin[r] = sizedim;
                }
                else
                {
                    // buffer holds the original position of each entry, colIndx temporarily holds the row index
                    for (int i = 0; i < sizedim; i++)
                    {
                        // On this path colIndx is borrowed to hold row numbers as sort keys, and
                        // buffer holds input positions. Columns and values can then be fetched
                        // from the original lists in sorted order. val stays empty until then.
                        buffer.Add(i);
                        colIndx.Add((int)index0List[i]);
                    }
                    // Sorts only row numbers and positions, over the inclusive range 0 to sizedim
                    // - 1.
                    global::ArrayHelpers.SortByKeys(colIndx, buffer, 0, sizedim - 1);

                    int lastRow = 0;
                    // rowBegin can be built right after the row sort because the per-row column
                    // sort below never moves a cell into another row.
                    for (int i = 0; i < sizedim; i++)
                    {
                        if (colIndx[i] > lastRow)
                        {
                            for (int r = lastRow + 1; r <= colIndx[i]; r++)
                                rowBegin[r] = i;
                            lastRow = colIndx[i];
                        }
                    }
                    for (int r = lastRow + 1; r <= sizedim0; r++)
                        rowBegin[r] = sizedim;

                    /* Now put the columns and values in the sorted order */
                    for (int i = 0; i < sizedim; i++)
                    {
                        // src is the input position of the i-th cell in row order. colIndx now
                        // gets the real column, replacing the row number it held.
                        int src = buffer[i];
                        colIndx[i] = (int)index1List[src];
                        val.Add((Tfloat)valList[src]);
                    }

                    /* Go back through each row and sort on column number */
                    for (int row = 0; row < sizedim0; row++)
                    {
                        // Each row's run is sorted by column, carrying the input positions and
                        // values along. Only then does KeepLastDuplicates work through the rows
                        // using rowBegin.
                        int begin = rowBegin[row];
                        int end = rowBegin[row + 1];
                        if (end - begin > 1)
                            global::ArrayHelpers.SortByKeys(colIndx, buffer, val, begin, end - 1);
                    }
                    ArrayHelpers.KeepLastDuplicates(sizedim0, rowBegin, colIndx, val, buffer);
                }
            }
        }

        private void InitFromUnsortedList(
                                           IList index0List,
                                           IList valList,
                                           bool sumDuplicates
                                         )
        {
            // Vector version for indices in any order. All cells go into the single row 0, so
            // rowBegin[0] is 0 and rowBegin[1] is the final cell count. The route depends on how
            // large a table with one bit per index would be compared with the number of entries.
            int sizedim = index0List.Count;

            if (sizedim != valList.Count)
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);

            // bitshift is 5, so each int of indexvector holds the flags of 32 consecutive indices.
            // sizedim1 >> 5 is about the number of ints such a table needs.
            int bitshift = (int)Math.Log(32, 2);
            // When the table would have more ints than there are entries, all entries are sorted
            // instead. For example, length 10000 with 100 entries gives 10000 >> 5 = 312 > 100, so
            // this branch runs.
            if (sizedim1 >> bitshift > sizedim)
            {
                if (sumDuplicates)
                {
                    for (int i = 0; i < sizedim; i++)
                    {
                        colIndx.Add((int)index0List[i]);
                        val.Add((Tfloat)valList[i]);
                    }
                    // Sorts by index and then merges repeated indices by summing their values.
                    global::ArrayHelpers.SortByKeys(colIndx, val, 0, CountCells - 1);
                    ArrayHelpers.SumDuplicates(colIndx, val);
                    rowBegin[0] = 0;
                    rowBegin[1] = CountCells;
                }
                else
                {
                    // order carries the input positions through the sort for KeepLastDuplicates.
                    var order = new IndexBuffer((ulong)sizedim);
                    for (int i = 0; i < sizedim; i++)
                    {
                        order.Add(i);
                        colIndx.Add((int)index0List[i]);
                        val.Add((Tfloat)valList[i]);
                    }
                    global::ArrayHelpers.SortByKeys(colIndx, order, val, 0, CountCells - 1);
                    ArrayHelpers.KeepLastDuplicates(colIndx, val, order);
                    rowBegin[0] = 0;
                    rowBegin[1] = CountCells;
                }
            }
            else
            {
                // Bit set of the indices already seen; repeated indices are handled after the sort
                IndexBuffer workspace = new IndexBuffer((ulong)Math.Min(1024, sizedim)); // stores elements we may have to sum because they are listed twice
                // One flag bit per possible index, in (sizedim1 >> 5) + 1 ints, all zero at the
                // start.
                int[] indexvector = new int[(sizedim1 >> bitshift) + 1];

                rowBegin[0] = 0;

                for (int i = 0; i < sizedim; i++)
                {
                    // Index 37 falls in word 37 >> 5 = 1 at bit 37 - 32 = 5, so its flag is 1 <<
                    // 5.
                    int word = (int)index0List[i] >> bitshift;
                    int bitPos = ((int)index0List[i]) - (word << bitshift);
                    int bin = 1 << bitPos;

                    // A set flag means the index was already stored. Only the input position of
                    // the repeat goes into workspace, and the cell is not appended, so colIndx
                    // holds each index once.
                    if ((indexvector[word] & bin) != 0)
                        workspace.Add(i); // is a duplicate, remember its position
                    else
                    {
                        colIndx.Add((int)index0List[i]);
                        val.Add((Tfloat)valList[i]);
                        indexvector[word] |= bin;
                    }
                }

                // The number of unique indices is final here. The sort below reorders cells but
                // does not change how many there are.
                rowBegin[1] = CountCells;

                // Because only unique cells are sorted, each search below finds exactly one match
                // for a repeated index.
                global::ArrayHelpers.SortByKeys(colIndx, val, 0, CountCells - 1);

                int len = CountCells;

                // Repeats are applied in input order. Example: indices [4, 1, 4] with values [2,
                // 5, 7] store 4→2 and 1→5 and record position 2, and sorting gives columns [1, 4].
                // Summing then leaves 9 at index 4; overwriting leaves 7.
                if (sumDuplicates)
                {
                    for (int i = 0; i < workspace.Count; i++)
                    {
                        int src = workspace[i];
                        // BinarySearch over the first len sorted cells returns the position of the
                        // single stored copy of this index.
                        int loc = colIndx.BinarySearch(0, len, (int)index0List[src], null);
                        double v = DoubleOps.ConvertVal(valList[src]);
                        double v2 = val[loc];
                        val[loc] = v2 + v;
                    }
                }
                else
                {
                    // set the duplicates to the last value given
                    for (int i = 0; i < workspace.Count; i++)
                    {
                        int src = workspace[i];
                        int loc = colIndx.BinarySearch(0, len, (int)index0List[src], null);
                        val[loc] = (Tfloat)valList[src];
                    }
                }
            }
        }

        #region Input/Output

        /// <summary>
        /// Replaces the whole contents with the given coordinate lists and keeps the current shape.
        /// rowBegin is zeroed so the Init routines start from an empty matrix. Duplicates are
        /// summed, as in the constructors.
        /// </summary>
        public virtual void ImportFromList(System.Collections.IList index0List,
                                             System.Collections.IList index1List,
                                             System.Collections.IList valList,
                                             SortOrder inputOrder)
        {
            var numElems = valList.Count;
            var oldCapacity = colIndx.Capacity;

            // Either empties the current buffers in place, or replaces them with new ones sized to
            // the entry count rounded up to a multiple of 131072.
            if (oldCapacity <= numElems)
            {
                colIndx.Clear();
                val.Clear();
            }
            else
            {
                numElems = numElems + 131071 & -131072;
                var newCapacity = (ulong)numElems;
                colIndx = new IndexBuffer(newCapacity);
                val = new UnmanagedDoubleList(newCapacity);
            }

            System.Array.Clear(rowBegin, 0, sizedim0 + 1);

            // Only SortOrder.SortedBy0 takes the checked sorted path. Any other value is handled
            // as unsorted input.
            if (inputOrder == SortOrder.SortedBy0)
                InitFromSortedList(index0List, index1List, valList, typeof(double) != typeof(object));
            else
                InitFromUnsortedList(index0List, index1List, valList, typeof(double) != typeof(object));
        }

        /// <summary>
        /// Vector counterpart of the import above. It resets the buffers and rowBegin the same way
        /// and then calls the single-index Init routines.
        /// </summary>
        public virtual void ImportFromList(
                                            System.Collections.IList index0List,
                                            System.Collections.IList valList,
                                            bool sortedInput
                                          )
        {
            var numElems = valList.Count;
            var oldCapacity = colIndx.Capacity;

            if (oldCapacity <= numElems)
            {
                colIndx.Clear();
                val.Clear();
            }
            else
            {
                numElems = numElems + 131071 & -131072;
                var newCapacity = (ulong)numElems;
                colIndx = new IndexBuffer(newCapacity);
                val = new UnmanagedDoubleList(newCapacity);
            }

            System.Array.Clear(rowBegin, 0, sizedim0 + 1);

            if (sortedInput)
                InitFromSortedList(index0List, valList, typeof(double) != typeof(object));
            else
                InitFromUnsortedList(index0List, valList, typeof(double) != typeof(object));
        }

        /// <summary>
        /// Marked Obsolete with error set to true, so any call to it fails to compile. The typed
        /// ExportToLists overload below follows the same steps with typed lists.
        /// </summary>
        [Obsolete("ExportToList is going away, use ExportToLists instead", error: true)]
        public virtual void
        ExportToList(out IList index0List,
                     out IList index1List,
                     out IList valList,
                     SortOrder outputOrder)
        {                    
            int numInElem, i, firstRow;
            int[] fRowBegin;

            if (outputOrder == SortOrder.SortedBy1)
            {
                numInElem = CountCells;

                index0List = new ArrayList(numInElem);
                index1List = new ArrayList(numInElem);
                valList = new ArrayList(numInElem);
                
                // Counting sort by column: fRowBegin first counts the cells in each column and is
                // then turned into each column's start in the output.
                fRowBegin = new int[sizedim1];

                for (i = 0; i < numInElem; ++i)
                {
                    // Placeholders, so that the scatter loop below can write the lists by index.
                    index0List.Add(null);
                    index1List.Add(null);
                    valList.Add(null);
                    ++fRowBegin[colIndx[i]];
                }

                // Exclusive prefix sum using a rolling variable: counts [2, 1, 3] become starts
                // [0, 2, 3].
                firstRow = fRowBegin[0];
                fRowBegin[0] = 0;

                for (i = 1; i < sizedim1; ++i)
                {
                    int tempInt = fRowBegin[i - 1] + firstRow;
                    firstRow = fRowBegin[i];
                    fRowBegin[i] = tempInt;
                }

                // Now sort
                for (i = 0; i < sizedim0; ++i)
                {
                    int idx, elem;

                    // Make sure something to put
                    if (rowBegin[i] < rowBegin[i + 1])
                    {
                        for (idx = rowBegin[i]; idx < rowBegin[i + 1]; ++idx)
                        {
                            // Rows are visited in order, so within each column the output rows
                            // ascend. The post-increment moves that column's next free slot
                            // forward.
                            elem = fRowBegin[colIndx[idx]]++;
                            index0List[elem] = i;
                            index1List[elem] = colIndx[idx];
                            valList[elem] = val[idx];
                        }
                    }
                }
            }
            else
            {
                numInElem = CountCells;

                // Row-major output: columns and values are copied as stored, and index0List
                // repeats row i once for each cell in that row.
                index1List = new ArrayList(colIndx); // Makes a copy
                valList = new ArrayList(val);

                index0List = new ArrayList(numInElem);
                for (i = 0; i < sizedim0; ++i)
                {
                    // Stops adding once every cell has its row, because trailing empty rows would
                    // add nothing anyway.
                    if (index0List.Count < numInElem)
                    {
                        // Make sure do not add too many due to else repeated empty rows
                        int idx = rowBegin[i];
                        int idx2 = i + 1;
                        if (idx < rowBegin[idx2])
                            for (; idx < rowBegin[idx2]; ++idx)
                                index0List.Add(i); // Yes, i is the count from 0 - these are indices, not counts
                    }
                }
            }
        }

        /// <summary>
        /// Also marked Obsolete with error true. A one-column array returns a list built from
        /// rowBegin, and any other shape returns one built from the stored column numbers.
        /// </summary>
        [Obsolete("ExportToList is going away, use ExportToLists instead", error: true)]
        public virtual void
        ExportToList(out IList index0List,
                     out IList valList)
        {
            if (sizedim1 == 1)
                index0List = new ArrayList(rowBegin);
            else
                index0List = new ArrayList(colIndx);

            valList = new ArrayList(val);
        }

        /// <summary>
        /// Returns the stored cells as three parallel lists. With SortOrder.SortedBy1 they are
        /// ordered by column and then by row. With any other value they keep the stored row-major
        /// order. Only stored cells appear, including any stored zeros.
        /// </summary>
        public virtual void
        ExportToLists(out List<int> index0List,
                     out List<int> index1List,
                     out List<Tfloat> valList,
                     SortOrder outputOrder)
        {                    
            int numInElem, i, firstRow;
            int[] fRowBegin;

            if (outputOrder == SortOrder.SortedBy1)
            {
                numInElem = CountCells;

                index0List = new List<int>(numInElem);
                index1List = new List<int>(numInElem);
                valList = new List<Tfloat>(numInElem);
                
                // Example: a 2 × 2 array storing (0,1), (1,0) and (1,1) counts [1, 2] per column,
                // which gives starts [0, 1], and the output order is (1,0), (0,1), (1,1).
                fRowBegin = new int[sizedim1];

                for (i = 0; i < numInElem; ++i)
                {
                    // The -1 and 0 placeholders are all overwritten, because the column starts
                    // cover exactly numInElem slots.
                    index0List.Add(-1);
                    index1List.Add(-1);
                    valList.Add(0);
                    ++fRowBegin[colIndx[i]];
                }

                firstRow = fRowBegin[0];
                fRowBegin[0] = 0;

                // Turns the counts into exclusive start positions, carrying the previous count in
                // firstRow.
                for (i = 1; i < sizedim1; ++i)
                {
                    int tempInt = fRowBegin[i - 1] + firstRow;
                    firstRow = fRowBegin[i];
                    fRowBegin[i] = tempInt;
                }

                // Now sort
                for (i = 0; i < sizedim0; ++i)
                {
                    int idx, elem;

                    // Make sure something to put
                    if (rowBegin[i] < rowBegin[i + 1])
                    {
                        for (idx = rowBegin[i]; idx < rowBegin[i + 1]; ++idx)
                        {
                            elem = fRowBegin[colIndx[idx]]++;
                            index0List[elem] = i;
                            index1List[elem] = colIndx[idx];
                            valList[elem] = val[idx];
                        }
                    }
                }
            }
            else
            {
                numInElem = CountCells;

                // The new List copies the stored columns, so the returned list does not share
                // storage with this array.
                index1List = new List<int>(colIndx); // Makes a copy
                valList = new List<Tfloat>(val);

                index0List = new List<int>(numInElem);
                // Expands the row starts into one row number per cell. Example: rowBegin [0, 2, 2,
                // 3] yields rows [0, 0, 2].
                for (i = 0; i < sizedim0; ++i)
                {
                    if (index0List.Count < numInElem)
                    {
                        // Make sure do not add too many due to else repeated empty rows
                        int idx = rowBegin[i];
                        int idx2 = i + 1;
                        if (idx < rowBegin[idx2])
                            for (; idx < rowBegin[idx2]; ++idx)
                                index0List.Add(i); // Yes, i is the count from 0 - these are indices, not counts
                    }
                }
            }
        }

        /// <summary>
        /// For vectors: a one-column array returns the row numbers derived from rowBegin, and a
        /// one-row array returns the stored column numbers. Values come back in stored order in
        /// both cases.
        /// </summary>
        public virtual void
        ExportToLists(out List<int> index0List,
                     out List<Tfloat> valList)
        {
            // For a single column, the returned index list holds the row of each stored cell.
            if (sizedim1 == 1)
                index0List = ArrayHelpers.OffsetsToIndices(rowBegin, sizedim0);
            else
                index0List = new List<int>(colIndx);

            valList = new List<Tfloat>(val);
        }
        #endregion // Input/Output

        /// <summary>
        /// Read a sparse matrix from a file of the given format
        /// and use it to fill this array
        /// </summary>
        /// <param name="fileName">The name of the matrix file</param>
        /// <param name="sff">The format of the file</param>
        /// <param name="zeroIndexing">Set to true if reading from a 0 based indexing matrix, such as
        ///                            from c++, or false if reading from a 1 based indexing matrix
        ///                            such as from matlab or a mtx file.
        /// </param>
        public virtual void ImportFromFile(string fileName, SparseFileFormat sff, bool zeroIndexing)
        {
            // Replaces the contents with a matrix read from a text file. MatrixMarket files are
            // checked and sized from their header, and MatrixMarketNoHeader starts at the size
            // line. Coordinate files have no size line and take the size from the largest indices.
            // All formats collect row, column and value lists, then share one sort, duplicate sum
            // and rowBegin build at the end.
            int p, q;

            try
            {
                // The reader owns the FileStream, so the file is closed when the reader is
                // disposed at the end of the using block.
                using (var sr = new System.IO.StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read)))
                {
                    bool pattern = false, symmetric = false, skewSymmetric = false;
                    int nRows = 0, nCols = 0, numEntries = 0;
                    Tfloat valToAdd = 1; // in case it is a pattern matrix, this will be used.
                    string textLine = null;
                    IndexBuffer rowIndices = null;
                    // Tokens may be separated by spaces or commas. RemoveEmptyEntries drops the
                    // empty tokens that repeated separators would produce.
                    char[] separators = new char[] { ' ', ',' };
                    string[] strings = null;

                    switch (sff)
                    {
                        case SparseFileFormat.MatrixMarket:
                            textLine = sr.ReadLine();
                            if (textLine == null)
                                throw (new FormatException("Error reading matrix data file"));

                            // The banner must read %%MatrixMarket matrix coordinate. Complex
                            // fields and hermitian symmetry are rejected, while real, integer and
                            // pattern fields pass. Every comparison after the first token ignores
                            // case.
                            strings = textLine.Split(separators, 6, StringSplitOptions.RemoveEmptyEntries);
                            if (!(strings[0] == "%%MatrixMarket" 
                                  && strings[1].ToLower() == "matrix"
                                  && strings[2].ToLower() == "coordinate" 
                                  && strings[3].ToLower() != "complex" 
                                  && strings[4].ToLower() != "hermitian"))
                            {
                                throw (new FormatException("Error reading matrix data file"));
                            }

                            // Pattern files carry no values, so every entry gets valToAdd, which
                            // stays 1.
                            pattern = pattern || (strings[3].ToLower() == "pattern");

                            if (strings[4].ToLower() == "symmetric")
                                symmetric = true;
                            else
                                skewSymmetric = skewSymmetric || (strings[4].ToLower() == "skew-symmetric");
                            // Falls through to the headerless case, which reads the size line for
                            // both formats.
                            goto case SparseFileFormat.MatrixMarketNoHeader;
                        case SparseFileFormat.MatrixMarketNoHeader:
                            // Lines that start with % are comments and are skipped. Running out of
                            // lines before the size line throws FormatException.
                            do
                            {
                                textLine = sr.ReadLine();
                                if (textLine == null)
                                    throw (new FormatException("Error reading matrix data file"));
                            }
                            while (textLine[0] == '%');
                            
                            strings = textLine.Split(separators, 4, StringSplitOptions.RemoveEmptyEntries);
                            // The size line gives rows, columns and the number of entry lines.
                            // None of them may be zero or negative.
                            nRows = Int32.Parse(strings[0]);
                            nCols = Int32.Parse(strings[1]);
                            numEntries = Int32.Parse(strings[2]);
                            
                            if (nRows <= 0 || nCols <= 0 || numEntries <= 0) 
                            {
                                throw (new InvalidDataException());
                            }

                            // Every entry takes at least one byte of the file
                            if (numEntries > sr.BaseStream.Length)
                            {
                                throw (new InvalidDataException());
                            }

                            // Symmetric and skew-symmetric files list one triangle, and each
                            // off-diagonal entry is stored twice, so the reserve is doubled.
                            // Existing buffers are reused when they are already large enough.
                            if (!symmetric && !skewSymmetric)
                            {
                                if (val == null || numEntries > val.Capacity)
                                {
                                    val = new UnmanagedDoubleList((ulong)numEntries);
                                    colIndx = new IndexBuffer((ulong)numEntries);
                                }
                            }
                            else
                            {
                                if (val == null || (2L * numEntries) > val.Capacity)
                                {
                                    val = new UnmanagedDoubleList((ulong)numEntries * 2UL);
                                    colIndx = new IndexBuffer((ulong)numEntries * 2UL);
                                }
                            }

                            val.Clear();
                            colIndx.Clear();

                            // rowBegin is reallocated only when the row count changes. The shape
                            // is then taken from the file.
                            if (nRows != sizedim0)
                                rowBegin = new int[nRows + 1];
                            sizedim0 = nRows;
                            sizedim1 = nCols;

                            // rowIndices collects the row of each cell alongside colIndx and val,
                            // until rowBegin is built after the switch.
                            if (!symmetric && !skewSymmetric)
                                rowIndices = new IndexBuffer((ulong)numEntries);
                            else
                                rowIndices = new IndexBuffer((ulong)numEntries * 2UL);

                            // The first entry line is read on its own. A line with two tokens
                            // marks the data as pattern, and the later lines rely on that flag
                            // when they are split.
                            textLine = sr.ReadLine();
                            if (textLine != null)
                            {
                                strings = textLine.Split(separators, 4, StringSplitOptions.RemoveEmptyEntries);

                                if (strings.Length == 2)
                                    pattern = true;
                                else
                                    valToAdd = Tfloat.Parse(strings[2]);

                                p = Int32.Parse(strings[0]);
                                q = Int32.Parse(strings[1]);
                                if (zeroIndexing)
                                {
                                    // Zero-based indices must lie in 0..nRows-1 and 0..nCols-1,
                                    // otherwise ArgumentOutOfRangeException is thrown.
                                    if (p >= 0 && q >= 0 && p < nRows && q < nCols)
                                    {
                                        // Symmetric entries are mirrored to (q, p) with the same
                                        // value, and skew-symmetric ones with the negated value. A
                                        // diagonal entry is stored only once.
                                        if (symmetric)
                                        {
                                            rowIndices.Add(p);
                                            colIndx.Add(q);
                                            val.Add(valToAdd);
                                            if (p != q)
                                            {
                                                rowIndices.Add(q);
                                                colIndx.Add(p);
                                                val.Add(valToAdd);
                                            }
                                        }
                                        else if (skewSymmetric)
                                        {
                                            rowIndices.Add(p);
                                            colIndx.Add(q);
                                            val.Add(valToAdd);
                                            if (p != q)
                                            {
                                                rowIndices.Add(q);
                                                colIndx.Add(p);
                                                val.Add(-valToAdd);
                                            }
                                        }
                                        else
                                        {
                                            rowIndices.Add(p);
                                            colIndx.Add(q);
                                            val.Add(valToAdd);
                                        }
                                    }
                                    else
                                        throw (new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex));
                                }
                                else
                                {
                                    if (p > 0 && q > 0 && p <= nRows && q <= nCols)
                                    {
                                        if (symmetric)
                                        {
                                            int ps = p - 1, qs = q - 1;
                                            rowIndices.Add(ps);
                                            colIndx.Add(qs);
                                            val.Add(valToAdd);
                                            if (p != q)
                                            {
                                                rowIndices.Add(qs);
                                                colIndx.Add(ps);
                                                val.Add(valToAdd);
                                            }
                                        }
                                        else if (skewSymmetric)
                                        {
                                            int ps = p - 1, qs = q - 1;
                                            rowIndices.Add(ps);
                                            colIndx.Add(qs);
                                            val.Add(valToAdd);
                                            if (p != q)
                                            {
                                                rowIndices.Add(qs);
                                                colIndx.Add(ps);
                                                val.Add(-valToAdd);
                                            }
                                        }
                                        else
                                        {
                                            rowIndices.Add(p - 1);
                                            colIndx.Add(q - 1);
                                            val.Add(valToAdd);
                                        }
                                    }
                                    else
                                        throw (new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex));
                                }
                            }

                            // Starts at 1 because the first entry was read above. A missing line
                            // before numEntries lines have been read throws InvalidDataException.
                            // Lines after the declared count are not read.
                            for (int iElem = 1; iElem < numEntries; iElem++)
                            {
                                textLine = sr.ReadLine();
                                if (textLine == null)
                                    throw new InvalidDataException();

                                if (pattern)
                                {
                                    // Pattern lines are split into at most three tokens and keep
                                    // the constant valToAdd.
                                    strings = textLine.Split(separators, 3, StringSplitOptions.RemoveEmptyEntries);
                                }
                                else
                                {
                                    strings = textLine.Split(separators, 4, StringSplitOptions.RemoveEmptyEntries);
                                    valToAdd = Tfloat.Parse(strings[2]);
                                }

                                p = Int32.Parse(strings[0]);
                                q = Int32.Parse(strings[1]);
                                if (zeroIndexing)
                                {
                                    if (p >= 0 && q >= 0 && p < nRows && q < nCols)
                                    {
                                        if (symmetric)
                                        {
                                            rowIndices.Add(p);
                                            colIndx.Add(q);
                                            val.Add(valToAdd);
                                            if (p != q)
                                            {
                                                rowIndices.Add(q);
                                                colIndx.Add(p);
                                                val.Add(valToAdd);
                                            }
                                        }
                                        else if (skewSymmetric)
                                        {
                                            rowIndices.Add(p);
                                            colIndx.Add(q);
                                            val.Add(valToAdd);
                                            if (p != q)
                                            {
                                                rowIndices.Add(q);
                                                colIndx.Add(p);
                                                val.Add(-valToAdd);
                                            }
                                        }
                                        else
                                        {
                                            rowIndices.Add(p);
                                            colIndx.Add(q);
                                            val.Add(valToAdd);
                                        }
                                    }
                                    else
                                        throw (new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex));
                                }
                                else
                                {
                                    if (p > 0 && q > 0 && p <= nRows && q <= nCols)
                                    {
                                        if (symmetric)
                                        {
                                            int identicalP = p - 1, identicalQ = q - 1;

                                            rowIndices.Add(identicalP);
                                            colIndx.Add(identicalQ);
                                            val.Add(valToAdd);
                                            if (p != q)
                                            {
                                                rowIndices.Add(identicalQ);
                                                colIndx.Add(identicalP);
                                                val.Add(valToAdd);
                                            }
                                        }
                                        else if (skewSymmetric)
                                        {
                                            int identicalP = p - 1, identicalQ = q - 1;

                                            rowIndices.Add(identicalP);
                                            colIndx.Add(identicalQ);
                                            val.Add(valToAdd);
                                            if (p != q)
                                            {
                                                rowIndices.Add(identicalQ);
                                                colIndx.Add(identicalP);
                                                val.Add(-valToAdd);
                                            }
                                        }
                                        else
                                        {
                                            rowIndices.Add(p - 1);
                                            colIndx.Add(q - 1);
                                            val.Add(valToAdd);
                                        }
                                    }
                                    else
                                        throw (new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex));
                                }
                            }
                            break;
                        case SparseFileFormat.Coordinate:
                            // One entry per line; the size is taken from the largest indices found
                            int lineCount = 0;
                            // Reads the whole file once just to count lines for sizing.
                            // DiscardBufferedData is needed before Seek because the reader has
                            // buffered text ahead of the stream position, and without it the
                            // second pass would start from that old buffer.
                            while (sr.ReadLine() != null)
                                lineCount++;
                            sr.DiscardBufferedData();
                            sr.BaseStream.Seek(0L, SeekOrigin.Begin);

                            // The capacity is one cell per line, so every line fits without
                            // growing the buffers.
                            if (val == null || lineCount > val.Capacity)
                            {
                                colIndx = new IndexBuffer((ulong)lineCount);
                                val = new UnmanagedDoubleList((ulong)lineCount);
                            }
                            val.Clear();
                            colIndx.Clear();
                            rowIndices = new IndexBuffer((ulong)lineCount);

                            textLine = sr.ReadLine();
                            if (textLine != null)
                            {
                                strings = textLine.Split(separators, 4, StringSplitOptions.RemoveEmptyEntries);
                                if (strings.Length == 2)
                                    pattern = true;
                                else
                                    valToAdd = Tfloat.Parse(strings[2]);

                                p = Int32.Parse(strings[0]);
                                q = Int32.Parse(strings[1]);
                                if (zeroIndexing)
                                {
                                    // Only the lower bound is checked, because the size grows to
                                    // fit the indices.
                                    if (p < 0 || q < 0)
                                        throw (new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex));
                                    rowIndices.Add(p);
                                    colIndx.Add(q);
                                    nRows = p + 1;
                                    nCols = q + 1;
                                }
                                else
                                {
                                    if (p <= 0 || q <= 0)
                                        throw (new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex));
                                    rowIndices.Add(p - 1);
                                    colIndx.Add(q - 1);
                                    nRows = p;
                                    nCols = q;
                                }
                                val.Add(valToAdd);
                            }

                            while ((textLine = sr.ReadLine()) != null)
                            {
                                if (pattern)
                                {
                                    strings = textLine.Split(separators, 3, StringSplitOptions.RemoveEmptyEntries);
                                }
                                else
                                {
                                    strings = textLine.Split(separators, 4, StringSplitOptions.RemoveEmptyEntries);
                                    valToAdd = Tfloat.Parse(strings[2]);
                                }

                                p = Int32.Parse(strings[0]);
                                q = Int32.Parse(strings[1]);
                                if (zeroIndexing)
                                {
                                    if (p < 0 || q < 0)
                                        throw (new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex));
                                    rowIndices.Add(p);
                                    colIndx.Add(q);
                                    nRows = Math.Max(nRows, p + 1);
                                    nCols = Math.Max(nCols, q + 1);
                                }
                                else
                                {
                                    if (p <= 0 || q <= 0)
                                        throw (new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex));
                                    rowIndices.Add(p - 1);
                                    colIndx.Add(q - 1);
                                    nRows = Math.Max(nRows, p);
                                    nCols = Math.Max(nCols, q);
                                }
                                val.Add(valToAdd);
                            }

                            // rowBegin is reallocated for the row count found only when that count
                            // differs. The column count is simply taken.
                            if (nRows != sizedim0)
                            {
                                sizedim0 = nRows;
                                rowBegin = new int[nRows + 1];
                            }
                            sizedim1 = nCols;
                            break;
                        // Harwell-Boeing throws NotImplementedException. An unrecognised format
                        // returns without changing the array.
                        case SparseFileFormat.Harwell_Boeing:
                            throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
                        default:
                            return;
                    }

                    int curRow = 0;
                    int rowStart = 0;
                    int countCells = val.Count;
                    // Shared finish for all formats: every cell is sorted by row, with columns and
                    // values carried along, and each row's run is then sorted by column.
                    global::ArrayHelpers.SortByKeys(rowIndices, colIndx, val, 0, countCells - 1);

                    /* Sort each row on column number */
                    for (int iElem = 0; iElem < countCells; ++iElem)
                    {
                        // A rise in the row number ends the previous run. Runs of at least two
                        // cells are sorted by column, and the last run is handled after the loop.
                        if (rowIndices[iElem] > curRow)
                        {
                            if (iElem > rowStart + 1)
                                global::ArrayHelpers.SortByKeys(colIndx, val, rowStart, iElem - 1);
                            rowStart = iElem;
                            curRow = rowIndices[iElem];
                        }
                    }

                    if (countCells > rowStart + 1)
                        global::ArrayHelpers.SortByKeys(colIndx, val, rowStart, countCells - 1);

                    // Duplicate coordinates from the file are summed, and the cell count is read
                    // again afterwards.
                    ArrayHelpers.SumDuplicates(rowIndices, colIndx, val);
                    countCells = CountCells;

                    /* Set up rowBegin */
                    int maxDim0 = 0;
                    // Fills rowBegin from the sorted rows. When row 3 follows row 0 at cell i,
                    // rowBegin[1], rowBegin[2] and rowBegin[3] all get i, which leaves rows 1 and
                    // 2 empty.
                    for (int i = 0; i < countCells; ++i)
                    {
                        if (rowIndices[i] > maxDim0)
                        {
                            int iRow = maxDim0 + 1;
                            while (iRow <= rowIndices[i]) // Repeats of zeros work too
                                rowBegin[iRow++] = i;

                            maxDim0 = rowIndices[i];
                        }
                    }

                    // Rows after the last stored one, up to the final slot, start at the cell
                    // count.
                    int lastRow = maxDim0 + 1;
                    while (lastRow <= sizedim0)
                        rowBegin[lastRow++] = countCells;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Appends a string representation of a row in this matrix
        /// </summary>
        /// <param name="sb">string builder to add to</param>
        /// <param name="row">row to add, zero based</param>
        private void BuildRowString(StringBuilder sb, int row)
        {
            // Prints the first maxOutputLength columns, then a ...n cols... marker when the row is
            // longer than twice that, then the last maxOutputLength columns. With a limit of 3, a
            // 10-column row shows columns 0 to 2, then ...4 cols..., then columns 7 to 9. A
            // 5-column row shows 0 to 2 and then 3 to 4, with no marker.
            int cols, dispCount;
            int maxOutputLength = ArrayInternalSettings.GetMaxOutputLength();

            // With truncation turned off, the limit becomes the column count, so the head loop
            // prints every column and the tail loop starts at sizedim1 and prints nothing.
            if (!ArrayInternalSettings.GetTruncateMatrixOutput())
                maxOutputLength = sizedim1;

            if (row != 0)
                sb.Append(" ");

            cols = 0;
            // First a few cols starting at the front of the row.
            while (cols < Math.Min(maxOutputLength, sizedim1))
            {
                // Get returns 0 for cells that are not stored, so the text shows the dense view.
                string val = DoubleOps.FormatVal(Get(row, cols));
                sb.Append(val + " ");
                cols++;
            }
            
            dispCount = maxOutputLength * 2;
            if (sizedim1 > dispCount)
            {
                sb.Append(String.Format(" ...{0} cols... ", sizedim1 - dispCount));
            }
            
            // Then the last few cols
            cols = Math.Max(maxOutputLength, sizedim1 - maxOutputLength);
            while (cols < sizedim1)
            {
                string val = DoubleOps.FormatVal(Get(row, cols));
                sb.Append(val + " ");
                cols++;
            }

            // The trailing space is removed first. Every row except the last then ends with ;\n,
            // and rows after the first begin with a space so they line up after the opening
            // bracket.
            if (row != sizedim0 - 1)
            {
                sb.Remove(sb.Length - 1, 1);
                sb.Append(";\n");
            }
            else
                sb.Remove(sb.Length - 1, 1);
        }

        /// <summary>
        /// Writes the matrix in brackets, one row at a time through BuildRowString, with the same
        /// head, marker and tail scheme applied to rows. With a limit of 3 on 8 rows, the output is
        /// rows 0 to 2, then ...2 rows..., then rows 5 to 7.
        /// </summary>
        public override string ToString()
        {
            int rows, dispCount;
            int maxOutputLength = ArrayInternalSettings.GetMaxOutputLength();

            if (!ArrayInternalSettings.GetTruncateMatrixOutput())
                maxOutputLength = sizedim0;

            var sb = new StringBuilder();

            sb.Append("[");

            rows = 0;

            // First few rows starting from the beginning.
            while (rows < Math.Min(maxOutputLength, sizedim0))
            {
                BuildRowString(sb, rows);
                rows++;
            }

            dispCount = 2 * maxOutputLength;
            if (sizedim0 > dispCount)
            {
                sb.Append(string.Format(" ...{0} rows...\n", sizedim0 - dispCount));
            }

            // Then the last few rows
            rows = Math.Max(maxOutputLength, sizedim0 - maxOutputLength);
            while (rows < sizedim0)
            {
                BuildRowString(sb, rows);
                rows++;
            }

            sb.Append("];");
            return sb.ToString();
        }
    #endregion // Methods

        #region Automatic indexing
        /// <summary>
        /// Finds the position of (i, j) in colIndx and val by binary search over row i's run. When
        /// the cell is not stored, the result is negative, and its bitwise complement is where the
        /// column would be inserted, as Set relies on. No bounds are checked.
        /// </summary>
        internal int FindIndex(int i, int j)
        {
            int beginIdx, ret;

            var rb = rowBegin;
            beginIdx = rb[i];
            ret = colIndx.BinarySearch(beginIdx, rb[i + 1] - beginIdx, j, null);

            return ret;
        }

        internal double Get(int idx)
        {
            // Vector read: a one-row array reads column idx, and any other shape reads row idx of
            // column 0.
            return sizedim0 == 1 ? Get(0, idx) : Get(idx, 0);
        }

        /// <summary>
        /// Unchecked read used by the checked accessors. A stored cell returns its value, and a
        /// cell that is not stored returns 0.
        /// </summary>
        internal double Get(int i, int j)
        {
            int beginIdx, iElem;

            var rb = rowBegin;
            beginIdx = rb[i];
            iElem = colIndx.BinarySearch(beginIdx, rb[i + 1] - beginIdx, j, null);

            if (iElem >= 0)
                return val[iElem];
            else
                return 0;
        }

        internal void Set(int idx, double val)
        {
            // Vector write, using the same choice of row or column as the vector Get.
            if (sizedim0 == 1)
                Set(0, idx, val);
            else
                Set(idx, 0, val);
        }

        /// <summary>
        /// Unchecked write. A stored cell is overwritten even with 0, and that zero stays stored
        /// until RemoveZeros runs. A cell that is not stored is inserted only for a non-zero value,
        /// at the complemented search result so the row stays sorted, and every rowBegin entry
        /// after row i moves up by one.
        /// </summary>
        internal void Set(int i, int j, double value)
        {
            int iElem, iPos, iPosStart, prev_iElem;

            var rb = rowBegin;
            iPosStart = rb[i];
            iElem = rb[i + 1];
            prev_iElem = colIndx.BinarySearch(iPosStart, iElem - iPosStart, j, null);

            if (prev_iElem >= 0)
                val[prev_iElem] = value;
            else if (value != 0)
            {
                // Example: in a 3-row matrix, row 1 stores columns [2, 7] starting at position 5.
                // Set(1, 4, x) gets the complement of 6 from the search, inserts at 6, and
                // rowBegin[2] and rowBegin[3] each grow by 1.
                iPos = ~prev_iElem;
                val.Insert(iPos, value);
                // Insert space for new column
                colIndx.Insert(iPos, j);

                // Record insert in storage format
                for (iPosStart = i + 1; iPosStart <= sizedim0; ++iPosStart)
                    ++rb[iPosStart];
            }
        }

        /// <summary>
        /// Row-major cell number: with 4 columns, (2, 3) maps to 11. It is the key of accumVals, so
        /// the sorted dictionary keeps its cells in row-major order.
        /// </summary>
        private int GetLocationHash(int i, int j)
        {
            return sizedim1 * i + j;
        }

        /// <summary>
        /// Inverse of GetLocationHash: 11 with 4 columns gives i = 2 and j = 3.
        /// </summary>
        private unsafe void DecodeLocationHash(int hash, int* i, int* j)
        {
            *i = hash / sizedim1;
            *j = hash % sizedim1;
        }

        /// <summary>
        /// The view covers numElems cells starting at rowBegin[rowidx] and has sizedim1 columns. A
        /// row with no stored cells gives a view with zero cells.
        /// </summary>
        public virtual unsafe ISparseArray<Tfloat> GetRowSparse(int rowidx)
        {
            // Rows are stored contiguously, so the row is returned as a view on the same memory.
            CheckRowIndex(rowidx);

            int iColumn, numElems;
            var rb = rowBegin;
            iColumn = rb[rowidx];
            numElems = rb[rowidx + 1] - iColumn;
            var tempValArray = new UnmanagedDoubleList(iColumn, val.memoryPointer, numElems);
            var tempColIndx = new IndexBuffer(iColumn, colIndx.pMem, numElems);
            
            return new CsrDoubleGaussElimination(sizedim1, tempColIndx, tempValArray, true);
        }

        /// <summary>
        /// Builds a sizedim0 × 1 array by binary-searching column colidx in each row. Matches are
        /// appended in row order, so SortedInsertor's row-major order holds.
        /// </summary>
        public virtual ISparseArray<Tfloat> GetColSparse(int colidx)
        {
            CheckColIndex(colidx);

            int row, numElems, idxElem;

            var tempSparseArr = new CsrDoubleGaussElimination(sizedim0, 1);
            SortedInsertor sortIns = new SortedInsertor(tempSparseArr);

            try
            {
                // Look in each row for the element
                for (row = 0; row < sizedim0; row++)
                {
                    // Binary search on the row to find element
                    var rb = rowBegin;
                    idxElem = rb[row];
                    numElems = rb[row + 1] - idxElem;
                    // Empty rows need no search. An empty row whose start equals the cell count
                    // means every later row is empty too, so the loop stops there.
                    if(numElems > 0)
                    {
                        int ret = colIndx.BinarySearch(idxElem, numElems, colidx, null);
                        if (ret >= 0)
                            sortIns.Insert(row, 0, val[ret]);
                    }
                    else
                    {
                        // Optimization to skip other rows if at the end
                        if (rowBegin[row] == CountCells)
                            break; // SortedInsertor.Dispose will flesh out the position
                    }
                }
            }
            catch
            {
                sortIns.Dispose();
                throw;
            }
            sortIns.Dispose();

            return tempSparseArr;
        }

        /// <summary>
        /// Copies the requested rows into a new array, one result row per request, in the given
        /// order; the same row may be requested more than once. The number of requests must be
        /// between 1 and sizedim0, otherwise ArgumentException is thrown. Each row index is checked
        /// when it is reached.
        /// </summary>
        public virtual unsafe ISparseArray<Tfloat> 
        GetRowsSparse(IList<int> rowsToGet)
        {
            if(rowsToGet.Count <= sizedim0 && rowsToGet.Count != 0)
            {
                var sparseArr = new CsrDoubleGaussElimination(rowsToGet.Count, sizedim1);
                sparseArr.rowBegin[0] = 0;

                for(int i = 0 ; i < rowsToGet.Count; ++i)
                {
                    int srcIdx, numElems;

                    var r = rowsToGet[i];
                    CheckRowIndex(r);
                    var rb = rowBegin;

                    srcIdx = rb[r];
                    numElems = rb[r + 1] - srcIdx;
                    // Temporary views over row r's cells are appended to the result with AddRange.
                    // The result's next row start is then its new cell count.
                    var newColIdxVec = new IndexBuffer(srcIdx, colIndx.pMem, numElems);
                    sparseArr.colIndx.AddRange(newColIdxVec.pMem, newColIdxVec.Count);

                    var newValVec = new UnmanagedDoubleList(srcIdx, val.memoryPointer, numElems);
                    sparseArr.val.AddRange(newValVec.memoryPointer, newValVec.Count);

                    sparseArr.rowBegin[i + 1] = sparseArr.CountCells;
                }

                return sparseArr;
            }
            throw new ArgumentException(ArrayExceptStrings.invalidSize);
        }

        /// <summary>
        /// The result has sizedim0 rows and one column per requested index. Cell (row, k) holds
        /// this array's value at (row, colsToGet[k]) when that cell is stored. Every row is
        /// searched once for every requested column, so the cost grows with rows × requested
        /// columns × the log of the row length.
        /// </summary>
        public virtual ISparseArray<Tfloat> 
        GetColsSparse(IList<int> colsToGet)
        {
            int row, numElems, idxElem;

            if (colsToGet.Count <= sizedim1 && colsToGet.Count != 0)
            {
                int ret;
                var tempSparseArr = new CsrDoubleGaussElimination(sizedim0, colsToGet.Count);
                SortedInsertor sortIns = new SortedInsertor(tempSparseArr);

                try
                {
                    // First for each row
                    for (row = 0; row < sizedim0; row++)
                    {
                        // Look in each row for the element
                        // Binary search on the row to find element
                        for(int i = 0; i < colsToGet.Count ; ++i)
                        {
                            var c = colsToGet[i];
                            // Column indices are checked inside the loops, so an invalid one
                            // throws the first time it is reached.
                            CheckColIndex(c);

                            var rb = rowBegin;
                            idxElem = rb[row];
                            numElems = rb[row + 1] - idxElem;
                            if(numElems > 0)
                            {
                                ret = colIndx.BinarySearch(idxElem, numElems, c, null);
                                if (ret >= 0)
                                    sortIns.Insert(row, i, val[ret]);
                            }
                            else
                            {
                                // Optimization to skip other rows if at the end
                                if (rowBegin[row] == CountCells)
                                    break;
                            }
                        }
                    } // For each row
                }
                catch
                {
                    sortIns.Dispose();
                    throw;
                }
                sortIns.Dispose();
                return tempSparseArr;
            }
            throw new ArgumentException(ArrayExceptStrings.invalidSize);
        }

        /// <summary>
        /// Reads the cellIndex-th stored value in storage order, not a matrix position. An index
        /// outside 0..count-1 returns 0 instead of throwing.
        /// </summary>
        public virtual double GetCellValue(int cellIndex)
        {
            int capacity = val.Count;
            if (cellIndex >= 0 && cellIndex < capacity)
                return val[cellIndex];
            else
                return 0;
        }

        /// <summary>
        /// Checked form of FindIndex. The result is non-negative for a stored cell and negative,
        /// the complement of the insert position, otherwise.
        /// </summary>
        public virtual int GetCellIndex(int i, int j)
        {
            int beginIdx;

            CheckRowIndex(i);
            CheckColIndex(j);

            var rb = rowBegin;
            beginIdx = rb[i];

            return colIndx.BinarySearch(beginIdx, rb[i + 1] - beginIdx, j, null);
        }

        /// <summary>
        /// Number of stored cells in the row, stored zeros included, taken as the difference of two
        /// row starts.
        /// </summary>
        public virtual int RowLength(int row)
        {
            CheckRowIndex(row);
            var rb = rowBegin;
            return rb[row + 1] - rb[row];
        }

        /// <summary>
        /// There is no per-column index, so every stored cell is scanned, and the cost is linear in
        /// the cell count.
        /// </summary>
        public virtual int ColumnLength(int col)
        {
            int iCell, ret = 0;

            CheckColIndex(col);

            for (iCell = 0; iCell < colIndx.Count; ++iCell)
            {
                if (colIndx[iCell] == col)
                    ++ret;
            }
            return ret;
        }

        /// <summary>
        /// Exchanges two rows' runs in place. The first min(n1, n2) cells are swapped pair by pair.
        /// The longer row's surplus is then cut out and reinserted at its new place, and rowBegin
        /// for rows row1 + 1 through row2 shifts by the size difference. The column order inside
        /// each row is kept.
        /// </summary>
        public virtual void SwapRows(int row1, int row2)
        {
            int numToShift1, numToShift2;
            int ebegin1;
            int ebegin2;
            int[] fRowBegin;

            CheckRowIndex(row1);
            CheckRowIndex(row2);

            if (row1 != row2)
            {
                // Putting the pair in order makes row1 the earlier run, which the offset
                // arithmetic below depends on.
                if (row1 > row2)
                {
                    int temp = row1;
                    row1 = row2;
                    row2 = temp;
                }

                fRowBegin = rowBegin;
                ebegin1 = fRowBegin[row1];
                ebegin2 = fRowBegin[row2];
                numToShift1 = fRowBegin[row1 + 1] - ebegin1;
                numToShift2 = fRowBegin[row2 + 1] - ebegin2;

                // Swap min of them
                var min = Math.Min(numToShift1, numToShift2);
                if (min > 0)
                {
                    // After this loop, ebegin1 and ebegin2 point just past the swapped pairs,
                    // which is where the longer row's surplus begins.
                    for (int i = min; i != 0; i--)
                    {
                        Tfloat tempVal = val[ebegin1];
                        val[ebegin1] = val[ebegin2];
                        val[ebegin2] = tempVal;
                        var tempColIdx = colIndx[ebegin1];
                        colIndx[ebegin1] = colIndx[ebegin2];
                        colIndx[ebegin2] = tempColIdx;
                        ebegin1++;
                        ebegin2++;
                    }
                }

                // Shift unbalanced rows to their proper place
                var diff = Math.Abs(numToShift2 - numToShift1);
                if (diff > 0)
                {
                    var tempNewVals = new Tfloat[diff];
                    var tempColIdxs = new int[diff];
                    // row1's surplus is moved to the end of row2's block. Removing it first moves
                    // row2's block down by diff, so it goes in at ebegin2 - diff.
                    if (numToShift1 > numToShift2)
                    {
                        // Example: rows 0 and 2 with rowBegin [0, 3, 5, 6], where row 0 has 3
                        // cells and row 2 has 1. One pair is swapped, and cells 1 and 2 are
                        // removed and reinserted at 6 - 2 = 4. rowBegin[1] and rowBegin[2] then
                        // drop by 2, giving [0, 1, 3, 6].
                        long index = ebegin1;

                        val.CopyTo(index, tempNewVals, 0, diff);
                        colIndx.CopyTo(index, tempColIdxs, 0, diff);
                        
                        // Take this block out and put it in at the other location
                        val.RemoveRange(ebegin1, diff);
                        colIndx.RemoveRange(ebegin1, diff);

                        // Now reinsert it
                        val.InsertRange(ebegin2 - diff, tempNewVals);
                        colIndx.InsertRange(ebegin2 - diff, tempColIdxs);

                        diff = -diff; // We are actually moving those items down now.
                    }
                    else if (numToShift2 > numToShift1)
                    {
                        // Here row2's surplus, which starts at ebegin2 after the pair swaps, moves
                        // to the end of row1's block at ebegin1. The rows in between move up by
                        // diff.
                        long index = ebegin2;
                        val.CopyTo(index, tempNewVals, 0, diff);
                        colIndx.CopyTo(index, tempColIdxs, 0, diff);

                        // Put in those numbers
                        val.RemoveRange(ebegin2, diff);
                        colIndx.RemoveRange(ebegin2, diff);

                        // insert it
                        val.InsertRange(ebegin1, tempNewVals);
                        colIndx.InsertRange(ebegin1, tempColIdxs);
                    }

                    // update rowbegins if we actually changed position
                    for (int i = row1 + 1; i <= row2; ++i)
                        fRowBegin[i] += diff;

                } // if (diff!=0)
            }
        }

        /// <summary>
        /// Compacts the storage in one pass. Each non-zero cell moves down by the number of zeros
        /// seen before it, and each row start drops by the zeros found in earlier rows. The tail of
        /// length zeroCount is then removed. Example: rowBegin [0, 2, 4] with values [1, 0, 0, 3]
        /// becomes values [1, 3] and rowBegin [0, 1, 2].
        /// </summary>
        public virtual void RemoveZeros()
        {
            int zeroCount = 0;
            int prevBegin;
            int count;
            int idxSrc, idxDst;
            
            count = CountCells;
            var rb = rowBegin;

            for (int row = 0; row < sizedim0; row++)
            {
                prevBegin  = rb[row];
                // rb[row] is rewritten before the inner loop reads rowBegin[row + 1]. That entry
                // still holds the original end, because row + 1 is only updated on the next pass.
                rb[row] = prevBegin - zeroCount;
                for (; prevBegin < rowBegin[row + 1]; ++prevBegin)
                {
                    if (val[prevBegin] != 0)
                    {
                        if (zeroCount > 0)
                        {
                            idxDst = prevBegin - zeroCount;
                            val[idxDst] = val[prevBegin];
                            colIndx[idxDst] = colIndx[prevBegin];
                        }
                    }
                    else
                    {
                        zeroCount++;
                    }
                }
            }

            // Set last row idx properly
            idxSrc = sizedim0;
            rb[idxSrc] = rb[idxSrc] - zeroCount;

            idxDst = count - zeroCount; // Last kept element
            val.RemoveRange(idxDst, zeroCount);
            colIndx.RemoveRange(idxDst, zeroCount);
        }

        /// <summary>
        /// Staged values are not added together: a later call for the same cell replaces the
        /// earlier value, so the last one given is what CommitValues writes. The indices are
        /// checked on every call, before the key is computed.
        /// </summary>
        public virtual void AccumulateValue(int i, int j, Tfloat val)
        {
            // Values are collected in a dictionary sorted by position and only
            // written into the array by CommitValues.

            if (accumVals == null)
                accumVals = new SortedDictionary<int, Tfloat>();

            CheckRowIndex(i);
            CheckColIndex(j);

            int hash = GetLocationHash(i, j);

            if (accumVals.ContainsKey(hash))
                accumVals[hash] = val;
            else
                accumVals.Add(hash, val);
        }

        public virtual void AccumulateValue(int idx, Tfloat val)
        {
            // Vector form, using the same choice of row or column as the vector Get.
            if (sizedim0 == 1)
                AccumulateValue(0, idx, val);
            else
                AccumulateValue(idx, 0, val);
        }

        /// <summary>
        /// Merges the staged values with the current contents and rebuilds the storage from
        /// scratch. Existing cells are added to accumVals only where no staged value exists, so
        /// staged values win. The dictionary's ascending keys are in row-major order, so
        /// SortedInsertor can append them directly. Staged zeros are inserted as stored cells.
        /// Nothing happens when no value was staged.
        /// </summary>
        public virtual void CommitValues()
        {
            if (accumVals != null)
            {
                int curRow, hash, i, j;

                curRow = 1;
                // Add the existing entries that were not overwritten
                for (i = 0; i < CountCells; ++i)
                {
                    j = colIndx[i];
                    // curRow runs one ahead of the row that holds cell i: it advances until i <
                    // rowBegin[curRow], skipping empty rows. Example: with rowBegin [0, 0, 2],
                    // cell 0 ends with curRow 2, which means row 1.
                    if (i >= rowBegin[curRow])
                    {
                        for (int tempInt = sizedim0; curRow <= tempInt; ++curRow)
                            if (i < rowBegin[curRow])
                                break;
                    }

                    hash = sizedim1 * (curRow - 1) + j;
                    if (!accumVals.ContainsKey(hash))
                        accumVals.Add(hash, val[i]);
                }

                // Then rebuild the whole array
                colIndx.Clear();
                val.Clear();
                System.Array.Clear(rowBegin, 0, sizedim0 + 1);
                // The capacity is set to the merged count rounded up to a multiple of 131072
                // before the cells are reinserted.
                colIndx.Capacity = accumVals.Count + 131071 & -131072;
                val.Capacity     = accumVals.Count + 131071 & -131072;

                SortedInsertor si = new SortedInsertor(this);
                try
                {
                    foreach (var iHash in accumVals.Keys)
                    {
                        unsafe
                        {
                            DecodeLocationHash(iHash, &i, &j);
                        }
                        si.Insert(i, j, accumVals[iHash]);
                    }

                    // accumVals is cleared only after every cell has been inserted. If an insert
                    // throws, the staged values are still there.
                    accumVals = null;
                }
                catch
                {
                    si.Dispose();
                    throw;
                }
                si.Dispose();
            }
        }

        /// <summary>
        /// Reads each listed cell with bounds checks and returns the values, in enumeration order,
        /// as a new CsrDoubleGaussElimination built from the list.
        /// </summary>
        public virtual IArray<Tfloat> GetEntries(IEnumerable<IArrayEntry> entries)
        {
            var ret = new List<Tfloat>();
            foreach (var t in entries)
            {
                int row = t.Row;
                int col = t.Col;
                CheckRowIndex(row);
                CheckColIndex(col);
                ret.Add(Get(t.Row, t.Col));
            }
            return new CsrDoubleGaussElimination(ret);
        }

        /// <summary>
        /// Writes one value to every listed cell through Set. Writing 0 to a cell that is not
        /// stored adds nothing, while writing 0 to a stored cell keeps it stored. An invalid entry
        /// throws after the earlier entries have already been written.
        /// </summary>
        public virtual void SetEntries(Tfloat value, IEnumerable<IArrayEntry> entries)
        {
            foreach (var t in entries)
            {
                int row = t.Row;
                int col = t.Col;
                CheckRowIndex(row);
                CheckColIndex(col);
                this.Set(t.Row, t.Col, value);
            }
        }
        #endregion // Automatic indexing

        #region Enumeration

        public virtual IEnumerable<IArray<Tfloat>> Rows
        {
            // Each row is produced when it is reached, as a 1 × sizedim1 deep slice.
            get { return new RowEnumerator(this); }
        }

        public virtual IEnumerable<IArray<Tfloat>> Cols
        {
            // Each column is produced when it is reached, as a sizedim0 × 1 deep slice.
            get { return new ColEnumerator(this); }
        }

        public virtual IEnumerable<IArray<Tfloat>> AlongDim(int dim)
        {
            throw new NotImplementedException();
        }

        public virtual IEnumerable<ArrayEntry<Tfloat>> Elements
        {
            // Yields stored cells only, in storage order, each with its row, column and value.
            get { return new SparseArrayElementEnumerator(this); }
        }

        public virtual IEnumerable<ArrayEntry<Tfloat>> ColumnElements(int colidx)
        {
            // The index is checked here, when the sequence is requested, not later during
            // enumeration.
            CheckColIndex(colidx);
            return new SparseArrayColumnEnumerator(colidx, this);
        }

        public virtual IEnumerable<ArrayEntry<Tfloat>> RowElements(int rowidx)
        {
            // The row index is checked here, before the enumerator reads rowBegin for that row.
            CheckRowIndex(rowidx);
            return new SparseArrayRowEnumerator(rowidx, this);
        }

        /// <summary>
        /// Dense walk: yields all size0 × size1 cells in row-major order, with 0 for cells that are
        /// not stored.
        /// </summary>
        public virtual IEnumerator<Tfloat> GetEnumerator()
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

        #endregion // Enumeration

        #region Interface Implementations

        #region ICollection / IList

        /// <summary>
        /// Among the collection members below, only SyncRoot, IsSynchronized, Count, IsReadOnly and
        /// IsFixedSize return values. Every other member throws NotImplementedException.
        /// </summary>
        public virtual object SyncRoot
        {
            get { return this; }
        }

        public virtual bool IsSynchronized
        {
            get { return false; }
        }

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

        bool IList.Contains(object val)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        object IList.this[int index]
        {
            get { throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D); }
            set { throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D); }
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

        public virtual int Count
        {
            // Counts every cell of the matrix shape, not just the stored ones, which matches the
            // number of items the default enumerator yields.
            get { return size0 * size1; }
        }

        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        public virtual bool IsFixedSize
        {
            get { return true; }
        }

        void ICollection<double>.Add(double val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        void ICollection<double>.Clear()
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        public virtual bool Contains(double val)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        public virtual void CopyTo(double[] arr, int startIndex)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        int IList<double>.IndexOf(double val)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        void IList<double>.Insert(int index, double val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        bool ICollection<double>.Remove(double val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        void IList<double>.RemoveAt(int index)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        #endregion // ICollection / IList

        #region IArrayAccessor

        public virtual double this[IArrayEntry entry]
        {
            // Bounds-checked read through the entry's row and column; a cell that is not stored
            // reads as 0.
            get
            {
                int row = entry.Row;
                int col = entry.Col;
                CheckRowIndex(row);
                CheckColIndex(col);
                return Get(row, col);
            }
            // Bounds-checked write through Set, so a 0 written to a cell that is not stored adds
            // no cell.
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
        /// A vector, meaning either dimension is 1, takes exactly one index and goes through
        /// this[int]. A matrix takes exactly two. Any other count throws ArgumentException.
        /// </summary>
        public virtual double this[IList<int> indices]
        {
            get
            {
                if (sizedim0 == 1 || sizedim1 == 1)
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
        /// A single index works only for vectors: for a one-row array it is the column, otherwise
        /// it is the row of column 0. On a matrix it throws NotImplementedException.
        /// </summary>
        public virtual double this[int idx]
        {
            get
            {
                if (sizedim0 == 1 || sizedim1 == 1)
                {
                    CheckIndex(idx);
                    if (sizedim0 == 1)
                        return Get(0, idx);
                    return Get(idx, 0);
                }
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            }
            set
            {
                if (sizedim0 == 1 || sizedim1 == 1)
                {
                    CheckIndex(idx);
                    if (sizedim0 == 1)
                        Set(0, idx, value);
                    else
                        Set(idx, 0, value);
                }
                else
                    throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            }
        }

        /// <summary>
        /// Bounds-checked two-index access. Reads return 0 for cells that are not stored, and
        /// writes go through Set.
        /// </summary>
        public virtual double this[int idx0, int idx1]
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
        #endregion // IArrayAccessor

        #region Slicing

        /// <summary>
        /// Resolves the ISlice objects against the current sizes and forwards to the six-argument
        /// overload. A vector takes one slice, applied along its long side, and a matrix takes one
        /// slice per dimension.
        /// </summary>
        public virtual IArray<Tfloat> GetSliceDeep(IList<ISlice> slices)
        {
            if (sizedim0 == 1 || sizedim1 == 1)
            {
                if (slices.Count != 1)
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);

                ISlice slice = slices[0];
                if (sizedim0 == 1)
                    return GetSliceDeep(0, 0, 1, slice.Start(size1), slice.Stop(size1), slice.Step());
                return GetSliceDeep(slice.Start(size0), slice.Stop(size0), slice.Step(), 0, 0, 1);
            }
            if (slices.Count == NumDim)
            {
                ISlice rowSlice = slices[0];
                ISlice colSlice = slices[1];
                return GetSliceDeep(rowSlice.Start(size0), rowSlice.Stop(size0), rowSlice.Step(),
                                    colSlice.Start(size1), colSlice.Stop(size1), colSlice.Step());
            }
            throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
        }

        /// <summary>
        /// Deep copy of a strided block. Negative bounds count from the end, so with 10 rows,
        /// firstRow -3 means row 7, and the stop bounds are inclusive. The number of selected rows
        /// is (stop - start) / step + 1: start 1, stop 7, step 3 selects rows 1, 4 and 7, while
        /// start 7, stop 1, step -3 selects 7, 4 and 1.
        /// </summary>
        public virtual IArray<Tfloat> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            int rowStart = firstRow < 0 ? sizedim0 + firstRow : firstRow;
            int rowStop = lastRow < 0 ? sizedim0 + lastRow : lastRow;
            int colStart = firstCol < 0 ? sizedim1 + firstCol : firstCol;
            int colStop = lastCol < 0 ? sizedim1 + lastCol : lastCol;

            global::ArrayHelpers.CheckSliceRange(rowStart, rowStop, stepRow, sizedim0, colStart, colStop, stepCol, sizedim1);

            int nRows = (rowStop - rowStart) / stepRow + 1;
            int nCols = (colStop - colStart) / stepCol + 1;

            var result = new CsrDoubleGaussElimination(nRows, nCols);
            SortedInsertor si = new SortedInsertor(result);
            try
            {
                int row = rowStart;
                // With a positive column step, each row's sorted run is walked forward once, in
                // step with the target columns, instead of being searched again for every target.
                if (stepCol > 0)
                {
                    for (int iRow = 0; iRow < nRows; iRow++, row += stepRow)
                    {
                        int idx = rowBegin[row];
                        int end = rowBegin[row + 1];
                        if (idx < end)
                        {
                            int col = colStart;
                            for (int iCol = 0; iCol < nCols; iCol++, col += stepCol)
                            {
                                // Skips stored columns below the target. Once the run is used up,
                                // no later target in this row can be stored.
                                while (idx < end && colIndx[idx] < col)
                                    idx++;
                                if (idx >= end)
                                    break;
                                // Only an exact column match is copied, and values for which
                                // IsNull holds are left out.
                                if (colIndx[idx] == col && !IsNull(val[idx]))
                                    si.Insert(iRow, iCol, val[idx]);
                            }
                        }
                    }
                }
                else
                {
                    // With a negative column step the targets decrease, so the run is walked
                    // backward from its last cell.
                    for (int iRow = 0; iRow < nRows; iRow++, row += stepRow)
                    {
                        int begin = rowBegin[row];
                        int end = rowBegin[row + 1];
                        int idx = end - 1;
                        if (begin < end)
                        {
                            int col = colStart;
                            for (int iCol = 0; iCol < nCols; iCol++, col += stepCol)
                            {
                                while (idx >= begin && colIndx[idx] > col)
                                    idx--;
                                if (idx < begin)
                                    break;
                                if (colIndx[idx] == col && !IsNull(val[idx]))
                                    si.Insert(iRow, iCol, val[idx]);
                            }
                        }
                    }
                }
            }
            catch
            {
                si.Dispose();
                throw;
            }
            si.Dispose();
            return result;
        }

        public virtual IArray<Tfloat> GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return GetSliceDeep(firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        public virtual IArray<Tfloat> GetSliceDeep(int firstIndex, int lastIndex)
        {
            return GetSliceDeep(firstIndex, lastIndex, 1);
        }

        /// <summary>
        /// For vectors only. It builds the explicit list of selected positions and passes it to
        /// GetRowsSparse for a column vector or to GetColsSparse for a row vector. Example: length
        /// 10 with first -1, last 0 and step -3 selects 9, 6, 3 and 0.
        /// </summary>
        public virtual IArray<Tfloat> GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            if (sizedim0 != 1 && sizedim1 != 1)
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);

            bool isColumn = sizedim1 == 1;
            long length = isColumn ? sizedim0 : sizedim1;

            int first = firstIndex < 0 ? (int)length + firstIndex : firstIndex;
            int last = lastIndex < 0 ? (int)length + lastIndex : lastIndex;

            global::ArrayHelpers.CheckSliceRange(first, last, step, length);

            int count = (last - first) / step + 1;
            var indices = new List<int>(count);
            int index = first;
            for (int k = 0; k < count; k++)
            {
                indices.Add(index);
                index += step;
            }

            if (isColumn)
                return GetRowsSparse(indices);
            return GetColsSparse(indices);
        }

        /// <summary>
        /// Shallow slices are not available on this sparse type, so every GetSlice overload throws
        /// NotImplementedException.
        /// </summary>
        public virtual IArray<Tfloat> GetSlice(IList<ISlice> slices)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        public virtual IArray<Tfloat> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        public virtual IArray<Tfloat> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        public virtual IArray<Tfloat> GetSlice(int firstIndex, int lastIndex, int step)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        public virtual IArray<Tfloat> GetSlice(int firstIndex, int lastIndex)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        /// <summary>
        /// Every selected cell is staged with AccumulateValue, and the matrix is rebuilt once by
        /// CommitValues rather than changed cell by cell. Writing 0 leaves the selected cells
        /// stored as explicit zeros.
        /// </summary>
        public virtual void SetSlice(Tfloat value, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            int rowStart = firstRow < 0 ? sizedim0 + firstRow : firstRow;
            int rowStop = lastRow < 0 ? sizedim0 + lastRow : lastRow;
            int colStart = firstCol < 0 ? sizedim1 + firstCol : firstCol;
            int colStop = lastCol < 0 ? sizedim1 + lastCol : lastCol;

            global::ArrayHelpers.CheckSliceRange(rowStart, rowStop, stepRow, sizedim0, colStart, colStop, stepCol, sizedim1);

            int nRows = (rowStop - rowStart) / stepRow + 1;
            int nCols = (colStop - colStart) / stepCol + 1;

            int row = rowStart;
            for (int iRow = 0; iRow < nRows; iRow++)
            {
                int col = colStart;
                for (int iCol = 0; iCol < nCols; iCol++)
                {
                    AccumulateValue(row, col, value);
                    col += stepCol;
                }
                row += stepRow;
            }
            CommitValues();
        }

        /// <summary>
        /// The source must have exactly the selected shape. Cell (iRow, iCol) of arrayToCopy goes
        /// to row rowStart + iRow × stepRow and column colStart + iCol × stepCol, and the whole
        /// block is applied through one CommitValues.
        /// </summary>
        public virtual void SetSlice(IArray<Tfloat> arrayToCopy, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            int rowStart = firstRow < 0 ? sizedim0 + firstRow : firstRow;
            int rowStop = lastRow < 0 ? sizedim0 + lastRow : lastRow;
            int colStart = firstCol < 0 ? sizedim1 + firstCol : firstCol;
            int colStop = lastCol < 0 ? sizedim1 + lastCol : lastCol;

            global::ArrayHelpers.CheckSliceRange(rowStart, rowStop, stepRow, sizedim0, colStart, colStop, stepCol, sizedim1);

            int nRows = (rowStop - rowStart) / stepRow + 1;
            int nCols = (colStop - colStart) / stepCol + 1;

            if (arrayToCopy.size0 != nRows)
                throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
            if (arrayToCopy.size1 != nCols)
                throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);

            int row = rowStart;
            for (int iRow = 0; iRow < nRows; iRow++)
            {
                int col = colStart;
                for (int iCol = 0; iCol < nCols; iCol++)
                {
                    AccumulateValue(row, col, arrayToCopy[iRow, iCol]);
                    col += stepCol;
                }
                row += stepRow;
            }
            CommitValues();
        }

        /// <summary>
        /// Resolves the slices the same way as GetSliceDeep: one slice along the long side of a
        /// vector, or one per dimension for a matrix.
        /// </summary>
        public virtual void SetSlice(Tfloat value, IList<ISlice> slices)
        {
            if (sizedim0 == 1 || sizedim1 == 1)
            {
                if (slices.Count != 1)
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);

                ISlice slice = slices[0];
                if (sizedim0 == 1)
                    SetSlice(value, 0, 0, 1, slice.Start(size1), slice.Stop(size1), slice.Step());
                else
                    SetSlice(value, slice.Start(size0), slice.Stop(size0), slice.Step(), 0, 0, 1);
                return;
            }
            if (slices.Count == NumDim)
            {
                ISlice rowSlice = slices[0];
                ISlice colSlice = slices[1];
                SetSlice(value, rowSlice.Start(size0), rowSlice.Stop(size0), rowSlice.Step(),
                         colSlice.Start(size1), colSlice.Stop(size1), colSlice.Step());
            }
            else
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
        }

        /// <summary>
        /// Array-source counterpart of the overload above, with the same slice rules.
        /// </summary>
        public virtual void SetSlice(IArray<Tfloat> arr, IList<ISlice> slices)
        {
            if (sizedim0 == 1 || sizedim1 == 1)
            {
                if (slices.Count != 1)
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);

                ISlice slice = slices[0];
                if (sizedim0 == 1)
                    SetSlice(arr, 0, 0, 1, slice.Start(size1), slice.Stop(size1), slice.Step());
                else
                    SetSlice(arr, slice.Start(size0), slice.Stop(size0), slice.Step(), 0, 0, 1);
                return;
            }
            if (slices.Count == NumDim)
            {
                ISlice rowSlice = slices[0];
                ISlice colSlice = slices[1];
                SetSlice(arr, rowSlice.Start(size0), rowSlice.Stop(size0), rowSlice.Step(),
                         colSlice.Start(size1), colSlice.Stop(size1), colSlice.Step());
            }
            else
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
        }

        public virtual void SetSlice(Tfloat value, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            SetSlice(value, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        public virtual void SetSlice(IArray<Tfloat> arr, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            SetSlice(arr, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        /// <summary>
        /// For vectors only: a column vector slices rows of column 0, and a row vector slices
        /// columns of row 0.
        /// </summary>
        public virtual void SetSlice(Tfloat value, int firstIndex, int lastIndex, int step)
        {
            if (sizedim0 != 1 && sizedim1 != 1)
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);

            if (sizedim1 == 1)
                SetSlice(value, firstIndex, lastIndex, step, 0, 0, 1);
            else
                SetSlice(value, 0, 0, 1, firstIndex, lastIndex, step);
        }

        public virtual void SetSlice(IArray<Tfloat> arr, int firstIndex, int lastIndex, int step)
        {
            if (sizedim0 != 1 && sizedim1 != 1)
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);

            if (sizedim1 == 1)
                SetSlice(arr, firstIndex, lastIndex, step, 0, 0, 1);
            else
                SetSlice(arr, 0, 0, 1, firstIndex, lastIndex, step);
        }

        public virtual void SetSlice(Tfloat value, int firstIndex, int lastIndex)
        {
            SetSlice(value, firstIndex, lastIndex, 1);
        }

        public virtual void SetSlice(IArray<Tfloat> arr, int firstIndex, int lastIndex)
        {
            SetSlice(arr, firstIndex, lastIndex, 1);
        }

        /// <summary>
        /// Dense results: the sparse column or row is extracted first and then densified.
        /// </summary>
        public virtual IArray<Tfloat> GetCol(int colidx)
        {
            return GetColSparse(colidx).Densify();
        }

        public virtual IArray<Tfloat> GetRow(int rowidx)
        {
            return GetRowSparse(rowidx).Densify();
        }

        /// <summary>
        /// The same 1..size count check as the sparse extraction is made here first, and the sparse
        /// result is then densified.
        /// </summary>
        public virtual IArray<Tfloat> GetCols(IList<int> colsToGet)
        {
            if (colsToGet.Count <= sizedim1 && colsToGet.Count != 0)
                return GetColsSparse(colsToGet).Densify();
            throw new ArgumentException(ArrayExceptStrings.invalidSize);
        }

        public virtual IArray<Tfloat> GetRows(IList<int> rowsToGet)
        {
            if (rowsToGet.Count <= sizedim0 && rowsToGet.Count != 0)
                return GetRowsSparse(rowsToGet).Densify();
            throw new ArgumentException(ArrayExceptStrings.invalidSize);
        }

        #endregion // Slicing

        #region Copying and conversion

        /// <summary>
        /// Writes this array's cells into arr as one row of length rows × columns, with cell (row,
        /// col) at position sizedim1 × row + col. Rows are read in order and columns ascend within
        /// each row, so the positions arrive in ascending order. The one-argument Insert does not
        /// touch rowBegin; disposing si then sets rowBegin[1] onward to the cell count.
        /// </summary>
        internal void Flatten(SparseArrayBase2 arr)
        {
            CheckDim();

            SortedInsertor si = new SortedInsertor(arr);
            try
            {
                for (int row = 0; row < sizedim0; row++)
                {
                    for (int idx = rowBegin[row]; idx < rowBegin[row + 1]; idx++)
                    {
                        int position = sizedim1 * row + colIndx[idx];
                        si.Insert(position, val[idx]);
                    }
                }
            }
            catch
            {
                si.Dispose();
                throw;
            }
            si.Dispose();
        }

        public virtual IArray<Tfloat> ToDenseArray()
        {
            return Densify();
        }

        /// <summary>
        /// The dense array of the same shape (NewDenseArray), with the stored cells written in.
        /// </summary>
        public virtual IArray<Tfloat> Densify()
        {
            return ArrayHelpers.Densify(NewDenseArray(sizedim0, sizedim1), sizedim0, rowBegin, colIndx, val, true);
        }

        /// <summary>
        /// The copy gets the same val, colIndx and rowBegin objects. A value written through either
        /// array is therefore seen by both, and disposing one disposes a colIndx the other still
        /// uses.
        /// </summary>
        public virtual IArray<Tfloat> CopyShallow()
        {
            var copy = new CsrDoubleGaussElimination();
            copy.sizedim0 = sizedim0;
            copy.sizedim1 = sizedim1;
            copy.val = val;
            copy.colIndx = colIndx;
            copy.rowBegin = rowBegin;
            return copy;
        }

        public virtual IArray<Tfloat> CopyDeep()
        {
            return new CsrDoubleGaussElimination(this);
        }

        /// <summary>
        /// Points this array at new buffers constructed from the current ones and at a rowBegin
        /// copied element by element, replacing the references that CopyShallow hands out.
        /// </summary>
        public virtual void Deepen()
        {
            var newVal = new UnmanagedDoubleList(val);
            var newColIndx = new IndexBuffer(colIndx);
            var newRowBegin = new int[rowBegin.Length];
            rowBegin.CopyTo(newRowBegin, 0);
            val = newVal;
            colIndx = newColIndx;
            rowBegin = newRowBegin;
        }

        /// <summary>
        /// Counting sort on column numbers: colStart first counts the cells in each column, then
        /// holds each result row's next free slot. Rows are visited in order, so each result row
        /// gets ascending columns. Example: a 2 × 3 array storing (0,2) and (1,0) gives a result
        /// whose row 0 holds column 1, row 1 is empty and row 2 holds column 0, with rowBegin [0,
        /// 1, 1, 2].
        /// </summary>
        public virtual IArray<Tfloat> TransposeDeep()
        {
            int[] colStart = new int[sizedim1];
            int count = CountCells;
            var result = new CsrDoubleGaussElimination(sizedim1, sizedim0, count);

            // Count the entries of each column
            for (int i = 0; i < count; i++)
            {
                // The result lists are padded to count entries, so the scatter loop can write
                // cells by index in any order.
                result.colIndx.Add(0);
                result.val.Add(0);
                colStart[colIndx[i]]++;
            }

            int position = 0;
            for (int col = 0; col < sizedim1; col++)
            {
                result.rowBegin[col] = position;
                position += colStart[col];
                colStart[col] = result.rowBegin[col];
            }
            result.rowBegin[sizedim1] = position;

            for (int row = 0; row < sizedim0; row++)
            {
                for (int idx = rowBegin[row]; idx < rowBegin[row + 1]; idx++)
                {
                    int dest = colStart[colIndx[idx]]++;
                    result.colIndx[dest] = row;
                    result.val[dest] = val[idx];
                }
            }
            return result;
        }

        public virtual IArray<Tfloat> T
        {
            // Every read of T builds a new deep transpose.
            get { return TransposeDeep(); }
        }

        public virtual IArray<Tfloat> Transpose()
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        /// <summary>
        /// The getter builds an n × 1 column, where n = min(rows, columns), and stores every
        /// diagonal value, zeros included. An empty shape returns a 0 × 0 array. The setter needs a
        /// vector of exactly n elements and writes through Set, so zeros add no new cells.
        /// </summary>
        public virtual IArray<Tfloat> Diagonal
        {
            get
            {
                if (sizedim0 != 0 && sizedim1 != 0)
                {
                    CheckDim();
                    int n = Math.Min(sizedim0, sizedim1);
                    var result = new CsrDoubleGaussElimination(n, 1);
                    SortedInsertor si = new SortedInsertor(result);
                    try
                    {
                        for (int i = 0; i < n; i++)
                            si.Insert(i, 0, Get(i, i));
                    }
                    catch
                    {
                        si.Dispose();
                        throw;
                    }
                    si.Dispose();
                    return result;
                }
                return new CsrDoubleGaussElimination(0, 0);
            }
            set
            {
                CheckDim();
                int n = Math.Min(sizedim0, sizedim1);
                if ((value.size0 != 1 && value.size1 != 1) || value.Length != n)
                    throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);

                for (int i = 0; i < n; i++)
                    Set(i, i, value[i]);
            }
        }

        /// <summary>
        /// Cells that are not stored keep the default 0 of the new array.
        /// </summary>
        public virtual Tfloat[,] ToSystemArray()
        {
            CheckDim();
            var result = new Tfloat[sizedim0, sizedim1];
            for (int row = 0; row < sizedim0; row++)
            {
                for (int idx = rowBegin[row]; idx < rowBegin[row + 1]; idx++)
                    result[row, colIndx[idx]] = val[idx];
            }
            return result;
        }

        /// <summary>
        /// Row-major flat array in which (row, col) lands at sizedim1 × row + col.
        /// </summary>
        public virtual Tfloat[] ToFlatSystemArray()
        {
            CheckDim();
            var result = new Tfloat[sizedim1 * sizedim0];
            for (int row = 0; row < sizedim0; row++)
            {
                int offset = sizedim1 * row;
                for (int idx = rowBegin[row]; idx < rowBegin[row + 1]; idx++)
                    result[colIndx[idx] + offset] = val[idx];
            }
            return result;
        }

        /// <summary>
        /// A one-row vector of rows × columns cells, filled in row-major order by Flatten.
        /// </summary>
        public virtual IArray<Tfloat> ToVector()
        {
            var result = new CsrDoubleGaussElimination(1, sizedim1 * sizedim0);
            Flatten(result);
            return result;
        }

        #endregion // Copying and conversion

        #endregion // Interface Implementations

        #region protected class SortedInsertor

        /// <summary>
        /// Appends entries in row-major order and keeps rowBegin up to date.
        /// Dispose fills in the starts of the remaining rows.
        /// </summary>
        protected class SortedInsertor : IDisposable
        {
            /// <summary>
            /// The last column accepted by TestAndInsert in the current row, reset to 0 when the
            /// row changes. Repeating the same column passes the check.
            /// </summary>
            private int curCol;
            /// <summary>
            /// Highest row whose start has been written so far; it starts at 0.
            /// </summary>
            private int curRow;
            private SparseArrayBase2 curArray;

            /// <summary>
            /// Cells are appended after whatever the target lists already hold. Only rowBegin[0] is
            /// set here.
            /// </summary>
            public SortedInsertor(SparseArrayBase2 arr)
            {
                curArray = arr;
                curCol = 0;
                curRow = 0;
                arr.rowBegin[0] = 0;
            }

            /// <summary>
            /// Example: with 7 cells inserted and the last one in row 2 of a 5-row array,
            /// rowBegin[3], rowBegin[4] and rowBegin[5] are set to 7.
            /// </summary>
            private void FinishRows()
            {
                int count = curArray.CountCells;
                for (int row = curRow + 1; row <= curArray.size0; row++)
                    curArray.rowBegin[row] = count;
            }

            /// <summary>
            /// Appends without row bookkeeping, for single-row targets where FinishRows later sets
            /// the row's end.
            /// </summary>
            public void Insert(int j, Tfloat v)
            {
                curArray.val.Add(v);
                curArray.colIndx.Add(j);
            }

            /// <summary>
            /// Example: with curRow 0 and 3 cells stored, Insert(3, …) sets rowBegin[1],
            /// rowBegin[2] and rowBegin[3] to 3, leaving rows 1 and 2 empty, and then appends. A
            /// row smaller than curRow is not checked and is appended to the current row.
            /// </summary>
            public void Insert(int i, int j, Tfloat v)
            {
                if (i > curRow)
                {
                    int count = curArray.CountCells;
                    for (int row = curRow + 1; row <= i; row++)
                        curArray.rowBegin[row] = count;
                    curRow = i;
                }
                curArray.val.Add(v);
                curArray.colIndx.Add(j);
            }

            /// <summary>
            /// Checked vector append: a column below the previous one throws ArgumentException, and
            /// an equal column is accepted.
            /// </summary>
            public void TestAndInsert(int j, Tfloat v)
            {
                if (j > curCol)
                    curCol = j;
                else if (j < curCol)
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);

                curArray.val.Add(v);
                curArray.colIndx.Add(j);
            }

            /// <summary>
            /// Checked form: the row must not decrease and, within a row, the column must not
            /// decrease, otherwise ArgumentException is thrown. An equal column is accepted, and a
            /// new row resets the column check.
            /// </summary>
            public void TestAndInsert(int i, int j, Tfloat v)
            {
                if (i > curRow)
                {
                    int count = curArray.CountCells;
                    for (int row = curRow + 1; row <= i; row++)
                        curArray.rowBegin[row] = count;
                    curRow = i;
                    curCol = 0;
                }
                else if (i < curRow)
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);

                if (j > curCol)
                    curCol = j;
                else if (j < curCol)
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);

                curArray.val.Add(v);
                curArray.colIndx.Add(j);
            }

            /// <summary>
            /// Disposing is what completes rowBegin, which is why every user in this class disposes
            /// on both success and failure.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                    FinishRows();
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        #endregion // protected class SortedInsertor

        #region public class RowEnumerator

        /// <summary>
        /// One object is both the enumerator and the enumerable: GetEnumerator returns this, so
        /// enumerating the same instance again continues from its current position unless Reset is
        /// called.
        /// </summary>
        protected class RowEnumerator : IEnumerator<IArray<Tfloat>>, IEnumerable<IArray<Tfloat>>
        {
            private int maxCol;
            private int iCurRow;
            private IArray<Tfloat> curArray;

            public RowEnumerator(IArray<Tfloat> arr)
            {
                curArray = arr;

                // maxCol is fixed when the enumerator is created, so a later change in the column
                // count is not seen.
                maxCol = arr.size1 - 1;

                iCurRow = -1;
            }

            public virtual void Reset()
            {
                iCurRow = -1;
            }

            public virtual bool MoveNext()
            {
                iCurRow++;
                return (iCurRow < curArray.size0);
            }

            #region Implementation of IEnumerator

            object IEnumerator.Current
            {
                get
                {
                    // slow, but should be OK
                    int row = iCurRow;
                    // Every access to Current builds a new deep slice of the current row.
                    return curArray.GetSliceDeep(row, row, 0, maxCol);
                }
            }

            public virtual IArray<Tfloat> Current
            {
                get
                {
                    // slow, but should be OK
                    int row = iCurRow;
                    return curArray.GetSliceDeep(row, row, 0, maxCol);
                }
            }

            #endregion

            #region Implementation of IEnumerable

            public virtual IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumeratorObj();
            }
            #endregion

            public virtual IEnumerator<IArray<Tfloat>> GetEnumerator()
            {
                return this;
            }

            protected virtual void Dispose(bool disposing)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
        #endregion // public class RowEnumerator

        #region public class ColEnumerator

        /// <summary>
        /// Column counterpart of RowEnumerator: it yields sizedim0 × 1 deep slices, one per column,
        /// built anew on every access to Current, and GetEnumerator returns the same instance.
        /// </summary>
        protected class ColEnumerator : IEnumerator<IArray<Tfloat>>, IEnumerable<IArray<Tfloat>>
        {
            private int maxRow;
            private int iCurCol;
            private IArray<Tfloat> curArray;

            public ColEnumerator(IArray<Tfloat> arr)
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
                iCurCol++;
                return (iCurCol < curArray.size1);
            }

            #region Implementation of IEnumerator

            object IEnumerator.Current
            {
                get
                {
                    // slow, but should be OK
                    int col = iCurCol;
                    return curArray.GetSliceDeep(0, maxRow, col, col);
                }
            }

            public virtual IArray<Tfloat> Current
            {
                get
                {
                    // slow, but should be OK
                    int col = iCurCol;
                    return curArray.GetSliceDeep(0, maxRow, col, col);
                }
            }

            #endregion

            #region Implementation of IEnumerable

            public virtual IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumeratorObj();
            }
            #endregion

            public virtual IEnumerator<IArray<Tfloat>> GetEnumerator()
            {
                return this;
            }

            protected virtual void Dispose(bool disposing)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

        }
        #endregion // public class ColEnumerator

        #region assorted enumerators for arrays and columns and rows

        /// <summary>
        /// Walks the stored cells in storage order and keeps track of which row the current cell
        /// belongs to.
        /// </summary>
        protected class SparseArrayElementEnumerator : IEnumerator<ArrayEntry<Tfloat>>, IEnumerable<ArrayEntry<Tfloat>>
        {
            private SparseArrayBase2 sparseArray;
            private int row;
            private int indx;

            private ArrayEntry<Tfloat> GetCurrent()
            {
                var ret = new ArrayEntry<Tfloat>(row, sparseArray.colIndx[indx], sparseArray.val[indx]);
                return ret;
            }

            public SparseArrayElementEnumerator(SparseArrayBase2 sa)
            {
                sparseArray = sa;
                indx = -1;
                row = 0;
            }

            public virtual void Reset()
            {
                indx = -1;
                row = 0;
            }

            public virtual bool MoveNext()
            {
                int idxCopy;
                int fIdxCopy;

                indx++;
                fIdxCopy = indx;
                if(fIdxCopy >= sparseArray.CountCells)
                    return false;
                idxCopy = row;
                // Skips rows whose run ends at or before indx, which also passes empty rows.
                // Example: with rowBegin [0, 2, 2, 3] and indx 2, row moves from 0 past the empty
                // row 1 to row 2.
                if(sparseArray.rowBegin[idxCopy + 1] <= fIdxCopy)
                {
                    do
                    {
                        idxCopy++;
                        row = idxCopy;

                    }  while(sparseArray.rowBegin[row + 1] <= indx);
                }
                return row < sparseArray.size0;
            }

            #region Implementation of IEnumerable

            public virtual IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumeratorObj();
            }

            #endregion

            #region Implementation of IEnumerator<T>

            public virtual IEnumerator<ArrayEntry<Tfloat>> GetEnumerator()
            {
                return this;
            }

            object IEnumerator.Current
            {
                get { return GetCurrent(); }
            }

            public virtual ArrayEntry<Tfloat> Current
            {
                get
                {
                    return GetCurrent(); 
                }
            }

            protected virtual void Dispose(bool disposing)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion
        }

        /// <summary>
        /// Each MoveNext binary-searches the following rows for the column until it finds a stored
        /// cell. Rows that lack the column are skipped.
        /// </summary>
        protected class SparseArrayColumnEnumerator : IEnumerator<ArrayEntry<Tfloat>>, IEnumerable<ArrayEntry<Tfloat>>
        {
            private SparseArrayBase2 sparseArray;
            private int row;
            private int col;
            private int indx;

            public SparseArrayColumnEnumerator(int colIndex, SparseArrayBase2 sa)
            {
                sparseArray = sa;
                row = -1;
                col = colIndex;
            }

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public virtual ArrayEntry<Tfloat> Current
            {
                get
                {
                    var ret = new ArrayEntry<Tfloat>(row, col, sparseArray.val[indx]);
                    return ret;
                }
            }

            public virtual void Reset()
            {
                row = -1;
            }

            #endregion

            #region IEnumerable Members

            public virtual bool MoveNext()
            {               
                int prev_row, tempRow;
                int idxElem;
                var rb = sparseArray.rowBegin;
                // indx is reset first, so it is -1 when no further row holds the column.
                indx = -1;
                
                prev_row = row;
                
                do
                {
                    tempRow = ++prev_row;
                    row = tempRow;
                    if (tempRow >= sparseArray.size0)
                        return false;

                    idxElem = rb[tempRow];
                    indx = sparseArray.colIndx.BinarySearch(idxElem, rb[tempRow + 1] - idxElem, col, null);
                } while (indx < 0);
                return true;
            }

            public virtual System.Collections.IEnumerator GetEnumeratorObject()
            {
                return this;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumeratorObject();
            }

            #endregion
            #region IEnumerable<ArrayEntry<double>> Members

            public virtual IEnumerator<ArrayEntry<Tfloat>> GetEnumerator()
            {
                return this;
            }
            #endregion

            protected virtual void Dispose(bool disposing)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Walks row rowIndex's run from rowBegin[rowIndex] up to rowBegin[rowIndex + 1]. indx
        /// starts one before the run, so the first MoveNext lands on its first cell.
        /// </summary>
        protected class SparseArrayRowEnumerator : IEnumerator<ArrayEntry<Tfloat>>, IEnumerable<ArrayEntry<Tfloat>>
        {
            private SparseArrayBase2 sparseArray;
            private int row;
            private int indx;

            private ArrayEntry<Tfloat> GetCurrent()
            {
                var ret = new ArrayEntry<Tfloat>(row, sparseArray.colIndx[indx], sparseArray.val[indx]);
                return ret;
            }

            public SparseArrayRowEnumerator(int rowIndex, SparseArrayBase2 sa)
            {
                sparseArray = sa;
                row = rowIndex;
                indx = sa.rowBegin[rowIndex] - 1;
            }

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return GetCurrent();
                }
            }

            public virtual ArrayEntry<Tfloat> Current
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

            #endregion

            #region IEnumerable Members

            public virtual bool MoveNext()
            {
                return ++indx < sparseArray.rowBegin[row + 1];
            }

            public virtual System.Collections.IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumeratorObj();
            }

            #endregion
            #region IEnumerable<ArrayEntry<double>> Members

            public virtual IEnumerator<ArrayEntry<Tfloat>> GetEnumerator()
            {
                return this;
            }
            #endregion
            #region IDisposable Members

            protected virtual void Dispose(bool disposing)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion
        }

        /// <summary>
        /// Visits every cell row by row, moving to the next row after column size1 - 1. (-1, -1)
        /// marks the state before the first MoveNext. Current reads through Get, so cells that are
        /// not stored give 0.
        /// </summary>
        protected class SparseArrayEnumerator : IEnumerator<Tfloat>
        {
            private int iCurRow;
            private int iCurCol;

            private SparseArrayBase2 curArray;

            public SparseArrayEnumerator(SparseArrayBase2 arr)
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

            public virtual bool MoveNext()
            {
                if (iCurRow == -1 && iCurCol == -1)
                {
                    iCurRow = 0;
                    iCurCol = 0;
                }
                else
                {
                    int tempInt = iCurCol;
                    if (tempInt == curArray.size1 - 1)
                    {
                        iCurRow++;
                        iCurCol = 0;
                    }
                    else
                        iCurCol = tempInt + 1;
                }

                return (iCurRow < curArray.size0);
            }

            #region Implementation of IEnumerator

            public virtual Tfloat Current
            {
                get
                {
                    return curArray.Get(iCurRow, iCurCol);
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    // Accesses row major enumerator
                    double ret = curArray.Get(iCurRow, iCurCol);
                    return ret;
                }
            }

            protected virtual void Dispose(bool disposing)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion
        }

#endregion // assorted enumerators for arrays and columns and rows
    }

#endregion // Sparse Array Types
}
