/*
 * Computes symmetric eigenpairs by copying A, and B when given, into dense matrices that LAPACK
 * may overwrite, then taking one of two routes. Without B, dsyevr reads the upper triangle and
 * returns all eigenvalues or only the count smallest by index range. With B, dsygvd solves the
 * generalized problem for all n and the first count values and columns are kept. The results land
 * in m_D and m_V, which D and V return; V is null when full is false, and Dispose releases both.
 */
namespace Numerics.Array {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Eigenvalues and eigenvectors of a symmetric double matrix A, or of the pair (A, B) with B
    /// symmetric positive definite (A v = lambda B v): the double twin of SymEigenFloat, through
    /// LAPACK dsyevr and dsygvd. The eigenvalues come in ascending order, the k smallest when
    /// 0 &lt; k &lt; n (all otherwise), with their eigenvectors as columns under
    /// Module1.FixSigns's sign rule.
    /// </summary>
    [Serializable]
    internal class SymEigenDouble : ISymEigen<double>, IDisposable {
        private DenseMatrix m_V;
        private DenseMatrix m_D;

        public SymEigenDouble() {}

        public virtual unsafe void Decompose(IArray<double> A, IArray<double> B, int k, [MarshalAs(UnmanagedType.U1)] bool full) {
            if ((null) == (A)) {
                throw new ArgumentNullException("A");
            }
            if ((A.size0) == (0) || (A.size1) == (0)) {
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
            }
            if ((A.size0) != (A.size1)) {
                throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
            }
            if ((null) != (B)) {
                if (((B.size0) != (A.size0)) || (B.size1) != (A.size1)) {
                    throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
                }
            }
            int n = A.size0;
            // Example: n = 5 with k = 2 gives count 2, while k = 0, k = 5 or k = 7 all give 5, the
            // full spectrum.
            int count = (k > 0 && k < n) ? k : n;
            byte jobz = full ? (byte)'V' : (byte)'N';
            DenseMatrix a = new DenseMatrix(A);
            DenseMatrix values = new DenseMatrix(n);
            DenseMatrix vectors = null;
            int info;
            if ((null) == (B)) {
                // Row-major n x count buffer, so its leading dimension passed to dsyevr is count;
                // without vectors that argument is 1.
                vectors = full ? new DenseMatrix(n, count) : null;
                int found;
                // dsyevr needs 2 * n ints for the eigenvector support indices; fixed pins the
                // array while the native call writes to it.
                int[] support = new int[2 * n];
                fixed (int* isuppz = support) {
                    // With range 'I' and il = 1, iu = count, only the count smallest eigenvalues
                    // are computed; vl, vu and abstol are ignored there or left at 0, and found
                    // receives the number returned.
                    info = SolraRa.Array.Module1.LAPACKE_dsyevr(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, jobz, count < n ? (byte)'I' : (byte)'A', (byte)'U', n, a.memPtr, n, 0.0, 0.0, 1, count, 0.0, &found, values.memPtr, full ? vectors.memPtr : null, full ? count : 1, isuppz);
                }
            } else {
                DenseMatrix b = new DenseMatrix(B);
                // itype 1 selects A v = lambda B v; dsygvd overwrites a with the eigenvectors and
                // b with its factor.
                info = SolraRa.Array.Module1.LAPACKE_dsygvd(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, 1, jobz, (byte)'U', n, a.memPtr, n, b.memPtr, n, values.memPtr);
                // An info above n means a leading minor of B is not positive definite, so it is
                // reported as its own exception before the generic CheckInfo.
                if (info > n) {
                    throw new ArrayNotPositiveDefiniteException(ArrayExceptStrings.isPosDef);
                }
                if (full) {
                    // All n eigenvectors are computed here, and the slice keeps the first count
                    // columns, those of the smallest eigenvalues.
                    vectors = (DenseMatrix)a.GetSliceDeep(0, n - 1, 0, count - 1);
                }
            }
            Module1.CheckInfo(info);
            // values holds n slots, but only the first count are meaningful when a subset was
            // asked for.
            this.m_D = count < n ? (DenseMatrix)values.GetSliceDeep(0, count - 1) : values;
            this.m_V = vectors;
            if (full) {
                // m_V already refers to vectors, so the sign normalisation is seen through V.
                Module1.FixSigns(vectors.memPtr, n, count);
            }
        }

        public virtual INumArray<double> V {
            get {
                return this.m_V;
            }
        }

        public virtual INumArray<double> D {
            get {
                return this.m_D;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                IDisposable vectors = this.m_V;
                if (vectors != null) {
                    vectors.Dispose();
                }
                IDisposable values = this.m_D;
                if (values != null) {
                    values.Dispose();
                }
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
