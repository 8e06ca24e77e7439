using System;

namespace Numerics.Array
{
    /// <summary>
    /// The rest of SparseDoubleArray: the products with dense arrays and the comparisons it
    /// calls. The sparse products and the comparison loop are shared with SparseNumArray2 in
    /// SparseStorage.
    /// </summary>
    public abstract partial class SparseDoubleArray
    {
        internal INumArray<double> MultiplyDenseArr(DenseMatrix arr)
        {
            return MultiplyDenseInterface(arr);
        }

        internal INumArray<double> TransposedMultiplyDenseArr(DenseMatrix arr)
        {
            return TransposedMultiplyDenseInterface(arr);
        }

        /// <summary>
        /// transpose(this) * arr as a dense sizedim1 x arr.size1 matrix: each stored cell (row,
        /// col, v) adds v * arr[row, j] into result[col, j].
        /// </summary>
        internal INumArray<double> TransposedMultiplyDenseInterface(INumArray<double> arr)
        {
            return MultDense(sizedim1, colBegin, rowIndx, arr, new DenseMatrix(sizedim1, arr.size1));
        }

        // Element-wise comparisons with an array of any element type, and with one value; the
        // same-type and converting forms are the same comparison.
        private void ElementLTSameType<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, LT); }
        private void ElementLTConverted<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, LT); }
        private void ElementLESameType<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, LE); }
        private void ElementLEConverted<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, LE); }
        private void ElementGTSameType<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, GT); }
        private void ElementGTConverted<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, GT); }
        private void ElementGESameType<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, GE); }
        private void ElementGEConverted<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, GE); }
        private void ElementEQSameType<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, EQ); }
        private void ElementEQConverted<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, EQ); }
        private void ElementNESameType<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, NE); }
        private void ElementNEConverted<TOther>(INumArray<TOther> other, IndicatorMatrix result) { CompareInto(other, result, NE); }

        private IArray<int> ElementLTScalar(double value) { return CompareValue(value, LT); }
        private IArray<int> ElementLEScalar(double value) { return CompareValue(value, LE); }
        private IArray<int> ElementGTScalar(double value) { return CompareValue(value, GT); }
        private IArray<int> ElementGEScalar(double value) { return CompareValue(value, GE); }
        private IArray<int> ElementEQScalar(double value) { return CompareValue(value, EQ); }
        private IArray<int> ElementNEScalar(double value) { return CompareValue(value, NE); }
    }
}
