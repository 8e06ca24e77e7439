using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Numerics.Array;

namespace Numerics.Array
{
    /// <summary>
    /// PARDISO's handle, pt[64]: 64 pointers of the solver's internal state, which must be zero
    /// before the first call.
    /// </summary>
    internal unsafe struct UMPardisoPT
    {
        internal fixed long pt[64];
    }

    /// <summary>
    /// The C runtime's operator new / delete and free (through NativeMemory), and the in-place
    /// construction of the PARDISO handle, which the sparse solvers call.
    /// </summary>
    internal static unsafe class NativeMethods
    {
        internal static void* @new(ulong bytes) => NativeMemory.Alloc((nuint)bytes);

        internal static void delete(void* memory) => NativeMemory.Free(memory);

        internal static void free(void* memory) => NativeMemory.Free(memory);

        internal static UMPardisoPT* UMPardisoPT_Construct(UMPardisoPT* memory)
        {
            *memory = default(UMPardisoPT);
            return memory;
        }
    }

    /// <summary>
    /// The PARDISO calls that the sparse Cholesky (mtype 2) and LU (mtype 11) solvers share: the
    /// matrix is in CSR with zero-based 64-bit indices.
    /// </summary>
    internal static unsafe class PardisoCalls
    {
        /// <summary>
        /// The start of Initialize: returns A in CSR, releases the factors of the previous matrix,
        /// frees its CSR copy (a, ia, ja) and sets own parameters (iparm[0] = 1): nested dissection
        /// ordering, the number of threads, zero-based ia and ja.
        /// </summary>
        internal static SparseNumArray2 Reset(ISparseNumArray<double> A, UMPardisoPT* pt, long mtype, long n, ref long[] iparm, long numberOfMKLThreads, ref double* a, ref long* ia, ref long* ja)
        {
            SparseNumArray2 csrA = A as SparseNumArray2 ?? new CsrDoubleGaussElimination(A);
            Release(pt, mtype, n, iparm);
            NativeMethods.free(a);
            NativeMethods.free(ia);
            NativeMethods.free(ja);
            a = null;
            ia = null;
            ja = null;
            iparm = new long[64];
            iparm[0] = 1;
            iparm[1] = 2;
            iparm[2] = numberOfMKLThreads;
            iparm[34] = 1;
            return csrA;
        }

        internal static long Phase(UMPardisoPT* pt, long mtype, long phase, long n, double* a, long* ia, long* ja, long[] iparm, long nrhs, double* b, double* x)
        {
            long maxfct = 1, mnum = 1, msglvl = 0, error = 0;
            fixed (long* pIparm = iparm)
            {
                SolraRa.Array.Module1.pardiso((void**)pt, &maxfct, &mnum, &mtype, &phase, &n, a, ia, ja, null, &nrhs, pIparm, &msglvl, b, x, &error);
            }
            return error;
        }

        /// <summary>
        /// Analysis and numeric factorization (phases 11 and 22).
        /// </summary>
        internal static void Factor(UMPardisoPT* pt, long mtype, long n, double* a, long* ia, long* ja, long[] iparm)
        {
            long error = Phase(pt, mtype, 11, n, a, ia, ja, iparm, 1, null, null);
            if (error == 0)
                error = Phase(pt, mtype, 22, n, a, ia, ja, iparm, 1, null, null);
            if (error == -4 && mtype == 2)
                throw new ArrayNotPositiveDefiniteException(ArrayExceptStrings.isPosDef);
            if (error == -4)
                throw new ArrayComputationFailedException(ArrayExceptStrings.arraySingular);
            if (error != 0)
                throw new ArrayComputationFailedException("PARDISO error " + error + ".");
        }

        /// <summary>
        /// Solves A*X = B (phase 33) for every column of B, or for B as one vector of n values (a
        /// row vector too); X has B's shape.
        /// </summary>
        internal static IArray<double> Solve(UMPardisoPT* pt, long mtype, long n, double* a, long* ia, long* ja, long[] iparm, IArray<double> B)
        {
            if (B.size0 != n && B.Count != n)
                throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
            int rows = (int)n, nrhs = B.Count / rows;
            // PARDISO takes the right-hand sides one after the other (column-major)
            double[] b = new double[rows * nrhs];
            double[] x = new double[rows * nrhs];
            for (int i = 0; i < rows; i++)
                for (int k = 0; k < nrhs; k++)
                    b[k * rows + i] = B[i * nrhs + k];
            long error;
            fixed (double* pb = b, px = x)
            {
                error = Phase(pt, mtype, 33, n, a, ia, ja, iparm, nrhs, pb, px);
            }
            if (error != 0)
                throw new ArrayComputationFailedException("PARDISO error " + error + ".");
            DenseMatrix X = new DenseMatrix(B.Size);
            for (int i = 0; i < rows; i++)
                for (int k = 0; k < nrhs; k++)
                    X[i * nrhs + k] = x[k * rows + i];
            return X;
        }

        /// <summary>
        /// Releases PARDISO's memory for the factors (phase -1); the handle itself stays.
        /// </summary>
        internal static void Release(UMPardisoPT* pt, long mtype, long n, long[] iparm)
        {
            if (pt != null && iparm != null)
                Phase(pt, mtype, -1, n, null, null, null, iparm, 0, null, null);
        }
    }
}
