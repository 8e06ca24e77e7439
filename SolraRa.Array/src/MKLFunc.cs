/*
 * Thin unsafe wrappers that pass dense matrix–matrix and matrix–vector products to Module1's
 * CBLAS-style routines, and pass allocation to its MKL allocator. Each operation has a double and
 * a float overload, and the pointer type selects the d- or s-routine. The _rm variants fix
 * row-major order with no transpose. The _rm_t variants fix row-major order and turn two flags
 * into transpose options. The plain variants pass order and transpose through unchanged. Nothing
 * is checked here, so dimensions, leading dimensions and buffer sizes must already agree.
 */
using System;

namespace SolraRa.Array
{

    public class MKLFunc
    {

        /// <summary>
        /// Under the CBLAS gemm convention the call computes C = alpha*op(A)*op(B) + beta*C, with
        /// op(A) M×K, op(B) K×N and C M×N; beta = 1 accumulates into C and beta = 0 replaces it.
        /// </summary>
        public unsafe static void MKLFunc_gemm(CBLAS_ORDER Order, CBLAS_TRANSPOSE TransA, CBLAS_TRANSPOSE TransB,
            long M, long N, long K,
            double alpha, double* A, long lda,
            double* B, long ldb, double beta, double* C, long ldc)
        {
            SolraRa.Array.Module1.cblas_dgemm(Order, TransA, TransB, M, N, K, alpha, A, lda, B, ldb, beta, C, ldc);
        }

        public unsafe static void MKLFunc_gemm(CBLAS_ORDER Order, CBLAS_TRANSPOSE TransA, CBLAS_TRANSPOSE TransB,
            long M, long N, long K,
            float alpha, float* A, long lda,
            float* B, long ldb, float beta, float* C, long ldc)
        {
            SolraRa.Array.Module1.cblas_sgemm(Order, TransA, TransB, M, N, K, alpha, A, lda, B, ldb, beta, C, ldc);
        }

        /// <summary>
        /// Each flag picks CblasTrans when true. A transposed A is then stored as K×M in row-major
        /// order, so lda must be at least M rather than K: with M=2 and K=4, lda ≥ 2 with transa
        /// and lda ≥ 4 without it.
        /// </summary>
        public unsafe static void MKLFunc_gemm_rm_t(long M, long N, long K,
            double alpha, double* A, long lda, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool transa,
            double* B, long ldb, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool transb, double beta, double* C, long ldc)
        {
            SolraRa.Array.Module1.cblas_dgemm(CBLAS_ORDER.CblasRowMajor, transa ? CBLAS_TRANSPOSE.CblasTrans : CBLAS_TRANSPOSE.CblasNoTrans, transb ? CBLAS_TRANSPOSE.CblasTrans : CBLAS_TRANSPOSE.CblasNoTrans, M, N, K, alpha, A, lda, B, ldb, beta, C, ldc);
        }

        public unsafe static void MKLFunc_gemm_rm_t(long M, long N, long K,
            float alpha, float* A, long lda, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool transa,
            float* B, long ldb, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool transb, float beta, float* C, long ldc)
        {
            SolraRa.Array.Module1.cblas_sgemm(CBLAS_ORDER.CblasRowMajor, transa ? CBLAS_TRANSPOSE.CblasTrans : CBLAS_TRANSPOSE.CblasNoTrans, transb ? CBLAS_TRANSPOSE.CblasTrans : CBLAS_TRANSPOSE.CblasNoTrans, M, N, K, alpha, A, lda, B, ldb, beta, C, ldc);
        }

        /// <summary>
        /// Row-major and untransposed. With M=2, N=3, K=4 and tight packing, lda=4, ldb=3 and
        /// ldc=3, and element (i, j) of C sits at C[i*ldc + j], so (1, 2) is at C[5].
        /// </summary>
        public unsafe static void MKLFunc_gemm_rm(long M, long N, long K,
            double alpha, double* A, long lda,
            double* B, long ldb, double beta, double* C, long ldc)
        {
            SolraRa.Array.Module1.cblas_dgemm(CBLAS_ORDER.CblasRowMajor, CBLAS_TRANSPOSE.CblasNoTrans, CBLAS_TRANSPOSE.CblasNoTrans, M, N, K, alpha, A, lda, B, ldb, beta, C, ldc);
        }

        public unsafe static void MKLFunc_gemm_rm(long M, long N, long K,
            float alpha, float* A, long lda,
            float* B, long ldb, float beta, float* C, long ldc)
        {
            SolraRa.Array.Module1.cblas_sgemm(CBLAS_ORDER.CblasRowMajor, CBLAS_TRANSPOSE.CblasNoTrans, CBLAS_TRANSPOSE.CblasNoTrans, M, N, K, alpha, A, lda, B, ldb, beta, C, ldc);
        }

        /// <summary>
        /// Under the CBLAS gemv convention, B is the vector x and C is y, with ldb and ldc as their
        /// element strides: y = alpha*op(A)*x + beta*y. A is M×N, so x has N entries and y has M
        /// when untransposed, and the reverse when transposed; a stride of 2 reads B[0], B[2],
        /// B[4].
        /// </summary>
        public unsafe static void MKLFunc_gemv(CBLAS_ORDER Order, CBLAS_TRANSPOSE TransA, long M, long N, double alpha, double* A, long lda, double* B, long ldb,
            double beta, double* C, long ldc)
        {
            SolraRa.Array.Module1.cblas_dgemv(Order, TransA, M, N, alpha, A, lda, B, ldb, beta, C, ldc);
        }

        public unsafe static void MKLFunc_gemv(CBLAS_ORDER Order, CBLAS_TRANSPOSE TransA, long M, long N, float alpha, float* A, long lda, float* B, long ldb,
            float beta, float* C, long ldc)
        {
            SolraRa.Array.Module1.cblas_sgemv(Order, TransA, M, N, alpha, A, lda, B, ldb, beta, C, ldc);
        }

        /// <summary>
        /// The flag only chooses between CblasTrans and CblasNoTrans; the order is always
        /// row-major.
        /// </summary>
        public unsafe static void MKLFunc_gemv_rm_t(long M, long N, double alpha, double* A, long lda, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool transa, double* B, long ldb,
            double beta, double* C, long ldc)
        {
            SolraRa.Array.Module1.cblas_dgemv(CBLAS_ORDER.CblasRowMajor, transa ? CBLAS_TRANSPOSE.CblasTrans : CBLAS_TRANSPOSE.CblasNoTrans, M, N, alpha, A, lda, B, ldb, beta, C, ldc);
        }

        public unsafe static void MKLFunc_gemv_rm_t(long M, long N, float alpha, float* A, long lda, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool transa, float* B, long ldb, float beta, float* C, long ldc)
        {
            SolraRa.Array.Module1.cblas_sgemv(CBLAS_ORDER.CblasRowMajor, transa ? CBLAS_TRANSPOSE.CblasTrans : CBLAS_TRANSPOSE.CblasNoTrans, M, N, alpha, A, lda, B, ldb, beta, C, ldc);
        }

        /// <summary>
        /// With no transpose, B must supply N elements at stride ldb and C must hold M.
        /// </summary>
        public unsafe static void MKLFunc_gemv_rm(long M, long N, double alpha, double* A, long lda, double* B, long ldb, double beta, double* C, long ldc)
        {
            SolraRa.Array.Module1.cblas_dgemv(CBLAS_ORDER.CblasRowMajor, CBLAS_TRANSPOSE.CblasNoTrans, M, N, alpha, A, lda, B, ldb, beta, C, ldc);
        }

        public unsafe static void MKLFunc_gemv_rm(long M, long N, float alpha, float* A, long lda, float* B, long ldb, float beta, float* C, long ldc)
        {
            SolraRa.Array.Module1.cblas_sgemv(CBLAS_ORDER.CblasRowMajor, CBLAS_TRANSPOSE.CblasNoTrans, M, N, alpha, A, lda, B, ldb, beta, C, ldc);
        }

        /// <summary>
        /// Requests numBytes aligned to 128 bytes. The caller owns the block and releases it
        /// through MKLFunc_free.
        /// </summary>
        public unsafe static void* MKLFunc_malloc(ulong numBytes)
        {
            return SolraRa.Array.Module1.MKL_malloc(numBytes, 128);
        }

        /// <summary>
        /// Expects a block obtained from MKLFunc_malloc.
        /// </summary>
        public unsafe static void MKLFunc_free(void* memPtr)
        {
            SolraRa.Array.Module1.MKL_free(memPtr);
        }

    }

}
