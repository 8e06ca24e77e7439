/*
 * Computes only the singular values of a float matrix through LAPACK sgesdd in row-major order and
 * keeps them, with the larger matrix dimension, for counting the rank. Decompose must run before
 * Rank, which reads m_S and maxDim set there; Dispose frees the stored values.
 */
namespace Numerics.Array {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The float twin of SvdDecomposition (LAPACK sgesdd), with the members LeastSquaresFloat
    /// calls: the singular values and the rank. Nothing reads singular vectors here, so none are
    /// computed, whatever full says.
    /// </summary>
    [Serializable]
    internal class SvdFloat : FloatTolerances, ISVD<float>, IDisposable {
        private DenseSingleArray m_S;
        /// <summary>
        /// Kept because m_S holds only min(m, n) values and no longer records the matrix shape.
        /// </summary>
        private int maxDim;

        public SvdFloat() {}

        public virtual unsafe void Decompose(INumArray<float> A, [MarshalAs(UnmanagedType.U1)] bool full) {
            if ((null) == (A)) {
                throw new ArgumentNullException("A");
            }
            if ((A.size0) == (0) || (A.size1) == (0)) {
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
            }
            int m = A.size0;
            int n = A.size1;
            DenseSingleArray a = new DenseSingleArray(A);
            DenseSingleArray s = new DenseSingleArray(Math.Min(m, n));
            // Job 'N' requests no singular vectors, so null pointers go for U and VT; s receives
            // the values in descending order.
            int info = SolraRa.Array.Module1.LAPACKE_sgesdd(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, (byte)'N', m, n, a.memPtr, n, s.memPtr, null, m, null, n);
            Module1.CheckInfo(info);
            this.m_S = s;
            this.maxDim = Math.Max(m, n);
        }

        /// <summary>
        /// As SvdDecomposition.Rank, with float's eps.
        /// </summary>
        public virtual unsafe int Rank(float tolerance) {
            if (tolerance < 0f) {
                // Index 0 holds the largest value; a 3 x 5 matrix with largest value 2 gives 5 *
                // eps * 2.
                tolerance = this.maxDim * eps * this.m_S.memPtr[0];
            }
            int rank = 0;
            for (int i = 0; i < this.m_S.len; i++) {
                // The test is strict, so a value equal to the tolerance is not counted.
                if (this.m_S.memPtr[i] > tolerance) {
                    rank++;
                }
            }
            return rank;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing && this.m_S != null) {
                this.m_S.Dispose();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
