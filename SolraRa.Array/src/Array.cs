/*
 * Resolves which implementation type backs each element type, sparse storage format or
 * decomposition interface, and turns failures into ArgumentException carrying a fixed prefix. Each
 * map class builds its dictionary once, in its static constructor, by looking up type names in
 * ArrayLoad.ArrayAssembly. Each map then answers through a plain indexer, so a key that was never
 * added throws KeyNotFoundException. Assembly.GetType returns null for a name the assembly lacks,
 * so a map can hold and hand back null rather than fail when it is built. The helper's two methods
 * throw on every path, so callers use them to rethrow a caught exception in a uniform form.
 */
using System.Collections.Generic;

namespace SolraRa.Array
{
    // exception helper class
    class ArrayExceptionHelper
    {
        /// <summary>
        /// The private constructor keeps the helper from being instantiated elsewhere, since all
        /// its members are static.
        /// </summary>
        private ArrayExceptionHelper() { }

        /// <summary>
        /// Takes the inner exception's message first, then the outer one's, and falls back to the
        /// fixed couldNotCreate text. Only one level of InnerException is inspected. Every branch
        /// throws ArgumentException, so the method never returns normally, and the caught exception
        /// is not attached as the new one's InnerException.
        /// </summary>
        internal static void ThrowInnerCreateException(System.Exception e)
        {
            if (e.InnerException != null && !string.IsNullOrEmpty(e.InnerException.Message))
                throw new System.ArgumentException(couldNotCreateWithExMsg+e.InnerException.Message);
            else if (!string.IsNullOrEmpty(e.Message))
                throw new System.ArgumentException(couldNotCreateWithExMsg+e.Message);
            else  throw new System.ArgumentException(couldNotCreate);
        }

        /// <summary>
        /// Follows the same precedence as ThrowInnerCreateException but uses the
        /// computational-error texts. Only the outer message gets special handling, and every
        /// branch throws.
        /// </summary>
        internal static void ThrowInnerLinearAlgebraException(System.Exception e)
        {
            if (e.InnerException != null && !string.IsNullOrEmpty(e.InnerException.Message))
                throw new System.ArgumentException(compFailWithExMsg+e.InnerException.Message);
            else if (!string.IsNullOrEmpty(e.Message))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(compFailWithExMsg);
                // A message that starts with " is" lacks its subject, so Source is put in front of
                // it. For example, Source "Foo" and Message " is bad" give "Computational error:
                // Foo is bad". The ordinal comparison keeps the check independent of culture. When
                // Source is null, the message is appended as it stands.
                if (e.Message.StartsWith(" is", System.StringComparison.Ordinal)&&e.Source!=null)
                    sb.Append(e.Source);
                sb.Append(e.Message);
                throw new System.ArgumentException(sb.ToString());
            }

            else throw new System.ArgumentException(compFail);
        }



        // error messages
        internal static string couldNotCreate = "The array could not be created from the input object.";
        /// <summary>
        /// The WithExMsg prefixes end in ": " so that the appended exception text follows them
        /// directly.
        /// </summary>
        internal static string couldNotCreateWithExMsg  = "The array could not be created: ";
        internal static string couldNotCallSpMultAcc = "Sparse MultAccum can only be called with a sparse array as input.";
        internal static string compFail = "There was a computational error.";
        internal static string compFailWithExMsg = "Computational error: ";
    }

    /// <summary>
    /// Maps each dense element type (int, float, double, bool, object and Complex) to its
    /// implementation type. The dictionary is built once, on first use of the class.
    /// </summary>
    internal static class TypeToImplMapDense
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static TypeToImplMapDense()
        {
            typeMap = new Dictionary<System.Type, System.Type>();
            // Dictionary.Add throws on a duplicate key. An exception thrown in this static
            // constructor resurfaces as TypeInitializationException on every later use of the
            // class.
            typeMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.IndicatorMatrix"));
            typeMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.DenseSingleArray"));
            typeMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.DenseMatrix"));
            typeMap.Add(typeof(bool), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.DenseBoolMatrix"));
            typeMap.Add(typeof(object), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.DenseMatrix2"));
            typeMap.Add(typeof(System.Numerics.Complex), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.ComplexArrayImpl"));
        }

        /// <summary>
        /// Throws KeyNotFoundException for any element type not listed above. It can return null if
        /// the assembly had no type under the mapped name.
        /// </summary>
        public static System.Type ImplTypeFromDataType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }

    /// <summary>
    /// Maps a managed element type and a storage format to the concrete sparse array
    /// implementation in ArrayLoad.ArrayAssembly, in the same form as TypeToImplMapDense.
    /// </summary>
    internal static class TypeToImplMapSparse
    {
        /// <summary>
        /// rowMap and colMap are keyed by the same five element types, and the storage format
        /// decides which of them answers.
        /// </summary>
        static Dictionary<System.Type, System.Type> rowMap;
        static Dictionary<System.Type, System.Type> colMap;

        static TypeToImplMapSparse()
        {
            rowMap = new Dictionary<System.Type, System.Type>();
            rowMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.of"));
            rowMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.CsrSingleGaussElimination"));
            rowMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.CsrDoubleGaussElimination"));
            rowMap.Add(typeof(bool), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.ConcreteSparseBoolMatrix2"));
            rowMap.Add(typeof(object), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.SparseMatrix2"));
            colMap = new Dictionary<System.Type, System.Type>();
            colMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.ConcreteCompressedSparseArray"));
            colMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.CscSingleGaussElimination"));
            colMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.SparseMatrix4"));
            colMap.Add(typeof(bool), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.ConcreteSparseBoolMatrix"));
            colMap.Add(typeof(object), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.ConcreteSparseMatrix"));
        }

        public static System.Type ImplTypeFromDataType(System.Type dataType, SparseStorageFormat storageFormat)
        {
            // Only ColumnCompressed selects colMap, and any other SparseStorageFormat value reads
            // rowMap. Complex has no entry in either map, so it throws KeyNotFoundException.
            return storageFormat == SparseStorageFormat.ColumnCompressed ? colMap[dataType] : rowMap[dataType];
        }
    }

    /// <summary>
    /// Keyed by closed generic interface types rather than element types, so a caller passes, for
    /// example, typeof(ILU&lt;double&gt;) and gets back the type mapped to it.
    /// </summary>
    internal static class InterfaceToImplMapLinearAlgebra
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static InterfaceToImplMapLinearAlgebra()
        {

            typeMap = new Dictionary<System.Type, System.Type>();
            typeMap.Add(typeof(ISVD<float>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.SvdFloat"));
            typeMap.Add(typeof(ISVD<double>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.SvdDecomposition"));
            typeMap.Add(typeof(ILU<float>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.FloatLUDecomposition"));
            typeMap.Add(typeof(ILU<double>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.DoubleLUDecomposition"));
            typeMap.Add(typeof(IQR<float>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.SingleQRDecomposition"));
            typeMap.Add(typeof(IQR<double>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.DoubleQRDecomposition"));
            typeMap.Add(typeof(ICholesky<float>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.FloatCholeskyDecomposition"));
            typeMap.Add(typeof(ICholesky<double>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.DoubleCholeskyDecomposition"));
            typeMap.Add(typeof(ISchur<float>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.SingleSchurDecomposition"));
            typeMap.Add(typeof(ISchur<double>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.DoubleSchurDecomposition"));
            typeMap.Add(typeof(ISymEigen<float>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.SymEigenFloat"));
            typeMap.Add(typeof(ISymEigen<double>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.SymEigenDouble"));
            // Only the asymmetric eigen interface is keyed on Complex. The three sparse interfaces
            // below have double entries only, so asking for their float forms throws
            // KeyNotFoundException.
            typeMap.Add(typeof(IAsymEigen<System.Numerics.Complex>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.AsymEigen"));
            typeMap.Add(typeof(ILeastSquares<float>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.LeastSquaresFloat"));
            typeMap.Add(typeof(ILeastSquares<double>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.LeastSquaresDouble"));
            typeMap.Add(typeof(IMatrixScaling<float>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.MatrixScalingFloat"));
            typeMap.Add(typeof(IMatrixScaling<double>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.MatrixScalingDouble"));
            typeMap.Add(typeof(ISparseCholesky<double>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.MklPardisoCholesky"));
            typeMap.Add(typeof(ISparseSVD<double>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.SparseLanczosSvd"));
            typeMap.Add(typeof(ISparseLU<double>), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.PardisoSolver"));
            
        }

        /// <summary>
        /// Despite the parameter name, the argument must be an interface type such as
        /// typeof(IQR&lt;float&gt;), not an element type.
        /// </summary>
        public static System.Type ImplTypeFromInterfaceType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }


    /// <summary>
    /// Looks up array operations by element type. Unlike the dense map, this one has no bool or
    /// object entry.
    /// </summary>
    internal static class TypeToImplArrayOps
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static TypeToImplArrayOps()
        {
            typeMap = new Dictionary<System.Type, System.Type>();
            // The int entry pairs with double, and float pairs with float.
            typeMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.IntArrayOps"));
            typeMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.FloatArrayOps"));
            typeMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.DoubleArrayOps"));
            typeMap.Add(typeof(System.Numerics.Complex), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.ComplexArrayOps"));
        }

        public static System.Type ImplTypeFromDataType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }

    /// <summary>
    /// Looks up matrix operations by element type. The Complex entry is named under SolraRa.Array
    /// while the others use Numerics.Array, but all names are resolved against
    /// ArrayLoad.ArrayAssembly alike.
    /// </summary>
    internal static class TypeToImplMatrixOps
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static TypeToImplMatrixOps()
        {
            typeMap = new Dictionary<System.Type, System.Type>();
            typeMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.IntMatrixOps"));
            typeMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.FloatMatrixOps"));
            typeMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.DoubleMatrixOps"));
            typeMap.Add(typeof(System.Numerics.Complex), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.ComplexMatrixOps"));
        }


        public static System.Type ImplTypeFromDataType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }

    /// <summary>
    /// Only int, float and double have sparse operation entries, so Complex and other element types
    /// throw KeyNotFoundException.
    /// </summary>
    internal static class TypeToImplSparseMatrixOps
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static TypeToImplSparseMatrixOps()
        {
            typeMap = new Dictionary<System.Type, System.Type>();
            // The verbatim string keeps the backslash before the comma, which GetType's type-name
            // syntax reads as an escaped comma rather than as the start of an assembly name.
            typeMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.SparseMatrixOps<int\,double>"));
            typeMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.SparseSingleOps"));
            typeMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.SparseDoubleOps"));
        }

        public static System.Type ImplTypeFromDataType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }

    /// <summary>
    /// Looks up elementwise operations for dense arrays, likewise limited to int, float and double.
    /// </summary>
    internal static class TypeToImplDenseElementOps
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static TypeToImplDenseElementOps()
        {
            typeMap = new Dictionary<System.Type, System.Type>();
            typeMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.DenseElementwiseOps<int\,double>"));
            typeMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.FloatElementwiseOps"));
            typeMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.DoubleElementwiseOps"));
        }

        public static System.Type ImplTypeFromDataType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }

    /// <summary>
    /// Looks up dense operations for int, float, double and Complex. As in the matrix-ops map, the
    /// Complex entry is named under SolraRa.Array.
    /// </summary>
    internal static class TypeToImplDenseOps
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static TypeToImplDenseOps()
        {
            typeMap = new Dictionary<System.Type, System.Type>();
            typeMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.IntStatisticsOps"));
            typeMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.FloatStatisticsOps"));
            typeMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType("Numerics.Array.DoubleArrayOperations"));
            typeMap.Add(typeof(System.Numerics.Complex), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.ComplexOps"));
        }

        public static System.Type ImplTypeFromDataType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }
}
