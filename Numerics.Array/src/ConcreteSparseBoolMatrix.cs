/*
 * Builds the column-stored sparse bool matrix through constructors that each forward to
 * SparseBoolMatrix, and disposes it through the base. The input may be coordinate lists (row and
 * column lists for a matrix, one index list for a vector), another sparse or dense bool array, a
 * bare shape, or any enumerable. Overloads without listIsSorted pass false, so the base does not
 * rely on the list order. Shape-only overloads start with a capacity of 128.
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
    #region ConcreteSparseBoolMatrix
    /// <summary>
    /// The sparse bool array stored by columns (compressed sparse column): the class that
    /// SparseBoolMatrix and the front end create.
    /// </summary>
    [Serializable]
    [global::System.Reflection.DefaultMember("Item")]
    public class ConcreteSparseBoolMatrix : SparseBoolMatrix
    {
        /// <summary>
        /// The enumerable is read into a DenseBoolMatrix first, and the base builds the sparse
        /// storage from that dense copy.
        /// </summary>
        public ConcreteSparseBoolMatrix(IEnumerable enumer)
            : base(new DenseBoolMatrix(enumer))
        {
        }

        /// <summary>
        /// Entry k of each list describes one cell: its row, its column and its bool value. The
        /// size comes from the base because none is given.
        /// </summary>
        public ConcreteSparseBoolMatrix(IList index0List, IList index1List, IList valList)
            : base(index0List, index1List, valList, false)
        {
        }

        public ConcreteSparseBoolMatrix(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, index1List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// The same triplet form, with the size fixed at nRows by nCols instead of taken from the
        /// indices.
        /// </summary>
        public ConcreteSparseBoolMatrix(int nRows, int nCols, IList index0List, IList index1List, IList valList)
            : base(nRows, nCols, index0List, index1List, valList, false)
        {
        }

        public ConcreteSparseBoolMatrix(int nRows, int nCols, IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(nRows, nCols, index0List, index1List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// One-dimensional form: one index per value.
        /// </summary>
        public ConcreteSparseBoolMatrix(IList index0List, IList valList)
            : base(index0List, valList, false)
        {
        }

        public ConcreteSparseBoolMatrix(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// A vector of length size, set from an index list and its values.
        /// </summary>
        public ConcreteSparseBoolMatrix(int size, IList index0List, IList valList)
            : base(size, index0List, valList, false)
        {
        }

        public ConcreteSparseBoolMatrix(int size, IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(size, index0List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// Copies another sparse bool array, whatever storage order it uses.
        /// </summary>
        public ConcreteSparseBoolMatrix(ISparseArray<bool> sa)
            : base(sa)
        {
        }

        public ConcreteSparseBoolMatrix(IArray<bool> da)
            : base(da)
        {
        }

        /// <summary>
        /// An empty nRows by nCols matrix with a capacity of 128.
        /// </summary>
        public ConcreteSparseBoolMatrix(int nRows, int nCols)
            : base(nRows, nCols, 128)
        {
        }

        public ConcreteSparseBoolMatrix(int nRows, int nCols, int capacity)
            : base(nRows, nCols, capacity)
        {
        }

        public ConcreteSparseBoolMatrix(int size)
            : base(size, 128)
        {
        }

        /// <summary>
        /// An empty array whose storage the caller replaces (CopyShallow shares this one's lists).
        /// </summary>
        internal ConcreteSparseBoolMatrix()
            : base(0, 0, 0)
        {
        }

        /// <summary>
        /// The base disposal runs in a finally block after an empty try, and the disposing flag
        /// passes through unchanged in both branches. On the .NET Framework a finally block is not
        /// interrupted by a thread abort.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Under the standard dispose pattern, true comes from an explicit Dispose call and
            // false from finalization.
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
