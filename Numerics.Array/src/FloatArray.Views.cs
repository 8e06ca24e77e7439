using System;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
	internal partial class FloatArray
	{
		/// <summary>
		/// An array without memory, for the views that share the memory of another.
		/// </summary>
		internal FloatArray()
		{
		}

		/// <summary>
		/// A 2D array; with zero false its memory is left as allocated, so every element must be
		/// written before it is read.
		/// </summary>
		internal FloatArray(int size0, int size1, [MarshalAs(UnmanagedType.U1)] bool zero)
		{
			if (zero)
			{
				this.Init2D(size0, size1);
			}
			else
			{
				this.Init2DNoZero(size0, size1);
			}
		}

		/// <summary>
		/// Copies every element into destArray, a new packed array of the same size, whatever the
		/// number of dimensions.
		/// </summary>
		protected unsafe void CopyDeep(FloatArray destArray)
		{
			base.CopyDeep(this.memPtr, destArray, destArray.memPtr);
		}

		internal unsafe void Flatten(FloatArray vector)
		{
			base.Flatten(this.memPtr, vector, vector.memPtr);
		}
	}
}
