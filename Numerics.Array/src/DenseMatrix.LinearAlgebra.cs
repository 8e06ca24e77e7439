using System;
using System.Collections.Generic;

namespace Numerics.Array
{
    /// <summary>
    /// The members of the dense double array that the decompositions, the sparse double classes
    /// and the double ops call: fills, rows and columns, in-place arithmetic and the managed
    /// triangular factorizations and solves.
    /// </summary>
    internal partial class DenseMatrix
    {
        #region Copies, fills and reductions

        /// <summary>
        /// A packed deep copy of A, which the managed decompositions then factor in place.
        /// </summary>
        internal static DenseMatrix DeepCopyOf(INumArray<double> A)
        {
            DenseMatrix dense = A as DenseMatrix;
            if (dense != null)
            {
                return (DenseMatrix)dense.CopyDeep();
            }
            return new DenseMatrix(A);
        }

        internal unsafe double Sum()
        {
            double sum = 0.0;
            for (int i = 0; i < len; i++)
            {
                sum += Get(i, memPtr);
            }
            return sum;
        }

        internal unsafe double Trace()
        {
            CheckDim();
            double sum = 0.0;
            for (int i = 0; i < MinDim(); i++)
            {
                sum += Get(i, i, memPtr);
            }
            return sum;
        }

        /// <summary>
        /// The sum of the elementwise products of two arrays with the same number of elements.
        /// </summary>
        internal unsafe double Dot(DenseMatrix other)
        {
            if (other.len != len)
            {
                throw new ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
            }
            double sum = 0.0;
            for (int i = 0; i < len; i++)
            {
                sum += Get(i, memPtr) * other.Get(i, other.memPtr);
            }
            return sum;
        }

        internal unsafe void FillValue(double value)
        {
            for (int i = 0; i < len; i++)
            {
                Set(i, value, memPtr);
            }
        }

        /// <summary>
        /// Uniform values in [0, 1).
        /// </summary>
        internal unsafe void FillRandom(Random rnd)
        {
            for (int i = 0; i < len; i++)
            {
                Set(i, rnd.NextDouble(), memPtr);
            }
        }

        /// <summary>
        /// Ones on the main diagonal, zeros elsewhere.
        /// </summary>
        internal unsafe void FillIdentity()
        {
            CheckDim();
            FillValue(0.0);
            for (int i = 0; i < MinDim(); i++)
            {
                Set(i, i, 1.0, memPtr);
            }
        }

        /// <summary>
        /// All the elements, sorted ascending, in a new vector.
        /// </summary>
        internal unsafe INumArray<double> Sort()
        {
            DenseMatrix toSort = (DenseMatrix)(isVector ? CopyDeep() : ToVector());
            new Span<double>(toSort.memPtr, (int)toSort.len).Sort();
            return toSort;
        }

        #endregion

        #region In-place arithmetic

        public virtual unsafe void TimesEquals(double value)
        {
            for (int i = 0; i < len; i++)
            {
                Set(i, Get(i, memPtr) * value, memPtr);
            }
        }

        public virtual void MinusEquals(INumArray<double> otherArray)
        {
            UpdateElementwise(otherArray, -1.0);
        }

        /// <summary>
        /// this += sign * otherArray, for an array of this array's shape.
        /// </summary>
        private unsafe void UpdateElementwise(INumArray<double> otherArray, double sign)
        {
            CheckSameSize(otherArray);
            DenseMatrix ot = otherArray as DenseMatrix;
            if (ot != null)
            {
                for (int i = 0; i < len; i++)
                {
                    Set(i, Get(i, memPtr) + sign * ot.Get(i, ot.memPtr), memPtr);
                }
            }
            else if (numdim <= 2)
            {
                for (int i = 0; i < sizedim0; i++)
                {
                    for (int j = 0; j < sizedim1; j++)
                    {
                        Set(i, j, Get(i, j, memPtr) + sign * otherArray[i, j], memPtr);
                    }
                }
            }
            else
            {
                throw new ArgumentException(ArrayExceptStrings.invalidType);
            }
        }

        #endregion

        #region Rows and columns

        /// <summary>
        /// A copy of one row (a copy, so swapping rows through it works).
        /// </summary>
        internal DenseMatrix GetRow(int rowIndex)
        {
            return GetRows(new int[] { rowIndex });
        }

        internal DenseMatrix GetRows(IList<int> rowsToGet)
        {
            CheckDim();
            DenseMatrix ret = new DenseMatrix(rowsToGet.Count, sizedim1);
            for (int k = 0; k < rowsToGet.Count; k++)
            {
                for (int j = 0; j < sizedim1; j++)
                {
                    ret.Set(k, j, this[rowsToGet[k], j]);
                }
            }
            return ret;
        }

        internal DenseMatrix GetCols(IList<int> colsToGet)
        {
            CheckDim();
            DenseMatrix ret = new DenseMatrix(sizedim0, colsToGet.Count);
            for (int k = 0; k < colsToGet.Count; k++)
            {
                for (int i = 0; i < sizedim0; i++)
                {
                    ret.Set(i, k, this[i, colsToGet[k]]);
                }
            }
            return ret;
        }

        /// <summary>
        /// Copies a vector of this array's row length into one row.
        /// </summary>
        internal void SetRow(int rowIndex, IArray<double> row)
        {
            CheckDim();
            if (row.NumElements != sizedim1)
            {
                throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);
            }
            for (int j = 0; j < sizedim1; j++)
            {
                this[rowIndex, j] = row[j];
            }
        }

        /// <summary>
        /// Copies a vector of this array's column length into one column.
        /// </summary>
        internal void SetCol(int colIndex, IArray<double> col)
        {
            CheckDim();
            if (col.NumElements != sizedim0)
            {
                throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
            }
            for (int i = 0; i < sizedim0; i++)
            {
                this[i, colIndex] = col[i];
            }
        }

        #endregion

        #region Managed factorizations

        /// <summary>
        /// Factors this symmetric positive definite matrix in place into U with A = U'U, leaving
        /// zeros below the diagonal.
        /// </summary>
        internal void Cholesky()
        {
            CheckDim();
            int n = sizedim0;
            for (int j = 0; j < n; j++)
            {
                double d = Get(j, j);
                for (int k = 0; k < j; k++)
                {
                    d -= Get(k, j) * Get(k, j);
                }
                if (d <= 0.0)
                {
                    throw new ArrayNotPositiveDefiniteException(ArrayExceptStrings.isPosDef);
                }
                d = Math.Sqrt(d);
                Set(j, j, d);
                for (int i = j + 1; i < n; i++)
                {
                    double s = Get(j, i);
                    for (int k = 0; k < j; k++)
                    {
                        s -= Get(k, j) * Get(k, i);
                    }
                    Set(j, i, s / d);
                    Set(i, j, 0.0);
                }
            }
        }

        /// <summary>
        /// Factors this square matrix in place into L (unit lower, below the diagonal) and U with
        /// partial pivoting: step k swaps row k with row pivv[k]. A column whose largest candidate
        /// pivot is at most tolerance in magnitude is left as it is. Returns the sign of the row
        /// permutation (+1 or -1), so the determinant is it times the product of U's diagonal.
        /// </summary>
        internal int LU(long[] pivv, double tolerance)
        {
            CheckDim();
            int n = sizedim0;
            int sign = 1;
            for (int k = 0; k < n; k++)
            {
                int p = k;
                for (int i = k + 1; i < n; i++)
                {
                    if (Math.Abs(Get(i, k)) > Math.Abs(Get(p, k)))
                    {
                        p = i;
                    }
                }
                pivv[k] = p;
                if (p != k)
                {
                    SwapRows(k, p);
                    sign = -sign;
                }
                double pivot = Get(k, k);
                if (Math.Abs(pivot) <= tolerance)
                {
                    continue;
                }
                for (int i = k + 1; i < n; i++)
                {
                    double factor = Get(i, k) / pivot;
                    Set(i, k, factor);
                    for (int j = k + 1; j < sizedim1; j++)
                    {
                        Set(i, j, Get(i, j) - factor * Get(k, j));
                    }
                }
            }
            return sign;
        }

        private void SwapRows(int row1, int row2)
        {
            for (int j = 0; j < sizedim1; j++)
            {
                double t = Get(row1, j);
                Set(row1, j, Get(row2, j));
                Set(row2, j, t);
            }
        }

        /// <summary>
        /// Solves L X = B in place in B, for this lower triangular matrix L.
        /// </summary>
        internal void ForwardSub(DenseMatrix B)
        {
            int n = MinDim();
            for (int c = 0; c < B.sizedim1; c++)
            {
                for (int i = 0; i < n; i++)
                {
                    double s = B.Get(i, c);
                    for (int k = 0; k < i; k++)
                    {
                        s -= Get(i, k) * B.Get(k, c);
                    }
                    B.Set(i, c, s / Get(i, i));
                }
            }
        }

        /// <summary>
        /// With the factors of LU: applies the row swaps in pivv to B, then solves L X = B in
        /// place, L being the unit lower triangle of this matrix.
        /// </summary>
        internal void ForwardSub(DenseMatrix B, long[] pivv)
        {
            int n = MinDim();
            for (int k = 0; k < n; k++)
            {
                if (pivv[k] != k)
                {
                    B.SwapRows(k, (int)pivv[k]);
                }
            }
            for (int c = 0; c < B.sizedim1; c++)
            {
                for (int i = 0; i < n; i++)
                {
                    double s = B.Get(i, c);
                    for (int k = 0; k < i; k++)
                    {
                        s -= Get(i, k) * B.Get(k, c);
                    }
                    B.Set(i, c, s);
                }
            }
        }

        /// <summary>
        /// Solves U X = B in place in B, for this upper triangular matrix U.
        /// </summary>
        internal void BackSub(DenseMatrix B)
        {
            int n = MinDim();
            for (int c = 0; c < B.sizedim1; c++)
            {
                for (int i = n - 1; i >= 0; i--)
                {
                    double s = B.Get(i, c);
                    for (int k = i + 1; k < n; k++)
                    {
                        s -= Get(i, k) * B.Get(k, c);
                    }
                    B.Set(i, c, s / Get(i, i));
                }
            }
        }

        #endregion
    }
}
