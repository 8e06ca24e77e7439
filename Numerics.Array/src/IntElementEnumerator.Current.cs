using System;
using System.Collections;
using System.Collections.Generic;

namespace Numerics.Array
{
    internal partial class IntElementEnumerator
    {
      /// <summary>
      /// The element at the current row and column, read when asked for.
      /// </summary>
      public virtual ArrayEntry<int> Current
      {
        get
        {
          if (this.currentValid)
            return new ArrayEntry<int>(this.rowIndex, this.colIndex, this.arr[this.rowIndex, this.colIndex]);
          throw new InvalidOperationException();
        }
      }

      object IEnumerator.Current
      {
        get
        {
          return Current;
        }
      }
    }
}
