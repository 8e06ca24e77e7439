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
    internal static bool IsJagged(System.Array input)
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
    internal static IList<float> FlattenNestedFloats(IEnumerable input, ref List<int> dims)
    {
        return FlattenNested<float>(input, ref dims, SingleOps.ConvertVal);
    }

    /// <summary>
    /// The entries of one row (RowElements), produced as they are asked for.
    /// </summary>
    internal static IEnumerable<ArrayEntry<T>> RowEntries<T>(IArray<T> array, int rowIndex)
    {
        for (int j = 0; j < array.size1; j++)
        {
            yield return new ArrayEntry<T>(rowIndex, j, array[rowIndex, j]);
        }
    }

    /// <summary>
    /// The entries of one column (ColumnElements).
    /// </summary>
    internal static IEnumerable<ArrayEntry<T>> ColumnEntries<T>(IArray<T> array, int colIndex)
    {
        for (int i = 0; i < array.size0; i++)
        {
            yield return new ArrayEntry<T>(i, colIndex, array[i, colIndex]);
        }
    }

    /// <summary>
    /// Sorts a float vector (or a row or column view) in place, ascending; equal values keep
    /// their order.
    /// </summary>
    internal static unsafe void SortVectorAscending(DenseSingleArray array, float* memPtr)
    {
        SortVector(array, memPtr, null, null, false);
    }

    /// <summary>
    /// As SortVectorAscending, and writes into index (a vector of as many elements) the position each sorted
    /// value had.
    /// </summary>
    internal static unsafe void SortVectorAscending(DenseSingleArray array, float* memPtr, IndicatorMatrix index, int* indexMemPtr)
    {
        SortVector(array, memPtr, index, indexMemPtr, false);
    }

    /// <summary>
    /// As SortVectorAscending, descending.
    /// </summary>
    internal static unsafe void SortVectorDescending(DenseSingleArray array, float* memPtr)
    {
        SortVector(array, memPtr, null, null, true);
    }

    internal static unsafe void SortVectorDescending(DenseSingleArray array, float* memPtr, IndicatorMatrix index, int* indexMemPtr)
    {
        SortVector(array, memPtr, index, indexMemPtr, true);
    }

    private static unsafe void SortVector(DenseSingleArray array, float* memPtr, IndicatorMatrix index, int* indexMemPtr, bool descending)
    {
        int count = (int)array.NumElements;
        float[] values = new float[count];
        int[] order = new int[count];
        for (int i = 0; i < count; i++)
        {
            values[i] = array.Get(i, memPtr);
            order[i] = i;
        }
        System.Array.Sort(order, (x, y) =>
        {
            int c = descending ? values[y].CompareTo(values[x]) : values[x].CompareTo(values[y]);
            return c != 0 ? c : x.CompareTo(y);
        });
        for (int i = 0; i < count; i++)
        {
            array.Set(i, values[order[i]], memPtr);
            if (index != null)
            {
                index.Set(i, order[i], indexMemPtr);
            }
        }
    }

    /// <summary>
    /// N-D broadcasting r = a op b (BroadcastAddMultiDim, BroadcastSubtractMultiDim, BroadcastMultiplyMultiDim, BroadcastDivideMultiDim): r has
    /// the broadcast size rsize, and the sizes of a and b line up with it from the last
    /// dimension, a dimension of size 1 being repeated.
    /// </summary>
    private static unsafe void BroadcastOp(DenseSingleArray a, float* ap, int[] asize, DenseSingleArray b, float* bp, int[] bsize, DenseSingleArray r, float* rp, int[] rsize, Func<float, float, float> op)
    {
        long[] astrides = a.GetStrides();
        long[] bstrides = b.GetStrides();
        MultiDimIndexEnumerator indices = new MultiDimIndexEnumerator(rsize, r.NumElements);
        int i = 0;
        while (indices.MoveNext())
        {
            float x = ap[a.GetIndexStrided(StridedArray.GetBroadcastIndex(indices.Current, asize), astrides)];
            float y = bp[b.GetIndexStrided(StridedArray.GetBroadcastIndex(indices.Current, bsize), bstrides)];
            r.Set(i++, op(x, y), rp);
        }
    }

    internal static unsafe void BroadcastAddMultiDim(DenseSingleArray a, float* ap, int[] asize, DenseSingleArray b, float* bp, int[] bsize, DenseSingleArray r, float* rp, int[] rsize)
    {
        BroadcastOp(a, ap, asize, b, bp, bsize, r, rp, rsize, (x, y) => x + y);
    }

    internal static unsafe void BroadcastSubtractMultiDim(DenseSingleArray a, float* ap, int[] asize, DenseSingleArray b, float* bp, int[] bsize, DenseSingleArray r, float* rp, int[] rsize)
    {
        BroadcastOp(a, ap, asize, b, bp, bsize, r, rp, rsize, (x, y) => x - y);
    }

    internal static unsafe void BroadcastMultiplyMultiDim(DenseSingleArray a, float* ap, int[] asize, DenseSingleArray b, float* bp, int[] bsize, DenseSingleArray r, float* rp, int[] rsize)
    {
        BroadcastOp(a, ap, asize, b, bp, bsize, r, rp, rsize, (x, y) => x * y);
    }

    internal static unsafe void BroadcastDivideMultiDim(DenseSingleArray a, float* ap, int[] asize, DenseSingleArray b, float* bp, int[] bsize, DenseSingleArray r, float* rp, int[] rsize)
    {
        BroadcastOp(a, ap, asize, b, bp, bsize, r, rp, rsize, (x, y) => x / y);
    }

    /// <summary>
    /// For stacking arrays one below the other: the array must have size columns; returns the
    /// rows it adds.
    /// </summary>
    internal static int VerticalStackRows(IArray<float> array, int size)
    {
        if (array.NumDim != 2 || array.size1 != size)
        {
            throw new ArgumentException(ArrayExceptStrings.invalidSize);
        }
        return array.size0;
    }

    /// <summary>
    /// For stacking arrays side by side: the array must have size rows; returns the columns it
    /// adds.
    /// </summary>
    internal static int HorizontalStackColumns(IArray<float> array, int size)
    {
        if (array.NumDim != 2 || array.size0 != size)
        {
            throw new ArgumentException(ArrayExceptStrings.invalidSize);
        }
        return array.size1;
    }
}
