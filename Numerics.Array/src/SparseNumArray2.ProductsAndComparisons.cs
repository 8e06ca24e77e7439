using System;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
	/// <summary>
	/// The rest of SparseNumArray2: the product with any array and the comparisons it calls.
	/// The sparse products and the comparison loop are shared with SparseDoubleArray in
	/// SparseStorage.
	/// </summary>
	public abstract partial class SparseNumArray2
	{
		/// <summary>
		/// Sparse operands give a sparse product (MultSparse); dense ones a DenseMatrix.
		/// </summary>
		public virtual INumArray<double> Multiply(INumArray<double> arr) {
			ISparseNumArray<double> sparse = arr as ISparseNumArray<double>;
			if (sparse != null)
				return MultSparse(sparse);
			CheckDim();
			if (arr.NumDim > 2)
				throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
			if (sizedim1 != arr.size0)
				throw new ArgumentException(ArrayExceptStrings.arrMultMismatch);
			return MultDense(sizedim0, rowBegin, colIndx, arr, new DenseMatrix(sizedim0, arr.size1));
		}

		internal INumArray<double> TransposedMultiplyDenseArr(DenseMatrix arr) {
			return TransposedMultiplyDenseInterface(arr);
		}

		#region Comparison helpers
		private IArray<int> CompareLTValue(double value) { return CompareValue(value, LT); }
		private IArray<int> CompareLEValue(double value) { return CompareValue(value, LE); }
		private IArray<int> CompareGTValue(double value) { return CompareValue(value, GT); }
		private IArray<int> CompareGEValue(double value) { return CompareValue(value, GE); }
		private IArray<int> CompareEqValue(double value) { return CompareValue(value, EQ); }
		private IArray<int> CompareNeValue(double value) { return CompareValue(value, NE); }
		#endregion
	}
}
