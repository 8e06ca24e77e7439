/*
 * Single-precision tolerance constants inherited by FloatLUDecomposition.
 */
using System;
using MatrixInterf;
using System.Runtime.CompilerServices;

namespace Numerics.Array
{
	[Serializable]
	internal class FloatTolerances
	{
		/// <summary>
		/// 2^-23, the gap between 1 and the next larger float.
		/// </summary>
		public static float eps => (float)1.19209290E-07;
		public static float ZeroTol => 1E-07f;
	}
}
