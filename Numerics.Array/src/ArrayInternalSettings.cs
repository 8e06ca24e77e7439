using System;

namespace Numerics.Array
{
    /// <summary>
    /// Settings read by the array classes and set by the front end (SolraRa.Array ArrayLoad, which
    /// finds these methods by name). Fast math chooses the native (MKL) paths over the managed
    /// ones; the output settings bound what ToString prints.
    /// </summary>
    public static class ArrayInternalSettings
    {
        private static bool fastMathEnabled = false;

        private static bool truncateMatrixOutput = true;

        /// <summary>
        /// Rows (and columns) printed when output is truncated: dense arrays print half of it
        /// from each end, sparse ones this many from each end.
        /// </summary>
        private static int maxOutputLength = 10;

        private static bool laLibMKL = true;

        /// <summary>
        /// ArrayLoad calls this at start when it finds mkl.dll.
        /// </summary>
        public static void EnableFastMath()
        {
            fastMathEnabled = true;
            DenseSingleArray.EnableFastMath(true);
        }

        public static void DisableFastMath()
        {
            fastMathEnabled = false;
            DenseSingleArray.EnableFastMath(false);
        }

        public static bool GetFastMathEnabled()
        {
            return fastMathEnabled;
        }

        public static bool GetTruncateMatrixOutput()
        {
            return truncateMatrixOutput;
        }

        public static void SetTruncateMatrixOutput(bool truncate)
        {
            truncateMatrixOutput = truncate;
        }

        public static int GetMaxOutputLength()
        {
            return maxOutputLength;
        }

        public static void SetMaxOutputLength(int length)
        {
            maxOutputLength = length;
        }

        /// <summary>
        /// The only linear-algebra library here is the MKL stand-in, so MKL is chosen.
        /// </summary>
        public static void InitializeLALib()
        {
            laLibMKL = true;
        }

        public static bool IsLALibMKL()
        {
            return laLibMKL;
        }

        public static bool IsLALibATL()
        {
            return !laLibMKL;
        }

        public static void SetLALibMKL()
        {
            laLibMKL = true;
        }

        public static void SetLALibATL()
        {
            laLibMKL = false;
        }
    }
}
