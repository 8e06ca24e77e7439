namespace Numerics.Array {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The fast half of SymEigenFloat: LAPACK ssyevr for A alone, ssygvd for the pair (A, B) with B
    /// symmetric positive definite.
    /// </summary>
    internal partial class SymEigenFloat {
        /// <summary>
        /// The eigenvalues come in ascending order, the k smallest when 0 &lt; k &lt; n (all
        /// otherwise), with their eigenvectors as columns under Module1.FixSigns's sign rule.
        /// </summary>
        private unsafe void DecomposeMKL(IArray<float> A, IArray<float> B, int k, [MarshalAs(UnmanagedType.U1)] bool full) {
            int n = A.size0;
            int count = (k > 0 && k < n) ? k : n;
            byte jobz = full ? (byte)'V' : (byte)'N';
            DenseSingleArray a = new DenseSingleArray(A);
            DenseSingleArray values = new DenseSingleArray(n);
            DenseSingleArray vectors = null;
            int info;
            if ((null) == (B)) {
                vectors = full ? new DenseSingleArray(n, count) : null;
                int found;
                int[] support = new int[2 * n];
                fixed (int* isuppz = support) {
                    info = SolraRa.Array.Module1.LAPACKE_ssyevr(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, jobz, count < n ? (byte)'I' : (byte)'A', (byte)'U', n, a.memPtr, n, 0f, 0f, 1, count, 0f, &found, values.memPtr, full ? vectors.memPtr : null, full ? count : 1, isuppz);
                }
            } else {
                DenseSingleArray b = new DenseSingleArray(B);
                info = SolraRa.Array.Module1.LAPACKE_ssygvd(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, 1, jobz, (byte)'U', n, a.memPtr, n, b.memPtr, n, values.memPtr);
                if (info > n) {
                    throw new ArrayNotPositiveDefiniteException(ArrayExceptStrings.isPosDef);
                }
                if (full) {
                    vectors = (DenseSingleArray)a.GetSliceDeep(0, n - 1, 0, count - 1);
                }
            }
            Module1.CheckInfo(info);
            this.m_D = count < n ? (DenseSingleArray)values.GetSliceDeep(0, count - 1) : values;
            this.m_V = vectors;
            if (full) {
                Module1.FixSigns(vectors.memPtr, n, count);
            }
        }
    }
}
