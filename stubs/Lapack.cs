// Stands in for Intel MKL's LAPACKE entry points (LU factorization, inverse and solve; Cholesky
// factorization and solve): hands them to Debian's LAPACKE (liblapacke.so.3, over OpenBLAS),
// whose LAPACKE_* take 32-bit ints.
using System.Runtime.InteropServices;

namespace SolraRa.Array
{
    public static unsafe partial class Module1
    {
        public const int LAPACK_ROW_MAJOR = 101;

        private const string Lapacke = "liblapacke.so.3";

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
    }
}
