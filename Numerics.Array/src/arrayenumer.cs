/*
 * Enumerators and enumerables that walk object arrays element by element as a flat vector,
 * row-major over a matrix, by multi-dimensional index, and by row, column, range or slice along a
 * dimension. The enumerators defined here start before the first element, so MoveNext must be
 * called before Current, and Reset returns to that position. The enumerable classes hold only the
 * array and its walking parameters, and each GetEnumerator call builds a fresh enumerator, so
 * separate loops never share a position. ObjectBuffer holds a serializable object array allocated
 * once at a fixed size.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Numerics.Array {
    /// <summary>
    /// Memory returns the held array itself, not a copy, so callers write straight into the buffer.
    /// </summary>
    [Serializable]
    internal class ObjectBuffer {
        object[]    mem;

        public ObjectBuffer(int size) {
            mem = new object[size];
        }
        public object[] Memory() {
            return mem;
        }
    }

    /// <summary>
    /// Walks indices 0 to len-1 through the single-index indexer; the long length is cast to int
    /// when the enumerator is built.
    /// </summary>
    internal class    VectorEnumerator    :    IEnumerator<object>    {
        
        public    VectorEnumerator(    IArray<object>    arr,    long    len    )    {
            this.curArray    =    arr;
            this.iCurEl    =    -1;
            this.len    =    (    (int)    len    );
        }
        
        public    virtual    void    Reset()    {
            this.iCurEl    =    -1;
        }
        
        /// <summary>
        /// Moves the index up by one, with the first call going from -1 to 0. A length of 3 yields
        /// indices 0, 1 and 2, then false.
        /// </summary>
        public    virtual    bool    MoveNext()    {
            int    current    =    this.iCurEl;
            if(    current    ==    -1    )    {
                this.iCurEl    =    0;
            }
            else    {
                this.iCurEl    =    (    current    +    1    );
            }
            return    (    this.iCurEl    <    this.len    );
        }
        
        /// <summary>
        /// Reads without a bounds check, so a read before MoveNext or after the end passes -1 or
        /// len to the array's indexer.
        /// </summary>
        public    virtual    object    Current    {
            get    {
                return    this.curArray    [    this.iCurEl    ];
            }
        }
        
        private    object    GetCurrent()    {
            return    this.curArray    [    this.iCurEl    ];
        }
        
        protected    virtual    void    Dispose(    bool    disposing    )    {
        }
        
        private    int    iCurEl;
        private    IArray<object>    curArray;
        private    int    len;
        
        #region IEnumerator Members

        object    System.Collections.IEnumerator.Current    {
            get    {
                return    this.curArray    [    this.iCurEl    ];
            }
        }
        
        /// <summary>
        /// There is nothing to release; SuppressFinalize only keeps the standard dispose pattern.
        /// </summary>
        public    void    Dispose()    {
            Dispose(    true    );
            System.    GC    .    SuppressFinalize(    this    );
        }

        #endregion
    }

    /// <summary>
    /// Walks a size0 by size1 matrix in row-major order through the two-index indexer.
    /// </summary>
    internal class    MatrixEnumerator    :    IEnumerator<object>    {

        public MatrixEnumerator(IArray<object> arr, int size0, int size1)
        {
            this.curArray = arr;
            this.iCurRow = -1;
            this.iCurCol = -1;
            this.size0 = size0;
            this.size1 = size1;
        }

        private int iCurRow;
        private int iCurCol;
        private IArray<object> curArray;
        private int size0;
        private int size1;

        public virtual void Reset()
        {
            this.iCurRow = -1;
            this.iCurCol = -1;
        }
        /// <summary>
        /// A 2x2 matrix yields (0,0), (0,1), (1,0), (1,1); the next call moves to row 2 and returns
        /// false.
        /// </summary>
        public virtual bool MoveNext() {
            int iCurRowCopy = this.iCurRow;

			if(    (    (    iCurRowCopy    ==    -1    )    &&
                     (    this.iCurCol     ==    -1    )    )   )
            {
                this.iCurRow    =    0;
                this.iCurCol    =    0;
            } 
            else
            {
                int iCurColCopy = this.iCurCol;
                // At the last column the position wraps to column 0 of the next row. When size1 is
                // 0 this branch never matches, and the column-count test below ends the walk.
                if (iCurColCopy == (this.size1 - 1))
                {
                    this.iCurRow = iCurRowCopy + 1;
                    this.iCurCol = 0;
                } else
                {
                    this.iCurCol = iCurColCopy + 1;
                }
            }
            // The row bound ends the walk; columns are kept in range by the wrap above, and a
            // matrix with no columns yields no elements.
            return    (    this.iCurRow < this.size0    &&    this.size1 > 0    );
        }
        /// <summary>
        /// Reads at the current row and column without checking that MoveNext returned true.
        /// </summary>
        public virtual object Current
        {
            get
            {
                return this.curArray[this.iCurRow, this.iCurCol];
            }
        }
        private object GetCurrent()
        {
            return this.curArray[this.iCurRow, this.iCurCol];
        }

        protected    virtual    void    Dispose(    bool    disposing    )    {
        }

        #region IEnumerator Members

        object    System.Collections.IEnumerator.Current    {
            get    {
                return    this.curArray    [    this.iCurRow,    this.iCurCol    ];
            }
        }
        
        public    void    Dispose()    {
            Dispose(    true    );
            System.    GC    .    SuppressFinalize(    this    );
        }

        #endregion
    }
    /// <summary>
    /// Walks the index tuples produced by a MultiDimIndexEnumerator and reads the element at each.
    /// currentValid keeps the last MoveNext result, so Current throws InvalidOperationException
    /// before the first step and after the end.
    /// </summary>
    class MultiDimEnumerator : IEnumerator<object> {
        public virtual void Reset() {
            indexEnumer.Reset();
        }

        public virtual bool MoveNext() {
            this.currentValid = this.indexEnumer.MoveNext();
            return this.currentValid;
        }

        public virtual object Current {
            get {
                if (this.currentValid) {
                    IList<int> obj = this.indexEnumer.Current;
                    return this.arrayToEnumerate[obj];
                }
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Disposes the index enumerator only on an explicit Dispose, not from a finalizer path.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if(    disposing    )    {
                IDisposable obj = this.indexEnumer;
                if (obj != null) {
                    obj.Dispose();
                }
            }
        }

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current {
            get {
                if (this.currentValid) {
                    IList<int> obj = this.indexEnumer.Current;
                    return this.arrayToEnumerate[obj];
                }
                throw new InvalidOperationException();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        public MultiDimEnumerator(IArray<object> arrayToEnumerate, MultiDimIndex md) {
            System.Diagnostics.Debug.Assert(arrayToEnumerate != null);

            // The array must be a DenseMatrix2, because its Ops provides the index enumerator; any
            // other type gives null here and fails on the next use.
            IArrayOps<object> ops = (arrayToEnumerate as
                    DenseMatrix2).Ops; 

            this.arrayToEnumerate = arrayToEnumerate;
            this.indexEnumer = ops.MultiDimIndexEnumerator(md);
        }

        private IArray<object> arrayToEnumerate;
        private MultiDimIndexEnumerator indexEnumer;
        private bool currentValid;
    }

    /// <summary>
    /// Enumerates slices of an array along one dimension, each walk through a new SliceEnumerator.
    /// </summary>
    class DimSliceEnumerable : IEnumerable<IArray<object>> {
        public virtual IEnumerator GetEnumeratorObj() {
            return new SliceEnumerator(this.arrayToEnumerate, this.md, this.dim);
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumeratorObj();
        }

        #endregion

        #region IEnumerable<IArray<object>> Members

        public virtual IEnumerator<IArray<object>> GetEnumerator() {
            return new SliceEnumerator(this.arrayToEnumerate, this.md, this.dim);
        }

        #endregion

        /// <summary>
        /// Refuses arrays with two or fewer dimensions and any dimension index outside 0 to
        /// NumDim-1.
        /// </summary>
        public DimSliceEnumerable(IArray<object> arrayToEnumerate, MultiDimIndex md, int dimIn) {
            if (arrayToEnumerate.NumDim <= 2) {
                throw new ArgumentException(ArrayExceptStrings.supportedMultiDim);
            }

            if (dimIn < 0 || dimIn >= arrayToEnumerate.NumDim) {
                throw new ArgumentOutOfRangeException("dimIn");
            }

            this.arrayToEnumerate = arrayToEnumerate;
            this.md = md;
            this.dim = dimIn;
        }

        private IArray<object> arrayToEnumerate;
        private MultiDimIndex md;
        private int dim;
    }

    /// <summary>
    /// Yields the rows of an array as sub-arrays through a new RowSliceEnumerator on each call.
    /// </summary>
    class RowEnumerable2 : IEnumerable<IArray<object>> {
        private IArray<object> x;
        public virtual IEnumerator GetEnumeratorObj() {
            return new RowSliceEnumerator(this.x);
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumeratorObj();
        }

        #endregion

        #region IEnumerable<IArray<object>> Members

        public virtual IEnumerator<IArray<object>> GetEnumerator() {
            return new RowSliceEnumerator(this.x);
        }
        #endregion

        public RowEnumerable2(IArray<object> xx) {
            x = xx;
        }
    }

    /// <summary>
    /// Yields the columns of an array as sub-arrays through a new ArrayColumnEnumerator on each
    /// call.
    /// </summary>
    class ColumnEnumerable2 : IEnumerable<IArray<object>> {
        private IArray<object> x;
        public virtual IEnumerator GetEnumeratorObj() {
            return new ArrayColumnEnumerator(this.x);
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumeratorObj();
        }

        #endregion

        #region IEnumerable<IArray<object>> Members

        public virtual IEnumerator<IArray<object>> GetEnumerator() {
            return new ArrayColumnEnumerator(this.x);
        }

        #endregion

        public ColumnEnumerable2(IArray<object> xx) {
            x = xx;
        }
    }

    class RangeEnumerable : IEnumerable<ArrayEntry<object>> {
        private IArray<object> arrayToEnumerate;

        private bool useIndex;
        private int startIndex;
        private int stopIndex;
        private int step;

        /// <summary>
        /// Ranged form: sets useIndex so enumerators walk from start to stop by delta.
        /// </summary>
        public RangeEnumerable(IArray<object> inputArray, int start, int stop, int delta) {
            this.useIndex = true;
            this.arrayToEnumerate = inputArray;
            this.startIndex = start;
            this.stopIndex = stop;
            this.step = delta;
        }

        /// <summary>
        /// Whole-array form: useIndex stays false, so enumerators cover the whole array.
        /// </summary>
        public RangeEnumerable(IArray<object> inputArray) {
            this.arrayToEnumerate = inputArray;
        }

        public virtual IEnumerator GetEnumeratorObj() {
            if (this.useIndex) {
                return new LinearArrayEnumerator(this.arrayToEnumerate,
                              this.startIndex, this.stopIndex, this.step);
            }
            return new LinearArrayEnumerator(this.arrayToEnumerate);
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumeratorObj();
        }

        #endregion

        #region IEnumerable<ArrayEntry<Object>> Members

        public virtual IEnumerator<ArrayEntry<object>> GetEnumerator() {
            if (this.useIndex) {
                return new LinearArrayEnumerator(this.arrayToEnumerate,
                              this.startIndex, this.stopIndex, this.step);
            }
            return new LinearArrayEnumerator(this.arrayToEnumerate);
        }

        #endregion
    }

    /// <summary>
    /// Enumerates entries addressed by a MultiDimIndex through a new MultiDimArrayEnumerator on
    /// each call.
    /// </summary>
    class IndexEnumerable : IEnumerable<ArrayEntry<object> > {
        public virtual IEnumerator GetEnumeratorObj() {
            return new MultiDimArrayEnumerator(this.arrayToEnumerate, this.md);
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumeratorObj();
        }

        #endregion

        #region IEnumerable<ArrayEntry<Object>> Members

        public virtual IEnumerator<ArrayEntry<object>> GetEnumerator() {
            return new MultiDimArrayEnumerator(this.arrayToEnumerate, this.md);
        }

        #endregion

        public IndexEnumerable(IArray<object> arrayToEnumerate, MultiDimIndex md) {
            this.arrayToEnumerate = arrayToEnumerate;
            this.md = md;
        }

        private IArray<object> arrayToEnumerate;
        private MultiDimIndex md;
    }
}
