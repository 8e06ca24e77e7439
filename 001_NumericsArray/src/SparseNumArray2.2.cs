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
		// cXXdd, cXXf, cXXi compare with a double, float or int operand; the _1 forms are the
		// converting variants, which here are the same comparison.
		private void cLTdd(INumArray<double> other, IndicatorMatrix result) { CompareInto(other, result, LT); }
		private void cLTdd_1(INumArray<double> other, IndicatorMatrix result) { CompareInto(other, result, LT); }
		private void cLTf(INumArray<float> other, IndicatorMatrix result) { CompareInto(other, result, LT); }
		private void cLTf_1(INumArray<float> other, IndicatorMatrix result) { CompareInto(other, result, LT); }
		private void cLTi(INumArray<int> other, IndicatorMatrix result) { CompareInto(other, result, LT); }
		private void cLTi_1(INumArray<int> other, IndicatorMatrix result) { CompareInto(other, result, LT); }
		private void cLEdd(INumArray<double> other, IndicatorMatrix result) { CompareInto(other, result, LE); }
		private void cLEdd_1(INumArray<double> other, IndicatorMatrix result) { CompareInto(other, result, LE); }
		private void cLEf(INumArray<float> other, IndicatorMatrix result) { CompareInto(other, result, LE); }
		private void cLEf_1(INumArray<float> other, IndicatorMatrix result) { CompareInto(other, result, LE); }
		private void cLEi(INumArray<int> other, IndicatorMatrix result) { CompareInto(other, result, LE); }
		private void cLEi_1(INumArray<int> other, IndicatorMatrix result) { CompareInto(other, result, LE); }
		private void cGTdd(INumArray<double> other, IndicatorMatrix result) { CompareInto(other, result, GT); }
		private void cGTdd_1(INumArray<double> other, IndicatorMatrix result) { CompareInto(other, result, GT); }
		private void cGTf(INumArray<float> other, IndicatorMatrix result) { CompareInto(other, result, GT); }
		private void cGTf_1(INumArray<float> other, IndicatorMatrix result) { CompareInto(other, result, GT); }
		private void cGTi(INumArray<int> other, IndicatorMatrix result) { CompareInto(other, result, GT); }
		private void cGTi_1(INumArray<int> other, IndicatorMatrix result) { CompareInto(other, result, GT); }
		private void cGEdd(INumArray<double> other, IndicatorMatrix result) { CompareInto(other, result, GE); }
		private void cGEdd_1(INumArray<double> other, IndicatorMatrix result) { CompareInto(other, result, GE); }
		private void cGEf(INumArray<float> other, IndicatorMatrix result) { CompareInto(other, result, GE); }
		private void cGEf_1(INumArray<float> other, IndicatorMatrix result) { CompareInto(other, result, GE); }
		private void cGEi(INumArray<int> other, IndicatorMatrix result) { CompareInto(other, result, GE); }
		private void cGEi_1(INumArray<int> other, IndicatorMatrix result) { CompareInto(other, result, GE); }
		private void cEqdd(INumArray<double> other, IndicatorMatrix result) { CompareInto(other, result, EQ); }
		private void cEqdd_1(INumArray<double> other, IndicatorMatrix result) { CompareInto(other, result, EQ); }
		private void cEqf(INumArray<float> other, IndicatorMatrix result) { CompareInto(other, result, EQ); }
		private void cEqf_1(INumArray<float> other, IndicatorMatrix result) { CompareInto(other, result, EQ); }
		private void cEqi(INumArray<int> other, IndicatorMatrix result) { CompareInto(other, result, EQ); }
		private void cEqi_1(INumArray<int> other, IndicatorMatrix result) { CompareInto(other, result, EQ); }
		private void cNedd(INumArray<double> other, IndicatorMatrix result) { CompareInto(other, result, NE); }
		private void cNedd_1(INumArray<double> other, IndicatorMatrix result) { CompareInto(other, result, NE); }
		private void cNef(INumArray<float> other, IndicatorMatrix result) { CompareInto(other, result, NE); }
		private void cNef_1(INumArray<float> other, IndicatorMatrix result) { CompareInto(other, result, NE); }
		private void cNei(INumArray<int> other, IndicatorMatrix result) { CompareInto(other, result, NE); }
		private void cNei_1(INumArray<int> other, IndicatorMatrix result) { CompareInto(other, result, NE); }

		private IArray<int> CompareLTValue(double value) { return CompareValue(value, LT); }
		private IArray<int> CompareLEValue(double value) { return CompareValue(value, LE); }
		private IArray<int> CompareGTValue(double value) { return CompareValue(value, GT); }
		private IArray<int> CompareGEValue(double value) { return CompareValue(value, GE); }
		private IArray<int> CompareEqValue(double value) { return CompareValue(value, EQ); }
		private IArray<int> CompareNeValue(double value) { return CompareValue(value, NE); }
		#endregion
	}
}
