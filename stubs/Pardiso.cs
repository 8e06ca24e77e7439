// Stands in for Intel MKL's PARDISO sparse direct solver (pardiso with MKL's 64-bit integers), as
// far as the sparse solvers call it: phases 11 (analysis), 22 (numeric factorization), 33 (solve)
// and -1 (release), for mtype 2 (real symmetric positive definite, upper triangle given) and 11
// (real unsymmetric), CSR in ia/ja (one-based, or zero-based with iparm[34] set). The matrix is
// made dense and handed on to LAPACK (dpotrf/dpotrs, dgetrf/dgetrs); the factors stay in native
// memory that pt[0] points to between phases. iparm[2] (number of processors) goes to OpenBLAS.
using System;
using System.Runtime.InteropServices;

namespace SolraRa.Array
{
    public static unsafe partial class Module1
    {
        // What pt[0] points to: the order and matrix type from the analysis, the dense factors
        // (column-major) and the LU pivots.
        private struct PardisoFactors
        {
            public long n;
            public long mtype;
            public double* f;
            public int* ipiv;
        }

        [DllImport(OpenBlas)]
        private static extern void openblas_set_num_threads(int num_threads);

        public static void pardiso(void** pt, long* maxfct, long* mnum, long* mtype, long* phase, long* n, double* a,
            long* ia, long* ja, long* perm, long* nrhs, long* iparm, long* msglvl, double* b, double* x, long* error)
        {
            PardisoFactors* s = (PardisoFactors*)pt[0];
            *error = 0;
            switch (*phase)
            {
                case 11:
                    if ((*mtype != 2 && *mtype != 11) || *n < 1)
                    {
                        *error = -1;
                        return;
                    }
                    if (s == null)
                    {
                        s = (PardisoFactors*)NativeMemory.AllocZeroed((nuint)sizeof(PardisoFactors));
                        pt[0] = s;
                    }
                    s->n = *n;
                    s->mtype = *mtype;
                    if (iparm[2] > 0)
                        openblas_set_num_threads(checked((int)iparm[2]));
                    return;
                case 22:
                    {
                        if (s == null)
                        {
                            *error = -1;
                            return;
                        }
                        int m = checked((int)s->n);
                        long b0 = iparm[34] != 0 ? 0 : 1;
                        NativeMemory.Free(s->f);
                        NativeMemory.Free(s->ipiv);
                        s->ipiv = null;
                        s->f = (double*)NativeMemory.AllocZeroed((nuint)m * (nuint)m, sizeof(double));
                        for (long i = 0; i < m; i++)
                            for (long k = ia[i] - b0; k < ia[i + 1] - b0; k++)
                                s->f[(ja[k] - b0) * m + i] = a[k];
                        int info;
                        if (s->mtype == 2)
                        {
                            info = LAPACKE_dpotrf(LAPACK_COL_MAJOR, (byte)'U', m, s->f, m);
                        }
                        else
                        {
                            s->ipiv = (int*)NativeMemory.Alloc((nuint)m, sizeof(int));
                            info = LAPACKE_dgetrf(LAPACK_COL_MAJOR, m, m, s->f, m, s->ipiv);
                        }
                        // a zero pivot, or a matrix that is not positive definite
                        if (info != 0)
                            *error = -4;
                        return;
                    }
                case 33:
                    {
                        if (s == null || s->f == null)
                        {
                            *error = -1;
                            return;
                        }
                        int m = checked((int)s->n);
                        int k = checked((int)*nrhs);
                        Buffer.MemoryCopy(b, x, (long)m * k * sizeof(double), (long)m * k * sizeof(double));
                        int info = s->mtype == 2
                            ? LAPACKE_dpotrs(LAPACK_COL_MAJOR, (byte)'U', m, k, s->f, m, x, m)
                            : LAPACKE_dgetrs(LAPACK_COL_MAJOR, (byte)'N', m, k, s->f, m, s->ipiv, x, m);
                        if (info != 0)
                            *error = -1;
                        return;
                    }
                case -1:
                    if (s != null)
                    {
                        NativeMemory.Free(s->f);
                        NativeMemory.Free(s->ipiv);
                        NativeMemory.Free(s);
                        pt[0] = null;
                    }
                    return;
                default:
                    *error = -1;
                    return;
            }
        }
    }
}
