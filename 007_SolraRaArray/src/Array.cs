using System.Collections.Generic;

namespace SolraRa.Array
{
    // exception helper class
    class ArrayExceptionHelper
    {
        private ArrayExceptionHelper() { }

        /// <summary>
        /// Always throws an ArgumentException and never returns. Prefers the inner exception's
        /// message, then the outer message, then the fixed text, so callers see the most specific
        /// non-empty text available.
        /// </summary>
        internal static void ThrowInnerCreateException(System.Exception e)
        {
            // An inner exception whose message is null or empty is skipped, and the outer message
            // is used instead.
            if (e.InnerException != null && !string.IsNullOrEmpty(e.InnerException.Message))
                throw new System.ArgumentException(couldNotCreateWithExMsg+e.InnerException.Message);
            else if (!string.IsNullOrEmpty(e.Message))
                throw new System.ArgumentException(couldNotCreateWithExMsg+e.Message);
            else  throw new System.ArgumentException(couldNotCreate);
        }

        /// <summary>
        /// Always throws an ArgumentException and never returns. Uses the same order as
        /// ThrowInnerCreateException, inner message first, then outer, then the fixed text, with
        /// the Source rule for the outer message.
        /// </summary>
        internal static void ThrowInnerLinearAlgebraException(System.Exception e)
        {
            if (e.InnerException != null && !string.IsNullOrEmpty(e.InnerException.Message))
                throw new System.ArgumentException(compFailWithExMsg+e.InnerException.Message);
            else if (!string.IsNullOrEmpty(e.Message))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(compFailWithExMsg);
                // A message starting with " is" reads as a sentence missing its subject, so the
                // exception's Source is put in front of it to complete it; if Source is null the
                // message is appended as it stands.
                if (e.Message.StartsWith(" is", System.StringComparison.Ordinal)&&e.Source!=null)
                    sb.Append(e.Source);
                sb.Append(e.Message);
                throw new System.ArgumentException(sb.ToString());
            }

            else throw new System.ArgumentException(compFail);
        }



        // error messages
        internal static string couldNotCreate = "The array could not be created from the input object.";
        internal static string couldNotCreateWithExMsg  = "The array could not be created: ";
        /// <summary>
        /// Message for a sparse multiply-accumulate called with a non-sparse input.
        /// </summary>
        internal static string couldNotCallSpMultAcc = "Sparse MultAccum can only be called with a sparse array as input.";
        internal static string compFail = "There was a computational error.";
        internal static string compFailWithExMsg = "Computational error: ";
    }

    /// <summary>
    /// Maps a managed element type to the dense array implementation in ArrayLoad.ArrayAssembly.
    /// The map is built once, on first use of the class, by the static constructor. Keys are int,
    /// float, double, bool, object and Complex.
    /// </summary>
    internal static class TypeToImplMapDense
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static TypeToImplMapDense()
        {
            typeMap = new Dictionary<System.Type, System.Type>();
            // GetType returns null when the name is not found in the assembly, and Add still
            // stores that null, so a lookup can succeed and yield null rather than throwing.
            typeMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.Array<int>"));
            typeMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.Array<float>"));
            typeMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.Array<double>"));
            typeMap.Add(typeof(bool), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.ObjArrayImpl<bool>"));
            // The element type is named in C++/CLI syntax ("System::Object ^"), matching the name
            // the native-backed assembly reports for its object instantiation.
            typeMap.Add(typeof(object), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.ObjArrayImpl<System::Object ^>"));
            typeMap.Add(typeof(System.Numerics.Complex), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.ComplexArrayImpl"));
        }

        /// <summary>
        /// Throws KeyNotFoundException for an element type with no entry.
        /// </summary>
        public static System.Type ImplTypeFromDataType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }

    /// <summary>
    /// Maps a decomposition interface, closed over its element type, to its implementation type.
    /// Only the exact closed interfaces listed are keys. Asymmetric eigen uses only Complex, and
    /// the sparse variants use only double.
    /// </summary>
    internal static class InterfaceToImplMapLinearAlgebra
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static InterfaceToImplMapLinearAlgebra()
        {

            typeMap = new Dictionary<System.Type, System.Type>();
            typeMap.Add(typeof(ISVD<float>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.SVDT<float>" ));
            typeMap.Add(typeof(ISVD<double>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.SVDT<double>"));
            typeMap.Add(typeof(ILU<float>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.LUT<float>"));
            typeMap.Add(typeof(ILU<double>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.LUT<double>"));
            typeMap.Add(typeof(IQR<float>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.QRT<float>"));
            typeMap.Add(typeof(IQR<double>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.QRT<double>"));
            typeMap.Add(typeof(ICholesky<float>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.CholeskyT<float>"));
            typeMap.Add(typeof(ICholesky<double>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.CholeskyT<double>"));
            typeMap.Add(typeof(ISchur<float>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.SchurT<float>"));
            typeMap.Add(typeof(ISchur<double>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.SchurT<double>"));
            typeMap.Add(typeof(ISymEigen<float>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.SymEigenT<float>"));
            typeMap.Add(typeof(ISymEigen<double>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.SymEigenT<double>"));
            typeMap.Add(typeof(IAsymEigen<System.Numerics.Complex>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.AsymEigen"));
            typeMap.Add(typeof(ILeastSquares<float>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.LeastSquaresT<float>"));
            typeMap.Add(typeof(ILeastSquares<double>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.LeastSquaresT<double>"));
            typeMap.Add(typeof(IMatrixScaling<float>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.MatrixScalingT<float>"));
            typeMap.Add(typeof(IMatrixScaling<double>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.MatrixScalingT<double>"));
            typeMap.Add(typeof(ISparseCholesky<double>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.SparseCholeskyT<double>"));
            typeMap.Add(typeof(ISparseSVD<double>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.SparseSVDT<double>"));
            typeMap.Add(typeof(ISparseLU<double>), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.SparseLUT<double>"));
            
        }

        /// <summary>
        /// Throws KeyNotFoundException for an interface that was not registered, for example
        /// ISparseLU&lt;float&gt;.
        /// </summary>
        public static System.Type ImplTypeFromInterfaceType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }


    /// <summary>
    /// Maps an element type to its array-ops implementation. Complex uses a separate non-generic
    /// type, and bool and object have no entry.
    /// </summary>
    internal static class TypeToImplArrayOps
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static TypeToImplArrayOps()
        {
            typeMap = new Dictionary<System.Type, System.Type>();
            // The backslash escapes the comma inside the reflection type name, so GetType reads
            // "int,double" as one name rather than splitting it at the comma. The int entry pairs
            // with double, and float pairs with float.
            typeMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.ArrayOps<int\,double>"));
            typeMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.ArrayOps<float\,float>"));
            typeMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.ArrayOps<double\,double>"));
            typeMap.Add(typeof(System.Numerics.Complex), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.ComplexArrayOps"));
        }

        public static System.Type ImplTypeFromDataType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }

    /// <summary>
    /// Maps an element type to its matrix-ops implementation, with the same keys as
    /// TypeToImplArrayOps.
    /// </summary>
    internal static class TypeToImplMatrixOps
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static TypeToImplMatrixOps()
        {
            typeMap = new Dictionary<System.Type, System.Type>();
            typeMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.MatrixOps<int\,double>"));
            typeMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.MatrixOps<float\,float>"));
            typeMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.MatrixOps<double\,double>"));
            typeMap.Add(typeof(System.Numerics.Complex), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.ComplexMatrixOps"));
        }


        public static System.Type ImplTypeFromDataType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }

    /// <summary>
    /// Covers only int, float and double. A Complex lookup throws KeyNotFoundException.
    /// </summary>
    internal static class TypeToImplSparseMatrixOps
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static TypeToImplSparseMatrixOps()
        {
            typeMap = new Dictionary<System.Type, System.Type>();
            typeMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.SparseMatrixOps<int\,double>"));
            typeMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.SparseMatrixOps<float\,float>"));
            typeMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.SparseMatrixOps<double\,double>"));
        }

        public static System.Type ImplTypeFromDataType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }

    /// <summary>
    /// Covers only int, float and double. Complex and the other types have no elementwise entry.
    /// </summary>
    internal static class TypeToImplDenseElementOps
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static TypeToImplDenseElementOps()
        {
            typeMap = new Dictionary<System.Type, System.Type>();
            typeMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.DenseElementwiseOps<int\,double>"));
            typeMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.DenseElementwiseOps<float\,float>"));
            typeMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.DenseElementwiseOps<double\,double>"));
        }

        public static System.Type ImplTypeFromDataType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }

    /// <summary>
    /// Maps an element type to its dense-ops implementation. Complex is handled by ComplexOps.
    /// </summary>
    internal static class TypeToImplDenseOps
    {
        static Dictionary<System.Type, System.Type> typeMap;

        static TypeToImplDenseOps()
        {
            typeMap = new Dictionary<System.Type, System.Type>();
            typeMap.Add(typeof(int), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.DenseOps<int\,double>"));
            typeMap.Add(typeof(float), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.DenseOps<float\,float>"));
            typeMap.Add(typeof(double), ArrayLoad.ArrayAssembly.GetType(@"SolraRa.Array.DenseOps<double\,double>"));
            typeMap.Add(typeof(System.Numerics.Complex), ArrayLoad.ArrayAssembly.GetType("SolraRa.Array.ComplexOps"));
        }

        public static System.Type ImplTypeFromDataType(System.Type dataType)
        {
            return typeMap[dataType];
        }
    }
}
