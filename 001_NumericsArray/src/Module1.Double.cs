using System;
using System.Collections;
using System.Collections.Generic;
using Numerics.Array;

/// <summary>
/// The double helpers: the LAPACK determinant and inverse that DoubleArrayOperations calls above
/// its crossover sizes.
/// </summary>
internal static partial class Module1
{
    /// <summary>
    /// LU-factors a packed copy of a (LAPACK dgetrf); the determinant is the product of U's
    /// diagonal, its sign flipped for each row interchange.
    /// </summary>
    internal static unsafe double Determinant(DenseMatrix a)
    {
        DenseMatrix lu = DenseMatrix.bbq(a);
        int n = lu.size0;
        int[] pivots = new int[n];
        int info;
        fixed (int* ipiv = pivots)
        {
            info = SolraRa.Array.Module1.LAPACKE_dgetrf(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, n, n, lu.memPtr, n, ipiv);
        }
        if (info < 0)
        {
            throw new ArrayComputationFailedException(ArrayExceptStrings.invalidType);
        }
        double det = 1.0;
        for (int i = 0; i < n; i++)
        {
            det *= lu.Get(i, i);
            if (pivots[i] != i + 1)
            {
                det = -det;
            }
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
        DenseMatrix inv = DenseMatrix.bbq(a);
        int n = inv.size0;
        int[] pivots = new int[n];
        int info;
        fixed (int* ipiv = pivots)
        {
            info = SolraRa.Array.Module1.LAPACKE_dgetrf(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, n, n, inv.memPtr, n, ipiv);
            if (info == 0)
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
/// are the float helpers (Module1.aiy, Module1.FlattenNested) for double values.
/// </summary>
internal static class ArrayIListExtension
{
    internal static bool AIsIList(System.Array array)
    {
        return Module1.aiy(array);
    }

    internal static IList<double> AIsIList(IEnumerable enumer, ref List<int> dims)
    {
        return Module1.FlattenNested<double>(enumer, ref dims, DoubleOps.ConvertVal);
    }
}
