/*
 * Stores a two-dimensional array of doubles in column-compressed form and implements reading,
 * writing, slicing, conversion, file import and enumeration on top of that form. The state is
 * three parallel structures: val holds the stored values, rowIndx holds each value's row, and
 * colBegin holds sizedim1 + 1 offsets, so column c owns positions colBegin[c] up to but not
 * including colBegin[c + 1]. Rows are kept ascending inside each column, because every lookup does
 * a binary search over one column's range. Construction and bulk rebuilds append cells in
 * column-then-row order through the nested SortedInsertor, whose disposal closes the trailing
 * columns. Single writes go through Set, which inserts in place. Many writes are buffered by
 * AccumulateValue and applied together by CommitValues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Numerics.Array
{
    /// <summary>
    /// The row and column counts, sizedim0 and sizedim1, and the value buffer val come from the
    /// base class. Every method here assumes that val and rowIndx have the same length, that
    /// colBegin is non-decreasing, and that the last colBegin slot equals the number of stored
    /// cells.
    /// </summary>
    [Serializable]
    public abstract class SparseArrayBase4 : SparseStorage, IArray<double>, ISparseArray<double>, IArrayEnumerable<double>, IArrayAccessor<double>, IMelvaraInternalsComparer<double>
    {
        // Fields
        internal IndexBuffer rowIndx;
        /// <summary>
        /// Column start offsets, sizedim1 + 1 of them. Example: a 3×3 array whose stored cells are
        /// (0,0), (2,0) and (1,2) has rowIndx [0,2,1] and colBegin [0,2,2,3]. Column 1 is empty
        /// because its start and end are both 2.
        /// </summary>
        internal int[] colBegin;

        // Methods
        public SparseArrayBase4(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, index1List, valList, SparseStorageFormat.ColumnCompressed)
        {
            // initialized is set only after initialization finishes. If an init method throws, for
            // example on mismatched list lengths or an unsorted sorted list, the finally block
            // releases the native buffers that are already allocated.
            bool initialized = false;
            // No catch clause is present, so any exception from the init methods still propagates
            // to the caller once the finally block has done its cleanup.
            try
            {
                // Adding 0x1ffff and masking off the low 17 bits rounds the entry count up to a
                // multiple of 131072. For example, 5 entries give 131072 and 131073 entries give
                // 262144. Zero entries give zero.
                this.rowIndx = new IndexBuffer((ulong)(index0List.Count + 0x1ffff) & 0xfffffffffffe0000L);
                // This has one slot more than there are columns, so that colBegin[c + 1] is valid
                // for the last column. The array starts all zero, and zero is the correct start
                // for column 0.
                this.colBegin = new int[this.sizedim1 + 1];
                if (listIsSorted)
                {
                    // typeof(double) != typeof(object) is always true, so every list-based
                    // constructor and import sums duplicate coordinates rather than keeping only
                    // the last one.
                    this.InitFromSortedList(index0List, index1List, valList, typeof(double) != typeof(object));
                    initialized = true;
                }
                else
                {
                    this.InitFromUnsortedList(index0List, index1List, valList, typeof(double) != typeof(object));
                    initialized = true;
                }
            }
            finally
            {
                if (!initialized)
                {
                    // The base Dispose is called directly, so this class's own Dispose override,
                    // and with it ReleaseStorage, does not run on this path.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Same steps as the previous constructor, except that the shape comes from nRows and
        /// nCols. The base capacity gets the same round-up to a multiple of 131072, written here
        /// with the int mask -131072.
        /// </summary>
        public SparseArrayBase4(int nRows, int nCols, IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(nRows, nCols, (index0List.Count + 0x1ffff) & -131072, SparseStorageFormat.ColumnCompressed)
        {
            bool initialized = false;
            try
            {
                this.rowIndx = new IndexBuffer((ulong)(index0List.Count + 0x1ffff) & 0xfffffffffffe0000L);
                this.colBegin = new int[this.sizedim1 + 1];
                if (listIsSorted)
                {
                    this.InitFromSortedList(index0List, index1List, valList, typeof(double) != typeof(object));
                    initialized = true;
                }
                else
                {
                    this.InitFromUnsortedList(index0List, index1List, valList, typeof(double) != typeof(object));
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
        /// Builds from a single index list, so the shape is left to the base constructor. The
        /// one-index init methods put every index into rowIndx.
        /// </summary>
        public SparseArrayBase4(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, valList, SparseStorageFormat.ColumnCompressed)
        {
            bool initialized = false;
            try
            {
                this.rowIndx = new IndexBuffer((ulong)(index0List.Count + 0x1ffff) & 0xfffffffffffe0000L);
                this.colBegin = new int[this.sizedim1 + 1];
                if (listIsSorted)
                {
                    // This is the one-index variant, which checks only that rows are
                    // non-decreasing and does not touch column offsets.
                    this.InitFromSortedList(index0List, valList, typeof(double) != typeof(object));
                    initialized = true;
                }
                else
                {
                    this.InitFromUnsortedList(index0List, valList, typeof(double) != typeof(object));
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
        /// Column vector of the given length, so sizedim1 is 1 and colBegin has two slots.
        /// </summary>
        public SparseArrayBase4(int size, IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(size, 1, (index0List.Count + 0x1ffff) & -131072, SparseStorageFormat.ColumnCompressed)
        {
            bool initialized = false;
            try
            {
                // This is the column-vector constructor, so colBegin gets two slots. After either
                // init method, slot 1 holds the number of stored cells.
                this.rowIndx = new IndexBuffer((ulong)(index0List.Count + 0x1ffff) & 0xfffffffffffe0000L);
                this.colBegin = new int[this.sizedim1 + 1];
                if (listIsSorted)
                    this.InitFromSortedList(index0List, valList, typeof(double) != typeof(object));
                else
                    this.InitFromUnsortedList(index0List, valList, typeof(double) != typeof(object));
                // initialized is set once, after whichever branch ran, so both paths share a
                // single success marker.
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
        /// Makes an empty column vector, with size rows, one column and the given capacity, through
        /// the three-argument shape constructor.
        /// </summary>
        public SparseArrayBase4(int size, int capacity)
            : this(size, 1, capacity)
        {
        }

        /// <summary>
        /// Copies only the nonzero cells of a dense array. InitFromDenseMatrix throws
        /// ArgumentException when the shapes differ.
        /// </summary>
        public SparseArrayBase4(IArray<double> da)
            : base(da, SparseStorageFormat.ColumnCompressed)
        {
            bool initialized = false;
            try
            {
                // The worst case is that every cell is nonzero. For example, a 100×100 dense input
                // reserves 10000 cells, which rounds up to 131072.
                int maxCells = da.size0 * da.size1;
                this.rowIndx = new IndexBuffer((ulong)(maxCells + 0x1ffff) & 0xfffffffffffe0000L);
                this.colBegin = new int[this.sizedim1 + 1];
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
        /// The capacity is used exactly as given, with no rounding. colBegin stays all zero, which
        /// is a valid empty array: every column has start and end equal to 0.
        /// </summary>
        public SparseArrayBase4(int nRows, int nCols, int capacity)
            : base(nRows, nCols, capacity, SparseStorageFormat.ColumnCompressed)
        {
            bool initialized = false;
            try
            {
                this.rowIndx = new IndexBuffer((ulong)capacity);
                this.colBegin = new int[this.sizedim1 + 1];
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
        /// Disposes the index buffer and drops the offsets. val is not handled here; Dispose(bool)
        /// calls the base Dispose right after this method.
        /// </summary>
        private void ReleaseStorage()
        {
            IDisposable rowIndx = this.rowIndx;
            if (rowIndx != null)
            {
                rowIndx.Dispose();
            }
            this.colBegin = null;
        }

        /// <summary>
        /// Factory for the dense type that Densify fills. A derived class can override it to
        /// produce a different dense array of the given shape.
        /// </summary>
        protected virtual IArray<double> NewDenseArray(int size0, int size1)
        {
            return new DenseMatrix(size0, size1);
        }

        /// <summary>
        /// The outer loop runs over columns and the inner loop over rows, so cells reach the
        /// insertor in column order with ascending rows. SortedInsertor.Insert needs that order
        /// because it only ever moves forward through colBegin. Exact zeros are not stored.
        /// </summary>
        private void InitFromDenseMatrix(IArray<double> da)
        {
            if (!base.SameSize(da))
            {
                throw new ArgumentException(ArrayExceptStrings.invalidSize);
            }
            // Disposing the insertor at the end of the using block writes the starts of any
            // columns after the last nonzero one.
            using (SortedInsertor insertor = new SortedInsertor(this))
            {
                for (int i = 0; i < da.size1; i++)
                {
                    for (int j = 0; j < da.size0; j++)
                    {
                        double item = da[j, i];
                        if (item != 0.0)
                        {
                            insertor.Insert(j, i, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expects the triples sorted by column, then by row within each column. TestAndInsert
        /// throws ArgumentException on a decrease. Equal coordinates must be adjacent to be merged.
        /// For example, (1,0,2.0) followed by (1,0,3.0) gives a single cell holding 5.0 when
        /// summing, or 3.0 otherwise. The casts unbox, so the index lists must hold boxed int and
        /// the value list boxed double, or InvalidCastException is thrown.
        /// </summary>
        private void InitFromSortedList(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
        {
            SortedInsertor insertor = null;
            int count = index0List.Count;
            int index1Count = index1List.Count;
            int valCount = valList.Count;
            if ((count == index1Count) && (count == valCount))
            {
                using (SortedInsertor insertor2 = new SortedInsertor(this))
                {
                    insertor = insertor2;
                    // Starting at -1 guarantees that the first entry never counts as a repeat of
                    // an earlier one.
                    int lastRow = -1;
                    int lastCol = -1;
                    if (sumDuplicates)
                    {
                        int k = 0;
                        // An empty list returns from inside the using block, so the insertor is
                        // still disposed and sets every column start to 0.
                        if (0 >= count)
                        {
                            return;
                        }
                        do
                        {
                            double value = (double)valList[k];
                            // The previous entry is always the last cell appended, so a repeated
                            // coordinate can be folded into val[val.Count - 1] without any search.
                            if ((lastRow == ((int)index0List[k])) && (lastCol == ((int)index1List[k])))
                            {
                                double lastValue = DoubleOps.ConvertVal(this.val[this.val.Count - 1]);
                                this.val[this.val.Count - 1] = lastValue + value;
                            }
                            else
                            {
                                lastRow = (int)index0List[k];
                                lastCol = (int)index1List[k];
                                insertor.TestAndInsert(lastRow, lastCol, value);
                            }
                            k++;
                        }
                        while (k < count);
                        return;
                    }
                    int entry = 0;
                    if (0 >= count)
                    {
                        return;
                    }
                    do
                    {
                        double value = (double)valList[entry];
                        // This is the non-summing twin of the loop above. A repeated coordinate
                        // overwrites the last stored value, so the last of a run of duplicates
                        // wins.
                        if ((lastRow == ((int)index0List[entry])) && (lastCol == ((int)index1List[entry])))
                        {
                            this.val[this.val.Count - 1] = value;
                        }
                        else
                        {
                            lastRow = (int)index0List[entry];
                            lastCol = (int)index1List[entry];
                            insertor.TestAndInsert(lastRow, lastCol, value);
                        }
                        entry++;
                    }
                    while (entry < count);
                    return;
                }
            }
            // Reached only when the three list lengths differ.
            throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
        }

        /// <summary>
        /// A one-index variant for vectors. Indexes go into rowIndx, and TestAndInsert(i, v) checks
        /// only that they do not decrease. colBegin[1] onward is filled when the insertor is
        /// disposed, with curCol still 0, so every cell lies inside column 0's range.
        /// </summary>
        private void InitFromSortedList(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
        {
            SortedInsertor insertor = null;
            int count = index0List.Count;
            int valCount = valList.Count;
            if (count != valCount)
            {
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
            }
            using (SortedInsertor insertor2 = new SortedInsertor(this))
            {
                insertor = insertor2;
                int lastRow = -1;
                // Only the row is compared, because there is no column in this variant. A repeated
                // index is merged into the last stored value, in the same way as in the two-index
                // version.
                if (sumDuplicates)
                {
                    int k = 0;
                    if (0 >= count)
                    {
                        return;
                    }
                    do
                    {
                        double value = (double)valList[k];
                        if (lastRow == ((int)index0List[k]))
                        {
                            double lastValue = DoubleOps.ConvertVal(this.val[this.val.Count - 1]);
                            this.val[this.val.Count - 1] = lastValue + value;
                        }
                        else
                        {
                            lastRow = (int)index0List[k];
                            insertor.TestAndInsert(lastRow, value);
                        }
                        k++;
                    }
                    while (k < count);
                    return;
                }
                int entry = 0;
                if (0 >= count)
                {
                    return;
                }
                do
                {
                    double value = (double)valList[entry];
                    if (lastRow == ((int)index0List[entry]))
                    {
                        this.val[this.val.Count - 1] = value;
                    }
                    else
                    {
                        lastRow = (int)index0List[entry];
                        insertor.TestAndInsert(lastRow, value);
                    }
                    entry++;
                }
                while (entry < count);
            }
        }

        /// <summary>
        /// Accepts triples in any order. When sizedim0 * sizedim1 fits in an int, each cell gets
        /// the key col * sizedim0 + row, and one sort by that key gives column-then-row order.
        /// Otherwise, columns and rows are sorted in two stages using a separate column buffer.
        /// </summary>
        private void InitFromUnsortedList(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
        {
            int count = index0List.Count;
            if ((count != index1List.Count) || (count != valList.Count))
            {
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
            }
            // The product is formed in long, so a shape whose cell count exceeds int.MaxValue goes
            // to the two-stage branch instead of wrapping around.
            long length = ((long)this.sizedim1) * this.sizedim0;
            if ((length <= 0x7fffffffL) && (length >= 0L))
            {
                // Cells are keyed by their column-major position while sorting.
                if (sumDuplicates)
                {
                    for (int k = 0; k < count; k++)
                    {
                        int row = (int)index0List[k];
                        int col = (int)index1List[k];
                        // rowIndx temporarily holds the combined key rather than the row. For
                        // example, with 4 rows, cell (2,1) is stored as 6 and cell (3,0) as 3, so
                        // sorting puts (3,0) first. The decode loop below turns the keys back into
                        // rows.
                        this.rowIndx.Add((int)((((long)this.sizedim0) * col) + row));
                        this.val.Add((double)valList[k]);
                    }
                    ArrayHelpers.SortByKeys(this.rowIndx, this.val, 0, this.CountCells - 1);
                    ArrayHelpers.SumDuplicates(this.rowIndx, this.val);
                }
                else
                {
                    // order records each entry's original position. It is permuted along with the
                    // keys and values, and is then handed to KeepLastDuplicates together with
                    // them.
                    IndexBuffer order = new IndexBuffer((ulong)count);
                    for (int k = 0; k < count; k++)
                    {
                        int row = (int)index0List[k];
                        int col = (int)index1List[k];
                        order.Add(k);
                        this.rowIndx.Add((int)((((long)this.sizedim0) * col) + row));
                        this.val.Add((double)valList[k]);
                    }
                    // The sort bounds are inclusive, which is why the last index passed is the
                    // cell count minus one.
                    ArrayHelpers.SortByKeys(this.rowIndx, order, this.val, 0, this.CountCells - 1);
                    ArrayHelpers.KeepLastDuplicates(this.rowIndx, this.val, order);
                }
                // The cell count is reread because the duplicate pass may have reduced the number
                // of stored cells.
                count = this.CountCells;
                int lastCol = 0;
                for (int k = 0; k < count; k++)
                {
                    // Decodes each key back into a column and a row. Example: with 4 rows, key 6
                    // gives column 6 / 4 = 1 and row 6 % 4 = 2.
                    long location = this.rowIndx[k];
                    long rows = this.sizedim0;
                    int col = (int)(location / rows);
                    int row = (int)(location % rows);
                    // When the sorted keys jump from lastCol to a later column, every column in
                    // between gets k as its start, so skipped columns come out empty. colBegin[0]
                    // is never written here, so it must already be 0.
                    if (col > lastCol)
                    {
                        for (int c = lastCol + 1; c <= col; c++)
                        {
                            this.colBegin[c] = k;
                        }
                        lastCol = col;
                    }
                    // Overwriting the key in place is safe, because position k has already been
                    // decoded and is not read again.
                    this.rowIndx[k] = row;
                }
                // Columns after the last occupied one start at the cell count. Example: keys
                // [3,6,7] with 4 rows give columns 0, 1 and 1, so colBegin[1] = 1 and every later
                // slot is 3.
                for (int c = lastCol + 1; c <= this.sizedim1; c++)
                {
                    this.colBegin[c] = count;
                }
            }
            else
            {
                // Separate column buffer for arrays too large for a combined key. The sort is done
                // in two stages: first by column, then by row within each column's run.
                IndexBuffer cols = new IndexBuffer((ulong)(count + 0x1ffff) & 0xfffffffffffe0000L);
                if (sumDuplicates)
                {
                    for (int k = 0; k < count; k++)
                    {
                        cols.Add((int)index1List[k]);
                        this.rowIndx.Add((int)index0List[k]);
                        this.val.Add((double)valList[k]);
                    }
                    // Sorts by column while carrying rows and values along. After this, the rows
                    // inside each column are still in input order.
                    ArrayHelpers.SortByKeys(cols, this.rowIndx, this.val, 0, this.CountCells - 1);
                    int currentCol = 0;
                    int runStart = 0;
                    for (int k = 0; k < count; k++)
                    {
                        // A larger column value marks the start of a new run, and the finished run
                        // is sorted by row if it has more than one cell. Example: columns
                        // [0,0,2,2,2] give the runs 0..1 and 2..4.
                        if (cols[k] > currentCol)
                        {
                            if (k > (runStart + 1))
                            {
                                ArrayHelpers.SortByKeys(this.rowIndx, this.val, runStart, k - 1);
                            }
                            runStart = k;
                            currentCol = cols[k];
                        }
                    }
                    // The final run has no following column change, so it is sorted after the loop
                    // ends.
                    if (count > (runStart + 1))
                    {
                        ArrayHelpers.SortByKeys(this.rowIndx, this.val, runStart, count - 1);
                    }
                    ArrayHelpers.SumDuplicates(cols, this.rowIndx, this.val);
                    count = this.CountCells;
                    int lastCol = 0;
                    for (int k = 0; k < count; k++)
                    {
                        if (cols[k] > lastCol)
                        {
                            for (int c = lastCol + 1; c <= cols[k]; c++)
                            {
                                this.colBegin[c] = k;
                            }
                            lastCol = cols[k];
                        }
                    }
                    for (int c = lastCol + 1; c <= this.sizedim1; c++)
                    {
                        this.colBegin[c] = count;
                    }
                }
                else
                {
                    // In this branch the roles are swapped: rowIndx temporarily holds each entry's
                    // column, and cols holds its original position. val stays empty until the
                    // scatter loop below.
                    for (int k = 0; k < count; k++)
                    {
                        cols.Add(k);
                        this.rowIndx.Add((int)index1List[k]);
                    }
                    // Sorting the column numbers carries the positions along, so cols then lists
                    // the entries in column order.
                    ArrayHelpers.SortByKeys(this.rowIndx, cols, 0, count - 1);
                    int lastCol = 0;
                    for (int k = 0; k < count; k++)
                    {
                        if (this.rowIndx[k] > lastCol)
                        {
                            for (int c = lastCol + 1; c <= this.rowIndx[k]; c++)
                            {
                                this.colBegin[c] = k;
                            }
                            lastCol = this.rowIndx[k];
                        }
                    }
                    for (int c = lastCol + 1; c <= this.sizedim1; c++)
                    {
                        this.colBegin[c] = count;
                    }
                    // Replaces each column number with the real row of the source entry and
                    // appends its value. This makes val line up with rowIndx, and cols still
                    // records where each cell came from.
                    for (int k = 0; k < count; k++)
                    {
                        int source = cols[k];
                        this.rowIndx[k] = (int)index0List[source];
                        this.val.Add((double)valList[source]);
                    }
                    // Rows are sorted inside each column range taken from the offsets just built,
                    // with positions and values moved along with them. Columns holding fewer than
                    // two cells are already in order.
                    for (int c = 0; c < this.sizedim1; c++)
                    {
                        int begin = this.colBegin[c];
                        int end = this.colBegin[c + 1];
                        if ((end - begin) > 1)
                        {
                            // The last argument is the column's last entry, end - 1, as in the
                            // other calls in this method.
                            ArrayHelpers.SortByKeys(this.rowIndx, cols, this.val, begin, end - 1);
                        }
                    }
                    ArrayHelpers.KeepLastDuplicates(this.sizedim1, this.colBegin, this.rowIndx, this.val, cols);
                }
            }
        }

        /// <summary>
        /// Vector variant for unsorted input. Very sparse input is sorted and merged directly.
        /// Otherwise, a bitmap detects rows already seen: only first occurrences are stored and
        /// sorted, and the repeats are applied afterwards by binary search.
        /// </summary>
        private void InitFromUnsortedList(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
        {
            IndexBuffer repeats;
            int count = index0List.Count;
            int valCount = valList.Count;
            if (count != valCount)
            {
                throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
            }
            // shift is the integer part of log2(32). Rows are grouped into words of 1 << shift
            // bits for the seen-row bitmap below.
            int shift = (int)Math.Log(32.0, 2.0);
            // Picks plain sorting when there are fewer entries than bitmap words. With shift 5 and
            // 1000 rows, the bitmap would have 31 words, so 10 entries are sorted directly while
            // 100 entries use the bitmap.
            if ((this.sizedim0 >> shift) > count)
            {
                if (sumDuplicates)
                {
                    int k = 0;
                    if (0 < count)
                    {
                        do
                        {
                            this.rowIndx.Add((int)index0List[k]);
                            this.val.Add((double)valList[k]);
                            k++;
                        }
                        while (k < count);
                    }
                    // Inclusive bounds: the last index passed is one less than the number of
                    // cells.
                    ArrayHelpers.SortByKeys(this.rowIndx, this.val, 0, this.CountCells - 1);
                    ArrayHelpers.SumDuplicates(this.rowIndx, this.val);
                    // Only the two offsets of a single column are set, which makes every stored
                    // cell part of column 0.
                    this.colBegin[0] = 0;
                    this.colBegin[1] = this.CountCells;
                }
                else
                {
                    // Original positions travel with the sorted rows so that KeepLastDuplicates
                    // can see the input order of any repeated rows.
                    IndexBuffer order = new IndexBuffer((ulong)count);
                    int k = 0;
                    if (0 < count)
                    {
                        do
                        {
                            order.Add(k);
                            this.rowIndx.Add((int)index0List[k]);
                            this.val.Add((double)valList[k]);
                            k++;
                        }
                        while (k < count);
                    }
                    ArrayHelpers.SortByKeys(this.rowIndx, order, this.val, 0, this.CountCells - 1);
                    ArrayHelpers.KeepLastDuplicates(this.rowIndx, this.val, order);
                    this.colBegin[0] = 0;
                    this.colBegin[1] = this.CountCells;
                }
            }
            else
            {
                // Holds the input positions of entries whose row had already appeared. The initial
                // capacity is the entry count, capped at 1024.
                repeats = new IndexBuffer((ulong)Math.Min(0x400, count));
                // One bit per row, plus one extra word so that rows in the last, partial word have
                // a slot.
                int[] seenRows = new int[(this.sizedim0 >> shift) + 1];
                this.colBegin[0] = 0;
                int k = 0;
                if (0 < count)
                {
                    do
                    {
                        // Splits the row into a word index and a bit within that word. With shift
                        // 5, row 70 maps to word 2 and bit 6.
                        int word = ((int)index0List[k]) >> shift;
                        int bit = ((int)index0List[k]) - (word << shift);
                        int mask = 1 << bit;
                        if ((seenRows[word] & mask) != 0)
                        {
                            // A repeated row is deferred rather than stored, so storage ends up
                            // holding each distinct row exactly once.
                            repeats.Add(k);
                        }
                        else
                        {
                            this.rowIndx.Add((int)index0List[k]);
                            this.val.Add((double)valList[k]);
                            seenRows[word] |= mask;
                        }
                        k++;
                    }
                    while (k < count);
                }
                count = this.CountCells;
                this.colBegin[1] = count;
                // The distinct rows are sorted once. Each repeat's row was stored on its first
                // occurrence, so the binary searches below find it.
                ArrayHelpers.SortByKeys(this.rowIndx, this.val, 0, count - 1);
                if (sumDuplicates)
                {
                    int repeat = 0;
                    if (0 < repeats.Count)
                    {
                        do
                        {
                            int position = repeats[repeat];
                            // Searches the whole sorted vector for the row. The result is
                            // non-negative, because the first occurrence of the row is present.
                            int index = this.rowIndx.BinarySearch(0, count, (int)index0List[position], null);
                            double value = DoubleOps.ConvertVal(valList[position]);
                            double current = this.val[index];
                            // Repeats are applied in input order. Example: rows [4,4,4] with
                            // values [1,2,3] store 1 first, then add 2 and 3, giving 6.
                            this.val[index] = current + value;
                            repeat++;
                        }
                        while (repeat < repeats.Count);
                    }
                }
                else
                {
                    int repeat = 0;
                    if (0 < repeats.Count)
                    {
                        do
                        {
                            int position = repeats[repeat];
                            int index = this.rowIndx.BinarySearch(0, count, (int)index0List[position], null);
                            // Without summing, each repeat overwrites the stored value, so the
                            // last value given for a row wins. In the example above, the result is
                            // 3.
                            this.val[index] = (double)valList[position];
                            repeat++;
                        }
                        while (repeat < repeats.Count);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the whole contents while keeping the shape. Both buffers are emptied or
        /// replaced, the offsets are zeroed, and the lists are then loaded the same way the
        /// constructors do it.
        /// </summary>
        public virtual void ImportFromList(IList index0List, IList index1List, IList valList, SortOrder inputOrder)
        {
            int count = valList.Count;
            ulong capacity;
            if (this.rowIndx.Capacity <= count)
            {
                this.rowIndx.Clear();
                this.val.Clear();
            }
            else
            {
                count = (count + 0x1ffff) & -131072;
                capacity = (ulong)count;
                this.rowIndx = new IndexBuffer(capacity);
                this.val = new UnmanagedDoubleList(capacity);
            }
            // Zeroing is needed because the unsorted path never writes colBegin[0] and otherwise
            // leaves old offsets in place until it overwrites them.
            System.Array.Clear(this.colBegin, 0, this.sizedim1 + 1);
            // Only SortedBy1 selects the sorted loader. Every other SortOrder value goes through
            // the unsorted loader, which sorts the input itself.
            if (inputOrder == SortOrder.SortedBy1)
            {
                this.InitFromSortedList(index0List, index1List, valList, typeof(double) != typeof(object));
            }
            else
            {
                this.InitFromUnsortedList(index0List, index1List, valList, typeof(double) != typeof(object));
            }
        }

        public virtual void ImportFromList(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sortedInput)
        {
            int count = valList.Count;
            ulong capacity;
            if (this.rowIndx.Capacity <= count)
            {
                this.rowIndx.Clear();
                this.val.Clear();
            }
            else
            {
                count = (count + 0x1ffff) & -131072;
                capacity = (ulong)count;
                this.rowIndx = new IndexBuffer(capacity);
                this.val = new UnmanagedDoubleList(capacity);
            }
            System.Array.Clear(this.colBegin, 0, this.sizedim1 + 1);
            if (sortedInput)
            {
                this.InitFromSortedList(index0List, valList, typeof(double) != typeof(object));
            }
            else
            {
                this.InitFromUnsortedList(index0List, valList, typeof(double) != typeof(object));
            }
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any code calling it fails to compile. Its
        /// logic matches ExportToLists, but it returns ArrayList objects.
        /// </summary>
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public virtual void ExportToList(out IList index0List, out IList index1List, out IList valList, SortOrder outputOrder)
        {
            int count = this.CountCells;
            if (outputOrder == SortOrder.SortedBy0)
            {
                index0List = new ArrayList(count);
                valList = new ArrayList(count);
                index1List = new ArrayList(count);
                // Counting sort by row. First it counts the cells in each row, then turns the
                // counts into start offsets, then scatters cells column by column. Within each
                // row, cells therefore come out in ascending column order.
                int[] rowStart = new int[this.sizedim0];
                for (int k = 0; k < count; k++)
                {
                    // Null placeholders are needed because the ArrayList indexer cannot assign
                    // past Count. Every slot is overwritten by the scatter loop.
                    index0List.Add(null);
                    index1List.Add(null);
                    valList.Add(null);
                    rowStart[this.rowIndx[k]]++;
                }
                // This is an exclusive prefix sum. previous keeps row r - 1's count before that
                // slot is overwritten with its start. Counts [2,1,1] become starts [0,2,3].
                int previous = rowStart[0];
                rowStart[0] = 0;
                for (int r = 1; r < this.sizedim0; r++)
                {
                    int start = rowStart[r - 1] + previous;
                    previous = rowStart[r];
                    rowStart[r] = start;
                }
                // Each post-increment hands out the next free slot in a row's range, so cells keep
                // the column order in which they are visited.
                for (int c = 0; c < this.sizedim1; c++)
                {
                    for (int k = this.colBegin[c]; k < this.colBegin[c + 1]; k++)
                    {
                        int target = rowStart[this.rowIndx[k]]++;
                        index1List[target] = c;
                        index0List[target] = this.rowIndx[k];
                        valList[target] = this.val[k];
                    }
                }
                return;
            }
            // Column order is the storage order, so rows and values are copied unchanged and only
            // the column of each cell has to be generated.
            index0List = new ArrayList(this.rowIndx);
            valList = new ArrayList(this.val);
            index1List = new ArrayList(count);
            // The count check stops the loop once every cell has been given a column. Empty
            // trailing columns are skipped that way.
            for (int c = 0; (c < this.sizedim1) && (index1List.Count < count); c++)
            {
                for (int k = this.colBegin[c]; k < this.colBegin[c + 1]; k++)
                {
                    index1List.Add(c);
                }
            }
        }

        /// <summary>
        /// Obsolete with error set to true, like the other ExportToList overload.
        /// </summary>
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public virtual void ExportToList(out IList index0List, out IList valList)
        {
            if (this.sizedim0 == 1)
            {
                index0List = new ArrayList(this.colBegin);
            }
            else
            {
                index0List = new ArrayList(this.rowIndx);
            }
            valList = new ArrayList(this.val);
        }

        /// <summary>
        /// Returns the cells either in row order, using the counting sort, or in storage order,
        /// which is column order. The three lists are parallel: one entry per stored cell.
        /// </summary>
        public virtual void ExportToLists(out List<int> index0List, out List<int> index1List, out List<double> valList, SortOrder outputOrder)
        {
            int count = this.CountCells;
            if (outputOrder == SortOrder.SortedBy0)
            {
                index0List = new List<int>(count);
                index1List = new List<int>(count);
                valList = new List<double>(count);
                int[] rowStart = new int[this.sizedim0];
                for (int k = 0; k < count; k++)
                {
                    // The placeholders -1 and 0.0 exist only so that the List indexer can assign
                    // by position. Every one of them is replaced by the scatter loop.
                    index0List.Add(-1);
                    index1List.Add(-1);
                    valList.Add(0.0);
                    rowStart[this.rowIndx[k]]++;
                }
                int previous = rowStart[0];
                rowStart[0] = 0;
                for (int r = 1; r < this.sizedim0; r++)
                {
                    int start = rowStart[r - 1] + previous;
                    previous = rowStart[r];
                    rowStart[r] = start;
                }
                for (int c = 0; c < this.sizedim1; c++)
                {
                    for (int k = this.colBegin[c]; k < this.colBegin[c + 1]; k++)
                    {
                        int target = rowStart[this.rowIndx[k]]++;
                        index1List[target] = c;
                        index0List[target] = this.rowIndx[k];
                        valList[target] = this.val[k];
                    }
                }
                return;
            }
            // Storage order: rowIndx and val are copied directly, and each cell's column is
            // generated from the offsets.
            index0List = new List<int>(this.rowIndx);
            index1List = new List<int>(count);
            valList = new List<double>(this.val);
            for (int c = 0; (c < this.sizedim1) && (index1List.Count < count); c++)
            {
                for (int k = this.colBegin[c]; k < this.colBegin[c + 1]; k++)
                {
                    index1List.Add(c);
                }
            }
        }

        public virtual void ExportToLists(out List<int> index0List, out List<double> valList)
        {
            // A single-row array exports the column of each stored cell, read from colBegin,
            // instead of rowIndx.
            if (this.sizedim0 == 1)
            {
                index0List = ArrayHelpers.OffsetsToIndices(this.colBegin, this.sizedim1);
            }
            else
            {
                index0List = new List<int>(this.rowIndx);
            }
            valList = new List<double>(this.val);
        }

        /// <summary>
        /// Reads a sparse matrix file into this array, replacing its contents. Coordinate files
        /// give their shape through their largest indexes. MatrixMarket files give it in a size
        /// line, and symmetric and skew-symmetric files are expanded. Every format that loads ends
        /// with the same pass: sort by column, then by row, merge duplicates, then rebuild
        /// colBegin.
        /// </summary>
        public virtual void ImportFromFile(string fileName, SparseFileFormat sff, [MarshalAs(UnmanagedType.U1)] bool zeroIndexing)
        {
            IndexBuffer colIndx = null;
            using (StreamReader reader = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read)))
            {
                bool patternOnly = false;
                bool symmetric = false;
                bool skewSymmetric = false;
                double value = 1.0;
                string line = null;
                char[] separator = new char[] { ' ', ',' };
                string[] fields = null;
                int nRows = 0;
                int nCols = 0;
                int row;
                int col;
                if (sff == SparseFileFormat.Coordinate)
                {
                    // The first pass only counts lines to size the buffers. The reader must then
                    // drop its read-ahead buffer and seek back to the start, or the second pass
                    // would begin mid-file.
                    int lineCount = 0;
                    while (reader.ReadLine() != null)
                    {
                        lineCount++;
                    }
                    reader.DiscardBufferedData();
                    reader.BaseStream.Seek(0L, SeekOrigin.Begin);
                    UnmanagedDoubleList values = this.val;
                    // New buffers are made only when the current value buffer is missing or too
                    // small. Otherwise the existing ones are cleared and reused.
                    if ((values == null) || (lineCount > values.Capacity))
                    {
                        // Capacity is the line count, which bounds the number of entries because
                        // each line holds at most one.
                        ulong capacity = (ulong)lineCount;
                        this.rowIndx = new IndexBuffer(capacity);
                        this.val = new UnmanagedDoubleList(capacity);
                    }
                    else
                    {
                        this.rowIndx.Clear();
                        this.val.Clear();
                    }
                    colIndx = new IndexBuffer((ulong)lineCount);
                    bool firstLine = true;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (firstLine)
                        {
                            // The first line decides the format for the whole file. Two fields
                            // mean pattern-only, so every value stays at 1.0. Otherwise, the third
                            // field is the value. A count of 4 keeps any extra text in a fourth
                            // field, which is ignored.
                            fields = line.Split(separator, 4, StringSplitOptions.RemoveEmptyEntries);
                            if (fields.Length == 2)
                            {
                                patternOnly = true;
                            }
                            else
                            {
                                value = double.Parse(fields[2]);
                            }
                            firstLine = false;
                        }
                        else if (patternOnly)
                        {
                            fields = line.Split(separator, 3, StringSplitOptions.RemoveEmptyEntries);
                        }
                        else
                        {
                            fields = line.Split(separator, 4, StringSplitOptions.RemoveEmptyEntries);
                            value = double.Parse(fields[2]);
                        }
                        // int.Parse throws FormatException on a malformed index, and the fields
                        // array is indexed without checking its length first.
                        row = int.Parse(fields[0]);
                        col = int.Parse(fields[1]);
                        // With one-based input, the indexes are shifted down by one. Example: the
                        // line "3 5 2.5" stores row 2 and column 4, and raises the shape to at
                        // least 3 rows and 5 columns.
                        if (zeroIndexing)
                        {
                            if ((row < 0) || (col < 0))
                            {
                                throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                            }
                            this.rowIndx.Add(row);
                            colIndx.Add(col);
                            nRows = Math.Max(nRows, row + 1);
                            nCols = Math.Max(nCols, col + 1);
                        }
                        else
                        {
                            if ((row <= 0) || (col <= 0))
                            {
                                throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                            }
                            this.rowIndx.Add(row - 1);
                            colIndx.Add(col - 1);
                            nRows = Math.Max(nRows, row);
                            nCols = Math.Max(nCols, col);
                        }
                        this.val.Add(value);
                    }
                    // colBegin is rebuilt only when the column count changes. The final pass
                    // writes slots 1 and onward, and slot 0 stays 0.
                    if (nCols != this.sizedim1)
                    {
                        this.sizedim1 = nCols;
                        this.colBegin = new int[nCols + 1];
                    }
                    // The row count is the largest row seen plus one, whatever the previous shape
                    // was.
                    this.sizedim0 = nRows;
                }
                else if ((sff == SparseFileFormat.MatrixMarket) || (sff == SparseFileFormat.MatrixMarketNoHeader))
                {
                    // The header must read "%%MatrixMarket matrix coordinate <field> <symmetry>".
                    // The marker token is compared case-sensitively and the rest without regard to
                    // case. Complex fields and hermitian symmetry are rejected with
                    // FormatException.
                    if (sff == SparseFileFormat.MatrixMarket)
                    {
                        line = reader.ReadLine();
                        if (line == null)
                        {
                            throw new FormatException("Error reading matrix data file");
                        }
                        fields = line.Split(separator, 6, StringSplitOptions.RemoveEmptyEntries);
                        if ((fields[0] != "%%MatrixMarket") || (fields[1].ToLower() != "matrix") || (fields[2].ToLower() != "coordinate") || (fields[3].ToLower() == "complex") || (fields[4].ToLower() == "hermitian"))
                        {
                            throw new FormatException("Error reading matrix data file");
                        }
                        // A pattern field means the entries carry no values. The first data line
                        // below can also switch to pattern mode when it holds only two fields.
                        patternOnly = (fields[3].ToLower() == "pattern") || patternOnly;
                        if (fields[4].ToLower() == "symmetric")
                        {
                            symmetric = true;
                        }
                        else
                        {
                            skewSymmetric = (fields[4].ToLower() == "skew-symmetric") || skewSymmetric;
                        }
                    }
                    // Skips comment lines, which start with '%'. The first line that is not a
                    // comment must be the size line.
                    do
                    {
                        line = reader.ReadLine();
                        if (line == null)
                        {
                            throw new FormatException("Error reading matrix data file");
                        }
                    }
                    while (line[0] == '%');
                    // The size line gives rows, columns and entry count. The check below rejects a
                    // zero or negative value in any of the three.
                    fields = line.Split(separator, 4, StringSplitOptions.RemoveEmptyEntries);
                    nRows = int.Parse(fields[0]);
                    nCols = int.Parse(fields[1]);
                    int nEntries = int.Parse(fields[2]);
                    if ((nRows <= 0) || (nCols <= 0) || (nEntries <= 0))
                    {
                        throw new InvalidDataException();
                    }
                    // Symmetric and skew-symmetric files store each off-diagonal entry twice, once
                    // for each triangle, so their buffers get twice the entry count.
                    if (!symmetric && !skewSymmetric)
                    {
                        UnmanagedDoubleList values = this.val;
                        if ((values == null) || (nEntries > values.Capacity))
                        {
                            ulong capacity = (ulong)nEntries;
                            this.val = new UnmanagedDoubleList(capacity);
                            this.rowIndx = new IndexBuffer(capacity);
                        }
                        else
                        {
                            this.rowIndx.Clear();
                            this.val.Clear();
                        }
                    }
                    else
                    {
                        UnmanagedDoubleList values = this.val;
                        if ((values == null) || ((nEntries * 2) > values.Capacity))
                        {
                            ulong capacity = (ulong)(nEntries * 2);
                            this.val = new UnmanagedDoubleList(capacity);
                            this.rowIndx = new IndexBuffer(capacity);
                        }
                        else
                        {
                            this.rowIndx.Clear();
                            this.val.Clear();
                        }
                    }
                    // Unlike the coordinate format, the shape comes from the size line, and every
                    // entry is checked against it below.
                    if (nCols != this.sizedim1)
                    {
                        this.colBegin = new int[nCols + 1];
                    }
                    this.sizedim0 = nRows;
                    this.sizedim1 = nCols;
                    if (!symmetric && !skewSymmetric)
                    {
                        colIndx = new IndexBuffer((ulong)nEntries);
                    }
                    else
                    {
                        colIndx = new IndexBuffer((ulong)(nEntries * 2));
                    }
                    // Reads exactly nEntries data lines. A missing line after the first throws
                    // InvalidDataException. The first line's field count decides pattern mode, in
                    // the same way as the coordinate format.
                    for (int entry = 0; entry < nEntries; entry++)
                    {
                        line = reader.ReadLine();
                        if (line == null)
                        {
                            if (entry == 0)
                            {
                                continue;
                            }
                            throw new InvalidDataException();
                        }
                        if (entry == 0)
                        {
                            fields = line.Split(separator, 4, StringSplitOptions.RemoveEmptyEntries);
                            if (fields.Length == 2)
                            {
                                patternOnly = true;
                            }
                            else
                            {
                                value = double.Parse(fields[2]);
                            }
                        }
                        else if (patternOnly)
                        {
                            fields = line.Split(separator, 3, StringSplitOptions.RemoveEmptyEntries);
                        }
                        else
                        {
                            fields = line.Split(separator, 4, StringSplitOptions.RemoveEmptyEntries);
                            value = double.Parse(fields[2]);
                        }
                        // In this format, indexes outside the declared shape throw
                        // ArgumentOutOfRangeException before anything is stored.
                        row = int.Parse(fields[0]);
                        col = int.Parse(fields[1]);
                        if (zeroIndexing)
                        {
                            if ((row < 0) || (col < 0) || (row >= nRows) || (col >= nCols))
                            {
                                throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                            }
                        }
                        else
                        {
                            if ((row <= 0) || (col <= 0) || (row > nRows) || (col > nCols))
                            {
                                throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                            }
                            row--;
                            col--;
                        }
                        colIndx.Add(col);
                        this.rowIndx.Add(row);
                        this.val.Add(value);
                        // Mirrors off-diagonal entries. A symmetric entry (2,0,4.0) also stores
                        // (0,2,4.0); a skew-symmetric one stores (0,2,-4.0). Diagonal entries are
                        // stored only once.
                        if (row != col)
                        {
                            if (symmetric)
                            {
                                colIndx.Add(row);
                                this.rowIndx.Add(col);
                                this.val.Add(value);
                            }
                            else if (skewSymmetric)
                            {
                                colIndx.Add(row);
                                this.rowIndx.Add(col);
                                this.val.Add(-value);
                            }
                        }
                    }
                }
                else
                {
                    // Harwell_Boeing throws NotImplementedException. Any other format returns at
                    // this point, before any buffer or size has been changed.
                    if (sff == SparseFileFormat.Harwell_Boeing)
                    {
                        throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
                    }
                    return;
                }
                // Common final pass for both loading formats. colIndx, rowIndx and val are
                // parallel at this point.
                int lastCol = 0;
                int runStart = 0;
                int count = this.val.Count;
                // Sorts the whole set by column first. The loop below then sorts each run of equal
                // columns by row, as InitFromUnsortedList does.
                ArrayHelpers.SortByKeys(colIndx, this.rowIndx, this.val, 0, count - 1);
                for (int k = 0; k < count; k++)
                {
                    if (colIndx[k] > lastCol)
                    {
                        if (k > (runStart + 1))
                        {
                            ArrayHelpers.SortByKeys(this.rowIndx, this.val, runStart, k - 1);
                        }
                        runStart = k;
                        lastCol = colIndx[k];
                    }
                }
                if (count > (runStart + 1))
                {
                    ArrayHelpers.SortByKeys(this.rowIndx, this.val, runStart, count - 1);
                }
                ArrayHelpers.SumDuplicates(colIndx, this.rowIndx, this.val);
                count = this.CountCells;
                lastCol = 0;
                // Rebuilds the offsets from the sorted column buffer. Skipped columns get the
                // index of the next occupied column as their start, which makes them empty.
                for (int k = 0; k < count; k++)
                {
                    if (colIndx[k] > lastCol)
                    {
                        for (int c = lastCol + 1; c <= colIndx[k]; c++)
                        {
                            this.colBegin[c] = k;
                        }
                        lastCol = colIndx[k];
                    }
                }
                // Columns after the last occupied one are closed at the cell count, so the last
                // slot always equals the number of cells.
                for (int c = lastCol + 1; c <= this.sizedim1; c++)
                {
                    this.colBegin[c] = count;
                }
            }
        }

        /// <summary>
        /// Appends one row's text. When truncation is on, only the first and last maxOutputLength
        /// columns are printed. Example: 10 columns with a limit of 3 print columns 0 to 2, then "
        /// ...4 cols... ", then columns 7 to 9.
        /// </summary>
        private void BuildRowString(StringBuilder sb, int row)
        {
            int maxOutputLength = ArrayInternalSettings.GetMaxOutputLength();
            if (!ArrayInternalSettings.GetTruncateMatrixOutput())
            {
                // With truncation off, the limit becomes the column count. The head loop then
                // prints every column, and the tail loop starts at the column count and prints
                // nothing.
                maxOutputLength = this.sizedim1;
            }
            if (row != 0)
            {
                sb.Append(" ");
            }
            // Each value is read through Get, a binary search, so missing cells print as formatted
            // zeros.
            int headCol = 0;
            if (0 < Math.Min(maxOutputLength, this.sizedim1))
            {
                do
                {
                    string formatted = DoubleOps.FormatVal(this.Get(row, headCol));
                    sb.Append(formatted + " ");
                    headCol++;
                }
                while (headCol < Math.Min(maxOutputLength, this.sizedim1));
            }
            // The marker appears only when more than twice the limit would be printed. Example: 5
            // columns with a limit of 3 give no marker; the tail starts at max(3, 2) = 3, so
            // columns 3 and 4 are printed exactly once.
            int twiceLimit = maxOutputLength * 2;
            int sizedim1 = this.sizedim1;
            if (sizedim1 > twiceLimit)
            {
                sb.Append(string.Format(" ...{0} cols... ", sizedim1 - twiceLimit));
            }
            // The tail never starts before the end of the head, so no column is printed twice.
            int tailCol = Math.Max(maxOutputLength, this.sizedim1 - maxOutputLength);
            if (tailCol < this.sizedim1)
            {
                do
                {
                    string formatted = DoubleOps.FormatVal(this.Get(row, tailCol));
                    sb.Append(formatted + " ");
                    tailCol++;
                }
                while (tailCol < this.sizedim1);
            }
            // Drops the trailing space. Every row except the last ends with ";\n"; the next row
            // then starts with the leading space added above.
            if (row != (this.sizedim0 - 1))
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
        /// Produces text of the form "[a b;\n c d];". Rows use the same head, marker and tail
        /// scheme as columns, with the same limit.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb;
            int maxOutputLength = ArrayInternalSettings.GetMaxOutputLength();
            if (!ArrayInternalSettings.GetTruncateMatrixOutput())
            {
                maxOutputLength = this.sizedim0;
            }
            sb = new StringBuilder();
            sb.Append("[");
            int headRow = 0;
            if (0 < Math.Min(maxOutputLength, this.sizedim0))
            {
                do
                {
                    this.BuildRowString(sb, headRow);
                    headRow++;
                }
                while (headRow < Math.Min(maxOutputLength, this.sizedim0));
            }
            // Rows skipped between the head and the tail are summarised in one marker line, for
            // example " ...4 rows...\n" for 10 rows with a limit of 3.
            int twiceLimit = maxOutputLength * 2;
            int sizedim0 = this.sizedim0;
            if (sizedim0 > twiceLimit)
            {
                sb.Append(string.Format(" ...{0} rows...\n", sizedim0 - twiceLimit));
            }
            int tailRow = Math.Max(maxOutputLength, this.sizedim0 - maxOutputLength);
            if (tailRow < this.sizedim0)
            {
                do
                {
                    this.BuildRowString(sb, tailRow);
                    tailRow++;
                }
                while (tailRow < this.sizedim0);
            }
            sb.Append("];");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the storage position of (i, j). When the cell is absent, it returns the bitwise
        /// complement of the insertion point, the negative convention that Set relies on. Indexes
        /// are not checked here.
        /// </summary>
        internal int FindIndex(int i, int j)
        {
            int index;
            int[] colBegin = this.colBegin;
            int start = colBegin[j];
            index = this.rowIndx.BinarySearch(start, colBegin[j + 1] - start, i, null);
            return index;
        }

        /// <summary>
        /// Vector addressing: on a single-row array idx is a column, and otherwise it is a row in
        /// column 0.
        /// </summary>
        internal double Get(int idx)
        {
            double result;
            if (this.sizedim0 == 1)
            {
                result = this.Get(0, idx);
            }
            else
            {
                result = this.Get(idx, 0);
            }
            return result;
        }

        /// <summary>
        /// Binary search limited to column j's range. An absent cell reads as 0.0. Indexes are not
        /// checked here; the public indexers check them first.
        /// </summary>
        internal double Get(int i, int j)
        {
            int index;
            int[] colBegin = this.colBegin;
            int start = colBegin[j];
            index = this.rowIndx.BinarySearch(start, colBegin[j + 1] - start, i, null);
            if (index >= 0)
            {
                return this.val[index];
            }
            return 0.0;
        }

        internal void Set(int idx, double val)
        {
            if (this.sizedim0 == 1)
            {
                this.Set(0, idx, val);
            }
            else
            {
                this.Set(idx, 0, val);
            }
        }

        /// <summary>
        /// Overwrites a stored cell even when the new value is 0, so the cell stays stored until
        /// RemoveZeros runs. An absent cell with value 0 is skipped. Otherwise, the new cell is
        /// inserted at its sorted position and every later column start moves up by one.
        /// </summary>
        internal void Set(int i, int j, double value)
        {
            int col;
            int[] colBegin;
            int position;
            int insertAt;
            int start;
            // j + 1 is the first column whose start shifts when a cell is inserted into column j.
            int index = j + 1;
            colBegin = this.colBegin;
            start = colBegin[j];
            position = this.rowIndx.BinarySearch(start, colBegin[index] - start, i, null);
            if (position >= 0)
            {
                this.val[position] = value;
            }
            else if (value != 0.0)
            {
                // Example: colBegin [0,2,2,3] and Set(0,1,5) with column 1 empty. The search over
                // positions 2 to 2 returns ~2, so the cell goes in at position 2, and colBegin
                // becomes [0,2,3,4].
                insertAt = ~position;
                this.val.Insert(insertAt, value);
                this.rowIndx.Insert(insertAt, i);
                // Every offset from column j + 1 through the end slot moves up by one. Each insert
                // therefore costs time proportional to the cells and columns after it;
                // AccumulateValue and CommitValues avoid that cost for many writes.
                col = index;
                if (col <= this.sizedim1)
                {
                    do
                    {
                        colBegin = this.colBegin;
                        colBegin[col] = colBegin[col] + 1;
                        col++;
                    }
                    while (col <= this.sizedim1);
                }
            }
        }

        /// <summary>
        /// Column-major position: the same key formula that AccumulateValue and the unsorted loader
        /// use.
        /// </summary>
        private int GetLocationHash(int i, int j)
        {
            return ((this.sizedim0 * j) + i);
        }

        /// <summary>
        /// Wraps column colidx's part of storage, colBegin[colidx] onward for as many cells as the
        /// column holds, in a buffer pair. Those buffers become a sparse vector with sizedim0
        /// entries.
        /// </summary>
        public virtual unsafe ISparseArray<double> GetColSparse(int colidx)
        {
            this.CheckColIndex(colidx);
            int[] colBegin = this.colBegin;
            int start = colBegin[colidx];
            int capacity = colBegin[colidx + 1] - start;
            UnmanagedDoubleList values = new UnmanagedDoubleList(start, this.val.memoryPointer, capacity);
            IndexBuffer rows = new IndexBuffer(start, this.rowIndx.pMem, capacity);
            return new SparseMatrix4(this.sizedim0, rows, values, true);
        }

        /// <summary>
        /// Gathers one row by binary-searching it in every column. The result has shape 1 ×
        /// sizedim1 and is filled in column order, which the insertor requires.
        /// </summary>
        public virtual ISparseArray<double> GetRowSparse(int rowidx)
        {
            this.CheckRowIndex(rowidx);
            SparseMatrix4 result = new SparseMatrix4(1, this.sizedim1);
            using (SortedInsertor insertor = new SortedInsertor(result))
            {
                for (int col = 0; col < this.sizedim1; col++)
                {
                    int start = this.colBegin[col];
                    int length = this.colBegin[col + 1] - start;
                    if (length > 0)
                    {
                        int index = this.rowIndx.BinarySearch(start, length, rowidx, null);
                        if (index >= 0)
                        {
                            insertor.Insert(0, col, this.val[index]);
                        }
                    }
                    else if (this.colBegin[col] == this.CountCells)
                    {
                        // The offsets never decrease, so an empty column that starts at the cell
                        // count means every later column is empty too. Disposing the insertor
                        // closes the columns skipped this way.
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies the requested columns in the given order, so result column k is original column
        /// colsToGet[k]. Example: [2,0] puts column 2 first. The count must be between 1 and
        /// sizedim1, or ArgumentException is thrown.
        /// </summary>
        public virtual unsafe ISparseArray<double> GetColsSparse(IList<int> colsToGet)
        {
            if ((colsToGet.Count <= this.sizedim1) && (colsToGet.Count != 0))
            {
                SparseMatrix4 result = new SparseMatrix4(this.sizedim0, colsToGet.Count);
                // The result's offsets grow as each column's cells are appended. colBegin[k + 1]
                // is the running cell count after column k.
                result.colBegin[0] = 0;
                for (int k = 0; k < colsToGet.Count; k++)
                {
                    int col = colsToGet[k];
                    this.CheckColIndex(col);
                    int start = this.colBegin[col];
                    int capacity = this.colBegin[col + 1] - start;
                    IndexBuffer rows = new IndexBuffer(start, this.rowIndx.pMem, capacity);
                    result.rowIndx.AddRange(rows.pMem, rows.Count);
                    UnmanagedDoubleList values = new UnmanagedDoubleList(start, this.val.memoryPointer, capacity);
                    result.val.AddRange(values.memoryPointer, values.Count);
                    result.colBegin[k + 1] = result.CountCells;
                }
                return result;
            }
            throw new ArgumentException(ArrayExceptStrings.invalidSize);
        }

        /// <summary>
        /// Result row k is original row rowsToGet[k]. The outer loop runs over columns and the
        /// inner loop over requested rows, so cells reach the insertor in column order. The count
        /// must be between 1 and sizedim0.
        /// </summary>
        public virtual ISparseArray<double> GetRowsSparse(IList<int> rowsToGet)
        {
            if ((rowsToGet.Count <= this.sizedim0) && (rowsToGet.Count != 0))
            {
                SparseMatrix4 result = new SparseMatrix4(rowsToGet.Count, this.sizedim1);
                using (SortedInsertor insertor = new SortedInsertor(result))
                {
                    for (int col = 0; col < this.sizedim1; col++)
                    {
                        for (int k = 0; k < rowsToGet.Count; k++)
                        {
                            // Every requested row is range-checked again for each column.
                            int row = rowsToGet[k];
                            this.CheckRowIndex(row);
                            int start = this.colBegin[col];
                            int length = this.colBegin[col + 1] - start;
                            if (length > 0)
                            {
                                int index = this.rowIndx.BinarySearch(start, length, row, null);
                                if (index >= 0)
                                {
                                    insertor.Insert(k, col, this.val[index]);
                                }
                            }
                            else if (this.colBegin[col] == this.CountCells)
                            {
                                // This break leaves only the loop over requested rows. The column
                                // loop goes on to the next column.
                                break;
                            }
                        }
                    }
                }
                return result;
            }
            throw new ArgumentException(ArrayExceptStrings.invalidSize);
        }

        /// <summary>
        /// Addresses a storage position, not a (row, column) pair. Positions outside the stored
        /// range read as 0.0 instead of throwing.
        /// </summary>
        public virtual double GetCellValue(int cellIndex)
        {
            int count = this.val.Count;
            if ((cellIndex >= 0) && (cellIndex < count))
            {
                return this.val[cellIndex];
            }
            return 0.0;
        }

        /// <summary>
        /// Checks both indexes first. It then returns the storage position, or a negative value
        /// when the cell is absent.
        /// </summary>
        public virtual int GetCellIndex(int i, int j)
        {
            int index;
            this.CheckRowIndex(i);
            this.CheckColIndex(j);
            int[] colBegin = this.colBegin;
            int start = colBegin[j];
            index = this.rowIndx.BinarySearch(start, colBegin[j + 1] - start, i, null);
            return index;
        }

        /// <summary>
        /// The number of stored cells in the column, explicit zeros included.
        /// </summary>
        public virtual int ColumnLength(int col)
        {
            int[] colBegin;
            this.CheckColIndex(col);
            colBegin = this.colBegin;
            return (colBegin[col + 1] - colBegin[col]);
        }

        /// <summary>
        /// There is no per-row index, so this scans every stored cell. The cost is proportional to
        /// the total number of cells.
        /// </summary>
        public virtual int RowLength(int row)
        {
            int k;
            int count = 0;
            this.CheckRowIndex(row);
            k = 0;
            if (0 < this.rowIndx.Count)
            {
                do
                {
                    if (this.rowIndx[k] == row)
                    {
                        count++;
                    }
                    k++;
                }
                while (k < this.rowIndx.Count);
            }
            return count;
        }

        /// <summary>
        /// Swaps two rows column by column. In each column, either both rows are stored and their
        /// values swap, or one is stored and its value moves to the other row's sorted position, or
        /// neither is stored. A column's cell count never changes, so colBegin stays as it is.
        /// </summary>
        public virtual void SwapRows(int row1, int row2)
        {
            int index2;
            int index1;
            this.CheckRowIndex(row1);
            this.CheckRowIndex(row2);
            if (row1 != row2)
            {
                int col = 0;
                if (0 < this.sizedim1)
                {
                    do
                    {
                        int[] colBegin = this.colBegin;
                        int start = colBegin[col];
                        int length = colBegin[col + 1] - start;
                        if (length > 0)
                        {
                            IndexBuffer rowIndx = this.rowIndx;
                            index1 = rowIndx.BinarySearch(start, length, row1, null);
                            index2 = rowIndx.BinarySearch(start, length, row2, null);
                            // Only row2 is stored: its value is inserted at row1's sorted
                            // position, and the old cell is then removed. If the insertion landed
                            // at or before the old cell, the old cell has moved up by one.
                            if (index1 < 0)
                            {
                                if (index2 >= 0)
                                {
                                    index1 = ~index1;
                                    this.val.Insert(index1, this.val[index2]);
                                    this.rowIndx.Insert(index1, row1);
                                    if (index1 <= index2)
                                    {
                                        int index = index2 + 1;
                                        this.val.RemoveAt(index);
                                        this.rowIndx.RemoveAt(index);
                                    }
                                    else
                                    {
                                        this.val.RemoveAt(index2);
                                        this.rowIndx.RemoveAt(index2);
                                    }
                                }
                            }
                            else if (index2 >= 0)
                            {
                                // Both rows are stored, so only their values trade places and the
                                // row indexes stay sorted.
                                double row1Value = this.val[index1];
                                this.val[index1] = this.val[index2];
                                this.val[index2] = row1Value;
                            }
                            else
                            {
                                // Example: a column holding rows [1,4], with a swap of rows 4 and
                                // 0. The value for row 4 is inserted at position 0 as row 0,
                                // giving [0,1,4], and then position 2 is removed, giving [0,1].
                                index2 = ~index2;
                                this.val.Insert(index2, this.val[index1]);
                                this.rowIndx.Insert(index2, row2);
                                if (index2 <= index1)
                                {
                                    int index = index1 + 1;
                                    this.val.RemoveAt(index);
                                    this.rowIndx.RemoveAt(index);
                                }
                                else
                                {
                                    this.val.RemoveAt(index1);
                                    this.rowIndx.RemoveAt(index1);
                                }
                            }
                        }
                        else if (this.colBegin[col] == this.CountCells)
                        {
                            break;
                        }
                        col++;
                    }
                    while (col < this.sizedim1);
                }
            }
        }

        /// <summary>
        /// Removes stored zeros in a single pass. removed counts the zeros seen so far, each kept
        /// cell moves back by that many positions, and each column start drops by the zeros in
        /// earlier columns.
        /// </summary>
        public virtual void RemoveZeros()
        {
            int removed = 0;
            int count = this.CountCells;
            for (int i = 0; i < this.sizedim1; i++)
            {
                int[] colBegin = this.colBegin;
                int start = colBegin[i];
                int index = start;
                // start is read before lowering colBegin[i], and colBegin[i + 1] is still
                // unlowered during this column's loop, so both ends of the scan use the original
                // offsets.
                this.colBegin[i] = start - removed;
                while (index < this.colBegin[i + 1])
                {
                    if (this.val[index] != 0.0)
                    {
                        if (removed > 0)
                        {
                            // Example: val [1,0,2 | 0,3] with colBegin [0,3,5]. Value 2 moves to
                            // position 1, column 1's start becomes 2, and value 3 moves to
                            // position 2. The end slot becomes 3 and the two tail cells are cut.
                            int target = index - removed;
                            this.val[target] = this.val[index];
                            this.rowIndx[target] = this.rowIndx[index];
                        }
                    }
                    else
                    {
                        removed++;
                    }
                    index++;
                }
            }
            int sizedim1 = this.sizedim1;
            // The end marker is lowered last, and then the stale tail of removed cells is cut
            // from both buffers.
            this.colBegin[sizedim1] -= removed;
            // Everything from the kept count onward is stale, because every kept cell has already
            // been moved below it.
            int keptCount = count - removed;
            this.val.RemoveRange(keptCount, removed);
            this.rowIndx.RemoveRange(keptCount, removed);
        }

        /// <summary>
        /// Buffers a write without touching storage. The key is the column-major position, so the
        /// sorted dictionary keeps pending writes in column-then-row order. A second call for the
        /// same cell replaces the earlier pending value. Nothing is visible through Get until
        /// CommitValues runs.
        /// </summary>
        public virtual void AccumulateValue(int i, int j, double val)
        {
            if (this.accumVals == null)
            {
                this.accumVals = new SortedDictionary<int, double>();
            }
            this.CheckRowIndex(i);
            this.CheckColIndex(j);
            // Example: with 4 rows, cell (1,2) gets the key 4 * 2 + 1 = 9.
            int key = (this.sizedim0 * j) + i;
            if (this.accumVals.ContainsKey(key))
            {
                this.accumVals[key] = val;
            }
            else
            {
                this.accumVals.Add(key, val);
            }
        }

        /// <summary>
        /// Vector addressing, as in Get(int): a single-row array treats idx as a column, and
        /// otherwise as a row in column 0.
        /// </summary>
        public virtual void AccumulateValue(int idx, double val)
        {
            if (this.sizedim0 == 1)
            {
                this.AccumulateValue(0, idx, val);
            }
            else
            {
                this.AccumulateValue(idx, 0, val);
            }
        }

        /// <summary>
        /// Applies the pending writes by rebuilding all storage. Stored cells without a pending
        /// write are added to the dictionary, storage is cleared, and every entry is reinserted in
        /// key order. Pending values are inserted even when they are 0, so they stay stored. If
        /// nothing is pending, it does nothing.
        /// </summary>
        public virtual void CommitValues()
        {
            if (this.accumVals != null)
            {
                // col is one more than the column of cell k. It advances past every column that
                // ends at or before k, which also skips empty columns.
                int col = 1;
                for (int k = 0; k < this.CountCells; k++)
                {
                    // Example: colBegin [0,2,2,3]. Cells 0 and 1 keep col at 1. At cell 2, col
                    // steps to 2, but 2 is not below colBegin[2], so it steps again to 3, which
                    // places cell 2 in column 2.
                    if (k >= this.colBegin[col])
                    {
                        int lastCol = this.sizedim1;
                        while (col <= lastCol)
                        {
                            col++;
                            if (k < this.colBegin[col])
                            {
                                break;
                            }
                        }
                    }
                    int cellKey = (this.sizedim0 * (col - 1)) + this.rowIndx[k];
                    // Pending writes take precedence. A stored value is added only when no write
                    // is pending for that cell.
                    if (!this.accumVals.ContainsKey(cellKey))
                    {
                        this.accumVals.Add(cellKey, this.val[k]);
                    }
                }
                // Storage is cleared only after every stored cell has been copied into the
                // dictionary, so old values are not lost.
                this.rowIndx.Clear();
                this.val.Clear();
                System.Array.Clear(this.colBegin, 0, this.sizedim1 + 1);
                // Capacity is rounded up to a multiple of 131072, the same rounding the
                // constructors use.
                this.rowIndx.Capacity = ((this.accumVals.Count + 0x1ffff) & -131072);
                this.val.Capacity = ((this.accumVals.Count + 0x1ffff) & -131072);
                using (SortedInsertor insertor = new SortedInsertor(this))
                {
                    foreach (int key in this.accumVals.Keys)
                    {
                        int rows = this.sizedim0;
                        // Decodes the key back into a cell. With 4 rows, key 9 gives row 9 % 4 = 1
                        // and column 9 / 4 = 2. Ascending keys arrive in column order, which the
                        // insertor requires.
                        insertor.Insert(key % rows, key / rows, this.accumVals[key]);
                    }
                    this.accumVals = null;
                }
            }
        }

        /// <summary>
        /// Reads the entries' values in enumeration order, after checking each entry's indexes, and
        /// wraps them in a new sparse array built from that list.
        /// </summary>
        public virtual IArray<double> GetEntries(IEnumerable<IArrayEntry> entries)
        {
            List<double> valList = new List<double>();
            using (IEnumerator<IArrayEntry> enumerator = entries.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IArrayEntry item = enumerator.Current;
                    int row = item.Row;
                    int col = item.Col;
                    this.CheckRowIndex(row);
                    this.CheckColIndex(col);
                    valList.Add(this.Get(item.Row, item.Col));
                }
            }
            return new SparseMatrix4(valList);
        }

        /// <summary>
        /// Writes the same value to each entry through Set. If a later entry fails its range check,
        /// the writes made for earlier entries stay in place.
        /// </summary>
        public virtual void SetEntries(double value, IEnumerable<IArrayEntry> entries)
        {
            using (IEnumerator<IArrayEntry> enumerator = entries.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IArrayEntry item = enumerator.Current;
                    int row = item.Row;
                    int col = item.Col;
                    this.CheckRowIndex(row);
                    this.CheckColIndex(col);
                    this.Set(item.Row, item.Col, value);
                }
            }
        }

        /// <summary>
        /// A new enumerator is created on each access. Each row it yields is a fresh deep slice.
        /// </summary>
        public virtual IEnumerable<IArray<double>> Rows
        {
            get
            {
                return new RowEnumerator(this);
            }
        }

        public virtual IEnumerable<IArray<double>> Cols
        {
            get
            {
                return new ColEnumerator(this);
            }
        }

        public virtual IEnumerable<ArrayEntry<double>> Elements
        {
            get
            {
                return new SparseArrayElementEnumerator(this);
            }
        }

        public virtual IEnumerable<ArrayEntry<double>> ColumnElements(int colidx)
        {
            this.CheckColIndex(colidx);
            return new SparseArrayColumnEnumerator(colidx, this);
        }

        public virtual IEnumerable<ArrayEntry<double>> RowElements(int rowidx)
        {
            this.CheckRowIndex(rowidx);
            return new SparseArrayRowEnumerator(rowidx, this);
        }

        public virtual IEnumerable<IArray<double>> AlongDim(int dim)
        {
            throw new NotImplementedException();
        }

        public virtual IEnumerator<double> GetEnumerator()
        {
            return new SparseArrayEnumerator(this);
        }

        public virtual IEnumerator GetEnumeratorObj()
        {
            SparseArrayEnumerator enumerator = new SparseArrayEnumerator(this);
            return enumerator;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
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

        void ICollection.CopyTo(System.Array arr, int startIndex)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }

        /// <summary>
        /// The IList and ICollection mutators and search members throw NotImplementedException,
        /// which matches IsFixedSize being true.
        /// </summary>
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
        /// This is the logical element count, size0 × size1, zeros included, not the number of
        /// stored cells.
        /// </summary>
        public virtual int Count
        {
            get
            {
                return (this.size0 * this.size1);
            }
        }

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

        void ICollection<double>.Add(double val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        void ICollection<double>.Clear()
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        [return: MarshalAs(UnmanagedType.U1)]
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

        [return: MarshalAs(UnmanagedType.U1)]
        bool ICollection<double>.Remove(double val)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        void IList<double>.RemoveAt(int index)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        /// <summary>
        /// Checks both indexes, then reads or writes exactly as the two-index indexer does.
        /// </summary>
        public virtual double this[IArrayEntry entry]
        {
            get
            {
                int row = entry.Row;
                int col = entry.Col;
                this.CheckRowIndex(row);
                this.CheckColIndex(col);
                return this.Get(row, col);
            }
            set
            {
                int row = entry.Row;
                int col = entry.Col;
                this.CheckRowIndex(row);
                this.CheckColIndex(col);
                this.Set(row, col, value);
            }
        }

        /// <summary>
        /// Vectors take one index and matrices take two. A 1×1 array counts as a vector, so it
        /// needs exactly one index.
        /// </summary>
        public virtual double this[IList<int> indices]
        {
            get
            {
                // Both the vector test and the index-count check happen before any read, so a
                // wrong count throws ArgumentException.
                if ((this.sizedim0 == 1) || (this.sizedim1 == 1))
                {
                    if (indices.Count != 1)
                    {
                        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                    }
                    return this[indices[0]];
                }
                if (indices.Count != 2)
                {
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                }
                return this[indices[0], indices[1]];
            }
            set
            {
                if ((this.sizedim0 == 1) || (this.sizedim1 == 1))
                {
                    if (indices.Count != 1)
                    {
                        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                    }
                    this[indices[0]] = value;
                }
                else
                {
                    if (indices.Count != 2)
                    {
                        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                    }
                    this[indices[0], indices[1]] = value;
                }
            }
        }

        /// <summary>
        /// Only vectors support a single index. On a single-row array idx is a column; on a
        /// single-column array it is a row.
        /// </summary>
        public virtual double this[int idx]
        {
            get
            {
                if ((this.sizedim0 == 1) || (this.sizedim1 == 1))
                {
                    double result;
                    this.CheckIndex(idx);
                    if (this.sizedim0 == 1)
                    {
                        result = this.Get(0, idx);
                    }
                    else
                    {
                        result = this.Get(idx, 0);
                    }
                    return result;
                }
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            }
            set
            {
                if ((this.sizedim0 == 1) || (this.sizedim1 == 1))
                {
                    this.CheckIndex(idx);
                    if (this.sizedim0 == 1)
                    {
                        this.Set(0, idx, value);
                    }
                    else
                    {
                        this.Set(idx, 0, value);
                    }
                }
                else
                {
                    throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
                }
            }
        }

        public virtual double this[int idx0, int idx1]
        {
            get
            {
                this.CheckRowIndex(idx0);
                this.CheckColIndex(idx1);
                return this.Get(idx0, idx1);
            }
            set
            {
                this.CheckRowIndex(idx0);
                this.CheckColIndex(idx1);
                this.Set(idx0, idx1, value);
            }
        }

        /// <summary>
        /// A slice list for a vector has one slice, mapped onto the long axis, while the short axis
        /// is fixed at 0. Each slice's Start and Stop receive that axis's length.
        /// </summary>
        public virtual IArray<double> GetSliceDeep(IList<ISlice> slices)
        {
            if ((this.sizedim0 == 1) || (this.sizedim1 == 1))
            {
                if (slices.Count != 1)
                {
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                }
                ISlice slice = slices[0];
                if (this.sizedim0 == 1)
                {
                    return this.GetSliceDeep(0, 0, 1, slice.Start(this.size1), slice.Stop(this.size1), slice.Step());
                }
                return this.GetSliceDeep(slice.Start(this.size0), slice.Stop(this.size0), slice.Step(), 0, 0, 1);
            }
            // For a matrix, the slice count must equal NumDim.
            if (slices.Count != this.NumDim)
            {
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
            }
            ISlice rowSlice = slices[0];
            ISlice colSlice = slices[1];
            return this.GetSliceDeep(rowSlice.Start(this.size0), rowSlice.Stop(this.size0), rowSlice.Step(), colSlice.Start(this.size1), colSlice.Stop(this.size1), colSlice.Step());
        }

        /// <summary>
        /// Copies a strided sub-block into a new sparse array. Negative bounds count from the end,
        /// and the last index is inclusive. Example: with 10 rows, -3 to -1 gives rows 7 to 9, and
        /// 0 to 9 with step 2 gives rows 0, 2, 4, 6 and 8.
        /// </summary>
        public virtual IArray<double> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            int sizedim0 = this.sizedim0;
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
            int sizedim1 = this.sizedim1;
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
            ArrayHelpers.CheckSliceRange(rowFirst, rowLast, stepRow, sizedim0, colFirst, colLast, stepCol, sizedim1);
            // Inclusive count: (last - first) / step + 1. With a negative step, both parts are
            // negative, so the quotient is still positive.
            int rowCount = ((rowLast - rowFirst) / stepRow) + 1;
            int colCount = ((colLast - colFirst) / stepCol) + 1;
            SparseMatrix4 result = new SparseMatrix4(rowCount, colCount);
            using (SortedInsertor insertor = new SortedInsertor(result))
            {
                int col = colFirst;
                for (int c = 0; c < colCount; c++)
                {
                    int begin = this.colBegin[col];
                    int end = this.colBegin[col + 1];
                    // Empty source columns are skipped, and the matching result columns stay
                    // empty.
                    if (begin < end)
                    {
                        int row = rowFirst;
                        if (stepRow > 0)
                        {
                            // Forward merge: k only moves forward through the column's sorted rows
                            // as the target row grows. Once k reaches the end, no later target row
                            // is stored, so the loop stops.
                            int k = begin;
                            for (int r = 0; r < rowCount; r++)
                            {
                                while (this.rowIndx[k] < row)
                                {
                                    k++;
                                    if (k >= end)
                                    {
                                        break;
                                    }
                                }
                                if (k >= end)
                                {
                                    break;
                                }
                                // A stored cell is copied only when it sits exactly on the target
                                // row and IsNull returns false for its value.
                                if ((this.rowIndx[k] == row) && !this.IsNull(this.val[k]))
                                {
                                    insertor.Insert(r, c, this.val[k]);
                                }
                                row += stepRow;
                            }
                        }
                        else
                        {
                            // A negative step walks the column backwards from its last cell.
                            // Example: first 9, last 0 and step -3 give rows 9, 6, 3 and 0, which
                            // become result rows 0 to 3.
                            int k = end - 1;
                            for (int r = 0; r < rowCount; r++)
                            {
                                while (this.rowIndx[k] > row)
                                {
                                    k--;
                                    if (k < begin)
                                    {
                                        break;
                                    }
                                }
                                if (k < begin)
                                {
                                    break;
                                }
                                if ((this.rowIndx[k] == row) && !this.IsNull(this.val[k]))
                                {
                                    insertor.Insert(r, c, this.val[k]);
                                }
                                row += stepRow;
                            }
                        }
                    }
                    col += stepCol;
                }
            }
            return result;
        }

        /// <summary>
        /// Unit-step form of the six-argument slice. Both bounds are inclusive.
        /// </summary>
        public virtual IArray<double> GetSliceDeep(int firstRow, int maxRow, int firstCol, int maxCol)
        {
            return this.GetSliceDeep(firstRow, maxRow, 1, firstCol, maxCol, 1);
        }

        public virtual IArray<double> GetSliceDeep(int firstIndex, int lastIndex)
        {
            return this.GetSliceDeep(firstIndex, lastIndex, 1);
        }

        /// <summary>
        /// Vector slice: lists the selected indexes and reuses GetRowsSparse or GetColsSparse.
        /// Example: first 1, last 7 and step 3 select 1, 4 and 7.
        /// </summary>
        public virtual IArray<double> GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            int sizedim;
            if ((this.sizedim0 != 1) && (this.sizedim1 != 1))
            {
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            }
            if (this.sizedim1 == 1)
            {
                sizedim = this.sizedim0;
            }
            else
            {
                sizedim = this.sizedim1;
            }
            long length = sizedim;
            int first = firstIndex;
            if (firstIndex < 0)
            {
                first = ((int)length) + firstIndex;
            }
            int last = lastIndex;
            if (lastIndex < 0)
            {
                last = ((int)length) + lastIndex;
            }
            ArrayHelpers.CheckSliceRange(first, last, step, length);
            int count = ((last - first) / step) + 1;
            List<int> index0List = new List<int>(count);
            int index = first;
            for (int k = 0; k < count; k++)
            {
                index0List.Add(index);
                index += step;
            }
            // A single-column array selects rows; a single-row array selects columns.
            if (this.sizedim1 == 1)
            {
                return this.GetRowsSparse(index0List);
            }
            return this.GetColsSparse(index0List);
        }

        /// <summary>
        /// The GetSlice overloads all throw NotImplementedException, so only the deep slice forms
        /// are available on this type.
        /// </summary>
        public virtual IArray<double> GetSlice(IList<ISlice> slices)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        public virtual IArray<double> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        public virtual IArray<double> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        public virtual IArray<double> GetSlice(int firstIndex, int lastIndex, int step)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        public virtual IArray<double> GetSlice(int firstIndex, int lastIndex)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        /// <summary>
        /// Assigns one value to every position of a strided block. Each position is buffered
        /// through AccumulateValue, and one CommitValues then rebuilds storage a single time.
        /// Assigning 0 leaves explicit zero cells stored.
        /// </summary>
        public virtual void SetSlice(double value, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            int sizedim0 = this.sizedim0;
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
            int sizedim1 = this.sizedim1;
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
            ArrayHelpers.CheckSliceRange(rowFirst, rowLast, stepRow, sizedim0, colFirst, colLast, stepCol, sizedim1);
            int rowCount = ((rowLast - rowFirst) / stepRow) + 1;
            int colCount = ((colLast - colFirst) / stepCol) + 1;
            int row = rowFirst;
            for (int r = 0; r < rowCount; r++)
            {
                int col = colFirst;
                for (int c = 0; c < colCount; c++)
                {
                    // Bounds were already checked as a whole by CheckSliceRange, and
                    // AccumulateValue checks each cell again.
                    this.AccumulateValue(row, col, value);
                    col += stepCol;
                }
                row += stepRow;
            }
            // Also applies any writes that were buffered before this call.
            this.CommitValues();
        }

        /// <summary>
        /// Copies arr into the strided block. arr is read at slice coordinates (r, c), starting at
        /// 0, so it needs at least rowCount × colCount entries.
        /// </summary>
        public virtual void SetSlice(IArray<double> arr, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            int sizedim0 = this.sizedim0;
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
            int sizedim1 = this.sizedim1;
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
            ArrayHelpers.CheckSliceRange(rowFirst, rowLast, stepRow, sizedim0, colFirst, colLast, stepCol, sizedim1);
            int rowCount = ((rowLast - rowFirst) / stepRow) + 1;
            int colCount = ((colLast - colFirst) / stepCol) + 1;
            int row = rowFirst;
            for (int r = 0; r < rowCount; r++)
            {
                int col = colFirst;
                for (int c = 0; c < colCount; c++)
                {
                    // Every source value, including 0, is buffered, so zeros in arr become stored
                    // cells after the commit.
                    double item = arr[r, c];
                    this.AccumulateValue(row, col, item);
                    col += stepCol;
                }
                row += stepRow;
            }
            this.CommitValues();
        }

        /// <summary>
        /// Vector slice assignment maps the single slice onto the long axis, the same way
        /// GetSliceDeep does.
        /// </summary>
        public virtual void SetSlice(double value, IList<ISlice> slices)
        {
            if ((this.sizedim0 == 1) || (this.sizedim1 == 1))
            {
                if (slices.Count != 1)
                {
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                }
                ISlice slice = slices[0];
                if (this.sizedim0 == 1)
                {
                    this.SetSlice(value, 0, 0, 1, slice.Start(this.size1), slice.Stop(this.size1), slice.Step());
                }
                else
                {
                    this.SetSlice(value, slice.Start(this.size0), slice.Stop(this.size0), slice.Step(), 0, 0, 1);
                }
                return;
            }
            if (slices.Count != this.NumDim)
            {
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
            }
            ISlice rowSlice = slices[0];
            ISlice colSlice = slices[1];
            this.SetSlice(value, rowSlice.Start(this.size0), rowSlice.Stop(this.size0), rowSlice.Step(), colSlice.Start(this.size1), colSlice.Stop(this.size1), colSlice.Step());
        }

        public virtual void SetSlice(IArray<double> arr, IList<ISlice> slices)
        {
            if ((this.sizedim0 == 1) || (this.sizedim1 == 1))
            {
                if (slices.Count != 1)
                {
                    throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
                }
                ISlice slice = slices[0];
                if (this.sizedim0 == 1)
                {
                    this.SetSlice(arr, 0, 0, 1, slice.Start(this.size1), slice.Stop(this.size1), slice.Step());
                }
                else
                {
                    this.SetSlice(arr, slice.Start(this.size0), slice.Stop(this.size0), slice.Step(), 0, 0, 1);
                }
                return;
            }
            if (slices.Count != this.NumDim)
            {
                throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
            }
            ISlice rowSlice = slices[0];
            ISlice colSlice = slices[1];
            this.SetSlice(arr, rowSlice.Start(this.size0), rowSlice.Stop(this.size0), rowSlice.Step(), colSlice.Start(this.size1), colSlice.Stop(this.size1), colSlice.Step());
        }

        public virtual void SetSlice(double value, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            this.SetSlice(value, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        public virtual void SetSlice(IArray<double> arr, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            this.SetSlice(arr, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        /// <summary>
        /// A one-axis form for vectors only. Matrices throw NotImplementedException.
        /// </summary>
        public virtual void SetSlice(double value, int firstIndex, int lastIndex, int step)
        {
            if ((this.sizedim0 != 1) && (this.sizedim1 != 1))
            {
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            }
            if (this.sizedim1 == 1)
            {
                this.SetSlice(value, firstIndex, lastIndex, step, 0, 0, 1);
            }
            else
            {
                this.SetSlice(value, 0, 0, 1, firstIndex, lastIndex, step);
            }
        }

        public virtual void SetSlice(IArray<double> arr, int firstIndex, int lastIndex, int step)
        {
            if ((this.sizedim0 != 1) && (this.sizedim1 != 1))
            {
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            }
            if (this.sizedim1 == 1)
            {
                this.SetSlice(arr, firstIndex, lastIndex, step, 0, 0, 1);
            }
            else
            {
                this.SetSlice(arr, 0, 0, 1, firstIndex, lastIndex, step);
            }
        }

        public virtual void SetSlice(double value, int firstIndex, int lastIndex)
        {
            this.SetSlice(value, firstIndex, lastIndex, 1);
        }

        public virtual void SetSlice(IArray<double> arr, int firstIndex, int lastIndex)
        {
            this.SetSlice(arr, firstIndex, lastIndex, 1);
        }

        /// <summary>
        /// Appends every stored cell of this array to arr at its column-major position, row +
        /// sizedim0 × col. Example: with 3 rows, cell (2,1) goes to position 5. Columns are visited
        /// in order with rows ascending, so positions arrive in increasing order.
        /// </summary>
        internal void Flatten(SparseArrayBase4 arr)
        {
            this.CheckDim();
            using (SortedInsertor insertor = new SortedInsertor(arr))
            {
                for (int col = 0; col < this.sizedim1; col++)
                {
                    for (int k = this.colBegin[col]; k < this.colBegin[col + 1]; k++)
                    {
                        // The int product is formed without a range check.
                        int index = (this.sizedim0 * col) + this.rowIndx[k];
                        insertor.Insert(index, this.val[k]);
                    }
                }
            }
        }

        /// <summary>
        /// Same result as Densify.
        /// </summary>
        public virtual IArray<double> ToDenseArray()
        {
            return this.Densify();
        }

        /// <summary>
        /// The dense array of the same shape (NewDenseArray), with the stored cells written in.
        /// </summary>
        public virtual IArray<double> Densify()
        {
            return ArrayHelpers.Densify(this.NewDenseArray(this.sizedim0, this.sizedim1), this.sizedim1, this.colBegin, this.rowIndx, this.val, false);
        }

        /// <summary>
        /// The copy shares val, rowIndx and colBegin with this array, so a later Set on either one
        /// changes both. Deepen gives an array buffers of its own.
        /// </summary>
        public virtual IArray<double> CopyShallow()
        {
            SparseMatrix4 result = new SparseMatrix4();
            result.sizedim0 = this.sizedim0;
            result.sizedim1 = this.sizedim1;
            result.val = this.val;
            result.rowIndx = this.rowIndx;
            result.colBegin = this.colBegin;
            return result;
        }

        public virtual IArray<double> CopyDeep()
        {
            return new SparseMatrix4(this);
        }

        /// <summary>
        /// Replaces all three buffers with new ones built from the current contents; colBegin is
        /// copied element by element. After this, changes to a shallow copy no longer reach this
        /// array.
        /// </summary>
        public virtual void Deepen()
        {
            UnmanagedDoubleList values = new UnmanagedDoubleList(this.val);
            IndexBuffer rowIndx = new IndexBuffer(this.rowIndx);
            int[] source = this.colBegin;
            int[] colBeginCopy = new int[source.Length];
            source.CopyTo(colBeginCopy, 0);
            this.val = values;
            this.rowIndx = rowIndx;
            this.colBegin = colBeginCopy;
        }

        /// <summary>
        /// Builds the transpose with a counting sort by row. Original rows become result columns,
        /// and visiting source columns in order keeps rows ascending within each result column.
        /// </summary>
        public virtual IArray<double> TransposeDeep()
        {
            SparseMatrix4 result = new SparseMatrix4(this.sizedim1, this.sizedim0, (this.CountCells + 0x1ffff) & -131072);
            int[] rowStart = new int[this.sizedim0];
            int count = this.CountCells;
            for (int k = 0; k < count; k++)
            {
                // Placeholders give the result the right length so that cells can be written by
                // position. Each one is overwritten by the scatter loop below.
                result.rowIndx.Add(0);
                result.val.Add(0.0);
                rowStart[this.rowIndx[k]]++;
            }
            int offset = 0;
            // Each row's count becomes the start of the matching result column, and rowStart is
            // reused as the next free slot.
            for (int row = 0; row < this.sizedim0; row++)
            {
                result.colBegin[row] = offset;
                offset += rowStart[row];
                rowStart[row] = result.colBegin[row];
            }
            result.colBegin[this.sizedim0] = offset;
            // Example: a 2×3 array with cells (0,0)=a, (1,0)=b and (0,2)=c gives counts [2,1] and
            // result colBegin [0,2,3]. Result column 0 holds rows [0,2] with values [a,c]; column
            // 1 holds row 0 with b.
            for (int col = 0; col < this.sizedim1; col++)
            {
                for (int k = this.colBegin[col]; k < this.colBegin[col + 1]; k++)
                {
                    int target = rowStart[this.rowIndx[k]]++;
                    result.rowIndx[target] = col;
                    result.val[target] = this.val[k];
                }
            }
            return result;
        }

        /// <summary>
        /// Each access builds a new deep transpose.
        /// </summary>
        public virtual IArray<double> T
        {
            get
            {
                return this.TransposeDeep();
            }
        }

        public virtual IArray<double> Transpose()
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        /// <summary>
        /// Returns the main diagonal as a min(rows, cols) × 1 sparse array. Every diagonal value,
        /// including 0, is inserted, so zeros become stored cells. An array with zero rows or
        /// columns returns a 0×0 array.
        /// </summary>
        public virtual IArray<double> Diagonal
        {
            get
            {
                if ((this.sizedim0 != 0) && (this.sizedim1 != 0))
                {
                    this.CheckDim();
                    int sizedim0 = this.sizedim0;
                    int sizedim1 = this.sizedim1;
                    // The diagonal has the length of the shorter dimension, for example 3 for a
                    // 3×5 array.
                    int length = (sizedim0 >= sizedim1) ? sizedim1 : sizedim0;
                    SparseMatrix4 result = new SparseMatrix4(length, 1);
                    using (SortedInsertor insertor = new SortedInsertor(result))
                    {
                        for (int k = 0; k < length; k++)
                        {
                            // Diagonal index k is both row k and column k, so the insertor
                            // receives one cell per column in order.
                            insertor.Insert(k, 0, this.Get(k, k));
                        }
                    }
                    return result;
                }
                return new SparseMatrix4(0, 0);
            }
            // Writes a vector onto the main diagonal using Set's logic inline. Existing cells are
            // overwritten even with 0, absent cells are inserted only for nonzero values, and
            // later column starts shift up. Any other length or shape throws ArgumentException.
            set
            {
                int k;
                int[] colBegin;
                int index;
                int insertAt;
                int start;
                this.CheckDim();
                int sizedim0 = this.sizedim0;
                int sizedim1 = this.sizedim1;
                int length = (sizedim0 >= sizedim1) ? sizedim1 : sizedim0;
                // value can be a row or a column vector, but its length must equal min(rows,
                // cols).
                if (((value.size0 == 1) || (value.size1 == 1)) && (value.Length == length))
                {
                    k = 0;
                    if (0 >= length)
                    {
                        return;
                    }
                    do
                    {
                        double diagValue = value[k];
                        colBegin = this.colBegin;
                        start = colBegin[k];
                        index = this.rowIndx.BinarySearch(start, colBegin[k + 1] - start, k, null);
                        // Searches column k for row k, because diagonal element k lives at (k, k).
                        if (index >= 0)
                        {
                            this.val[index] = diagValue;
                        }
                        else if (diagValue != 0.0)
                        {
                            insertAt = ~index;
                            this.val.Insert(insertAt, diagValue);
                            this.rowIndx.Insert(insertAt, k);
                            // One insert into column k moves the start of every later column and
                            // the end slot up by one, exactly as Set does.
                            for (int i = k + 1; i <= this.sizedim1; i++)
                            {
                                colBegin = this.colBegin;
                                colBegin[i] = colBegin[i] + 1;
                            }
                        }
                        k++;
                    }
                    while (k < length);
                }
                else
                {
                    throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);
                }
            }
        }

        /// <summary>
        /// Cells that are not stored stay at the default 0.0 of the new system array.
        /// </summary>
        public virtual double[,] ToSystemArray()
        {
            this.CheckDim();
            double[,] result = new double[this.sizedim0, this.sizedim1];
            for (int col = 0; col < this.sizedim1; col++)
            {
                for (int k = this.colBegin[col]; k < this.colBegin[col + 1]; k++)
                {
                    result[this.rowIndx[k], col] = this.val[k];
                }
            }
            return result;
        }

        /// <summary>
        /// The flat layout is column-major, with cell (row, col) at row + sizedim0 × col, the same
        /// as Flatten.
        /// </summary>
        public virtual double[] ToFlatSystemArray()
        {
            this.CheckDim();
            int sizedim1 = this.sizedim1;
            double[] result = new double[this.sizedim0 * sizedim1];
            for (int col = 0; col < this.sizedim1; col++)
            {
                int offset = this.sizedim0 * col;
                for (int k = this.colBegin[col]; k < this.colBegin[col + 1]; k++)
                {
                    result[this.rowIndx[k] + offset] = this.val[k];
                }
            }
            return result;
        }

        /// <summary>
        /// Reshapes into a (rows × cols) × 1 column vector using the column-major positions from
        /// Flatten.
        /// </summary>
        public virtual IArray<double> ToVector()
        {
            SparseMatrix4 result = new SparseMatrix4(this.sizedim1 * this.sizedim0, 1);
            this.Flatten(result);
            return result;
        }

        /// <summary>
        /// Releases this class's storage and then runs the base Dispose. When disposing is false,
        /// only the base part runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The finally block runs the base Dispose even when ReleaseStorage throws.
                try
                {
                    this.ReleaseStorage();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        // Nested Types
        protected class SortedInsertor : IDisposable
        {
            // Fields
            private int curCol;
            /// <summary>
            /// curCol and curRow are where the last cell was appended. curCol marks the last column
            /// whose start has been written.
            /// </summary>
            private int curRow;
            /// <summary>
            /// The array being filled. The insertor only appends, so the array's buffers must start
            /// empty for the offsets to be right.
            /// </summary>
            private SparseArrayBase4 curArray;

            // Methods
            public SortedInsertor(SparseArrayBase4 arr)
            {
                // Starts at column 0 and row 0, and sets colBegin[0] to 0 so the first column
                // starts at the beginning of the buffers.
                this.curArray = arr;
                this.curCol = 0;
                this.curRow = 0;
                // The remaining offsets are written only as the columns advance and when the
                // insertor is disposed. Until then, colBegin is not consistent.
                arr.colBegin[0] = 0;
            }

            /// <summary>
            /// Gives every column after the last one used a start equal to the cell count, which
            /// makes them empty and sets the end slot.
            /// </summary>
            private void FillRemainingColumns()
            {
                int count = this.curArray.CountCells;
                for (int col = this.curCol + 1; col <= this.curArray.size1; col++)
                {
                    this.curArray.colBegin[col] = count;
                }
            }

            /// <summary>
            /// Appends without changing any offset. Vector builders use it, and the column-0 range
            /// is closed when the insertor is disposed.
            /// </summary>
            public void Insert(int i, double v)
            {
                this.curArray.val.Add(v);
                this.curArray.rowIndx.Add(i);
            }

            /// <summary>
            /// Appends a cell without checking order. Callers must insert columns in non-decreasing
            /// order with rows ascending inside each column.
            /// </summary>
            public void Insert(int i, int j, double v)
            {
                int count;
                // On a jump to a later column, every column in between gets the current cell count
                // as its start. Example: 3 cells in column 0 followed by a cell in column 2 gives
                // colBegin[1] = colBegin[2] = 3, so column 1 is empty.
                if (j > this.curCol)
                {
                    count = this.curArray.CountCells;
                    for (int col = this.curCol + 1; col <= j; col++)
                    {
                        this.curArray.colBegin[col] = count;
                    }
                    this.curCol = j;
                }
                this.curArray.val.Add(v);
                this.curArray.rowIndx.Add(i);
            }

            /// <summary>
            /// Vector form that checks order. A smaller index throws ArgumentException. An equal
            /// index is accepted, so callers have to merge repeated indexes themselves.
            /// </summary>
            public void TestAndInsert(int i, double v)
            {
                int curRow = this.curRow;
                if (i > curRow)
                {
                    this.curRow = i;
                }
                else if (i < curRow)
                {
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
                }
                this.curArray.val.Add(v);
                this.curArray.rowIndx.Add(i);
            }

            /// <summary>
            /// Checks order: a column below the current one, or a smaller row within the same
            /// column, throws ArgumentException. Equal coordinates are still appended.
            /// </summary>
            public void TestAndInsert(int i, int j, double v)
            {
                int curCol = this.curCol;
                if (j > curCol)
                {
                    int count = this.curArray.CountCells;
                    for (int index = this.curCol + 1; index <= j; index++)
                    {
                        this.curArray.colBegin[index] = count;
                    }
                    this.curCol = j;
                    // Rows start over in each new column, so the first row of a new column may be
                    // below the previous column's last row.
                    this.curRow = 0;
                }
                else if (j < curCol)
                {
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
                }
                int curRow = this.curRow;
                if (i > curRow)
                {
                    this.curRow = i;
                }
                else if (i < curRow)
                {
                    throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
                }
                this.curArray.val.Add(v);
                this.curArray.rowIndx.Add(i);
            }

            /// <summary>
            /// Disposing is what closes the trailing columns. If an insertor is never disposed, the
            /// later colBegin slots keep whatever values they held before.
            /// </summary>
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    this.FillRemainingColumns();
                }
            }

            /// <summary>
            /// GC.SuppressFinalize has no effect here, because no finalizer is declared, but the
            /// call follows the standard dispose pattern.
            /// </summary>
            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        protected class SparseArrayColumnEnumerator : IEnumerator<ArrayEntry<double>>, IEnumerable<ArrayEntry<double>>
        {
            // Fields
            private SparseArrayBase4 sparseArray;
            /// <summary>
            /// col is the column being listed, and indx is a storage position inside that column's
            /// range.
            /// </summary>
            private int col;
            /// <summary>
            /// indx starts one before the column's first cell, so the first MoveNext lands on that
            /// cell.
            /// </summary>
            private int indx;

            // Methods
            private ArrayEntry<double> GetCurrent()
            {
                return new ArrayEntry<double>(this.sparseArray.rowIndx[this.indx], this.col, this.sparseArray.val[this.indx]);
            }

            /// <summary>
            /// The enumerator is also the enumerable, so enumerating the same instance twice
            /// continues from the current position unless Reset is called.
            /// </summary>
            public SparseArrayColumnEnumerator(int colIndex, SparseArrayBase4 sa)
            {
                this.sparseArray = sa;
                this.col = colIndex;
                this.indx = sa.colBegin[colIndex] - 1;
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            public virtual ArrayEntry<double> Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            public virtual void Reset()
            {
                this.indx = this.sparseArray.colBegin[this.col] - 1;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool MoveNext()
            {
                // Moves to the next storage position and reports whether it is still before the
                // column's end offset. An empty column returns false at once.
                int next = this.indx + 1;
                this.indx = next;
                return next < this.sparseArray.colBegin[this.col + 1];
            }

            public virtual IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumeratorObj();
            }

            public virtual IEnumerator<ArrayEntry<double>> GetEnumerator()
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

        protected class SparseArrayRowEnumerator : IEnumerator<ArrayEntry<double>>, IEnumerable<ArrayEntry<double>>
        {
            // Fields
            private SparseArrayBase4 sparseArray;
            /// <summary>
            /// The row is fixed. col is the column reached so far, and indx is the storage position
            /// found in that column.
            /// </summary>
            private int row;
            private int col;
            private int indx;

            // Methods
            public SparseArrayRowEnumerator(int rowIndex, SparseArrayBase4 sa)
            {
                this.sparseArray = sa;
                // Starting at column -1 makes the first MoveNext search column 0.
                this.col = -1;
                this.row = rowIndex;
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }

            public virtual ArrayEntry<double> Current
            {
                get
                {
                    return new ArrayEntry<double>(this.row, this.col, this.sparseArray.val[this.indx]);
                }
            }

            public virtual void Reset()
            {
                this.col = -1;
            }

            /// <summary>
            /// Walks forward through the columns and binary-searches each one for the row until a
            /// stored cell is found. It returns false after the last column, so the cost is one
            /// search per column passed.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool MoveNext()
            {
                this.indx = -1;
                int col = this.col;
                do
                {
                    this.col = col + 1;
                    col = this.col;
                    if (col >= this.sparseArray.size1)
                    {
                        return false;
                    }
                    int[] colBegin = this.sparseArray.colBegin;
                    int start = colBegin[col];
                    // A negative result means the row is absent from this column, and the loop
                    // tries the next column.
                    this.indx = this.sparseArray.rowIndx.BinarySearch(start, colBegin[col + 1] - start, this.row, null);
                }
                while (this.indx < 0);
                return true;
            }

            public virtual IEnumerator GetEnumeratorObject()
            {
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumeratorObject();
            }

            public virtual IEnumerator<ArrayEntry<double>> GetEnumerator()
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

        protected class SparseArrayEnumerator : IEnumerator<double>
        {
            // Fields
            private int iCurRow;
            /// <summary>
            /// Dense traversal: iCurRow and iCurCol step through every position, including zeros,
            /// and each value is read through Get.
            /// </summary>
            private int iCurCol;
            private SparseArrayBase4 curArray;

            // Methods
            private double GetCurrent()
            {
                return this.curArray.Get(this.iCurRow, this.iCurCol);
            }

            /// <summary>
            /// Both indexes start at -1. The first MoveNext recognises that pair and moves to (0,
            /// 0).
            /// </summary>
            public SparseArrayEnumerator(SparseArrayBase4 arr)
            {
                this.curArray = arr;
                this.iCurRow = -1;
                this.iCurCol = -1;
            }

            public virtual void Reset()
            {
                this.iCurRow = -1;
                this.iCurCol = -1;
            }

            /// <summary>
            /// Column-major order: rows advance first, then the column. For a 2×2 array the visits
            /// are (0,0), (1,0), (0,1), (1,1), and the next call returns false because the column
            /// reaches 2.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool MoveNext()
            {
                if ((this.iCurRow == -1) && (this.iCurCol == -1))
                {
                    this.iCurRow = 0;
                    this.iCurCol = 0;
                }
                else
                {
                    int row = this.iCurRow;
                    // After the last row, the column advances and the row goes back to 0.
                    // Enumeration ends when the column passes size1.
                    if (row == (this.curArray.size0 - 1))
                    {
                        this.iCurCol++;
                        this.iCurRow = 0;
                    }
                    else
                    {
                        this.iCurRow = row + 1;
                    }
                }
                return this.iCurCol < this.curArray.size1;
            }

            public virtual double Current
            {
                get
                {
                    return this.curArray.Get(this.iCurRow, this.iCurCol);
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    double current = this.curArray.Get(this.iCurRow, this.iCurCol);
                    return current;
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

        protected class RowEnumerator : IEnumerator<IArray<double>>, IEnumerable<IArray<double>>
        {
            // Fields
            private int iCurRow;
            /// <summary>
            /// The last column index, fixed when the enumerator is created, so each row slice spans
            /// columns 0 to maxCol inclusive.
            /// </summary>
            private int maxCol;
            private IArray<double> curArray;

            // Methods
            private IArray<double> GetCurrent()
            {
                // Builds a new deep slice of the current row on every access, so reading Current
                // twice returns two separate arrays.
                int row = this.iCurRow;
                return this.curArray.GetSliceDeep(row, row, 0, this.maxCol);
            }

            /// <summary>
            /// Row -1 means the first MoveNext moves to row 0. Enumeration ends when the row
            /// reaches size0.
            /// </summary>
            public RowEnumerator(IArray<double> arr)
            {
                this.maxCol = arr.size1 - 1;
                this.curArray = arr;
                this.iCurRow = -1;
            }

            public virtual void Reset()
            {
                this.iCurRow = -1;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool MoveNext()
            {
                this.iCurRow++;
                return this.iCurRow < this.curArray.size0;
            }

            object IEnumerator.Current
            {
                get
                {
                    int row = this.iCurRow;
                    return this.curArray.GetSliceDeep(row, row, 0, this.maxCol);
                }
            }

            public virtual IArray<double> Current
            {
                get
                {
                    int row = this.iCurRow;
                    return this.curArray.GetSliceDeep(row, row, 0, this.maxCol);
                }
            }

            public virtual IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumeratorObj();
            }

            public virtual IEnumerator<IArray<double>> GetEnumerator()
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

        protected class ColEnumerator : IEnumerator<IArray<double>>, IEnumerable<IArray<double>>
        {
            // Fields
            private int maxRow;
            /// <summary>
            /// Mirrors RowEnumerator: maxRow fixes the inclusive row range of each column slice,
            /// and iCurCol starts at -1.
            /// </summary>
            private int iCurCol;
            private IArray<double> curArray;

            // Methods
            private IArray<double> GetCurrent()
            {
                int col = this.iCurCol;
                return this.curArray.GetSliceDeep(0, this.maxRow, col, col);
            }

            /// <summary>
            /// Each Current builds a new sparse slice covering rows 0 to maxRow of the current
            /// column.
            /// </summary>
            public ColEnumerator(IArray<double> arr)
            {
                this.curArray = arr;
                this.maxRow = arr.size0 - 1;
                this.iCurCol = -1;
            }

            public virtual void Reset()
            {
                this.iCurCol = -1;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool MoveNext()
            {
                this.iCurCol++;
                return this.iCurCol < this.curArray.size1;
            }

            object IEnumerator.Current
            {
                get
                {
                    int col = this.iCurCol;
                    return this.curArray.GetSliceDeep(0, this.maxRow, col, col);
                }
            }

            public virtual IArray<double> Current
            {
                get
                {
                    int col = this.iCurCol;
                    return this.curArray.GetSliceDeep(0, this.maxRow, col, col);
                }
            }

            public virtual IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumeratorObj();
            }

            public virtual IEnumerator<IArray<double>> GetEnumerator()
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

        protected class SparseArrayElementEnumerator : IEnumerator<ArrayEntry<double>>, IEnumerable<ArrayEntry<double>>
        {
            // Fields
            private SparseArrayBase4 sparseArray;
            /// <summary>
            /// indx walks every storage position in order, and col follows the column that owns the
            /// current position.
            /// </summary>
            private int col;
            private int indx;

            // Methods
            private ArrayEntry<double> GetCurrent()
            {
                return new ArrayEntry<double>(this.sparseArray.rowIndx[this.indx], this.col, this.sparseArray.val[this.indx]);
            }

            /// <summary>
            /// indx starts at -1 so the first MoveNext lands on storage position 0, and col starts
            /// at column 0.
            /// </summary>
            public SparseArrayElementEnumerator(SparseArrayBase4 sa)
            {
                this.sparseArray = sa;
                this.indx = -1;
                this.col = 0;
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            public virtual ArrayEntry<double> Current
            {
                get
                {
                    return this.GetCurrent();
                }
            }

            public virtual void Reset()
            {
                this.indx = -1;
                this.col = 0;
            }

            /// <summary>
            /// Moves to the next stored cell and then advances col past every column that ends at
            /// or before that position, which also skips empty columns. Example: colBegin [0,2,2,3]
            /// puts position 2 in column 2, after passing columns 1 and 2's ends.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool MoveNext()
            {
                int nextCol;
                int col;
                this.indx++;
                int indx = this.indx;
                if (indx >= this.sparseArray.CountCells)
                {
                    return false;
                }
                col = this.col;
                SparseArrayBase4 sparseArray = this.sparseArray;
                // Positions are visited in storage order and the offsets never decrease, so col
                // only ever moves forward.
                if (sparseArray.colBegin[col + 1] <= indx)
                {
                    nextCol = col;
                    do
                    {
                        nextCol++;
                        this.col = nextCol;
                    }
                    while (this.sparseArray.colBegin[this.col + 1] <= this.indx);
                }
                // Once indx is below the cell count, the owning column is always before size1, so
                // this check repeats the end test above.
                return this.col < sparseArray.size1;
            }

            public virtual IEnumerator GetEnumeratorObj()
            {
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumeratorObj();
            }

            public virtual IEnumerator<ArrayEntry<double>> GetEnumerator()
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
