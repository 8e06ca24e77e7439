using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using Numerics.Array;

/// <summary>
/// The slice-range check, the key sort and the duplicate merges that the array classes share.
/// Callers name them in several ways (Module1, NativeHelpers, SliceChecks, ArrayFuncVirtual,
/// AssertExtra, the storage bases' SumDuplicates/KeepLastDuplicates and SortColumnFunc/SortColumnFuncByOrder); every name forwards here.
/// </summary>
internal static class ArrayHelpers
{
    /// <summary>
    /// True when b has a's shape and an equal value at every position, whatever the storage of
    /// either (sparse of either format, or dense). Arrays of more than two dimensions (dense
    /// ones) are compared in the order of their enumerators.
    /// </summary>
    internal static bool SameValues<T>(IArray<T> a, IArray<T> b)
    {
        if (b == null || a.size0 != b.size0 || a.size1 != b.size1) return false;
        if (a.NumDim > 2 || b.NumDim > 2)
        {
            if (!a.SameSize(b)) return false;
            using (IEnumerator<T> x = a.GetEnumerator(), y = b.GetEnumerator())
                while (x.MoveNext() && y.MoveNext())
                    if (!EqualityComparer<T>.Default.Equals(x.Current, y.Current)) return false;
            return true;
        }
        for (int i = 0; i < a.size0; i++)
            for (int j = 0; j < a.size1; j++)
                if (!EqualityComparer<T>.Default.Equals(a[i, j], b[i, j])) return false;
        return true;
    }

    // The steps the six dense arrays share (one copy each, whatever the element type).

    /// <summary>
    /// Copies every element of array into vector (of as many elements) in "Fortran order", the
    /// first index changing fastest: [[1, 2, 3], [4, 5, 6]] gives 1, 4, 2, 5, 3, 6.
    /// </summary>
    internal static void FlattenFortran<T>(IArray<T> array, IArray<T> vector)
    {
        int[] sizes = array.Size;
        MultiDimIndexEnumerator indices = new MultiDimIndexEnumerator(sizes, array.NumElements);
        while (indices.MoveNext())
        {
            int pos = 0;
            for (int d = sizes.Length - 1; d >= 0; d--)
                pos = pos * sizes[d] + indices.Current[d];
            vector[pos] = array[indices.Current];
        }
    }

    /// <summary>
    /// Resolves one slice against a dimension of the given size into its start, stop (inclusive)
    /// and step, and checks the range. The slice has counted negative ends from the end already,
    /// so a negative end left over (a Python slice's -1 for "before index 0") selects nothing and
    /// is refused. A null slice takes the whole dimension.
    /// </summary>
    internal static void ResolveSlice(ISlice slice, int size, out int start, out int stop, out int step)
    {
        start = slice != null ? slice.Start(size) : 0;
        stop = slice != null ? slice.Stop(size) : size - 1;
        step = slice != null ? slice.Step() : 1;
        CheckSliceRange(start, stop, step, size);
    }

    /// <summary>
    /// The indices each slice selects (its own index list, negative indices counted from the end,
    /// or its range), one list per dimension of an array of the given sizes, for the index-list
    /// walks. New axes select nothing and are left out. A vector may be addressed by one slice
    /// along its length; its other dimension then gets the fixed index 0.
    /// </summary>
    internal static List<IList<int>> SliceIndexLists(IList<ISlice> slices, IList<int> sizes, bool isVector, bool isRowVector)
    {
        List<ISlice> real = new List<ISlice>();
        foreach (ISlice slice in slices)
            if (slice == null || !slice.IsNewAxis)
                real.Add(slice);
        bool alongVector = isVector && sizes.Count == 2 && real.Count == 1;
        if (!alongVector && real.Count != sizes.Count)
            throw new ArgumentException(ArrayExceptStrings.sliceMismatch);
        List<IList<int>> indices = new List<IList<int>>();
        for (int dim = 0; dim < real.Count; dim++)
        {
            int size = alongVector ? sizes[0] * sizes[1] : sizes[dim];
            List<int> dimIndices = new List<int>();
            IList<int> list = real[dim] != null ? real[dim].Indices : null;
            if (list != null)
            {
                if (list.Count == 0)
                    throw new ArgumentException("The index list cannot be empty.");
                foreach (int i in list)
                {
                    int j = i < 0 ? i + size : i;
                    if (j < 0 || j >= size)
                        throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                    dimIndices.Add(j);
                }
            }
            else
            {
                int start, stop, step;
                ResolveSlice(real[dim], size, out start, out stop, out step);
                for (int i = start; step > 0 ? i <= stop : i >= stop; i += step)
                    dimIndices.Add(i);
            }
            indices.Add(dimIndices);
        }
        if (alongVector)
            indices.Insert(isRowVector ? 0 : 1, new List<int> { 0 });
        return indices;
    }

    /// <summary>
    /// SetSlice's rule for an array copied into a selection of index lists, as in the first
    /// commit's SetSliceSlow: only the element count is compared, and both are read in flat
    /// (row-major) order. This checks the count.
    /// </summary>
    internal static void CheckSelectionCount(List<IList<int>> indices, long count)
    {
        long selected = 1;
        foreach (IList<int> dimIndices in indices)
            selected *= dimIndices.Count;
        if (selected != count)
            throw new ArgumentException(ArrayExceptStrings.arraySetSizeMismatch);
    }

    /// <summary>
    /// The flat (row-major) position in a selection of index lists of the element whose place in
    /// each list is in srcLocs.
    /// </summary>
    internal static int FlatSelection(int[] srcLocs, List<IList<int>> indices)
    {
        int flat = 0;
        for (int dim = 0; dim < srcLocs.Length; dim++)
            flat = flat * indices[dim].Count + srcLocs[dim];
        return flat;
    }

    /// <summary>
    /// The indices, in an array of the given sizes, of the element at a flat (row-major) position.
    /// </summary>
    internal static int[] FlatToIndices(int flat, int[] sizes)
    {
        int[] at = new int[sizes.Length];
        for (int d = sizes.Length - 1; d >= 0; d--)
        {
            at[d] = flat % sizes[d];
            flat /= sizes[d];
        }
        return at;
    }

    /// <summary>
    /// The element of source that goes to the place srcLocs of a selection: the one at the same
    /// flat position, whatever the shape of source.
    /// </summary>
    internal static T SelectionSource<T>(IArray<T> source, int[] srcLocs, List<IList<int>> indices)
    {
        return source[FlatToIndices(FlatSelection(srcLocs, indices), source.Size)];
    }

    /// <summary>
    /// The items of the enumerator create makes; each enumeration of the result starts a new one.
    /// </summary>
    internal static IEnumerable<T> Enumerate<T>(Func<IEnumerator<T>> create)
    {
        using (IEnumerator<T> enumerator = create())
        {
            while (enumerator.MoveNext())
                yield return enumerator.Current;
        }
    }

    /// <summary>
    /// The values of a dense array in row-major order, read through its indexers.
    /// </summary>
    internal static IEnumerator<T> RowMajorValues<T>(IArray<T> array)
    {
        if (array.NumDim <= 2)
        {
            for (int i = 0; i < array.size0; i++)
                for (int j = 0; j < array.size1; j++)
                    yield return array[i, j];
        }
        else
        {
            MultiDimIndexEnumerator indices = new MultiDimIndexEnumerator(array.Size, array.NumElements);
            while (indices.MoveNext())
                yield return array[indices.Current];
        }
    }

    /// <summary>
    /// Writes the stored cells of a compressed sparse array into dense (of its shape) and returns
    /// it. begin and index are the compressed structure: the start of each of the outer rows and
    /// the column of each cell, or with byRow false the start of each column and the row of each
    /// cell.
    /// </summary>
    internal static IArray<T> Densify<T>(IArray<T> dense, int outer, int[] begin, IList<int> index, IList<T> val, bool byRow)
    {
        for (int o = 0; o < outer; o++)
            for (int n = begin[o]; n < begin[o + 1]; n++)
                if (byRow) dense[o, index[n]] = val[n]; else dense[index[n], o] = val[n];
        return dense;
    }

    /// <summary>
    /// The outer index of each stored cell, in storage order, from the n + 1 offsets begin: for a
    /// column vector in row compressed storage its rows, for a row vector in column compressed
    /// storage its columns.
    /// </summary>
    internal static List<int> OffsetsToIndices(int[] begin, int n)
    {
        List<int> indices = new List<int>(begin[n]);
        for (int o = 0; o < n; o++)
            for (int k = begin[o]; k < begin[o + 1]; k++)
                indices.Add(o);
        return indices;
    }

    /// <summary>
    /// Checks a slice whose ends the caller has already made non-negative: first and last (both
    /// inclusive) must lie in [0, len) and step must lead from first to last, so that at least one
    /// element is selected.
    /// </summary>
    internal static void CheckSliceRange(long first, long last, int step, long len)
    {
        if (step == 0 || first < 0L || first >= len || last < 0L || last >= len
            || (last > first && step < 0) || (last < first && step > 0))
            throw new ArgumentOutOfRangeException(null, ArrayExceptStrings.sliceIndexeOutOfBounds);
    }

    /// <summary>
    /// The same check for the rows and then the columns of a 2-D slice.
    /// </summary>
    internal static void CheckSliceRange(long firstRow, long lastRow, int stepRow, long rows, long firstCol, long lastCol, int stepCol, long cols)
    {
        CheckSliceRange(firstRow, lastRow, stepRow, rows);
        CheckSliceRange(firstCol, lastCol, stepCol, cols);
    }

    /// <summary>
    /// Sorts keys[lo..hi] (hi inclusive) ascending and moves vals[lo..hi] with them. Equal keys
    /// keep their order.
    /// </summary>
    internal static void SortByKeys<T>(IList<int> keys, IList<T> vals, int lo, int hi)
    {
        int[] order = SortOrder(keys, lo, hi);
        if (order != null)
        {
            Permute(keys, order, lo);
            Permute(vals, order, lo);
        }
    }

    /// <summary>
    /// As the 4-argument form, moving a second companion (usually the entries' input positions)
    /// along with the values.
    /// </summary>
    internal static void SortByKeys<T>(IList<int> keys, IList<int> perm, IList<T> vals, int lo, int hi)
    {
        int[] order = SortOrder(keys, lo, hi);
        if (order != null)
        {
            Permute(keys, order, lo);
            Permute(perm, order, lo);
            Permute(vals, order, lo);
        }
    }

    internal static void SortKeysWithPermutation(IList<int> keys, IList<int> perm, int lo, int hi)
    {
        SortByKeys(keys, perm, lo, hi);
    }

    /// <summary>
    /// The source position (relative to lo) of each place of the sorted range, or null when the
    /// range is already in order.
    /// </summary>
    private static int[] SortOrder(IList<int> keys, int lo, int hi)
    {
        int n = hi - lo + 1;
        if (n < 2)
            return null;
        long[] pairs = new long[n];
        bool sorted = true;
        for (int i = 0; i < n; i++)
        {
            // The key goes in the high half and the position in the low half, so one sort of
            // the pairs orders by key and keeps equal keys in their order.
            pairs[i] = ((long)keys[lo + i] << 32) | (uint)i;
            if (i > 0 && pairs[i] < pairs[i - 1])
                sorted = false;
        }
        if (sorted)
            return null;
        System.Array.Sort(pairs);
        int[] order = new int[n];
        for (int i = 0; i < n; i++)
            order[i] = (int)(uint)pairs[i];
        return order;
    }

    private static void Permute<T>(IList<T> list, int[] order, int lo)
    {
        T[] moved = new T[order.Length];
        for (int i = 0; i < order.Length; i++)
            moved[i] = list[lo + order[i]];
        for (int i = 0; i < order.Length; i++)
            list[lo + i] = moved[i];
    }

    /// <summary>
    /// The duplicate merge of the sparse storage bases (SumDuplicates, SortColumnFunc). Entries must
    /// already be sorted so that equal keys are adjacent. Each run of equal keys becomes one entry
    /// holding the sum of its values, and K and V are compacted, so CountCells shrinks. For K
    /// {2,2,5} and V {a,b,c}, the result is K {2,5} and V {a+b,c}.
    /// </summary>
    internal static void SumDuplicates<T>(IList<int> K, IList<T> V) where T : IAdditionOperators<T, T, T>
    {
        int count = K.Count, i, j, nDup;
        j = nDup = 0;
        for (i = 1; i < count; ++i)
        {
            if (K[j] == K[i])
            {
                V[j] = V[j] + V[i];     // duplicates are summed
                ++nDup;
            }
            else
            {
                j = i - nDup;           // We are removing nDup values from the array here.
                K[j] = K[i]; V[j] = V[i];
            }
        }
        RemoveTail(K, nDup);
        RemoveTail(V, nDup);
    }

    /// <summary>
    /// Two-key form: entries merge only where both K (the outer index) and KSub are equal.
    /// </summary>
    internal static void SumDuplicates<T>(IList<int> K, IList<int> KSub, IList<T> V) where T : IAdditionOperators<T, T, T>
    {
        int count = KSub.Count, i, j, nDup;
        j = nDup = 0;
        for (i = 1; i < count; ++i)
        {
            if (K[j] == K[i] && KSub[j] == KSub[i])
            {
                V[j] = V[j] + V[i];
                ++nDup;
            }
            else
            {
                j = i - nDup;
                K[j] = K[i]; KSub[j] = KSub[i]; V[j] = V[i];
            }
        }
        RemoveTail(K, nDup);
        RemoveTail(KSub, nDup);
        RemoveTail(V, nDup);
    }

    /// <summary>
    /// The other merge of the storage bases (KeepLastDuplicates, SortColumnFuncByOrder): among adjacent equal
    /// keys, the value with the largest P (its original position in the input) stays, so the last
    /// one written wins.
    /// </summary>
    internal static void KeepLastDuplicates<T>(IList<int> K, IList<T> V, IList<int> P)
    {
        int count = K.Count, i, j, cDups, p;
        if (count == 0) return;
        j = cDups = 0;
        p = P[0];
        for (i = 1; i < count; ++i)
        {
            if (K[j] == K[i])
            {
                if (p < P[i]) { V[j] = V[i]; p = P[i]; }
                ++cDups;
            }
            else
            {
                j = i - cDups;
                K[j] = K[i]; V[j] = V[i]; p = P[i];
            }
        }
        RemoveTail(K, cDups);
        RemoveTail(V, cDups);
    }

    /// <summary>
    /// Segmented form: K holds dim+1 start offsets into KSub and V, one per outer index. Within
    /// each segment, entries with equal KSub merge, the one with the largest P is kept, and the
    /// offsets in K are lowered by the entries removed before them.
    /// </summary>
    internal static void KeepLastDuplicates<T>(int dim, int[] K, IList<int> KSub, IList<T> V, IList<int> P)
    {
        int count = KSub.Count, i, j, kinc, cDups, p;
        if (count == 0) return;
        j = cDups = 0;
        p = P[0];
        // kinc is the first segment whose end lies beyond entry 0.
        kinc = 1; while (K[kinc] == 0) kinc++;
        for (i = 1; i < count; ++i)
        {
            if (K[kinc] > i && KSub[j] == KSub[i])
            {
                if (p < P[i]) { V[j] = V[i]; p = P[i]; }
                ++cDups;
            }
            else
            {
                // Every segment end passed at i is lowered by the duplicates removed so far.
                while (K[kinc] == i) { K[kinc] -= cDups; kinc++; }
                j = i - cDups;
                KSub[j] = KSub[i]; V[j] = V[i]; p = P[i];
            }
        }
        for (int k = kinc; k <= dim; k++) K[k] -= cDups;
        RemoveTail(KSub, cDups);
        RemoveTail(V, cDups);
    }

    /// <summary>
    /// Drops the last n items; taken from the end, no item is moved.
    /// </summary>
    private static void RemoveTail<T>(IList<T> list, int n)
    {
        for (int k = list.Count - 1; n > 0; k--, n--)
            list.RemoveAt(k);
    }
}

/// <summary>
/// The project's own helpers under the names the array classes call them by. The linear-algebra
/// entries (Determinant, Inverse, FastDet, FastInv, ...) belong to the native half and are not here.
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

    internal static void CheckSliceArgs(long first, long last, int step, long len) => ArrayHelpers.CheckSliceRange(first, last, step, len);
    internal static void CheckSliceArgs(long firstRow, long lastRow, int stepRow, long rows, long firstCol, long lastCol, int stepCol, long cols) => ArrayHelpers.CheckSliceRange(firstRow, lastRow, stepRow, rows, firstCol, lastCol, stepCol, cols);
    internal static void CheckSliceBounds(long first, long last, int step, long len) => ArrayHelpers.CheckSliceRange(first, last, step, len);
    internal static void CheckSliceBounds(long firstRow, long lastRow, int stepRow, long rows, long firstCol, long lastCol, int stepCol, long cols) => ArrayHelpers.CheckSliceRange(firstRow, lastRow, stepRow, rows, firstCol, lastCol, stepCol, cols);
    internal static void CheckSliceParams(long first, long last, int step, long len) => ArrayHelpers.CheckSliceRange(first, last, step, len);
    internal static void CheckSliceParams(long firstRow, long lastRow, int stepRow, long rows, long firstCol, long lastCol, int stepCol, long cols) => ArrayHelpers.CheckSliceRange(firstRow, lastRow, stepRow, rows, firstCol, lastCol, stepCol, cols);
    internal static void FixEndIndices(long first, long last, int step, long len) => ArrayHelpers.CheckSliceRange(first, last, step, len);
    internal static void FixEndIndices(long firstRow, long lastRow, int stepRow, long rows, long firstCol, long lastCol, int stepCol, long cols) => ArrayHelpers.CheckSliceRange(firstRow, lastRow, stepRow, rows, firstCol, lastCol, stepCol, cols);

    internal static void Internals_creorder<T>(IList<int> keys, IList<T> vals, int lo, int hi) => ArrayHelpers.SortByKeys(keys, vals, lo, hi);
    internal static void Internals_creorder<T>(IList<int> keys, IList<int> perm, IList<T> vals, int lo, int hi) => ArrayHelpers.SortByKeys(keys, perm, vals, lo, hi);
    internal static void Introsort<T>(IList<int> keys, IList<T> vals, int lo, int hi) => ArrayHelpers.SortByKeys(keys, vals, lo, hi);
    internal static void Introsort<T>(IList<int> keys, IList<int> perm, IList<T> vals, int lo, int hi) => ArrayHelpers.SortByKeys(keys, perm, vals, lo, hi);
    internal static void SortByIndex<T>(IList<int> keys, IList<T> vals, int lo, int hi) => ArrayHelpers.SortByKeys(keys, vals, lo, hi);
    internal static void SortByIndex<T>(IList<int> keys, IList<int> perm, IList<T> vals, int lo, int hi) => ArrayHelpers.SortByKeys(keys, perm, vals, lo, hi);
    internal static void qsorti<T>(IList<int> keys, IList<T> vals, int lo, int hi) => ArrayHelpers.SortByKeys(keys, vals, lo, hi);
    internal static void qsorti<T>(IList<int> keys, IList<int> perm, IList<T> vals, int lo, int hi) => ArrayHelpers.SortByKeys(keys, perm, vals, lo, hi);
    internal static void SortIndexPairs(IList<int> keys, IList<int> perm, int lo, int hi) => ArrayHelpers.SortByKeys(keys, perm, lo, hi);
    internal static void SortIndices(IList<int> keys, IList<int> perm, int lo, int hi) => ArrayHelpers.SortByKeys(keys, perm, lo, hi);
    internal static void qsortiIndexed(IList<int> keys, IList<int> perm, int lo, int hi) => ArrayHelpers.SortByKeys(keys, perm, lo, hi);
}

internal static class NativeHelpers
{
    internal static void CheckSliceBounds(long first, long last, int step, long len) => ArrayHelpers.CheckSliceRange(first, last, step, len);
    internal static void CheckSliceBounds(long firstRow, long lastRow, int stepRow, long rows, long firstCol, long lastCol, int stepCol, long cols) => ArrayHelpers.CheckSliceRange(firstRow, lastRow, stepRow, rows, firstCol, lastCol, stepCol, cols);
    internal static void SortByKey<T>(IList<int> keys, IList<T> vals, int lo, int hi) => ArrayHelpers.SortByKeys(keys, vals, lo, hi);
    internal static void SortByKey<T>(IList<int> keys, IList<int> perm, IList<T> vals, int lo, int hi) => ArrayHelpers.SortByKeys(keys, perm, vals, lo, hi);
    internal static void SortIndicesByKey(IList<int> keys, IList<int> perm, int lo, int hi) => ArrayHelpers.SortByKeys(keys, perm, lo, hi);
}

internal static class SliceChecks
{
    internal static void CheckSliceRange(long first, long last, int step, long len) => ArrayHelpers.CheckSliceRange(first, last, step, len);
    internal static void CheckSliceRange(long firstRow, long lastRow, int stepRow, long rows, long firstCol, long lastCol, int stepCol, long cols) => ArrayHelpers.CheckSliceRange(firstRow, lastRow, stepRow, rows, firstCol, lastCol, stepCol, cols);
}

internal static class ArrayFuncVirtual
{
    internal static void CheckRange(long first, long last, int step, long len) => ArrayHelpers.CheckSliceRange(first, last, step, len);
    internal static void CheckRange(long firstRow, long lastRow, int stepRow, long rows, long firstCol, long lastCol, int stepCol, long cols) => ArrayHelpers.CheckSliceRange(firstRow, lastRow, stepRow, rows, firstCol, lastCol, stepCol, cols);
}

internal static class AssertExtra
{
    internal static class ExtendedAssert
    {
        /// <summary>
        /// The slice check for one dimension; what names the dimension in the caller.
        /// </summary>
        internal static void IsInRange(long first, long last, int step, string what, long len) => ArrayHelpers.CheckSliceRange(first, last, step, len);
    }
}
