using System;
using System.Collections;
using MatrixInterf;

namespace Numerics.Array
{
    #region de

    /// <summary>
    /// Base for a two-dimensional sparse array of ints (SparseMatrix3, CompressedSparseArray),
    /// where 0 is the implicit value of every cell not held in val (an IndexBuffer).
    /// </summary>
    [Serializable]
    public abstract class SparseStorageInt : SparseStorage<int, IndexBuffer>
    {
        internal SparseStorageInt(IList index0List, IList index1List, IList valList, SparseStorageFormat ssf) : base(index0List, index1List, valList, ssf) { }
        internal SparseStorageInt(IList index0List, IList valList, SparseStorageFormat ssf) : base(index0List, valList, ssf) { }
        internal SparseStorageInt(IArray<int> da, SparseStorageFormat ssf) : base(da, ssf) { }
        internal SparseStorageInt(int nRows, int nCols, int capacity, SparseStorageFormat ssf) : base(nRows, nCols, capacity, ssf) { }

        internal override IndexBuffer NewList(ulong capacity) { return new IndexBuffer(capacity); }

        // The int classes have no sparse products.
        internal override ISparseNumArray<int> NewSparse(int nRows, int nCols, IList i0, IList i1, IList v)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }

        // The duplicate merges after a key sort (ArrayHelpers); CompressedSparseArray calls them
        // SortColumnFunc/SortColumnFuncByOrder.
        public static void SortColumnFunc(IndexBuffer K, IndexBuffer V) { ArrayHelpers.SumDuplicates(K, V); }
        public static void SortColumnFunc(IndexBuffer K, IndexBuffer KSub, IndexBuffer V) { ArrayHelpers.SumDuplicates(K, KSub, V); }
        public static void SortColumnFuncByOrder(IndexBuffer K, IndexBuffer V, IndexBuffer P) { ArrayHelpers.KeepLastDuplicates(K, V, P); }
        public static void SortColumnFuncByOrder(int dim, int[] K, IndexBuffer KSub, IndexBuffer V, IndexBuffer P) { ArrayHelpers.KeepLastDuplicates(dim, K, KSub, V, P); }
    }
    #endregion
}
