/*
 * Computes the k leading singular triplets of a sparse matrix by restarted Lanczos
 * bidiagonalization. Initialize sizes the working arrays and the start vector, and must run before
 * Decompose. Decompose then fills the columns of Qkt and Pkt with left and right Lanczos vectors
 * and fills Bkt with the small upper bidiagonal matrix that links them. It takes the dense SVD of
 * Bkt and restarts from the Ritz vectors until the leading residual estimates fall below
 * tolerance. One of two near-identical drivers is picked from a global fast-math setting; both
 * overwrite the shared fields p, q, r, Bkt, Qkt and Pkt in place.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Numerics.Array
{
    /// <summary>
    /// Keeps all working state between Initialize and Decompose, so the array sizes fixed by
    /// Initialize apply to every later Decompose call.
    /// </summary>
    [Serializable]
    class SparseLanczosSvd : ISparseSVD<double>, IDisposable
    {
        /// <summary>
        /// Frees the arrays only when called with true; a false call does nothing. The U1 attribute
        /// sets how the bool is marshalled for interop and does not change managed behaviour.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // release managed resources
                ReleaseArrays();
            }
        }

        /// <summary>
        /// Each field is checked for null because every one stays null until Initialize runs.
        /// </summary>
        private void ReleaseArrays()
        {
            if (m_U != null)
                m_U.Dispose();
            if (m_D != null)
                m_D.Dispose();
            if (m_V != null)
                m_V.Dispose();
            if (Bkt != null)
                Bkt.Dispose();
            if (Qkt != null)
                Qkt.Dispose();
            if (Pkt != null)
                Pkt.Dispose();
            if (p != null)
                p.Dispose();
            if (q != null)
                q.Dispose();
            if (r != null)
                r.Dispose();
        }

        /// <summary>
        /// Suppresses finalization after releasing, so the arrays are freed through this call
        /// alone.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Results: m_U holds k left singular vectors, m_D the k by k singular value block and m_V
        /// k right singular vectors. Decompose sets all three.
        /// </summary>
        private INumArray<double> m_U;
        private INumArray<double> m_D;
        private INumArray<double> m_V;

        /// <summary>
        /// Bkt is the (k+t) square projected matrix. Qkt (numRows rows) and Pkt (numCols rows) hold
        /// k+t Lanczos vectors as columns.
        /// </summary>
        private INumArray<double> Bkt;
        private INumArray<double> Qkt;
        private INumArray<double> Pkt;
        /// <summary>
        /// p and r have numCols rows and q has numRows rows. r is the residual left after the last
        /// bidiagonal step.
        /// </summary>
        private INumArray<double> p;
        private INumArray<double> q;
        private INumArray<double> r;

        private int numRows;
        private int numCols;
        /// <summary>
        /// k is the number of wanted triplets after clamping, and t is the number of extra Lanczos
        /// steps beyond k.
        /// </summary>
        private int k;
        private int t;
        /// <summary>
        /// Counts bidiagonalization passes, the first pass included.
        /// </summary>
        private int count_;
        /// <summary>
        /// The tolerance is relative: ConvergenceTest is given it multiplied by the [0,0] entry of
        /// the current singular value matrix.
        /// </summary>
        private double tolerance_ = 1.0e-12;
        /// <summary>
        /// When true, q is also reorthogonalized against earlier Qkt columns; p is always
        /// reorthogonalized against Pkt.
        /// </summary>
        private bool fullreorthog_ = false;
        private bool randomstart_ = false;
        private bool resetmore_ = false;
        /// <summary>
        /// Caps the passes: the restart loop runs only while count_ is below this value.
        /// </summary>
        public int CountMax = 1000;
      
        /// <summary>
        /// Runs one full bidiagonalization of length k+t and then restarts until kconv reaches k or
        /// CountMax passes are done. It returns kconv, the number of leading Ritz values whose
        /// residual estimate passed the test.
        /// </summary>
        private int DecomposeWithoutMKL(ISparseNumArray<double> A)
        {
            double tol;
            double beta;

            int kconv;
            int numvals;
            double temp;
            int i, ell;
            int tl,tk;
            
            tol = tolerance_;
            // The transpose is formed once and reused for every A^T product in the helpers.
            ISparseNumArray<double> ATt = (ISparseNumArray<double>)A.T;
            // rho holds one residual estimate per column of Bkt.
            DenseMatrix rho = new DenseMatrix(t + k, 1);
            SvdDecomposition dec = new SvdDecomposition();
            
            //Check to see if we have a nonzero vector p as a starting
            //vector;  otherwise traditional Lanczos wont work
            beta = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)p);
            // A start vector with norm at or below 1e-20 is left unscaled.
            if (beta > 1.0e-20)
            {
                ((DenseMatrix)p).TimesEquals((1.0 / beta));
            }

            //Generate Ap
            q = A.Multiply(p);

            //Recall that K-T-LanczosSVD is bidiagonal in each half
            //plus t rows in middle block.

            //Compute Lanczos/Bidiagonal for the first k steps.
            BiDiagSlow(A, ATt, 0, k - 1 + t);
            //Retrieve the singular values and vectors of Bkt
            dec.Decompose(Bkt, true);

            //Ge the amount of the last row of singular vectors of Bkt.
            beta = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)r);
            // beta is the norm of the residual r; ComputeRho turns it into a per-Ritz-value
            // estimate.
            ComputeRho(rho, beta, dec.LeftVectors);

            //Check the convergence
            temp = dec.SingularValues[0, 0];
            // Example: with a leading singular value of 5 and a tolerance of 1e-12, each rho entry
            // must be below 5e-12 to count.
            kconv = ConvergenceTest(rho, temp * tol);

            // The first pass counts as one, so a result that converges immediately reports Count =
            // 1.
            count_ = 1;

            if (kconv < k)
            {
                // Now proceed with restarting

                while (count_ < CountMax)
                {
                    INumArray<double> tmp;
                    tl = t;
                    // With fewer than two extra steps, there is no room for a thick restart, so
                    // the whole bidiagonalization restarts from the residual instead.
                    if (tl < 2) // odd bit of code to restart when no restarting is available
                    {
                        
                        // p and r now refer to the same vector object, so the in-place scaling
                        // below changes both.
                        tmp = r;
                        p = tmp;

                        if (beta > 1.0e-20)
                        {
                            ((DenseMatrix)tmp).TimesEquals((1 / beta));
                        }

                        q = A.Multiply(p);

                        ((DenseMatrix)Bkt).FillValue(new double());

                        BiDiagSlow(A, ATt, 0, k - 1 + t);
                    }
                    else //we have restarting to do.  this is the main code
                    {

                        //find the number of columns to reset
                        if (resetmore_) // algorithm here should potentially only reset to gap
                        {
                            tk = k;
                            // Example: k = 20, t = 10, kconv = 3 gives min(23, 26) = 23, then
                            // max(23, 20) = 23 columns kept.
                            numvals = Math.Min(tk + kconv, tk + tl - 4);
                            numvals = Math.Max(numvals, k);
                        }
                        else
                        {
                            numvals = k;
                        }

                        // do restarting

                        // this operation must be very fast  transpose is cheap.

                        Pkt = (DenseMatrix)Pkt * (DenseMatrix)dec.RightVectors;

                        // Together with the Pkt product above, this rotates both bases onto the
                        // Ritz vectors of Bkt, so their leading columns become the current
                        // approximate singular vectors.
                        Qkt = (DenseMatrix)Qkt * (DenseMatrix)dec.LeftVectors;

                        // Bkt becomes the singular value matrix itself, and the writes below go
                        // into that object.
                        Bkt = dec.SingularValues;

                        // this setcol mechanism is bad
                        // should use a slice, but is currently
                        // limited by CopySubArrayLowlevel

                        for (i = 0; i < numvals; i++)
                        {
                            // Writing rho into column numvals gives the kept block an arrowhead
                            // shape, which couples the Ritz values to the next Lanczos vector.
                            Bkt[i, numvals] = rho[i];
                        }

                        // Do the restarting computations here
                        ComputeRestartSlow(A, ATt, rho, beta, numvals);
                       
                        // Column numvals is filled by ComputeRestartSlow, so plain bidiagonal
                        // steps resume one column later.
                        BiDiagSlow(A, ATt, numvals+1, k-1+t);

                    }

                    // compute new singular vectors and values
                    dec.Decompose(Bkt, true);

                    //get the amount of the last row
                    beta = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)r);
                    ComputeRho(rho, beta, dec.LeftVectors);

                    //check the convergence

                    temp = dec.SingularValues[(0), (0)];
                    kconv = ConvergenceTest(rho, temp * tol);

                    count_++;

                    // The loop stops early only when all k leading estimates pass; otherwise it
                    // ends at CountMax with a smaller kconv.
                    if (kconv >= k)
                        break;
                }
            }

            //put things in place for return.

            ell = k-1;

            // GetSlice bounds are inclusive, so ell = k-1 keeps the first k columns of each
            // singular vector matrix. Mapping them through Qkt and Pkt gives vectors of the full
            // matrix.
            m_U = (DenseMatrix)Qkt * (DenseMatrix)dec.LeftVectors.GetSlice(0, t + ell, 0, ell);
            m_V = (DenseMatrix)Pkt * (DenseMatrix)dec.RightVectors.GetSlice(0, t + ell, 0, ell);
            m_D = (DenseMatrix)dec.SingularValues.GetSliceDeep(0, ell, 0, ell);

            return kconv;

        }

        /// <summary>
        /// Same algorithm as DecomposeWithoutMKL. It calls BiDiagFast and ComputeRestartFast, and
        /// divides by norms without the 1e-20 threshold checks, so a zero norm gives non-finite
        /// entries.
        /// </summary>
        private int DecomposeWithMKL(ISparseNumArray<double> A)
        {
            double tol;
            double beta;

            int kconv;
            int numvals;
            double temp;
            int i, ell;
            int tl, tk;

            tol = tolerance_;
            ISparseNumArray<double> ATt = (ISparseNumArray<double>)A.T;
            DenseMatrix rho = new DenseMatrix(t + k, 1);
            SvdDecomposition dec = new SvdDecomposition();

            //Check to see if we have a nonzero vector p as a starting
            //vector;  otherwise traditional Lanczos wont work
            beta = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)p);
            // Multiply returns a new vector here, so p is replaced rather than scaled in place.
            INumArray<double> pdiv = p.Multiply(1 / beta);
            p = pdiv;

            //Generate Ap
            q = A.Multiply(pdiv);

            //Recall that K-T-LanczosSVD is bidiagonal in each half
            //plus t rows in middle block.

            //Compute Lanczos/Bidiagonal for the first k steps.
            BiDiagFast(A, ATt, 0, k - 1 + t);
            //Retrieve the singular values and vectors of Bkt
            dec.Decompose(Bkt, true);

            //Ge the amount of the last row of singular vectors of Bkt.
            beta = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)r);
            ComputeRho(rho, beta, dec.LeftVectors);

            //Check the convergence
            temp = dec.SingularValues[0, 0];
            kconv = ConvergenceTest(rho, temp * tol);

            count_ = 1;

            if (kconv < k)
            {
                // Now proceed with restarting

                while (count_ < CountMax)
                {
                    tl = t;
                    // Unlike the other driver, this branch restarts from the current p rather than
                    // from r.
                    if (tl < 2) // odd bit of code to restart when no restarting is available
                    {                        
                        ((DenseMatrix)Bkt).FillValue(new double());

                        q = A.Multiply(p);

                        BiDiagFast(A, ATt, 0, k - 1 + t);
                    }
                    else //we have restarting to do.  this is the main code
                    {

                        //find the number of columns to reset
                        if (resetmore_) // algorithm here should potentially only reset to gap
                        {
                            tk = k;
                            numvals = Math.Min(tk + kconv, tk + tl - 4);
                            // Here numvals sets only how many rho entries go into the arrowhead
                            // column. ComputeRestartFast and the following BiDiagSlow work from
                            // column k.
                            numvals = Math.Max(numvals, 0);
                        }
                        else
                        {
                            numvals = k;
                        }

                        // do restarting

                        // this operation must be very fast  transpose is cheap.

                        Pkt = (DenseMatrix)Pkt * (DenseMatrix)dec.RightVectors;

                        Qkt = (DenseMatrix)Qkt * (DenseMatrix)dec.LeftVectors;

                        Bkt = dec.SingularValues;

                        // this setcol mechanism is bad
                        // should use a slice, but is currently
                        // limited by CopySubArrayLowlevel

                        for (i = 0; i < numvals; i++)
                        {
                            Bkt[i, numvals] = rho[i];
                        }

                        // Do the restarting computations here
                        ComputeRestartFast(A, ATt, rho, beta);

                        // Plain steps resume at column k+1, after the column that
                        // ComputeRestartFast fills.
                        BiDiagSlow(A, ATt, k + 1, t + (k - 1));

                    }

                    // compute new singular vectors and values
                    dec.Decompose(Bkt, true);

                    //get the amount of the last row
                    beta = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)r);
                    ComputeRho(rho, beta, dec.LeftVectors);

                    //check the convergence

                    temp = dec.SingularValues[(0), (0)];
                    kconv = ConvergenceTest(rho, temp * tol);

                    count_++;

                    // Keeps A reachable up to this point of every pass, so the runtime cannot
                    // finalize it while the loop still uses it.
                    System.GC.KeepAlive(A);

                    if (kconv >= k)
                        break;
                }
            }

            //put things in place for return.

            ell = k - 1;

            m_U = (DenseMatrix)Qkt * (DenseMatrix)dec.LeftVectors.GetSlice(0, t + ell, 0, ell);
            m_V = (DenseMatrix)Pkt * (DenseMatrix)dec.RightVectors.GetSlice(0, t + ell, 0, ell);
            m_D = (DenseMatrix)dec.SingularValues.GetSliceDeep(0, ell, 0, ell);

            return kconv;

        }

        /// <summary>
        /// Fills column numReset after a thick restart. The new right vector is the normalized
        /// residual. Its left vector is A p minus the kept Qkt columns weighted by rho, which keeps
        /// it consistent with the arrowhead entries. Finally it starts the next q for BiDiagSlow.
        /// </summary>
        private void ComputeRestartSlow(ISparseNumArray<double> A, ISparseNumArray<double> AT, DenseMatrix rho, double beta, int numReset)
        {
            double alpha;

            DenseMatrix tmp;
            tmp = (DenseMatrix)r;

            // p and r share one object from here, so scaling tmp also scales r.
            p = tmp;

            if (beta > 1e-20)
            {
                tmp.TimesEquals((1 / beta));
            }

            ((DenseMatrix)Pkt).SetCol(numReset, (DenseMatrix)p);
            // Only the first numReset Qkt columns and rho entries take part, matching the
            // arrowhead column written by the caller.
            DenseMatrix ares = (DenseMatrix)A.Multiply(tmp) - ((DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, numReset - 1)).Multiply((DenseMatrix)rho.GetSlice(0, numReset - 1, 0, 0));
            q = ares;


            if (fullreorthog_)
            {
                DenseMatrix qres = (DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, numReset - 1);
                DenseMatrix qrest = (DenseMatrix)qres.T;
                ((DenseMatrix)q).MinusEquals(qres * (qrest * ares));
            }

            alpha = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)q);
            if (alpha > 1.0e-20)
            {
                ((DenseMatrix)q).TimesEquals((1.0 / alpha));
            }

            ((DenseMatrix)Qkt).SetCol(numReset, (DenseMatrix)q);

            // The new p is orthogonalized against Pkt columns 0 through numReset, so the restart
            // vector just stored is included.
            DenseMatrix bres = (DenseMatrix)AT.Multiply(q) - p.Multiply(alpha);
            p = bres;

            DenseMatrix pres = (DenseMatrix)Pkt.GetSlice(0, numCols - 1, 0, numReset);
            DenseMatrix prest = (DenseMatrix)pres.T;
            ((DenseMatrix)p).MinusEquals(pres * (prest * bres));

            beta = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)p);

            // The diagonal and superdiagonal entries continue the bidiagonal structure to the
            // right of the arrowhead.
            Bkt[numReset, numReset] = alpha;
            Bkt[numReset, numReset + 1] = beta;

            if (beta > 1.0e-20)
            {
                ((DenseMatrix)p).TimesEquals((1 / beta));
            }

            // q is left unnormalized; BiDiagSlow normalizes it when it stores column ind0.
            DenseMatrix cres = (DenseMatrix)A.Multiply(p) - q.Multiply(beta);
            q = cres;


            if (fullreorthog_)
            {
                ((DenseMatrix)q).MinusEquals((DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, numReset) * ((DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, numReset).T * cres));
            }

        }

        /// <summary>
        /// Fills columns ind0 through ind1 of Pkt and Qkt and the matching diagonal and
        /// superdiagonal of Bkt from the incoming p and q. It leaves the next residual in r for the
        /// caller's rho estimate. Norms at or below 1e-20 are stored but not divided out.
        /// </summary>
        private void BiDiagSlow(ISparseNumArray<double> A, ISparseNumArray<double> AT, int ind0, int ind1)
        {
            double alpha;
            double beta;
            
            ((DenseMatrix)Pkt).SetCol(ind0, (DenseMatrix)p);


            alpha = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)q);
            if (alpha > 1.0e-20)
            {
                ((DenseMatrix)q).TimesEquals((1.0 / alpha));
            }

            ((DenseMatrix)Qkt).SetCol(ind0, q);

            Bkt[ind0, ind0] = alpha;
            // Example: with k = 20 and t = 10, ind0 = 0 and ind1 = 29 fill all 30 columns.
            for (int l = ind0 + 1; l < ind1 + 1; l++)
            {
                int l2 = l - 1;

                // This is the A^T q minus alpha p recurrence; the projection that follows removes
                // components along Pkt columns 0 through l-1.
                DenseMatrix bres = (DenseMatrix)AT.Multiply(q) - p.Multiply(alpha);
                p = bres;

                ((DenseMatrix)p).MinusEquals((DenseMatrix)Pkt.GetSlice(0, numCols - 1, 0, l2) * ((DenseMatrix)Pkt.GetSlice(0, numCols - 1, 0, l2).T * bres));
                

                beta = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)p);
                if (beta > 1.0e-20)
                {
                    ((DenseMatrix)p).TimesEquals((1 / beta));
                }

                ((DenseMatrix)Pkt).SetCol(l, p);

                // beta goes on the superdiagonal, one row above the diagonal alpha written at the
                // end of this step.
                Bkt[l2, l] = beta;

                DenseMatrix cres = (DenseMatrix)A.Multiply(p) - q.Multiply(beta);
                q = cres;

                // q gets the same projection only under FullReOrthog, so without it the left
                // vectors can lose orthogonality.
                if (fullreorthog_)
                {
                    ((DenseMatrix)q).MinusEquals((DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, l2) * ((DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, l2).T * cres));
                }

                alpha = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)q);
                if (alpha > 1.0e-20)
                {
                    ((DenseMatrix)q).TimesEquals((1.0 / alpha));
                }

                ((DenseMatrix)Qkt).SetCol(l, q);

                Bkt[l, l] = alpha;

            }


            // r is projected against every Pkt column, so it is orthogonal to the whole right
            // basis used by the next restart.
            DenseMatrix dres = (DenseMatrix)AT.Multiply(q) - p.Multiply(alpha);
            r = dres;
            ((DenseMatrix)r).MinusEquals((DenseMatrix)Pkt * ((DenseMatrix)Pkt.T * dres));
        }

        /// <summary>
        /// Same steps as ComputeRestartSlow with the reset column fixed at k, using MultiplyInto
        /// with factors -1 and 1 in place of MinusEquals.
        /// </summary>
        private void ComputeRestartFast(ISparseNumArray<double> A, ISparseNumArray<double> AT, DenseMatrix rho, double beta)
        {
            double alpha;

            INumArray<double> pdiv = r.Multiply(1 / beta);
            p = pdiv;
            DenseMatrix tmp = (DenseMatrix)pdiv;

            ((DenseMatrix)Pkt).SetCol(k, tmp);

            // The first k Qkt columns weighted by rho are subtracted, as in the slow restart.
            INumArray<double> pres1 = (DenseMatrix)A.Multiply(p) - ((DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, k - 1)).Multiply((DenseMatrix)rho.GetSlice(0, k - 1, 0, 0));
            q = pres1;


            if (fullreorthog_)
            {
                ((DenseMatrix)q).MultiplyInto(-1.0, (DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, k - 1), false, ((DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, k - 1).T).Multiply(pres1), false, 1.0);
            }

            alpha = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)q);
            // Unlike the slow version, there is no threshold test, so a zero alpha makes q
            // non-finite.
            INumArray<double> qdiv = q.Multiply(1 / alpha);
            q = qdiv;
            tmp = (DenseMatrix)qdiv;

            ((DenseMatrix)Qkt).SetCol(k, tmp);

            INumArray<double> res3 = (DenseMatrix)AT.Multiply(q) - p.Multiply(alpha);
            p = res3;
            ((DenseMatrix)p).MultiplyInto(-1.0, (DenseMatrix)Pkt.GetSlice(0, numCols - 1, 0, k), false, ((DenseMatrix)Pkt.GetSlice(0, numCols - 1, 0, k).T).Multiply(res3), false, 1.0);

            beta = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)p);

            Bkt[k, k] = alpha;
            Bkt[k, k + 1] = beta;

            INumArray<double> pdiv2 = p.Multiply(1/beta);
            p = pdiv2;

            DenseMatrix res4 = (DenseMatrix)A.Multiply(p) - q.Multiply(beta);
            q = res4;

            if (fullreorthog_)
            {
                ((DenseMatrix)q).MultiplyInto(-1.0, (DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, k), false, ((DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, k).T).Multiply(res4), false, 1.0);
            }

        }

        /// <summary>
        /// Same recurrence as BiDiagSlow. New vectors come from Multiply instead of in-place
        /// scaling, and each norm is divided out unconditionally.
        /// </summary>
        private void BiDiagFast(ISparseNumArray<double> A, ISparseNumArray<double> AT, int ind0, int ind1)
        {
            double alpha;
            double beta;

            ((DenseMatrix)Pkt).SetCol(ind0, (DenseMatrix)p);


            alpha = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)q);
            INumArray<double> qdiv = (q.Multiply(1 / alpha));
            q = qdiv;

            ((DenseMatrix)Qkt).SetCol(ind0, (DenseMatrix)qdiv);

            Bkt[ind0, ind0] = alpha;
            for (int l = ind0 + 1; l < ind1 + 1; l++)
            {
                int l2 = l - 1;

                // The MultiplyInto call that follows takes the place of BiDiagSlow's projection of
                // p against Pkt columns 0 through l-1.
                INumArray<double> restmp = (DenseMatrix)AT.Multiply(q) - p.Multiply(alpha);
                p = restmp;

                ((DenseMatrix)p).MultiplyInto(-1.0, (DenseMatrix)Pkt.GetSlice(0, numCols - 1, 0, l2), false, ((DenseMatrix)Pkt.GetSlice(0, numCols - 1, 0, l2).T).Multiply(restmp), false, 1.0);

                beta = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)p);
                INumArray<double> div2 = (p.Multiply(1/beta));
                p = div2;

                ((DenseMatrix)Pkt).SetCol(l, (DenseMatrix)div2);

                Bkt[l2, l] = beta;

                DenseMatrix res2 = (DenseMatrix)A.Multiply(p) - q.Multiply(beta);
                q = res2;

                if (fullreorthog_)
                {
                    ((DenseMatrix)q).MultiplyInto(-1.0, (DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, l2), false, ((DenseMatrix)Qkt.GetSlice(0, numRows - 1, 0, l2).T).Multiply(res2), false, 1.0);
                }

                alpha = DoubleArrayOperations.VectorTwoNorm((DenseMatrix)q);
                INumArray<double> div3 = (q.Multiply(1 / alpha));
                q = div3;

                ((DenseMatrix)Qkt).SetCol(l, (DenseMatrix)div3);

                Bkt[l, l] = alpha;

            }

            // As in BiDiagSlow, r ends up projected against all Pkt columns.
            INumArray<double> res3 = (DenseMatrix)AT.Multiply(q) - p.Multiply(alpha);
            r = res3;
            ((DenseMatrix)r).MultiplyInto(-1.0, Pkt, false, ((DenseMatrix)Pkt.T).Multiply(res3), false, 1.0);
        }

        /// <summary>
        /// Each estimate is the entry of U in the last Bkt row, k-1+t, for that column, times the
        /// residual norm. Example: an entry of 0.01 with beta = 2 gives 0.02.
        /// </summary>
        private void ComputeRho(DenseMatrix rho, double beta, INumArray<double> U)
        {      
            for (int i = 0; i < rho.size0; i++)
            {
                rho[(i)] = U[(k - 1 + t), (i)] * beta;
            }
        }

        /// <summary>
        /// Counts consecutive leading estimates below tolValue, stopping at the first one that
        /// fails or after k. Example: rho = 1e-15, 1e-14, 0.3 with tolValue 1e-10 and k = 3 gives
        /// 2.
        /// </summary>
        private int ConvergenceTest(DenseMatrix rho, double tolValue)
        {
            int kconv;
            int i = 0;

            kconv = 0;

            if (k > 0)
            {
                // Only a prefix counts: a small estimate after a large one is ignored.
                while (Math.Abs(rho[(i)]) < tolValue)
                {
                    kconv = kconv + 1;
                    i = i+1;

                    if (i >= k)
                        break;
                }
            }

            return kconv;
        }
        

        /// <summary>
        /// Every array starts null; Initialize must allocate them before Decompose.
        /// </summary>
        public SparseLanczosSvd()
        {
            m_U = null;
            m_D = null;
            m_V = null;
            Bkt = null;
            Qkt = null;
            Pkt = null;
            p = null;
            q = null;
            r = null;
        }

        #region ISparseSVD Members

        /// <summary>
        /// Clamps k to the smaller dimension, picks up to 10 extra steps, allocates all working
        /// arrays and sets the start vector. It throws on a null matrix or on one with a zero
        /// dimension.
        /// </summary>
        public virtual void Initialize(ISparseNumArray<double> A, int k)
        {

            if (A == null)
                throw new ArgumentNullException("A");

            if (!(A.size0 != 0 && A.size1 != 0))
                throw new System.ArgumentException(ArrayExceptStrings.zeroSize);

            int rows;
            int cols;
            Random rnd = new Random();

            if (A.size0 != 0 && A.size1 != 0)
            {
                numRows = A.size0;
                int dim0 = A.size1;

                numCols = dim0;

                cols = numCols;
                rows = numRows;

                // Example: a 1000 by 50 matrix with k = 20 keeps k = 20.
                int kind = Math.Min(rows, cols);
                kind = Math.Min(kind, k);
                this.k = kind;

                // With that example, t = min(10, 30) = 10, so Bkt is 30 by 30 and the bases have
                // 30 columns. When k equals the smaller dimension, t is 0 and restarts take the tl
                // < 2 branch.
                int tind = Math.Min(10, Math.Min(rows, cols) - kind);
                t = tind;

                // Bkt starts at zero because the bidiagonalization writes only its diagonal and
                // superdiagonal.
                Bkt = new DenseMatrix((int)(this.k + tind),(int)(this.k + tind));
                Qkt = new DenseMatrix(numRows, t + this.k);
                Pkt = new DenseMatrix(numCols, t + this.k);
                q = new DenseMatrix(numRows, 1);
                r = new DenseMatrix(numCols, 1);
                p = new DenseMatrix(numCols, 1);

                ((DenseMatrix)Bkt).FillValue(new double());

                // These are sized with the requested k before clamping; Decompose replaces all
                // three.
                m_U = new DenseMatrix(numRows, k);
                m_D = new DenseMatrix(k, k);
                m_V = new DenseMatrix(numCols, k);

                // A constant start vector of ones is used unless a random start is set.
                if (randomstart_)
                {
                    ((DenseMatrix)p).FillRandom(rnd);
                }
                else
                {
                    ((DenseMatrix)p).FillValue(1.0);
                }
            }
            else
            {
                throw new System.ArgumentException(ArrayExceptStrings.zeroSize);
            }

        }

        /// <summary>
        /// Returns kconv from the chosen driver. Results are read afterwards through the three
        /// properties.
        /// </summary>
        public virtual int Decompose(ISparseNumArray<double> A)
        {

            int reval;

            // The global fast-math setting picks the driver on every call.
            if (ArrayInternalSettings.GetFastMathEnabled())
                reval = DecomposeWithMKL(A);
            else
                reval = DecomposeWithoutMKL(A);

            return reval;

        }

        /// <summary>
        /// The Debug.Assert checks run only in debug builds; in release, a call before Initialize
        /// returns null.
        /// </summary>
        public virtual INumArray<double> LeftSingularVectors
        {
            get
            {
                Debug.Assert(m_U != null);
                INumArray<double> temp = m_U;
                return temp;
            }
        }

        public virtual INumArray<double> SingularValueMatrix
        {
            get
            {
                Debug.Assert(m_D != null);
                INumArray<double> temp = m_D;
                return temp;
            }
        }

        public virtual INumArray<double> RightSingularVectors
        {
            get
            {
                Debug.Assert(m_V != null);
                INumArray<double> temp = m_V;
                return temp;
            }
        }

        /// <summary>
        /// The number of passes from the last Decompose, at most CountMax.
        /// </summary>
        public virtual int Count
        {
            get
            {
                return this.count_;
            }
        }

        /// <summary>
        /// Changes take effect on the next Decompose call.
        /// </summary>
        public virtual double Tolerance
        {
            get
            {
                return this.tolerance_;
            }
            set
            {
                this.tolerance_ = value;
            }
        }

        /// <summary>
        /// Read on every bidiagonal and restart step, so a change applies to the next Decompose
        /// call.
        /// </summary>
        public virtual bool FullReOrthog
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.fullreorthog_;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.fullreorthog_ = value;
            }
        }

        #endregion
    }
}
