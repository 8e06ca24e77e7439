/*
 * Constructors of SparseMatrix4, each forwarding straight to its base class. They cover building
 * from an enumerable, from coordinate lists for a matrix or a vector, from another sparse or dense
 * array, and as an empty array of given size.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    /// <summary>
    /// The constructors of SparseMatrix4, the concrete class of SparseDoubleArray (compressed
    /// column form), on the model of SparseMatrix2.
    /// </summary>
    public partial class SparseMatrix4
    {
        /// <summary>
        /// The enumerable is first turned into a DenseMatrix, so the sparse array is built from
        /// that dense copy.
        /// </summary>
        public SparseMatrix4(IEnumerable enumer)
            : base(new DenseMatrix(enumer))
        {
        }

        /// <summary>
        /// An empty 0x0 array; CopyShallow then hands it the source's buffers.
        /// </summary>
        public SparseMatrix4()
            : base(0, 0, 0)
        {
        }

        /// <summary>
        /// Overloads without listIsSorted pass false; those that take it pass it on unchanged.
        /// </summary>
        public SparseMatrix4(IList index0List, IList index1List, IList valList)
            : base(index0List, index1List, valList, false)
        {
        }

        public SparseMatrix4(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, index1List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// Here the size is given as nRows and nCols instead of being left to the base to work out
        /// from the lists.
        /// </summary>
        public SparseMatrix4(int nRows, int nCols, IList index0List, IList index1List, IList valList)
            : base(nRows, nCols, index0List, index1List, valList, false)
        {
        }

        public SparseMatrix4(int nRows, int nCols, IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(nRows, nCols, index0List, index1List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// Only an index list and a value list, the vector form without a stated size.
        /// </summary>
        public SparseMatrix4(IList index0List, IList valList)
            : base(index0List, valList, false)
        {
        }

        public SparseMatrix4(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, valList, listIsSorted)
        {
        }

        public SparseMatrix4(int size, IList index0List, IList valList)
            : base(size, index0List, valList, false)
        {
        }

        public SparseMatrix4(int size, IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(size, index0List, valList, listIsSorted)
        {
        }

        public SparseMatrix4(ISparseArray<double> sa)
            : base(sa)
        {
        }

        public SparseMatrix4(IArray<double> da)
            : base(da)
        {
        }

        /// <summary>
        /// Without a capacity, room for 128 values is reserved.
        /// </summary>
        public SparseMatrix4(int nRows, int nCols)
            : base(nRows, nCols, 128)
        {
        }

        public SparseMatrix4(int nRows, int nCols, int capacity)
            : base(nRows, nCols, capacity)
        {
        }

        /// <summary>
        /// Passes the same default capacity of 128 as the two-size form.
        /// </summary>
        public SparseMatrix4(int size)
            : base(size, 128)
        {
        }
    }
}
