/*
 * Holds an integer matrix in compressed-row form. colIndx and val are parallel buffers of stored
 * cells, kept row by row. rowBegin[r] up to rowBegin[r + 1] marks row r's cells, and the code
 * keeps rowBegin[size0] equal to the number of stored cells. Matrices are built either by
 * appending cells in row-major order through SortedInsertor or by sorting coordinate lists and
 * then rebuilding rowBegin. Lookups binary-search one row's column range. Set inserts in place and
 * shifts later row starts, while AccumulateValue stages writes that CommitValues merges in one
 * rebuild. Nested enumerators, slicing, transposition, export and densifying all read the same
 * three arrays.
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
  /// The fields val, sizedim0, sizedim1 and accumVals are not declared here and are inherited from
  /// SparseStorageInt, as is CountCells, which this code reads as the number of stored cells. Any
  /// method that changes val or colIndx must keep rowBegin consistent with them, because every
  /// lookup trusts rowBegin to find a row's range.
  /// </summary>
  [Serializable]
  public abstract class SparseMatrix3 : SparseStorageInt, IArray<int>, ISparseArray<int>, IArrayEnumerable<int>, IArrayAccessor<int>, IMelvaraInternalsComparer<int>
  {
    /// <summary>
    /// Column index of each stored cell, parallel to val. Within one row the columns must be
    /// ascending, because Get, Set, FindIndex and the column enumerator binary-search the row's
    /// range.
    /// </summary>
    internal IndexBuffer colIndx;
    /// <summary>
    /// Has sizedim0 + 1 entries. Example: cells in rows 0, 0 and 2 of a 3-row matrix give
    /// [0,2,2,3], where the repeated 2 marks the empty row 1 and the last entry is the cell count.
    /// </summary>
    internal int[] rowBegin;
    /// <summary>
    /// Appends cells to the end of the target's val and colIndx and fills rowBegin as rows advance.
    /// It assumes the target starts empty and receives cells in row-major order. It must be
    /// disposed (the callers use using), because the starts of rows after the last inserted row are
    /// written only by Dispose.
    /// </summary>
    protected class SortedInsertor : IDisposable
    {
      private int curCol;
      private int curRow;
      private SparseMatrix3 curArray;
      public SortedInsertor(SparseMatrix3 arr)
      {
        this.curArray = arr;
        this.curCol = 0;
        this.curRow = 0;
        // The row-advance logic writes only the starts of rows after curRow, so row 0's start is
        // fixed here.
        arr.rowBegin[0] = 0;
      }
      /// <summary>
      /// Sets the start of every row after curRow, up to and including the sentinel, to the current
      /// cell count, so these rows are empty. Example: 3 rows whose last insert was into row 0 with
      /// 2 cells give rowBegin[1..3] = 2.
      /// </summary>
      private void FillRemainingRows()
      {
        int countCells = this.curArray.CountCells;
        int row = this.curRow + 1;
        while (row <= this.curArray.size0)
        {
          this.curArray.rowBegin[row] = countCells;
          row++;
        }
      }
      /// <summary>
      /// Appends without touching rowBegin or checking order. Row 0's start stays 0 and Dispose
      /// later sets every later row start to the total, so all cells land in row 0, as Flatten uses
      /// it.
      /// </summary>
      public void Insert(int j, int v)
      {
        this.curArray.val.Add(v);
        this.curArray.colIndx.Add(j);
      }
      /// <summary>
      /// When i moves past curRow, every row from curRow + 1 through i starts at the current count,
      /// which leaves the skipped rows empty. Example: curRow 0 with 3 cells, then an insert into
      /// row 2, sets rowBegin[1] and rowBegin[2] to 3. Neither row nor column order is checked.
      /// </summary>
      public void Insert(int i, int j, int v)
      {
        if (i > this.curRow)
        {
          int countCells = this.curArray.CountCells;
          for (int k = this.curRow + 1; k <= i; k++)
          {
            this.curArray.rowBegin[k] = countCells;
          }
          this.curRow = i;
        }
        this.curArray.val.Add(v);
        this.curArray.colIndx.Add(j);
      }
      /// <summary>
      /// Single-row form of the checked insert. A column below the last one throws, while an equal
      /// column is accepted and appended as a second cell. Because curCol starts at 0, a negative
      /// first column also throws.
      /// </summary>
      public void TestAndInsert(int j, int v)
      {
        if (j > this.curCol)
        {
          this.curCol = j;
        }
        else
        {
          if (j < this.curCol)
          {
            throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
          }
        }
        this.curArray.val.Add(v);
        this.curArray.colIndx.Add(j);
      }
      /// <summary>
      /// Rejects a row lower than the current one, and a column lower than the previous one in the
      /// same row. curCol is reset to 0 when the row advances, so each new row may start at any
      /// non-negative column.
      /// </summary>
      public void TestAndInsert(int i, int j, int v)
      {
        if (i > this.curRow)
        {
          int countCells = this.curArray.CountCells;
          for (int k = this.curRow + 1; k <= i; k++)
          {
            this.curArray.rowBegin[k] = countCells;
          }
          this.curRow = i;
          this.curCol = 0;
        }
        else
        {
          if (i < this.curRow)
          {
            throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
          }
        }
        if (j > this.curCol)
        {
          this.curCol = j;
        }
        else
        {
          if (j < this.curCol)
          {
            throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
          }
        }
        this.curArray.val.Add(v);
        this.curArray.colIndx.Add(j);
      }
      /// <summary>
      /// Filling the remaining rows here completes rowBegin. An insertor that is never disposed
      /// leaves those entries at whatever they held before.
      /// </summary>
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
        if (disposing)
        {
          this.FillRemainingRows();
        }
      }
      public void Dispose()
      {
        this.Dispose(true);
        GC.SuppressFinalize(this);
      }
    }
    /// <summary>
    /// Yields the stored cells of one column from top to bottom by binary-searching each row's
    /// range for that column. It is its own enumerable, so GetEnumerator returns this same object
    /// and its position.
    /// </summary>
    protected class SparseArrayColumnEnumerator : IEnumerator<ArrayEntry<int>>, IEnumerable<ArrayEntry<int>>
    {
      private SparseMatrix3 sparseArray;
      private int row;
      private int col;
      private int indx;
      object IEnumerator.Current
      {
        get
        {
          return this.Current;
        }
      }
      public virtual ArrayEntry<int> Current
      {
        get
        {
          // Reads indx as set by the last MoveNext, so it is meaningful only after MoveNext has
          // returned true.
          ArrayEntry<int> result = new ArrayEntry<int>(this.row, this.col, this.sparseArray.val[this.indx]);
          return result;
        }
      }
      public SparseArrayColumnEnumerator(int colIndex, SparseMatrix3 sa)
      {
        this.sparseArray = sa;
        this.row = -1;
        this.col = colIndex;
      }
      public virtual void Reset()
      {
        this.row = -1;
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool MoveNext()
      {
        this.indx = -1;
        int currentRow = this.row;
        int found;
        do
        {
          this.row = currentRow + 1;
          currentRow = this.row;
          if (currentRow >= this.sparseArray.size0)
          {
            return false;
          }
          int[] rowBegin = this.sparseArray.rowBegin;
          int start = rowBegin[currentRow];
          found = this.sparseArray.colIndx.BinarySearch(start, rowBegin[currentRow + 1] - start, this.col, null);
          this.indx = found;
        }
        while (this.indx < 0);
        return found >= 0;
      }
      public virtual IEnumerator GetEnumeratorObject()
      {
        return this;
      }
      IEnumerator IEnumerable.GetEnumerator()
      {
        return this.GetEnumeratorObject();
      }
      public virtual IEnumerator<ArrayEntry<int>> GetEnumerator()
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
    /// Walks the cell offsets of one row in storage order, so entries come out in ascending column.
    /// indx starts one before the row's first cell, so the first MoveNext lands on it.
    /// </summary>
    protected class SparseArrayRowEnumerator : IEnumerator<ArrayEntry<int>>, IEnumerable<ArrayEntry<int>>
    {
      private SparseMatrix3 sparseArray;
      private int row;
      private int indx;
      private ArrayEntry<int> GetCurrent()
      {
        ArrayEntry<int> result = new ArrayEntry<int>(this.row, this.sparseArray.colIndx[this.indx], this.sparseArray.val[this.indx]);
        return result;
      }
      public SparseArrayRowEnumerator(int rowIndex, SparseMatrix3 sa)
      {
        this.sparseArray = sa;
        this.row = rowIndex;
        this.indx = sa.rowBegin[rowIndex] - 1;
      }
      object IEnumerator.Current
      {
        get
        {
          return this.GetCurrent();
        }
      }
      public virtual ArrayEntry<int> Current
      {
        get
        {
          return this.GetCurrent();
        }
      }
      public virtual void Reset()
      {
        this.indx = this.sparseArray.rowBegin[this.row] - 1;
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool MoveNext()
      {
        int nextIndx = this.indx + 1;
        this.indx = nextIndx;
        // Compares against the next row's start, so an empty row returns false on the first call.
        return nextIndx < this.sparseArray.rowBegin[this.row + 1];
      }
      public virtual IEnumerator GetEnumeratorObj()
      {
        return this;
      }
      IEnumerator IEnumerable.GetEnumerator()
      {
        return this.GetEnumeratorObj();
      }
      public virtual IEnumerator<ArrayEntry<int>> GetEnumerator()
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
    /// Visits every position in row-major order, including positions with no stored cell, which
    /// read as 0 through Get. Each Current therefore costs one binary search.
    /// </summary>
    protected class SparseArrayEnumerator : IEnumerator<int>
    {
      private int iCurRow;
      private int iCurCol;
      private SparseMatrix3 curArray;
      private int GetCurrent()
      {
        return this.curArray.Get(this.iCurRow, this.iCurCol);
      }
      public SparseArrayEnumerator(SparseMatrix3 arr)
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
      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool MoveNext()
      {
        // The pair (-1,-1) marks the position before the first element. After that, the column
        // wraps to 0 and the row advances after the last column. Example: in a 2x3 matrix, (0,2)
        // is followed by (1,0).
        if (this.iCurRow == -1 && this.iCurCol == -1)
        {
          this.iCurRow = 0;
          this.iCurCol = 0;
        }
        else
        {
          int col = this.iCurCol;
          if (col == this.curArray.size1 - 1)
          {
            this.iCurRow++;
            this.iCurCol = 0;
          }
          else
          {
            this.iCurCol = col + 1;
          }
        }
        return this.iCurRow < this.curArray.size0;
      }
      public virtual int Current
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
          return this.curArray.Get(this.iCurRow, this.iCurCol);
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
    /// Enumerates rows of any IArray, and each access to Current builds a new 1 x size1 deep slice
    /// of the current row. Reading Current twice creates two separate arrays.
    /// </summary>
    protected class RowEnumerator : IEnumerator<IArray<int>>, IEnumerable<IArray<int>>
    {
      private int maxCol;
      private int iCurRow;
      private IArray<int> curArray;
      private IArray<int> GetCurrent()
      {
        int row = this.iCurRow;
        return this.curArray.GetSliceDeep(row, row, 0, this.maxCol);
      }
      public RowEnumerator(IArray<int> arr)
      {
        this.curArray = arr;
        // The last column index is captured once at construction and used for every slice.
        this.maxCol = arr.size1 - 1;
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
      public virtual IArray<int> Current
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
      public virtual IEnumerator<IArray<int>> GetEnumerator()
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
    /// Column counterpart of RowEnumerator. Each access to Current builds a new size0 x 1 deep
    /// slice of the current column.
    /// </summary>
    protected class ColEnumerator : IEnumerator<IArray<int>>, IEnumerable<IArray<int>>
    {
      private int maxRow;
      private int iCurCol;
      private IArray<int> curArray;
      private IArray<int> GetCurrent()
      {
        int col = this.iCurCol;
        return this.curArray.GetSliceDeep(0, this.maxRow, col, col);
      }
      public ColEnumerator(IArray<int> arr)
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
      public virtual IArray<int> Current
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
      public virtual IEnumerator<IArray<int>> GetEnumerator()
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
    /// Walks every stored cell in storage order and tracks which row the cell offset falls into.
    /// The results come out row-major with ascending columns.
    /// </summary>
    protected class SparseArrayElementEnumerator : IEnumerator<ArrayEntry<int>>, IEnumerable<ArrayEntry<int>>
    {
      private SparseMatrix3 sparseArray;
      private int row;
      private int indx;
      private ArrayEntry<int> GetCurrent()
      {
        ArrayEntry<int> result = new ArrayEntry<int>(this.row, this.sparseArray.colIndx[this.indx], this.sparseArray.val[this.indx]);
        return result;
      }
      public SparseArrayElementEnumerator(SparseMatrix3 sa)
      {
        this.sparseArray = sa;
        this.indx = -1;
        this.row = 0;
      }
      object IEnumerator.Current
      {
        get
        {
          return this.GetCurrent();
        }
      }
      public virtual ArrayEntry<int> Current
      {
        get
        {
          return this.GetCurrent();
        }
      }
      public virtual void Reset()
      {
        this.indx = -1;
        this.row = 0;
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool MoveNext()
      {
        this.indx++;
        int cellIndex = this.indx;
        if (cellIndex >= this.sparseArray.CountCells)
        {
          return false;
        }
        int currentRow = this.row;
        SparseMatrix3 matrix = this.sparseArray;
        // Advances the row while the next row start is not past the cell, which also steps over
        // empty rows. Example: with rowBegin [0,2,2,3] and indx 2, row 0 moves to 1 (2 <= 2) and
        // then to 2 (2 <= 2), and stops because rowBegin[3] is 3.
        if (matrix.rowBegin[currentRow + 1] <= cellIndex)
        {
          int i = currentRow;
          do
          {
            i++;
            this.row = i;
          }
          while (this.sparseArray.rowBegin[this.row + 1] <= this.indx);
        }
        return this.row < matrix.size0;
      }
      public virtual IEnumerator GetEnumeratorObj()
      {
        return this;
      }
      IEnumerator IEnumerable.GetEnumerator()
      {
        return this.GetEnumeratorObj();
      }
      public virtual IEnumerator<ArrayEntry<int>> GetEnumerator()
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
    /// Builds from parallel row, column and value lists, with the shape taken by the base
    /// constructor. If an init step throws, the flag stays false and the finally block calls the
    /// base Dispose(true) before the exception propagates.
    /// </summary>
    public SparseMatrix3(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(index0List, index1List, valList, SparseStorageFormat.CompressedRow)
    {
      bool resetFieldsInConstructor = false;
      try
      {
        // (n + 131071) & -131072 rounds n up to a multiple of 131072. Examples: 1 gives 131072,
        // 131073 gives 262144, and 0 stays 0.
        this.colIndx = new IndexBuffer((ulong)((long)(index0List.Count + 131071) & -131072L));
        // checked makes a row count of int.MaxValue throw OverflowException instead of allocating
        // a wrapped length.
        this.rowBegin = new int[checked(this.sizedim0 + 1)];
        if (listIsSorted)
        {
          // typeof(int) != typeof(object) is true, so the sumDuplicates flag passed here is true
          // and repeated coordinates are added together.
          this.InitFromSortedList(index0List, index1List, valList, typeof(int) != typeof(object));
          resetFieldsInConstructor = true;
        }
        else
        {
          this.InitFromUnsortedList(index0List, index1List, valList, typeof(int) != typeof(object));
          resetFieldsInConstructor = true;
        }
      }
      finally
      {
        if (!resetFieldsInConstructor)
        {
          base.Dispose(true);
        }
      }
    }
    /// <summary>
    /// Same as the list constructor, but with explicit dimensions, and the base gets the input
    /// count rounded up to a multiple of 131072.
    /// </summary>
    public SparseMatrix3(int nRows, int nCols, IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(nRows, nCols, index0List.Count + 131071 & -131072, SparseStorageFormat.CompressedRow)
    {
      bool resetFieldsInConstructor = false;
      try
      {
        this.colIndx = new IndexBuffer((ulong)((long)(index0List.Count + 131071) & -131072L));
        this.rowBegin = new int[checked(this.sizedim0 + 1)];
        if (listIsSorted)
        {
          this.InitFromSortedList(index0List, index1List, valList, typeof(int) != typeof(object));
          resetFieldsInConstructor = true;
        }
        else
        {
          this.InitFromUnsortedList(index0List, index1List, valList, typeof(int) != typeof(object));
          resetFieldsInConstructor = true;
        }
      }
      finally
      {
        if (!resetFieldsInConstructor)
        {
          base.Dispose(true);
        }
      }
    }
    /// <summary>
    /// Vector form: one index list, stored as column indices within row 0 through the single-index
    /// init paths.
    /// </summary>
    public SparseMatrix3(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(index0List, valList, SparseStorageFormat.CompressedRow)
    {
      bool resetFieldsInConstructor = false;
      try
      {
        this.colIndx = new IndexBuffer((ulong)((long)(index0List.Count + 131071) & -131072L));
        this.rowBegin = new int[checked(this.sizedim0 + 1)];
        if (listIsSorted)
        {
          this.InitFromSortedList(index0List, valList, typeof(int) != typeof(object));
          resetFieldsInConstructor = true;
        }
        else
        {
          this.InitFromUnsortedList(index0List, valList, typeof(int) != typeof(object));
          resetFieldsInConstructor = true;
        }
      }
      finally
      {
        if (!resetFieldsInConstructor)
        {
          base.Dispose(true);
        }
      }
    }
    /// <summary>
    /// Builds a 1 x size row vector from indices and values, with the same cleanup on failure.
    /// </summary>
    public SparseMatrix3(int size, IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(1, size, index0List.Count + 131071 & -131072, SparseStorageFormat.CompressedRow)
    {
      bool resetFieldsInConstructor = false;
      try
      {
        this.colIndx = new IndexBuffer((ulong)((long)(index0List.Count + 131071) & -131072L));
        this.rowBegin = new int[checked(this.sizedim0 + 1)];
        if (listIsSorted)
          this.InitFromSortedList(index0List, valList, typeof(int) != typeof(object));
        else
          this.InitFromUnsortedList(index0List, valList, typeof(int) != typeof(object));
        resetFieldsInConstructor = true;
      }
      finally
      {
        if (!resetFieldsInConstructor)
        {
          base.Dispose(true);
        }
      }
    }
    /// <summary>
    /// An empty 1 x size row vector with the given capacity.
    /// </summary>
    public SparseMatrix3(int size, int capacity) : this(1, size, capacity)
    {
    }
    /// <summary>
    /// Converts a dense array, keeping only its nonzero values. The index buffer's capacity comes
    /// from the element count, which is size0 * size1 for 2-D input and Length otherwise. Example:
    /// 3x4 gives 12, rounded up to 131072.
    /// </summary>
    public SparseMatrix3(IArray<int> da) : base(da, SparseStorageFormat.CompressedRow)
    {
      bool resetFieldsInConstructor = false;
      try
      {
        int elementCount;
        if (da.NumDim > 1)
        {
          elementCount = da.size0 * da.size1;
        }
        else
        {
          elementCount = da.Length;
        }
        this.colIndx = new IndexBuffer((ulong)((long)(elementCount + 131071) & -131072L));
        this.rowBegin = new int[checked(this.sizedim0 + 1)];
        this.InitFromDenseMatrix(da);
        resetFieldsInConstructor = true;
      }
      finally
      {
        if (!resetFieldsInConstructor)
        {
          base.Dispose(true);
        }
      }
    }
    /// <summary>
    /// An empty matrix. rowBegin is left all zero, which is the valid layout for "every row empty".
    /// The capacity is used as given, without rounding.
    /// </summary>
    public SparseMatrix3(int nRows, int nCols, int capacity) : base(nRows, nCols, capacity, SparseStorageFormat.CompressedRow)
    {
      bool resetFieldsInConstructor = false;
      try
      {
        this.colIndx = new IndexBuffer((ulong)capacity);
        this.rowBegin = new int[checked(this.sizedim0 + 1)];
        resetFieldsInConstructor = true;
      }
      finally
      {
        if (!resetFieldsInConstructor)
        {
          base.Dispose(true);
        }
      }
    }
    /// <summary>
    /// Disposes the column-index buffer and drops rowBegin. val is not touched here.
    /// </summary>
    private void ReleaseStorage()
    {
      IDisposable indices = this.colIndx;
      if (indices != null)
      {
        indices.Dispose();
      }
      this.rowBegin = null;
    }
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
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
    /// <summary>
    /// Factory for the dense target that Densify fills. A subclass overrides it to choose the dense
    /// type.
    /// </summary>
    protected virtual IArray<int> NewDenseArray(int size0, int size1)
    {
      return new IndicatorMatrix(size0, size1);
    }
    /// <summary>
    /// The shapes must match. Scanning the source row-major meets SortedInsertor's order
    /// requirement, and values equal to 0 are skipped. A 1-D source becomes a column: element j
    /// goes to row j, column 0.
    /// </summary>
    private void InitFromDenseMatrix(IArray<int> da)
    {
      if (!this.SameSize(da))
      {
        throw new ArgumentException(ArrayExceptStrings.invalidSize);
      }
      int zero = 0;
      using (SparseMatrix3.SortedInsertor sortedInsertor = new SparseMatrix3.SortedInsertor(this))
      {
        int vectorValue;
        int matrixValue;
        if (da.NumDim > 1)
        {
          int i = 0;
          while (i < da.size0)
          {
            int j = 0;
            while (j < da.size1)
            {
              matrixValue = da[i, j];
              if (matrixValue != zero)
              {
                sortedInsertor.Insert(i, j, matrixValue);
              }
              j++;
            }
            i++;
          }
        }
        else
        {
          int j = 0;
          while (j < da.size0)
          {
            vectorValue = da[j];
            if (vectorValue != zero)
            {
              sortedInsertor.Insert(j, 0, vectorValue);
            }
            j++;
          }
        }
      }
    }
    /// <summary>
    /// Expects parallel lists ordered by row and then by column. TestAndInsert throws on any step
    /// backwards. Only adjacent repeats are merged. Example with summing: (0,1,5),(0,1,2),(1,0,3)
    /// store 7 at (0,1) and 3 at (1,0).
    /// </summary>
    private void InitFromSortedList(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
    {
      int count = index0List.Count;
      int index1Count = index1List.Count;
      int valCount = valList.Count;
      if (count != index1Count || count != valCount)
      {
        throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
      }
      using (SparseMatrix3.SortedInsertor sortedInsertor = new SparseMatrix3.SortedInsertor(this))
      {
        int lastRow = -1;
        int lastCol = -1;
        int value;
        if (sumDuplicates)
        {
          int i = 0;
          while (i < count)
          {
            value = (int)valList[i];
            // lastRow and lastCol start at -1, so the first entry never matches the previous one.
            if (lastRow == (int)index0List[i] && lastCol == (int)index1List[i])
            {
              // The previous entry had the same coordinates, so the last stored cell is that
              // coordinate. Its value is updated in place instead of appending a second cell.
              int storedValue = Int32Ops.ConvertVal(this.val[this.val.Count - 1]);
              this.val[this.val.Count - 1] = storedValue + value;
            }
            else
            {
              lastRow = (int)index0List[i];
              lastCol = (int)index1List[i];
              sortedInsertor.TestAndInsert(lastRow, lastCol, value);
            }
            i++;
          }
        }
        else
        {
          int j = 0;
          while (j < count)
          {
            value = (int)valList[j];
            if (lastRow == (int)index0List[j] && lastCol == (int)index1List[j])
            {
              // Without summing, the later of two adjacent repeats replaces the stored value, so
              // the last one wins.
              this.val[this.val.Count - 1] = value;
            }
            else
            {
              lastRow = (int)index0List[j];
              lastCol = (int)index1List[j];
              sortedInsertor.TestAndInsert(lastRow, lastCol, value);
            }
            j++;
          }
        }
      }
    }
    /// <summary>
    /// Single-index form of the sorted import. Indices go to row 0's columns through
    /// TestAndInsert(j, v), which rejects any index lower than the one before it.
    /// </summary>
    private void InitFromSortedList(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
    {
      int count = index0List.Count;
      int valCount = valList.Count;
      if (count != valCount)
      {
        throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
      }
      using (SparseMatrix3.SortedInsertor sortedInsertor = new SparseMatrix3.SortedInsertor(this))
      {
        int lastIndex = -1;
        int value;
        if (sumDuplicates)
        {
          int i = 0;
          while (i < count)
          {
            value = (int)valList[i];
            if (lastIndex == (int)index0List[i])
            {
              int storedValue = Int32Ops.ConvertVal(this.val[this.val.Count - 1]);
              this.val[this.val.Count - 1] = storedValue + value;
            }
            else
            {
              lastIndex = (int)index0List[i];
              sortedInsertor.TestAndInsert(lastIndex, value);
            }
            i++;
          }
        }
        else
        {
          int j = 0;
          while (j < count)
          {
            value = (int)valList[j];
            if (lastIndex == (int)index0List[j])
            {
              this.val[this.val.Count - 1] = value;
            }
            else
            {
              lastIndex = (int)index0List[j];
              sortedInsertor.TestAndInsert(lastIndex, value);
            }
            j++;
          }
        }
      }
    }
    /// <summary>
    /// Accepts coordinates in any order. When size0 * size1 fits in int, each cell is keyed by its
    /// row-major position, so one sort orders it by row and by column together. Otherwise it sorts
    /// by row and then sorts each row's run by column.
    /// </summary>
    private void InitFromUnsortedList(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
    {
      int count = index0List.Count;
      int index1Count = index1List.Count;
      int valCount = valList.Count;
      if (count != index1Count || count != valCount)
      {
        throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
      }
      int colCount = this.sizedim1;
      int rowCount = this.sizedim0;
      // A product that wraps around no longer divides back to rowCount. Example: 100000 x 100000
      // wraps, so this path is skipped.
      if (unchecked(rowCount * colCount) / colCount == rowCount)
      {
        if (sumDuplicates)
        {
          for (int i = 0; i < count; i++)
          {
            int row = (int)index0List[i];
            int col = (int)index1List[i];
            // The key is sizedim1 * row + col, computed in long and stored in colIndx for now.
            // Example: with 4 columns, (2,3) gives 11.
            this.colIndx.Add((int)((long)this.sizedim1 * row + col));
            this.val.Add((int)valList[i]);
          }
          // Sorting the keys carries the values along. CountCells is read again afterwards because
          // ArrayHelpers.SumDuplicates can change the number of cells.
          ArrayHelpers.SortByKeys(this.colIndx, this.val, 0, this.CountCells - 1);
          ArrayHelpers.SumDuplicates(this.colIndx, this.val);
        }
        else
        {
          // positions records each cell's input position. It is carried through the sort and
          // passed to ArrayHelpers.KeepLastDuplicates together with the keys and values.
          IndexBuffer positions = new IndexBuffer((ulong)count);
          for (int i = 0; i < count; i++)
          {
            int row = (int)index0List[i];
            int col = (int)index1List[i];
            positions.Add(i);
            this.colIndx.Add((int)((long)this.sizedim1 * row + col));
            this.val.Add((int)valList[i]);
          }
          ArrayHelpers.SortByKeys(this.colIndx, positions, this.val, 0, this.CountCells - 1);
          ArrayHelpers.KeepLastDuplicates(this.colIndx, this.val, positions);
        }
        // Decodes each key back to row and column, overwriting the key with the column in place
        // and filling rowBegin for every row up to the key's row. Example: width 4 and keys
        // [1,9,11] give columns [1,1,3] and rowBegin[1] = rowBegin[2] = 1.
        count = this.CountCells;
        int lastRow = 0;
        for (int k = 0; k < count; k++)
        {
          long hash = this.colIndx[k];
          long width = this.sizedim1;
          int row = (int)(hash / width);
          int col = (int)(hash % width);
          if (row > lastRow)
          {
            for (int r = lastRow + 1; r <= row; r++)
            {
              this.rowBegin[r] = k;
            }
            lastRow = row;
          }
          this.colIndx[k] = col;
        }
        // Rows after the last occupied one start at the cell count, which also sets the sentinel.
        // rowBegin[0] stays 0 from allocation or from the clear done by the import methods.
        for (int r = lastRow + 1; r <= this.sizedim0; r++)
        {
          this.rowBegin[r] = count;
        }
        return;
      }
      // Fallback when the row-major key would overflow. Row indices are kept in a separate buffer
      // that moves with the columns and values during the sorts.
      IndexBuffer rowIndices = new IndexBuffer((ulong)((long)(count + 131071) & -131072L));
      if (sumDuplicates)
      {
        for (int n = 0; n < count; n++)
        {
          rowIndices.Add((int)index0List[n]);
          this.colIndx.Add((int)index1List[n]);
          this.val.Add((int)valList[n]);
        }
        ArrayHelpers.SortByKeys(rowIndices, this.colIndx, this.val, 0, this.CountCells - 1);
        int currentRow = 0;
        int segmentStart = 0;
        // After the pass over the whole range, each run of equal row indices is passed again to
        // ArrayHelpers.SortByKeys over just that run. The tail run after the loop is handled separately,
        // because the loop only closes a run when a larger row index appears.
        for (int f = 0; f < count; f++)
        {
          if (rowIndices[f] > currentRow)
          {
            if (f > segmentStart + 1)
            {
              ArrayHelpers.SortByKeys(this.colIndx, this.val, segmentStart, f - 1);
            }
            segmentStart = f;
            currentRow = rowIndices[f];
          }
        }
        if (count > segmentStart + 1)
        {
          ArrayHelpers.SortByKeys(this.colIndx, this.val, segmentStart, count - 1);
        }
        // The row, column and value buffers are passed together to ArrayHelpers.SumDuplicates. The
        // cell count is then read again before rowBegin is rebuilt from the sorted row indices.
        ArrayHelpers.SumDuplicates(rowIndices, this.colIndx, this.val);
        count = this.CountCells;
        int lastRow = 0;
        for (int d = 0; d < count; d++)
        {
          if (rowIndices[d] > lastRow)
          {
            for (int r = lastRow + 1; r <= rowIndices[d]; r++)
            {
              this.rowBegin[r] = d;
            }
            lastRow = rowIndices[d];
          }
        }
        for (int r = lastRow + 1; r <= this.sizedim0; r++)
        {
          this.rowBegin[r] = count;
        }
        return;
      }
      // Fallback without summing. colIndx first holds the row indices as sort keys, and rowIndices
      // holds input positions, not rows.
      for (int q = 0; q < count; q++)
      {
        rowIndices.Add(q);
        this.colIndx.Add((int)index0List[q]);
      }
      // Only positions travel with the row keys here, so columns and values are looked up from the
      // input afterwards.
      ArrayHelpers.SortByKeys(this.colIndx, rowIndices, 0, count - 1);
      int previousRow = 0;
      // rowBegin is built from the sorted row keys while colIndx still holds rows. Example: sorted
      // rows [0,2,2] give rowBegin[1] = rowBegin[2] = 1, and the tail loop then sets the rest to
      // 3.
      for (int c = 0; c < count; c++)
      {
        if (this.colIndx[c] > previousRow)
        {
          for (int p = previousRow + 1; p <= this.colIndx[c]; p++)
          {
            this.rowBegin[p] = c;
          }
          previousRow = this.colIndx[c];
        }
      }
      for (int o = previousRow + 1; o <= this.sizedim0; o++)
      {
        this.rowBegin[o] = count;
      }
      // Each sorted slot is mapped back to its input entry, so colIndx is overwritten with real
      // columns and val is appended in the same order.
      for (int m = 0; m < count; m++)
      {
        int source = rowIndices[m];
        this.colIndx[m] = (int)index1List[source];
        this.val.Add((int)valList[source]);
      }
      // Each row segment with more than one cell is passed to ArrayHelpers.SortByKeys separately, with its
      // input positions kept alongside.
      for (int y = 0; y < this.sizedim0; y++)
      {
        int start = this.rowBegin[y];
        int end = this.rowBegin[y + 1];
        if (end - start > 1)
        {
          ArrayHelpers.SortByKeys(this.colIndx, rowIndices, this.val, start, end - 1);
        }
      }
      // Row-bounded duplicate handling, which is given the per-row offsets together with the input
      // positions.
      ArrayHelpers.KeepLastDuplicates(this.sizedim0, this.rowBegin, this.colIndx, this.val, rowIndices);
    }
    /// <summary>
    /// Single-row unsorted import. It chooses between sorting all entries and a bitmap of seen
    /// columns. The sort is used when the bitmap's word count, sizedim1 / 32, exceeds the number of
    /// entries.
    /// </summary>
    private void InitFromUnsortedList(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
    {
      int count = index0List.Count;
      int valCount = valList.Count;
      if (count != valCount)
      {
        throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
      }
      // wordShift is 5, so index >> 5 selects a 32-bit word and the low 5 bits select a bit. Example:
      // index 70 is word 2, bit 6.
      int wordShift = (int)Math.Log(32.0, 2.0);
      // Example: 10000 columns need 312 words. With 100 entries 312 > 100, so sorting is used.
      // With 1000 entries the bitmap path is taken.
      if (this.sizedim1 >> wordShift > count)
      {
        if (sumDuplicates)
        {
          for (int i = 0; i < count; i++)
          {
            this.colIndx.Add((int)index0List[i]);
            this.val.Add((int)valList[i]);
          }
          ArrayHelpers.SortByKeys(this.colIndx, this.val, 0, this.CountCells - 1);
          ArrayHelpers.SumDuplicates(this.colIndx, this.val);
          // All cells are in row 0, so only the first row start and the sentinel are written.
          this.rowBegin[0] = 0;
          this.rowBegin[1] = this.CountCells;
          return;
        }
        IndexBuffer positions = new IndexBuffer((ulong)count);
        for (int j = 0; j < count; j++)
        {
          positions.Add(j);
          this.colIndx.Add((int)index0List[j]);
          this.val.Add((int)valList[j]);
        }
        ArrayHelpers.SortByKeys(this.colIndx, positions, this.val, 0, this.CountCells - 1);
        ArrayHelpers.KeepLastDuplicates(this.colIndx, this.val, positions);
        this.rowBegin[0] = 0;
        this.rowBegin[1] = this.CountCells;
        return;
      }
      else
      {
        // Bitmap path: the first occurrence of each column is stored, and the input positions of
        // later occurrences are kept in duplicates, to be applied after the distinct cells are
        // sorted.
        IndexBuffer duplicates = new IndexBuffer((ulong)Math.Min(1024, count));
        // One bit per column, plus a spare word. Example: 64 columns allocate 3 words.
        int[] seenBits = new int[(this.sizedim1 >> wordShift) + 1];
        this.rowBegin[0] = 0;
        for (int k = 0; k < count; k++)
        {
          int word = (int)index0List[k] >> wordShift;
          int bit = (int)index0List[k] - (word << wordShift);
          int mask = 1 << bit;
          if ((seenBits[word] & mask) != 0)
          {
            duplicates.Add(k);
          }
          else
          {
            this.colIndx.Add((int)index0List[k]);
            this.val.Add((int)valList[k]);
            seenBits[word] |= mask;
          }
        }
        // Set before the sort because sorting reorders the cells but does not change their count.
        this.rowBegin[1] = this.CountCells;
        ArrayHelpers.SortByKeys(this.colIndx, this.val, 0, this.CountCells - 1);
        int distinctCount = this.CountCells;
        if (sumDuplicates)
        {
          for (int l = 0; l < duplicates.Count; l++)
          {
            int position = duplicates[l];
            // The search is limited to the distinct cells and always finds the index, because a
            // column is marked seen only when its first occurrence is stored.
            int index = this.colIndx.BinarySearch(0, distinctCount, (int)index0List[position], null);
            int value = Int32Ops.ConvertVal(valList[position]);
            int storedValue = this.val[index];
            this.val[index] = storedValue + value;
          }
          return;
        }
        // Duplicates are applied in input order, so when not summing, the last occurrence's value
        // is what remains.
        for (int m = 0; m < duplicates.Count; m++)
        {
          int position = duplicates[m];
          int index = this.colIndx.BinarySearch(0, distinctCount, (int)index0List[position], null);
          this.val[index] = (int)valList[position];
        }
      }
    }
    /// <summary>
    /// Replaces the contents while keeping the dimensions. When colIndx's capacity is at most the
    /// input count, both buffers are cleared and reused. Otherwise new buffers are allocated, with
    /// the count rounded up to a multiple of 131072.
    /// </summary>
    public virtual void ImportFromList(IList index0List, IList index1List, IList valList, SortOrder inputOrder)
    {
      int count = valList.Count;
      if (this.colIndx.Capacity <= count)
      {
        this.colIndx.Clear();
        this.val.Clear();
      }
      else
      {
        count = (count + 131071 & -131072);
        ulong capacity = (ulong)count;
        this.colIndx = new IndexBuffer(capacity);
        this.val = new IndexBuffer(capacity);
      }
      // Clearing rowBegin removes the previous offsets. The unsorted rebuilds write only from row
      // 1 onward and rely on rowBegin[0] being 0.
      System.Array.Clear(this.rowBegin, 0, this.sizedim0 + 1);
      // Only SortedBy0 takes the sorted path. Any other SortOrder value goes through the unsorted
      // import.
      if (inputOrder == SortOrder.SortedBy0)
      {
        this.InitFromSortedList(index0List, index1List, valList, typeof(int) != typeof(object));
        return;
      }
      this.InitFromUnsortedList(index0List, index1List, valList, typeof(int) != typeof(object));
    }
    public virtual void ImportFromList(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool sortedInput)
    {
      int count = valList.Count;
      if (this.colIndx.Capacity <= count)
      {
        this.colIndx.Clear();
        this.val.Clear();
      }
      else
      {
        count = (count + 131071 & -131072);
        ulong capacity = (ulong)count;
        this.colIndx = new IndexBuffer(capacity);
        this.val = new IndexBuffer(capacity);
      }
      System.Array.Clear(this.rowBegin, 0, this.sizedim0 + 1);
      if (sortedInput)
      {
        this.InitFromSortedList(index0List, valList, typeof(int) != typeof(object));
        return;
      }
      this.InitFromUnsortedList(index0List, valList, typeof(int) != typeof(object));
    }
    /// <summary>
    /// Marked obsolete with error set to true, so any call site fails to compile. The body matches
    /// ExportToLists but fills ArrayList objects, using null placeholders.
    /// </summary>
    [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
    public virtual void ExportToList(out IList index0List, out IList index1List, out IList valList, SortOrder outputOrder)
    {
      if (outputOrder == SortOrder.SortedBy1)
      {
        int countCells = this.CountCells;
        index0List = new ArrayList(countCells);
        index1List = new ArrayList(countCells);
        valList = new ArrayList(countCells);
        int[] colOffset = new int[this.sizedim1];
        for (int i = 0; i < countCells; i++)
        {
          index0List.Add(null);
          index1List.Add(null);
          valList.Add(null);
          colOffset[this.colIndx[i]]++;
        }
        int prevCount = colOffset[0];
        colOffset[0] = 0;
        for (int j = 1; j < this.sizedim1; j++)
        {
          int start = colOffset[j - 1] + prevCount;
          prevCount = colOffset[j];
          colOffset[j] = start;
        }
        for (int k = 0; k < this.sizedim0; k++)
        {
          for (int cell = this.rowBegin[k]; cell < this.rowBegin[k + 1]; cell++)
          {
            int position = colOffset[this.colIndx[cell]]++;
            index0List[position] = k;
            index1List[position] = this.colIndx[cell];
            valList[position] = this.val[cell];
          }
        }
        return;
      }
      int cellCount = this.CountCells;
      index1List = new ArrayList(this.colIndx);
      valList = new ArrayList(this.val);
      index0List = new ArrayList(cellCount);
      int l = 0;
      while (l < this.sizedim0 && index0List.Count < cellCount)
      {
        for (int cell = this.rowBegin[l]; cell < this.rowBegin[l + 1]; cell++)
        {
          index0List.Add(l);
        }
        l++;
      }
    }
    [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
    public virtual void ExportToList(out IList index0List, out IList valList)
    {
      // For a single-column matrix, the rowBegin array itself is copied, sizedim0 + 1 entries.
      // Otherwise the column indices are copied.
      if (this.sizedim1 == 1)
      {
        index0List = new ArrayList(this.rowBegin);
      }
      else
      {
        index0List = new ArrayList(this.colIndx);
      }
      valList = new ArrayList(this.val);
    }
    /// <summary>
    /// SortedBy1 produces column-major output through a counting sort on column. Any other order
    /// copies the storage as it is (row-major) and expands the row starts into one row index per
    /// cell.
    /// </summary>
    public virtual void ExportToLists(out List<int> index0List, out List<int> index1List, out List<int> valList, SortOrder outputOrder)
    {
      if (outputOrder == SortOrder.SortedBy1)
      {
        int countCells = this.CountCells;
        index0List = new List<int>(countCells);
        index1List = new List<int>(countCells);
        valList = new List<int>(countCells);
        int[] colOffset = new int[this.sizedim1];
        for (int i = 0; i < countCells; i++)
        {
          // Placeholders give the lists their full length, so the placement loop can write by
          // position.
          index0List.Add(-1);
          index1List.Add(-1);
          valList.Add(0);
          colOffset[this.colIndx[i]]++;
        }
        // This is an exclusive prefix sum done in place. prevCount holds the count of the previous
        // column before it is overwritten. Example: counts [2,0,3] become starts [0,2,2].
        int prevCount = colOffset[0];
        colOffset[0] = 0;
        for (int j = 1; j < this.sizedim1; j++)
        {
          int start = colOffset[j - 1] + prevCount;
          prevCount = colOffset[j];
          colOffset[j] = start;
        }
        for (int k = 0; k < this.sizedim0; k++)
        {
          for (int cell = this.rowBegin[k]; cell < this.rowBegin[k + 1]; cell++)
          {
            // The column's cursor hands out the next slot and advances. Rows are scanned in
            // ascending order, so within each column the rows come out ascending. Example: starts
            // [0,2,2] put the first cell of column 2 at 2 and the second at 3.
            int position = colOffset[this.colIndx[cell]]++;
            index0List[position] = k;
            index1List[position] = this.colIndx[cell];
            valList[position] = this.val[cell];
          }
        }
        return;
      }
      int cellCount = this.CountCells;
      index1List = new List<int>(this.colIndx);
      index0List = new List<int>(cellCount);
      valList = new List<int>(this.val);
      int l = 0;
      // Each row's cell count becomes that many copies of its index. Example: rowBegin [0,2,2,3]
      // gives [0,0,2]. The loop also stops once every cell has a row, which skips trailing empty
      // rows.
      while (l < this.sizedim0 && index0List.Count < cellCount)
      {
        for (int cell = this.rowBegin[l]; cell < this.rowBegin[l + 1]; cell++)
        {
          index0List.Add(l);
        }
        l++;
      }
    }
    public virtual void ExportToLists(out List<int> index0List, out List<int> valList)
    {
      // For a single-column matrix, the rows of the cells (from rowBegin) are returned as the index
      // list rather than the column indices, which are all 0 there.
      if (this.sizedim1 == 1)
      {
        index0List = ArrayHelpers.OffsetsToIndices(this.rowBegin, this.sizedim0);
      }
      else
      {
        index0List = new List<int>(this.colIndx);
      }
      valList = new List<int>(this.val);
    }
    /// <summary>
    /// Reads a sparse matrix from text in MatrixMarket coordinate form (with or without header) or
    /// in plain coordinate lines. The triples are collected in rowIndices, colIndx and val, and
    /// then pass through one shared rebuild. The matrix's dimensions are replaced by those from the
    /// file.
    /// </summary>
    public virtual void ImportFromFile(string fileName, SparseFileFormat sff, [MarshalAs(UnmanagedType.U1)] bool zeroIndexing)
    {
      // The reader detects the encoding from a byte-order mark, and disposing it closes the
      // underlying file stream.
      using (StreamReader streamReader = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read), true))
      {
        bool isPattern = false;
        bool isSymmetric = false;
        bool isSkewSymmetric = false;
        // The default value for pattern entries, which have no value column, so each such entry is
        // stored as 1.
        int value = 1;
        string line = null;
        char[] separator = new char[]
        {
          ' ',
          ','
        };
        string[] fields = null;
        int rowCount = 0;
        int colCount = 0;
        int nnz = 0;
        IndexBuffer rowIndices;
        switch (sff)
        {
          case SparseFileFormat.MatrixMarket:
          case SparseFileFormat.MatrixMarketNoHeader:
            if (sff == SparseFileFormat.MatrixMarket)
            {
              line = streamReader.ReadLine();
              if (line == null)
              {
                throw new FormatException("Error reading matrix data file");
              }
              // The header is split on spaces or commas into at most 6 fields. The checks accept
              // only real or integer coordinate matrices, so complex data and hermitian symmetry
              // throw FormatException.
              fields = line.Split(separator, 6, StringSplitOptions.RemoveEmptyEntries);
              if (fields[0] != "%%MatrixMarket" || fields[1].ToLower() != "matrix" || fields[2].ToLower() != "coordinate" || fields[3].ToLower() == "complex" || fields[4].ToLower() == "hermitian")
              {
                throw new FormatException("Error reading matrix data file");
              }
              if (fields[3].ToLower() == "pattern")
              {
                isPattern = true;
              }
              if (fields[4].ToLower() == "symmetric")
              {
                isSymmetric = true;
              }
              else if (fields[4].ToLower() == "skew-symmetric")
              {
                isSkewSymmetric = true;
              }
            }
            // Skips comment lines starting with '%'. An empty line here makes line[0] throw
            // IndexOutOfRangeException.
            do
            {
              line = streamReader.ReadLine();
              if (line == null)
              {
                throw new FormatException("Error reading matrix data file");
              }
            }
            while (line[0] == '%');
            // The size line is rows, columns and entry count. All three must be positive, or
            // InvalidDataException is thrown.
            fields = line.Split(separator, 4, StringSplitOptions.RemoveEmptyEntries);
            rowCount = int.Parse(fields[0]);
            colCount = int.Parse(fields[1]);
            nnz = int.Parse(fields[2]);
            if (rowCount <= 0 || colCount <= 0 || nnz <= 0)
            {
              throw new InvalidDataException();
            }
            if (!isSymmetric && !isSkewSymmetric)
            {
              // Symmetric and skew-symmetric files can add a mirrored copy of each entry, so twice
              // the entry count is reserved.
              if (this.val == null || nnz > this.val.Capacity)
              {
                ulong capacity = (ulong)nnz;
                this.val = new IndexBuffer(capacity);
                this.colIndx = new IndexBuffer(capacity);
              }
            }
            else
            {
              if (this.val == null || nnz * 2 > this.val.Capacity)
              {
                ulong capacity = (ulong)(nnz * 2);
                this.val = new IndexBuffer(capacity);
                this.colIndx = new IndexBuffer(capacity);
              }
            }
            this.val.Clear();
            this.colIndx.Clear();
            // rowBegin is reallocated only when the row count changes. Otherwise the old array is
            // reused, and the rebuild overwrites every entry after the first.
            if (rowCount != this.sizedim0)
            {
              this.rowBegin = new int[rowCount + 1];
            }
            this.sizedim0 = rowCount;
            this.sizedim1 = colCount;
            if (!isSymmetric && !isSkewSymmetric)
            {
              rowIndices = new IndexBuffer((ulong)nnz);
            }
            else
            {
              rowIndices = new IndexBuffer((ulong)(nnz * 2));
            }
            // Reads exactly the declared number of entries. A missing first entry line is skipped,
            // but a missing later line throws InvalidDataException.
            for (int n = 0; n < nnz; n++)
            {
              line = streamReader.ReadLine();
              if (line == null)
              {
                if (n == 0)
                {
                  continue;
                }
                throw new InvalidDataException();
              }
              if (n == 0)
              {
                // The first entry decides the layout: two fields mean a pattern file, even without
                // a header. Later lines are split to 3 or 4 fields to match.
                fields = line.Split(separator, 4, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 2)
                {
                  isPattern = true;
                }
                else
                {
                  // Values are parsed as double and cast to int, which truncates toward zero: 2.9
                  // gives 2 and -2.9 gives -2.
                  value = (int)double.Parse(fields[2]);
                }
              }
              else if (isPattern)
              {
                fields = line.Split(separator, 3, StringSplitOptions.RemoveEmptyEntries);
              }
              else
              {
                fields = line.Split(separator, 4, StringSplitOptions.RemoveEmptyEntries);
                value = (int)double.Parse(fields[2]);
              }
              int row = int.Parse(fields[0]);
              int col = int.Parse(fields[1]);
              // Zero-based indices must lie within the declared size. One-based indices are
              // checked against 1..size and then shifted down. Example: "3 1" becomes row 2,
              // column 0.
              if (zeroIndexing)
              {
                if (row < 0 || col < 0 || row >= rowCount || col >= colCount)
                {
                  throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                }
              }
              else
              {
                if (row <= 0 || col <= 0 || row > rowCount || col > colCount)
                {
                  throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                }
                row--;
                col--;
              }
              rowIndices.Add(row);
              this.colIndx.Add(col);
              this.val.Add(value);
              // Diagonal entries are stored once. Off-diagonal entries are mirrored, with the same
              // value for symmetric files and the negated value for skew-symmetric ones. Example:
              // (2,0,5) in a skew-symmetric file also adds (0,2,-5).
              if (row != col)
              {
                if (isSymmetric)
                {
                  rowIndices.Add(col);
                  this.colIndx.Add(row);
                  this.val.Add(value);
                }
                else if (isSkewSymmetric)
                {
                  rowIndices.Add(col);
                  this.colIndx.Add(row);
                  this.val.Add(-value);
                }
              }
            }
            if (rowCount != this.sizedim0)
            {
              this.sizedim0 = rowCount;
              this.rowBegin = new int[rowCount + 1];
            }
            this.sizedim1 = colCount;
            break;
          // Plain coordinate lines without a size line. A first pass counts lines to size the
          // buffers, then the stream is rewound. The dimensions grow to the largest index + 1.
          // Example: entries at (0,3) and (5,1) give a 6 x 4 matrix.
          case SparseFileFormat.Coordinate:
          {
            int lineCount = 0;
            while (streamReader.ReadLine() != null)
            {
              lineCount++;
            }
            // The reader's buffer must be discarded as well as the stream rewound. Otherwise
            // ReadLine would return text left over from the counting pass.
            streamReader.DiscardBufferedData();
            streamReader.BaseStream.Seek(0L, SeekOrigin.Begin);
            if (this.val == null || lineCount > this.val.Capacity)
            {
              ulong capacity = (ulong)lineCount;
              this.colIndx = new IndexBuffer(capacity);
              this.val = new IndexBuffer(capacity);
            }
            this.val.Clear();
            this.colIndx.Clear();
            rowIndices = new IndexBuffer((ulong)lineCount);
            bool firstLine = true;
            while ((line = streamReader.ReadLine()) != null)
            {
              if (firstLine)
              {
                fields = line.Split(separator, 4, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 2)
                {
                  isPattern = true;
                }
                else
                {
                  value = (int)double.Parse(fields[2]);
                }
              }
              else if (isPattern)
              {
                fields = line.Split(separator, 3, StringSplitOptions.RemoveEmptyEntries);
              }
              else
              {
                fields = line.Split(separator, 4, StringSplitOptions.RemoveEmptyEntries);
                value = (int)double.Parse(fields[2]);
              }
              int row = int.Parse(fields[0]);
              int col = int.Parse(fields[1]);
              // Only negative indices are rejected here, because there is no declared size to
              // check against.
              if (zeroIndexing)
              {
                if (row < 0 || col < 0)
                {
                  throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                }
              }
              else
              {
                if (row <= 0 || col <= 0)
                {
                  throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                }
                row--;
                col--;
              }
              rowIndices.Add(row);
              this.colIndx.Add(col);
              if (rowCount < row + 1)
              {
                rowCount = row + 1;
              }
              if (colCount < col + 1)
              {
                colCount = col + 1;
              }
              this.val.Add(value);
              firstLine = false;
            }
            if (rowCount != this.sizedim0)
            {
              this.sizedim0 = rowCount;
              this.rowBegin = new int[rowCount + 1];
            }
            this.sizedim1 = colCount;
            break;
          }
          // The Harwell_Boeing format throws NotImplementedException. Any other format value
          // returns without changing the matrix.
          case SparseFileFormat.Harwell_Boeing:
            throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
          default:
            return;
        }
        // This rebuild is shared by both formats. Runs of equal row index are passed to
        // ArrayHelpers.SortByKeys individually, then rowBegin is filled by the same gap-filling walk as the
        // list import.
        int currentRow = 0;
        int segmentStart = 0;
        int count = this.val.Count;
        ArrayHelpers.SortByKeys(rowIndices, this.colIndx, this.val, 0, count - 1);
        for (int q = 0; q < count; q++)
        {
          if (rowIndices[q] > currentRow)
          {
            if (q > segmentStart + 1)
            {
              ArrayHelpers.SortByKeys(this.colIndx, this.val, segmentStart, q - 1);
            }
            segmentStart = q;
            currentRow = rowIndices[q];
          }
        }
        if (count > segmentStart + 1)
        {
          ArrayHelpers.SortByKeys(this.colIndx, this.val, segmentStart, count - 1);
        }
        // Repeated coordinates from the file pass through ArrayHelpers.SumDuplicates. The cell
        // count is then read again for the rowBegin walk.
        ArrayHelpers.SumDuplicates(rowIndices, this.colIndx, this.val);
        count = this.CountCells;
        currentRow = 0;
        for (int t = 0; t < count; t++)
        {
          if (rowIndices[t] > currentRow)
          {
            for (int r = currentRow + 1; r <= rowIndices[t]; r++)
            {
              this.rowBegin[r] = t;
            }
            currentRow = rowIndices[t];
          }
        }
        for (int r = currentRow + 1; r <= this.sizedim0; r++)
        {
          this.rowBegin[r] = count;
        }
      }
    }
    /// <summary>
    /// With truncation on, at most maxCols columns are printed from each end, with a "...k cols..."
    /// marker between them. The marker count is size1 - 2 * maxCols. The tail starts at max(maxCols, size1
    /// - maxCols), so columns are never printed twice when the row is short.
    /// </summary>
    private void BuildRowString(StringBuilder sb, int row)
    {
      int maxCols = ArrayInternalSettings.GetMaxOutputLength();
      if (!ArrayInternalSettings.GetTruncateMatrixOutput())
      {
        maxCols = this.sizedim1;
      }
      // Rows after the first start with a space, so they line up under the opening '['.
      if (row != 0)
      {
        sb.Append(" ");
      }
      int i = 0;
      while (i < Math.Min(maxCols, this.sizedim1))
      {
        string str = Int32Ops.FormatVal(this.Get(row, i));
        sb.Append(str + " ");
        i++;
      }
      int shownCols = maxCols * 2;
      int colCount = this.sizedim1;
      if (colCount > shownCols)
      {
        sb.Append(string.Format(" ...{0} cols... ", colCount - shownCols));
      }
      int col = Math.Max(maxCols, this.sizedim1 - maxCols);
      while (col < this.sizedim1)
      {
        string str = Int32Ops.FormatVal(this.Get(row, col));
        sb.Append(str + " ");
        col++;
      }
      // The trailing space is removed. Every row except the last also gets ";\n" as a separator.
      if (row != this.sizedim0 - 1)
      {
        sb.Remove(sb.Length - 1, 1);
        sb.Append(";\n");
        return;
      }
      sb.Remove(sb.Length - 1, 1);
    }
    /// <summary>
    /// Prints rows in the same head, marker, tail pattern as BuildRowString uses for columns.
    /// Example with truncation off: the 2x2 matrix with 1 and 2 on the diagonal prints "[1 0;\n 0
    /// 2];".
    /// </summary>
    public override string ToString()
    {
      int maxRows = ArrayInternalSettings.GetMaxOutputLength();
      if (!ArrayInternalSettings.GetTruncateMatrixOutput())
      {
        maxRows = this.sizedim0;
      }
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("[");
      int i = 0;
      while (i < Math.Min(maxRows, this.sizedim0))
      {
        this.BuildRowString(stringBuilder, i);
        i++;
      }
      int shownRows = maxRows * 2;
      int rowCount = this.sizedim0;
      if (rowCount > shownRows)
      {
        stringBuilder.Append(string.Format(" ...{0} rows...\n", rowCount - shownRows));
      }
      int row = Math.Max(maxRows, this.sizedim0 - maxRows);
      while (row < this.sizedim0)
      {
        this.BuildRowString(stringBuilder, row);
        row++;
      }
      stringBuilder.Append("];");
      return stringBuilder.ToString();
    }
    /// <summary>
    /// Returns the cell offset of (i,j), or a negative number whose bitwise complement Set uses as
    /// the insertion offset. It does no bounds checks.
    /// </summary>
    internal int FindIndex(int i, int j)
    {
      int[] rowBegin = this.rowBegin;
      int start = rowBegin[i];
      return this.colIndx.BinarySearch(start, rowBegin[i + 1] - start, j, null);
    }
    /// <summary>
    /// Vector access: a single row reads column idx, and any other shape reads row idx of column 0.
    /// The caller must check the bounds.
    /// </summary>
    internal int Get(int idx)
    {
      int result;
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
    /// A position with no stored cell reads as 0. The row range comes from rowBegin, so i must
    /// already be in range.
    /// </summary>
    internal int Get(int i, int j)
    {
      int[] rowBegin = this.rowBegin;
      int start = rowBegin[i];
      int found = this.colIndx.BinarySearch(start, rowBegin[i + 1] - start, j, null);
      int result;
      if (found >= 0)
      {
        result = this.val[found];
      }
      else
      {
        result = 0;
      }
      return result;
    }
    internal void Set(int idx, int val)
    {
      if (this.sizedim0 == 1)
      {
        this.Set(0, idx, val);
        return;
      }
      this.Set(idx, 0, val);
    }
    /// <summary>
    /// An existing cell is overwritten, even with 0, so it stays stored. A missing cell with value
    /// 0 changes nothing. Otherwise the value is inserted at ~found, and every later row start
    /// moves up by one. Example: rowBegin [0,2,3] and a new cell in row 0 give [0,3,4].
    /// </summary>
    internal void Set(int i, int j, int value)
    {
      int[] rowStarts = this.rowBegin;
      int start = rowStarts[i];
      int found = this.colIndx.BinarySearch(start, rowStarts[i + 1] - start, j, null);
      if (found >= 0)
      {
        this.val[found] = value;
        return;
      }
      if (value != 0)
      {
        int insertAt = ~found;
        this.val.Insert(insertAt, value);
        this.colIndx.Insert(insertAt, j);
        for (int r = i + 1; r <= this.sizedim0; r++)
        {
          rowStarts = this.rowBegin;
          rowStarts[r] = rowStarts[r] + 1;
        }
      }
    }
    /// <summary>
    /// Row-major linear position, the same key AccumulateValue uses. Example: with 4 columns, (2,3)
    /// gives 11.
    /// </summary>
    private int GetLocationHash(int i, int j)
    {
      return this.sizedim1 * i + j;
    }
    /// <summary>
    /// Inverse of GetLocationHash: 11 with 4 columns decodes to row 2, column 3.
    /// </summary>
    private unsafe void DecodeLocationHash(int hash, int* i, int* j)
    {
      *i = hash / this.sizedim1;
      *j = hash % this.sizedim1;
    }
    /// <summary>
    /// Builds index and value buffers from this row's range of the source buffers, starting at the
    /// row's offset with the row's length. The returned object is built from them with sizedim1 as
    /// its length.
    /// </summary>
    public virtual unsafe ISparseArray<int> GetRowSparse(int rowidx)
    {
      this.CheckRowIndex(rowidx);
      int[] rowStarts = this.rowBegin;
      int start = rowStarts[rowidx];
      int length = rowStarts[rowidx + 1] - start;
      IndexBuffer source = this.val;
      IndexBuffer values = new IndexBuffer(start, source.pMem, length);
      source = this.colIndx;
      IndexBuffer cols = new IndexBuffer(start, source.pMem, length);
      return new of(this.sizedim1, cols, values, true);
    }
    /// <summary>
    /// Builds a sizedim0 x 1 result by binary-searching each row for the column. An empty row that
    /// starts at the end of storage means every later row is empty too, so the loop stops there.
    /// </summary>
    public virtual ISparseArray<int> GetColSparse(int colidx)
    {
      this.CheckColIndex(colidx);
      of result = new of(this.sizedim0, 1);
      using (SparseMatrix3.SortedInsertor sortedInsertor = new SparseMatrix3.SortedInsertor(result))
      {
        for (int i = 0; i < this.sizedim0; i++)
        {
          int start = this.rowBegin[i];
          int length = this.rowBegin[i + 1] - start;
          if (length > 0)
          {
            int found = this.colIndx.BinarySearch(start, length, colidx, null);
            if (found >= 0)
            {
              sortedInsertor.Insert(i, 0, this.val[found]);
            }
          }
          else
          {
            if (this.rowBegin[i] == this.CountCells)
            {
              break;
            }
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Between 1 and sizedim0 rows may be requested, and repeats are allowed. Rows are copied in
    /// list order, each checked first. The result's row starts accumulate the cell counts. Example:
    /// rows of length 2 then 0 give [0,2,2].
    /// </summary>
    public virtual unsafe ISparseArray<int> GetRowsSparse(IList<int> rowsToGet)
    {
      if (rowsToGet.Count <= this.sizedim0 && rowsToGet.Count != 0)
      {
        of result = new of(rowsToGet.Count, this.sizedim1);
        result.rowBegin[0] = 0;
        for (int i = 0; i < rowsToGet.Count; i++)
        {
          int row = rowsToGet[i];
          this.CheckRowIndex(row);
          int[] rowBegin = this.rowBegin;
          int start = rowBegin[row];
          int count = rowBegin[row + 1] - start;
          IndexBuffer source = this.colIndx;
          IndexBuffer cols = new IndexBuffer(start, source.pMem, count);
          result.colIndx.AddRange(cols.pMem, cols.Count);
          source = this.val;
          IndexBuffer values = new IndexBuffer(start, source.pMem, count);
          result.val.AddRange(values.pMem, values.Count);
          // Written after each row is appended, so result.rowBegin stays consistent with
          // result.CountCells at every step.
          result.rowBegin[i + 1] = result.CountCells;
        }
        return result;
      }
      throw new ArgumentException(ArrayExceptStrings.invalidSize);
    }
    /// <summary>
    /// Output column j holds source column colsToGet[j]. The loop over j ascends, so each output
    /// row is written in column order whatever order the list is in.
    /// </summary>
    public virtual ISparseArray<int> GetColsSparse(IList<int> colsToGet)
    {
      if (colsToGet.Count <= this.sizedim1 && colsToGet.Count != 0)
      {
        of result = new of(this.sizedim0, colsToGet.Count);
        using (SparseMatrix3.SortedInsertor sortedInsertor = new SparseMatrix3.SortedInsertor(result))
        {
          for (int i = 0; i < this.sizedim0; i++)
          {
            for (int j = 0; j < colsToGet.Count; j++)
            {
              int col = colsToGet[j];
              this.CheckColIndex(col);
              int start = this.rowBegin[i];
              int length = this.rowBegin[i + 1] - start;
              if (length > 0)
              {
                int found = this.colIndx.BinarySearch(start, length, col, null);
                if (found >= 0)
                {
                  sortedInsertor.Insert(i, j, this.val[found]);
                }
              }
              else
              {
                // This break leaves only the loop over requested columns for the current row. The
                // outer loop continues with the next row.
                if (this.rowBegin[i] == this.CountCells)
                {
                  break;
                }
              }
            }
          }
        }
        return result;
      }
      throw new ArgumentException(ArrayExceptStrings.invalidSize);
    }
    /// <summary>
    /// An out-of-range cell offset returns 0 instead of throwing.
    /// </summary>
    public virtual int GetCellValue(int cellIndex)
    {
      int count = this.val.Count;
      int result;
      if (cellIndex >= 0 && cellIndex < count)
      {
        result = this.val[cellIndex];
      }
      else
      {
        result = 0;
      }
      return result;
    }
    /// <summary>
    /// Same result convention as FindIndex, but with the row and column checked first.
    /// </summary>
    public virtual int GetCellIndex(int i, int j)
    {
      this.CheckRowIndex(i);
      this.CheckColIndex(j);
      int[] rowBegin = this.rowBegin;
      int start = rowBegin[i];
      return this.colIndx.BinarySearch(start, rowBegin[i + 1] - start, j, null);
    }
    public virtual int RowLength(int row)
    {
      this.CheckRowIndex(row);
      int[] rowStarts = this.rowBegin;
      return rowStarts[row + 1] - rowStarts[row];
    }
    /// <summary>
    /// Counts matching column indices across all stored cells, so the cost grows with the total
    /// cell count, not with the column's length.
    /// </summary>
    public virtual int ColumnLength(int col)
    {
      this.CheckColIndex(col);
      int count = 0;
      for (int cell = 0; cell < this.colIndx.Count; cell++)
      {
        if (this.colIndx[cell] == col)
        {
          count++;
        }
      }
      return count;
    }
    /// <summary>
    /// Swaps two rows in place. The paired leading cells are exchanged, then the leftover tail of
    /// the longer row is moved and the row starts in between are shifted. Example: rowBegin
    /// [0,3,5,6] and swapping rows 0 and 2 swaps one pair, moves a two-cell tail to the end, and
    /// gives [0,1,3,6].
    /// </summary>
    public virtual void SwapRows(int row1, int row2)
    {
      this.CheckRowIndex(row1);
      this.CheckRowIndex(row2);
      if (row1 != row2)
      {
        if (row1 > row2)
        {
          int swap = row1;
          row1 = row2;
          row2 = swap;
        }
        int[] rowBegin = this.rowBegin;
        int pos1 = rowBegin[row1];
        int pos2 = rowBegin[row2];
        int length1 = rowBegin[row1 + 1] - pos1;
        int length2 = rowBegin[row2 + 1] - pos2;
        int commonLength = Math.Min(length1, length2);
        // Each cell moves with its column index, so both rows stay sorted by column.
        for (int i = commonLength; i > 0; i--)
        {
          int savedVal = this.val[pos1];
          this.val[pos1] = this.val[pos2];
          this.val[pos2] = savedVal;
          int savedCol = this.colIndx[pos1];
          this.colIndx[pos1] = this.colIndx[pos2];
          this.colIndx[pos2] = savedCol;
          pos1++;
          pos2++;
        }
        int shift = Math.Abs(length2 - length1);
        if (shift > 0)
        {
          int[] tailVals = new int[shift];
          int[] tailCols = new int[shift];
          // The longer row was the first one. Its tail is cut out and reinserted at pos2 - shift,
          // because removing shift cells earlier has already pulled row2's position back by that
          // amount. The shift is then negated, so the rows in between move down.
          if (length1 > length2)
          {
            long tailLength = shift;
            long tailStart = pos1;
            this.val.CopyTo(tailStart, tailVals, 0, tailLength);
            this.colIndx.CopyTo(tailStart, tailCols, 0, tailLength);
            this.val.RemoveRange(pos1, shift);
            this.colIndx.RemoveRange(pos1, shift);
            this.val.InsertRange(pos2 - shift, tailVals);
            this.colIndx.InsertRange(pos2 - shift, tailCols);
            shift = -shift;
          }
          else
          {
            // The longer row was the second one. Its tail is cut out and inserted at pos1, right
            // after the swapped prefix that now sits at row1. The rows in between move up by shift.
            if (length2 > length1)
            {
              long tailLength = shift;
              long tailStart = pos2;
              this.val.CopyTo(tailStart, tailVals, 0, tailLength);
              this.colIndx.CopyTo(tailStart, tailCols, 0, tailLength);
              this.val.RemoveRange(pos2, shift);
              this.colIndx.RemoveRange(pos2, shift);
              this.val.InsertRange(pos1, tailVals);
              this.colIndx.InsertRange(pos1, tailCols);
            }
          }
          // The row starts from row1 + 1 through row2 move by the signed shift. row1's own start
          // and everything after row2 are unchanged.
          for (int r = row1 + 1; r <= row2; r++)
          {
            rowBegin = this.rowBegin;
            rowBegin[r] = rowBegin[r] + shift;
          }
        }
      }
    }
    /// <summary>
    /// Compacts out stored cells whose value is zero in a single forward pass. zeroCount counts the zeros
    /// seen so far. Each surviving cell moves back by zeroCount, and each row start moves back by the
    /// zeros found in earlier rows. Example: values [5,0,7 | 0,2] with rowBegin [0,3,5] become
    /// [5,7,2] with rowBegin [0,2,3].
    /// </summary>
    public virtual void RemoveZeros()
    {
      int zeroCount = 0;
      int countCells = this.CountCells;
      for (int i = 0; i < this.sizedim0; i++)
      {
        int[] rowBegin = this.rowBegin;
        int rowStart = rowBegin[i];
        rowBegin[i] = rowStart - zeroCount;
        int cell = rowStart;
        // rowBegin[i + 1] still holds its old offset here, because it is rewritten only when its
        // own row is reached, so the scan covers the row's original cells.
        while (cell < this.rowBegin[i + 1])
        {
          if (this.val[cell] != 0)
          {
            if (zeroCount > 0)
            {
              int index = cell - zeroCount;
              this.val[index] = this.val[cell];
              this.colIndx[index] = this.colIndx[cell];
            }
          }
          else
          {
            zeroCount++;
          }
          cell++;
        }
      }
      int[] lastRowBegin = this.rowBegin;
      int sentinel = this.sizedim0;
      // The row loop adjusts only the first sizedim0 entries, so the sentinel is corrected
      // separately.
      lastRowBegin[sentinel] = lastRowBegin[sentinel] - zeroCount;
      // Survivors were packed to the front, so the last zeroCount cells are stale copies and are dropped
      // in one range.
      int keptCount = countCells - zeroCount;
      this.val.RemoveRange(keptCount, zeroCount);
      this.colIndx.RemoveRange(keptCount, zeroCount);
    }
    /// <summary>
    /// Stages a write in a sorted dictionary keyed by row-major position. A repeated key replaces
    /// the earlier staged value. Storage is not changed until CommitValues.
    /// </summary>
    public virtual void AccumulateValue(int i, int j, int val)
    {
      if (this.accumVals == null)
      {
        this.accumVals = new SortedDictionary<int, int>();
      }
      this.CheckRowIndex(i);
      this.CheckColIndex(j);
      int key = this.sizedim1 * i + j;
      if (this.accumVals.ContainsKey(key))
      {
        this.accumVals[key] = val;
        return;
      }
      this.accumVals.Add(key, val);
    }
    /// <summary>
    /// Vector form: a single row stages column idx, and any other shape stages row idx of column 0.
    /// </summary>
    public virtual void AccumulateValue(int idx, int val)
    {
      if (this.sizedim0 == 1)
      {
        this.AccumulateValue(0, idx, val);
        return;
      }
      this.AccumulateValue(idx, 0, val);
    }
    /// <summary>
    /// Merges staged writes with the stored cells, where a staged value wins over a stored one. It
    /// then clears storage and reinserts every key in ascending order, which is row-major. Staged
    /// zeros are inserted as stored cells.
    /// </summary>
    public virtual void CommitValues()
    {
      if (this.accumVals != null)
      {
        int i = 1;
        int j = 0;
        while (j < this.CountCells)
        {
          // i stays one past the row of cell j and advances until rowBegin[i] exceeds j, stepping
          // over empty rows. Example: rowBegin [0,2,2,3] and j 2 end with i 3, which is row 2.
          if (j >= this.rowBegin[i])
          {
            int rowCount = this.sizedim0;
            while (i <= rowCount)
            {
              i++;
              if (j < this.rowBegin[i])
              {
                break;
              }
            }
          }
          int col = this.colIndx[j];
          int key = this.sizedim1 * (i - 1) + col;
          if (!this.accumVals.ContainsKey(key))
          {
            this.accumVals.Add(key, this.val[j]);
          }
          j++;
        }
        this.colIndx.Clear();
        this.val.Clear();
        System.Array.Clear(this.rowBegin, 0, this.sizedim0 + 1);
        // Capacity is rounded up to a multiple of 131072 of the number of cells to be written.
        this.colIndx.Capacity = (this.accumVals.Count + 131071 & -131072);
        this.val.Capacity = (this.accumVals.Count + 131071 & -131072);
        using (SparseMatrix3.SortedInsertor sortedInsertor = new SparseMatrix3.SortedInsertor(this))
        {
          using (SortedDictionary<int, int>.KeyCollection.Enumerator enumerator = this.accumVals.Keys.GetEnumerator())
          {
            if (enumerator.MoveNext())
            {
              do
              {
                int current = enumerator.Current;
                int colCount = this.sizedim1;
                int row = current / colCount;
                int col = current % colCount;
                sortedInsertor.Insert(row, col, this.accumVals[current]);
              }
              while (enumerator.MoveNext());
            }
          }
          // The staging dictionary is dropped before the insertor's Dispose fills the remaining
          // row starts.
          this.accumVals = null;
        }
      }
    }
    /// <summary>
    /// Each entry is checked and read in enumeration order, and the values are passed as a list to
    /// build the result.
    /// </summary>
    public virtual IArray<int> GetEntries(IEnumerable<IArrayEntry> entries)
    {
      List<int> list = new List<int>();
      foreach (IArrayEntry current in entries)
      {
        this.CheckRowIndex(current.Row);
        this.CheckColIndex(current.Col);
        list.Add(this.Get(current.Row, current.Col));
      }
      return new of(list);
    }
    /// <summary>
    /// Each entry goes through Set, so each new nonzero cell is one insertion that shifts the later
    /// row starts.
    /// </summary>
    public virtual void SetEntries(int value, IEnumerable<IArrayEntry> entries)
    {
      foreach (IArrayEntry current in entries)
      {
        this.CheckRowIndex(current.Row);
        this.CheckColIndex(current.Col);
        this.Set(current.Row, current.Col, value);
      }
    }
    /// <summary>
    /// Each access returns a new enumerator, and each row it yields is a separate deep slice.
    /// </summary>
    public virtual IEnumerable<IArray<int>> Rows
    {
      get
      {
        return new SparseMatrix3.RowEnumerator(this);
      }
    }
    public virtual IEnumerable<IArray<int>> Cols
    {
      get
      {
        return new SparseMatrix3.ColEnumerator(this);
      }
    }
    public virtual IEnumerable<ArrayEntry<int>> Elements
    {
      get
      {
        return new SparseMatrix3.SparseArrayElementEnumerator(this);
      }
    }
    /// <summary>
    /// The column is checked up front, before enumeration starts.
    /// </summary>
    public virtual IEnumerable<ArrayEntry<int>> ColumnElements(int colidx)
    {
      this.CheckColIndex(colidx);
      return new SparseMatrix3.SparseArrayColumnEnumerator(colidx, this);
    }
    public virtual IEnumerable<ArrayEntry<int>> RowElements(int rowidx)
    {
      this.CheckRowIndex(rowidx);
      return new SparseMatrix3.SparseArrayRowEnumerator(rowidx, this);
    }
    public virtual IEnumerable<IArray<int>> AlongDim(int dim)
    {
      throw new NotImplementedException();
    }
    /// <summary>
    /// Yields every position, with absent cells as 0, row-major, so the count is size0 * size1.
    /// </summary>
    public virtual IEnumerator<int> GetEnumerator()
    {
      return new SparseMatrix3.SparseArrayEnumerator(this);
    }
    public virtual IEnumerator GetEnumeratorObj()
    {
      return new SparseMatrix3.SparseArrayEnumerator(this);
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
    /// <summary>
    /// The collection members that would copy, add, remove or search throw NotImplementedException,
    /// while IsFixedSize reports true.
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
    /// Counts every position in the shape, not the stored cells, which is what CountCells gives.
    /// </summary>
    public virtual int Count
    {
      get
      {
        return this.size0 * this.size1;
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
    void ICollection<int>.Add(int val)
    {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);
    }
    void ICollection<int>.Clear()
    {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Contains(int val)
    {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
    }
    public virtual void CopyTo(int[] arr, int startIndex)
    {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
    }
    int IList<int>.IndexOf(int val)
    {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
    }
    void IList<int>.Insert(int index, int val)
    {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    bool ICollection<int>.Remove(int val)
    {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);
    }
    void IList<int>.RemoveAt(int index)
    {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);
    }
    public virtual int this[IArrayEntry entry]
    {
      get
      {
        this.CheckRowIndex(entry.Row);
        this.CheckColIndex(entry.Col);
        return this.Get(entry.Row, entry.Col);
      }
      set
      {
        this.CheckRowIndex(entry.Row);
        this.CheckColIndex(entry.Col);
        this.Set(entry.Row, entry.Col, value);
      }
    }
    /// <summary>
    /// A one-row or one-column matrix takes exactly one index, and any other shape takes exactly
    /// two. Any other count throws ArgumentException.
    /// </summary>
    public virtual int this[IList<int> indices]
    {
      get
      {
        if (this.sizedim0 == 1 || this.sizedim1 == 1)
        {
          if (indices.Count != 1)
          {
            throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
          }
          return this[indices[0]];
        }
        else
        {
          if (indices.Count == 2)
          {
            return this[indices[0], indices[1]];
          }
          throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
        }
      }
      set
      {
        if (this.sizedim0 == 1 || this.sizedim1 == 1)
        {
          if (indices.Count != 1)
          {
            throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
          }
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
    /// Only for one-row or one-column shapes. A single row indexes columns, and a single column
    /// indexes rows. A 1x1 matrix takes the row branch and reads (0, idx).
    /// </summary>
    public virtual int this[int idx]
    {
      get
      {
        if (this.sizedim0 != 1 && this.sizedim1 != 1)
        {
          throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }
        this.CheckIndex(idx);
        int result;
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
      set
      {
        if (this.sizedim0 != 1 && this.sizedim1 != 1)
        {
          throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
        }
        this.CheckIndex(idx);
        if (this.sizedim0 == 1)
        {
          this.Set(0, idx, value);
          return;
        }
        this.Set(idx, 0, value);
      }
    }
    public virtual int this[int idx0, int idx1]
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
    /// For vector shapes the one slice applies along the long dimension, and the other is fixed to
    /// 0..0 with step 1. Otherwise one slice per dimension is required.
    /// </summary>
    public virtual IArray<int> GetSliceDeep(IList<ISlice> slices)
    {
      if (this.sizedim0 == 1 || this.sizedim1 == 1)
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
      else
      {
        if (slices.Count == this.NumDim)
        {
          ISlice colSlice = slices[1];
          ISlice rowSlice = slices[0];
          return this.GetSliceDeep(rowSlice.Start(this.size0), rowSlice.Stop(this.size0), rowSlice.Step(), colSlice.Start(this.size1), colSlice.Stop(this.size1), colSlice.Step());
        }
        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
      }
    }
    /// <summary>
    /// Negative bounds count from the end: -1 means the last index. ArrayHelpers.CheckSliceRange is passed the
    /// resolved bounds. The output length per axis is (last - first) / step + 1. Example: rows 1..9
    /// with step 2 give 5 rows. For a positive column step, each row is walked forward with a
    /// cursor merged against the ascending target columns. For a negative step, it is walked
    /// backward from the row end.
    /// </summary>
    public virtual IArray<int> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
    {
      int numRows = this.sizedim0;
      int startRow = firstRow;
      if (firstRow < 0)
      {
        startRow = numRows + firstRow;
      }
      int endRow = lastRow;
      if (lastRow < 0)
      {
        endRow = numRows + lastRow;
      }
      int numCols = this.sizedim1;
      int startCol = firstCol;
      if (firstCol < 0)
      {
        startCol = numCols + firstCol;
      }
      int endCol = lastCol;
      if (lastCol < 0)
      {
        endCol = numCols + lastCol;
      }
      ArrayHelpers.CheckSliceRange(startRow, endRow, stepRow, this.sizedim0, startCol, endCol, stepCol, this.sizedim1);
      int sliceRows = (endRow - startRow) / stepRow + 1;
      // Integer division gives the count for both signs of step. Example: columns 5 down to 1 with
      // step -2 give (1 - 5) / -2 + 1 = 3, which are columns 5, 3 and 1.
      int sliceCols = (endCol - startCol) / stepCol + 1;
      of result = new of(sliceRows, sliceCols);
      using (SparseMatrix3.SortedInsertor sortedInsertor = new SparseMatrix3.SortedInsertor(result))
      {
        int row = startRow;
        if (stepCol > 0)
        {
          int i = 0;
          while (i < sliceRows)
          {
            int[] rowStarts = this.rowBegin;
            int cell = rowStarts[row];
            int rowEnd = rowStarts[row + 1];
            // A row with no stored cells leaves its output row empty.
            if (cell < rowEnd)
            {
              int col = startCol;
              int j = 0;
              while (j < sliceCols)
              {
                // Both the target columns and the stored columns ascend, so the cursor only moves
                // forward. Once it runs past the row end, no later target can match.
                if (this.colIndx[cell] < col)
                {
                  do
                  {
                    cell++;
                    if (cell >= rowEnd)
                    {
                      break;
                    }
                  }
                  while (this.colIndx[cell] < col);
                }
                if (cell >= rowEnd)
                {
                  break;
                }
                // Only an exact column match is copied, into output column j. Targets that fall
                // between stored columns produce nothing.
                if (this.colIndx[cell] == col && !IsNull(this.val[cell]))
                {
                  sortedInsertor.Insert(i, j, this.val[cell]);
                }
                col += stepCol;
                j++;
              }
            }
            row += stepRow;
            i++;
          }
        }
        else
        {
          int k = 0;
          while (k < sliceRows)
          {
            int[] rowStarts = this.rowBegin;
            int rowStart = rowStarts[row];
            int rowEnd = rowStarts[row + 1];
            // A negative step makes the targets descend, so the cursor starts at the row's last
            // cell and moves backward past columns greater than the target.
            int cell = rowEnd - 1;
            if (rowStart < rowEnd)
            {
              int col = startCol;
              int l = 0;
              while (l < sliceCols)
              {
                if (this.colIndx[cell] > col)
                {
                  do
                  {
                    cell--;
                    if (cell < rowStart)
                    {
                      break;
                    }
                  }
                  while (this.colIndx[cell] > col);
                }
                if (cell < rowStart)
                {
                  break;
                }
                if (this.colIndx[cell] == col && !IsNull(this.val[cell]))
                {
                  sortedInsertor.Insert(k, l, this.val[cell]);
                }
                col += stepCol;
                l++;
              }
            }
            row += stepRow;
            k++;
          }
        }
      }
      return result;
    }
    public virtual IArray<int> GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
    {
      return this.GetSliceDeep(firstRow, lastRow, 1, firstCol, lastCol, 1);
    }
    public virtual IArray<int> GetSliceDeep(int firstIndex, int lastIndex)
    {
      return this.GetSliceDeep(firstIndex, lastIndex, 1);
    }
    /// <summary>
    /// Vector shapes only. An explicit list of positions is built and passed to GetRowsSparse for a
    /// column vector or GetColsSparse for a row vector. Example: start 0, end 6, step 3 give
    /// [0,3,6], and -1 resolves to length - 1.
    /// </summary>
    public virtual IArray<int> GetSliceDeep(int firstIndex, int lastIndex, int step)
    {
      int numRows = this.sizedim0;
      if (numRows != 1 && this.sizedim1 != 1)
      {
        throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
      }
      int numCols = this.sizedim1;
      bool isColumn = numCols == 1;
      long length = isColumn ? numRows : numCols;
      int start = firstIndex;
      if (firstIndex < 0)
      {
        start = (int)length + firstIndex;
      }
      int end = lastIndex;
      if (lastIndex < 0)
      {
        end = (int)length + lastIndex;
      }
      ArrayHelpers.CheckSliceRange(start, end, step, length);
      int count = (end - start) / step + 1;
      List<int> list = new List<int>(count);
      int index = start;
      for (int i = 0; i < count; i++)
      {
        list.Add(index);
        index += step;
      }
      if (isColumn)
      {
        return this.GetRowsSparse(list);
      }
      return this.GetColsSparse(list);
    }
    /// <summary>
    /// Shallow slicing is not supported for this storage, so every GetSlice overload throws.
    /// </summary>
    public virtual IArray<int> GetSlice(IList<ISlice> slices)
    {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
    }
    public virtual IArray<int> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
    {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
    }
    public virtual IArray<int> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
    {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
    }
    public virtual IArray<int> GetSlice(int firstIndex, int lastIndex, int step)
    {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
    }
    public virtual IArray<int> GetSlice(int firstIndex, int lastIndex)
    {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
    }
    /// <summary>
    /// Stages the value at every position of the slice, then rebuilds once through CommitValues. A
    /// value of 0 therefore becomes stored zero cells over the slice.
    /// </summary>
    public virtual void SetSlice(int value, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
    {
      int startRow = firstRow;
      if (firstRow < 0)
      {
        startRow = this.sizedim0 + firstRow;
      }
      int endRow = lastRow;
      if (lastRow < 0)
      {
        endRow = this.sizedim0 + lastRow;
      }
      int startCol = firstCol;
      if (firstCol < 0)
      {
        startCol = this.sizedim1 + firstCol;
      }
      int endCol = lastCol;
      if (lastCol < 0)
      {
        endCol = this.sizedim1 + lastCol;
      }
      ArrayHelpers.CheckSliceRange(startRow, endRow, stepRow, this.sizedim0, startCol, endCol, stepCol, this.sizedim1);
      int sliceRows = (endRow - startRow) / stepRow + 1;
      int sliceCols = (endCol - startCol) / stepCol + 1;
      int row = startRow;
      for (int i = 0; i < sliceRows; i++)
      {
        int col = startCol;
        for (int j = 0; j < sliceCols; j++)
        {
          this.AccumulateValue(row, col, value);
          col += stepCol;
        }
        row += stepRow;
      }
      this.CommitValues();
    }
    /// <summary>
    /// The source's shape must equal the slice's shape. Element (i,j) of the source goes to row
    /// startRow + i * stepRow, column startCol + j * stepCol. Example: rows 0..4 with step 2 need a
    /// source with 3 rows.
    /// </summary>
    public virtual void SetSlice(IArray<int> arrayToCopy, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
    {
      int numRows = this.sizedim0;
      int numCols = this.sizedim1;
      int startRow = firstRow;
      if (firstRow < 0)
      {
        startRow = numRows + firstRow;
      }
      int endRow = lastRow;
      if (lastRow < 0)
      {
        endRow = numRows + lastRow;
      }
      int startCol = firstCol;
      if (firstCol < 0)
      {
        startCol = numCols + firstCol;
      }
      int endCol = lastCol;
      if (lastCol < 0)
      {
        endCol = numCols + lastCol;
      }
      ArrayHelpers.CheckSliceRange(startRow, endRow, stepRow, numRows, startCol, endCol, stepCol, numCols);
      int sliceRows = (endRow - startRow) / stepRow + 1;
      int sliceCols = (endCol - startCol) / stepCol + 1;
      if (arrayToCopy.size0 != sliceRows)
      {
        throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
      }
      if (arrayToCopy.size1 != sliceCols)
      {
        throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
      }
      int row = startRow;
      for (int i = 0; i < sliceRows; i++)
      {
        int col = startCol;
        for (int j = 0; j < sliceCols; j++)
        {
          int value = arrayToCopy[i, j];
          this.AccumulateValue(row, col, value);
          col += stepCol;
        }
        row += stepRow;
      }
      this.CommitValues();
    }
    /// <summary>
    /// Dispatch for ISlice lists, following the same vector and matrix rules as GetSliceDeep.
    /// </summary>
    public virtual void SetSlice(int value, IList<ISlice> slices)
    {
      if (this.sizedim0 == 1 || this.sizedim1 == 1)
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
      if (slices.Count == this.NumDim)
      {
        ISlice colSlice = slices[1];
        ISlice rowSlice = slices[0];
        this.SetSlice(value, rowSlice.Start(this.size0), rowSlice.Stop(this.size0), rowSlice.Step(), colSlice.Start(this.size1), colSlice.Stop(this.size1), colSlice.Step());
        return;
      }
      throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
    }
    public virtual void SetSlice(IArray<int> arr, IList<ISlice> slices)
    {
      if (this.sizedim0 == 1 || this.sizedim1 == 1)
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
      if (slices.Count == this.NumDim)
      {
        ISlice colSlice = slices[1];
        ISlice rowSlice = slices[0];
        this.SetSlice(arr, rowSlice.Start(this.size0), rowSlice.Stop(this.size0), rowSlice.Step(), colSlice.Start(this.size1), colSlice.Stop(this.size1), colSlice.Step());
        return;
      }
      throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);
    }
    public virtual void SetSlice(int value, int firstRow, int lastRow, int firstCol, int lastCol)
    {
      this.SetSlice(value, firstRow, lastRow, 1, firstCol, lastCol, 1);
    }
    public virtual void SetSlice(IArray<int> arr, int firstRow, int lastRow, int firstCol, int lastCol)
    {
      this.SetSlice(arr, firstRow, lastRow, 1, firstCol, lastCol, 1);
    }
    /// <summary>
    /// One-column shapes, including 1x1, slice rows. A single row slices columns of row 0.
    /// </summary>
    public virtual void SetSlice(int value, int firstIndex, int lastIndex, int step)
    {
      if (this.sizedim0 != 1 && this.sizedim1 != 1)
      {
        throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
      }
      if (this.sizedim1 == 1)
      {
        this.SetSlice(value, firstIndex, lastIndex, step, 0, 0, 1);
        return;
      }
      this.SetSlice(value, 0, 0, 1, firstIndex, lastIndex, step);
    }
    public virtual void SetSlice(IArray<int> arr, int firstIndex, int lastIndex, int step)
    {
      if (this.sizedim0 != 1 && this.sizedim1 != 1)
      {
        throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
      }
      if (this.sizedim1 == 1)
      {
        this.SetSlice(arr, firstIndex, lastIndex, step, 0, 0, 1);
        return;
      }
      this.SetSlice(arr, 0, 0, 1, firstIndex, lastIndex, step);
    }
    public virtual void SetSlice(int value, int firstIndex, int lastIndex)
    {
      this.SetSlice(value, firstIndex, lastIndex, 1);
    }
    public virtual void SetSlice(IArray<int> arr, int firstIndex, int lastIndex)
    {
      this.SetSlice(arr, firstIndex, lastIndex, 1);
    }
    /// <summary>
    /// Extracts the column in sparse form and then densifies it.
    /// </summary>
    public virtual IArray<int> GetCol(int colidx)
    {
      return this.GetColSparse(colidx).Densify();
    }
    public virtual IArray<int> GetRow(int rowidx)
    {
      return this.GetRowSparse(rowidx).Densify();
    }
    /// <summary>
    /// The same 1..sizedim1 count check as GetColsSparse, applied before the dense conversion.
    /// </summary>
    public virtual IArray<int> GetCols(IList<int> colsToGet)
    {
      if (colsToGet.Count <= this.sizedim1 && colsToGet.Count != 0)
      {
        return this.GetColsSparse(colsToGet).Densify();
      }
      throw new ArgumentException(ArrayExceptStrings.invalidSize);
    }
    public virtual IArray<int> GetRows(IList<int> rowsToGet)
    {
      if (rowsToGet.Count <= this.sizedim0 && rowsToGet.Count != 0)
      {
        return this.GetRowsSparse(rowsToGet).Densify();
      }
      throw new ArgumentException(ArrayExceptStrings.invalidSize);
    }
    /// <summary>
    /// Writes this matrix's cells into arr as flat row-major positions, sizedim1 * i + j, all in
    /// arr's row 0 through the unchecked single-index insert. arr must start empty, and the
    /// insertor's Dispose sets its remaining row starts.
    /// </summary>
    internal void Flatten(SparseMatrix3 arr)
    {
      this.CheckDim();
      using (SparseMatrix3.SortedInsertor sortedInsertor = new SparseMatrix3.SortedInsertor(arr))
      {
        for (int i = 0; i < this.sizedim0; i++)
        {
          for (int cell = this.rowBegin[i]; cell < this.rowBegin[i + 1]; cell++)
          {
            int j = this.colIndx[cell];
            int flatIndex = this.sizedim1 * i + j;
            sortedInsertor.Insert(flatIndex, this.val[cell]);
          }
        }
      }
    }
    public virtual IArray<int> ToDenseArray()
    {
      return this.Densify();
    }
    /// <summary>
    /// The dense array of the same shape (NewDenseArray), with the stored cells written in.
    /// </summary>
    public virtual IArray<int> Densify()
    {
      return ArrayHelpers.Densify(this.NewDenseArray(this.sizedim0, this.sizedim1), this.sizedim0, this.rowBegin, this.colIndx, this.val, true);
    }
    /// <summary>
    /// The new object receives the same buffer references and the same rowBegin array, so an
    /// in-place change through either object, such as Set or SwapRows, is seen by both. Deepen is
    /// what separates them.
    /// </summary>
    public virtual IArray<int> CopyShallow()
    {
      return new of
      {
        sizedim0 = this.sizedim0,
        sizedim1 = this.sizedim1,
        val = this.val,
        colIndx = this.colIndx,
        rowBegin = this.rowBegin
      };
    }
    public virtual IArray<int> CopyDeep()
    {
      return new of(this);
    }
    /// <summary>
    /// Replaces this object's references with new buffers built from the current ones and with a
    /// copied rowBegin, so objects that shared storage through CopyShallow no longer see this
    /// object's later changes.
    /// </summary>
    public virtual void Deepen()
    {
      IndexBuffer valCopy = new IndexBuffer(this.val);
      IndexBuffer colIndxCopy = new IndexBuffer(this.colIndx);
      int[] oldRowBegin = this.rowBegin;
      int[] rowBeginCopy = new int[oldRowBegin.Length];
      oldRowBegin.CopyTo(rowBeginCopy, 0);
      this.val = valCopy;
      this.colIndx = colIndxCopy;
      this.rowBegin = rowBeginCopy;
    }
    /// <summary>
    /// Builds the transpose with a counting sort on column index. colOffset first counts the cells in
    /// each column. It then becomes the running start offset of each column, and it is advanced as
    /// cells are placed. Example: column counts [2,0,3] give result.rowBegin [0,2,2,5]. Rows are
    /// scanned in ascending order, so the row indices within each output row come out sorted.
    /// </summary>
    public virtual IArray<int> TransposeDeep()
    {
      int countCells = this.CountCells;
      of result = new of(this.sizedim1, this.sizedim0, countCells);
      int[] colOffset = new int[this.sizedim1];
      for (int i = 0; i < countCells; i++)
      {
        // Zero placeholders give the result its full length, so cells can be written by position
        // in the placement loop.
        result.colIndx.Add(0);
        result.val.Add(0);
        colOffset[this.colIndx[i]]++;
      }
      int offset = 0;
      for (int j = 0; j < this.sizedim1; j++)
      {
        result.rowBegin[j] = offset;
        offset += colOffset[j];
        // colOffset[j] is reset to the start offset of column j. It then serves as the write cursor
        // for that column in the placement loop.
        colOffset[j] = result.rowBegin[j];
      }
      result.rowBegin[this.sizedim1] = offset;
      for (int k = 0; k < this.sizedim0; k++)
      {
        for (int cell = this.rowBegin[k]; cell < this.rowBegin[k + 1]; cell++)
        {
          // Each cell goes to the next slot of its column's range, with its row becoming the
          // column index. Example: starts [0,2,2] send the first cell of column 2 to slot 2.
          int position = colOffset[this.colIndx[cell]]++;
          result.colIndx[position] = k;
          result.val[position] = this.val[cell];
        }
      }
      return result;
    }
    /// <summary>
    /// Computes a new transpose with TransposeDeep on each access.
    /// </summary>
    public virtual IArray<int> T
    {
      get
      {
        return this.TransposeDeep();
      }
    }
    public virtual IArray<int> Transpose()
    {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
    }
    public virtual IArray<int> Diagonal
    {
      get
      {
        // A matrix with no rows or no columns returns a 0 x 0 result before the dimension check.
        if (this.sizedim0 == 0 || this.sizedim1 == 0)
        {
          return new of(0, 0);
        }
        this.CheckDim();
        int minSize = Math.Min(this.sizedim0, this.sizedim1);
        of result = new of(minSize, 1);
        using (SparseMatrix3.SortedInsertor sortedInsertor = new SparseMatrix3.SortedInsertor(result))
        {
          for (int i = 0; i < minSize; i++)
          {
            // Each diagonal position is read through Get and inserted even when it is 0, so the
            // minSize x 1 result stores minSize cells.
            sortedInsertor.Insert(i, 0, this.Get(i, i));
          }
        }
        return result;
      }
      set
      {
        this.CheckDim();
        int minSize = Math.Min(this.sizedim0, this.sizedim1);
        // The value must be a row or column vector of length min(rows, cols). Otherwise
        // ArgumentException is thrown.
        if ((value.size0 != 1 && value.size1 != 1) || value.Length != minSize)
        {
          throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);
        }
        // Applies the same rule as Set at each (i,i): overwrite an existing cell, skip a missing
        // 0, and otherwise insert and shift the later row starts by one.
        for (int i = 0; i < minSize; i++)
        {
          int entry = value[i];
          int[] rowStarts = this.rowBegin;
          int start = rowStarts[i];
          int found = this.colIndx.BinarySearch(start, rowStarts[i + 1] - start, i, null);
          if (found >= 0)
          {
            this.val[found] = entry;
          }
          else
          {
            if (entry != 0)
            {
              int insertAt = ~found;
              this.val.Insert(insertAt, entry);
              this.colIndx.Insert(insertAt, i);
              for (int r = i + 1; r <= this.sizedim0; r++)
              {
                rowStarts = this.rowBegin;
                rowStarts[r] = rowStarts[r] + 1;
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Starts from the zero-filled array C# allocates and writes only the stored cells.
    /// </summary>
    public virtual int[,] ToSystemArray()
    {
      this.CheckDim();
      int[,] dense = new int[this.sizedim0, this.sizedim1];
      for (int i = 0; i < this.sizedim0; i++)
      {
        for (int cell = this.rowBegin[i]; cell < this.rowBegin[i + 1]; cell++)
        {
          int j = this.colIndx[cell];
          dense[i, j] = this.val[cell];
        }
      }
      return dense;
    }
    public virtual int[] ToFlatSystemArray()
    {
      this.CheckDim();
      // Row-major layout. Example: with 3 columns, (1,2) lands at index 5.
      int[] flat = new int[this.sizedim1 * this.sizedim0];
      for (int i = 0; i < this.sizedim0; i++)
      {
        int rowOffset = this.sizedim1 * i;
        for (int cell = this.rowBegin[i]; cell < this.rowBegin[i + 1]; cell++)
        {
          int flatIndex = this.colIndx[cell] + rowOffset;
          flat[flatIndex] = this.val[cell];
        }
      }
      return flat;
    }
    /// <summary>
    /// Returns a 1 x (rows * cols) vector, filled through Flatten with the same row-major
    /// positions.
    /// </summary>
    public virtual IArray<int> ToVector()
    {
      of result = new of(1, this.sizedim1 * this.sizedim0);
      this.Flatten(result);
      return result;
    }
  }
}
