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
    /// The element type free form of ajm: the shape is read down the first elements, then
    /// every list is checked against it while its values are converted and gathered.
    /// </summary>
    internal static IList<T> FlattenNested<T>(IEnumerable input, ref List<int> dims, Func<object, T> convert)
    {
        List<int> shape = new List<int>();
        object level = input;
        while (level is IEnumerable && !(level is string))
        {
            List<object> items = new List<object>();
            foreach (object item in (IEnumerable)level)
            {
                items.Add(item);
            }
            shape.Add(items.Count);
            if (items.Count == 0)
            {
                break;
            }
            level = items[0];
        }
        List<T> values = new List<T>();
        if (!FlattenLevel(input, 0, shape, values, convert))
        {
            return null;
        }
        dims = shape;
        return values;
    }

    private static bool FlattenLevel<T>(object level, int depth, List<int> shape, List<T> values, Func<object, T> convert)
    {
        bool nested = level is IEnumerable && !(level is string);
        if (depth == shape.Count)
        {
            if (nested)
            {
                return false;
            }
            values.Add(convert(level));
            return true;
        }
        if (!nested)
        {
            return false;
        }
        int count = 0;
        foreach (object item in (IEnumerable)level)
        {
            if (!FlattenLevel(item, depth + 1, shape, values, convert))
            {
                return false;
            }
            count++;
        }
        return count == shape[depth];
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
