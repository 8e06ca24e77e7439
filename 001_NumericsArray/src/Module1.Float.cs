using System;
using System.Collections;
using System.Collections.Generic;
using Numerics.Array;

/// <summary>
/// The helpers of the dense float and int arrays (DenseSingleArray, FloatArray,
/// IndicatorMatrix) under the names their callers use.
/// </summary>
internal static partial class Module1
{
    /// <summary>
    /// True when the elements of a .NET array are themselves lists (a jagged array), which
    /// are then read as nested lists rather than copied by rank.
    /// </summary>
    internal static bool aiy(System.Array input)
    {
        foreach (object item in input)
        {
            return item is IEnumerable && !(item is string);
        }
        return false;
    }

    /// <summary>
    /// Flattens nested lists into float values in row-major order and reports their shape in
    /// dims; null when the lists are ragged or hold lists and values at the same depth.
    /// </summary>
    internal static IList<float> ajm(IEnumerable input, ref List<int> dims)
    {
        return FlattenNested<float>(input, ref dims, SingleOps.ConvertVal);
    }

    /// <summary>
    /// The entries of one row (RowElements), produced as they are asked for.
    /// </summary>
    internal static IEnumerable<ArrayEntry<T>> afz<T>(IArray<T> array, int rowIndex)
    {
        for (int j = 0; j < array.size1; j++)
        {
            yield return new ArrayEntry<T>(rowIndex, j, array[rowIndex, j]);
        }
    }

    /// <summary>
    /// The entries of one column (ColumnElements).
    /// </summary>
    internal static IEnumerable<ArrayEntry<T>> aga<T>(IArray<T> array, int colIndex)
    {
        for (int i = 0; i < array.size0; i++)
        {
            yield return new ArrayEntry<T>(i, colIndex, array[i, colIndex]);
        }
    }
}
