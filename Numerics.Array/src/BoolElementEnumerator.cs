/*
 * Visits the elements of a two-dimensional bool array by a flat row-major position. Each position
 * becomes a row and a column, and the element is returned as an ArrayEntry. The full-array
 * constructor covers positions 0 up to size0*size1 in steps of 1. The other constructor takes an
 * explicit start, stop and step. index starts one step before the start, so the first MoveNext
 * lands exactly on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    internal class BoolElementEnumerator : IEnumerator<ArrayEntry<bool>>, IDisposable, IEnumerator
    {
      protected IArray<bool> arrayToEnumerate;

      protected int index;

      protected int startIndex;

      protected int stopIndex;

      protected int step;

      protected int arrsize1;

      public BoolElementEnumerator(IArray<bool> inputArray, int startIndex, int stopIndex, int step)
      {
        this.arrayToEnumerate = inputArray;
        this.startIndex = startIndex;
        this.stopIndex = stopIndex;
        this.step = step;
        this.arrsize1 = inputArray.size1;
        // With start 0 and step 5, index begins at -5, and the first MoveNext brings it to 0.
        this.index = startIndex - step;
      }

      public BoolElementEnumerator(IArray<bool> inputArray)
      {
        this.arrayToEnumerate = inputArray;
        this.step = 1;
        // startIndex keeps its default of 0. A 3x4 array gives stopIndex 12, so positions 0
        // through 11 are visited.
        this.stopIndex = this.arrayToEnumerate.size1 * inputArray.size0;
        this.arrsize1 = this.arrayToEnumerate.size1;
        this.index = this.startIndex - this.step;
      }

      object IEnumerator.Current
      {
        get
        {
          int position = this.index;
          int columns = this.arrsize1;
          // The column is the remainder and the row is the quotient. With 4 columns, position 9
          // gives column 1 and row 2.
          int column = position % columns;
          int row = position / columns;
          ArrayEntry<bool> entry = new ArrayEntry<bool>(row, column, this.arrayToEnumerate[row, column]);
          return entry;
        }
      }

      public virtual ArrayEntry<bool> Current
      {
        get
        {
          int position = this.index;
          int columns = this.arrsize1;
          int column = position % columns;
          int row = position / columns;
          ArrayEntry<bool> entry = new ArrayEntry<bool>(row, column, this.arrayToEnumerate[row, column]);
          return entry;
        }
      }

      public virtual void Reset()
      {
        this.index = this.startIndex - this.step;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool MoveNext()
      {
        int current = this.index;
        int stop = this.stopIndex;
        // The index advances only while it is at or below stop. Once it passes stop it stays put,
        // and every later call returns false. Example: start 0, stop 12, step 5 yields 0, 5 and
        // 10, then moves to 15 and returns false.
        if (current <= stop)
          this.index = this.step + current;
        int next = this.index;
        // A position counts only if it lies in the half-open range [startIndex, stop).
        return next >= this.startIndex && next < stop;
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
