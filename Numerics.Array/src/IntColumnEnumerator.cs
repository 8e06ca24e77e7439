/*
 * Walks a two-dimensional int array column by column and yields each column as a slice that covers
 * all rows. The column counter begins at -1 so the first MoveNext reaches column 0. Current should
 * be read only after a MoveNext that returned true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    internal class IntColumnEnumerator : IEnumerator<IArray<int>>, IDisposable, IEnumerator
    {
      private int iCurCol;

      private int maxRow;

      private IArray<int> curArray;

      public IntColumnEnumerator(IArray<int> arr)
      {
        this.curArray = arr;
        this.iCurCol = -1;
        // The last row index is captured once: a 3-row array gives 2, so each column slice spans
        // rows 0 through 2.
        this.maxRow = arr.size0 - 1;
      }

      public virtual void Reset()
      {
        this.iCurCol = -1;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool MoveNext()
      {
        this.iCurCol++;
        // size1 is reread from the array on every call, whereas maxRow keeps the constructor's
        // value.
        return this.iCurCol < this.curArray.size1;
      }

      object IEnumerator.Current
      {
        get
        {
          int iCurCol = this.iCurCol;
          // Requests from GetSlice rows 0..maxRow and the single column iCurCol..iCurCol.
          return this.curArray.GetSlice(0, this.maxRow, iCurCol, iCurCol);
        }
      }

      public virtual IArray<int> Current
      {
        get
        {
          int iCurCol = this.iCurCol;
          return this.curArray.GetSlice(0, this.maxRow, iCurCol, iCurCol);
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
