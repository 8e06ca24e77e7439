/*
 * Steps through every cell of an IndicatorMatrix in row-major order, tracking a row and a column
 * index. Columns advance first; after the last column the row advances and the column wraps to 0.
 * currentValid records whether the last move landed on a cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    internal partial class IntElementEnumerator : IEnumerator<ArrayEntry<int>>, IDisposable, IEnumerator
    {
      private IndicatorMatrix arr;

      private int lastRowIndex;

      private int lastColIndex;

      private int rowIndex;

      private int colIndex;

      private bool currentValid;

      public IntElementEnumerator(IndicatorMatrix arrIn)
      {
        this.arr = arrIn;
        this.lastRowIndex = arrIn.sizedim0 - 1;
        this.lastColIndex = arrIn.sizedim1 - 1;
        // The column starts at -1 while the row stays 0, so the first MoveNext lands on (0,0).
        this.colIndex = -1;
      }

      public virtual void Reset()
      {
        this.rowIndex = 0;
        this.colIndex = -1;
        this.currentValid = false;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool MoveNext()
      {
        int row;
        int col = this.colIndex;
        // In a 2x3 matrix the moves visit (0,0), (0,1), (0,2), (1,0), (1,1), (1,2). The next call
        // finds both indexes at their last values and returns false.
        if (col < this.lastColIndex)
        {
          this.colIndex = col + 1;
          this.currentValid = true;
        }
        else
        {
          row = this.rowIndex;
          if (row < this.lastRowIndex)
          {
            this.rowIndex = row + 1;
            this.colIndex = 0;
            this.currentValid = true;
          }
          else
            this.currentValid = false;
        }
        return this.currentValid;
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
