/*
 * Element-wise vector math wrappers that pass each call to Module1's VML-style routines. Each
 * operation has a float overload, using the vs-prefixed routine, and a double overload, using the
 * vd-prefixed one. Every method takes an element count and raw pointers and writes into the
 * caller's output buffer, where output position i comes from input position i. Nothing is
 * allocated or checked here, so each pointer must address at least numElements elements of the
 * matching type. The methods share no state and can be called in any order.
 */
using System;

namespace SolraRa.Array
{
    public class VMLFunc
    {

        /// <summary>
        /// Writes inputVector1[i] + inputVector2[i] to outputVector[i] for i from 0 to numElements
        /// - 1; for example {1, 2} plus {10, 20} gives {11, 22}.
        /// </summary>
        public unsafe static void VMLFunc_add(long numElements, float* inputVector1, float* inputVector2, float* outputVector)
        {
            SolraRa.Array.Module1.vsAdd(numElements, inputVector1, inputVector2, outputVector);
        }

        public unsafe static void VMLFunc_add(long numElements, double* inputVector1, double* inputVector2, double* outputVector)
        {
            SolraRa.Array.Module1.vdAdd(numElements, inputVector1, inputVector2, outputVector);
        }

        /// <summary>
        /// Subtracts the second vector from the first, element by element: {5, 7} minus {1, 2}
        /// gives {4, 5}. Swapping the two input pointers negates the result.
        /// </summary>
        public unsafe static void VMLFunc_sub(long numElements, float* inputVector1, float* inputVector2, float* outputVector)
        {
            SolraRa.Array.Module1.vsSub(numElements, inputVector1, inputVector2, outputVector);
        }

        public unsafe static void VMLFunc_sub(long numElements, double* inputVector1, double* inputVector2, double* outputVector)
        {
            SolraRa.Array.Module1.vdSub(numElements, inputVector1, inputVector2, outputVector);
        }

        /// <summary>
        /// This is an element-wise product, not a dot product: {2, 3} times {4, 5} gives {8, 15},
        /// still numElements values.
        /// </summary>
        public unsafe static void VMLFunc_mul(long numElements, float* inputVector1, float* inputVector2, float* outputVector)
        {
            SolraRa.Array.Module1.vsMul(numElements, inputVector1, inputVector2, outputVector);
        }

        public unsafe static void VMLFunc_mul(long numElements, double* inputVector1, double* inputVector2, double* outputVector)
        {
            SolraRa.Array.Module1.vdMul(numElements, inputVector1, inputVector2, outputVector);
        }

        /// <summary>
        /// Divides the first vector by the second per element, so {1, 9} divided by {2, 3} gives
        /// {0.5, 3}. Under IEEE arithmetic a zero divisor yields an infinity or NaN in that slot.
        /// </summary>
        public unsafe static void VMLFunc_div(long numElements, float* inputVector1, float* inputVector2, float* outputVector)
        {
            SolraRa.Array.Module1.vsDiv(numElements, inputVector1, inputVector2, outputVector);
        }

        public unsafe static void VMLFunc_div(long numElements, double* inputVector1, double* inputVector2, double* outputVector)
        {
            SolraRa.Array.Module1.vdDiv(numElements, inputVector1, inputVector2, outputVector);
        }

        /// <summary>
        /// Negative inputs have no real square root and give NaN in that slot; 9 gives 3.
        /// </summary>
        public unsafe static void VMLFunc_sqrt(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsSqrt(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_sqrt(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdSqrt(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Raises every element to the single scalar exponent pow: {2, 3} with pow = 2 gives {4,
        /// 9}.
        /// </summary>
        public unsafe static void VMLFunc_powx(long numElements, float* inputVector, float pow, float* outputVector)
        {
            SolraRa.Array.Module1.vsPowx(numElements, inputVector, pow, outputVector);
        }

        public unsafe static void VMLFunc_powx(long numElements, double* inputVector, double pow, double* outputVector)
        {
            SolraRa.Array.Module1.vdPowx(numElements, inputVector, pow, outputVector);
        }

        /// <summary>
        /// Unlike powx, this takes a separate exponent for each element: {2, 3} with powVect {3, 2}
        /// gives {8, 9}.
        /// </summary>
        public unsafe static void VMLFunc_pow(long numElements, float* inputVector, float* powVect, float* outputVector)
        {
            SolraRa.Array.Module1.vsPow(numElements, inputVector, powVect, outputVector);
        }

        public unsafe static void VMLFunc_pow(long numElements, double* inputVector, double* powVect, double* outputVector)
        {
            SolraRa.Array.Module1.vdPow(numElements, inputVector, powVect, outputVector);
        }

        /// <summary>
        /// Computes sqrt(a*a + b*b) for each pair of elements, so 3 and 4 give 5.
        /// </summary>
        public unsafe static void VMLFunc_hypot(long numElements, float* inputVector1, float* inputVector2, float* outputVector)
        {
            SolraRa.Array.Module1.vsHypot(numElements, inputVector1, inputVector2, outputVector);
        }

        public unsafe static void VMLFunc_hypot(long numElements, double* inputVector1, double* inputVector2, double* outputVector)
        {
            SolraRa.Array.Module1.vdHypot(numElements, inputVector1, inputVector2, outputVector);
        }

        /// <summary>
        /// Raises e to each element, so exp(0) = 1. In float, inputs above about 88.7 overflow to
        /// infinity.
        /// </summary>
        public unsafe static void VMLFunc_exp(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsExp(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_exp(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdExp(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Natural logarithm, the inverse of exp: ln(1) = 0, zero gives negative infinity and
        /// negative inputs give NaN.
        /// </summary>
        public unsafe static void VMLFunc_ln(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsLn(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_ln(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdLn(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Base-10 logarithm: 1000 gives 3 and 0.01 gives -2.
        /// </summary>
        public unsafe static void VMLFunc_log10(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsLog10(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_log10(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdLog10(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// The trigonometric wrappers take angles in radians: cos(0) = 1 and cos(pi) = -1.
        /// </summary>
        public unsafe static void VMLFunc_cos(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsCos(numElements, inputVector, outputVector);;
        }

        public unsafe static void VMLFunc_cos(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdCos(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_sin(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsSin(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_sin(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdSin(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Values near odd multiples of pi/2 give very large results, because the cosine there is
        /// near zero.
        /// </summary>
        public unsafe static void VMLFunc_tan(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsTan(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_tan(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdTan(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Accepts only inputs in [-1, 1] and gives NaN outside that range; results lie in [0, pi],
        /// and acos(-1) = pi.
        /// </summary>
        public unsafe static void VMLFunc_acos(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsAcos(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_acos(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdAcos(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Same input range as acos; results lie in [-pi/2, pi/2], and asin(1) = pi/2.
        /// </summary>
        public unsafe static void VMLFunc_asin(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsAsin(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_asin(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdAsin(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_atan(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsAtan(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_atan(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdAtan(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// inputVector1 is the y coordinate and inputVector2 the x coordinate, so the quadrant is
        /// kept. For example y = 1 and x = -1 give 3*pi/4, whereas atan of 1 / -1 gives -pi/4.
        /// </summary>
        public unsafe static void VMLFunc_atan2(long numElements, float* inputVector1, float* inputVector2, float* outputVector)
        {
            SolraRa.Array.Module1.vsAtan2(numElements, inputVector1, inputVector2, outputVector);
        }

        public unsafe static void VMLFunc_atan2(long numElements, double* inputVector1, double* inputVector2, double* outputVector)
        {
            SolraRa.Array.Module1.vdAtan2(numElements, inputVector1, inputVector2, outputVector);
        }

        /// <summary>
        /// Hyperbolic functions of real arguments: cosh(0) = 1, sinh(0) = 0, and tanh always stays
        /// inside (-1, 1).
        /// </summary>
        public unsafe static void VMLFunc_cosh(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsCosh(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_cosh(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdCosh(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_sinh(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsSinh(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_sinh(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdSinh(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_tanh(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsTanh(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_tanh(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdTanh(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Defined only for inputs of at least 1, with acosh(1) = 0; smaller inputs give NaN.
        /// </summary>
        public unsafe static void VMLFunc_acosh(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsAcosh(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_acosh(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdAcosh(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Accepts every real input, with asinh(0) = 0.
        /// </summary>
        public unsafe static void VMLFunc_asinh(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsAsinh(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_asinh(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdAsinh(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Needs inputs strictly between -1 and 1. Inputs of ±1 give infinities, and inputs beyond
        /// that range give NaN.
        /// </summary>
        public unsafe static void VMLFunc_atanh(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsAtanh(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_atanh(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdAtanh(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Rounds toward negative infinity: -1.5 gives -2 and 1.5 gives 1.
        /// </summary>
        public unsafe static void VMLFunc_floor(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsFloor(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_floor(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdFloor(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Rounds toward positive infinity: -1.5 gives -1 and 1.5 gives 2.
        /// </summary>
        public unsafe static void VMLFunc_ceil(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsCeil(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_ceil(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdCeil(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Drops the fraction, rounding toward zero: -1.5 gives -1 and 1.5 gives 1.
        /// </summary>
        public unsafe static void VMLFunc_trunc(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsTrunc(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_trunc(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdTrunc(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Rounds to the nearest integer, with halfway cases going away from zero: 2.5 gives 3 and
        /// -2.5 gives -3.
        /// </summary>
        public unsafe static void VMLFunc_round(long numElements, float* inputVector, float* outputVector)
        {
            SolraRa.Array.Module1.vsRound(numElements, inputVector, outputVector);
        }

        public unsafe static void VMLFunc_round(long numElements, double* inputVector, double* outputVector)
        {
            SolraRa.Array.Module1.vdRound(numElements, inputVector, outputVector);
        }

        /// <summary>
        /// Splits each element across two outputs: outputVector gets the integer part and
        /// outputVector2 the fractional part, both keeping the input's sign. So -2.75 gives -2 and
        /// -0.75, and each output must hold numElements values.
        /// </summary>
        public unsafe static void VMLFunc_modf(long numElements, float* inputVector, float* outputVector, float* outputVector2)
        {
            SolraRa.Array.Module1.vsModf(numElements, inputVector, outputVector, outputVector2);
        }

        public unsafe static void VMLFunc_modf(long numElements, double* inputVector, double* outputVector, double* outputVector2)
        {
            SolraRa.Array.Module1.vdModf(numElements, inputVector, outputVector,outputVector2);
        }
    
    }
}
