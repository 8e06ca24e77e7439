using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    /// <summary>
    /// Walks every index tuple of an array of the given sizes in row-major order (the last index
    /// changes fastest), n tuples in all. Each tuple is a new array, so a Current kept by the
    /// caller is not changed by the next MoveNext.
    /// </summary>
    public class MultiDimIndexEnumerator : IEnumerator<IList<int>>, IDisposable, IEnumerator
    {
        private int[] sizes;

        private long numElements;

        private long position;

        private int[] current;

        public MultiDimIndexEnumerator(IList<int> sizes, long n)
        {
            this.sizes = new int[sizes.Count];
            sizes.CopyTo(this.sizes, 0);
            this.numElements = n;
            this.Reset();
        }

        public virtual void Reset()
        {
            this.position = -1L;
            this.current = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            if (this.position + 1L >= this.numElements)
            {
                this.position = this.numElements;
                return false;
            }
            this.position++;
            int[] next = new int[this.sizes.Length];
            if (this.current != null)
            {
                this.current.CopyTo(next, 0);
                // Odometer step: the last index that can grow does, the ones after it go to 0.
                int d = next.Length - 1;
                while (d > 0 && next[d] + 1 >= this.sizes[d])
                {
                    next[d] = 0;
                    d--;
                }
                next[d]++;
            }
            this.current = next;
            return true;
        }

        public virtual IList<int> Current
        {
            get
            {
                if (this.position < 0L || this.position >= this.numElements)
                    throw new InvalidOperationException();
                return this.current;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }

        public void Dispose()
        {
        }
    }
}
