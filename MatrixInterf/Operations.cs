/*
 * Delegates and internal operation interfaces for numeric arrays. Func1 and Func2 are the
 * callbacks ApplyFunc applies to one or two inputs; the IterFunc delegates take long indices and
 * an object of caller data. The operation interfaces carry three type parameters: input element,
 * output element, and the type norms are returned in.
 */
namespace MatrixInterf
{
    /// <summary>
    /// Distinct delegate types, so a System.Func cannot be passed where these are expected without
    /// wrapping it.
    /// </summary>
    public delegate TResult Func1<TArg, TResult>(TArg x);
    public delegate TResult Func2<TArg1, TArg2, TResult>(TArg1 x, TArg2 y);
    public delegate void IterFunc1(long index, object data);
    public delegate void IterFunc2(long index1, long index2, object data);
    public delegate bool IterFuncBool1(long index, object data);
    public delegate bool IterFuncBool2(long index1, long index2, object data);

    public interface IMelvaraInternalOps<TIn, TOut, TReal>
    {
        TOut Mean(INumArray<TIn> inputArray);
        TOut Median(INumArray<TIn> inputArray);
        TOut Var(INumArray<TIn> inputArray);
        TOut VarN(INumArray<TIn> inputArray);
        TOut Std(INumArray<TIn> inputArray);
        TOut Det(INumArray<TIn> inputArray);
        INumArray<TOut> Inv(INumArray<TIn> inputArray);
        TReal OneNorm(INumArray<TIn> inputArray);
        TReal InfinityNorm(INumArray<TIn> inputArray);
        TReal NegInfinityNorm(INumArray<TIn> inputArray);
    }

    public interface IMelvaraInternalMatrixOps<TIn, TOut, TReal>
    {
        INumArray<TOut> Mean(INumArray<TIn> inputArray, DimOp dim);
        INumArray<TOut> Median(INumArray<TIn> inputArray, DimOp dim);
        INumArray<TOut> Var(INumArray<TIn> inputArray, DimOp dim);
        INumArray<TOut> VarN(INumArray<TIn> inputArray, DimOp dim);
        INumArray<TOut> Std(INumArray<TIn> inputArray, DimOp dim);
    }

    public interface IMelvaraInternalArrayOps<TIn, TOut, TReal> { }

    public interface IMelvaraInternalElementwise<TIn, TOut>
    {
        /// <summary>
        /// Results go into an outputArray the caller supplies rather than a returned array.
        /// </summary>
        void ApplyFunc(INumArray<TIn> inputArray1, INumArray<TIn> inputArray2, INumArray<TOut> outputArray, Func2<TIn, TIn, TOut> f);
        void ApplyFunc(INumArray<TIn> inputArray, TIn arg, INumArray<TOut> outputArray, Func2<TIn, TIn, TOut> f);
        void ApplyFunc(INumArray<TIn> inputArray, INumArray<TOut> outputArray, Func1<TIn, TOut> f);
    }
}
