/*
 * Builds a sparse int matrix through constructors that each forward to CompressedSparseArray, and
 * releases it through a Dispose override that hands off to the base. The input may be coordinate
 * lists, another sparse or dense int array, a bare shape, or any enumerable. Overloads without a
 * listIsSorted argument pass false, so the base never assumes the lists arrive in order. Overloads
 * given only a shape start with a capacity of 128.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Numerics;

namespace Numerics.Array
{
    #region ConcreteCompressedSparseArray
    /// <summary>
    /// Sparse matrix of ints in compressed column form: the concrete class of CompressedSparseArray.
    /// </summary>
    [Serializable]
    [global::System.Reflection.DefaultMember("Item")]
    public class ConcreteCompressedSparseArray : CompressedSparseArray
    {
        /// <summary>
        /// The enumerable is first read into an IndicatorMatrix, and the base constructor copies
        /// the cells from that matrix.
        /// </summary>
        public ConcreteCompressedSparseArray(IEnumerable enumer)
            : base(new IndicatorMatrix(enumer))
        {
        }

        /// <summary>
        /// An empty 0x0 array; CopyShallow then hands it the source's buffers.
        /// </summary>
        public ConcreteCompressedSparseArray()
            : base(0, 0, 0)
        {
        }

        /// <summary>
        /// Entry k of the three lists is one cell: row index0List[k], column index1List[k], value
        /// valList[k]. No shape is passed, so the base works the size out from the lists.
        /// </summary>
        public ConcreteCompressedSparseArray(IList index0List, IList index1List, IList valList)
            : base(index0List, index1List, valList, false)
        {
        }

        public ConcreteCompressedSparseArray(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, index1List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// Same cells as the overload without a shape, but the size is fixed at nRows by nCols.
        /// </summary>
        public ConcreteCompressedSparseArray(int nRows, int nCols, IList index0List, IList index1List, IList valList)
            : base(nRows, nCols, index0List, index1List, valList, false)
        {
        }

        public ConcreteCompressedSparseArray(int nRows, int nCols, IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(nRows, nCols, index0List, index1List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// One-dimensional form: a single index list with the value at each index.
        /// </summary>
        public ConcreteCompressedSparseArray(IList index0List, IList valList)
            : base(index0List, valList, false)
        {
        }

        public ConcreteCompressedSparseArray(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// A vector of the given length, filled from one index list and its values.
        /// </summary>
        public ConcreteCompressedSparseArray(int size, IList index0List, IList valList)
            : base(size, index0List, valList, false)
        {
        }

        public ConcreteCompressedSparseArray(int size, IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(size, index0List, valList, listIsSorted)
        {
        }

        public ConcreteCompressedSparseArray(ISparseArray<int> sa)
            : base(sa)
        {
        }

        public ConcreteCompressedSparseArray(IArray<int> da)
            : base(da)
        {
        }

        /// <summary>
        /// A shape with no cells yet, with a starting capacity of 128.
        /// </summary>
        public ConcreteCompressedSparseArray(int nRows, int nCols)
            : base(nRows, nCols, 128)
        {
        }

        public ConcreteCompressedSparseArray(int nRows, int nCols, int capacity)
            : base(nRows, nCols, capacity)
        {
        }

        public ConcreteCompressedSparseArray(int size)
            : base(size, 128)
        {
        }

        /// <summary>
        /// Whichever flag arrives, the base disposal runs in a finally block behind an empty try,
        /// with the flag passed on unchanged. On the .NET Framework a thread abort cannot cut a
        /// finally block short, so the base cleanup is not left half done.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // By the usual dispose pattern, true means an explicit Dispose call and false means
            // the finalizer path.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
    #endregion
}
