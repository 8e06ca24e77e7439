// Stands in for Intel MKL's LAPACKE entry points (LU factorization, inverse and solve; Cholesky
// factorization and solve; pivoted QR, its Q applied and triangular solve; real Schur form), in
// double and float: hands them to Debian's LAPACKE (liblapacke.so.3, over OpenBLAS),
// whose LAPACKE_* take 32-bit ints.
using System.Runtime.InteropServices;

namespace SolraRa.Array
{
    public static unsafe partial class Module1
    {
        public const int LAPACK_ROW_MAJOR = 101;

        private const string Lapacke = "liblapacke.so.3";

        // Eigenvalues and singular values (the eigen and SVD classes): symmetric (syevr), symmetric
        // definite generalized (sygvd), general (geev), general generalized (ggev), SVD (gesdd).
        [DllImport(Lapacke)]
        public static extern int LAPACKE_dsyevr(int matrix_layout, byte jobz, byte range, byte uplo, int n, double* a, int lda, double vl, double vu, int il, int iu, double abstol, int* m, double* w, double* z, int ldz, int* isuppz);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_ssyevr(int matrix_layout, byte jobz, byte range, byte uplo, int n, float* a, int lda, float vl, float vu, int il, int iu, float abstol, int* m, float* w, float* z, int ldz, int* isuppz);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_dsygvd(int matrix_layout, int itype, byte jobz, byte uplo, int n, double* a, int lda, double* b, int ldb, double* w);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_ssygvd(int matrix_layout, int itype, byte jobz, byte uplo, int n, float* a, int lda, float* b, int ldb, float* w);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_dgeev(int matrix_layout, byte jobvl, byte jobvr, int n, double* a, int lda, double* wr, double* wi, double* vl, int ldvl, double* vr, int ldvr);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_dggev(int matrix_layout, byte jobvl, byte jobvr, int n, double* a, int lda, double* b, int ldb, double* alphar, double* alphai, double* beta, double* vl, int ldvl, double* vr, int ldvr);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_dgesdd(int matrix_layout, byte jobz, int m, int n, double* a, int lda, double* s, double* u, int ldu, double* vt, int ldvt);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_sgesdd(int matrix_layout, byte jobz, int m, int n, float* a, int lda, float* s, float* u, int ldu, float* vt, int ldvt);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_dgetrf(int matrix_layout, int m, int n, double* a, int lda, int* ipiv);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_dgetri(int matrix_layout, int n, double* a, int lda, int* ipiv);

        public const int LAPACK_COL_MAJOR = 102;

        [DllImport(Lapacke)]
        public static extern int LAPACKE_dgetrs(int matrix_layout, byte trans, int n, int nrhs, double* a, int lda, int* ipiv, double* b, int ldb);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_dpotrf(int matrix_layout, byte uplo, int n, double* a, int lda);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_dpotrs(int matrix_layout, byte uplo, int n, int nrhs, double* a, int lda, double* b, int ldb);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_sgetrf(int matrix_layout, int m, int n, float* a, int lda, int* ipiv);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_sgetri(int matrix_layout, int n, float* a, int lda, int* ipiv);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_sgetrs(int matrix_layout, byte trans, int n, int nrhs, float* a, int lda, int* ipiv, float* b, int ldb);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_spotrf(int matrix_layout, byte uplo, int n, float* a, int lda);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_spotrs(int matrix_layout, byte uplo, int n, int nrhs, float* a, int lda, float* b, int ldb);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_dgeqp3(int matrix_layout, int m, int n, double* a, int lda, int* jpvt, double* tau);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_sgeqp3(int matrix_layout, int m, int n, float* a, int lda, int* jpvt, float* tau);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_dormqr(int matrix_layout, byte side, byte trans, int m, int n, int k, double* a, int lda, double* tau, double* c, int ldc);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_sormqr(int matrix_layout, byte side, byte trans, int m, int n, int k, float* a, int lda, float* tau, float* c, int ldc);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_dtrtrs(int matrix_layout, byte uplo, byte trans, byte diag, int n, int nrhs, double* a, int lda, double* b, int ldb);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_strtrs(int matrix_layout, byte uplo, byte trans, byte diag, int n, int nrhs, float* a, int lda, float* b, int ldb);

        // select is unused (null) when sort is 'N'.
        [DllImport(Lapacke)]
        public static extern int LAPACKE_dgees(int matrix_layout, byte jobvs, byte sort, void* select, int n, double* a, int lda, int* sdim, double* wr, double* wi, double* vs, int ldvs);

        [DllImport(Lapacke)]
        public static extern int LAPACKE_sgees(int matrix_layout, byte jobvs, byte sort, void* select, int n, float* a, int lda, int* sdim, float* wr, float* wi, float* vs, int ldvs);
    }
}
