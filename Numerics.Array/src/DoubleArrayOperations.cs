 /*
  * Computes scalar summaries and square-matrix results for double arrays: mean, median, norms,
  * determinant, inverse, variance and standard deviation. Each public method casts the interface
  * argument to DenseMatrix and validates its size or dimensions before computing. Determinant and
  * inverse choose between a local slow routine and a Module1 routine by comparing the matrix order
  * with a crossover that depends on whether fast math is enabled. Both variance methods derive a
  * normalization term from the element count and pass it to VarWrapper, and Std builds on Var.
  */
 using System;
using System.Diagnostics;

namespace Numerics.Array
{
    internal partial class DoubleArrayOperations : IMelvaraInternalOps<double, double, double>
    {
        /// <summary>
        /// With fast math enabled, Det hands only matrices of order above 75 to
        /// Module1.Determinant; otherwise any order above 3 goes there. For example, a 4x4 matrix
        /// with fast math off uses Module1.
        /// </summary>
        private static int DET_CROSSOVER_SLOW = 3, DET_CROSSOVER_FAST = 75;

        /// <summary>
        /// Both inverse crossovers are 20, so the fast math setting does not change which inverse
        /// routine runs.
        /// </summary>
        private static int INV_CROSSOVER_SLOW = 20, INV_CROSSOVER_FAST = 20;

        public virtual double Mean(INumArray<double> inputArray)
        {
            // A non-DenseMatrix argument becomes null through the as cast, and only the private
            // overload's Debug.Assert checks for that, in debug builds.
            return Mean((object) inputArray as DenseMatrix);
        }

        private static double Mean(DenseMatrix arrayImpl)
        {
            Debug.Assert(null != arrayImpl);
            MultiDimArray arrayBase = arrayImpl;
            arrayBase.CheckZeroSize();
            var sum = arrayImpl.Sum();
            long num;
            // For one or two dimensions the count is the product of both sizes. The long cast
            // makes the multiplication 64-bit, so large sizes do not overflow int.
            if (arrayBase.numdim <= 2)
            {
                num = arrayBase.sizedim1*((long) arrayBase.sizedim0);
            }
            else
            {
                num = arrayBase.MultiDim.numElements;
            }

            var result = sum/num;
            return result;
        }

        public virtual double OneNorm(INumArray<double> inputArray)
        {
            return OneNorm((object) inputArray as DenseMatrix);
        }

        public virtual double InfinityNorm(INumArray<double> inputArray)
        {
            return InfinityNorm((object) inputArray as DenseMatrix);
        }

        public virtual double Median(INumArray<double> inputArray)
        {
            return Median((object) inputArray as DenseMatrix);
        }

        internal static double Median(DenseMatrix arrayImpl)
        {
            Debug.Assert(null != arrayImpl);
            arrayImpl.CheckZeroSize();

            var sortedArray = arrayImpl.Sort();
            var nel = sortedArray.NumElements;

            // The sorted array is indexed with an int, so element counts above int.MaxValue are
            // rejected.
            if (nel > int.MaxValue)
            {
                throw new Exception("Cannot take median of array: too long");
            }
            var iel = (int) nel;

            // An even count averages the two middle values: for sorted {1,2,3,4}, center is 2 and
            // the result is (2+3)*0.5 = 2.5. An odd count of 5 returns index 2.
            if ((iel%2) == 0)
            {
                var center = iel/2;
                return (sortedArray[center - 1] + sortedArray[center])*0.5;
            }
            return sortedArray[iel/2];
        }

        public virtual unsafe double NegInfinityNorm(INumArray<double> inputArray)
        {
            var arrayImpl = inputArray as DenseMatrix;
            Debug.Assert(null != arrayImpl);
            if (arrayImpl.isVector)
            {
                // Starting from Double.MaxValue, the loop keeps the smallest absolute value. Only
                // vectors are handled.
                var f = Double.MaxValue;
                for (var i = 0; i < arrayImpl.len; i++)
                {
                    var val = arrayImpl.Get(i, arrayImpl.memPtr);
                    var m = Math.Abs(val);
                    if (m < f)
                    {
                        f = m;
                    }
                }
                return f;
            }
            else
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
        }

        public virtual double Det(INumArray<double> inputArray)
        {
            var arrayImpl = inputArray as DenseMatrix;
            Debug.Assert(null != arrayImpl);
            // Squareness is checked before the zero-size check, so a non-square input throws
            // ArgumentException whatever its size.
            if (arrayImpl.sizedim0 == arrayImpl.sizedim1)
            {
                arrayImpl.CheckZeroSize();

                var crossOver = ArrayInternalSettings.GetFastMathEnabled()
                                    ? DET_CROSSOVER_FAST
                                    : DET_CROSSOVER_SLOW;
                if (arrayImpl.sizedim0 > crossOver)
                {
                    return Module1.Determinant(arrayImpl);
                }
                else
                {
                    return DetSlow(arrayImpl);
                }
            }
            else
            {
                throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
            }
        }

        public virtual INumArray<double> Inv(INumArray<double> inputArray)
        {
            var arrayImpl = inputArray as DenseMatrix;
            Debug.Assert(null != arrayImpl);
            MultiDimArray arrayBase = arrayImpl;
            arrayBase.CheckDim();

            // An empty input skips inversion and returns a new DenseMatrix with the same
            // dimensions.
            if (!arrayBase.hasZeroSize)
            {
                //check crossover
                var crossOver = ArrayInternalSettings.GetFastMathEnabled()
                                    ? INV_CROSSOVER_FAST
                                    : INV_CROSSOVER_SLOW;
                // Only sizedim0 is compared. A 21-row matrix goes to Module1.Inverse, and a 20-row
                // matrix goes to InvSlow.
                if (arrayBase.sizedim0 > crossOver)
                {
                    return Module1.Inverse(arrayImpl);
                }
                else
                {
                    return InvSlow(arrayImpl);
                }
            }
            return new DenseMatrix(arrayBase.sizedim0, arrayBase.sizedim1);
        }

        public virtual double Var(INumArray<double> inputArray)
        {
            var arrayImpl = inputArray as DenseMatrix;
            Debug.Assert(null != arrayImpl);
            MultiDimArray arrayBase = arrayImpl;
            arrayBase.CheckZeroSize();

            double normTerm;
            if (arrayBase.numdim <= 2)
            {
                // A single-element vector returns 0 directly, because its n-1 divisor would be
                // zero.
                if (arrayBase.isVector && arrayBase.len == 1)
                {
                    return 0;
                }
                // This is the sample variance divisor, n-1. A 2x3 matrix gives 5.
                normTerm = arrayBase.sizedim1*arrayBase.sizedim0 - 1d;
            }
            else
            {
                normTerm = arrayBase.MultiDim.numElements - 1d;
            }

            return VarWrapper(arrayImpl, normTerm);
        }

        public virtual double VarN(INumArray<double> inputArray)
        {
            var arrayImpl = inputArray as DenseMatrix;
            Debug.Assert(null != arrayImpl);
            MultiDimArray arrayBase = arrayImpl;
            arrayBase.CheckZeroSize();

            double normTerm;
            if (arrayBase.numdim <= 2)
            {
                if (arrayBase.isVector && arrayBase.len == 1)
                {
                    return 0;
                }
                // This is the population variance divisor, n. A 2x3 matrix gives 6.
                normTerm = arrayBase.sizedim1*arrayBase.sizedim0;
            }
            else
            {
                normTerm = arrayBase.MultiDim.numElements;
            }

            return VarWrapper(arrayImpl, normTerm);
        }

        public virtual double Std(INumArray<double> inputArray)
        {
            // The standard deviation uses the n-1 variance from Var, not VarN.
            return Math.Sqrt(Var(inputArray));
        }
    }
}
