/*
 * Yields every element of an N-D array paired with its index list, in the order
 * MultiDimIndexEnumerator produces indices from md's sizes and element count. MoveNext only
 * advances that index enumerator and remembers whether it succeeded. Current reads the array at
 * the current index list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    internal class DoubleIndexedEntryEnumerator : IEnumerator<ArrayEntry<double>>, IDisposable, IEnumerator
    {
      private IArray<double> arrayToEnumerate;

      private MultiDimIndexEnumerator indexEnumer;

      private bool currentValid;

      public DoubleIndexedEntryEnumerator(IArray<double> arrayToEnumerate, MultiDimIndex md)
      {
        this.arrayToEnumerate = arrayToEnumerate;
        // The index enumerator is owned by this object: Reset rewinds it and Dispose(true)
        // disposes it.
        this.indexEnumer = new MultiDimIndexEnumerator(md.sizes, md.numElements);
      }

      public virtual void Reset()
      {
        this.indexEnumer.Reset();
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool MoveNext()
      {
        bool moved = this.indexEnumer.MoveNext();
        // currentValid guards both Current properties, so reading before the first MoveNext, or
        // after one that returned false, throws InvalidOperationException.
        this.currentValid = moved;
        return moved;
      }

      public virtual ArrayEntry<double> Current
      {
        get
        {
          if (this.currentValid)
          {
            IList<int> current = this.indexEnumer.Current;
            return new ArrayEntry<double>(current, this.arrayToEnumerate[current]);
          }
          throw new InvalidOperationException();
        }
      }

      object IEnumerator.Current
      {
        get
        {
          if (this.currentValid)
          {
            IList<int> current = this.indexEnumer.Current;
            // This is the same lookup as the typed Current, with the entry boxed for the
            // non-generic interface.
            return new ArrayEntry<double>(current, this.arrayToEnumerate[current]);
          }
          throw new InvalidOperationException();
        }
      }

      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
        if (disposing && this.indexEnumer != null)
          this.indexEnumer.Dispose();
      }

      public void Dispose()
      {
        this.Dispose(true);
        GC.SuppressFinalize(this);
      }
    }
}
