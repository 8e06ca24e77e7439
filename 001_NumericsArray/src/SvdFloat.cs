namespace Numerics.Array {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The float twin of SvdDecomposition (LAPACK sgesdd), with the members LeastSquaresFloat
    /// calls: the singular values and the rank; with full it also keeps U and V.
    /// </summary>
    [Serializable]
    internal class SvdFloat : FloatTolerances, ISVD<float>, IDisposable {
        private DenseSingleArray m_U;
        private DenseSingleArray m_S;
        private DenseSingleArray m_V;
        private int maxDim;

        public SvdFloat() {}

        public virtual unsafe void Decompose(INumArray<float> A, [MarshalAs(UnmanagedType.U1)] bool full) {
            if ((null) == (A)) {
                throw new ArgumentNullException("A");
            }
            if ((((IArrayBase)A).size0) == (0) || (((IArrayBase)A).size1) == (0)) {
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
            }
            int m = ((IArrayBase)A).size0;
            int n = ((IArrayBase)A).size1;
            DenseSingleArray a = new DenseSingleArray((IArray<float>)A);
            DenseSingleArray s = new DenseSingleArray(Math.Min(m, n));
            DenseSingleArray u = full ? new DenseSingleArray(m, m) : null;
            DenseSingleArray vt = full ? new DenseSingleArray(n, n) : null;
            int info = SolraRa.Array.Module1.LAPACKE_sgesdd(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, full ? (byte)'A' : (byte)'N', m, n, a.memPtr, n, s.memPtr, full ? u.memPtr : null, m, full ? vt.memPtr : null, n);
            Module1.CheckInfo(info);
            this.m_S = s;
            this.maxDim = Math.Max(m, n);
            this.m_U = u;
            this.m_V = full ? (DenseSingleArray)vt.TransposeDeep() : null;
        }

        /// <summary>
        /// As SvdDecomposition.Rank, with float's eps.
        /// </summary>
        public virtual unsafe int Rank(float tolerance) {
            if (tolerance < 0f) {
                tolerance = this.maxDim * eps * this.m_S.memPtr[0];
            }
            int rank = 0;
            for (int i = 0; i < this.m_S.len; i++) {
                if (this.m_S.memPtr[i] > tolerance) {
                    rank++;
                }
            }
            return rank;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                foreach (IDisposable array in new IDisposable[] { this.m_U, this.m_S, this.m_V }) {
                    if (array != null) {
                        array.Dispose();
                    }
                }
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
