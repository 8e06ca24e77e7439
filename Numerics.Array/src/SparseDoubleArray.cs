/*
 * Implements the double-valued operations of a sparse matrix stored column by column: val holds
 * the stored values, rowIndx their row numbers, and column c owns positions colBegin[c] up to
 * colBegin[c+1]. Operations that would change every cell, such as adding or subtracting a nonzero
 * scalar, convert to DenseMatrix, while scaling, division and negation build a SparseMatrix4 and
 * edit only stored values. Reductions and index searches treat unstored cells as zeros. Products
 * dispatch on whether the other operand is sparse, a DenseMatrix or another dense array, and
 * element-wise comparisons check shapes and then pick a routine by the operand's element type.
 */
using System;
using System.Collections;

namespace Numerics.Array
{
    /// <summary>
    /// Sparse array of doubles stored in compressed column form.
    /// </summary>
    [Serializable]
    public abstract partial class SparseDoubleArray : SparseArrayBase4, INumArray<double>, ISparseNumArray<double>, IMelvaraInternals<double>, IMelvaraInternalsSparse<double>, IElementCompare<double>
    {
        public SparseDoubleArray(IList index0List, IList index1List, IList valList, bool listIsSorted)
            : base(index0List, index1List, valList, listIsSorted)
        {
        }

        public SparseDoubleArray(int nRows, int nCols, IList index0List, IList index1List, IList valList, bool listIsSorted)
            : base(nRows, nCols, index0List, index1List, valList, listIsSorted)
        {
        }

        public SparseDoubleArray(IList index0List, IList valList, bool listIsSorted)
            : base(index0List, valList, listIsSorted)
        {
        }

        public SparseDoubleArray(int size, IList index0List, IList valList, bool listIsSorted)
            : base(size, index0List, valList, listIsSorted)
        {
        }

        public SparseDoubleArray(IArray<double> da)
            : base(da)
        {
        }

        public SparseDoubleArray(ISparseArray<double> sa)
            : base(sa)
        {
        }

        public SparseDoubleArray(int nRows, int nCols, int capacity)
            : base(nRows, nCols, capacity)
        {
        }

        public SparseDoubleArray(int size, int capacity)
            : base(size, capacity)
        {
        }

        protected override IArray<double> NewDenseArray(int size0, int size1)
        {
            // Supplies DenseMatrix as the dense array type for double data of the requested size.
            return new DenseMatrix(size0, size1);
        }

        internal INumArray<double> op_Addition(double val)
        {
            // Adding zero returns this same instance rather than a new matrix; any other value
            // makes every cell nonzero, so the work is done on a DenseMatrix built from this one.
            if (val == 0d)
            {
                return this;
            }
            return new DenseMatrix(this).op_Addition(val);
        }

        internal INumArray<double> op_Subtraction(double val)
        {
            // Same rule as addition: zero returns this instance, and anything else goes through a
            // DenseMatrix.
            if (val == 0d)
            {
                return this;
            }
            return new DenseMatrix(this).op_Subtraction(val);
        }

        internal SparseDoubleArray op_Multiply(double val)
        {
            // A zero factor yields an empty sparse matrix of the same shape instead of a matrix
            // full of stored zeros.
            if (val == 0d)
            {
                return new SparseMatrix4(size0, size1);
            }
            // Scaling is applied to the new SparseMatrix4 and touches only its stored values.
            var result = new SparseMatrix4(this);
            result.MultVal(val);
            return result;
        }

        internal SparseDoubleArray op_Division(double val)
        {
            // There is no zero test here: only stored values are divided, so dividing by zero
            // turns them into infinities or NaN while unstored cells stay absent.
            var result = new SparseMatrix4(this);
            result.DivVal(val);
            return result;
        }

        /// <summary>
        /// Scales the first CountCells entries of val in place; unstored cells are not visited.
        /// </summary>
        private void MultVal(double v)
        {
            int count = CountCells;
            for (int k = 0; k < count; k++)
            {
                val[k] = val[k] * v;
            }
        }

        /// <summary>
        /// Divides each stored value in place; unstored cells are not visited.
        /// </summary>
        private void DivVal(double v)
        {
            int count = CountCells;
            for (int k = 0; k < count; k++)
            {
                val[k] = val[k] / v;
            }
        }

        /// <summary>
        /// Unlike the other scalar helpers, this visits every cell through Get and Set, sizedim0
        /// times sizedim1 calls, because v divided by an unstored zero is not a zero and has to be
        /// written.
        /// </summary>
        private void RDivVal(double v)
        {
            for (int col = 0; col < sizedim1; col++)
            {
                for (int row = 0; row < sizedim0; row++)
                {
                    Set(row, col, v / Get(row, col));
                }
            }
        }

        /// <summary>
        /// Flips the sign of each stored value in place; unstored cells are not visited.
        /// </summary>
        private void NegateVals()
        {
            int count = CountCells;
            for (int k = 0; k < count; k++)
            {
                val[k] = -val[k];
            }
        }

        /// <summary>
        /// Both operands must be vectors: this one has a dimension of size 1, the other is
        /// two-dimensional with a dimension of size 1, and their lengths are equal. The four
        /// branches cover each pairing of row and column orientation. Only stored entries of this
        /// vector contribute, so a vector with no stored values gives 0.
        /// </summary>
        public virtual double Dot(INumArray<double> vect)
        {
            CheckZeroSize();
            var shape = (IArrayBase)vect;
            var values = (IArray<double>)vect;
            bool thisIsVector = sizedim0 == 1 || sizedim1 == 1;
            if (!thisIsVector || shape.NumDim != 2 || (shape.size0 != 1 && shape.size1 != 1))
            {
                throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
            }
            if (Length != shape.Length)
            {
                throw new ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
            }

            int count = CountCells;
            double sum = 0d;
            // Column times column: stored value k sits in row rowIndx[k], which indexes the other
            // vector's single column.
            if (sizedim1 == 1 && shape.size1 == 1)
            {
                for (int k = 0; k < count; k++)
                {
                    sum += val[k] * values[rowIndx[k], 0];
                }
            }
            else if (sizedim0 == 1 && shape.size0 == 1)
            {
                // A row vector has at most one stored value per column, present only when that
                // column's range is nonempty; e.g. entries in columns 0 and 2 of a 1x3 vector give
                // colBegin [0,1,1,2], so column 1 is skipped.
                for (int col = 0; col < sizedim1; col++)
                {
                    if (colBegin[col] < colBegin[col + 1])
                    {
                        sum += val[colBegin[col]] * values[0, col];
                    }
                }
            }
            else if (sizedim1 == 1 && shape.size0 == 1)
            {
                // Column vector against row vector: the stored row number indexes the other
                // vector's columns.
                for (int k = 0; k < count; k++)
                {
                    sum += val[k] * values[0, rowIndx[k]];
                }
            }
            else if (sizedim0 == 1 && shape.size1 == 1)
            {
                // Row vector against column vector: the column number indexes the other vector's
                // rows.
                for (int col = 0; col < sizedim1; col++)
                {
                    if (colBegin[col] < colBegin[col + 1])
                    {
                        sum += val[colBegin[col]] * values[col, 0];
                    }
                }
            }
            return sum;
        }

        /// <summary>
        /// Same behaviour as op_Addition: zero returns this instance, and other values produce a
        /// DenseMatrix.
        /// </summary>
        public virtual INumArray<double> Add(double val)
        {
            if (val == 0d)
            {
                return this;
            }
            return new DenseMatrix(this).op_Addition(val);
        }

        public virtual INumArray<double> Subtract(double val)
        {
            if (val == 0d)
            {
                return this;
            }
            return new DenseMatrix(this).op_Subtraction(val);
        }

        /// <summary>
        /// Multiplies this matrix by a dense operand without checking sizes itself; Multiply checks
        /// before calling it. Each stored entry at (row, col) adds its value times the operand's
        /// row col into the result's row, so it costs shape.size1 updates. E.g. val [2,3], rowIndx
        /// [0,1], colBegin [0,1,2] times the column [1,4] gives the result [2,12].
        /// </summary>
        internal INumArray<double> MultiplyDenseInterface(INumArray<double> arr)
        {
            var shape = (IArrayBase)arr;
            var values = (IArray<double>)arr;
            var result = new DenseMatrix(sizedim0, shape.size1);
            // A single-column operand reads its value once per column rather than once per stored
            // entry.
            if (shape.size1 == 1)
            {
                for (int col = 0; col < sizedim1; col++)
                {
                    double factor = values[col, 0];
                    for (int k = colBegin[col]; k < colBegin[col + 1]; k++)
                    {
                        result.SetPlus(rowIndx[k], 0, val[k] * factor);
                    }
                }
            }
            else
            {
                for (int col = 0; col < sizedim1; col++)
                {
                    for (int k = colBegin[col]; k < colBegin[col + 1]; k++)
                    {
                        int row = rowIndx[k];
                        double v = val[k];
                        for (int j = 0; j < shape.size1; j++)
                        {
                            result.SetPlus(row, j, values[col, j] * v);
                        }
                    }
                }
            }
            return result;
        }

        public virtual INumArray<double> Multiply(double val)
        {
            if (val == 0d)
            {
                return new SparseMatrix4(size0, size1);
            }
            var result = new SparseMatrix4(this);
            result.MultVal(val);
            return result;
        }

        public virtual INumArray<double> Multiply(INumArray<double> arr)
        {
            // A sparse operand goes to MultSparse before any of the checks below, so those checks
            // apply only to dense operands, which then take the DenseMatrix path when possible and
            // the generic indexed path otherwise.
            var sparse = arr as ISparseNumArray<double>;
            if (sparse != null)
            {
                return MultSparse(sparse);
            }
            CheckDim();
            var shape = (IArrayBase)arr;
            if (shape.NumDim > 2)
            {
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
            }
            // Inner dimensions must agree: this matrix's column count must equal the operand's row
            // count.
            if (sizedim1 != shape.size0)
            {
                throw new ArgumentException(ArrayExceptStrings.arrMultMismatch);
            }
            var dense = arr as DenseMatrix;
            if (dense != null)
            {
                return MultiplyDenseArr(dense);
            }
            return MultiplyDenseInterface(arr);
        }

        public virtual void MultiplyAccum(double alpha, INumArray<double> arr)
        {
            // Only sparse operands are accumulated; a dense operand throws NotImplementedException
            // before MultAccumSparse runs.
            var sparse = arr as ISparseNumArray<double>;
            if (sparse == null)
            {
                throw new NotImplementedException(ArrayExceptStrings.notImplForSparse);
            }
            MultAccumSparse(alpha, sparse);
        }

        public virtual void MultiplyInto(double beta, INumArray<double> b, bool transb, INumArray<double> c, bool transc, double alpha)
        {
            // Both MultiplyInto overloads always throw NotImplementedException for this sparse
            // type.
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        public virtual void MultiplyInto(INumArray<double> b, INumArray<double> c)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        public virtual INumArray<double> MultiplyTranspose(bool transFirst)
        {
            return MultSparseTrans(this, transFirst);
        }

        public virtual INumArray<double> Divide(double val)
        {
            var result = new SparseMatrix4(this);
            result.DivVal(val);
            return result;
        }

        public virtual INumArray<double> RSubtract(double val)
        {
            // The scalar minus a matrix makes every unstored cell equal to the scalar, so the
            // result is built from a DenseMatrix; there is no shortcut for zero.
            return new DenseMatrix(this).RSubtract(val);
        }

        public virtual INumArray<double> RDivide(double val)
        {
            // RDivVal walks every cell of the new matrix, so the result can store up to sizedim0
            // times sizedim1 values.
            var result = new SparseMatrix4(this);
            result.RDivVal(val);
            return result;
        }

        public virtual double Trace()
        {
            CheckZeroSize();
            // The diagonal length is the smaller dimension; e.g. a 3x5 matrix sums Get(0,0),
            // Get(1,1) and Get(2,2).
            int diagonal = sizedim0 >= sizedim1 ? sizedim1 : sizedim0;
            double sum = 0d;
            for (int k = 0; k < diagonal; k++)
            {
                sum += Get(k, k);
            }
            return sum;
        }

        public virtual double Sum()
        {
            CheckZeroSize();
            // Only stored values are added; unstored cells contribute zero.
            double sum = 0d;
            int count = CountCells;
            for (int k = 0; k < count; k++)
            {
                sum += val[k];
            }
            return sum;
        }

        public virtual double Min()
        {
            CheckZeroSize();
            CheckDim();
            // Starts at double.MaxValue so the first stored value replaces it.
            double min = double.MaxValue;
            int count = val.Count;
            for (int k = 0; k < count; k++)
            {
                if (val[k] < min)
                {
                    min = val[k];
                }
            }
            // If any cell is unstored the matrix holds an implicit zero, which beats a positive
            // stored minimum; e.g. stored {3,5} in a 2x2 matrix gives 0, stored {-1} gives -1, and
            // no stored values at all gives 0.
            if (val.Count < size0 * size1 && 0d < min)
            {
                min = 0d;
            }
            return min;
        }

        public virtual double Max()
        {
            CheckZeroSize();
            CheckDim();
            double max = double.MinValue;
            int count = val.Count;
            for (int k = 0; k < count; k++)
            {
                if (val[k] > max)
                {
                    max = val[k];
                }
            }
            // Mirror of Min: an unstored cell makes 0 the maximum when every stored value is
            // negative, e.g. stored {-2,-7} in a 2x2 matrix gives 0.
            if (val.Count < size0 * size1 && 0d > max)
            {
                max = 0d;
            }
            return max;
        }

        /// <summary>
        /// Scans stored entries in column order with a strict comparison, so on ties the earliest
        /// entry wins. When some cells are unstored the starting best is 0, so a stored value is
        /// chosen only if it is strictly positive; otherwise the second loop reports the first
        /// unstored cell and the value stays 0.
        /// </summary>
        public virtual ArrayEntry<double> MaxIndex()
        {
            int row = 0;
            int col = -1;
            double best = val.Count == NumElements ? double.MinValue : 0d;
            for (int c = 0; c < sizedim1; c++)
            {
                for (int k = colBegin[c]; k < colBegin[c + 1]; k++)
                {
                    if (val[k] > best)
                    {
                        row = rowIndx[k];
                        col = c;
                        best = val[k];
                    }
                }
            }

            // no stored value beats zero: take the first implicit zero
            for (int c = 0; col < 0 && c < sizedim1; c++)
            {
                int begin = colBegin[c];
                int end = colBegin[c + 1];
                // A column with fewer stored entries than rows has a gap; the col < 0 condition
                // ends the outer loop after the first such column.
                if (end - begin < sizedim0)
                {
                    int r = 0;
                    // Assuming the column's row numbers are ascending and distinct, the first r
                    // whose stored row exceeds r, or the end of the column, is the first unstored
                    // row; e.g. rows [0,1,3] give r = 2, and rows [0,1] in a 3-row matrix also
                    // give 2.
                    while (begin + r < end && rowIndx[begin + r] <= r)
                    {
                        r++;
                    }
                    row = r;
                    col = c;
                }
            }
            // A matrix with no rows or no columns comes back with column -1.
            return new ArrayEntry<double>(row, col, best);
        }

        /// <summary>
        /// Mirror of MaxIndex: a stored value is chosen only if strictly below the start value,
        /// which is 0 when some cell is unstored, so with no negative stored value the first
        /// unstored cell is returned.
        /// </summary>
        public virtual ArrayEntry<double> MinIndex()
        {
            int row = 0;
            int col = -1;
            double best = val.Count == NumElements ? double.MaxValue : 0d;
            for (int c = 0; c < sizedim1; c++)
            {
                for (int k = colBegin[c]; k < colBegin[c + 1]; k++)
                {
                    if (val[k] < best)
                    {
                        row = rowIndx[k];
                        col = c;
                        best = val[k];
                    }
                }
            }

            // no stored value is below zero: take the first implicit zero
            for (int c = 0; col < 0 && c < sizedim1; c++)
            {
                int begin = colBegin[c];
                int end = colBegin[c + 1];
                // Same gap search as in MaxIndex: the first column short of sizedim0 stored
                // entries, then its first missing row.
                if (end - begin < sizedim0)
                {
                    int r = 0;
                    while (begin + r < end && rowIndx[begin + r] <= r)
                    {
                        r++;
                    }
                    row = r;
                    col = c;
                }
            }
            return new ArrayEntry<double>(row, col, best);
        }

        public virtual bool Finite
        {
            get
            {
                // Only stored values are checked, since unstored zeros are finite; the first NaN
                // or infinity returns false.
                CheckDim();
                int count = val.Count;
                for (int k = 0; k < count; k++)
                {
                    if (!DoubleOps.IsValFinite(val[k]))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public virtual void FillRandom(Random rn)
        {
            FillRandom(rn, 1f);
        }

        /// <summary>
        /// Rebuilds the contents: stored values and row numbers are cleared, then each cell is kept
        /// with probability density and given a value from NextDouble in [0,1).
        /// </summary>
        public virtual void FillRandom(Random rn, float density)
        {
            val.Clear();
            rowIndx.Clear();
            using (var insertor = new SparseArrayBase4.SortedInsertor(this))
            {
                CheckDim();
                // Cells are visited column by column with rows ascending, which is the storage
                // order, so entries are offered to the insertor in the order they are stored.
                for (int col = 0; col < sizedim1; col++)
                {
                    for (int row = 0; row < sizedim0; row++)
                    {
                        // NextDouble is always below 1, so the default density of 1 keeps every
                        // cell and a density of 0 keeps none; each kept cell uses two draws.
                        if (rn.NextDouble() < density)
                        {
                            insertor.Insert(row, col, rn.NextDouble());
                        }
                    }
                }
            }
        }

        public virtual void FillRandomInt(Random rn, int maxint)
        {
            FillRandomInt(rn, maxint, 1f);
        }

        /// <summary>
        /// Works like FillRandom, but kept cells get Next(maxint), an integer from 0 up to maxint -
        /// 1 stored as a double, so explicit stored zeros can appear; maxint 0 stores only zeros
        /// and a negative maxint makes Next throw ArgumentOutOfRangeException.
        /// </summary>
        public virtual void FillRandomInt(Random rn, int maxint, float density)
        {
            val.Clear();
            rowIndx.Clear();
            using (var insertor = new SparseArrayBase4.SortedInsertor(this))
            {
                CheckDim();
                for (int col = 0; col < sizedim1; col++)
                {
                    for (int row = 0; row < sizedim0; row++)
                    {
                        if (rn.NextDouble() < density)
                        {
                            double value = rn.Next(maxint);
                            insertor.Insert(row, col, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the column storage directly: diagonal entry k is stored at position k, so column
        /// k starts at k, and every column past the diagonal plus the end marker colBegin[sizedim1]
        /// starts at diagonal. E.g. a 2x4 matrix gets val [1,1], rowIndx [0,1], colBegin
        /// [0,1,2,2,2]; colBegin therefore needs sizedim1 + 1 slots.
        /// </summary>
        public virtual void FillIdentity()
        {
            CheckDim();
            val.Clear();
            rowIndx.Clear();
            int diagonal = Math.Min(sizedim0, sizedim1);
            for (int k = 0; k < diagonal; k++)
            {
                val.Add(1d);
                rowIndx.Add(k);
                colBegin[k] = k;
            }
            for (int c = diagonal; c <= sizedim1; c++)
            {
                colBegin[c] = diagonal;
            }
        }

        public virtual void FillValue(double value)
        {
            throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
        }

        /// <summary>
        /// Row operation row2 += f times row1, done through Get and Set for every column, so one
        /// Set is made per column even where both rows are zero. Each column reads row1 before
        /// writing row2, so passing the same row twice scales that row by 1 + f.
        /// </summary>
        internal void AddScaled(int row1, double f, int row2)
        {
            for (int col = 0; col < sizedim1; col++)
            {
                double scaled = Get(row1, col) * f;
                Set(row2, col, Get(row2, col) + scaled);
            }
        }

        public virtual INumArray<double> Negate()
        {
            // Negation keeps the same sparsity pattern; only the stored values change sign.
            var result = new SparseMatrix4(this);
            result.NegateVals();
            return result;
        }

        /// <summary>
        /// The size check matches a product with d on the left: d's column count must equal this
        /// matrix's row count. d is transposed and passed to the transposed-multiply helper for
        /// DenseMatrix or for other arrays, and the helper's result is transposed back.
        /// </summary>
        public virtual INumArray<double> RDenseMult(INumArray<double> d)
        {
            CheckDim();
            var shape = (IArrayBase)d;
            if (shape.NumDim > 2)
            {
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
            }
            if (sizedim0 != shape.size1)
            {
                throw new ArgumentException(ArrayExceptStrings.arrMultMismatch);
            }
            var transposed = (INumArray<double>)d.Transpose();
            var dense = transposed as DenseMatrix;
            if (dense != null)
            {
                return (INumArray<double>)TransposedMultiplyDenseArr(dense).Transpose();
            }
            return (INumArray<double>)TransposedMultiplyDenseInterface(transposed).Transpose();
        }

        /// <summary>
        /// Builds an IndicatorMatrix of this matrix's shape for the less-than comparison after
        /// requiring an exact shape match. The operand's element type is tested as double, then
        /// float, then int, with the first match choosing the routine that fills the result; any
        /// other element type throws NotImplementedException.
        /// </summary>
        private IArray<int> ElementLTArray(IArrayBase arrb)
        {
            Type elementType = 0d.GetType();
            if (sizedim0 != arrb.size0 || sizedim1 != arrb.size1)
            {
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
            }
            var result = new IndicatorMatrix(sizedim0, sizedim1, true);
            var doubleArr = arrb as INumArray<double>;
            var floatArr = arrb as INumArray<float>;
            var intArr = arrb as INumArray<int>;
            if (doubleArr != null)
            {
                if (elementType.Equals(0d)) ElementLTSameType(doubleArr, result);
                else ElementLTConverted(doubleArr, result);
            }
            else if (floatArr != null)
            {
                if (elementType.Equals(0f)) ElementLTSameType(floatArr, result);
                else ElementLTConverted(floatArr, result);
            }
            else if (intArr != null)
            {
                if (elementType.Equals(0)) ElementLTSameType(intArr, result);
                else ElementLTConverted(intArr, result);
            }
            else
            {
                throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }
            return result;
        }

        /// <summary>
        /// Same shape check and element-type dispatch as ElementLTArray, here choosing the
        /// less-or-equal routines.
        /// </summary>
        private IArray<int> ElementLEArray(IArrayBase arrb)
        {
            Type elementType = 0d.GetType();
            if (sizedim0 != arrb.size0 || sizedim1 != arrb.size1)
            {
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
            }
            var result = new IndicatorMatrix(sizedim0, sizedim1, true);
            var doubleArr = arrb as INumArray<double>;
            var floatArr = arrb as INumArray<float>;
            var intArr = arrb as INumArray<int>;
            if (doubleArr != null)
            {
                if (elementType.Equals(0d)) ElementLESameType(doubleArr, result);
                else ElementLEConverted(doubleArr, result);
            }
            else if (floatArr != null)
            {
                if (elementType.Equals(0f)) ElementLESameType(floatArr, result);
                else ElementLEConverted(floatArr, result);
            }
            else if (intArr != null)
            {
                if (elementType.Equals(0)) ElementLESameType(intArr, result);
                else ElementLEConverted(intArr, result);
            }
            else
            {
                throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }
            return result;
        }

        /// <summary>
        /// Same shape check and element-type dispatch as ElementLTArray, here choosing the
        /// greater-than routines.
        /// </summary>
        private IArray<int> ElementGTArray(IArrayBase arrb)
        {
            Type elementType = 0d.GetType();
            if (sizedim0 != arrb.size0 || sizedim1 != arrb.size1)
            {
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
            }
            var result = new IndicatorMatrix(sizedim0, sizedim1, true);
            var doubleArr = arrb as INumArray<double>;
            var floatArr = arrb as INumArray<float>;
            var intArr = arrb as INumArray<int>;
            if (doubleArr != null)
            {
                if (elementType.Equals(0d)) ElementGTSameType(doubleArr, result);
                else ElementGTConverted(doubleArr, result);
            }
            else if (floatArr != null)
            {
                if (elementType.Equals(0f)) ElementGTSameType(floatArr, result);
                else ElementGTConverted(floatArr, result);
            }
            else if (intArr != null)
            {
                if (elementType.Equals(0)) ElementGTSameType(intArr, result);
                else ElementGTConverted(intArr, result);
            }
            else
            {
                throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }
            return result;
        }

        /// <summary>
        /// Same shape check and element-type dispatch as ElementLTArray, here choosing the
        /// greater-or-equal routines.
        /// </summary>
        private IArray<int> ElementGEArray(IArrayBase arrb)
        {
            Type elementType = 0d.GetType();
            if (sizedim0 != arrb.size0 || sizedim1 != arrb.size1)
            {
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
            }
            var result = new IndicatorMatrix(sizedim0, sizedim1, true);
            var doubleArr = arrb as INumArray<double>;
            var floatArr = arrb as INumArray<float>;
            var intArr = arrb as INumArray<int>;
            if (doubleArr != null)
            {
                if (elementType.Equals(0d)) ElementGESameType(doubleArr, result);
                else ElementGEConverted(doubleArr, result);
            }
            else if (floatArr != null)
            {
                if (elementType.Equals(0f)) ElementGESameType(floatArr, result);
                else ElementGEConverted(floatArr, result);
            }
            else if (intArr != null)
            {
                if (elementType.Equals(0)) ElementGESameType(intArr, result);
                else ElementGEConverted(intArr, result);
            }
            else
            {
                throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }
            return result;
        }

        /// <summary>
        /// Same shape check and element-type dispatch as ElementLTArray, here choosing the equality
        /// routines.
        /// </summary>
        private IArray<int> ElementEQArray(IArrayBase arrb)
        {
            Type elementType = 0d.GetType();
            if (sizedim0 != arrb.size0 || sizedim1 != arrb.size1)
            {
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
            }
            var result = new IndicatorMatrix(sizedim0, sizedim1, true);
            var doubleArr = arrb as INumArray<double>;
            var floatArr = arrb as INumArray<float>;
            var intArr = arrb as INumArray<int>;
            if (doubleArr != null)
            {
                if (elementType.Equals(0d)) ElementEQSameType(doubleArr, result);
                else ElementEQConverted(doubleArr, result);
            }
            else if (floatArr != null)
            {
                if (elementType.Equals(0f)) ElementEQSameType(floatArr, result);
                else ElementEQConverted(floatArr, result);
            }
            else if (intArr != null)
            {
                if (elementType.Equals(0)) ElementEQSameType(intArr, result);
                else ElementEQConverted(intArr, result);
            }
            else
            {
                throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }
            return result;
        }

        /// <summary>
        /// Same shape check and element-type dispatch as ElementLTArray, here choosing the
        /// inequality routines.
        /// </summary>
        private IArray<int> ElementNEArray(IArrayBase arrb)
        {
            Type elementType = 0d.GetType();
            if (sizedim0 != arrb.size0 || sizedim1 != arrb.size1)
            {
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
            }
            var result = new IndicatorMatrix(sizedim0, sizedim1, true);
            var doubleArr = arrb as INumArray<double>;
            var floatArr = arrb as INumArray<float>;
            var intArr = arrb as INumArray<int>;
            if (doubleArr != null)
            {
                if (elementType.Equals(0d)) ElementNESameType(doubleArr, result);
                else ElementNEConverted(doubleArr, result);
            }
            else if (floatArr != null)
            {
                if (elementType.Equals(0f)) ElementNESameType(floatArr, result);
                else ElementNEConverted(floatArr, result);
            }
            else if (intArr != null)
            {
                if (elementType.Equals(0)) ElementNESameType(intArr, result);
                else ElementNEConverted(intArr, result);
            }
            else
            {
                throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }
            return result;
        }

        /// <summary>
        /// The array overloads get their shape and element-type checks from the private helpers
        /// above; the scalar overloads go straight to the scalar routines.
        /// </summary>
        public virtual IArray<int> ElementLT(IArrayBase inputArray)
        {
            return ElementLTArray(inputArray);
        }

        public virtual IArray<int> ElementLT(double value)
        {
            return ElementLTScalar(value);
        }

        public virtual IArray<int> ElementLE(IArrayBase inputArray)
        {
            return ElementLEArray(inputArray);
        }

        public virtual IArray<int> ElementLE(double value)
        {
            return ElementLEScalar(value);
        }

        public virtual IArray<int> ElementGT(IArrayBase inputArray)
        {
            return ElementGTArray(inputArray);
        }

        public virtual IArray<int> ElementGT(double value)
        {
            return ElementGTScalar(value);
        }

        public virtual IArray<int> ElementGE(IArrayBase inputArray)
        {
            return ElementGEArray(inputArray);
        }

        public virtual IArray<int> ElementGE(double value)
        {
            return ElementGEScalar(value);
        }

        public virtual IArray<int> ElementEQ(IArrayBase inputArray)
        {
            return ElementEQArray(inputArray);
        }

        public virtual IArray<int> ElementEQ(double value)
        {
            return ElementEQScalar(value);
        }

        public virtual IArray<int> ElementNE(IArrayBase inputArray)
        {
            return ElementNEArray(inputArray);
        }

        /// <summary>
        /// Like the other scalar comparisons, this runs no checks of its own before the scalar
        /// routine.
        /// </summary>
        public virtual IArray<int> ElementNE(double value)
        {
            return ElementNEScalar(value);
        }
    }
}
