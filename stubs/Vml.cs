// Stands in for Intel MKL's Vector Mathematics (VML) vs*/vd* functions: each computes its result
// element by element with Math / MathF.
using System;
using System.Numerics;

namespace SolraRa.Array
{
    public static unsafe partial class Module1
    {
        /// <summary>
        /// Unlike MKL's VML, which records domain, singularity and overflow errors in its error
        /// status and obeys the accuracy mode set with vmlSetMode, these stubs set no status and
        /// ignore any mode: each element is just whatever Math or MathF returns, such as NaN for
        /// the log of a negative number.
        /// </summary>
        private static void Map<T>(long n, T* a, T* r, Func<T, T> f) where T : unmanaged
        {
            for (long i = 0; i < n; i++) r[i] = f(a[i]);
        }

        private static void Map<T>(long n, T* a, T* b, T* r, Func<T, T, T> f) where T : unmanaged
        {
            for (long i = 0; i < n; i++) r[i] = f(a[i], b[i]);
        }

        private static void Modf<T>(long n, T* a, T* whole, T* frac) where T : unmanaged, IFloatingPoint<T>
        {
            for (long i = 0; i < n; i++) { T x = a[i]; whole[i] = T.Truncate(x); frac[i] = x - T.Truncate(x); }
        }

        public static void vsAdd(long n, float* a, float* b, float* r) => Map(n, a, b, r, (x, y) => x + y);
        public static void vdAdd(long n, double* a, double* b, double* r) => Map(n, a, b, r, (x, y) => x + y);
        public static void vsSub(long n, float* a, float* b, float* r) => Map(n, a, b, r, (x, y) => x - y);
        public static void vdSub(long n, double* a, double* b, double* r) => Map(n, a, b, r, (x, y) => x - y);
        public static void vsMul(long n, float* a, float* b, float* r) => Map(n, a, b, r, (x, y) => x * y);
        public static void vdMul(long n, double* a, double* b, double* r) => Map(n, a, b, r, (x, y) => x * y);
        public static void vsDiv(long n, float* a, float* b, float* r) => Map(n, a, b, r, (x, y) => x / y);
        public static void vdDiv(long n, double* a, double* b, double* r) => Map(n, a, b, r, (x, y) => x / y);
        public static void vsPow(long n, float* a, float* b, float* r) => Map(n, a, b, r, MathF.Pow);
        public static void vdPow(long n, double* a, double* b, double* r) => Map(n, a, b, r, Math.Pow);
        public static void vsPowx(long n, float* a, float b, float* r) => Map(n, a, r, x => MathF.Pow(x, b));
        public static void vdPowx(long n, double* a, double b, double* r) => Map(n, a, r, x => Math.Pow(x, b));
        public static void vsHypot(long n, float* a, float* b, float* r) => Map(n, a, b, r, (x, y) => float.Hypot(x, y));
        public static void vdHypot(long n, double* a, double* b, double* r) => Map(n, a, b, r, (x, y) => double.Hypot(x, y));
        public static void vsAtan2(long n, float* a, float* b, float* r) => Map(n, a, b, r, MathF.Atan2);
        public static void vdAtan2(long n, double* a, double* b, double* r) => Map(n, a, b, r, Math.Atan2);
        public static void vsSqrt(long n, float* a, float* r) => Map(n, a, r, MathF.Sqrt);
        public static void vdSqrt(long n, double* a, double* r) => Map(n, a, r, Math.Sqrt);
        public static void vsExp(long n, float* a, float* r) => Map(n, a, r, MathF.Exp);
        public static void vdExp(long n, double* a, double* r) => Map(n, a, r, Math.Exp);
        public static void vsLn(long n, float* a, float* r) => Map(n, a, r, MathF.Log);
        public static void vdLn(long n, double* a, double* r) => Map(n, a, r, Math.Log);
        public static void vsLog10(long n, float* a, float* r) => Map(n, a, r, MathF.Log10);
        public static void vdLog10(long n, double* a, double* r) => Map(n, a, r, Math.Log10);
        public static void vsCos(long n, float* a, float* r) => Map(n, a, r, MathF.Cos);
        public static void vdCos(long n, double* a, double* r) => Map(n, a, r, Math.Cos);
        public static void vsSin(long n, float* a, float* r) => Map(n, a, r, MathF.Sin);
        public static void vdSin(long n, double* a, double* r) => Map(n, a, r, Math.Sin);
        public static void vsTan(long n, float* a, float* r) => Map(n, a, r, MathF.Tan);
        public static void vdTan(long n, double* a, double* r) => Map(n, a, r, Math.Tan);
        public static void vsAcos(long n, float* a, float* r) => Map(n, a, r, MathF.Acos);
        public static void vdAcos(long n, double* a, double* r) => Map(n, a, r, Math.Acos);
        public static void vsAsin(long n, float* a, float* r) => Map(n, a, r, MathF.Asin);
        public static void vdAsin(long n, double* a, double* r) => Map(n, a, r, Math.Asin);
        public static void vsAtan(long n, float* a, float* r) => Map(n, a, r, MathF.Atan);
        public static void vdAtan(long n, double* a, double* r) => Map(n, a, r, Math.Atan);
        public static void vsCosh(long n, float* a, float* r) => Map(n, a, r, MathF.Cosh);
        public static void vdCosh(long n, double* a, double* r) => Map(n, a, r, Math.Cosh);
        public static void vsSinh(long n, float* a, float* r) => Map(n, a, r, MathF.Sinh);
        public static void vdSinh(long n, double* a, double* r) => Map(n, a, r, Math.Sinh);
        public static void vsTanh(long n, float* a, float* r) => Map(n, a, r, MathF.Tanh);
        public static void vdTanh(long n, double* a, double* r) => Map(n, a, r, Math.Tanh);
        public static void vsAcosh(long n, float* a, float* r) => Map(n, a, r, MathF.Acosh);
        public static void vdAcosh(long n, double* a, double* r) => Map(n, a, r, Math.Acosh);
        public static void vsAsinh(long n, float* a, float* r) => Map(n, a, r, MathF.Asinh);
        public static void vdAsinh(long n, double* a, double* r) => Map(n, a, r, Math.Asinh);
        public static void vsAtanh(long n, float* a, float* r) => Map(n, a, r, MathF.Atanh);
        public static void vdAtanh(long n, double* a, double* r) => Map(n, a, r, Math.Atanh);
        public static void vsFloor(long n, float* a, float* r) => Map(n, a, r, MathF.Floor);
        public static void vdFloor(long n, double* a, double* r) => Map(n, a, r, Math.Floor);
        public static void vsCeil(long n, float* a, float* r) => Map(n, a, r, MathF.Ceiling);
        public static void vdCeil(long n, double* a, double* r) => Map(n, a, r, Math.Ceiling);
        public static void vsTrunc(long n, float* a, float* r) => Map(n, a, r, MathF.Truncate);
        public static void vdTrunc(long n, double* a, double* r) => Map(n, a, r, Math.Truncate);
        public static void vsRound(long n, float* a, float* r) => Map(n, a, r, x => MathF.Round(x, MidpointRounding.AwayFromZero));
        public static void vdRound(long n, double* a, double* r) => Map(n, a, r, x => Math.Round(x, MidpointRounding.AwayFromZero));
        public static void vsModf(long n, float* a, float* whole, float* frac) => Modf(n, a, whole, frac);
        public static void vdModf(long n, double* a, double* whole, double* frac) => Modf(n, a, whole, frac);
    }
}
