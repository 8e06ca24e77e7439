/*
 * Yields slices of a bool array as IArray<bool>, each produced by passing the enumerator's slices
 * array to GetSlice. Current throws InvalidOperationException unless currentValid is set. Reset
 * clears that flag and puts curIndex back to -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    internal partial class BoolSliceEnumerator : IEnumerator<IArray<bool>>, IDisposable, IEnumerator
    {
      private IArray<bool> arrayToEnumerate;

      private bool currentValid;

      private int curIndex;

      private int maxIndex;

      /// <summary>
      /// Passed to GetSlice whenever Current is read, so Current reflects the contents of this
      /// array at the moment of the read.
      /// </summary>
      private ISlice[] slices;

      private int dim;

      public virtual void Reset()
      {
        this.currentValid = false;
        // After this, Current throws until currentValid is set again.
        this.curIndex = -1;
      }

      public virtual IArray<bool> Current
      {
        get
        {
          // Each read builds a new slice; two reads of Current at one position return separate
          // results.
          if (this.currentValid)
            return this.arrayToEnumerate.GetSlice(slices);
          throw new InvalidOperationException();
        }
      }

      object IEnumerator.Current
      {
        get
        {
          if (this.currentValid)
            return this.arrayToEnumerate.GetSlice(slices);
          throw new InvalidOperationException();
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
