using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Security;
using System.Runtime.CompilerServices;
using System.Diagnostics.Contracts;
using System.Threading;


[Serializable]
internal class MelvaraMemoryCount
{
    // Maximum delta value that may be accumulated during memory allocation and
    // deallocation.  Delta values beyond this range will be rare in practice.
    static long delta = 0; 
    static long maxDelta = 16 * 1024 * 1024;
    static int lockState = 0;

    // The C runtime's malloc and free, reached through NativeMemory (msvcrt.dll loads only on Windows).
    private static unsafe void* malloc(UIntPtr size) => NativeMemory.Alloc(size);

    private static unsafe void free(void* ptr) => NativeMemory.Free(ptr);

    /// <summary>
    /// Returns null for zero bytes without touching the pressure count.
    /// </summary>
    public static unsafe void *AllocateMemory(ulong bytes)
    {
        if (bytes <= 0) return null;
        long delta_out = 0;
        // Start interlock to update delta 
        while (Interlocked.CompareExchange(ref lockState, 1, 0) != 0)
            Thread.Sleep(0);

        delta += (long)bytes;
        // Pressure is reported only in batches above maxDelta, e.g. 20 MB of allocations gives one
        // AddMemoryPressure(20 MB) call.
        if (delta > maxDelta)
        {
            delta_out = delta;
            delta = 0;
        }
        // End interlock
	    Interlocked.Exchange(ref lockState, 0);

        if (delta_out > 0)
        {
            // Called after the lock is released so the GC call never runs while other threads
            // spin.
            GC.AddMemoryPressure(delta_out);
        }
        
        return malloc(new UIntPtr(bytes));

    }

    /// <summary>
    /// The caller must pass the same byte count used at allocation so the running delta stays
    /// balanced.
    /// </summary>
    public static unsafe void DeallocateMemory(void *ptr, ulong bytes)
    {
        if (bytes <= 0) return;
        free(ptr);
        long delta_out = 0;
        // Start interlock to update delta 
        while (Interlocked.CompareExchange(ref lockState, 1, 0) != 0)
            Thread.Sleep(0);

        delta -= (long)bytes;
        // Mirrors AllocateMemory: only a net release beyond maxDelta is reported, as a positive
        // amount.
        if (delta < (-maxDelta))
        {
            delta_out = -delta;
            delta = 0;
        }

        // End interlock
	    Interlocked.Exchange(ref lockState, 0);

        if (delta_out > 0)
        {
            GC.RemoveMemoryPressure(delta_out);

        }

    }
  }
