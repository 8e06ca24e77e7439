/*
 * Maps Python indexing from the engine onto the ArrayBase indexers and SetSlice calls. A plain
 * index goes through FromEnd against the length of its axis (Length for one index, size0 and size1
 * for two). Each ISlice goes through SliceHelper.IronPythonSliceToPySlice to become a start, last
 * index and step. When a slice is paired with a plain index, that index becomes the one-element
 * range index..index with step 1, so each mixed slice-and-index assignment reaches the same
 * six-bound SetSlice as two slices do. Indices past the end are not checked here but passed on to
 * the array.
 */
namespace SolraRa.PythonExtensions
{
    using System;
    using SolraRa.Array;
    using ISlice = Microsoft.Scripting.Runtime.ISlice;

    /// <summary>
    /// Python indexing of an array: a negative index counts from the end of its axis, and a
    /// slice is resolved against the length of the axis it indexes (a vector's Length).
    /// </summary>
    public static class SliceBase<T> where T : new()
    {
        /// <summary>
        /// Adds the length only once: with length 5, -1 becomes 4 and -5 becomes 0, but -6 becomes
        /// -1 and stays negative; indices of 0 or more, even 5 and up, come back unchanged.
        /// </summary>
        internal static int FromEnd(int index, int length)
        {
            return index < 0 ? index + length : index;
        }

        public static T GetItem(ArrayBase<T> inputArray, int index)
        {
            return inputArray[FromEnd(index, inputArray.Length)];
        }

        public static T GetItem(ArrayBase<T> inputArray, int index0, int index1)
        {
            // Each index counts from the end of its own axis: on 3 rows and 4 columns, a[-1, -2]
            // reads row 2, column 2.
            return inputArray[FromEnd(index0, inputArray.size0), FromEnd(index1, inputArray.size1)];
        }

        public static void SetItem(ArrayBase<T> inputArray, int index, T value)
        {
            inputArray[FromEnd(index, inputArray.Length)] = value;
        }

        public static void SetItem(ArrayBase<T> inputArray, int index0, int index1, T value)
        {
            inputArray[FromEnd(index0, inputArray.size0), FromEnd(index1, inputArray.size1)] = value;
        }

        public static void SetSlice(ArrayBase<T> inputArray, ISlice slice, T value)
        {
            int start, stop, step;
            // The slice is resolved against Length, the same length the single-index GetItem and
            // SetItem count from.
            SliceHelper.IronPythonSliceToPySlice(slice, inputArray.Length, out start, out stop, out step);
            inputArray.SetSlice(value, start, stop, step);
        }

        public static void SetSlice(ArrayBase<T> inputArray, ISlice slice, IArray<T> arrayToCopy)
        {
            int start, stop, step;
            SliceHelper.IronPythonSliceToPySlice(slice, inputArray.Length, out start, out stop, out step);
            inputArray.SetSlice(arrayToCopy, start, stop, step);
        }

        public static void SetSlice(ArrayBase<T> inputArray, ISlice slice0, ISlice slice1, T value)
        {
            int start0, stop0, step0, start1, stop1, step1;
            // Each slice is resolved against the axis it indexes, rows against size0 and columns
            // against size1, and both ranges go to the array in one call.
            SliceHelper.IronPythonSliceToPySlice(slice0, inputArray.size0, out start0, out stop0, out step0);
            SliceHelper.IronPythonSliceToPySlice(slice1, inputArray.size1, out start1, out stop1, out step1);
            inputArray.SetSlice(value, start0, stop0, step0, start1, stop1, step1);
        }

        public static void SetSlice(ArrayBase<T> inputArray, ISlice slice0, ISlice slice1, IArray<T> arrayToCopy)
        {
            int start0, stop0, step0, start1, stop1, step1;
            SliceHelper.IronPythonSliceToPySlice(slice0, inputArray.size0, out start0, out stop0, out step0);
            SliceHelper.IronPythonSliceToPySlice(slice1, inputArray.size1, out start1, out stop1, out step1);
            inputArray.SetSlice(arrayToCopy, start0, stop0, step0, start1, stop1, step1);
        }

        public static void SetSlice(ArrayBase<T> inputArray, ISlice slice0, int col, T value)
        {
            int start0, stop0, step0;
            SliceHelper.IronPythonSliceToPySlice(slice0, inputArray.size0, out start0, out stop0, out step0);
            // The plain column is counted from the end and passed as the range col..col with step
            // 1: on 4 columns, a[:, -1] = v gives col 3 and covers column 3 only.
            col = FromEnd(col, inputArray.size1);
            inputArray.SetSlice(value, start0, stop0, step0, col, col, 1);
        }

        public static void SetSlice(ArrayBase<T> inputArray, ISlice slice0, int col, IArray<T> arrayToCopy)
        {
            int start0, stop0, step0;
            SliceHelper.IronPythonSliceToPySlice(slice0, inputArray.size0, out start0, out stop0, out step0);
            col = FromEnd(col, inputArray.size1);
            inputArray.SetSlice(arrayToCopy, start0, stop0, step0, col, col, 1);
        }

        public static void SetSlice(ArrayBase<T> inputArray, int row, ISlice slice1, T value)
        {
            int start1, stop1, step1;
            SliceHelper.IronPythonSliceToPySlice(slice1, inputArray.size1, out start1, out stop1, out step1);
            // The row version of the same: on 3 rows, a[-1, :] = v becomes the range 2..2 with
            // step 1.
            row = FromEnd(row, inputArray.size0);
            inputArray.SetSlice(value, row, row, 1, start1, stop1, step1);
        }

        public static void SetSlice(ArrayBase<T> inputArray, int row, ISlice slice1, IArray<T> arrayToCopy)
        {
            int start1, stop1, step1;
            SliceHelper.IronPythonSliceToPySlice(slice1, inputArray.size1, out start1, out stop1, out step1);
            row = FromEnd(row, inputArray.size0);
            inputArray.SetSlice(arrayToCopy, row, row, 1, start1, stop1, step1);
        }
    }

    /// <summary>
    /// Turns the slice the Python engine passes (a[start:stop:step], any part of it left out) into
    /// the first index, the inclusive last index and the step along an axis of a given length.
    /// </summary>
    public static class SliceHelper
    {
        /// <summary>
        /// A part left out of the slice arrives as null and stays null so PySlice can apply its
        /// default; any other value goes through Convert.ToInt32, which throws for a value outside
        /// the int range.
        /// </summary>
        static int? Bound(object bound)
        {
            return bound == null ? null : Convert.ToInt32(bound);
        }

        public static void IronPythonSliceToPySlice(ISlice slice, int length, out int start, out int stop, out int step)
        {
            PySlice pySlice = new PySlice(Bound(slice.Start), Bound(slice.Stop), Bound(slice.Step));
            start = pySlice.Start(length);
            stop = pySlice.Stop(length);
            step = pySlice.Step();
            // An empty slice such as a[:0] ends before index 0 (-1), which the arrays would count
            // from the end; it is refused, as the arrays refuse the other empty slices.
            if (start < 0 || stop < 0)
                throw new ArgumentOutOfRangeException(null, ArrayExceptStrings.sliceIndexeOutOfBounds);
        }
    }
}
