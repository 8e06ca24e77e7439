using System;

namespace Numerics.Array
{
	/// <summary>
	/// The rest of SparseNumArray: the product with any array and the comparisons it calls.
	/// The sparse products and the comparison loop are shared with the other sparse numeric
	/// classes in SparseStorage&lt;T, TList&gt;.
	/// </summary>
	public abstract partial class SparseNumArray
	{
		/// <summary>
		/// Sparse operands give a sparse product (MultSparse); dense ones a DenseSingleArray.
		/// </summary>
		public virtual INumArray<float> Multiply(INumArray<float> arr) {
			ISparseNumArray<float> sparse = arr as ISparseNumArray<float>;
			if (sparse != null)
				return MultSparse(sparse);
			CheckDim();
			if (arr.NumDim > 2)
				throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
			if (sizedim1 != arr.size0)
				throw new ArgumentException(ArrayExceptStrings.arrMultMismatch);
			return MultDense(sizedim0, rowBegin, colIndx, arr, new DenseSingleArray(sizedim0, arr.size1));
		}

		internal INumArray<float> TransposedMultiplyDenseArr(DenseSingleArray arr) {
			return TransposedMultiplyDenseInterface(arr);
		}

		#region Comparison helpers
		// The same-type forms (ElementXX) and the converting forms (ElementXXD) are the same
		// comparison, taken in double.
		private void ElementLT<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, LT); }
		private void ElementLTD<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, LT); }
		private void ElementLE<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, LE); }
		private void ElementLED<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, LE); }
		private void ElementGT<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, GT); }
		private void ElementGTD<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, GT); }
		private void ElementGE<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, GE); }
		private void ElementGED<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, GE); }
		private void ElementEQ<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, EQ); }
		private void ElementEQD<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, EQ); }
		private void ElementNE<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, NE); }
		private void ElementNED<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, NE); }

		private IArray<int> ElementLTD(float value) { return CompareValue(value, LT); }
		private IArray<int> ElementLED(float value) { return CompareValue(value, LE); }
		private IArray<int> ElementGTD(float value) { return CompareValue(value, GT); }
		private IArray<int> ElementGED(float value) { return CompareValue(value, GE); }
		private IArray<int> ElementEQD(float value) { return CompareValue(value, EQ); }
		private IArray<int> ElementNED(float value) { return CompareValue(value, NE); }
		#endregion
	}
}
