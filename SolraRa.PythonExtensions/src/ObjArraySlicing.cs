namespace SolraRa.PythonExtensions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using SolraRa.Array;

    /// <summary>
    /// Python-style assignment into an ObjArray, for the ObjectSetSlicePythonic extension
    /// methods: the slices (PySlice) come first and the value (an object or an array to copy
    /// from) last.
    /// </summary>
    public static class ObjArraySlicing
    {
        public static void __setitem__(ObjArray inputArray, object[] slicesThenValue)
        {
            int numSlices = slicesThenValue.Length - 1;
            List<ISlice> slices = new List<ISlice>(numSlices);
            for (int i = 0; i < numSlices; i++)
            {
                slices.Add((ISlice)slicesThenValue[i]);
            }
            object value = slicesThenValue[numSlices];
            IArray<object> array = inputArray;
            ArrayBase<object> arrayToCopy = value as ArrayBase<object>;
            if (arrayToCopy != null)
            {
                array.SetSlice(arrayToCopy.Interf, slices);
            }
            else
            {
                array.SetSlice(value, slices);
            }
        }

        public static void __setitem__(ObjArray inputArray, int index, object value)
        {
            SliceBase<object>.SetItem(inputArray, index, value);
        }

        public static void __setitem__(ObjArray inputArray, int index0, int index1, object value)
        {
            SliceBase<object>.SetItem(inputArray, index0, index1, value);
        }

        public static void __setitem__(ObjArray inputArray, IEnumerable indices, object value)
        {
            List<int> indexList = new List<int>();
            foreach (object index in indices)
            {
                indexList.Add(Convert.ToInt32(index));
            }
            // Negative indices count from the end of their axis; one (flat) index from the end of
            // all the elements.
            int[] sizes = indexList.Count == 1 ? new int[] { (int)inputArray.NumElements } : inputArray.Size;
            for (int dim = 0; dim < indexList.Count && dim < sizes.Length; dim++)
            {
                indexList[dim] = SliceBase<object>.FromEnd(indexList[dim], sizes[dim]);
            }
            IArray<object> array = inputArray;
            array[indexList] = value;
        }
    }
}
