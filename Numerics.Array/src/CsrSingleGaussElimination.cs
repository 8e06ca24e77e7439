/*
 * Builds compressed-row float matrices by forwarding each constructor's arguments to
 * SparseNumArray, with no added state. An enumerable is first copied into a DenseSingleArray. The
 * parameterless form yields a 0x0 array with a capacity of zero. Overloads without a sort flag
 * pass false for listIsSorted. Overloads given only a shape use a capacity of 128 unless one is
 * passed.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    #region CsrSingleGaussElimination
    /// <summary>
    /// Sparse matrix of floats in compressed row form: the concrete class of SparseNumArray.
    /// </summary>
    [Serializable]
    [global::System.Reflection.DefaultMember("Item")]
    public class CsrSingleGaussElimination : SparseNumArray
    {
        /// <summary>
        /// The values are first copied into a dense float array, and the sparse form is built from it.
        /// </summary>
        public CsrSingleGaussElimination(IEnumerable enumer)
            : base(new DenseSingleArray(enumer))
        {
        }

        /// <summary>
        /// An empty 0x0 array; CopyShallow then hands it the source's buffers.
        /// </summary>
        public CsrSingleGaussElimination()
            : base(0, 0, 0)
        {
        }

        /// <summary>
        /// Passes false for listIsSorted; the next overload takes the flag from the caller for
        /// lists that are already in order.
        /// </summary>
        public CsrSingleGaussElimination(IList index0List, IList index1List, IList valList)
            : base(index0List, index1List, valList, false)
        {
        }

        public CsrSingleGaussElimination(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, index1List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// The caller fixes the row and column counts instead of leaving them to the base
        /// constructor.
        /// </summary>
        public CsrSingleGaussElimination(int nRows, int nCols, IList index0List, IList index1List, IList valList)
            : base(nRows, nCols, index0List, index1List, valList, false)
        {
        }

        public CsrSingleGaussElimination(int nRows, int nCols, IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(nRows, nCols, index0List, index1List, valList, listIsSorted)
        {
        }

        public CsrSingleGaussElimination(IList index0List, IList valList)
            : base(index0List, valList, false)
        {
        }

        public CsrSingleGaussElimination(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// Takes one size and one index list instead of separate row and column lists, and passes
        /// false for listIsSorted.
        /// </summary>
        public CsrSingleGaussElimination(int size, IList index0List, IList valList)
            : base(size, index0List, valList, false)
        {
        }

        public CsrSingleGaussElimination(int size, IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(size, index0List, valList, listIsSorted)
        {
        }

        public CsrSingleGaussElimination(ISparseArray<float> sa)
            : base(sa)
        {
        }

        public CsrSingleGaussElimination(IArray<float> da)
            : base(da)
        {
        }

        /// <summary>
        /// Uses the default capacity of 128.
        /// </summary>
        public CsrSingleGaussElimination(int nRows, int nCols)
            : base(nRows, nCols, 128)
        {
        }

        public CsrSingleGaussElimination(int nRows, int nCols, int capacity)
            : base(nRows, nCols, capacity)
        {
        }

        /// <summary>
        /// A single size, with the default capacity of 128.
        /// </summary>
        public CsrSingleGaussElimination(int size)
            : base(size, 128)
        {
        }
    }
    #endregion
}
