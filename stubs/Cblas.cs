// Stands in for Intel MKL's CBLAS (cblas_?gemm, cblas_?gemv with MKL's 64-bit integers): hands each
// call on to Debian's OpenBLAS (libopenblas0), whose cblas_* take 32-bit ints.
using System.Runtime.InteropServices;

namespace SolraRa.Array
{
    public enum CBLAS_ORDER { CblasRowMajor = 101, CblasColMajor = 102 }

    public enum CBLAS_TRANSPOSE { CblasNoTrans = 111, CblasTrans = 112, CblasConjTrans = 113 }

    public static unsafe partial class Module1
    {
        private const string OpenBlas = "libopenblas.so.0";

        [DllImport(OpenBlas, EntryPoint = "cblas_dgemm")]
        private static extern void dgemm(CBLAS_ORDER order, CBLAS_TRANSPOSE ta, CBLAS_TRANSPOSE tb, int m, int n, int k,
            double alpha, double* a, int lda, double* b, int ldb, double beta, double* c, int ldc);

        [DllImport(OpenBlas, EntryPoint = "cblas_sgemm")]
        private static extern void sgemm(CBLAS_ORDER order, CBLAS_TRANSPOSE ta, CBLAS_TRANSPOSE tb, int m, int n, int k,
            float alpha, float* a, int lda, float* b, int ldb, float beta, float* c, int ldc);

        [DllImport(OpenBlas, EntryPoint = "cblas_dgemv")]
        private static extern void dgemv(CBLAS_ORDER order, CBLAS_TRANSPOSE ta, int m, int n,
            double alpha, double* a, int lda, double* x, int incx, double beta, double* y, int incy);

        [DllImport(OpenBlas, EntryPoint = "cblas_sgemv")]
        private static extern void sgemv(CBLAS_ORDER order, CBLAS_TRANSPOSE ta, int m, int n,
            float alpha, float* a, int lda, float* x, int incx, float beta, float* y, int incy);

        /// <summary>
        /// Each long count, leading dimension and increment is narrowed with checked, so a value
        /// above int.MaxValue throws OverflowException before OpenBLAS is called, where MKL's
        /// 64-bit CBLAS would accept it.
        /// </summary>
        public static void cblas_dgemm(CBLAS_ORDER Order, CBLAS_TRANSPOSE TransA, CBLAS_TRANSPOSE TransB, long M, long N, long K,
            double alpha, double* A, long lda, double* B, long ldb, double beta, double* C, long ldc)
        {
            dgemm(Order, TransA, TransB, checked((int)M), checked((int)N), checked((int)K), alpha, A, checked((int)lda), B, checked((int)ldb), beta, C, checked((int)ldc));
        }

        public static void cblas_sgemm(CBLAS_ORDER Order, CBLAS_TRANSPOSE TransA, CBLAS_TRANSPOSE TransB, long M, long N, long K,
            float alpha, float* A, long lda, float* B, long ldb, float beta, float* C, long ldc)
        {
            sgemm(Order, TransA, TransB, checked((int)M), checked((int)N), checked((int)K), alpha, A, checked((int)lda), B, checked((int)ldb), beta, C, checked((int)ldc));
        }

        public static void cblas_dgemv(CBLAS_ORDER Order, CBLAS_TRANSPOSE TransA, long M, long N,
            double alpha, double* A, long lda, double* X, long incX, double beta, double* Y, long incY)
        {
            dgemv(Order, TransA, checked((int)M), checked((int)N), alpha, A, checked((int)lda), X, checked((int)incX), beta, Y, checked((int)incY));
        }

        public static void cblas_sgemv(CBLAS_ORDER Order, CBLAS_TRANSPOSE TransA, long M, long N,
            float alpha, float* A, long lda, float* X, long incX, float beta, float* Y, long incY)
        {
            sgemv(Order, TransA, checked((int)M), checked((int)N), alpha, A, checked((int)lda), X, checked((int)incX), beta, Y, checked((int)incY));
        }
    }
}
