/*
 * Supplies the float-specific parts of the shared sparse storage. The base constructors get their
 * value list through NewList, and MultSparse builds its result through NewSparse, whose concrete
 * class follows storageFormat.
 */
using System;
using System.Collections;
using MatrixInterf;

namespace Numerics.Array
{
    /// <summary>
    /// Base for a two-dimensional sparse array of floats (SparseArrayBase, CscSingleArray): the
    /// shared sparse storage with an UnmanagedSingleList of values.
    /// </summary>
    [Serializable]
    public abstract class SparseArrayBaseSingle : SparseStorage<float, UnmanagedSingleList>
    {
        internal SparseArrayBaseSingle(IList index0List, IList index1List, IList valList, SparseStorageFormat ssf) : base(index0List, index1List, valList, ssf) { }
        internal SparseArrayBaseSingle(IList index0List, IList valList, SparseStorageFormat ssf) : base(index0List, valList, ssf) { }
        internal SparseArrayBaseSingle(IArray<float> da, SparseStorageFormat ssf) : base(da, ssf) { }
        internal SparseArrayBaseSingle(int nRows, int nCols, int capacity, SparseStorageFormat ssf) : base(nRows, nCols, capacity, ssf) { }

        /// <summary>
        /// Called from the base constructors before this class's constructor bodies run, so it must
        /// use no instance state; capacity is the count the base has already rounded.
        /// </summary>
        internal override UnmanagedSingleList NewList(ulong capacity) { return new UnmanagedSingleList(capacity); }

        internal override ISparseNumArray<float> NewSparse(int nRows, int nCols, IList i0, IList i1, IList v)
        {
            // Any format other than CompressedRow, column compressed included, gets the column
            // class.
            if (storageFormat == SparseStorageFormat.CompressedRow)
                return new CsrSingleGaussElimination(nRows, nCols, i0, i1, v);
            return new CscSingleGaussElimination(nRows, nCols, i0, i1, v);
        }
    }
}
