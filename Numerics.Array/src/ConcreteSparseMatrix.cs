/*
 * Builds the column-stored sparse matrix of object values through constructors that each forward
 * to SparseMatrix. The input may be coordinate lists, a vector's single index list, another sparse
 * or dense object array, a bare shape, or any enumerable. Overloads without listIsSorted pass
 * false, so the lists are not assumed to be in order. A shape alone starts with a capacity of 128.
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
    #region ConcreteSparseMatrix
    /// <summary>
    /// The concrete class of SparseMatrix (object, compressed column form), on the model of
    /// SparseMatrix2, the concrete class of the row form.
    /// </summary>
    [Serializable]
    [global::System.Reflection.DefaultMember("Item")]
    public class ConcreteSparseMatrix : SparseMatrix
    {
        /// <summary>
        /// The enumerable is first read into a DenseMatrix2, and the base then copies its cells
        /// from that dense matrix.
        /// </summary>
        public ConcreteSparseMatrix(IEnumerable enumer)
            : base(new DenseMatrix2(enumer))
        {
        }

        /// <summary>
        /// An empty 0x0 matrix; CopyShallow then hands it the source's buffers.
        /// </summary>
        public ConcreteSparseMatrix()
            : base(0, 0, 0)
        {
        }

        /// <summary>
        /// Entry k of the three lists is the row, the column and the object value of one cell. The
        /// size is left to the base.
        /// </summary>
        public ConcreteSparseMatrix(IList index0List, IList index1List, IList valList)
            : base(index0List, index1List, valList, false)
        {
        }

        public ConcreteSparseMatrix(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, index1List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// The triplet form with the shape fixed at nRows by nCols.
        /// </summary>
        public ConcreteSparseMatrix(int nRows, int nCols, IList index0List, IList index1List, IList valList)
            : base(nRows, nCols, index0List, index1List, valList, false)
        {
        }

        public ConcreteSparseMatrix(int nRows, int nCols, IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(nRows, nCols, index0List, index1List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// One index per value, forming a vector.
        /// </summary>
        public ConcreteSparseMatrix(IList index0List, IList valList)
            : base(index0List, valList, false)
        {
        }

        public ConcreteSparseMatrix(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, valList, listIsSorted)
        {
        }

        public ConcreteSparseMatrix(int size, IList index0List, IList valList)
            : base(size, index0List, valList, false)
        {
        }

        public ConcreteSparseMatrix(int size, IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(size, index0List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// Copies the cells of any sparse object array into this storage form.
        /// </summary>
        public ConcreteSparseMatrix(ISparseArray<object> sa)
            : base(sa)
        {
        }

        public ConcreteSparseMatrix(IArray<object> da)
            : base(da)
        {
        }

        /// <summary>
        /// An empty nRows by nCols matrix with a capacity of 128.
        /// </summary>
        public ConcreteSparseMatrix(int nRows, int nCols)
            : base(nRows, nCols, 128)
        {
        }

        public ConcreteSparseMatrix(int nRows, int nCols, int capacity)
            : base(nRows, nCols, capacity)
        {
        }

        public ConcreteSparseMatrix(int size)
            : base(size, 128)
        {
        }
    }
    #endregion
}
