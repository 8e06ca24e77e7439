/*
 * Double-precision tolerance constants inherited by DoubleLUDecomposition; eps is 2^-52, the gap
 * between 1 and the next double.
 */
using System;
using MatrixInterf;
using System.Runtime.CompilerServices;

namespace Numerics.Array
{
	[Serializable]
	internal class DoubleTolerances
	{
		public static double eps => 2.220446049250313E-16;

		public static double ZeroTol => 1E-16;
	}
}
