/*
 * Computes scalar statistics, the 2-norm and the determinant for sparse double and float arrays,
 * with the float class repeating the double logic. Mean and variance read only the stored values
 * in val and add the unstored cells back in as zeros, using the full sizedim0 × sizedim1 count.
 * Det picks its path from the runtime type of the input: closed forms for sizes 1 to 3, and a
 * Gauss elimination helper for larger matrices. The float versions form intermediate products in
 * double and round back to float. Every other member of the two interfaces throws
 * NotImplementedException.
 */
using System;
using System.Numerics;
using System.Data.Common;
using System.Diagnostics;

namespace Numerics.Array
{
    #region class to implement the shortened interface for sparse double arrays/matrices
    /// <summary>
    /// Implementation of the internal operations for sparse double arrays; 
    /// operations without a sparse implementation throw NotImplementedException.
    /// </summary>
    internal class SparseDoubleOps : IMelvaraInternalOps<double, double, double>, IMelvaraInternalMatrixOps<double, double, double>
    {
        #region calculations internal to class
        /// <summary>
        /// Returns the mean over all sizedim0 × sizedim1 elements, not over the stored cells only;
        /// the stored values are summed and the rest count as zeros.
        /// </summary>
        static double MeanImpl(SparseStorage sparseArrayImpl)
        {
            sparseArrayImpl.CheckZeroSize(); // check if empty and throw the exception if yes
            double acc = 0;
            int cellCount = sparseArrayImpl.CountCells;
            for (int i = 0; i < cellCount; i++) acc += sparseArrayImpl.val[i];
            // Example: a 2×3 array with stored values 4 and 2 gives 6 / 6 = 1, because the four
            // unstored cells count as zeros in the divisor.
            return acc / (sparseArrayImpl.sizedim1 * sparseArrayImpl.sizedim0); ;
        }

        /// <summary>
        /// Sums squared deviations over the stored cells, then adds the unstored zero cells in one
        /// step instead of visiting them. The caller chooses denom, so one body serves both the
        /// sample and the population variance.
        /// </summary>
        static double VarWrapper(SparseStorage sparseArrayImpl, double denom) // denom is 'N-1' or 'N'
        {
            double mean_ = MeanImpl(sparseArrayImpl);
            double acc = 0;
            int cellCount = sparseArrayImpl.CountCells;
            for (int i = 0; i < cellCount; i++)
            {
                double sum = (sparseArrayImpl.val[i] - mean_);
                acc += sum * sum;
            }
            double minus_m = -mean_;
            // Each unstored cell is zero, so its deviation is -mean and its squared deviation is
            // mean². Example: a 2×2 array with stored 2 and 4 has mean 1.5 and acc = 0.25 + 6.25 =
            // 6.5; the 2 zeros add 2 × 2.25 = 4.5, and 11 / 3 ≈ 3.667 with denom N-1.
            int n = (sparseArrayImpl.sizedim1 * sparseArrayImpl.sizedim0) - cellCount; // count of zero elements
            return ((n * (minus_m * minus_m) + acc) / denom);
        }

        /// <summary>
        /// Finds the determinant by forward elimination to upper-triangular form on workingCopy.
        /// Rows are swapped only when a diagonal entry is zero, and sgn records the parity of the
        /// swaps before it becomes the running product of the diagonal.
        /// </summary>
        static double GaussCSC(SparseDoubleArray sparseArrayImpl)
        {
            SparseMatrix4 workingCopy = new SparseMatrix4(sparseArrayImpl); // working copy of the input
            int j, k;
            double sgn = 1;
            // The last column needs no elimination step. A zero in the last diagonal entry still
            // shows up, because the final diagonal product then becomes zero.
            for (int i = 0; i < sparseArrayImpl.sizedim1 - 1; i++)
            {// sizedim1 is always the same as sizedim0
                // The search for a pivot runs only when the diagonal entry is exactly zero. It
                // takes the first row below that has a nonzero entry in column i, not the largest
                // one.
                if (workingCopy.Get(i, i) == 0)
                {
                    for (j = i + 1; j < sparseArrayImpl.sizedim0; j++)
                        if (workingCopy.Get(j, i) != 0)
                            break;
                    if (j < sparseArrayImpl.sizedim0)
                    {// found a row with non-zero element in the corresponging column
                        workingCopy.SwapRows(i, j);
                        // Each row swap negates the determinant, so the sign flips once for each
                        // swap.
                        sgn = -sgn;
                    }
                }
                // If the diagonal is still zero here, no row at or below i has a nonzero in column
                // i. The triangular result then has a zero on its diagonal, so 0 is returned at
                // once.
                if (workingCopy.Get(i, i) != 0)
                {
                    for (k = i + 1; k < sparseArrayImpl.sizedim0; k++)
                    {
                        if (workingCopy.Get(k, i) != 0)
                        {
                            // d is the ratio that makes entry (k,i) zero when -d times pivot row i
                            // is added to row k. Rows whose entry in column i is already zero are
                            // skipped, so zero entries need no work.
                            double d = workingCopy.Get(k, i) / workingCopy.Get(i, i);
                            workingCopy.AddScaled(i, -d, k); // scaled sum of rows following the pivot row
                        } // end if
                    } // end for
                } // end if
                else
                    return 0; // it have been the singular matrix
            } // end for
            // sgn now holds ±1 from the swaps, and multiplying it by the diagonal of the
            // triangular working copy gives the determinant.
            for (k = 0; k < workingCopy.sizedim0; k++)
                sgn *= workingCopy.Get(k, k);
            return sgn;
        }

        /// <summary>
        /// Has the same elimination steps as GaussCSC but works on a CsrDoubleGaussElimination
        /// built from a SparseNumArray2. Example: for a 4×4 matrix with (0,0)=0 and (1,0)=5, rows 0
        /// and 1 are swapped, sgn becomes -1, and elimination goes on from pivot 5.
        /// </summary>
        static double GaussCSR(SparseNumArray2 sparseArrayImpl)
        {
            CsrDoubleGaussElimination workingCopy = new CsrDoubleGaussElimination(sparseArrayImpl); // working copy of the input
            int j, k;
            double sgn = 1;
            for (int i = 0; i < sparseArrayImpl.sizedim1 - 1; i++)
            {// sizedim1 is always the same as sizedim0
                if (workingCopy.Get(i, i) == 0)
                {
                    for (j = i + 1; j < sparseArrayImpl.sizedim0; j++)
                        if (workingCopy.Get(j, i) != 0)
                            break;
                    if (j < sparseArrayImpl.sizedim0)
                    {// found a row with non-zero element in the corresponging column
                        workingCopy.SwapRows(i, j);
                        sgn = -sgn;
                    }
                }
                if (workingCopy.Get(i, i) != 0)
                {
                    for (k = i + 1; k < sparseArrayImpl.sizedim0; k++)
                    {
                        if (workingCopy.Get(k, i) != 0)
                        {
                            double d = workingCopy.Get(k, i) / workingCopy.Get(i, i);
                            workingCopy.AddScaled(i, -d, k); // scaled sum of rows following the pivot row
                        } // end if
                    } // end for
                } // end if
                else
                    return 0; // it have been the singular matrix
            } // end for
            for (k = 0; k < workingCopy.sizedim0; k++)
                sgn *= workingCopy.Get(k, k);
            return sgn;
        }

        #endregion

        /// <summary>
        /// Only p == 2 is supported. The Euclidean norm of all entries equals the Frobenius norm,
        /// so that case is passed on and any other p throws.
        /// </summary>
        public virtual double VectorNorm(INumArray<double> inputArray, double p)
        {
            if (p == 2)
                return FrobeniusNorm(inputArray);
            else
                throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        public virtual double OneNorm(INumArray<double> inputArray)
        {
            throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        public virtual double InfinityNorm(INumArray<double> inputArray)
        {
            throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        public virtual double FrobeniusNorm(INumArray<double> inputArray)
        {
            // The Debug.Assert check runs only in debug builds. In release builds a
            // non-SparseStorage input goes on as null.
            SparseStorage sparseArrayImpl = inputArray as SparseStorage;
            System.Diagnostics.Debug.Assert(sparseArrayImpl != null);
            sparseArrayImpl.CheckZeroSize();
            // Only the stored values are squared, because zero cells add nothing to the sum.
            // Example: stored values 3 and 4 give sqrt(9 + 16) = 5.
            double acc = 0;
            int valueCount = sparseArrayImpl.val.Count;
            for (int i = 0; i < valueCount; i++)
            {
                double d = sparseArrayImpl.val[i];
                acc += d * d;
            }
            return System.Math.Sqrt(acc);
        }
        public virtual double NegInfinityNorm(INumArray<double> inputArray)
        {
            throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        /// <summary>
        /// Tries SparseNumArray2 first, then SparseDoubleArray. Each branch requires a non-empty
        /// square input and throws ArgumentException when the sizes differ.
        /// </summary>
        public virtual double Det(INumArray<double> inputArray)
        {
            SparseNumArray2 sparseArrayImpl = inputArray as SparseNumArray2;
            if (null != sparseArrayImpl)
            {
                sparseArrayImpl.CheckZeroSize();
                sparseArrayImpl.CheckDim();
                int size = sparseArrayImpl.sizedim0;
                if (size != sparseArrayImpl.sizedim1)
                    throw new System.ArgumentException(ArrayExceptStrings.arrayNotSquare);
                // A 1×1 determinant is its single element.
                if (size == 1)
                    return (sparseArrayImpl.Get(0, 0));
                if (size == 2)
                {
                    double ad = sparseArrayImpl.Get(0, 0);
                    double bc = sparseArrayImpl.Get(0, 1);
                    // The 2×2 determinant is a00·a11 − a01·a10.
                    double det = ad * sparseArrayImpl.Get(1, 1) - bc * sparseArrayImpl.Get(1, 0);
                    return det;
                }
                // This is cofactor expansion along row 0: a00(a11a22−a12a21) − a01(a10a22−a12a20)
                // + a02(a10a21−a11a20). The temporaries u0, u1 and u2 are reused between the
                // terms.
                if (size == 3)
                {
                    double u0, u1, u2;
                    {
                        u2 = sparseArrayImpl.Get(1, 1) * sparseArrayImpl.Get(2, 2) - sparseArrayImpl.Get(1, 2) * sparseArrayImpl.Get(2, 1);
                        u1 = sparseArrayImpl.Get(0, 0) * u2;
                        u2 = sparseArrayImpl.Get(1, 0) * sparseArrayImpl.Get(2, 2) - sparseArrayImpl.Get(1, 2) * sparseArrayImpl.Get(2, 0);
                        u0 = u1 - sparseArrayImpl.Get(0, 1) * u2;
                        u1 = sparseArrayImpl.Get(1, 0) * sparseArrayImpl.Get(2, 1) - sparseArrayImpl.Get(1, 1) * sparseArrayImpl.Get(2, 0);
                        // Example: for [[2,0,1],[1,3,0],[0,1,4]], u2=12 gives u1=24; u2=4 with
                        // a01=0 gives u0=24; u1=1·1−3·0=1, and the result is 1·1+24=25.
                        return sparseArrayImpl.Get(0, 2) * u1 + u0;
                    }
                }
                // For sizes of 4 or more, elimination replaces the closed forms, whose number of
                // terms grows quickly with size.
                return GaussCSR(sparseArrayImpl); // gaussian algorithsm: generalized version for any size of the matrix
            }
            else
            {
                // Reached only when the input is not a SparseNumArray2. It repeats the same size
                // cases for the other storage type.
                SparseDoubleArray sparseArrayImpl1 = inputArray as SparseDoubleArray; // try CSC
                if (null != sparseArrayImpl1)
                {
                    sparseArrayImpl1.CheckZeroSize();
                    sparseArrayImpl1.CheckDim();
                    int size = sparseArrayImpl1.sizedim0;
                    if (size != sparseArrayImpl1.sizedim1)
                        throw new System.ArgumentException(ArrayExceptStrings.arrayNotSquare);
                    if (size == 1)
                        return (sparseArrayImpl1.Get(0, 0));
                    if (size == 2)
                    {
                        double ad = sparseArrayImpl1.Get(0, 0) * sparseArrayImpl1.Get(1, 1);
                        double bc = sparseArrayImpl1.Get(1, 0) * sparseArrayImpl1.Get(0, 1);
                        double det = ad - bc;
                        return det;
                    }
                    if (size == 3)
                    {
                        double u0, u1, u2;
                        {
                            u2 = sparseArrayImpl1.Get(1, 1) * sparseArrayImpl1.Get(2, 2) - sparseArrayImpl1.Get(1, 2) * sparseArrayImpl1.Get(2, 1);
                            u1 = sparseArrayImpl1.Get(0, 0) * u2;
                            u2 = sparseArrayImpl1.Get(1, 0) * sparseArrayImpl1.Get(2, 2) - sparseArrayImpl1.Get(1, 2) * sparseArrayImpl1.Get(2, 0);
                            u0 = u1 - sparseArrayImpl1.Get(0, 1) * u2;
                            u1 = sparseArrayImpl1.Get(1, 0) * sparseArrayImpl1.Get(2, 1) - sparseArrayImpl1.Get(1, 1) * sparseArrayImpl1.Get(2, 0);
                            return sparseArrayImpl1.Get(0, 2) * u1 + u0;
                        }
                    }
                    return GaussCSC(sparseArrayImpl1); // gaussian algorithsm: generalized version for any size of the matrix
                }
                // Any input that is neither of the two supported sparse types cannot get a
                // determinant here.
                throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
            }
        }
        public virtual INumArray<double> Inv(INumArray<double> inputArray)
        {
            throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        public virtual INumArray<double> Mean(INumArray<double> inputArray, DimOp dim) { throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse); }
        public virtual INumArray<double> Var(INumArray<double> inputArray, DimOp dim) { throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse); }
        public virtual INumArray<double> VarN(INumArray<double> inputArray, DimOp dim) { throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse); }
        public virtual INumArray<double> Std(INumArray<double> inputArray, DimOp dim) { throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse); }
        public virtual INumArray<double> Median(INumArray<double> inputArray, DimOp dim)
        {
            throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        public virtual double Median(INumArray<double> inputArray)
        {
            throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        /// <summary>
        /// The input is expected to derive from SparseStorage, because MeanImpl reads its val and
        /// size fields directly.
        /// </summary>
        public virtual double Mean(INumArray<double> inputArray)
        {
            SparseStorage sparseArrayImpl = inputArray as SparseStorage;
            return MeanImpl(sparseArrayImpl);
        }
        public virtual double Var(INumArray<double> inputArray)
        {
            SparseStorage sparseArrayImpl = inputArray as SparseStorage;
            sparseArrayImpl.CheckZeroSize();
            // A single element has zero variance. Returning early also avoids dividing by N-1 = 0
            // in VarWrapper.
            if (sparseArrayImpl.NumElements == 1)
                return 0;
            // N counts every element, stored or not, so the sample variance divides by (total
            // elements − 1).
            int N = sparseArrayImpl.sizedim1 * sparseArrayImpl.sizedim0;
            return VarWrapper(sparseArrayImpl, (N - 1));
        }


        /// <summary>
        /// Gives the population variance by dividing by N instead of N-1. A single element again
        /// gives 0.
        /// </summary>
        public virtual double VarN(INumArray<double> inputArray)
        {
            SparseStorage sparseArrayImpl = inputArray as SparseStorage;
            sparseArrayImpl.CheckZeroSize();
            if (sparseArrayImpl.NumElements == 1)
                return 0;
            int N = sparseArrayImpl.sizedim1 * sparseArrayImpl.sizedim0;
            return VarWrapper(sparseArrayImpl, (N));
        }
        /// <summary>
        /// Takes the square root of Var, so this is the sample standard deviation (divisor N-1).
        /// </summary>
        public virtual double Std(INumArray<double> inputArray)
        {
            return Math.Sqrt(Var(inputArray));
        }
    }
    #endregion

    #region class to implement the shortened interface for sparse float arrays/matrices
    /// <summary>
    /// Float version of SparseDoubleOps with the same algorithms. Products and sums of squares are
    /// formed in double and cast back to float, which limits the rounding that intermediate float
    /// results would add.
    /// </summary>
    internal class SparseSingleOps : IMelvaraInternalOps<float, float, float>, IMelvaraInternalMatrixOps<float, float, float>
    {
        #region calculations internal to class
        /// <summary>
        /// Sum of stored values over the total element count, the same as the double MeanImpl. The
        /// count is cast to float before dividing.
        /// </summary>
        static float MeanImpl(SparseArrayBaseSingle sparseArrayImpl)
        {
            sparseArrayImpl.CheckZeroSize(); // check if empty and throw the exception if yes
            float acc = 0;
            int cellCount = sparseArrayImpl.CountCells;
            for (int i=0; i<cellCount; i++ ) acc += sparseArrayImpl.val[i];
            return (acc / (float)(sparseArrayImpl.sizedim1*sparseArrayImpl.sizedim0)) ;
        }

        static float VarWrapper(SparseArrayBaseSingle sparseArrayImpl, float denom) // denom is [N-1] or [N]
        {
            float mean_ = MeanImpl(sparseArrayImpl);
            float acc = 0;
            int cellCount = sparseArrayImpl.CountCells;
            for (int i = 0; i < cellCount; i++)
            {
                // Each squared deviation is computed in double, but acc is rounded to float after
                // every addition. Precision is therefore limited by the float running sum.
                double sum = (sparseArrayImpl.val[i] - mean_);
                acc = (float)(sum * sum + acc);
            }
            double minus_m = -mean_;
            int n = (sparseArrayImpl.sizedim1 * sparseArrayImpl.sizedim0) - cellCount; // count of zero elements
            // n·mean² plus acc is formed in double, rounded to float, then divided by denom. The
            // float result of that division is returned.
            return ((float) ((float)((float)n * (minus_m * minus_m) + acc) / denom));
        }

        /// <summary>
        /// The same elimination as the double GaussCSC, but it runs on a CscSingleGaussElimination
        /// in float arithmetic. The ratio d and the diagonal product therefore round at float
        /// precision.
        /// </summary>
        static float GaussCSC(CscSingleArray sparseArrayImpl)
        {
            CscSingleGaussElimination workingCopy = new CscSingleGaussElimination(sparseArrayImpl); // working copy of the input
            int j, k;
            float sgn = 1;
            for (int i = 0; i < sparseArrayImpl.sizedim1 - 1; i++)
            {// sizedim1 is always the same as sizedim0
                if (workingCopy.Get(i, i) == 0)
                {
                    for (j = i + 1; j < sparseArrayImpl.sizedim0; j++)
                        if (workingCopy.Get(j, i) != 0)
                            break;
                    if (j < sparseArrayImpl.sizedim0)
                    {// found a row with non-zero element in the corresponging column
                        workingCopy.SwapRows(i, j);
                        sgn = -sgn;
                    }
                }
                if (workingCopy.Get(i, i) != 0)
                {
                    for (k = i + 1; k < sparseArrayImpl.sizedim0; k++)
                    {
                        if (workingCopy.Get(k, i) != 0)
                        {
                            float d = workingCopy.Get(k, i) / workingCopy.Get(i, i);
                            workingCopy.AddScaled(i, -d, k); // scaled sum of rows following the pivot row
                        } // end if
                    } // end for
                } // end if
                else
                    return 0; // it have been the singular matrix
            } // end for
            for (k = 0; k < workingCopy.sizedim0; k++)
                sgn *= workingCopy.Get(k, k);
            return sgn;
        }

        /// <summary>
        /// The float elimination for SparseNumArray inputs, matching GaussCSR step by step.
        /// </summary>
        static float GaussCSR(SparseNumArray sparseArrayImpl)
        {
            CsrSingleGaussElimination workingCopy = new CsrSingleGaussElimination(sparseArrayImpl); // working copy of the input
            int j, k;
            float sgn = 1;
            for (int i = 0; i < sparseArrayImpl.sizedim1 - 1; i++)
            {// sizedim1 is always the same as sizedim0
                if (workingCopy.Get(i, i) == 0)
                {
                    for (j = i + 1; j < sparseArrayImpl.sizedim0; j++)
                        if (workingCopy.Get(j, i) != 0)
                            break;
                    if (j < sparseArrayImpl.sizedim0)
                    {// found a row with non-zero element in the corresponging column
                        workingCopy.SwapRows(i, j);
                        sgn = -sgn;
                    }
                }
                if (workingCopy.Get(i, i) != 0)
                {
                    for (k = i + 1; k < sparseArrayImpl.sizedim0; k++)
                    {
                        if (workingCopy.Get(k, i) != 0)
                        {
                            float d = workingCopy.Get(k, i) / workingCopy.Get(i, i);
                            workingCopy.AddScaled(i, -d, k); // scaled sum of rows following the pivot row
                        } // end if
                    } // end for
                } // end if
                else
                    return 0; // it have been the singular matrix
            } // end for
            for (k = 0; k < workingCopy.sizedim0; k++)
                sgn *= workingCopy.Get(k, k);
            return sgn;
        }

        #endregion

        /// <summary>
        /// As in the double class, only p == 2 is supported, and it means the Frobenius norm.
        /// </summary>
        public virtual float VectorNorm(INumArray<float> inputArray, double p)
        {
            if (p==2)
                return FrobeniusNorm(inputArray);
            else
                throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        public virtual float OneNorm(INumArray<float> inputArray)
        {
            throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        public virtual float InfinityNorm(INumArray<float> inputArray)
        {
            throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        public virtual float FrobeniusNorm(INumArray<float> inputArray)
        {
            SparseArrayBaseSingle sparseArrayImpl = inputArray as SparseArrayBaseSingle;
            System.Diagnostics.Debug.Assert(sparseArrayImpl != null);
            sparseArrayImpl.CheckZeroSize();
            float acc = 0;
            int valueCount = sparseArrayImpl.val.Count;
            for (int i = 0; i < valueCount; i++)
            {
                // Each square is formed in double and added, and acc is then rounded to float. The
                // square root is taken in double and cast at the end.
                double d = sparseArrayImpl.val[i];
                acc = (float)(d * d + acc);
            }
            return (float)System.Math.Sqrt(acc);
        }
        public virtual float NegInfinityNorm(INumArray<float> inputArray)
        {
            throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        /// <summary>
        /// Same dispatch as the double Det, trying SparseNumArray first and CscSingleArray second.
        /// Matrices of size 4 and above go to float Gauss elimination, whose arithmetic stays in
        /// float.
        /// </summary>
        public virtual float Det(INumArray<float> inputArray)
        {
            SparseNumArray sparseArrayImpl = inputArray as SparseNumArray;
            if (null != sparseArrayImpl)
            {
                sparseArrayImpl.CheckZeroSize(); // check if empty and throw the exception if yes
                sparseArrayImpl.CheckDim(); // check if 2D and throw the exception if not
                int size = sparseArrayImpl.sizedim0;
                if (size != sparseArrayImpl.sizedim1)
                    throw new System.ArgumentException(ArrayExceptStrings.arrayNotSquare);
                if (size == 1)
                    return (sparseArrayImpl.Get(0, 0));
                if (size == 2)
                {
                    // Casting one factor to double makes each product double, so a00·a11 and
                    // a01·a10 are not rounded to float before the subtraction.
                    double ad = (double)sparseArrayImpl.Get(1, 1) * sparseArrayImpl.Get(0, 0);
                    double bc = sparseArrayImpl.Get(0, 1);
                    return (float)(ad - bc * sparseArrayImpl.Get(1, 0));
                }
                if (size == 3)
                {
                    double u0, u1, u2;
                    {
                        // Each 2×2 minor is formed in double, and the cofactor sum is rounded to
                        // float only once at the return.
                        u2 = (double)sparseArrayImpl.Get(1, 1) * sparseArrayImpl.Get(2, 2) - (double)sparseArrayImpl.Get(1, 2) * sparseArrayImpl.Get(2, 1);
                        u1 = sparseArrayImpl.Get(0, 0) * u2;
                        u2 = (double)sparseArrayImpl.Get(1, 0) * sparseArrayImpl.Get(2, 2) - (double)sparseArrayImpl.Get(1, 2) * sparseArrayImpl.Get(2, 0);
                        u0 = u1 - sparseArrayImpl.Get(0, 1) * u2;
                        u1 = (double)sparseArrayImpl.Get(1, 0) * sparseArrayImpl.Get(2, 1) - (double)sparseArrayImpl.Get(1, 1) * sparseArrayImpl.Get(2, 0);
                        return (float)(sparseArrayImpl.Get(0, 2) * u1 + u0);
                    }
                }
                return GaussCSR(sparseArrayImpl); // gaussian algorithsm: generalized version for any size of the matrix
            }
            else
            {
                CscSingleArray sparseArrayImpl1 = inputArray as CscSingleArray; // try CSC
                if (null != sparseArrayImpl1)
                {
                    sparseArrayImpl1.CheckZeroSize(); // check if empty and throw the exception if yes
                    sparseArrayImpl1.CheckDim(); // check if 2D and throw the exception if not
                    int size = sparseArrayImpl1.sizedim0;
                    if (size != sparseArrayImpl1.sizedim1)
                        throw new System.ArgumentException(ArrayExceptStrings.arrayNotSquare);
                    if (size == 1)
                        return (sparseArrayImpl1.Get(0, 0));
                    if (size == 2)
                    {
                        double ad = (double)sparseArrayImpl1.Get(0, 0) * sparseArrayImpl1.Get(1, 1);
                        double bc = (double)sparseArrayImpl1.Get(1, 0) * sparseArrayImpl1.Get(0, 1);
                        return (float)(ad - bc);
                    }
                    if (size == 3)
                    {
                        double u0, u1, u2;
                        {
                            u2 = (double)sparseArrayImpl1.Get(1, 1) * sparseArrayImpl1.Get(2, 2) - (double)sparseArrayImpl1.Get(1, 2) * sparseArrayImpl1.Get(2, 1);
                            u1 = sparseArrayImpl1.Get(0, 0) * u2;
                            u2 = (double)sparseArrayImpl1.Get(1, 0) * sparseArrayImpl1.Get(2, 2) - (double)sparseArrayImpl1.Get(1, 2) * sparseArrayImpl1.Get(2, 0);
                            u0 = u1 - sparseArrayImpl1.Get(0, 1) * u2;
                            u1 = (double)sparseArrayImpl1.Get(1, 0) * sparseArrayImpl1.Get(2, 1) - (double)sparseArrayImpl1.Get(1, 1) * sparseArrayImpl1.Get(2, 0);
                            return (float)(sparseArrayImpl1.Get(0, 2) * u1 + u0);
                        }
                    }
                    // Larger CscSingleArray matrices use float elimination, so their result is
                    // less precise than the double-based closed forms for sizes 2 and 3.
                    return GaussCSC(sparseArrayImpl1); // gaussian algorithsm: generalized version for any size of the matrix
                }
                throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
            }
        }
        public virtual INumArray<float> Inv(INumArray<float> inputArray)
        {
            throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        public virtual INumArray<float> Mean(INumArray<float> inputArray, DimOp dim) { throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse); }
        public virtual INumArray<float> Var(INumArray<float> inputArray, DimOp dim) { throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse); }
        public virtual INumArray<float> VarN(INumArray<float> inputArray, DimOp dim) { throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse); }
        public virtual INumArray<float> Std(INumArray<float> inputArray, DimOp dim) { throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse); }
        public virtual INumArray<float> Median(INumArray<float> inputArray, DimOp dim)
        {
            throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        public virtual float Median(INumArray<float> inputArray)
        {
            throw new System.NotImplementedException(ArrayExceptStrings.notImplForSparse);
        }
        public virtual float Mean(INumArray<float> inputArray)
        {
            SparseArrayBaseSingle sparseArrayImpl = inputArray as SparseArrayBaseSingle;
            return MeanImpl(sparseArrayImpl);
        }
        /// <summary>
        /// The sample variance in float, with the same single-element guard as the double class,
        /// and divisor N-1 passed to VarWrapper.
        /// </summary>
        public virtual float Var(INumArray<float> inputArray)
        {
            SparseArrayBaseSingle sparseArrayImpl = inputArray as SparseArrayBaseSingle;
            sparseArrayImpl.CheckZeroSize();
            if (sparseArrayImpl.NumElements == 1)
                return 0;
            int N = sparseArrayImpl.sizedim1 * sparseArrayImpl.sizedim0;
            return VarWrapper(sparseArrayImpl, (N - 1));
        }


        /// <summary>
        /// The population variance in float with divisor N. A single element gives 0.
        /// </summary>
        public virtual float VarN(INumArray<float> inputArray)
        {
            SparseArrayBaseSingle sparseArrayImpl = inputArray as SparseArrayBaseSingle;
            sparseArrayImpl.CheckZeroSize();
            if (sparseArrayImpl.NumElements == 1)
                return 0;
            int N = sparseArrayImpl.sizedim1 * sparseArrayImpl.sizedim0;
            return VarWrapper(sparseArrayImpl, (N));
        }
        /// <summary>
        /// The square root of the sample variance, computed in double and cast to float.
        /// </summary>
        public virtual float Std(INumArray<float> inputArray)
        {
            return (float) Math.Sqrt(Var(inputArray));
        }
    }
    #endregion

}
