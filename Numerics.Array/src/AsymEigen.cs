namespace Numerics.Array {
    using System;
    using System.Numerics;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Eigenvalues and right eigenvectors of a general double matrix A, or of the pair (A, B)
    /// (A v = lambda B v), as complex arrays: LAPACK dgeev and dggev. The eigenvalues come in
    /// ascending order of their real parts, then of their imaginary parts; each eigenvector has
    /// unit two-norm, and its first component that is not negligible (above 1e-4 of its largest)
    /// is real and positive, the rule Module1.FixSigns gives real vectors. SymEigenFloat's managed
    /// path goes through here, so the two agree on symmetric input.
    /// </summary>
    [Serializable]
    internal class AsymEigen : IAsymEigen<Complex>, IDisposable {
        private ComplexArrayImpl m_V;
        private ComplexArrayImpl m_D;

        public AsymEigen() {}

        public virtual unsafe void Decompose(IArray<double> A, IArray<double> B, [MarshalAs(UnmanagedType.U1)] bool full) {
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
            byte jobvr = full ? (byte)'V' : (byte)'N';
            DenseMatrix a = new DenseMatrix(A);
            DenseMatrix re = new DenseMatrix(n);
            DenseMatrix im = new DenseMatrix(n);
            DenseMatrix scale = null;
            DenseMatrix vr = full ? new DenseMatrix(n, n) : null;
            double* vrPtr = full ? vr.memPtr : null;
            int info;
            if ((null) == (B)) {
                info = SolraRa.Array.Module1.LAPACKE_dgeev(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, (byte)'N', jobvr, n, a.memPtr, n, re.memPtr, im.memPtr, null, 1, vrPtr, full ? n : 1);
            } else {
                DenseMatrix b = new DenseMatrix(B);
                scale = new DenseMatrix(n);
                info = SolraRa.Array.Module1.LAPACKE_dggev(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, (byte)'N', jobvr, n, a.memPtr, n, b.memPtr, n, re.memPtr, im.memPtr, scale.memPtr, null, 1, vrPtr, full ? n : 1);
            }
            Module1.CheckInfo(info);
            // The pair's eigenvalue is alpha / beta (infinite where beta is zero).
            Complex[] lambda = new Complex[n];
            int[] order = new int[n];
            for (int j = 0; j < n; j++) {
                lambda[j] = new Complex(re.memPtr[j], im.memPtr[j]) / (scale == null ? 1.0 : scale.memPtr[j]);
                order[j] = j;
            }
            System.Array.Sort(order, (x, y) => {
                int c = lambda[x].Real.CompareTo(lambda[y].Real);
                if (c == 0) c = lambda[x].Imaginary.CompareTo(lambda[y].Imaginary);
                return c != 0 ? c : x.CompareTo(y);
            });
            this.m_D = new ComplexArrayImpl(n);
            this.m_V = full ? new ComplexArrayImpl(n, n) : null;
            for (int j = 0; j < n; j++) {
                int src = order[j];
                this.m_D.memPtr[j] = lambda[src];
                if (full) {
                    // A complex pair shares two columns of vr, (re, im) at the one with positive
                    // imaginary part; its conjugate partner takes (re, -im).
                    int col = im.memPtr[src] < 0.0 ? src - 1 : src;
                    double sign = im.memPtr[src] < 0.0 ? -1.0 : 1.0;
                    bool pair = im.memPtr[src] != 0.0;
                    double norm = 0.0;
                    double max = 0.0;
                    for (int i = 0; i < n; i++) {
                        Complex v = new Complex(vr.memPtr[i * n + col], pair ? sign * vr.memPtr[i * n + col + 1] : 0.0);
                        this.m_V.memPtr[i * n + j] = v;
                        norm += v.Real * v.Real + v.Imaginary * v.Imaginary;
                        max = Math.Max(max, v.Magnitude);
                    }
                    Complex phase = Complex.One;
                    for (int i = 0; i < n; i++) {
                        Complex v = this.m_V.memPtr[i * n + j];
                        if (v.Magnitude > max * 1e-4) {
                            phase = Complex.Conjugate(v) / v.Magnitude;
                            break;
                        }
                    }
                    phase /= Math.Sqrt(norm);
                    for (int i = 0; i < n; i++) {
                        this.m_V.memPtr[i * n + j] *= phase;
                    }
                }
            }
        }

        public virtual INumArray<Complex> EigenVectors {
            get {
                return this.m_V;
            }
        }

        public virtual INumArray<Complex> EigenValues {
            get {
                return this.m_D;
            }
        }

        public virtual INumArray<Complex> V {
            get {
                return this.EigenVectors;
            }
        }

        public virtual INumArray<Complex> D {
            get {
                return this.EigenValues;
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
