using System;
using System.Collections.Generic;

namespace Numerics.Array
{
    [Serializable]
    internal partial class SingleSchurDecomposition : FloatTolerances, ISchur<float>, IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Stores the accumulated similarity transformations of the Schur Decomposition.
        /// </summary>
        private DenseSingleArray m_U;

        /// <summary>
        /// Stores the quasi-triangular result of the Schur Decomposition.
        /// </summary>
        private DenseSingleArray m_R;

        #endregion

        #region Public Methods

        /// <summary>
        /// A must be square and non-empty; empty or non-square input throws before either path
        /// runs, so m_U and m_R are only set after a valid call.
        /// </summary>
        public virtual void Decompose(INumArray<float> A)
        {
            if (A == null)
                throw new ArgumentNullException("A");

            if (A.size0 != 0 && A.size1 != 0)
            {
                if (A.size0 != A.size1)
                    throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);

                if (ArrayInternalSettings.GetFastMathEnabled())
                    DecomposeMKL(A);
                else
                    DecomposeSlow(A);
            }
            else
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
        }

        #endregion

        #region Public Properties

        public virtual INumArray<float> UFactor
        {
            get
            {
                System.Diagnostics.Debug.Assert(m_U != null ? true : false);
                return m_U;
            }
        }

        public virtual INumArray<float> RFactor
        {
            get
            {
                System.Diagnostics.Debug.Assert(m_R != null ? true : false);
                return m_R;
            }
        }

        #endregion

        
        #region Private Methods

        /// <summary>
        /// Leaves m_U orthogonal and m_R quasi-triangular so that A equals U*R*U' up to rounding,
        /// provided every rotation updates R and U together.
        /// </summary>
        private void DecomposeSlow(INumArray<float> A)
        {
            int n = A.size0;

            // U starts out as the identity and accumulates the similarity transformations
            // that lead to Schur form.
            m_U = new DenseSingleArray(n, n);
            // U starts as the identity so that the product of later column updates gives the full
            // similarity transform.
            m_U.FillIdentity();

            m_R = DenseSingleArray.DeepCopyOf(A);

            // First, transform to upper Hessenberg form
            // (zeros below the first subdiagonal)
            Hessenberg();

            int m = n - 1;

            // Compute a sequence of QR iterations.  As the algorithm
            // converges these iterations will make R converge to upper
            // quasi-triangular (1x1 and 2x2 nonzero blocks) Schur form.
            Truncate(0, m);

            QRIteration(0, m);


            // validate values in R
            Truncate(0, m);
        }

        /// <summary>
        /// Applies one implicit double-shift step to rows and columns m..m+2, with the shifts taken
        /// from the trailing 2x2 block ending at row n. It reads Rm[m+2, m+1], so m+2 must still be
        /// a valid index.
        /// </summary>
        private void QRIterationOne(int m, int n)
        {
            float norm;

            // the 3 rotation rows
            List<int> vecrange;

            // Householder vector
            DenseSingleArray Q;

            // Householder reflector
            DenseSingleArray QQ;

            // deal with exclusively a right-bottom quadrant
            int i = n - 1;

            IArray<float> Rm = RFactor;

            DenseSingleArray R_bot_right = (DenseSingleArray)m_R.GetSlice(i, n, i, n);
            SingleQRDecomposition Eigensystem = new SingleQRDecomposition(); Eigensystem.Decompose(R_bot_right);

            // trace gives negative sum of roots            
            float minus_trace_R_bot_right = -R_bot_right.Trace();
            float det_R_bot_right = FloatStatisticsOps.DetSlow(R_bot_right);

            // construct the vector for the QR style rotation
            Q = new DenseSingleArray(1, 3);
            // The products are formed in double before the result is narrowed to float, which
            // reduces rounding in the shift vector.
            double term22 = Rm[m + 1, m] * (double)Rm[m, m + 1];
            double term11 = Rm[m, m] * (double)Rm[m, m] + term22;
            // First column of (H - s1 I)(H - s2 I) restricted to rows m..m+2. For a Hessenberg H
            // only these three entries are nonzero.
            Q[0] = (float)((double)Rm[m, m] * minus_trace_R_bot_right + term11 + det_R_bot_right);

            double term12 = Rm[m + 1, m] * (double)Rm[m + 1, m + 1];
            double term21 = Rm[m, m] * (double)Rm[m + 1, m] + term12;
            Q[1] = (float)((double)Rm[m + 1, m] * minus_trace_R_bot_right + term21);

            double term13 = Rm[m + 2, m + 1];
            Q[2] = (float)(Rm[m + 1, m] * term13);

            norm = FloatStatisticsOps.VectorTwoNorm(Q);
            // The sign of the added norm follows Q[0] so the two terms never cancel. For Q = (3,
            // 4, 0), norm 5 gives (8, 4, 0).
            if (Q[0] >= 0.0f)
                Q[0] = (float)(Q[0] + norm);
            else
                Q[0] = (float)(Q[0] - norm);

            norm = FloatStatisticsOps.VectorTwoNorm(Q);
            // A zero vector would make the division produce NaN, so the reflector falls back to e1
            // instead.
            if (norm > 0.0f)
                Q = Q.op_Division(norm);
            else
                Q[0] = 1.0f;


            // Set H = I-2ww'
            QQ = new DenseSingleArray(3, 3);
            QQ.FillIdentity();

            // With Q a unit row vector, I - 2Q'Q is a symmetric orthogonal 3x3 reflector.
            QQ = QQ.op_Subtraction(((DenseSingleArray)Q.Transpose()).op_Multiply(Q).op_Multiply(2.0f));

            vecrange = new List<int>();
            vecrange.Add(m + 0);
            vecrange.Add(m + 1);
            vecrange.Add(m + 2);

            // Perform the implicit QR step.
            Rotate(QQ, vecrange);

            // The reflection creates a bulge below the subdiagonal, and this call restores
            // Hessenberg form.
            Hessenberg();
        }

        /// <summary>
        /// Q must be orthogonal and sized to vecrange. The rows of R are updated before its
        /// columns, and U gets the same column update so that A = U R U' keeps holding.
        /// </summary>
        private void Rotate(DenseSingleArray Q, List<int> vecrange)
        {
            // compute Q'*H*Q,
            // where Q = Q1Q2...Qm
            // is the product of a sequence of elementary factors.

            // R = Q'*R*Q
            DenseSingleArray R = m_R;
            DenseSingleArray U = m_U;

            // rotate rows
            R.SetRows(vecrange, ((DenseSingleArray)Q.Transpose()).op_Multiply(R.GetRows(vecrange)));
            // rotate columns.
            R.SetCols(vecrange, R.GetCols(vecrange).op_Multiply(Q));
            // make the update of the accumulated U.
            U.SetCols(vecrange, U.GetCols(vecrange).op_Multiply(Q));
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the managed factor matrices are released, and they are released only on an explicit
        /// Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_U ?.Dispose();
                m_R ?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            // Prevent garbage collector from calling Finalize()
            // since we safely cleaned up already.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
