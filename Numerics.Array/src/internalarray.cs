/*
 * Enumerators that hand out sub-arrays of an object array: one slice per step along a dimension,
 * or one row per step. Current builds its slice through GetSlice on every read rather than caching
 * it, so each read returns a newly requested sub-array. RowSliceEnumerator advances a row counter
 * starting at -1, and every row spans columns 0 to size1-1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using MatrixInterf;

namespace Numerics.Array
{
    internal partial class SliceEnumerator : IEnumerator<IArray<object>>
    {
        private IArray<object> arrayToEnumerate;
        private bool currentValid;
        private int curIndex;
        private int maxIndex;
        private ISlice[] slices;
        private int dim;

        public virtual void Reset()
        {
            this.currentValid = false;
            this.curIndex = -1;
        }
        public virtual IArray<object> Current
        {
            get
            {
                // Current throws InvalidOperationException until currentValid is set, and Reset
                // clears it together with the index.
                if (this.currentValid) {
                    return this.arrayToEnumerate.GetSlice(this.slices);
                }
                throw new InvalidOperationException();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        #region IEnumerator Members

        object IEnumerator.Current
        {
            get
            {
                if (this.currentValid) {
                    return this.arrayToEnumerate.GetSlice(this.slices);
                } 
                throw new InvalidOperationException();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
    internal class RowSliceEnumerator : IEnumerator<IArray<object>>
    {
        private int iCurRow;
        private int maxCol;
        private IArray<object> curArray;
        public RowSliceEnumerator(IArray<object> arr) {
            this.curArray = arr;
            this.iCurRow = -1;
            // The last column is fixed when the enumerator is built, so every row slice spans
            // columns 0 to size1-1 of the array as it was then.
            this.maxCol = arr.size1 - 1;
        }

        public virtual void Reset() {
            this.iCurRow = -1;
        }
        public virtual bool MoveNext() {
            // A three-row array yields rows 0, 1 and 2, then false at row 3.
            this.iCurRow = this.iCurRow + 1;
            return this.iCurRow < this.curArray.size0;
        }

        object IEnumerator.Current
        {
            get
            {
                int startIndex = this.iCurRow;
                // Slices rows startIndex to startIndex and columns 0 to maxCol, which is one full
                // row.
                return this.curArray.GetSlice(startIndex, startIndex, 0, this.maxCol);
            }
        }
        virtual    public    IArray<object>    Current    {
            get
            {
                int startIndex = this.iCurRow;
                return this.curArray.GetSlice(startIndex, startIndex, 0, this.maxCol);
            }
        }
        private IArray<object> GetCurrent()
        {
            int startIndex = this.iCurRow;
            return this.curArray.GetSlice(startIndex, startIndex, 0, this.maxCol);
        }
        protected virtual void Dispose(bool disposing)
        {
        }
        #region IEnumerator Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
    
}
