/*
 * Copies a sparse matrix's CSR arrays into native buffers with 64-bit indices, then passes them,
 * with umppt and iparm, to the PARDISO calls that factor and solve. Initialize must run before
 * SymFactor and Solve, because it fills the a, ia and ja buffers those two pass on.
 */
using System;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    /// <summary>
    /// The PARDISO half of the sparse LU solver: A in CSR with 64-bit indices, factored as a real
    /// unsymmetric matrix (mtype 11).
    /// </summary>
    internal partial class PardisoSolver
    {
        private const long mtype = 11;
        private long[] iparm;

        public unsafe void Initialize(ISparseNumArray<double> A)
        {
            csrA = PardisoCalls.Reset(A, umppt, mtype, n, ref iparm, numberOfMKLThreads, ref a, ref ia, ref ja);
            n = csrA.size0;
            // The last row pointer gives the count of stored entries. For example, rows holding 2,
            // 0 and 1 entries have rowBegin {0,2,2,3}, so nnz is 3.
            long nnz = csrA.rowBegin[n];
            a = (double*)NativeMemory.Alloc((nuint)nnz, sizeof(double));
            ia = (long*)NativeMemory.Alloc((nuint)(n + 1), sizeof(long));
            ja = (long*)NativeMemory.Alloc((nuint)nnz, sizeof(long));
            // All n+1 row pointers are copied, including the closing one, and each is widened to
            // long.
            for (int i = 0; i <= n; i++)
                ia[i] = csrA.rowBegin[i];
            for (int k = 0; k < nnz; k++)
            {
                a[k] = csrA.val[k];
                ja[k] = csrA.colIndx[k];
            }
        }

        public unsafe void SymFactor()
        {
            PardisoCalls.Factor(umppt, mtype, n, a, ia, ja, iparm);
        }

        public unsafe IArray<double> Solve(IArray<double> B)
        {
            return PardisoCalls.Solve(umppt, mtype, n, a, ia, ja, iparm, B);
        }
    }
}
