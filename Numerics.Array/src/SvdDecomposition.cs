namespace Numerics.Array {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Singular value decomposition A = U S V' of a double matrix (LAPACK dgesdd): S is the m x n
    /// matrix with the singular values in descending order on its diagonal; with full, U (m x m)
    /// and V (n x n) hold the left and right singular vectors as columns. SparseLanczosSvd takes
    /// the SVD of its small bidiagonal matrix here, LeastSquaresDouble its rank.
    /// </summary>
    [Serializable]
    internal class SvdDecomposition : DoubleTolerances, ISVD<double>, IDisposable {
        private DenseMatrix m_U;
        private DenseMatrix m_S;
        private DenseMatrix m_V;

        public SvdDecomposition() {}

        public virtual unsafe void Decompose(INumArray<double> A, [MarshalAs(UnmanagedType.U1)] bool full) {
            if ((null) == (A)) {
                throw new ArgumentNullException("A");
            }
            if ((A.size0) == (0) || (A.size1) == (0)) {
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
            }
            int m = A.size0;
            int n = A.size1;
            DenseMatrix a = new DenseMatrix(A);
            DenseMatrix s = new DenseMatrix(Math.Min(m, n));
            DenseMatrix u = full ? new DenseMatrix(m, m) : null;
            DenseMatrix vt = full ? new DenseMatrix(n, n) : null;
            int info = SolraRa.Array.Module1.LAPACKE_dgesdd(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, full ? (byte)'A' : (byte)'N', m, n, a.memPtr, n, s.memPtr, full ? u.memPtr : null, m, full ? vt.memPtr : null, n);
            Module1.CheckInfo(info);
            this.m_S = new DenseMatrix(m, n);
            for (int i = 0; i < s.len; i++) {
                this.m_S[i, i] = s.memPtr[i];
            }
            this.m_U = u;
            this.m_V = full ? (DenseMatrix)vt.TransposeDeep() : null;
        }

        /// <summary>
        /// The number of singular values above tolerance; a negative tolerance takes the usual
        /// max(m, n) * eps * (largest singular value).
        /// </summary>
        public virtual int Rank(double tolerance) {
            int count = Math.Min(this.m_S.size0, this.m_S.size1);
            if (tolerance < 0.0) {
                tolerance = Math.Max(this.m_S.size0, this.m_S.size1) * eps * this.m_S[0, 0];
            }
            int rank = 0;
            for (int i = 0; i < count; i++) {
                if (this.m_S[i, i] > tolerance) {
                    rank++;
                }
            }
            return rank;
        }

        public virtual INumArray<double> LeftVectors {
            get {
                return this.m_U;
            }
        }

        public virtual INumArray<double> SingularValues {
            get {
                return this.m_S;
            }
        }

        public virtual INumArray<double> RightVectors {
            get {
                return this.m_V;
            }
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
