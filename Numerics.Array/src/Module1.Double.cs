using System;
using System.Collections;
using System.Collections.Generic;
using Numerics.Array;

/// <summary>
/// The double helpers: the LAPACK determinant and inverse that DoubleArrayOperations calls above
/// its crossover sizes, and the LU factorization and pivot sign they share with the LU classes.
/// </summary>
internal static partial class Module1
{
    /// <summary>
    /// LU-factors the square matrix lu in place (LAPACK dgetrf) and returns its 1-based pivots;
    /// Determinant, Inverse and DoubleLUDecomposition's fast half call it.
    /// </summary>
    internal static unsafe int[] LUFactor(DenseMatrix lu, out int info)
    {
        int n = lu.size0;
        int[] pivots = new int[n];
        fixed (int* ipiv = pivots)
        {
            info = SolraRa.Array.Module1.LAPACKE_dgetrf(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, n, n, lu.memPtr, n, ipiv);
        }
        return pivots;
    }

    /// <summary>
    /// The sign of the row permutation given by LAPACK's 1-based pivots: flipped for each row
    /// interchange.
    /// </summary>
    internal static int PivotSign(int[] pivots)
    {
        int sign = 1;
        for (int i = 0; i < pivots.Length; i++)
        {
            if (pivots[i] != i + 1)
            {
                sign = -sign;
            }
        }
        return sign;
    }

    /// <summary>
    /// LU-factors a packed copy of a; the determinant is the product of U's diagonal times the
    /// sign of the row permutation.
    /// </summary>
    internal static double Determinant(DenseMatrix a)
    {
        DenseMatrix lu = DenseMatrix.DeepCopyOf(a);
        int[] pivots = LUFactor(lu, out int info);
        if (info < 0)
        {
            throw new ArrayComputationFailedException(ArrayExceptStrings.invalidType);
        }
        double det = PivotSign(pivots);
        for (int i = 0; i < lu.size0; i++)
        {
            det *= lu.Get(i, i);
        }
        return det;
    }

    /// <summary>
    /// Inverts a packed copy of the square matrix a through its LU factors (LAPACK dgetrf and
    /// dgetri); a singular matrix throws.
    /// </summary>
    internal static unsafe INumArray<double> Inverse(DenseMatrix a)
    {
        if (a.size0 != a.size1)
        {
            throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
        }
        DenseMatrix inv = DenseMatrix.DeepCopyOf(a);
        int n = inv.size0;
        int[] pivots = LUFactor(inv, out int info);
        if (info == 0)
        {
            fixed (int* ipiv = pivots)
            {
                info = SolraRa.Array.Module1.LAPACKE_dgetri(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, n, inv.memPtr, n, ipiv);
            }
        }
        if (info != 0)
        {
            throw new ArrayComputationFailedException(ArrayExceptStrings.arraySingular);
        }
        return inv;
    }
}

/// <summary>
/// Reads nested lists (Python lists, jagged arrays) as a rectangular array: NativeDoubleArray
/// asks whether a System.Array is jagged and, if so or for any other sequence, flattens it. Both
/// are the float helpers (Module1.IsJagged, Module1.FlattenNested) for double values.
/// </summary>
internal static class ArrayIListExtension
{
    internal static bool AIsIList(System.Array array)
    {
        return Module1.IsJagged(array);
    }

    internal static IList<double> AIsIList(IEnumerable enumer, ref List<int> dims)
    {
        return Module1.FlattenNested<double>(enumer, ref dims, DoubleOps.ConvertVal);
    }
}
