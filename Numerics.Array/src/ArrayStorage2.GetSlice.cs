/*
 * Slicing, region-update and bulk-fill helpers for complex-valued array storage, where each method
 * receives the element memory as a raw pointer rather than holding it. The unstepped GetSlice
 * overloads forward to the stepped ones with a step of 1. Those stepped overloads write a new
 * view's sizes, strides, steps and offset, and copy no elements. UpdateFast copies a smaller array
 * into a rectangular region one element at a time through Get and Set. The SetFromArray overloads
 * try a fixed sequence of element types and stop at the first conversion that reports success.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

#endregion

namespace Numerics.Array
{
    partial class ArrayStorage2
    {
        /// <summary>
        /// An internal method that gets an array containing a slice of this one.
        /// It assumes that all the components of the slice are valid, and does
        /// not check them.
        /// </summary>
        /// <param name="slicedArray">
        /// The newly created array containing this array's slice.
        /// </param>
        /// <param name="firstRow">The starting position for the row slice</param>
        /// <param name="lastRow">The ending position for the row slice</param>
        /// <param name="firstCol">The starting position for the col slice</param>
        /// <param name="lastCol">The ending position for the col slice</param>
        internal void GetSlice(ArrayStorage2 slicedArray,
                                       Int32 firstRow, Int32 lastRow,
                                       Int32 firstCol, Int32 lastCol) {
            // Bounds are inclusive, so firstRow 1 and lastRow 3 give a 3-row slice. Negative
            // bounds are counted from the end by the stepped overload.
            GetSlice(slicedArray, firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        protected void GetSlice(ArrayStorage2 slicedArray, Int32 firstIndex, Int32 lastIndex)
        {
            // Same forwarding for the single-index form. The stepped overload decides whether the
            // slice runs along rows or columns from this view's shape.
            GetSlice(slicedArray, firstIndex, lastIndex, 1);
        }

        unsafe protected void FillArray(List<IList<Int32>> indices, Int64[] strides,
                                                System.Numerics.Complex* srcMemPtr,
                                                System.Numerics.Complex* destMemPtr)
        {

            // Scratch buffer with one slot per dimension, handed to EnumerateIndex as its working
            // index.
            Int32[] abundleIdx = new Int32[numdim];
            // Enumeration starts at dimension 0 with that dimension's first listed index, so
            // indices and its first list must each hold at least one entry. destMemPtr is passed
            // by reference, so EnumerateIndex can move the write position.
            EnumerateIndex(0, indices[0][0], indices, strides, srcMemPtr, ref destMemPtr, abundleIdx);

        }

        unsafe protected void UpdateFast(Int32 firstRow, Int32 firstCol,
                                                      System.Numerics.Complex* thisMemPtr,
                                                      ArrayStorage2 arrayToCopy, System.Numerics.Complex* arrayToCopyMemPtr)
        {
            // lastRow and lastCol are exclusive ends here because the loops use <. GetSlice, by
            // contrast, treats its last values as inclusive.
            Int32 i, j, lastRow, lastCol;
            Int32 numdimcopy = arrayToCopy.NumDim;
            if (numdimcopy == 2)
            {
                // Example: a 2x3 source placed at row 1, column 4 gives lastRow 3 and lastCol 7,
                // so it fills rows 1–2 and columns 4–6.
                lastRow = arrayToCopy.size0 + firstRow;
                lastCol = arrayToCopy.size1 + firstCol;
            }
            else if (numdimcopy == 1)
            {
                // A 1D source is treated as a single row of len elements that starts at firstCol.
                lastRow = firstRow + 1;
                lastCol = (Int32)arrayToCopy.len + firstCol;
            }
            else
            {
                throw new Exception("Cannot call UpdateFast with dimension > 2");
            }
            // Validation happens before any write. Because the ends are exclusive, a region may
            // end exactly at size0 or size1.
            CheckUpdateIndices(firstRow, lastRow, firstCol, lastCol);
            // do subslice loop
            for (i = firstRow; i < lastRow; i++)
                for (j = firstCol; j < lastCol; j++) {
                    // The source is read at offsets relative to the region's top-left corner, so
                    // source (0,0) lands on (firstRow, firstCol).
                    System.Numerics.Complex val = arrayToCopy.Get(i - firstRow, j - firstCol, arrayToCopyMemPtr);
                    
                    Set(i, j, val, thisMemPtr);
                }

        }

        /// <summary>
        /// Tries element types in the order Complex, Double, Single, Int32, Boolean, Object and
        /// stops at the first SetFromConverted call that returns true. It returns false only if all
        /// six fail.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe protected Boolean SetFromArray(System.Numerics.Complex* thisMemPtr, IArrayBase inputArray, IList<Int32> sizes)
        {
            Boolean rettype = SetFromConverted<System.Numerics.Complex>(thisMemPtr, inputArray, sizes);
            if (!rettype)
            {
                rettype = SetFromConverted<Double>(thisMemPtr, inputArray, sizes);
                if (!rettype)
                {
                    rettype = SetFromConverted<Single>(thisMemPtr, inputArray, sizes);
                    if (!rettype)
                    {
                        rettype = SetFromConverted<Int32>(thisMemPtr, inputArray, sizes);
                        if (!rettype)
                        {
                            rettype = SetFromConverted<Boolean>(thisMemPtr, inputArray, sizes);
                            if (!rettype)
                            {
                                rettype = SetFromConverted<Object>(thisMemPtr, inputArray, sizes);
                            }
                        }
                    }
                }
            }
            return rettype;
        }

                /// <summary>
                /// This overload first checks whether the input already holds Complex elements. If
                /// so, it copies them without conversion and always returns true. Otherwise it
                /// tries the same conversions as the sizes-list overload, with Complex moved to the
                /// end.
                /// </summary>
                [return: MarshalAs(UnmanagedType.U1)]
        unsafe protected Boolean SetFromArray(System.Numerics.Complex* thisMemPtr, IArrayBase inputArray, Int32 numRows, Int32 numCols)
        {
            Boolean rettype;
            IArray<System.Numerics.Complex> inputDyn = inputArray as IArray<System.Numerics.Complex>;
            if (null != inputDyn)
            {
                SetArrayValsSameType(thisMemPtr, inputDyn, numRows, numCols);
                rettype = true;
                return rettype;
            }
            rettype = SetFromConverted<Double>(thisMemPtr, inputArray, numRows, numCols);
            if (!rettype)
            {
                rettype = SetFromConverted<Single>(thisMemPtr, inputArray, numRows, numCols);
                if (!rettype)
                {
                    rettype = SetFromConverted<Int32>(thisMemPtr, inputArray, numRows, numCols);
                    if (!rettype)
                    {
                        rettype = SetFromConverted<Boolean>(thisMemPtr, inputArray, numRows, numCols);
                        if (!rettype)
                        {
                            rettype = SetFromConverted<Object>(thisMemPtr, inputArray, numRows, numCols);
                            if (!rettype)
                            {
                                // Complex conversion is attempted last, only after the direct
                                // IArray<Complex> cast has failed and every other element type has
                                // been refused.
                                rettype = SetFromConverted<System.Numerics.Complex>(thisMemPtr, inputArray, numRows, numCols);
                            }
                        }
                    }
                }
            }
            return rettype;
        }
    }

}
