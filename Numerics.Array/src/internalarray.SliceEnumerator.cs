using System.Collections.Generic;

namespace Numerics.Array
{
    /// <summary>
    /// The rest of SliceEnumerator: it walks the indices of one dimension, and each Current is the
    /// slice that fixes that index and keeps every other dimension whole.
    /// </summary>
    internal partial class SliceEnumerator
    {
        public SliceEnumerator(IArray<object> arrayToEnumerate, MultiDimIndex md, int dim)
        {
            this.arrayToEnumerate = arrayToEnumerate;
            this.dim = dim;
            this.maxIndex = md.sizes[dim] - 1;
            this.slices = new ISlice[md.sizes.Length];
            for (int i = 0; i < this.slices.Length; i++)
            {
                this.slices[i] = new SimpleSlice(0, md.sizes[i] - 1);
            }
            this.Reset();
        }

        public virtual bool MoveNext()
        {
            this.currentValid = this.curIndex < this.maxIndex;
            if (this.currentValid)
            {
                this.curIndex++;
                this.slices[this.dim] = new SimpleSlice(this.curIndex, this.curIndex);
            }
            return this.currentValid;
        }
    }
}
