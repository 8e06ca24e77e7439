using System;
using System.Collections.Generic;

namespace Numerics.Array
{
    /// <summary>
    /// The rest of the Schur decomposition: its fast half, LAPACK's real Schur form (dgees), and
    /// the steps of the managed path: Hessenberg reduction, the shifted QR iteration on the
    /// Hessenberg matrix, and the zeroing of negligible subdiagonal entries.
    /// </summary>
    internal partial class DoubleSchurDecomposition
    {
        /// <summary>
        /// A = U*R*U' with R in real Schur form (LAPACK dgees, no eigenvalue ordering).
        /// </summary>
        private unsafe void DecomposeMKL(INumArray<double> A)
        {
            int n = A.size0;
            m_R = DenseMatrix.DeepCopyOf(A);
            m_U = new DenseMatrix(n, n);
            double[] wr = new double[n], wi = new double[n];
            int sdim, info;
            fixed (double* pwr = wr, pwi = wi)
            {
                info = SolraRa.Array.Module1.LAPACKE_dgees(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, (byte)'V', (byte)'N', null, n, m_R.memPtr, n, &sdim, pwr, pwi, m_U.memPtr, n);
            }
            if (info != 0)
                throw new ArrayComputationFailedException("The Schur decomposition did not converge.");
        }

        /// <summary>
        /// Brings R to upper Hessenberg form by Householder reflectors, each applied through Rotate
        /// so that U follows. A column that is already zero below its subdiagonal is left alone,
        /// so after a QR step only the bulge it made is chased out.
        /// </summary>
        private void Hessenberg()
        {
            int n = m_R.size0;
            for (int j = 0; j < n - 2; j++)
            {
                int last = n - 1;
                while (last > j + 1 && m_R[last, j] == 0)
                    last--;
                if (last == j + 1)
                    continue;

                // The reflector for rows j+1..last, formed as in QRIterationOne.
                int len = last - j;
                DenseMatrix Q = new DenseMatrix(1, len);
                for (int k = 0; k < len; k++)
                    Q[k] = m_R[j + 1 + k, j];
                double norm = DoubleArrayOperations.VectorTwoNorm(Q);
                if (Q[0] >= 0)
                    Q[0] = Q[0] + norm;
                else
                    Q[0] = Q[0] - norm;
                Q = Q.op_Division(DoubleArrayOperations.VectorTwoNorm(Q));

                DenseMatrix QQ = new DenseMatrix(len, len);
                QQ.FillIdentity();
                QQ = QQ.op_Subtraction(((DenseMatrix)Q.Transpose()).op_Multiply(Q).op_Multiply(2.0));

                List<int> vecrange = new List<int>();
                for (int k = 0; k < len; k++)
                    vecrange.Add(j + 1 + k);
                Rotate(QQ, vecrange);

                // What the reflector leaves below the subdiagonal is rounding residue.
                for (int k = j + 2; k <= last; k++)
                    m_R[k, j] = 0;
            }
        }

        /// <summary>
        /// Double-shift QR steps on rows and columns lo..hi until R is quasi-triangular: each step
        /// works on the unreduced block at the bottom; a 1x1 block split off there is converged,
        /// and a 2x2 one is split by SplitRealPair unless its eigenvalues are a complex pair.
        /// </summary>
        private void QRIteration(int lo, int hi)
        {
            int iter = 0;
            while (hi > lo)
            {
                int l = hi;
                while (l > lo && m_R[l, l - 1] != 0)
                    l--;
                if (hi - l < 2)
                {
                    if (hi - l == 1)
                        SplitRealPair(l);
                    hi = l - 1;
                    iter = 0;
                    continue;
                }
                if (++iter > 30 * (hi - l + 1))
                    throw new ArrayComputationFailedException("The Schur decomposition did not converge.");
                QRIterationOne(l, hi);
                Truncate(l, hi);
            }
        }

        /// <summary>
        /// Splits the 2x2 block at rows k, k+1 when its eigenvalues are real: the rotation whose
        /// first column is the eigenvector (p + sign(p) sqrt(disc), c) of the eigenvalue farther
        /// from d makes R[k+1, k] zero. A complex pair (disc &lt; 0) keeps its block.
        /// </summary>
        private void SplitRealPair(int k)
        {
            double a = m_R[k, k], b = m_R[k, k + 1], c = m_R[k + 1, k], d = m_R[k + 1, k + 1];
            double p = (a - d) / 2, disc = p * p + b * c;
            if (disc < 0)
                return;
            double v0 = p + Math.CopySign(Math.Sqrt(disc), p), norm = Math.Sqrt(v0 * v0 + c * c);
            DenseMatrix G = new DenseMatrix(2, 2);
            G[0, 0] = G[1, 1] = v0 / norm;
            G[1, 0] = c / norm;
            G[0, 1] = -c / norm;
            Rotate(G, new List<int> { k, k + 1 });
            m_R[k + 1, k] = 0;
        }

        /// <summary>
        /// Sets to zero the subdiagonal entries of rows lo+1..hi that are negligible next to their
        /// diagonal neighbours, which splits R into independent blocks.
        /// </summary>
        private void Truncate(int lo, int hi)
        {
            for (int i = lo + 1; i <= hi; i++)
                if (Math.Abs(m_R[i, i - 1]) <= eps * (Math.Abs(m_R[i - 1, i - 1]) + Math.Abs(m_R[i, i])))
                    m_R[i, i - 1] = 0;
        }
    }
}
