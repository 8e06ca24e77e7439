/*
 * Computes a column-pivoted QR factorization A·P = Q·R of a dense single-precision matrix and
 * derives rank, absolute determinant and least-squares solutions from it. Decompose sets the sizes
 * and a float-epsilon tolerance, and fills m_Q, m_R and m_p via DecomposeMKL or DecomposeSlow. It
 * then counts the rank, and every query reads this state. DecomposeSlow pivots on the largest
 * remaining partial column norm and reduces each column with a Householder reflector. It then
 * rebuilds Q from the saved reflectors. Several intermediate products are done in double and
 * rounded back to float.
 */
using System;
#pragma warning disable 414

namespace Numerics.Array
{
    [Serializable]
    internal partial class SingleQRDecomposition : FloatTolerances, IQRDecomposition<float>, IDisposable
    {
        #region Member Variables

        private INumArray<float> m_A; // the original data, only accessed but never modified

        /// <summary>
        /// the orthogonal factor
        /// </summary>
        private DenseSingleArray m_Q;

        /// <summary>
        /// upper triangular array
        /// </summary>
        private DenseSingleArray m_R;

        /// <summary>
        /// store the permutation vector
        /// </summary>
        private int[] m_p;

        /// <summary>
        /// similar to LAPACK data
        /// </summary>
        private float[] m_tauVals;
        /// <summary>
        /// similar to LAPACK data
        /// </summary>
        private float[] m_QRVals;
        private int m_qrRows;
        private int m_qrCols;
        private float def_tolerance;
        private int def_rank;
        private int numrows;
        private int numcols;
        private int maxDim;
        private int minDim;
        /// <summary>
        /// iDetQ flips once per reflector and iDetp once per column swap, so each holds a
        /// determinant sign of +1 or -1.
        /// </summary>
        private int iDetQ;
        private int iDetp;
        #endregion

        #region Private Methods
        /// <summary>
        /// Reduces a deep copy of A step by step. At step i the remaining column with the largest
        /// norm over rows i..end is pivoted into place, and a reflector then zeroes that column
        /// below row i in all remaining columns.
        /// </summary>
        private void DecomposeSlow(INumArray<float> A)
        {
            // the Q R decomposition algorithm
            // seek to decompose A into QR so that
            // two norm of A-QR is minimized
            // using householder reflectors to establish
            // orthogonal matrix Q

            m_tauVals = null;
            m_QRVals = null;

            float norm, factor;
            float mynorm;
            int i, j, k;
            int index, row_index;
            int pmax;
            int indexstore;
            DenseSingleArray vec, vec1, ColNew;

            DenseSingleArray tempmat = new DenseSingleArray(numrows, minDim);
            float nn0;
            DenseSingleArray tempslice;
            DenseSingleArray[] tempcol;
            int[] QRP;
            var myap = A;
            DenseSingleArray mymat1=DenseSingleArray.DeepCopyOf(myap);




            // m_p[c] gives the original column now at position c; only the swaps below change it.
            m_p = new int[numcols];
            for (i = 0; i < numcols; i++)
            {
                m_p[i] = i;
            }
            iDetQ = 1; iDetp = 1;
            // tempcol is indexed by original column, which is why every access goes through m_p.
            tempcol = new DenseSingleArray[numcols];
            int col;
            var lastRow = A.size0 - 1;


            for (col = 0; col < numcols; col++)
            {
                tempcol[col] = (DenseSingleArray)mymat1.GetSlice(0, lastRow, col, col);
            }

            for (i = 0; i < minDim; ++i)
            {
                pmax = -1; nn0 = 0.0f;
                // The norm covers only rows i..numrows-1, since the rows above are already
                // reduced.
                for (k = i; k < numcols; k++)
                {

                    norm = FloatStatisticsOps.VectorTwoNorm((DenseSingleArray)tempcol[m_p[k]].GetSlice(i, numrows - 1, 0, 0));
                    if (norm > nn0) { pmax = k; nn0 = norm; }
                }
                // When every remaining partial column is zero, pmax stays -1 and no swap or sign
                // flip happens.
                if (pmax != -1 && pmax != i)
                {
                    QRP = m_p;
                    indexstore = QRP[pmax];
                    QRP[pmax] = QRP[i];
                    m_p[i] = indexstore;
                    

                    iDetp = -iDetp; 
                }

                // form the reflector about vec
                tempslice = tempcol[m_p[i]];
                vec = (DenseSingleArray)tempslice.GetSliceDeep(i, numrows - 1, 0, 0);

                mynorm = FloatStatisticsOps.VectorTwoNorm(vec);
                // The norm is added with the sign of vec[0] to avoid cancellation; [3,4] becomes
                // [8,4] and is then scaled to unit length.
                if (vec[0] >= 0)
                    vec[0] = (float)(vec[0] + mynorm);
                else
                    vec[0] = (float)(vec[0] - mynorm);
                // A single entry, or a zero slice, uses w[0] = 1 so the reflector is still
                // defined; on one entry it negates the value.
                if (vec.Length > 1)
                {
                    factor = FloatStatisticsOps.VectorTwoNorm(vec);
                    if (factor > 0)
                        vec = vec.op_Division(factor);
                    else
                        vec[0] = 1.0f;
                }
                else
                    vec[0] = 1.0f;

                // Reflector i is saved in column i of tempmat, from row i downward, for the Q
                // pass.
                tempmat.Update(vec, i, i);

                for (j = i; j < numcols; j++)
                {

                    tempslice = tempcol[m_p[j]];
                    vec1 = (DenseSingleArray)tempslice.GetSliceDeep(i, numrows - 1, 0, 0);

                    // The dot products are taken in double and the scale factor is rounded to
                    // float once. For w along [8,4] and v = [3,4], the update v - 2(w·v)/(w·w)·w
                    // gives [-5,0].
                    double alpha = vec.Dot(vec1);
                    double beta = vec.Dot(vec);

                    // vecnew = (I-2wwt)v, where w is the unit vectors.
                    vec1 = vec1.op_Subtraction(vec.op_Multiply((float)((2 * alpha) / beta)));
                    mymat1.Update(vec1, i, m_p[j]);

                }
                // Each Householder reflector has determinant -1.
                iDetQ = -iDetQ;
            }

            // create a identity matrix of size m*n
            m_Q = new DenseSingleArray(numrows, minDim);
            m_Q.FillIdentity();

            // The reflectors are applied in reverse to the identity's first minDim columns, giving
            // the thin numrows by minDim Q = H0·H1·….
            for (i = minDim - 1; i >= 0; --i)
            {
                vec = (DenseSingleArray)tempmat.GetSlice(i, numrows - 1, i, i);

                norm = (float)vec.Dot(vec);

                for (j = 0; j < minDim; j++)
                {
                    vec1 = (DenseSingleArray)m_Q.GetSlice(i, numrows - 1, j, j);

                    factor = vec.Dot(vec1);

                    ColNew = vec1.op_Subtraction(vec.op_Multiply((float)((2d * factor) / norm)));
                    

                    m_Q.Update(ColNew, i, j);
                }
            }

            // Column c of R is original column m_p[c] of the reduced copy, with entries below the
            // diagonal set to zero.
            m_R = new DenseSingleArray(minDim, numcols);
            for (index = 0; index < minDim; index++)
                for (row_index = 0; row_index < numcols; row_index++)
                    if (index > row_index)
                        m_R[index, row_index] = 0.0f;
                    else
                        m_R[index, row_index] = mymat1[index, m_p[row_index]];//use permutation vector here
        }
        #endregion
        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_Q ?.Dispose();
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

        #region Public Methods

        /// <summary>
        /// Null or empty input is rejected. The tolerance uses float machine epsilon, computed in
        /// double and rounded; for a 3×2 matrix with one-norm 10 it is about 3.6e-6.
        /// </summary>
        public virtual void Decompose(INumArray<float> A)
        {
            if (A == null)
                throw new ArgumentNullException("A");

            if (A.size0 != 0 && A.size1 != 0)
            {
                m_A = (INumArray<float>)A.CopyDeep();
                numrows = A.size0;
                numcols = A.size1;

                if (numrows < numcols)
                {
                    minDim = numrows;
                    maxDim = numcols;
                }
                else
                {
                    minDim = numcols;
                    maxDim = numrows;
                }


                float oneNorm = FloatStatisticsOps.OneNorm(A as DenseSingleArray);
                def_tolerance = (float)((double)maxDim * oneNorm * 1.1920928955078125e-07);

                if (ArrayInternalSettings.GetFastMathEnabled())
                    DecomposeMKL(A);
                else
                    DecomposeSlow(A);

                def_rank = 0;
                for (int i = 0; i < minDim; ++i)
                    if (Math.Abs(m_R[i, i]) >= def_tolerance)
                    {
                        // def_rank is reset before this loop, so each call to Decompose counts
                        // only the current matrix.
                        def_rank = def_rank + 1;
                    }
            }
            else
                throw new ArgumentException(ArrayExceptStrings.zeroSize);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the stored R object, so any caller change affects later queries.
        /// </summary>
        public virtual INumArray<float> RFactor
        {
            get
            {
                System.Diagnostics.Debug.Assert(m_R != null ? true : false);

                if (m_R == null)
                    return null;
                else
                    return m_R;
            }
        }

        /// <summary>
        /// Hands out a copy so the stored permutation cannot be changed by callers.
        /// </summary>
        public virtual int[] PermVector
        {
            get
            {
                int[] ret = new int[m_p.Length];
                m_p.CopyTo(ret, 0);
                return ret;
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// The product of R's diagonal magnitudes equals |det A| for square A, since Q and P
        /// contribute only a sign. Each product is formed in double, then rounded to float.
        /// </summary>
        public virtual float AbsDet()
        {
            if (m_R.size0 != m_R.size1)
                throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);

            int i;
            float d = 1;
            for (i = 0; i < m_R.size0; ++i)
            {
                d = (float)((double)m_R[i, i] * d);
            }

            return Math.Abs(d);
        }

        /// <summary>
        /// The cached rank is returned for a negative tolerance or one bitwise equal to
        /// def_tolerance; otherwise up to min(rows, cols) diagonal entries are recounted.
        /// </summary>
        public virtual int Rank(float tolerance)
        {
            if (tolerance == def_tolerance || tolerance < 0.0)
                return def_rank;

            int ret = 0;
            int rnk;

            if (m_R.size0 < m_R.size1)
                rnk = m_R.size0;
            else
                rnk = m_R.size1;
            int i;
            for (i = 0; i < rnk; ++i)
            {
                if (Math.Abs(m_R[i, i]) >= tolerance)
                    ret = ret + 1;
            }

            return ret;
        }

        public virtual int Rank()
        {
            return def_rank;
        }


        /// <summary>
        /// R has minDim rows, so a def_rank below minDim makes the solve throw.
        /// </summary>
        public virtual INumArray<float> LSSolve(INumArray<float> B)
        {
            if (B == null)
                throw new ArgumentNullException("B");

            if (B.size0 != numrows)
                throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);

            if (m_R.size0 > def_rank)
                throw new ArgumentException("The array is rank deficient, LSSolve is not supported.");

            if (ArrayInternalSettings.GetFastMathEnabled())
                return LSSolveMKL(B);
            else
                return LSSolveSlow(B);
        }

        /// <summary>
        /// Computes Qᵀ·B and back-substitutes with R, then reads xg as the solution. Wide A, where
        /// Q has fewer columns than R, is rejected.
        /// </summary>
        private INumArray<float> LSSolveSlow(INumArray<float> B)
        {
            if (m_Q.size0 != B.size0)
            {
                throw new System.ArgumentException(ArrayExceptStrings.rowSizeMismatch);
            }
            if (m_Q.size1 != m_R.size1)
            {
                throw new System.ArgumentException("QR.LSSolve only works with skinny or square matrices; try SVD.LSSolve instead.");
            }
            DenseSingleArray xg = ((DenseSingleArray)m_Q.Transpose()).op_Multiply(B);
            m_R.BackSub(xg);

            // permute the entries
            int n, i;
            int m = xg.size0, o = xg.size1;
            var myret = new DenseSingleArray(m, o);
            // The pivoting is undone by moving row n to row m_p[n]; with m_p = [2,0,1], row 0 goes
            // to row 2.
            for (n = 0; n < m; n++)
            {
                int p = this.m_p[n];
                for (i = 0; i < o; i++)
                    myret[p, i] = xg[n, i];
            }
            return myret;
        }

        #endregion
    }
}
