/*
 * Holds a float eigen decomposition for square arrays, least-squares setup for float and double,
 * and holders for matrix row and column scaling results, each behind its interface and disposable.
 * SymEigenFloat.Decompose validates its inputs, then passes them to DecomposeMKL or DecomposeSlow
 * depending on ArrayInternalSettings.GetFastMathEnabled(). DecomposeSlow leaves eigenvalues in m_D
 * and, when full is true, eigenvectors in m_V, which D and V then return. LanczosDecompose reduces
 * a sparse array to a tridiagonal one before the same eigen step. Defining DEBUG keeps the
 * Debug.Assert calls in this file's getters active in every build, since Debug.Assert only
 * compiles in when that symbol is defined.
 */
#define DEBUG

namespace Numerics.Array {
    using System;
    using System.Runtime.InteropServices;
    using System.Diagnostics;

    [Serializable]
    internal partial class SymEigenFloat : ISymEigen<float>, IDisposable {
        /// <summary>
        /// Eigenvectors from the last decomposition, real parts only; DecomposeSlow and the
        /// non-fast Lanczos branch set it to null when full is false.
        /// </summary>
        private DenseSingleArray m_V;
        /// <summary>
        /// Eigenvalues from the last decomposition, taken as the real parts of the solver's output.
        /// </summary>
        private DenseSingleArray m_D;

        public SymEigenFloat() {}

        private void ReleaseArrays() {
            IDisposable vectors = this.m_V;
            if (vectors != null) {
                vectors.Dispose();
            }
            IDisposable values = this.m_D;
            if (values != null) {
                values.Dispose();
            }
        }

        /// <summary>
        /// Checks run in a fixed order: null A, then an empty dimension, then a non-square A, then
        /// a B whose shape differs from A. B may be null, and then only A is decomposed.
        /// </summary>
        public virtual void Decompose(IArray<float> A, IArray<float> B, int k, [MarshalAs(UnmanagedType.U1)] bool full) {
            if ((null) == (A)) {
                throw new ArgumentNullException("A");
            }
            // A 0 x 5 or 5 x 0 array is rejected here, before the square check could report it as
            // not square.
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
            // With fast math off, only k of 0 or A.size0 and a null B are accepted, because
            // DecomposeSlow throws for anything else.
            if (ArrayInternalSettings.GetFastMathEnabled()) {
                this.DecomposeMKL(A, B, k, full);
            } else {
                this.DecomposeSlow(A, B, k, full);
            }
            // Keeps A and B reachable until the chosen decomposition path has returned.
            GC.KeepAlive(A);
            if ((null) != (B)) {
                GC.KeepAlive(B);
            }
        }

        /// <summary>
        /// Returns the stored instance itself, not a copy, so changes made through it reach this
        /// object. The assert reports a null m_V, which happens before any decomposition or after
        /// one with full false; once past the assert, null is returned.
        /// </summary>
        public virtual INumArray<float> V {
            get {
                Debug.Assert(this.m_V != null);
                DenseSingleArray vectors = this.m_V;
                INumArray<float> result;
                if (null != (vectors)) {
                    result = vectors;
                } else {
                    result = null;
                }
                return result;
            }
        }

        /// <summary>
        /// Same pattern as V: returns the stored eigenvalue array itself and reports a null m_D
        /// through the assert.
        /// </summary>
        public virtual INumArray<float> D {
            get {
                Debug.Assert(this.m_D != null);
                DenseSingleArray values = this.m_D;
                INumArray<float> result;
                if (null != (values)) {
                    result = values;
                } else {
                    result = null;
                }
                return result;
            }
        }

        /// <summary>
        /// Lanczos iteration that builds orthonormal basis columns q_j in basis and a symmetric
        /// tridiagonal matrix T holding alpha_j on the diagonal and beta_j beside it. The
        /// eigenpairs of T are then mapped back through the basis.
        /// </summary>
        private void LanczosDecompose(ISparseNumArray<float> A, [MarshalAs(UnmanagedType.U1)] bool full) {
            int colCount = A.size1;
            DenseSingleArray start = new DenseSingleArray(A.size0, 1);
            for (int i = 0; i < A.size0; i++) {
                ((FloatArray)start)[i, 0] = 1f;
            }
            int rowCount = A.size0;
            DenseSingleArray basis = new DenseSingleArray(rowCount, colCount);
            DenseSingleArray tridiagonal = new DenseSingleArray(colCount, colCount);
            // For 3 rows, the norm of the ones vector is sqrt(3), about 1.732, so each entry of
            // the first basis column is about 0.577.
            float beta = FloatStatisticsOps.VectorTwoNorm(start);
            basis.SetCol(0, start.op_Division(beta));
            int lastRow = rowCount - 1;
            // First step, with no previous column: w = A q0, alpha0 = w·q0, w -= alpha0 q0.
            DenseSingleArray work = (DenseSingleArray)A.Multiply((INumArray<float>)basis.GetSlice(0, lastRow, 0, 0));
            ((FloatArray)tridiagonal)[0, 0] = work.Dot((INumArray<float>)basis.GetSlice(0, lastRow, 0, 0));
            work = work.op_Subtraction(((INumArray<float>)basis.GetSlice(0, lastRow, 0, 0)).Multiply(((FloatArray)tridiagonal)[0, 0]));
            int j;
            if (1 < colCount) {
                j = 1;
                do {
                    beta = FloatStatisticsOps.VectorTwoNorm(work);
                    // A zero norm means the Krylov space has stopped growing. The loop stops, and
                    // the remaining rows and columns of tridiagonal stay zero.
                    if (beta == 0f) {
                        break;
                    }
                    ((FloatArray)tridiagonal)[j, j - 1] = beta;
                    ((FloatArray)tridiagonal)[j - 1, j] = beta;
                    // GetSlice(0, lastRow, c, c) selects column c as a rowCount x 1 array. Here it
                    // saves q_{j-1} for the three-term recurrence.
                    DenseSingleArray previous = (DenseSingleArray)basis.GetSlice(0, lastRow, j - 1, j - 1);
                    basis.SetCol(j, work.op_Division(beta));
                    work = (DenseSingleArray)A.Multiply((INumArray<float>)basis.GetSlice(0, lastRow, j, j));
                    ((FloatArray)tridiagonal)[j, j] = work.Dot((INumArray<float>)basis.GetSlice(0, lastRow, j, j));
                    // Three-term recurrence: w = A q_j - alpha_j q_j - beta_j q_{j-1}, where
                    // beta_j is the norm computed at the top of this pass.
                    work = work.op_Subtraction(((INumArray<float>)basis.GetSlice(0, lastRow, j, j)).Multiply(((FloatArray)tridiagonal)[j, j])).op_Subtraction(previous.Multiply(beta));
                    j++;
                } while (j < colCount);
            }
            // The fast path reuses DecomposeMKL on the dense tridiagonal matrix. The other path
            // mirrors DecomposeSlow and keeps only the real parts of the eigen results.
            if (ArrayInternalSettings.GetFastMathEnabled()) {
                this.DecomposeMKL(tridiagonal, null, 0, full);
            } else {
                DenseMatrix tridiagonalMatrix = new DenseMatrix((IArrayBase)tridiagonal);
                AsymEigen eigen = new AsymEigen();
                eigen.Decompose(tridiagonalMatrix, null, full);
                this.m_V = null;
                if (full) {
                    ComplexArrayImpl vectors = (ComplexArrayImpl)eigen.EigenVectors;
                    this.m_V = new DenseSingleArray((IArrayBase)vectors.Real());
                }
                ComplexArrayImpl values = (ComplexArrayImpl)eigen.EigenValues;
                this.m_D = new DenseSingleArray((IArrayBase)values.Real());
            }
            // Eigenvectors of T are expressed in the Lanczos basis. Multiplying by basis turns
            // them into vectors in A's space, a rowCount x colCount times colCount x colCount
            // product.
            if (null != (this.m_V)) {
                this.m_V = (DenseSingleArray)basis.Multiply(m_V);
            }
        }

        private void DecomposeSlow(IArray<float> A, IArray<float> B, int k, [MarshalAs(UnmanagedType.U1)] bool full) {
            // k = 0 and k = A.size0 both mean all eigenpairs. Partial requests and generalized
            // problems with B throw NotImplementedException here.
            if (k != 0 && (k != A.size0)) {
                throw new NotImplementedException(ArrayExceptStrings.supportedFastMath);
            }
            if (null != (B)) {
                throw new NotImplementedException(ArrayExceptStrings.supportedFastMath);
            }
            // Decomposes with the general AsymEigen solver and discards the imaginary parts of its
            // complex eigenvectors and eigenvalues.
            DenseMatrix matrix = new DenseMatrix((IArrayBase)A);
            AsymEigen asymEigen = new AsymEigen();
            asymEigen.Decompose(matrix, null, full);
            // Cleared first so that, when full is false, V does not return vectors from an earlier
            // call.
            this.m_V = null;
            if (full) {
                ComplexArrayImpl vectors = (ComplexArrayImpl)asymEigen.EigenVectors;
                this.m_V = new DenseSingleArray((IArrayBase)vectors.Real());
            }
            ComplexArrayImpl values = (ComplexArrayImpl)asymEigen.EigenValues;
            this.m_D = new DenseSingleArray((IArrayBase)values.Real());
        }

        /// <summary>
        /// Only disposes the arrays when disposing is true; with false, nothing is touched.
        /// </summary>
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

        /// <summary>
        /// Standard dispose pattern: releases the arrays, then suppresses finalization.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class LeastSquaresFloat : FloatTolerances, ILeastSquares<float>, IDisposable {
        /// <summary>
        /// A copy of the array passed to Init, so later changes to the caller's array do not reach
        /// it.
        /// </summary>
        private INumArray<float> m_A;
        /// <summary>
        /// Rank from the SVD in Init. It is not set when alwaysUseSVD is true, so it keeps its
        /// previous value (0 on a fresh instance).
        /// </summary>
        private int rank;
        private bool svdAlways;

        private void ReleaseResources() {}

        /// <summary>
        /// Rejects a null or empty A. It then stores a copy and, unless alwaysUseSVD is set, runs a
        /// singular-value decomposition to record the rank.
        /// </summary>
        public virtual void Init(INumArray<float> A, [MarshalAs(UnmanagedType.U1)] bool alwaysUseSVD) {
            if ((null) == (A)) {
                throw new ArgumentNullException("A");
            }
            if ((A.size0) == (0) || (A.size1) == (0)) {
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
            }
            this.m_A = (INumArray<float>)A.CopyDeep();
            this.svdAlways = alwaysUseSVD;
            if (!alwaysUseSVD) {
                var sVD = new SvdFloat();
                // The SVD runs on the caller's A rather than on m_A, with false passed as the
                // second argument.
                sVD.Decompose(A, false);
                this.rank = sVD.Rank(-1f);
            }
        }

        /// <summary>
        /// Returns the value stored by Init and does no computation of its own.
        /// </summary>
        public virtual int Rank() {
            return this.rank;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {}

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class LeastSquaresDouble : DoubleTolerances, ILeastSquares<double>, IDisposable {
        private INumArray<double> m_A;
        private int rank;
        private bool svdAlways;

        private void ReleaseResources() {}

        /// <summary>
        /// Same steps as the float version, but the rank comes from SvdDecomposition with -1.0
        /// passed to Rank.
        /// </summary>
        public virtual void Init(INumArray<double> A, [MarshalAs(UnmanagedType.U1)] bool alwaysUseSVD) {
            if ((null) == (A)) {
                throw new ArgumentNullException("A");
            }
            if ((A.size0) == (0) || (A.size1) == (0)) {
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
            }
            this.m_A = (INumArray<double>)A.CopyDeep();
            this.svdAlways = alwaysUseSVD;
            if (!alwaysUseSVD) {
                var svd = new SvdDecomposition();
                svd.Decompose(A, false);
                this.rank = svd.Rank(-1.0);
            }
        }

        /// <summary>
        /// Returns the value stored by Init; no SVD runs here.
        /// </summary>
        public virtual int Rank() {
            return this.rank;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {}

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class MatrixScalingFloat : IMatrixScaling<float>, IDisposable {
        /// <summary>
        /// Row and column scaling arrays, returned to callers only as copies.
        /// </summary>
        private DenseSingleArray rowscale;
        private DenseSingleArray colscale;
        /// <summary>
        /// Scalar results reported through AbsMax, RowCond and ColCond.
        /// </summary>
        private float absmaxval;
        private float rowcond;
        private float colcond;

        public MatrixScalingFloat() {}

        private void ReleaseArrays() {
            IDisposable rows = this.rowscale;
            if (rows != null) {
                rows.Dispose();
            }
            IDisposable cols = this.colscale;
            if (cols != null) {
                cols.Dispose();
            }
        }

        /// <summary>
        /// Unlike SymEigenFloat.V, returns CopyDeep of the stored array, so callers cannot alter
        /// it. The assert reports a missing array; once past it, null is returned.
        /// </summary>
        public virtual INumArray<float> RowScaling {
            get {
                Debug.Assert(this.rowscale != null);
                DenseSingleArray scale = this.rowscale;
                INumArray<float> result;
                if (null != (scale)) {
                    result = (INumArray<float>)scale.CopyDeep();
                } else {
                    result = null;
                }
                return result;
            }
        }

        public virtual INumArray<float> ColScaling {
            get {
                Debug.Assert(this.colscale != null);
                DenseSingleArray scale = this.colscale;
                INumArray<float> result;
                if (null != (scale)) {
                    result = (INumArray<float>)scale.CopyDeep();
                } else {
                    result = null;
                }
                return result;
            }
        }

        /// <summary>
        /// Plain accessors for the stored scalars, with no computation.
        /// </summary>
        public virtual float AbsMax {
            get {
                return this.absmaxval;
            }
        }

        public virtual float RowCond {
            get {
                return this.rowcond;
            }
        }

        public virtual float ColCond {
            get {
                return this.colcond;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                IDisposable rows = this.rowscale;
                if (rows != null) {
                    rows.Dispose();
                }
                IDisposable cols = this.colscale;
                if (cols != null) {
                    cols.Dispose();
                }
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class MatrixScalingDouble : IMatrixScaling<double>, IDisposable {
        /// <summary>
        /// Same layout as the float version, but the scaling arrays are held as DenseMatrix.
        /// </summary>
        private DenseMatrix rowscale;
        private DenseMatrix colscale;
        private double absmaxval;
        private double rowcond;
        private double colcond;

        public MatrixScalingDouble() {}

        private void ReleaseArrays() {
            IDisposable rows = this.rowscale;
            if (rows != null) {
                rows.Dispose();
            }
            IDisposable cols = this.colscale;
            if (cols != null) {
                cols.Dispose();
            }
        }

        /// <summary>
        /// Returns a CopyDeep of the stored matrix; a null field trips the assert and then yields
        /// null.
        /// </summary>
        public virtual INumArray<double> RowScaling {
            get {
                Debug.Assert(this.rowscale != null);
                DenseMatrix scale = this.rowscale;
                INumArray<double> result;
                if (null != (scale)) {
                    result = (INumArray<double>)scale.CopyDeep();
                } else {
                    result = null;
                }
                return result;
            }
        }

        public virtual INumArray<double> ColScaling {
            get {
                Debug.Assert(this.colscale != null);
                DenseMatrix scale = this.colscale;
                INumArray<double> result;
                if (null != (scale)) {
                    result = (INumArray<double>)scale.CopyDeep();
                } else {
                    result = null;
                }
                return result;
            }
        }

        public virtual double AbsMax {
            get {
                return this.absmaxval;
            }
        }

        public virtual double RowCond {
            get {
                return this.rowcond;
            }
        }

        public virtual double ColCond {
            get {
                return this.colcond;
            }
        }

        /// <summary>
        /// Disposes both scaling matrices only when disposing is true.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                IDisposable rows = this.rowscale;
                if (rows != null) {
                    rows.Dispose();
                }
                IDisposable cols = this.colscale;
                if (cols != null) {
                    cols.Dispose();
                }
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
