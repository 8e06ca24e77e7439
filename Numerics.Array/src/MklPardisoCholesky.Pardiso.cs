using System;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
    /// <summary>
    /// The PARDISO half of the sparse Cholesky solver: A's upper triangle (with every diagonal
    /// entry, as PARDISO wants for a symmetric matrix) in CSR with 64-bit indices, factored as a
    /// real symmetric positive definite matrix (mtype 2).
    /// </summary>
    unsafe partial class MklPardisoCholesky
    {
        private const long mtype = 2;
        private long[] iparm;

        public void Initialize(ISparseNumArray<double> A)
        {
            csrA = PardisoCalls.Reset(A, umppt, mtype, n, ref iparm, numberOfMKLThreads, ref a, ref ia, ref ja);
            n = csrA.size0;
            long nnz = CountUpperTriangle(csrA) + n;
            a = (double*)NativeMemory.Alloc((nuint)nnz, sizeof(double));
            ia = (long*)NativeMemory.Alloc((nuint)(n + 1), sizeof(long));
            ja = (long*)NativeMemory.Alloc((nuint)nnz, sizeof(long));
            long pos = 0;
            for (int i = 0; i < n; i++)
            {
                ia[i] = pos;
                long diag = pos++;
                a[diag] = 0.0;
                ja[diag] = i;
                for (int k = csrA.rowBegin[i]; k < csrA.rowBegin[i + 1]; k++)
                {
                    int j = csrA.colIndx[k];
                    if (j == i)
                        a[diag] = csrA.val[k];
                    else if (j > i)
                    {
                        a[pos] = csrA.val[k];
                        ja[pos++] = j;
                    }
                }
            }
            ia[n] = pos;
        }

        public void SymFactor()
        {
            PardisoCalls.Factor(umppt, mtype, n, a, ia, ja, iparm);
        }

        public IArray<double> Solve(IArray<double> B)
        {
            return PardisoCalls.Solve(umppt, mtype, n, a, ia, ja, iparm, B);
        }
    }
}
