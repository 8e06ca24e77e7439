using System;

namespace Numerics.Array
{
    /// <summary>
    /// ISparseCholesky implementation holding a native Pardiso solver object
    /// </summary>
    [Serializable]
    unsafe partial class MklPardisoCholesky : ISparseCholesky<double>, IDisposable
    {
        private long numberOfMKLThreads;
        private long n;
        private double* a;
        private long* ia;
        private long* ja;
        private SparseNumArray2 csrA;
        private UMPardisoPT* umppt;

        public MklPardisoCholesky()
        {
            numberOfMKLThreads = 1;
            n = 0;
            a = null;
            ia = null;
            ja = null;
            // The native object is built in place in raw memory from NativeMethods.@new, so the
            // buffer must be released by hand if construction throws.
            UMPardisoPT* buffer = (UMPardisoPT*)NativeMethods.@new((ulong)sizeof(UMPardisoPT)); // sizeof() is unsafe operator
            bool constructed = false;
            try
            {
                // When allocation returns null, umppt stays null and no construction is attempted;
                // later code must allow for a null solver object.
                if (buffer != null)
                    umppt = NativeMethods.UMPardisoPT_Construct(buffer);
                else
                    umppt = null;
                // Set only after construction returns, so the finally block frees the buffer only
                // on a throw.
                constructed = true;
            }
            finally
            {
                // release the raw memory if the construction failed
                if (!constructed)
                    NativeMethods.delete(buffer);
            }
        }

        /// <summary>
        /// Set the number of MKL threads to be used.
        /// </summary>
        public virtual int NumberOfMKLThreads
        {
            set {numberOfMKLThreads=value;}
        }

        /// <summary>
        /// Calculate the numer of NZ upper triangle elements in a sparse matrix (excluding the diagonal).
        /// </summary>
        /// <param name="A"> input matrix </param>
        /// <returns>number of the upper triangle (above the diagonal) non-zero elements</returns>
        public long CountUpperTriangle(SparseNumArray2 A)
        {
            // Counts entries strictly above the diagonal from the CSR row ranges; for rows
            // {(0,0),(0,2)},{(1,1)} the result is 1.
            int height = A.size0;
            long number_of_Upper_elements = 0;
            for (int i = 0; i < height; i++)
                for (int k = A.rowBegin[i]; k < A.rowBegin[i + 1]; k++)
                    if (A.colIndx[k] > i) number_of_Upper_elements++;
            return number_of_Upper_elements;
        }

        /// <summary>
        /// Releases the native buffers and the native solver object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Native memory is released only on an explicit Dispose; there is no finalizer, so an
            // undisposed instance keeps its buffers.
            if (disposing)
            {
                // Free unmanaged objects.
                if (a != null)
                    NativeMethods.free(a);
                if (ia != null)
                    NativeMethods.free(ia);
                if (ja != null)
                    NativeMethods.free(ja);
                // PARDISO's memory for the factors goes first (release phase), then the handle.
                PardisoCalls.Release(umppt, mtype, n, iparm);
                // Unlike a, ia and ja, the solver object is deleted without a null check and uses
                // delete rather than free, matching its @new allocation.
                NativeMethods.delete(umppt);
                a = null;
                ia = null;
                ja = null;
                umppt = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Marks the object as finished for the collector once the native memory has been
            // released.
            GC.SuppressFinalize(this);
        }
    }
}
