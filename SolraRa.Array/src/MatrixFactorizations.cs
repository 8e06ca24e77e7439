/*
 * Computes eigenvalues, and optionally eigenvectors, of dense double and float matrices, either
 * for A alone or for the pair (A, B) when B is given. Every class follows the same path: the
 * constructor rejects a null first matrix, then Init gets a solver from LinearAlgebraFactory and
 * calls Decompose once, so each object holds a finished result. D and V build new array wrappers
 * around the solver's results on each read. The auto-dispatch classes use TestSymmetric to pick a
 * symmetric or non-symmetric solver and return object, so callers must check the runtime type. Any
 * exception from the factory or Decompose is passed to
 * ArrayExceptionHelper.ThrowInnerLinearAlgebraException.
 */
using System;
using System.Numerics;

namespace SolraRa.Array
{
    /// <summary>
    /// Decides symmetry with a relative tolerance on the Frobenius norm rather than exact equality,
    /// so round-off in a nearly symmetric matrix still counts as symmetric.
    /// </summary>
    internal static class TestSymmetric
    {
        /// <summary>
        /// Tests whether sqrt(size0) * ||A - A^T||_F &lt; 4e-16 * ||A||_F. For example, with size0
        /// = 4 and ||A||_F = 10 the bound is 4e-15, so ||A - A^T||_F must be under 2e-15.
        /// </summary>
        public static bool IsSymmetric(DoubleArray inputMatrix)
        {
            DoubleArray diff = inputMatrix - inputMatrix.Transpose();
            // The comparison is strict, so an all-zero matrix (0 < 0) tests as not symmetric and
            // goes to the non-symmetric solver.
            return Math.Sqrt(inputMatrix.size0) * diff.Norm(NormType.Frobenius) < 4.0e-16 * inputMatrix.Norm(NormType.Frobenius);
        }


        /// <summary>
        /// Same test as the double overload but with a 3e-7 factor, which fits single-precision
        /// round-off.
        /// </summary>
        public static bool IsSymmetric(FloatArray inputMatrix)
        {
            FloatArray diff = inputMatrix - inputMatrix.Transpose();
            return Math.Sqrt(inputMatrix.size0) * diff.Norm(NormType.Frobenius) < 3.0e-7 * inputMatrix.Norm(NormType.Frobenius);
        }


        /// <summary>
        /// Sparse double overload with the same formula and the 4e-16 factor as the dense double
        /// test.
        /// </summary>
        public static bool IsSymmetric(SparseDoubleArray inputMatrix)
        {
            SparseDoubleArray diff = inputMatrix - inputMatrix.Transpose();
            return Math.Sqrt(inputMatrix.size0) * diff.Norm(NormType.Frobenius) < 4.0e-16 * inputMatrix.Norm(NormType.Frobenius);
        }


        /// <summary>
        /// Sparse float overload with the same formula and the 3e-7 factor.
        /// </summary>
        public static bool IsSymmetric(SparseFloatArray inputMatrix)
        {
            SparseFloatArray diff = inputMatrix - inputMatrix.Transpose();
            return Math.Sqrt(inputMatrix.size0) * diff.Norm(NormType.Frobenius) < 3.0e-7 * inputMatrix.Norm(NormType.Frobenius);
        }
    }


    /// <summary>
    /// Eigenvalues only, for a double matrix, with the solver chosen by a symmetry test on A.
    /// </summary>
    [Serializable]
    public class EigenVals
    {
        /// <summary>
        /// After a successful Init, exactly one of sym and asym is non-null, and D reads whichever
        /// one it is.
        /// </summary>
        private ISymEigen<double> sym = null;
        private IAsymEigen<System.Numerics.Complex> asym = null;

        public EigenVals(DoubleArray inputMatrix)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null);
        }
        /// <summary>
        /// B may be null, and then Init runs the standard problem for A alone.
        /// </summary>
        public EigenVals(DoubleArray A, DoubleArray B)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B);
        }


        void Init(DoubleArray a, DoubleArray b)
        {
            try
            {
                // Only A is tested for symmetry; B goes to whichever solver A selects without any
                // check.
                if (TestSymmetric.IsSymmetric(a))
                {
                    sym = LinearAlgebraFactory<ISymEigen<double>>.Create();
                    // A count of 0 is passed because this class has no eigenvalue-count overload.
                    // The trailing false differs from the Eigen* classes, which pass true and
                    // expose V.
                    sym.Decompose(a.Interf, b == null ? null : b.Interf, 0, false);
                }
                else
                {
                    asym = LinearAlgebraFactory<IAsymEigen<System.Numerics.Complex>>.Create();
                    asym.Decompose(a.Interf, b == null ? null : b.Interf, false);
                }
            }
            catch (Exception e)
            {
                // An error from creation or decomposition is handed to the helper, so the object
                // never exposes a half-initialised solver through the normal path.
                ArrayExceptionHelper.ThrowInnerLinearAlgebraException(e);
            }
        }


        /// <summary>
        /// Returns a DoubleArray when the symmetric solver ran and a ComplexArray otherwise, so
        /// callers must cast based on the runtime type.
        /// </summary>
        public object D
        {
            get
            {
                if (sym != null)
                    return new DoubleArray(sym.D);
                else
                    return new ComplexArray(asym.D);
            }
        }

    }

    /// <summary>
    /// Eigenvalues only, always through the symmetric double solver, with no symmetry check on the
    /// input.
    /// </summary>
    [Serializable]
    public class EigenValsSym
    {
        private ISymEigen<double> sym = null;

        public EigenValsSym(DoubleArray inputMatrix)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null, 0);
        }
        /// <summary>
        /// numEigenvalues is forwarded unchanged as k to Decompose. The overloads without it pass
        /// 0.
        /// </summary>
        public EigenValsSym(DoubleArray inputMatrix, int numEigenvalues)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null, numEigenvalues);
        }
        public EigenValsSym(DoubleArray A, DoubleArray B)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B, 0);
        }
        public EigenValsSym(DoubleArray A, DoubleArray B, int numEigenvalues)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B, numEigenvalues);
        }


        /// <summary>
        /// k reaches Decompose untouched; nothing here checks its range against the matrix size.
        /// </summary>
        void Init(DoubleArray a, DoubleArray b, int k)
        {
            try
            {
                sym = LinearAlgebraFactory<ISymEigen<double>>.Create();
                sym.Decompose(a.Interf, b == null ? null : b.Interf, k, false);
            }
            catch (Exception e)
            {
                ArrayExceptionHelper.ThrowInnerLinearAlgebraException(e);
            }
        }


        /// <summary>
        /// Each read wraps sym.D in a new DoubleArray.
        /// </summary>
        public DoubleArray D
        {
            get { return new DoubleArray(sym.D); }
        }

    }


    /// <summary>
    /// Eigenvalues only, always through the complex non-symmetric solver, even if the input is
    /// symmetric.
    /// </summary>
    [Serializable]
    public class EigenValsAsym
    {
        private IAsymEigen<System.Numerics.Complex> asym = null;

        public EigenValsAsym(DoubleArray inputMatrix)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null);
        }
        public EigenValsAsym(DoubleArray A, DoubleArray B)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B);
        }


        void Init(DoubleArray a, DoubleArray b)
        {
            try
            {
                asym = LinearAlgebraFactory<IAsymEigen<System.Numerics.Complex>>.Create();
                asym.Decompose(a.Interf, b == null ? null : b.Interf, false);
            }
            catch (Exception e)
            {
                ArrayExceptionHelper.ThrowInnerLinearAlgebraException(e);
            }
        }


        /// <summary>
        /// Results are complex-valued regardless of whether the eigenvalues are real.
        /// </summary>
        public ComplexArray D
        {
            get { return new ComplexArray(asym.D); }
        }

    }


    /// <summary>
    /// Single-precision counterpart of EigenVals. A symmetric A stays in float, while a
    /// non-symmetric A is widened to double for the complex solver.
    /// </summary>
    [Serializable]
    public class EigenValsFloat
    {
        /// <summary>
        /// After Init, exactly one of asym and symfloat is set, and D tests symfloat to decide
        /// which to read.
        /// </summary>
        private IAsymEigen<System.Numerics.Complex> asym = null;
        private ISymEigen<float> symfloat = null;

        public EigenValsFloat(FloatArray inputMatrix)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null);
        }
        public EigenValsFloat(FloatArray A, FloatArray B)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B);
        }


        void Init(FloatArray a, FloatArray b)
        {
            try
            {
                // Uses the float overload of IsSymmetric, with its 3e-7 tolerance.
                if (TestSymmetric.IsSymmetric(a))
                {
                    symfloat = LinearAlgebraFactory<ISymEigen<float>>.Create();
                    symfloat.Decompose(a.Interf, b == null ? null : b.Interf, 0, false);
                }
                else
                {
                    // The non-symmetric path needs DoubleArray input, so A is widened, and B too
                    // when present, before Decompose.
                    DoubleArray da = DoubleArray.From(a);
                    DoubleArray db = null;
                    if (b != null)
                        db = DoubleArray.From(b);
                    asym = LinearAlgebraFactory<IAsymEigen<System.Numerics.Complex>>.Create();
                    // db is assigned only when b is non-null, so testing b here picks the same
                    // case as testing db.
                    asym.Decompose(da.Interf, b == null ? null : db.Interf, false);
                }
            }
            catch (Exception e)
            {
                ArrayExceptionHelper.ThrowInnerLinearAlgebraException(e);
            }
        }


        /// <summary>
        /// Returns a FloatArray from the symmetric float solver, or a ComplexArray from the
        /// double-based complex solver.
        /// </summary>
        public object D
        {
            get
            {
                if (symfloat != null)
                    return new FloatArray(symfloat.D);
                else
                    return new ComplexArray(asym.D);
            }
        }

    }


    /// <summary>
    /// Eigenvalues only, always through the single-precision symmetric solver, with optional count
    /// k and optional B.
    /// </summary>
    [Serializable]
    public class EigenValsSymFloat
    {
        private ISymEigen<float> symfloat = null;

        public EigenValsSymFloat(FloatArray inputMatrix)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null, 0);
        }
        public EigenValsSymFloat(FloatArray inputMatrix, int numEigenvalues)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null, numEigenvalues);
        }
        public EigenValsSymFloat(FloatArray A, FloatArray B)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B, 0);
        }
        public EigenValsSymFloat(FloatArray A, FloatArray B, int numEigenvalues)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B, numEigenvalues);
        }


        /// <summary>
        /// Mirrors EigenValsSym.Init with the float solver; 0 is passed as k by the overloads
        /// without a count.
        /// </summary>
        void Init(FloatArray a, FloatArray b, int k)
        {
            try
            {
                symfloat = LinearAlgebraFactory<ISymEigen<float>>.Create();
                symfloat.Decompose(a.Interf, b == null ? null : b.Interf, k, false);
            }
            catch (Exception e)
            {
                ArrayExceptionHelper.ThrowInnerLinearAlgebraException(e);
            }
        }


        public FloatArray D
        {
            get { return new FloatArray(symfloat.D); }
        }

    }


    /// <summary>
    /// Eigenvalues only, always through the complex solver after widening the float input to
    /// double.
    /// </summary>
    [Serializable]
    public class EigenValsAsymFloat
    {
        private IAsymEigen<System.Numerics.Complex> asym = null;

        public EigenValsAsymFloat(FloatArray inputMatrix)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null);
        }
        public EigenValsAsymFloat(FloatArray A, FloatArray B)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B);
        }


        void Init(FloatArray a, FloatArray b)
        {
            try
            {
                // Widening happens inside the try block, so conversion errors also go through the
                // exception helper.
                DoubleArray da = DoubleArray.From(a);
                DoubleArray db = null;
                if (b != null)
                    db = DoubleArray.From(b);
                asym = LinearAlgebraFactory<IAsymEigen<System.Numerics.Complex>>.Create();
                asym.Decompose(da.Interf, b == null ? null : db.Interf, false);
            }
            catch (Exception e)
            {
                ArrayExceptionHelper.ThrowInnerLinearAlgebraException(e);
            }
        }


        public ComplexArray D
        {
            get { return new ComplexArray(asym.D); }
        }

    }

    /// <summary>
    /// Full decomposition for a double matrix that delegates to EigenSym or EigenAsym instead of
    /// calling a solver directly.
    /// </summary>
    [Serializable]
    public class Eigen
    {
        /// <summary>
        /// Exactly one of sym and asym is set by the constructor. D and V dispatch on whether sym
        /// is null.
        /// </summary>
        private EigenSym sym = null;
        private EigenAsym asym = null;

        public Eigen(DoubleArray inputMatrix)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            // Only A is tested for symmetry. In the two-matrix overload, B is forwarded as is and
            // may be null.
            if (TestSymmetric.IsSymmetric(inputMatrix))
                sym = new EigenSym(inputMatrix);
            else
                asym = new EigenAsym(inputMatrix);
        }
        public Eigen(DoubleArray A, DoubleArray B)
        {
            if (A == null) throw new ArgumentNullException("A");
            if (TestSymmetric.IsSymmetric(A))
                sym = new EigenSym(A, B);
            else
                asym = new EigenAsym(A, B);
        }


        /// <summary>
        /// Returns a DoubleArray from EigenSym or a ComplexArray from EigenAsym.
        /// </summary>
        public object D
        {
            get
            {
                if (sym != null)
                    return sym.D;
                else
                    return asym.D;
            }
        }

        /// <summary>
        /// Eigenvectors follow the same type rule as D: DoubleArray when symmetric, ComplexArray
        /// otherwise.
        /// </summary>
        public object V
        {
            get
            {
                if (sym != null)
                    return sym.V;
                else
                    return asym.V;
            }
        }

    }


    /// <summary>
    /// Float counterpart of Eigen, dispatching to EigenSymFloat or EigenAsymFloat by the float
    /// symmetry test.
    /// </summary>
    [Serializable]
    public class EigenFloat
    {
        private EigenSymFloat sym = null;
        private EigenAsymFloat asym = null;

        public EigenFloat(FloatArray inputMatrix)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            if (TestSymmetric.IsSymmetric(inputMatrix))
                sym = new EigenSymFloat(inputMatrix);
            else
                asym = new EigenAsymFloat(inputMatrix);
        }
        public EigenFloat(FloatArray A, FloatArray B)
        {
            if (A == null) throw new ArgumentNullException("A");
            if (TestSymmetric.IsSymmetric(A))
                sym = new EigenSymFloat(A, B);
            else
                asym = new EigenAsymFloat(A, B);
        }


        /// <summary>
        /// Returns a FloatArray when symmetric, or a ComplexArray when the widened complex path
        /// ran.
        /// </summary>
        public object D
        {
            get
            {
                if (sym != null)
                    return sym.D;
                else
                    return asym.D;
            }
        }

        /// <summary>
        /// Same type rule as D: FloatArray for the symmetric path, ComplexArray for the
        /// non-symmetric one.
        /// </summary>
        public object V
        {
            get
            {
                if (sym != null)
                    return sym.V;
                else
                    return asym.V;
            }
        }
    }

    /// <summary>
    /// Full symmetric double decomposition with optional B and optional eigenvalue count, with no
    /// symmetry check on the input.
    /// </summary>
    [Serializable]
    public class EigenSym
    {
        private ISymEigen<double> eigw = null;

        public EigenSym(DoubleArray inputMatrix)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null, 0);
        }
        public EigenSym(DoubleArray inputMatrix, int numEigenvalues)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null, numEigenvalues);
        }
        public EigenSym(DoubleArray A, DoubleArray B)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B, 0);
        }
        public EigenSym(DoubleArray A, DoubleArray B, int numEigenvalues)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B, numEigenvalues);
        }


        void Init(DoubleArray a, DoubleArray b, int k)
        {
            try
            {
                eigw = LinearAlgebraFactory<ISymEigen<double>>.Create();
                // Passes true as the last argument, unlike the EigenVals* classes, and V reads
                // eigw.V afterwards.
                eigw.Decompose(a.Interf, b == null ? null : b.Interf, k, true);
            }
            catch (Exception e)
            {
                ArrayExceptionHelper.ThrowInnerLinearAlgebraException(e);
            }
        }


        /// <summary>
        /// Each read creates a new DoubleArray around eigw.D, so repeated reads do not share one
        /// wrapper object.
        /// </summary>
        public DoubleArray D
        {
            get { return new DoubleArray(eigw.D); }
        }

        /// <summary>
        /// Eigenvectors come from the same Decompose call as D, so the two always describe the same
        /// decomposition.
        /// </summary>
        public DoubleArray V
        {
            get { return new DoubleArray(eigw.V); }
        }

    }


    /// <summary>
    /// Single-precision counterpart of EigenSym; the float solver is used directly, without
    /// widening.
    /// </summary>
    [Serializable]
    public class EigenSymFloat
    {
        private ISymEigen<float> eigw = null;

        public EigenSymFloat(FloatArray inputMatrix)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null, 0);
        }
        public EigenSymFloat(FloatArray inputMatrix, int numEigenvalues)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null, numEigenvalues);
        }
        public EigenSymFloat(FloatArray A, FloatArray B)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B, 0);
        }
        public EigenSymFloat(FloatArray A, FloatArray B, int numEigenvalues)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B, numEigenvalues);
        }


        void Init(FloatArray a, FloatArray b, int k)
        {
            try
            {
                eigw = LinearAlgebraFactory<ISymEigen<float>>.Create();
                // Like EigenSym.Init, forwards k and passes true so that V is available.
                eigw.Decompose(a.Interf, b == null ? null : b.Interf, k, true);
            }
            catch (Exception e)
            {
                ArrayExceptionHelper.ThrowInnerLinearAlgebraException(e);
            }
        }


        /// <summary>
        /// Wraps the float solver's eigenvalues in a new FloatArray.
        /// </summary>
        public FloatArray D
        {
            get { return new FloatArray(eigw.D); }
        }

        public FloatArray V
        {
            get { return new FloatArray(eigw.V); }
        }

    }


    /// <summary>
    /// Full non-symmetric double decomposition with complex results for A or the pair (A, B).
    /// </summary>
    [Serializable]
    public class EigenAsym
    {
        private IAsymEigen<System.Numerics.Complex> eigw = null;

        public EigenAsym(DoubleArray inputMatrix)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null);
        }
        public EigenAsym(DoubleArray A, DoubleArray B)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B);
        }


        void Init(DoubleArray A, DoubleArray B)
        {
            try
            {
                eigw = LinearAlgebraFactory<IAsymEigen<System.Numerics.Complex>>.Create();
                // B is passed as null when absent, which selects the standard rather than the
                // generalized problem.
                eigw.Decompose(A.Interf, B == null ? null : B.Interf, true);
            }
            catch (Exception e)
            {
                ArrayExceptionHelper.ThrowInnerLinearAlgebraException(e);
            }
        }


        public ComplexArray D
        {
            get { return new ComplexArray(eigw.D); }
        }

        /// <summary>
        /// Eigenvectors are complex even for real input, since the non-symmetric solver works over
        /// Complex.
        /// </summary>
        public ComplexArray V
        {
            get { return new ComplexArray(eigw.V); }
        }

    }


    /// <summary>
    /// The single-precision counterpart of EigenAsym, for A or the pair (A, B).
    /// </summary>
    [Serializable]
    public class EigenAsymFloat
    {
        /// <summary>
        /// Holds a double-based complex solver, so float input must be widened before it is used.
        /// </summary>
        private IAsymEigen<System.Numerics.Complex> eigw = null;

        public EigenAsymFloat(FloatArray inputMatrix)
        {
            if (inputMatrix == null) throw new ArgumentNullException("inputMatrix");
            Init(inputMatrix, null);
        }
        public EigenAsymFloat(FloatArray A, FloatArray B)
        {
            if (A == null) throw new ArgumentNullException("A");
            Init(A, B);
        }


        void Init(FloatArray A, FloatArray B)
        {
            try
            {
                // A, and B when given, are converted to DoubleArray because the complex solver is
                // shared with the double path.
                DoubleArray da = DoubleArray.From(A);
                DoubleArray db = null;
                if (B != null)
                    db = DoubleArray.From(B);
                eigw = LinearAlgebraFactory<IAsymEigen<System.Numerics.Complex>>.Create();
                // As in EigenValsFloat, db is non-null exactly when B is, so the null test on B is
                // consistent.
                eigw.Decompose(da.Interf, B == null ? null : db.Interf, true);
            }
            catch (Exception e)
            {
                ArrayExceptionHelper.ThrowInnerLinearAlgebraException(e);
            }
        }


        /// <summary>
        /// Eigenvalues come back as a ComplexArray, not in single precision.
        /// </summary>
        public ComplexArray D
        {
            get { return new ComplexArray(eigw.D); }
        }

        /// <summary>
        /// Eigenvectors are also complex double, from the widened decomposition.
        /// </summary>
        public ComplexArray V
        {
            get { return new ComplexArray(eigw.V); }
        }

    }
}
