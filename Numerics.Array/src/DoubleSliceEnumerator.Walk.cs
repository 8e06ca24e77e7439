using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    internal partial class DoubleSliceEnumerator
    {
      /// <summary>
      /// Walks the indices of dimension dim of the shape in md; each slice fixes that index and
      /// takes every other dimension whole.
      /// </summary>
      public DoubleSliceEnumerator(IArray<double> arrayToEnumerate, MultiDimIndex md, int dim)
      {
        if (dim < 0 || dim >= md.sizes.Length)
          throw new ArgumentOutOfRangeException("dim");
        this.arrayToEnumerate = arrayToEnumerate;
        this.dim = dim;
        this.maxIndex = md.sizes[dim] - 1;
        this.slices = new ISlice[md.sizes.Length];
        for (int d = 0; d < this.slices.Length; d++)
          this.slices[d] = new SimpleSlice(0, md.sizes[d] - 1);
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
