using System;

namespace Numerics.Array
{
    /// <summary>
    /// The managed halves of the double dense ops: determinant and inverse below the crossover
    /// sizes (through DenseMatrix's LU factors), the variance and the norms.
    /// </summary>
    internal partial class DoubleArrayOperations
    {
        /// <summary>
        /// The sign of the row permutation times the product of U's diagonal, from the LU factors
        /// of a copy.
        /// </summary>
        internal static double DetSlow(DenseMatrix arrayImpl)
        {
            DenseMatrix lu = DenseMatrix.DeepCopyOf(arrayImpl);
            int n = lu.size0;
            double det = lu.LU(new long[n], 0.0);
            for (int i = 0; i < n; i++)
            {
                det *= lu.Get(i, i);
            }
            return det;
        }

        /// <summary>
        /// Solves A X = I with the LU factors of a copy of A; a singular matrix throws.
        /// </summary>
        internal static INumArray<double> InvSlow(DenseMatrix arrayImpl)
        {
            if (arrayImpl.size0 != arrayImpl.size1)
            {
                throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
            }
            DenseMatrix lu = DenseMatrix.DeepCopyOf(arrayImpl);
            int n = lu.size0;
            long[] pivv = new long[n];
            lu.LU(pivv, 0.0);
            for (int i = 0; i < n; i++)
            {
                if (lu.Get(i, i) == 0.0)
                {
                    throw new ArrayComputationFailedException(ArrayExceptStrings.arraySingular);
                }
            }
            DenseMatrix inverse = new DenseMatrix(n, n);
            inverse.FillIdentity();
            lu.ForwardSub(inverse, pivv);
            lu.BackSub(inverse);
            return inverse;
        }

        /// <summary>
        /// The sum of squared deviations from the mean, divided by normTerm (n - 1 or n).
        /// </summary>
        internal static unsafe double VarWrapper(DenseMatrix arrayImpl, double normTerm)
        {
            double mean = arrayImpl.Sum() / arrayImpl.len;
            double sum = 0.0;
            for (int i = 0; i < arrayImpl.len; i++)
            {
                double d = arrayImpl.Get(i, arrayImpl.memPtr) - mean;
                sum += d * d;
            }
            return sum / normTerm;
        }

        /// <summary>
        /// For a vector the sum of the absolute values, for a matrix the largest column sum of
        /// absolute values.
        /// </summary>
        internal static double OneNorm(DenseMatrix arrayImpl)
        {
            return arrayImpl.isVector ? SumAbs(arrayImpl, false) : MaxLineSum(arrayImpl, false);
        }

        /// <summary>
        /// For a vector the largest absolute value, for a matrix the largest row sum of absolute
        /// values.
        /// </summary>
        internal static double InfinityNorm(DenseMatrix arrayImpl)
        {
            return arrayImpl.isVector ? SumAbs(arrayImpl, true) : MaxLineSum(arrayImpl, true);
        }

        /// <summary>
        /// The square root of the sum of the squares.
        /// </summary>
        internal static unsafe double VectorTwoNorm(DenseMatrix arrayImpl)
        {
            double sum = 0.0;
            for (int i = 0; i < arrayImpl.len; i++)
            {
                double v = arrayImpl.Get(i, arrayImpl.memPtr);
                sum += v * v;
            }
            return Math.Sqrt(sum);
        }

        private static unsafe double SumAbs(DenseMatrix arrayImpl, bool max)
        {
            double result = 0.0;
            for (int i = 0; i < arrayImpl.len; i++)
            {
                double m = Math.Abs(arrayImpl.Get(i, arrayImpl.memPtr));
                result = max ? Math.Max(result, m) : result + m;
            }
            return result;
        }

        private static double MaxLineSum(DenseMatrix arrayImpl, bool rows)
        {
            arrayImpl.CheckDim();
            int lines = rows ? arrayImpl.sizedim0 : arrayImpl.sizedim1;
            int across = rows ? arrayImpl.sizedim1 : arrayImpl.sizedim0;
            double result = 0.0;
            for (int l = 0; l < lines; l++)
            {
                double sum = 0.0;
                for (int a = 0; a < across; a++)
                {
                    sum += Math.Abs(rows ? arrayImpl.Get(l, a) : arrayImpl.Get(a, l));
                }
                result = Math.Max(result, sum);
            }
            return result;
        }
    }
}
