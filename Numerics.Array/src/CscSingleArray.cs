/*
 * Implements a float sparse array in compressed column form by holding its transpose, in
 * compressed row form, in rows. Each member becomes the matching member of rows with row and
 * column indices, sizes, sort orders, slices and entry positions exchanged. Construction first
 * builds that transpose, and the protected constructor takes it over. Because val and both sizes
 * here are copied from rows, Sync must follow any call on rows that can replace its buffers or
 * shape. Arrays that rows returns are turned back into this orientation by Columns, and disposal
 * goes to rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    /// <summary>
    /// Sparse array of floats in compressed column form, with its numeric members (the float
    /// counterpart of SparseArrayBase4 and SparseDoubleArray).
    ///
    /// The columns of an array are the rows of its transpose, so the compressed column storage
    /// of an array (row index of each cell, start of each column, values) is exactly the
    /// compressed row storage of its transpose. The array keeps it that way: rows is its
    /// transpose in the float compressed row class, sharing val, and each member is the compressed
    /// row member with rows and columns exchanged.
    /// </summary>
    [Serializable]
    public abstract class CscSingleArray : SparseArrayBaseSingle, IArray<float>, ISparseArray<float>, INumArray<float>, ISparseNumArray<float>,
        IArrayEnumerable<float>, IArrayAccessor<float>, IElementCompare<float>, IMelvaraInternalsComparer<float>, IMelvaraInternals<float>, IMelvaraInternalsSparse<float>
    {
        /// <summary>
        /// Set by the protected constructor and by ImportFromFile, and disposed together with this
        /// array.
        /// </summary>
        internal SparseNumArray rows;   // the transpose: its rows are the columns of this array

        #region Constructors

        /// <summary>
        /// The array whose transpose is transposed (which it takes over).
        /// </summary>
        protected CscSingleArray(SparseNumArray transposed) : base(0, 0, 0, SparseStorageFormat.ColumnCompressed)
        {
            // The base constructor made a value buffer for a 0x0 shape. It is released here
            // because Sync replaces val with the buffer of the transpose.
            val.Dispose();
            // From here on this array owns the transpose, and Dispose releases it.
            rows = transposed;
            // Without this call val would stay the released buffer and the sizes would stay 0x0.
            Sync();
        }

        /// <summary>
        /// The index lists go in swapped, so the cell at row 2, column 5 of this array becomes row
        /// 5, column 2 of the transpose.
        /// </summary>
        public CscSingleArray(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : this(new CsrSingleGaussElimination(index1List, index0List, valList, listIsSorted)) { }

        /// <summary>
        /// The transpose of an nRows by nCols array is nCols by nRows, so the sizes swap along with
        /// the lists.
        /// </summary>
        public CscSingleArray(int nRows, int nCols, IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : this(new CsrSingleGaussElimination(nCols, nRows, index1List, index0List, valList, listIsSorted)) { }

        /// <summary>
        /// Column vector: its transpose is the row vector the compressed row class makes.
        /// </summary>
        public CscSingleArray(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : this(new CsrSingleGaussElimination(index0List, valList, listIsSorted)) { }

        /// <summary>
        /// A column vector of length size, whose transpose is the row vector that the compressed
        /// row class builds.
        /// </summary>
        public CscSingleArray(int size, IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : this(new CsrSingleGaussElimination(size, index0List, valList, listIsSorted)) { }

        /// <summary>
        /// Copies the non-zero cells of da (a one-dimensional da is one column), column by column.
        /// </summary>
        public CscSingleArray(IArray<float> da) : this(TransposedCells(da)) { }

        /// <summary>
        /// Copy or format conversion: the cells of sa, whatever its storage.
        /// </summary>
        public CscSingleArray(ISparseArray<float> sa) : this(TransposedCells(sa)) { }

        /// <summary>
        /// The transpose is nCols by nRows and reserves the same capacity.
        /// </summary>
        public CscSingleArray(int nRows, int nCols, int capacity) : this(new CsrSingleGaussElimination(nCols, nRows, capacity)) { }

        /// <summary>
        /// A column of length size has a 1 by size transpose.
        /// </summary>
        public CscSingleArray(int size, int capacity) : this(new CsrSingleGaussElimination(1, size, capacity)) { }

        /// <summary>
        /// Builds the transpose of da's cells. A sparse source's exported lists are reused with
        /// their roles swapped, and a dense source is scanned for non-zero values.
        /// </summary>
        private static SparseNumArray TransposedCells(IArray<float> da)
        {
            List<int> i0, i1;
            List<float> v;
            ISparseArray<float> sa = da as ISparseArray<float>;
            if (sa != null)
            {
                // The lists are exported unsorted, so the constructor below is told they are not
                // sorted.
                sa.ExportToLists(out i0, out i1, out v, SortOrder.UnSorted);
                // sa.size1 becomes the row count of the transpose, and each column index in i1
                // becomes a row index there.
                return new CsrSingleGaussElimination(sa.size1, sa.size0, i1, i0, v, false);
            }
            // A source with fewer than two dimensions counts as one column of size0 rows.
            int n0 = da.size0, n1 = (da.NumDim < 2) ? 1 : da.size1;
            i0 = new List<int>(); i1 = new List<int>(); v = new List<float>();
            // The scan runs column by column and, inside a column, row by row. Cells therefore
            // reach the lists ordered by row in the transpose, which justifies the true passed
            // below. For example, [[0,3],[4,0]] yields (1,0,4) and then (0,1,3), and the transpose
            // rows [0,1] come out ascending.
            for (int j = 0; j < n1; j++)
                for (int i = 0; i < n0; i++)
                {
                    float x = (da.NumDim < 2) ? da[i] : da[i, j];
                    // Zeros are skipped. A NaN is kept because NaN != 0 is true.
                    if (x != 0) { i0.Add(i); i1.Add(j); v.Add(x); }
                }
            return new CsrSingleGaussElimination(n1, n0, i1, i0, v, true);
        }

        #endregion

        #region The transpose

        /// <summary>
        /// After a member of rows that may replace its buffers or shape, this array takes them over.
        /// </summary>
        private void Sync()
        {
            // Members that read val directly, such as Densify and SwapRows, then see the storage
            // of rows.
            val = rows.val;
            // Sizes cross over: a 5 by 3 transpose gives a 3 by 5 array.
            sizedim0 = rows.sizedim1;
            sizedim1 = rows.sizedim0;
        }

        /// <summary>
        /// The array whose transpose is transposed: a compressed column array for a compressed row
        /// one, a dense transpose for a dense one.
        /// </summary>
        internal static TArr Columns<TArr>(TArr transposed) where TArr : class, IArray<float>
        {
            // A sparse result is rewrapped as the compressed column array whose transpose it is.
            // Any other result is simply transposed.
            SparseNumArray sparse = transposed as SparseNumArray;
            if (sparse != null)
                return (TArr)(object)CscSingleGaussElimination.FromTransposed(sparse);
            return (TArr)transposed.T;
        }

        private static IEnumerable<ArrayEntry<float>> Exchange(IEnumerable<ArrayEntry<float>> entries)
        {
            // Each entry's row and column swap while its value is kept. Select is deferred, so the
            // swap happens as the caller enumerates.
            return entries.Select(e => new ArrayEntry<float>(e.Col, e.Row, e.Value));
        }

        private static IEnumerable<IArrayEntry> Exchange(IEnumerable<IArrayEntry> entries)
        {
            // Only the positions are exchanged. Values are not carried because GetEntries and
            // SetEntries use positions only.
            return entries.Select(e => (IArrayEntry)new ArrayEntry<float>(e.Col, e.Row, 0f));
        }

        private static IList<ISlice> Exchange(IList<ISlice> slices)
        {
            // A row slice and a column slice trade places. Any other count is one-dimensional
            // indexing and passes through unchanged.
            return slices.Count == 2 ? new ISlice[] { slices[1], slices[0] } : slices;
        }

        /// <summary>
        /// Sorted by row here is sorted by column in the transpose.
        /// </summary>
        private static SortOrder Exchange(SortOrder order)
        {
            // Rows of this array are columns of the transpose, so a sort by the first index here
            // is a sort by the second index there.
            if (order == SortOrder.SortedBy0) return SortOrder.SortedBy1;
            if (order == SortOrder.SortedBy1) return SortOrder.SortedBy0;
            // UnSorted, and any order that names neither index, needs no exchange.
            return order;
        }

        /// <summary>
        /// Only a call with disposing true releases anything. val is not released on its own
        /// because it belongs to rows.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // rows owns val and the index buffers.
            if (disposing) rows.Dispose();
        }

        #endregion

        #region Elements

        /// <summary>
        /// Unlike the indexer, Get and Set do no bounds checks. They only swap the indices and go
        /// to rows.
        /// </summary>
        internal float Get(int i, int j) { return rows.Get(j, i); }

        internal void Set(int i, int j, float value) { rows.Set(j, i, value); }

        public virtual float this[int idx0, int idx1]
        {
            // Indices are checked against this array's shape before the swap, so a bad row is
            // reported as a row index.
            get { CheckRowIndex(idx0); CheckColIndex(idx1); return rows.Get(idx1, idx0); }
            set { CheckRowIndex(idx0); CheckColIndex(idx1); rows.Set(idx1, idx0, value); }
        }

        /// <summary>
        /// For a vector, element idx of the column equals element idx of its one-row transpose, so
        /// the index passes through unchanged.
        /// </summary>
        public virtual float this[int idx] { get { return rows[idx]; } set { rows[idx] = value; } }

        public virtual float this[IList<int> indices]
        {
            // Two indices use the exchanging 2-D indexer. Any other count goes to rows as given.
            get { return indices.Count == 2 ? this[indices[0], indices[1]] : rows[indices]; }
            set { if (indices.Count == 2) this[indices[0], indices[1]] = value; else rows[indices] = value; }
        }

        public virtual float this[IArrayEntry entry]
        {
            get { return this[entry.Row, entry.Col]; }
            set { this[entry.Row, entry.Col] = value; }
        }

        /// <summary>
        /// A cell's position in storage is the position of the swapped cell in rows. GetCellValue
        /// takes that position directly.
        /// </summary>
        public virtual int GetCellIndex(int i, int j) { return rows.GetCellIndex(j, i); }
        public virtual float GetCellValue(int cellIndex) { return rows.GetCellValue(cellIndex); }
        /// <summary>
        /// The stored cells in row r of this array are the cells in column r of the transpose.
        /// </summary>
        public virtual int RowLength(int rowIndex) { return rows.ColumnLength(rowIndex); }
        public virtual int ColumnLength(int colIndex) { return rows.RowLength(colIndex); }

        public virtual void AccumulateValue(int i, int j, float value) { rows.AccumulateValue(j, i, value); }
        public virtual void AccumulateValue(int index, float value) { rows.AccumulateValue(index, value); }
        /// <summary>
        /// Committing can reallocate the buffers of rows, so val and the sizes are taken over
        /// again.
        /// </summary>
        public virtual void CommitValues() { rows.CommitValues(); Sync(); }
        /// <summary>
        /// Dropping zeros rebuilds the storage, hence the Sync.
        /// </summary>
        public virtual void RemoveZeros() { rows.RemoveZeros(); Sync(); }

        /// <summary>
        /// The two rows exchange their cells: in each column the row indices row1 and row2 swap,
        /// and the column is sorted by row again.
        /// </summary>
        public virtual void SwapRows(int row1, int row2)
        {
            CheckRowIndex(row1);
            CheckRowIndex(row2);
            // In the storage of the transpose, colIndx holds each cell's row index in this array,
            // and rowBegin holds where each of this array's columns starts.
            IndexBuffer rowIndx = rows.colIndx;
            int[] colBegin = rows.rowBegin;
            // colBegin holds sizedim1 + 1 entries, so column col spans colBegin[col] through
            // colBegin[col + 1] - 1.
            for (int col = 0; col < sizedim1; col++)
            {
                bool swapped = false;
                // Row indices are rewritten in place. When row1 equals row2, the first branch
                // writes back the same index, and the later sort leaves the column unchanged.
                for (int k = colBegin[col]; k < colBegin[col + 1]; k++)
                {
                    if (rowIndx[k] == row1) { rowIndx[k] = row2; swapped = true; }
                    else if (rowIndx[k] == row2) { rowIndx[k] = row1; swapped = true; }
                }
                // Only changed columns are re-sorted, over an inclusive range, and val moves with
                // its keys. For example, row indices [1,3,4] with rows 1 and 4 swapped become
                // [4,3,1], which sorts back to [1,3,4] with the first and last values exchanged.
                // No Sync is needed because no buffer is replaced.
                if (swapped)
                    ArrayHelpers.SortByKeys(rowIndx, val, colBegin[col], colBegin[col + 1] - 1);
            }
        }

        /// <summary>
        /// Adds f times row1 to row2, one column at a time. For example, row1 = [2,0], row2 = [1,5]
        /// and f = -0.5 give row2 = [0,5].
        /// </summary>
        internal void AddScaled(int row1, float f, int row2)
        {
            for (int col = 0; col < sizedim1; col++)
                Set(row2, col, Get(row2, col) + Get(row1, col) * f);
        }

        #endregion

        #region Lists and files

        public virtual void ImportFromList(IList index0List, IList valueList, [MarshalAs(UnmanagedType.U1)] bool sortedInput)
        {
            // A one-dimensional import is the same for a column and its one-row transpose, so the
            // lists pass through unchanged before the buffers are taken over.
            rows.ImportFromList(index0List, valueList, sortedInput);
            Sync();
        }

        public virtual void ImportFromList(IList index0List, IList index1List, IList valueList, SortOrder inputOrder)
        {
            // The index lists swap, and so does the declared order. Input sorted by row here is
            // sorted by column for the transpose.
            rows.ImportFromList(index1List, index0List, valueList, Exchange(inputOrder));
            Sync();
        }

        public virtual void ExportToLists(out List<int> index0List, out List<float> valueList)
        {
            // Vector export needs no exchange.
            rows.ExportToLists(out index0List, out valueList);
        }

        public virtual void ExportToLists(out List<int> index0List, out List<int> index1List, out List<float> valueList, SortOrder outputOrder)
        {
            // The out lists swap places, so each list the caller gets is in this array's
            // orientation. The requested order is exchanged to match.
            rows.ExportToLists(out index1List, out index0List, out valueList, Exchange(outputOrder));
        }

        /// <summary>
        /// The true argument of Obsolete makes any call to this overload a compile-time error.
        /// </summary>
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public virtual void ExportToList(out IList index0List, out IList valueList)
        {
            // The typed export fills the lists, and they are returned through the untyped
            // parameters.
            List<int> i0;
            List<float> v;
            ExportToLists(out i0, out v);
            index0List = i0; valueList = v;
        }

        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public virtual void ExportToList(out IList index0List, out IList index1List, out IList valueList, SortOrder outputOrder)
        {
            List<int> i0, i1;
            List<float> v;
            ExportToLists(out i0, out i1, out v, outputOrder);
            index0List = i0; index1List = i1; valueList = v;
        }

        /// <summary>
        /// The file is read by the compressed row class, whose transpose this array takes over.
        /// </summary>
        public virtual void ImportFromFile(string fileName, SparseFileFormat fileFormat, [MarshalAs(UnmanagedType.U1)] bool zeroIndexing)
        {
            // A 0x0 compressed row array reads the file in its own orientation.
            CsrSingleGaussElimination read = new CsrSingleGaussElimination(0, 0);
            read.ImportFromFile(fileName, fileFormat, zeroIndexing);
            // The transpose of the file's matrix is exactly what rows must hold for this array to
            // equal that matrix.
            rows = (SparseNumArray)read.T;
            read.Dispose();
            // The new storage and shape replace whatever this array held before.
            Sync();
        }

        /// <summary>
        /// rows.T is this array in its own orientation, so the text shows rows and columns the
        /// right way round.
        /// </summary>
        public override string ToString() { return rows.T.ToString(); }

        #endregion

        #region Shape, copies and slices

        public virtual IArray<float> Densify()
        {
            // The row starts and column indices of the transpose are this array's column starts
            // and row indices. They go to ArrayHelpers.Densify with sizedim1 as the count of
            // groups.
            return ArrayHelpers.Densify(new DenseSingleArray(sizedim0, sizedim1), sizedim1, rows.rowBegin, rows.colIndx, val, false);
        }

        /// <summary>
        /// rows.T is this array as a row-form matrix, and Columns turns it into its transpose in
        /// column form. For example, a 3 by 5 array gives a 5 by 3 result.
        /// </summary>
        public virtual IArray<float> T { get { return Columns(rows.T); } }
        public virtual IArray<float> Transpose() { return Columns(rows.Transpose()); }
        public virtual IArray<float> TransposeDeep() { return Columns(rows.TransposeDeep()); }
        /// <summary>
        /// rows.CopyDeep() is a copy of the transpose, and Columns turns it back into a copy of
        /// this array.
        /// </summary>
        public virtual IArray<float> CopyDeep() { return Columns(rows.CopyDeep()); }
        public virtual IArray<float> CopyShallow() { return Columns(rows.CopyShallow()); }
        /// <summary>
        /// Deepening gives rows buffers of its own, which Sync then shares with this array.
        /// </summary>
        public virtual void Deepen() { rows.Deepen(); Sync(); }
        public virtual IArray<float> ToVector() { return Columns(rows.ToVector()); }
        public virtual float[] ToFlatSystemArray() { return rows.ToFlatSystemArray(); }

        public virtual float[,] ToSystemArray()
        {
            // rows.ToSystemArray() is sizedim1 by sizedim0. Each of its cells [j, i] is copied to
            // [i, j].
            float[,] transposed = rows.ToSystemArray(), result = new float[sizedim0, sizedim1];
            for (int i = 0; i < sizedim0; i++)
                for (int j = 0; j < sizedim1; j++)
                    result[i, j] = transposed[j, i];
            return result;
        }

        public virtual IArray<float> Diagonal
        {
            // A matrix and its transpose share a diagonal. The extra .T undoes the transposition
            // that Columns applies, so the diagonal returned keeps the shape rows gives it.
            get { return Columns(rows.Diagonal.T); }
            // The diagonal is the same for the transpose, so it is set on rows directly.
            set { rows.Diagonal = value; }
        }

        /// <summary>
        /// Column r of the transpose is row r of this array standing upright, and Columns lays it
        /// back down as a 1 by n row.
        /// </summary>
        public virtual ISparseArray<float> GetRowSparse(int rowIndex) { return Columns(rows.GetColSparse(rowIndex)); }
        public virtual ISparseArray<float> GetColSparse(int colIndex) { return Columns(rows.GetRowSparse(colIndex)); }
        public virtual ISparseArray<float> GetRowsSparse(IList<int> rowsToGet) { return Columns(rows.GetColsSparse(rowsToGet)); }
        public virtual ISparseArray<float> GetColsSparse(IList<int> colsToGet) { return Columns(rows.GetRowsSparse(colsToGet)); }

        public virtual IArray<float> GetSlice(int firstIndex, int lastIndex) { return Columns(rows.GetSlice(firstIndex, lastIndex)); }
        public virtual IArray<float> GetSlice(int firstIndex, int lastIndex, int step) { return Columns(rows.GetSlice(firstIndex, lastIndex, step)); }
        /// <summary>
        /// The row range and the column range trade places, because rows of this array are columns
        /// of the transpose.
        /// </summary>
        public virtual IArray<float> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol) { return Columns(rows.GetSlice(firstCol, lastCol, firstRow, lastRow)); }
        public virtual IArray<float> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol) { return Columns(rows.GetSlice(firstCol, lastCol, stepCol, firstRow, lastRow, stepRow)); }
        /// <summary>
        /// A pair of slices is swapped by Exchange before rows cuts it.
        /// </summary>
        public virtual IArray<float> GetSlice(IList<ISlice> slices) { return Columns(rows.GetSlice(Exchange(slices))); }
        public virtual IArray<float> GetSliceDeep(int firstIndex, int lastIndex) { return Columns(rows.GetSliceDeep(firstIndex, lastIndex)); }
        public virtual IArray<float> GetSliceDeep(int firstIndex, int lastIndex, int step) { return Columns(rows.GetSliceDeep(firstIndex, lastIndex, step)); }
        public virtual IArray<float> GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol) { return Columns(rows.GetSliceDeep(firstCol, lastCol, firstRow, lastRow)); }
        public virtual IArray<float> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol) { return Columns(rows.GetSliceDeep(firstCol, lastCol, stepCol, firstRow, lastRow, stepRow)); }
        public virtual IArray<float> GetSliceDeep(IList<ISlice> slices) { return Columns(rows.GetSliceDeep(Exchange(slices))); }

        /// <summary>
        /// One-dimensional slices address the same positions in a vector and in its transpose.
        /// </summary>
        public virtual void SetSlice(IArray<float> arrayToCopy, int firstIndex, int lastIndex) { rows.SetSlice(arrayToCopy, firstIndex, lastIndex); }
        public virtual void SetSlice(float value, int firstIndex, int lastIndex) { rows.SetSlice(value, firstIndex, lastIndex); }
        public virtual void SetSlice(IArray<float> arrayToCopy, int firstIndex, int lastIndex, int step) { rows.SetSlice(arrayToCopy, firstIndex, lastIndex, step); }
        public virtual void SetSlice(float value, int firstIndex, int lastIndex, int step) { rows.SetSlice(value, firstIndex, lastIndex, step); }
        /// <summary>
        /// The source is transposed so that its cells land in the orientation of rows.
        /// </summary>
        public virtual void SetSlice(IArray<float> arrayToCopy, int firstRow, int lastRow, int firstCol, int lastCol) { rows.SetSlice(arrayToCopy.T, firstCol, lastCol, firstRow, lastRow); }
        public virtual void SetSlice(float value, int firstRow, int lastRow, int firstCol, int lastCol) { rows.SetSlice(value, firstCol, lastCol, firstRow, lastRow); }
        public virtual void SetSlice(IArray<float> arrayToCopy, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol) { rows.SetSlice(arrayToCopy.T, firstCol, lastCol, stepCol, firstRow, lastRow, stepRow); }
        public virtual void SetSlice(float value, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol) { rows.SetSlice(value, firstCol, lastCol, stepCol, firstRow, lastRow, stepRow); }
        /// <summary>
        /// Only the two-slice case reorients the source. One-dimensional slices pass through as
        /// they are.
        /// </summary>
        public virtual void SetSlice(IArray<float> arrayToCopy, IList<ISlice> slices) { rows.SetSlice(slices.Count == 2 ? arrayToCopy.T : arrayToCopy, Exchange(slices)); }
        public virtual void SetSlice(float value, IList<ISlice> slices) { rows.SetSlice(value, Exchange(slices)); }

        #endregion

        #region Enumerations

        // The elements in storage order, column by column, as the double compressed column class.
        public virtual IEnumerator<float> GetEnumerator() { return rows.GetEnumerator(); }
        /// <summary>
        /// The non-generic enumerator runs in the same storage order.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() { return rows.GetEnumerator(); }

        /// <summary>
        /// Entries come from the transpose with row and column swapped back.
        /// </summary>
        public virtual IEnumerable<ArrayEntry<float>> Elements { get { return Exchange(rows.Elements); } }
        public virtual IEnumerable<ArrayEntry<float>> RowElements(int rowIndex) { return Exchange(rows.ColumnElements(rowIndex)); }
        public virtual IEnumerable<ArrayEntry<float>> ColumnElements(int colIndex) { return Exchange(rows.RowElements(colIndex)); }
        /// <summary>
        /// Each column of the transpose is one row of this array, rewrapped by Columns.
        /// </summary>
        public virtual IEnumerable<IArray<float>> Rows { get { return rows.Cols.Select(x => Columns(x)); } }
        public virtual IEnumerable<IArray<float>> Cols { get { return rows.Rows.Select(x => Columns(x)); } }
        public virtual IEnumerable<IArray<float>> AlongDim(int dim) { throw new NotImplementedException(); }
        /// <summary>
        /// Positions are exchanged so that each one reads the same cell in rows.
        /// </summary>
        public virtual IArray<float> GetEntries(IEnumerable<IArrayEntry> entries) { return rows.GetEntries(Exchange(entries)); }
        public virtual void SetEntries(float value, IEnumerable<IArrayEntry> entries) { rows.SetEntries(value, Exchange(entries)); }

        #endregion

        #region Lists (one-dimensional)

        /// <summary>
        /// The list members use the one-dimensional view of rows. For a vector, which is one column
        /// here and one row there, positions agree.
        /// </summary>
        public virtual int Count { get { return rows.Count; } }
        public virtual bool IsReadOnly { get { return rows.IsReadOnly; } }
        public virtual int IndexOf(float item) { return ((IList<float>)rows).IndexOf(item); }
        public virtual void Insert(int index, float item) { ((IList<float>)rows).Insert(index, item); }
        public virtual void RemoveAt(int index) { rows.RemoveAt(index); }
        public virtual void Add(float item) { ((ICollection<float>)rows).Add(item); }
        public virtual void Clear() { rows.Clear(); }
        public virtual bool Contains(float item) { return rows.Contains(item); }
        public virtual void CopyTo(float[] array, int arrayIndex) { rows.CopyTo(array, arrayIndex); }
        public virtual bool Remove(float item) { return ((ICollection<float>)rows).Remove(item); }
        object IList.this[int index] { get { return ((IList)rows)[index]; } set { ((IList)rows)[index] = value; } }
        int IList.Add(object value) { return ((IList)rows).Add(value); }
        bool IList.Contains(object value) { return ((IList)rows).Contains(value); }
        int IList.IndexOf(object value) { return ((IList)rows).IndexOf(value); }
        void IList.Insert(int index, object value) { ((IList)rows).Insert(index, value); }
        void IList.Remove(object value) { ((IList)rows).Remove(value); }
        bool IList.IsFixedSize { get { return ((IList)rows).IsFixedSize; } }
        void ICollection.CopyTo(System.Array array, int index) { ((ICollection)rows).CopyTo(array, index); }
        object ICollection.SyncRoot { get { return ((ICollection)rows).SyncRoot; } }
        bool ICollection.IsSynchronized { get { return ((ICollection)rows).IsSynchronized; } }

        #endregion

        #region Numeric

        /// <summary>
        /// (a·A)ᵀ = a·Aᵀ, so scaling the transpose and turning it back gives this array scaled.
        /// </summary>
        public virtual INumArray<float> Multiply(float value) { return Columns((IArray<float>)rows.Multiply(value)) as INumArray<float>; }

        /// <summary>
        /// Sparse operands give a sparse product (MultSparse); a dense one gives a dense product,
        /// this * arr being the transpose of rows times arr.
        /// </summary>
        public virtual INumArray<float> Multiply(INumArray<float> arr)
        {
            // A sparse operand goes to MultSparse. Only dense operands reach the checks below.
            ISparseNumArray<float> sparse = arr as ISparseNumArray<float>;
            if (sparse != null)
                return MultSparse(sparse);
            if (arr.NumDim > 2)
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
            // The inner sizes must agree. A 3 by 5 array needs an operand with 5 rows.
            if (sizedim1 != arr.size0)
                throw new ArgumentException(ArrayExceptStrings.arrMultMismatch);
            // The transpose of rows times arr is this array times arr, so a 3 by 5 array times a 5
            // by 2 operand gives 3 by 2.
            return rows.TransposedMultiplyDenseInterface(arr);
        }

        /// <summary>
        /// d * this, the transpose of rows * d'.
        /// </summary>
        public virtual INumArray<float> RDenseMult(INumArray<float> d)
        {
            // (d·A)ᵀ = Aᵀ·dᵀ = rows·dᵀ. For d of 2 by 3 and this array of 3 by 5, rows (5 by 3)
            // times dᵀ (3 by 2) gives 5 by 2, whose transpose is the 2 by 5 product.
            return (INumArray<float>)rows.Multiply((INumArray<float>)d.T).T;
        }

        /// <summary>
        /// Only sparse arguments are accepted, as in the compressed row class.
        /// </summary>
        public virtual void MultiplyAccum(float alpha, INumArray<float> arr)
        {
            ISparseNumArray<float> arrsp = arr as ISparseNumArray<float>;
            // A dense argument is rejected before any value of this array changes.
            if (null == arrsp) { throw new NotImplementedException(ArrayExceptStrings.notImplForSparse); }
            MultAccumSparse(alpha, arrsp);
        }

        /// <summary>
        /// Element-wise comparison with a double, float or int array of this shape.
        /// </summary>
        private IArray<int> CompareArray(IArrayBase other, Func<double, double, bool> op)
        {
            // The two shapes must match exactly, so no broadcasting takes place.
            if (sizedim0 != other.size0 || sizedim1 != other.size1) { throw new ArgumentException(ArrayExceptStrings.arrayMismatch); }
            // The result is an int indicator array of the same shape, filled in by CompareInto.
            IndicatorMatrix result = new IndicatorMatrix(sizedim0, sizedim1, true);
            // op takes doubles, so float and int values are widened before the comparison. For
            // example, 0.1f widens to 0.100000001490116…, which is not equal to a double 0.1.
            if (other is INumArray<double>) CompareInto((INumArray<double>)other, result, op);
            else if (other is INumArray<float>) CompareInto((INumArray<float>)other, result, op);
            else if (other is INumArray<int>) CompareInto((INumArray<int>)other, result, op);
            else throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            return result;
        }

        /// <summary>
        /// Each element-wise operator against another array passes its matching comparison delegate
        /// to CompareArray.
        /// </summary>
        public virtual IArray<int> ElementLT(IArrayBase other) { return CompareArray(other, LT); }
        public virtual IArray<int> ElementLE(IArrayBase other) { return CompareArray(other, LE); }
        public virtual IArray<int> ElementGT(IArrayBase other) { return CompareArray(other, GT); }
        public virtual IArray<int> ElementGE(IArrayBase other) { return CompareArray(other, GE); }
        public virtual IArray<int> ElementEQ(IArrayBase other) { return CompareArray(other, EQ); }
        public virtual IArray<int> ElementNE(IArrayBase other) { return CompareArray(other, NE); }
        /// <summary>
        /// Comparisons with a single float value go to CompareValue with the same delegates.
        /// </summary>
        public virtual IArray<int> ElementLT(float value) { return CompareValue(value, LT); }
        public virtual IArray<int> ElementLE(float value) { return CompareValue(value, LE); }
        public virtual IArray<int> ElementGT(float value) { return CompareValue(value, GT); }
        public virtual IArray<int> ElementGE(float value) { return CompareValue(value, GE); }
        public virtual IArray<int> ElementEQ(float value) { return CompareValue(value, EQ); }
        public virtual IArray<int> ElementNE(float value) { return CompareValue(value, NE); }

        #endregion
    }
}
