/*
 * Holds the native state of a sparse LU solver: a thread count, the order n, raw pointers to the
 * matrix values and its two index arrays, and a natively allocated UMPardisoPT object. The
 * constructor allocates raw memory and constructs that object in place, leaving umppt null if
 * allocation returns null and deleting the memory if construction throws. Dispose(true) frees the
 * three arrays, releases the solver, then deletes the native object; Dispose(false) frees nothing.
 */
using System;

namespace Numerics.Array
{
    [Serializable]
    internal partial class PardisoSolver : ISparseLU<double>, IDisposable
    {
        long numberOfMKLThreads;
        long n;
        unsafe double* a;
        unsafe long* ia;
        unsafe long* ja;
        SparseNumArray2 csrA;
        unsafe UMPardisoPT* umppt;

        public unsafe PardisoSolver()
        {
            numberOfMKLThreads = 1;
            n = 0;
            a = null;
            ia = null;
            ja = null;

            var memory = (UMPardisoPT*)NativeMethods.@new((ulong)sizeof(UMPardisoPT));
            try
            {
                umppt = memory != null ? NativeMethods.UMPardisoPT_Construct(memory) : null;
            }
            catch
            {
                NativeMethods.delete(memory);
                throw;
            }
        }

        #region IDisposable support
        public virtual int NumberOfMKLThreads { set { this.numberOfMKLThreads = value; } }

        unsafe void FreeMem()
        {
            // free Memory allocated by the solver
            if (a != null) { NativeMethods.free(a); a = null; }
            if (ia != null) { NativeMethods.free(ia); ia = null; }
            if (ja != null) { NativeMethods.free(ja); ja = null; }

            // Release runs before delete, while umppt still points at the constructed object, and
            // it receives mtype, n and iparm.
            PardisoCalls.Release(umppt, mtype, n, iparm);
            NativeMethods.delete(umppt);
            umppt = null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeMem();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
