/*
 * Argument bundles for element-wise native array operations. Each class groups raw pointers to
 * source and destination buffers with whatever else the operation needs: a per-element delegate, a
 * scalar operand, a random source, or a pointer to a single result. The classes hold no logic.
 * Whoever fills them must keep the pointed-to memory allocated and fixed for as long as the
 * pointers are used.
 */
using MatrixInterf;
using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace Numerics.Array
{
	/// <summary>
	/// Pairs an int source buffer with a double source buffer, with results written into a double
	/// destination.
	/// </summary>
	internal class MixedOperandPointers
	{
		public unsafe int* src1MemPtr;

		public unsafe double* src2MemPtr;

		public unsafe double* destMemPtr;
	}

	internal class DoubleUnaryOpArgs
	{
		public unsafe double* srcMemPtr;

		public unsafe double* destMemPtr;

		public Func1<double, double> f;
	}

	internal class DoubleScalarOpArgs
	{
		public unsafe double* srcMemPtr;

		public unsafe double* destMemPtr;

		public Func2<double, double, double> f;

		/// <summary>
		/// Scalar operand given to f together with each source element.
		/// </summary>
		public double arg;
	}

	internal class DoubleBinaryOpArgs
	{
		public unsafe double* srcMemPtr1;

		public unsafe double* srcMemPtr2;

		public unsafe double* destMemPtr;

		public Func2<double, double, double> f;
	}

	internal class DoubleToIntOpArgs
	{
		public unsafe double* srcMemPtr;

		public unsafe int* destMemPtr;

		public Func1<double, int> f;
	}

	internal class FloatToDoubleUnaryOpArgs
	{
		public unsafe float* srcMemPtr;

		public unsafe float* destMemPtr;

		/// <summary>
		/// The delegate takes and returns double, although both buffers hold float values.
		/// </summary>
		public Func1<double, double> f;
	}

	internal class FloatScalarOpArgs
	{
		public unsafe float* srcMemPtr;

		public unsafe float* destMemPtr;

		public Func2<float, float, float> f;

		public float arg;
	}

	internal class FloatBinaryOpArgs
	{
		public unsafe float* srcMemPtr1;

		public unsafe float* srcMemPtr2;

		public unsafe float* destMemPtr;

		public Func2<float, float, float> f;
	}

	internal class FloatToIntOpArgs
	{
		public unsafe float* srcMemPtr;

		public unsafe int* destMemPtr;

		public Func1<float, int> f;
	}

	internal class FloatUnaryOpArgs
	{
		public unsafe float* srcMemPtr;

		public unsafe float* destMemPtr;

		public Func1<float, float> f;
	}

	internal class ComplexRandomFillArgs
	{
		public unsafe Complex* memPtr;

		public Random random;

		/// <summary>
		/// Upper bound handed along with the random source for the fill.
		/// </summary>
		public int maxInt;
	}

	internal class ComplexReductionArgs
	{
		public unsafe Complex* memPtr;

		/// <summary>
		/// Destination for the single reduced Complex value.
		/// </summary>
		public unsafe Complex* result;
	}

	internal class ComplexBinaryOpArgs
	{
		public unsafe Complex* src1MemPtr;

		public unsafe Complex* src2MemPtr;

		public unsafe Complex* destMemPtr;
	}
}
