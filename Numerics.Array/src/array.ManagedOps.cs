/*
 * Routes the float and int versions of determinants, inverses, norms, variance and row or column
 * statistics through double code: each copies its input into a DenseMatrix, calls the double
 * routine and, for float callers, narrows the result back into a DenseSingleArray, while int
 * callers keep the double result. DoubleMatrixOps.Reduce turns one scalar statistic of
 * DoubleArrayOperations into a per-row or per-column vector by slicing the matrix line by line.
 * ElementwiseLoops holds the element loops shared by the double and float elementwise ops, after
 * checking that input and output element counts agree.
 */
using System;
using Numerics.Array;

/// <summary>
/// The LAPACK determinant and inverse of float and int matrices: Determinant and Inverse on a
/// double copy.
/// </summary>
internal static partial class Module1
{
    internal static float FastDet(DenseSingleArray arrayImpl)
    {
        // The determinant is computed in double and narrowed to float only at the end.
        return (float)Determinant(new DenseMatrix((IArrayBase)arrayImpl));
    }

    internal static INumArray<float> FastInv(DenseSingleArray arrayImpl)
    {
        // The double inverse is copied back into a float array, so its values are rounded to float
        // precision.
        return new DenseSingleArray((IArrayBase)Inverse(new DenseMatrix((IArrayBase)arrayImpl)));
    }

    internal static double FastDet(IndicatorMatrix arrayImpl)
    {
        // Int input gives a double determinant, since its value need not be an integer after LU
        // factorisation in floating point.
        return Determinant(new DenseMatrix((IArrayBase)arrayImpl));
    }

    internal static INumArray<double> FastInv(IndicatorMatrix arrayImpl)
    {
        return Inverse(new DenseMatrix((IArrayBase)arrayImpl));
    }
}

namespace Numerics.Array
{
    // The managed halves of the dense ops in array.cs. Each computation is written once, for
    // double (DoubleArrayOperations, DoubleMatrixOps): the float and int ops copy their input
    // into a DenseMatrix and hand it on, narrowing the result back to float where the float
    // interface asks for it. The elementwise loops are written once for any element type.

    internal partial class FloatStatisticsOps
    {
        private static DenseMatrix AsDouble(DenseSingleArray arrayImpl)
        {
            // A fresh double copy each call, so the float input is never changed by the double
            // routines.
            return new DenseMatrix((IArrayBase)arrayImpl);
        }

        internal static float OneNorm(DenseSingleArray arrayImpl)
        {
            return (float)DoubleArrayOperations.OneNorm(AsDouble(arrayImpl));
        }

        private static float InfinityNorm(DenseSingleArray arrayImpl)
        {
            return (float)DoubleArrayOperations.InfinityNorm(AsDouble(arrayImpl));
        }

        internal static float DetSlow(DenseSingleArray arrayImpl)
        {
            return (float)DoubleArrayOperations.DetSlow(AsDouble(arrayImpl));
        }

        internal static INumArray<float> InvSlow(DenseSingleArray arrayImpl)
        {
            return new DenseSingleArray((IArrayBase)DoubleArrayOperations.InvSlow(AsDouble(arrayImpl)));
        }

        private static float VarWrapper(DenseSingleArray arrayImpl, float normTerm)
        {
            // normTerm is widened to double for the call and the variance narrowed back to float.
            return (float)DoubleArrayOperations.VarWrapper(AsDouble(arrayImpl), normTerm);
        }

        internal static float VectorTwoNorm(DenseSingleArray arrayImpl)
        {
            return (float)DoubleArrayOperations.VectorTwoNorm(AsDouble(arrayImpl));
        }
    }

    internal partial class IntStatisticsOps
    {
        /// <summary>
        /// The int statistics return double and need no narrowing step.
        /// </summary>
        private static double OneNorm(IndicatorMatrix arrayImpl)
        {
            return DoubleArrayOperations.OneNorm(new DenseMatrix((IArrayBase)arrayImpl));
        }

        private static double InfinityNorm(IndicatorMatrix arrayImpl)
        {
            return DoubleArrayOperations.InfinityNorm(new DenseMatrix((IArrayBase)arrayImpl));
        }

        internal static double DetSlow(IndicatorMatrix arrayImpl)
        {
            return DoubleArrayOperations.DetSlow(new DenseMatrix((IArrayBase)arrayImpl));
        }

        internal static INumArray<double> InvSlow(IndicatorMatrix arrayImpl)
        {
            return DoubleArrayOperations.InvSlow(new DenseMatrix((IArrayBase)arrayImpl));
        }

        private static double VarWrapper(IndicatorMatrix arrayImpl, double normTerm)
        {
            return DoubleArrayOperations.VarWrapper(new DenseMatrix((IArrayBase)arrayImpl), normTerm);
        }
    }

    internal partial class DoubleMatrixOps
    {
        /// <summary>
        /// One shared instance supplies the method groups passed to Reduce as statistic delegates.
        /// </summary>
        private static readonly DoubleArrayOperations Ops = new DoubleArrayOperations();

        /// <summary>
        /// The statistic of each row (DimOne, and DimNum) as a column, or of each column (DimTwo)
        /// as a row, of a two-dimensional array.
        /// </summary>
        internal static DenseMatrix Reduce(DenseMatrix arrayImpl, DimOp dim, Func<INumArray<double>, double> statistic)
        {
            // Reduce works only on two-dimensional arrays, which CheckDim is called to enforce
            // before sizedim0 and sizedim1 are read.
            arrayImpl.CheckDim();
            // Only DimTwo reduces columns; DimOne, DimNum and any other value reduce rows.
            bool columns = dim == DimOp.DimTwo;
            int count = columns ? arrayImpl.sizedim1 : arrayImpl.sizedim0;
            // Example: a 3 x 4 matrix with DimTwo gives a 1 x 4 row, each entry the statistic of
            // one 3-element column; with DimOne it gives a 3 x 1 column of 4-element row
            // statistics.
            DenseMatrix result = columns ? new DenseMatrix(1, count) : new DenseMatrix(count, 1);
            for (int i = 0; i < count; i++)
            {
                // GetSlice bounds are inclusive, so 0 to sizedim0 - 1 spans a whole column and i
                // to i a single line.
                IArray<double> line = columns ? arrayImpl.GetSlice(0, arrayImpl.sizedim0 - 1, i, i) : arrayImpl.GetSlice(i, i, 0, arrayImpl.sizedim1 - 1);
                // result is one row or one column, so the linear index i is also the line number.
                result.Set(i, statistic((INumArray<double>)line));
            }
            return result;
        }

        internal static INumArray<double> Mean(DenseMatrix arrayImpl, DimOp dim)
        {
            return Reduce(arrayImpl, dim, Ops.Mean);
        }

        internal static INumArray<double> Median(DenseMatrix arrayImpl, DimOp dim)
        {
            return Reduce(arrayImpl, dim, Ops.Median);
        }

        internal static INumArray<double> Var(DenseMatrix arrayImpl, DimOp dim)
        {
            return Reduce(arrayImpl, dim, Ops.Var);
        }

        internal static INumArray<double> VarN(DenseMatrix arrayImpl, DimOp dim)
        {
            return Reduce(arrayImpl, dim, Ops.VarN);
        }

        internal static INumArray<double> Std(DenseMatrix arrayImpl, DimOp dim)
        {
            return Reduce(arrayImpl, dim, Ops.Std);
        }
    }

    internal partial class FloatMatrixOps
    {
        private static INumArray<float> AsFloat(INumArray<double> result)
        {
            return new DenseSingleArray((IArrayBase)result);
        }

        private static DenseMatrix AsDouble(DenseSingleArray arrayImpl)
        {
            return new DenseMatrix((IArrayBase)arrayImpl);
        }

        private static INumArray<float> Mean(DenseSingleArray arrayImpl, DimOp dim)
        {
            return AsFloat(DoubleMatrixOps.Mean(AsDouble(arrayImpl), dim));
        }

        private static INumArray<float> Median(DenseSingleArray arrayImpl, DimOp dim)
        {
            return AsFloat(DoubleMatrixOps.Median(AsDouble(arrayImpl), dim));
        }

        private static INumArray<float> Var(DenseSingleArray arrayImpl, DimOp dim)
        {
            return AsFloat(DoubleMatrixOps.Var(AsDouble(arrayImpl), dim));
        }

        private static INumArray<float> VarN(DenseSingleArray arrayImpl, DimOp dim)
        {
            return AsFloat(DoubleMatrixOps.VarN(AsDouble(arrayImpl), dim));
        }

        private static INumArray<float> Std(DenseSingleArray arrayImpl, DimOp dim)
        {
            return AsFloat(DoubleMatrixOps.Std(AsDouble(arrayImpl), dim));
        }
    }

    internal partial class IntMatrixOps
    {
        /// <summary>
        /// Int matrices are copied into double and the double statistic is returned as is.
        /// </summary>
        private static INumArray<double> Mean(IndicatorMatrix arrayImpl, DimOp dim)
        {
            return DoubleMatrixOps.Mean(new DenseMatrix((IArrayBase)arrayImpl), dim);
        }

        private static INumArray<double> Median(IndicatorMatrix arrayImpl, DimOp dim)
        {
            return DoubleMatrixOps.Median(new DenseMatrix((IArrayBase)arrayImpl), dim);
        }

        private static INumArray<double> Var(IndicatorMatrix arrayImpl, DimOp dim)
        {
            return DoubleMatrixOps.Var(new DenseMatrix((IArrayBase)arrayImpl), dim);
        }

        private static INumArray<double> VarN(IndicatorMatrix arrayImpl, DimOp dim)
        {
            return DoubleMatrixOps.VarN(new DenseMatrix((IArrayBase)arrayImpl), dim);
        }

        private static INumArray<double> Std(IndicatorMatrix arrayImpl, DimOp dim)
        {
            return DoubleMatrixOps.Std(new DenseMatrix((IArrayBase)arrayImpl), dim);
        }
    }

    /// <summary>
    /// The elementwise loops of the elementwise ops, for any element type: the output and every
    /// input array have one number of elements, read and written by linear index.
    /// </summary>
    internal static class ElementwiseLoops
    {
        internal static void ApplyArrayArray<T>(IArray<T> inputArray1, IArray<T> inputArray2, IArray<T> outputArray, Func2<T, T, T> f)
        {
            // Only element counts are compared, so a 2 x 3 input with a 3 x 2 output passes and is
            // paired by linear index.
            CheckCount(inputArray1, outputArray);
            CheckCount(inputArray2, outputArray);
            for (int i = 0; i < outputArray.NumElements; i++)
            {
                // Each output element depends only on the inputs at the same index, so the output
                // may be one of the inputs and the op works in place.
                outputArray[i] = f(inputArray1[i], inputArray2[i]);
            }
        }

        internal static void ApplyArrayScalar<T>(IArray<T> inputArray, T arg, IArray<T> outputArray, Func2<T, T, T> f)
        {
            CheckCount(inputArray, outputArray);
            for (int i = 0; i < outputArray.NumElements; i++)
            {
                // arg is applied as the second operand, so non-commutative f such as subtraction
                // computes element minus arg.
                outputArray[i] = f(inputArray[i], arg);
            }
        }

        internal static void ApplyArray<T>(IArray<T> inputArray, IArray<T> outputArray, Func1<T, T> f)
        {
            CheckCount(inputArray, outputArray);
            for (int i = 0; i < outputArray.NumElements; i++)
            {
                outputArray[i] = f(inputArray[i]);
            }
        }

        private static void CheckCount(IArrayBase inputArray, IArrayBase outputArray)
        {
            if (inputArray.NumElements != outputArray.NumElements)
            {
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
            }
        }
    }

    internal partial class DoubleElementwiseOps
    {
        private static void ApplyArrayArray(DenseMatrix inputArray1, DenseMatrix inputArray2, DenseMatrix outputArray, Func2<double, double, double> f)
        {
            // T is inferred as double because DenseMatrix is passed as IArray<double>.
            ElementwiseLoops.ApplyArrayArray(inputArray1, inputArray2, outputArray, f);
        }

        private static void ApplyArrayScalar(DenseMatrix inputArray, double arg, DenseMatrix outputArray, Func2<double, double, double> f)
        {
            ElementwiseLoops.ApplyArrayScalar(inputArray, arg, outputArray, f);
        }

        private static void ApplyArray(DenseMatrix inputArray, DenseMatrix outputArray, Func1<double, double> f)
        {
            ElementwiseLoops.ApplyArray(inputArray, outputArray, f);
        }
    }

    internal partial class FloatElementwiseOps
    {
        private static void ApplyArrayArray(DenseSingleArray inputArray1, DenseSingleArray inputArray2, DenseSingleArray outputArray, Func2<float, float, float> f)
        {
            // The float loop runs in float directly; unlike the statistics, nothing is widened to
            // double here.
            ElementwiseLoops.ApplyArrayArray(inputArray1, inputArray2, outputArray, f);
        }

        private static void ApplyArrayScalar(DenseSingleArray inputArray, float arg, DenseSingleArray outputArray, Func2<float, float, float> f)
        {
            ElementwiseLoops.ApplyArrayScalar(inputArray, arg, outputArray, f);
        }

        private static void ApplyArray(DenseSingleArray inputArray, DenseSingleArray outputArray, Func1<float, float> f)
        {
            ElementwiseLoops.ApplyArray(inputArray, outputArray, f);
        }
    }
}
