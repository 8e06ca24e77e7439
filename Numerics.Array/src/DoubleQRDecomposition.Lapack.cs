using System;

namespace Numerics.Array
{
    /// <summary>
    /// The fast half of the QR decomposition: LAPACK's column-pivoted QR (dgeqp3) in place of the
    /// managed Householder loop, and Q'B (dormqr) with the triangular solve (dtrtrs) for LSSolve.
    /// </summary>
    internal partial class DoubleQRDecomposition
    {
        /// <summary>
        /// Keeps LAPACK's packed result (R above the diagonal, the reflectors below, tau) for
        /// LSSolve and builds R from it; PermVector gets the pivots 0-based. Q is not formed.
        /// </summary>
        private unsafe void DecomposeMKL(INumArray<double> A)
        {
            m_qrRows = numrows;
            m_qrCols = numcols;
            DenseMatrix a = DenseMatrix.DeepCopyOf(A);
            m_QRVals = new Span<double>(a.memPtr, numrows * numcols).ToArray();
            m_tauVals = new double[minDim];
            int[] jpvt = new int[numcols];
            fixed (double* qr = m_QRVals, tau = m_tauVals)
            fixed (int* p = jpvt)
            {
                SolraRa.Array.Module1.LAPACKE_dgeqp3(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, numrows, numcols, qr, numcols, p, tau);
            }

            m_p = new int[numcols];
            for (int j = 0; j < numcols; j++)
                m_p[j] = jpvt[j] - 1;

            // Where a column has nothing below the diagonal LAPACK leaves it alone (tau 0), while
            // the managed path still reflects it and so negates that row of R; the row is negated
            // here too, so that both paths give the same R.
            m_R = new DenseMatrix(minDim, numcols);
            for (int i = 0; i < minDim; i++)
            {
                double sign = m_tauVals[i] == 0 ? -1 : 1;
                for (int j = i; j < numcols; j++)
                    m_R[i, j] = sign * m_QRVals[i * numcols + j];
            }
        }

        /// <summary>
        /// Solves R x = Q'B as the managed path does, with the same skinny-or-square limit, and
        /// puts row n of the solution at original variable m_p[n].
        /// </summary>
        private unsafe INumArray<double> LSSolveMKL(INumArray<double> B)
        {
            if (m_qrRows < m_qrCols)
            {
                throw new System.ArgumentException("QR.LSSolve only works with skinny or square matrices; try SVD.LSSolve instead.");
            }
            DenseMatrix xg = DenseMatrix.DeepCopyOf(B);
            int o = xg.size1;
            fixed (double* qr = m_QRVals, tau = m_tauVals)
            {
                SolraRa.Array.Module1.LAPACKE_dormqr(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, (byte)'L', (byte)'T', m_qrRows, o, minDim, qr, m_qrCols, tau, xg.memPtr, o);
                SolraRa.Array.Module1.LAPACKE_dtrtrs(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, (byte)'U', (byte)'N', (byte)'N', m_qrCols, o, qr, m_qrCols, xg.memPtr, o);
            }

            var myret = new DenseMatrix(m_qrCols, o);
            for (int n = 0; n < m_qrCols; n++)
                for (int i = 0; i < o; i++)
                    myret[m_p[n], i] = xg[n, i];
            return myret;
        }
    }
}
