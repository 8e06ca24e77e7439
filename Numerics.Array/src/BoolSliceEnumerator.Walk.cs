using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    internal partial class BoolSliceEnumerator
    {
      /// <summary>
      /// Walks dimension dim of an array shaped as md: each slice takes one index of dim and the
      /// whole of every other dimension.
      /// </summary>
      public BoolSliceEnumerator(IArray<bool> arrayToEnumerate, MultiDimIndex md, int dim)
      {
        this.arrayToEnumerate = arrayToEnumerate;
        this.dim = dim;
        this.maxIndex = md.sizes[dim] - 1;
        this.slices = new ISlice[md.sizes.Length];
        for (int i = 0; i < this.slices.Length; i++)
          this.slices[i] = new SimpleSlice(0, md.sizes[i] - 1);
        this.Reset();
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool MoveNext()
      {
        // Past the last index the position stays put and Current throws.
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
