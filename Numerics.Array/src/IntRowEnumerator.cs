/*
 * Walks a two-dimensional int array row by row and yields each row as a slice that spans every
 * column. The row counter begins at -1, so the first MoveNext reaches row 0. Current is meaningful
 * only after a MoveNext that returned true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    internal class IntRowEnumerator : IEnumerator<IArray<int>>, IDisposable, IEnumerator
    {
      private int iCurRow;

      private int maxCol;

      private IArray<int> curArray;

      public IntRowEnumerator(IArray<int> arr)
      {
        this.curArray = arr;
        this.iCurRow = -1;
        // The last column index is captured once: a 6-column array gives 5, so each row slice
        // covers columns 0 through 5.
        this.maxCol = arr.size1 - 1;
      }

      public virtual void Reset()
      {
        this.iCurRow = -1;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool MoveNext()
      {
        this.iCurRow++;
        // size0 is reread from the array on every call, while maxCol stays as the constructor set
        // it.
        return this.iCurRow < this.curArray.size0;
      }

      object IEnumerator.Current
      {
        get
        {
          int curRow = this.iCurRow;
          // Requests from GetSlice the single row curRow..curRow and columns 0..maxCol.
          return this.curArray.GetSlice(curRow, curRow, 0, this.maxCol);
        }
      }

      public virtual IArray<int> Current
      {
        get
        {
          int curRow = this.iCurRow;
          return this.curArray.GetSlice(curRow, curRow, 0, this.maxCol);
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
}
