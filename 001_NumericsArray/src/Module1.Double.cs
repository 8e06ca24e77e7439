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
/// asks whether a System.Array is jagged and, if so or for any other sequence, flattens it.
/// </summary>
internal static class ArrayIListExtension
{
    /// <summary>
    /// True when the array's elements are themselves sequences (a jagged array), which are then
    /// read as nested lists rather than as a rank-N array.
    /// </summary>
    internal static bool AIsIList(System.Array array)
    {
        return array.Rank == 1 && array.Length > 0 && IsSequence(array.GetValue(0));
    }

    /// <summary>
    /// The values of a rectangular nest of sequences in row-major order, with one size per
    /// nesting level in dims; null when the nest is ragged or a value is not a number.
    /// </summary>
    internal static IList<double> AIsIList(IEnumerable enumer, ref List<int> dims)
    {
        return Flatten(enumer, ref dims, DoubleOps.ConvertVal);
    }

    /// <summary>
    /// The same for any element type, with the conversion of one value.
    /// </summary>
    internal static IList<T> Flatten<T>(IEnumerable enumer, ref List<int> dims, Func<object, T> convert)
    {
        List<int> sizes = new List<int>();
        List<T> values = new List<T>();
        int leafLevel = -1;
        try
        {
            if (!Flatten(enumer, 0, sizes, values, ref leafLevel, convert))
            {
                return null;
            }
        }
        catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
        {
            return null;
        }
        dims = sizes;
        return values;
    }

    private static bool Flatten<T>(IEnumerable enumer, int level, List<int> sizes, List<T> values, ref int leafLevel, Func<object, T> convert)
    {
        int count = 0;
        foreach (object item in enumer)
        {
            if (IsSequence(item))
            {
                // Every value sits at one depth, so a sequence below that depth is ragged.
                if (leafLevel >= 0 && level >= leafLevel)
                {
                    return false;
                }
                if (!Flatten((IEnumerable)item, level + 1, sizes, values, ref leafLevel, convert))
                {
                    return false;
                }
            }
            else
            {
                if (leafLevel < 0)
                {
                    leafLevel = level;
                }
                else if (leafLevel != level)
                {
                    return false;
                }
                values.Add(convert(item));
            }
            count++;
        }
        // The first sequence finished at a level fixes its size (inner levels finish first);
        // every later one must match.
        while (sizes.Count <= level)
        {
            sizes.Add(-1);
        }
        if (sizes[level] < 0)
        {
            sizes[level] = count;
        }
        return sizes[level] == count;
    }

    private static bool IsSequence(object item)
    {
        return item is IEnumerable && !(item is string);
    }
}
