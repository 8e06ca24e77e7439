using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The helpers of the dense bool array (DenseBoolMatrix).
/// </summary>
internal static partial class Module1
{
    /// <summary>
    /// Flattens nested enumerables (a Python list of lists, a jagged or a multi-rank .NET array)
    /// into row-major values and reports the shape in dims: [[1, 0, 1], [0, 1, 1]] gives dims 2, 3.
    /// The shape is read down the first elements; a ragged input gives null. Strings are values,
    /// not lists.
    /// </summary>
    internal static IList<T> FlattenNested<T>(IEnumerable enumer, ref List<int> dims, Func<object, T> convert)
    {
        List<T> values = new List<T>();
        dims = new List<int>();
        System.Array systemArray = enumer as System.Array;
        if (systemArray != null && systemArray.Rank > 1)
        {
            // A multi-rank array enumerates its elements in row-major order.
            for (int d = 0; d < systemArray.Rank; d++)
                dims.Add(systemArray.GetLength(d));
            foreach (object item in systemArray)
                values.Add(convert(item));
            return values;
        }
        for (object level = enumer; IsNested(level); )
        {
            int count = 0;
            object first = null;
            foreach (object item in (IEnumerable)level)
            {
                if (count == 0)
                    first = item;
                count++;
            }
            dims.Add(count);
            if (count == 0)
                break;
            level = first;
        }
        return FlattenLevel(enumer, 0, dims, values, convert) ? values : null;
    }

    private static bool IsNested(object item)
    {
        return item is IEnumerable && !(item is string);
    }

    private static bool FlattenLevel<T>(object level, int depth, List<int> dims, List<T> values, Func<object, T> convert)
    {
        if (depth == dims.Count)
        {
            if (IsNested(level))
                return false;
            values.Add(convert(level));
            return true;
        }
        if (!IsNested(level))
            return false;
        int count = 0;
        foreach (object item in (IEnumerable)level)
        {
            if (!FlattenLevel(item, depth + 1, dims, values, convert))
                return false;
            count++;
        }
        return count == dims[depth];
    }
}
