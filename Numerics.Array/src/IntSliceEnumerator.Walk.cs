using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    internal partial class IntSliceEnumerator
    {
      /// <summary>
      /// Enumerates the slices of arrayToEnumerate along dim: each keeps one index of dim and
      /// the whole of every other dimension. md gives the sizes of an N-D array; it is null for
      /// a 2D one.
      /// </summary>
      public IntSliceEnumerator(IArray<int> arrayToEnumerate, MultiDimIndex md, int dim)
      {
        this.arrayToEnumerate = arrayToEnumerate;
        this.dim = dim;
        int[] sizes = md != null ? md.sizes : arrayToEnumerate.Size;
        this.slices = new ISlice[sizes.Length];
        for (int d = 0; d < sizes.Length; d++)
          this.slices[d] = new SimpleSlice(0, sizes[d] - 1);
        this.maxIndex = sizes[dim] - 1;
        this.Reset();
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool MoveNext()
      {
        if (this.curIndex < this.maxIndex)
        {
          this.curIndex++;
          this.slices[this.dim] = new SimpleSlice(this.curIndex, this.curIndex);
          this.currentValid = true;
        }
        else
          this.currentValid = false;
        return this.currentValid;
      }
    }
}
