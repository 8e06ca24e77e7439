namespace SolraRa.PythonExtensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Scripting.Runtime;
    using SolraRa.Array;
    using ISlice = Microsoft.Scripting.Runtime.ISlice;

    /// <summary>
    /// This class defines the SparseBoolArray pythonic indexers.
    /// </summary>
    public static class SparseBoolSlicing
    {
        #region Set Indices

        /// <summary>
        /// Pythonic indexer for setting a value in a vector.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="index">The index to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, int index, IConvertible value)
        {
            // Conversion runs before anything is written, so a value that cannot become a bool
            // throws and leaves the array unchanged. Nonzero numbers become true and zero becomes
            // false.
            __setitem__(inputArray, index, Convert.ToBoolean(value));
        }

        /// <summary>
        /// Pythonic indexer for setting a value in a vector.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="index">The index to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, int index, bool value)
        {
            // Index handling, including any negative index, is left entirely to
            // SliceBase<bool>.SetItem.
            SliceBase<bool>.SetItem(inputArray, index, value);
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in a 2D array.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="index0">The first index to set.</param>
        /// <param name="index1">The second index to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, int index0, int index1, IConvertible value)
        {
            // Same conversion as the vector form. A failed conversion throws before the array is
            // touched.
            __setitem__(inputArray, index0, index1, Convert.ToBoolean(value));
        }

        /// <summary>
        /// Pythonic indexer for setting a value in a 2D array.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="index0">The first index to set.</param>
        /// <param name="index1">The second index to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, int index0, int index1, bool value)
        {
            SliceBase<bool>.SetItem(inputArray, index0, index1, value);
            return;
        }

        /// <summary>
        /// Pythonic getter for a value in a vector.
        /// </summary>
        /// <param name="inputArray">The array to get from.</param>
        /// <param name="index">The index to get.</param>
        public static bool __getitem__(ArrayBase<bool> inputArray, int index)
        {
            // The scalar getters accept any ArrayBase<bool>. The slicing getters below need a
            // SparseBoolArray because they build one.
            return SliceBase<bool>.GetItem(inputArray, index);
        }

        /// <summary>
        /// Pythonic getter for a value in a 2D array.
        /// </summary>
        /// <param name="inputArray">The array to get from.</param>
        /// <param name="index0">The first index to get.</param>
        /// <param name="index1">The second index to get.</param>
        public static bool __getitem__(ArrayBase<bool> inputArray, int index0, int index1)
        {
            return SliceBase<bool>.GetItem(inputArray, index0, index1);
        }

        #endregion

        #region Arrays of Indices (e.g. X[[1,2,3],[4,5]])

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="entry">An IArrayEntry representing the indices to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, IArrayEntry entry, bool value)
        {
            inputArray[entry] = value;
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="entry">An IArrayEntry representing the indices to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, IArrayEntry entry, IConvertible value)
        {
            // A null value converts to false under Convert.ToBoolean(object), so it writes false
            // rather than throwing.
            inputArray[entry] = Convert.ToBoolean(value);
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="entries">An enumeration of IArrayEntry representing the indices to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, IEnumerable<IArrayEntry> entries,
            IConvertible value)
        {
            // The value is converted once, and the same bool is written to every listed entry. A
            // failing conversion throws before any entry changes.
            inputArray.arrayAccInterf.SetEntries(Convert.ToBoolean(value), entries);
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="entries">An enumeration of IArrayEntry representing the indices to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, IEnumerable<IArrayEntry> entries, bool value)
        {
            // In C# a bool argument binds here rather than to the IConvertible overload, since the
            // exact type is the better match.
            inputArray.arrayAccInterf.SetEntries(value, entries);
            return;
        }

        #endregion

        #region Pythonic Slicing

        /// <summary>
        /// Pythonic indexer for setting a value in a vector.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="slice">The slice to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, ISlice slice, IConvertible value)
        {
            // Every position the slice covers receives the one converted value.
            SliceBase<bool>.SetSlice(inputArray, slice, Convert.ToBoolean(value));
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in a vector.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="slice">The slice to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, ISlice slice, bool value)
        {
            // The slice is passed unresolved; SliceBase<bool>.SetSlice works out the positions.
            SliceBase<bool>.SetSlice(inputArray, slice, value);
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in a vector.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="slice">The slice to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, ISlice slice, ArrayBase<bool> arrayToCopy)
        {
            // Elements come from arrayToCopy's Interf, so a null arrayToCopy throws here before
            // SetSlice runs.
            SliceBase<bool>.SetSlice(inputArray, slice, arrayToCopy.Interf);
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="slice0">The first slice to set.</param>
        /// <param name="slice1">The second slice to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, ISlice slice0, ISlice slice1, bool value)
        {
            // The first slice applies to rows and the second to columns. Every covered cell gets
            // the same value.
            SliceBase<bool>.SetSlice(inputArray, slice0, slice1, value);
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="slice0">The first slice to set.</param>
        /// <param name="slice1">The second slice to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, ISlice slice0, ISlice slice1, IConvertible value)
        {
            // The value is converted before the call, so a bad value fails with nothing written.
            SliceBase<bool>.SetSlice(inputArray, slice0, slice1, Convert.ToBoolean(value));
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="slice0">The first slice to set.</param>
        /// <param name="slice1">The second slice to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, ISlice slice0, ISlice slice1,
            ArrayBase<bool> arrayToCopy)
        {
            // Copies from the source array into the rectangle the two slices cover. A null source
            // throws on the Interf access.
            SliceBase<bool>.SetSlice(inputArray, slice0, slice1, arrayToCopy.Interf);
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="slice">The slice to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, ISlice slice0, int slice1, bool value)
        {
            // Here slice1 is a single column index, not a slice.
            SliceBase<bool>.SetSlice(inputArray, slice0, slice1, value);
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="slice">The slice to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, ISlice slice0, int slice1, IConvertible value)
        {
            // Rows come from the slice and the column is fixed. The value is converted first.
            SliceBase<bool>.SetSlice(inputArray, slice0, slice1, Convert.ToBoolean(value));
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="slice">The slice to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, ISlice slice0, int slice1,
            ArrayBase<bool> arrayToCopy)
        {
            SliceBase<bool>.SetSlice(inputArray, slice0, slice1, arrayToCopy.Interf);
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="slice0">The first slice to set.</param>
        /// <param name="slice1">The second slice to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, int slice0, ISlice slice1, bool value)
        {
            // Here slice0 is a single row index and slice1 is the column slice.
            SliceBase<bool>.SetSlice(inputArray, slice0, slice1, value);
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="slice0">The first slice to set.</param>
        /// <param name="slice1">The second slice to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, int slice0, ISlice slice1, IConvertible value)
        {
            // The row is fixed and the columns come from the slice. The value is converted before
            // the write.
            SliceBase<bool>.SetSlice(inputArray, slice0, slice1, Convert.ToBoolean(value));
            return;
        }

        /// <summary>
        /// Pythonic indexer for setting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to set.</param>
        /// <param name="slice0">The first slice to set.</param>
        /// <param name="slice1">The second slice to set.</param>
        /// <param name="value">The value to assign.</param>
        public static void __setitem__(ArrayBase<bool> inputArray, int slice0, ISlice slice1,
            ArrayBase<bool> arrayToCopy)
        {
            SliceBase<bool>.SetSlice(inputArray, slice0, slice1, arrayToCopy.Interf);
            return;
        }

        /// <summary>
        /// Pythonic indexer for getting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to get from.</param>
        /// <param name="entry">An IArrayEntry representing the indices to get.</param>
        public static bool __getitem__(SparseBoolArray inputArray, IArrayEntry entry)
        {
            return inputArray[entry];
        }

        /// <summary>
        /// Pythonic indexer for getting a value in an array of arbitary dimensions.  Note specializations for 
        /// particular dimensions may be faster so this method should only be called when no other will work.
        /// </summary>
        /// <param name="inputArray">The array to get from.</param>
        /// <param name="arrayEntries">An IEnumerable of IArrayEntries representing the indices to get.</param>
        public static SparseBoolArray __getitem__(SparseBoolArray inputArray, IEnumerable<IArrayEntry> arrayEntries)
        {
            // Always returns a new array built by GetArrayEntries, never a single value, even when
            // only one entry is listed.
            return inputArray.GetArrayEntries(arrayEntries);
        }

        /// <summary>
        /// Pythonic indexer for getting a value in a vector.
        /// </summary>
        /// <param name="inputArray">The array to get from.</param>
        /// <param name="slice">The slice to get.</param>
        public static SparseBoolArray __getitem__(SparseBoolArray inputArray, ISlice slice)
        {
            // Checked first because a single slice is resolved against the total Length, which is
            // the axis length only for a vector.
            if (!inputArray.IsVector())
            {
                throw new ArgumentException("The input must be a vector.");
            }
            int start, stop, step;
            // Turns the scripting-language slice into start, stop and step for an axis of Length
            // elements. The three values go straight to GetSliceDeep.
            SliceHelper.IronPythonSliceToPySlice(slice, inputArray.Length, out start, out stop, out step);
            // The result is a new SparseBoolArray wrapped around what GetSliceDeep returns, not
            // the input array itself.
            return new SparseBoolArray(inputArray.Interf.GetSliceDeep(start, stop, step));
        }

        /// <summary>
        /// Pythonic indexer for getting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to get from.</param>
        /// <param name="slice0">The first slice to get.</param>
        /// <param name="slice1">The second slice to get.</param>
        public static SparseBoolArray __getitem__(SparseBoolArray inputArray, ISlice slice0, ISlice slice1)
        {
            int start0, stop0, step0;
            // Each slice is resolved against its own axis: size0 for rows here, size1 for columns
            // below. Swapping them would clip to the wrong bound.
            SliceHelper.IronPythonSliceToPySlice(slice0, inputArray.size0, out start0, out stop0, out step0);
            int start1, stop1, step1;
            SliceHelper.IronPythonSliceToPySlice(slice1, inputArray.size1, out start1, out stop1, out step1);
            return new SparseBoolArray(inputArray.Interf.GetSliceDeep(start0, stop0, step0,
                start1, stop1, step1));
        }

        /// <summary>
        /// Pythonic indexer for getting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to get from.</param>
        /// <param name="slice0">The first slice to get.</param>
        /// <param name="slice1">The second slice to get.</param>
        public static SparseBoolArray __getitem__(SparseBoolArray inputArray, ISlice slice0, int col)
        {
            // A negative column counts from the end by adding size1 once, so -1 with 5 columns
            // becomes 4. A value below -size1 is still negative after this step.
            if (col < 0)
            {
                col += inputArray.size1;
            }
            int start0, stop0, step0;
            SliceHelper.IronPythonSliceToPySlice(slice0, inputArray.size0, out start0, out stop0, out step0);
            // The column goes in as both start and stop with step 1. That gives a range of just
            // that column, while the rows follow the resolved slice.
            return new SparseBoolArray(inputArray.Interf.GetSliceDeep(start0, stop0, step0,
                col, col, 1));
        }

        /// <summary>
        /// Pythonic indexer for getting a value in an array of arbitary dimensions.
        /// </summary>
        /// <param name="inputArray">The array to get from.</param>
        /// <param name="slice0">The first slice to get.</param>
        /// <param name="slice1">The second slice to get.</param>
        public static SparseBoolArray __getitem__(SparseBoolArray inputArray, int row, ISlice slice1)
        {
            // A negative row counts from the end by adding size0 once, so -2 with 6 rows becomes
            // 4.
            if (row < 0)
            {
                row += inputArray.size0;
            }
            int start1, stop1, step1;
            SliceHelper.IronPythonSliceToPySlice(slice1, inputArray.size1, out start1, out stop1, out step1);
            // The row is passed as both start and stop with step 1, so only that row is taken,
            // across the resolved column slice.
            return new SparseBoolArray(inputArray.Interf.GetSliceDeep(row, row, 1, start1, stop1, step1));
        }

        #endregion
    }
}
