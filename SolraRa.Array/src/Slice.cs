using System;
using System.Collections.Generic;

namespace SolraRa.Array
{
    /// <summary>
    /// A range of indices along one dimension, first to last inclusive, with a step, for the
    /// GetSlice and SetSlice overloads that take slices. A negative end counts from the end.
    /// </summary>
    [Serializable]
    public class Slice : ISlice
    {
        readonly int first;
        readonly int last;
        readonly int step;

        public Slice(int first, int last)
            : this(first, last, 1)
        { }

        public Slice(int first, int last, int step)
        {
            this.first = first;
            this.last = last;
            this.step = step;
        }

        public IList<int> Indices { get { return null; } }
        public bool IsNewAxis { get { return false; } }
        public int Start(int length) { return first < 0 ? first + length : first; }
        public int Stop(int length) { return last < 0 ? last + length : last; }
        public int Step() { return step; }
    }
}
