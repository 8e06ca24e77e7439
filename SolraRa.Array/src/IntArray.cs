using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
namespace SolraRa.Array
{
    /// <summary>
    /// The dense array of int, on the model of SparseBoolArray.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(IntArrayView))]
    public class IntArray : ArrayBase<int>
    {
        #region static constructors
        // <summary>
        // Create an instance of a 1D IntArray with all its values zero
        // </summary>
        public static IntArray Zeros(int length)
        {
            return new IntArray(length);
        }

        // <summary>
        // Create an instance of a 2D IntArray with all its values zero
        // </summary>
        public static IntArray Zeros(int size0, int size1)
        {
            return new IntArray(size0, size1);
        }

        // <summary>
        // Create an instance of a IntArray filled with the contents of a file with a given file name.
        // </summary>
        public static IntArray FromFile(string fileName)
        {
            return new IntArray(fileName);
        }

        // <summary>
        // Create an instance of a IntArray filled with the contents of a file accessed via a given stream.
        // </summary>
        public static IntArray FromStream(Stream stream)
        {
            return new IntArray(stream);
        }

        // <summary>
        // Create an instance of a IntArray from the given ArrayBase input array
        // </summary>
        public static IntArray From(ArrayBase<int> input)
        {
            return new IntArray(input);
        }

        // <summary>
        // Create an instance of a IntArray which contains the values in the IEnumerable input
        // </summary>
        public static IntArray From(IEnumerable input)
        {
            return new IntArray(input);
        }
        #endregion

        #region constructors
        internal IntArray(IArray<int> inputInterfPtr)
            : base(inputInterfPtr)
        { }

        private IntArray(string fileName)
            : base(fileName)
        { }

        private IntArray(Stream stream)
            : base(stream)
        { }

        private IntArray(ArrayBase<int> inputArray)
            : base(inputArray)
        { }

        private IntArray(IEnumerable input)
            : base(input)
        { }

        // <summary>
        // Create an instance of a IntArray with all its values zero
        // </summary>
        public IntArray(int length)
            : base(length)
        { }

        // <summary>
        // Create an instance of a IntArray with all its values zero
        // </summary>
        public IntArray(int size0, int size1)
            : base(size0, size1)
        { }
        #endregion
        #region ArrayBase additions
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<IntArray> Rows
        {
            get
            {
                foreach (IArray<int> priorRow in arrayAccInterf.Rows)
                {
                    yield return new IntArray(priorRow);
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<IntArray> Cols
        {
            get
            {
                foreach (IArray<int> priorCol in arrayAccInterf.Cols)
                {
                    yield return new IntArray(priorCol);
                }
            }
        }

        // <summary>
        // Returns an enumerator over all sets of array elements along the specified dimension,
        // assuming a numbering starting at 0.
        // </summary>
        public IEnumerable<IntArray> AlongDim(int dim)
        {
            if (dim < 0 || dim >= this.NumDim)
            {
                throw new ArgumentOutOfRangeException();
            }
            foreach (IArray<int> part in ((IArrayEnumerable<int>)this).AlongDim(dim))
            {
                yield return new IntArray(part);
            }
        }

        public IEnumerable<ArrayEntry<int>> RowElements(int rowIndex)
        {
            return arrayAccInterf.RowElements(rowIndex);
        }

        public IEnumerable<ArrayEntry<int>> ColumnElements(int colIndex)
        {
            return arrayAccInterf.ColumnElements(colIndex);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntArray T
        {
            get
            {
                return new IntArray(arrayInterf.T);
            }
        }

        public IntArray TransposeDeep()
        {
            return new IntArray(arrayInterf.TransposeDeep());
        }

        public IntArray Transpose()
        {
            return new IntArray(arrayInterf.Transpose());
        }

        public IntArray CopyDeep()
        {
            return new IntArray(arrayInterf.CopyDeep());
        }
        public IntArray CopyShallow()
        {
            return new IntArray(arrayInterf.CopyShallow());
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntArray Diagonal
        {
            get
            {
                return new IntArray(arrayInterf.Diagonal);
            }
            set
            {
                arrayInterf.Diagonal = value.Interf;
            }
        }

        public IntArray ToVector()
        {
            return new IntArray(arrayInterf.ToVector());
        }

        public IntArray GetSlice(int firstIndex, int lastIndex)
        {
            return new IntArray(arrayInterf.GetSlice(firstIndex, lastIndex));
        }

        public IntArray GetSliceDeep(int firstIndex, int lastIndex)
        {
            return new IntArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex));
        }

        public IntArray GetSlice(int firstIndex, int lastIndex, int step)
        {
            return new IntArray(arrayInterf.GetSlice(firstIndex, lastIndex, step));
        }

        public IntArray GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            return new IntArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex, step));
        }

        public IntArray GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new IntArray(arrayInterf.GetSlice(firstRow, lastRow, firstCol, lastCol));
        }

        public IntArray GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new IntArray(arrayInterf.GetSliceDeep(firstRow, lastRow, firstCol, lastCol));
        }

        public IntArray GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new IntArray(arrayInterf.GetSliceDeep(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        public IntArray GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new IntArray(arrayInterf.GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        public IntArray GetSliceDeep(params Slice[] slices)
        {
            return new IntArray(GetSliceDeepParams(slices));
        }

        public IntArray GetSlice(params Slice[] slices)
        {
            return new IntArray(GetSliceShallowParams(slices));
        }

        public IntArray GetArrayEntries(IEnumerable<IArrayEntry> arrayEntries)
        {
            return new IntArray(arrayAccInterf.GetEntries(arrayEntries));
        }
        #endregion
    } // class IntArray
} // namespace
