// Stands in for Intel MKL's MKL_malloc / MKL_free: aligned native allocation through NativeMemory.
using System.Runtime.InteropServices;

namespace SolraRa.Array
{
    public static unsafe partial class Module1
    {
        public static void* MKL_malloc(ulong size, int alignment)
        {
            return size == 0 ? null : NativeMemory.AlignedAlloc((nuint)size, (nuint)alignment);
        }

        public static void MKL_free(void* ptr)
        {
            NativeMemory.AlignedFree(ptr);
        }
    }
}
