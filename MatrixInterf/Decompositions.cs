/*
 * Contracts for dense and sparse factorizations and related matrix queries, built on the INumArray
 * and ISparseNumArray types of the array interfaces. Most take their matrix through Decompose,
 * Init or Initialize and then expose results as INumArray properties or solve methods; ISVD
 * declares nothing, and IMatrixScaling only exposes results.
 */
namespace MatrixInterf
{
    public interface ISVD<TYPE> { }

    public interface ILU<TYPE>
    {
        void Decompose(INumArray<TYPE> A);
        int Rank();
        /// <summary>
        /// Rank comes in two forms, one with a tolerance of the element type.
        /// </summary>
        int Rank(TYPE tolerance);
        INumArray<TYPE> LU { get; }
        INumArray<TYPE> PermMatrix { get; }
        INumArray<TYPE> Inv();
        INumArray<TYPE> Solve(INumArray<TYPE> B);
    }

    public interface IQR<TYPE>
    {
        void Decompose(INumArray<TYPE> A);
        INumArray<TYPE> RFactor { get; }
        /// <summary>
        /// A plain int array, unlike ILU's PermMatrix, which is an INumArray.
        /// </summary>
        int[] PermVector { get; }
        TYPE AbsDet();
        int Rank(TYPE tolerance);
        int Rank();
        INumArray<TYPE> LSSolve(INumArray<TYPE> B);
    }

    /// <summary>
    /// The name the implementation's QR classes give the IQR contract.
    /// </summary>
    public interface IQRDecomposition<TYPE> : IQR<TYPE> { }

    public interface ICholesky<TYPE>
    {
        INumArray<TYPE> U { get; }
        void Decompose(INumArray<TYPE> A);
        INumArray<TYPE> Solve(INumArray<TYPE> B);
    }

    public interface ISchur<TYPE>
    {
        void Decompose(INumArray<TYPE> A);
        INumArray<TYPE> UFactor { get; }
        INumArray<TYPE> RFactor { get; }
    }

    public interface ISymEigen<TYPE>
    {
        void Decompose(IArray<TYPE> A, IArray<TYPE> B, int numEigenvalues, bool computeVectors);
        INumArray<TYPE> D { get; }
        INumArray<TYPE> V { get; }
    }

    public interface IAsymEigen<TYPE>
    {
        /// <summary>
        /// The inputs are fixed to double whatever TYPE is; only the results D and V vary with it.
        /// </summary>
        void Decompose(IArray<double> A, IArray<double> B, bool computeVectors);
        INumArray<TYPE> D { get; }
        INumArray<TYPE> V { get; }
    }

    public interface ILeastSquares<TYPE>
    {
        void Init(INumArray<TYPE> A, bool alwaysUseSVD);
        int Rank();
    }

    public interface IMatrixScaling<TYPE>
    {
        INumArray<TYPE> RowScaling { get; }
        INumArray<TYPE> ColScaling { get; }
        TYPE AbsMax { get; }
        TYPE RowCond { get; }
        TYPE ColCond { get; }
    }

    public interface ISparseCholesky<TYPE>
    {
        /// <summary>
        /// Write-only, so the thread count cannot be read back through this interface.
        /// </summary>
        int NumberOfMKLThreads { set; }
        void Initialize(ISparseNumArray<TYPE> A);
        void SymFactor();
        IArray<TYPE> Solve(IArray<TYPE> B);
    }

    public interface ISparseLU<TYPE>
    {
        int NumberOfMKLThreads { set; }
        void Initialize(ISparseNumArray<TYPE> A);
        void SymFactor();
        IArray<TYPE> Solve(IArray<TYPE> B);
    }

    public interface ISparseSVD<TYPE>
    {
        void Initialize(ISparseNumArray<TYPE> A, int k);
        int Decompose(ISparseNumArray<TYPE> A);
        INumArray<TYPE> LeftSingularVectors { get; }
        INumArray<TYPE> SingularValueMatrix { get; }
        INumArray<TYPE> RightSingularVectors { get; }
        int Count { get; }
        /// <summary>
        /// Read-write settings, unlike the result properties above, which have getters only.
        /// </summary>
        double Tolerance { get; set; }
        bool FullReOrthog { get; set; }
    }
}
