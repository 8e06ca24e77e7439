/*
 * Builds compressed-column float matrices by forwarding every constructor's arguments to
 * CscSingleArray, with no state or behavior of its own. Most overloads come in pairs: the one
 * without a sort flag passes false for listIsSorted, and the other passes the caller's flag
 * through. The shape comes from explicit row and column counts, a single size, another array or
 * the lists themselves. Where no capacity is given, 128 is used. A private constructor, reached
 * only through FromTransposed, wraps an already transposed sparse array.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    #region CscSingleGaussElimination
    /// <summary>
    /// Sparse matrix of floats in compressed column form: the concrete class of CscSingleArray.
    /// </summary>
    [Serializable]
    [global::System.Reflection.DefaultMember("Item")]
    public class CscSingleGaussElimination : CscSingleArray
    {
        /// <summary>
        /// The values are first copied into a dense float array, and the sparse form is built from it.
        /// </summary>
        public CscSingleGaussElimination(IEnumerable enumer)
            : base(new DenseSingleArray(enumer))
        {
        }

        /// <summary>
        /// Private, so FromTransposed is the only way to build an instance from a transposed
        /// source.
        /// </summary>
        private CscSingleGaussElimination(SparseNumArray transposed)
            : base(transposed)
        {
        }

        /// <summary>
        /// The array whose transpose is transposed (which it takes over).
        /// </summary>
        internal static CscSingleGaussElimination FromTransposed(SparseNumArray transposed)
        {
            return new CscSingleGaussElimination(transposed);
        }

        /// <summary>
        /// Passes false for listIsSorted, so the base receives the lists flagged as unsorted; the
        /// next overload takes the flag from the caller instead.
        /// </summary>
        public CscSingleGaussElimination(IList index0List, IList index1List, IList valList)
            : base(index0List, index1List, valList, false)
        {
        }

        public CscSingleGaussElimination(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, index1List, valList, listIsSorted)
        {
        }

        /// <summary>
        /// Same lists as above, but the caller fixes the row and column counts rather than leaving
        /// them to the base constructor.
        /// </summary>
        public CscSingleGaussElimination(int nRows, int nCols, IList index0List, IList index1List, IList valList)
            : base(nRows, nCols, index0List, index1List, valList, false)
        {
        }

        public CscSingleGaussElimination(int nRows, int nCols, IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(nRows, nCols, index0List, index1List, valList, listIsSorted)
        {
        }

        public CscSingleGaussElimination(IList index0List, IList valList)
            : base(index0List, valList, false)
        {
        }

        public CscSingleGaussElimination(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(index0List, valList, listIsSorted)
        {
        }

        public CscSingleGaussElimination(int size, IList index0List, IList valList)
            : base(size, index0List, valList, false)
        {
        }

        public CscSingleGaussElimination(int size, IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted)
            : base(size, index0List, valList, listIsSorted)
        {
        }

        public CscSingleGaussElimination(ISparseArray<float> sa)
            : base(sa)
        {
        }

        public CscSingleGaussElimination(IArray<float> da)
            : base(da)
        {
        }

        /// <summary>
        /// Passes 128 as the capacity; the next overload lets the caller choose it.
        /// </summary>
        public CscSingleGaussElimination(int nRows, int nCols)
            : base(nRows, nCols, 128)
        {
        }

        public CscSingleGaussElimination(int nRows, int nCols, int capacity)
            : base(nRows, nCols, capacity)
        {
        }

        /// <summary>
        /// A single size, with the default capacity of 128.
        /// </summary>
        public CscSingleGaussElimination(int size)
            : base(size, 128)
        {
        }
    }
    #endregion
}
