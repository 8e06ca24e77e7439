namespace SolraRa.PythonExtensions
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Scripting.Runtime;
    using SolraRa.Array;


    /// <summary>
    /// If called from Python, these methods will allow direct pythonic assignment to
    /// the indexers of an ObjArray (e.g. a[1,-1] = 42).  (Note: not valid syntax in C#).
    /// </summary>
    public static class ObjectSetSlicePythonic
    {
        /// <summary>
        /// Pythonic slicing of a vector.
        /// </summary>
        /// <param name="inputArray">The input array.</param>
        /// <param name="slice">A PySlice object representing the slice.</param>
        public static void SetSlicePythonic(this ObjArray inputArray, PySlice slice, object value)
        {
            // The slice and the value travel in one object array, slice first and value last.
            // Every overload in this class builds that same layout.
            ObjArraySlicing.__setitem__(inputArray, new object[] { slice, value });
        }

        /// <summary>
        /// Pythonic slicing of a vector.
        /// </summary>
        /// <param name="inputArray">The input array.</param>
        /// <param name="slice">A PySlice object representing the slice.</param>
        public static void SetSlicePythonic(this ObjArray inputArray, PySlice slice, ArrayBase<object> arrayToCopy)
        {
            // Same packing as the scalar overload, with the array to copy from in the last slot.
            ObjArraySlicing.__setitem__(inputArray, new object[] { slice, arrayToCopy });
        }

        /// <summary>
        /// Pythonic slicing of an array.
        /// </summary>
        /// <param name="inputArray">The input array.</param>
        /// <param name="slice0">A PySlice object representing the slice.</param>
        /// <param name="slice1">A PySlice object representing the slice.</param>
        public static void SetSlicePythonic(this ObjArray inputArray, PySlice slice0, PySlice slice1, object value)
        {
            // For a 2D assignment the row slice comes first, then the column slice, then the
            // value.
            object[] sliceAndValue = new object[3] { slice0, slice1, value };
            ObjArraySlicing.__setitem__(inputArray, sliceAndValue);
        }

        /// <summary>
        /// Pythonic slicing of an array.
        /// </summary>
        /// <param name="inputArray">The input array.</param>
        /// <param name="slice0">A PySlice object representing the slice.</param>
        /// <param name="slice1">A PySlice object representing the slice.</param>
        public static void SetSlicePythonic(this ObjArray inputArray, PySlice slice0, PySlice slice1,
            ArrayBase<object> arrayToCopy)
        {
            object[] sliceAndArray = new object[3] { slice0, slice1, arrayToCopy };
            ObjArraySlicing.__setitem__(inputArray, sliceAndArray);
        }

        /// <summary>
        /// Pythonic slicing of an n-dimensional array.
        /// </summary>
        /// <param name="inputArray">The input array.</param>
        /// <param name="slices">A PySlice[] object representing the slice.</param>
        public static void SetSlicePythonic(this ObjArray inputArray, PySlice[] slices, object value)
        {
            // One slot per slice plus one for the value. With no slices the array holds only the
            // value. A null slices array throws here.
            object[] slicesAndValue = new object[slices.Length + 1];
            for (int i = 0; i < slices.Length; i++)
            {
                slicesAndValue[i] = slices[i];
            }
            // The value always goes after the last slice, at index slices.Length.
            slicesAndValue[slices.Length] = value;
            ObjArraySlicing.__setitem__(inputArray, slicesAndValue);
        }

        /// <summary>
        /// Pythonic slicing of an n-dimensional array.
        /// </summary>
        /// <param name="inputArray">The input array.</param>
        /// <param name="slices">A PySlice[] object representing the slice.</param>
        public static void SetSlicePythonic(this ObjArray inputArray, PySlice[] slices, ArrayBase<object> arrayToCopy)
        {
            // Same layout as the scalar form, but the last slot holds the array to copy from.
            object[] slicesAndArray = new object[slices.Length + 1];
            for (int i = 0; i < slices.Length; i++)
            {
                slicesAndArray[i] = slices[i];
            }
            slicesAndArray[slices.Length] = arrayToCopy;
            ObjArraySlicing.__setitem__(inputArray, slicesAndArray);
        }

        /// <summary>
        /// Pythonic indexing of a vector.
        /// </summary>
        /// <param name="inputArray">The input array.</param>
        /// <param name="index">The one dimensional index.</param>
        public static void SetIndexPythonic(this ObjArray inputArray, int index, object value)
        {
            ObjArraySlicing.__setitem__(inputArray, index, value);
        }

        /// <summary>
        /// Pythonic indexing of an array.
        /// </summary>
        /// <param name="inputArray">The input array.</param>
        /// <param name="index">The one dimensional index.</param>
        public static void SetIndexPythonic(this ObjArray inputArray, int index0, int index1, object value)
        {
            ObjArraySlicing.__setitem__(inputArray, index0, index1, value);
        }

        /// <summary>
        /// Pythonic indexing of an n-dimensional array.
        /// </summary>
        /// <param name="inputArray">The input array.</param>
        /// <param name="indices">An array of indices.</param>
        public static void SetIndexPythonic(this ObjArray inputArray, int[] indices, object value)
        {
            // Each int is boxed into an object slot, because an int[] cannot be used as an
            // object[].
            object[] indicesObjects = new object[indices.Length];
            for (int i = 0; i < indicesObjects.Length; i++)
            {
                indicesObjects[i] = indices[i];
            }
            // The cast fixes at compile time which __setitem__ overload receives the boxed
            // indices. The value goes in as a separate argument.
            ObjArraySlicing.__setitem__(inputArray, indicesObjects, value);
        }
    }
}
