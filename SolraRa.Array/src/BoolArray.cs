using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
namespace SolraRa.Array
{
    /// <summary>
    /// The dense array of bool, on the model of SparseBoolArray.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(BoolArrayView))]
    public class BoolArray : ArrayBase<bool>
    {
        #region static constructors
        // <summary>
        // Create an instance of a 1D BoolArray with all its values zero
        // </summary>
        public static BoolArray Zeros(int length)
        {
            return new BoolArray(length);
        }

        // <summary>
        // Create an instance of a 2D BoolArray with all its values zero
        // </summary>
        public static BoolArray Zeros(int size0, int size1)
        {
            return new BoolArray(size0, size1);
        }

        // <summary>
        // Create an instance of a BoolArray filled with the contents of a file with a given file name.
        // </summary>
        public static BoolArray FromFile(string fileName)
        {
            return new BoolArray(fileName);
        }

        // <summary>
        // Create an instance of a BoolArray filled with the contents of a file accessed via a given stream.
        // </summary>
        public static BoolArray FromStream(Stream stream)
        {
            return new BoolArray(stream);
        }

        // <summary>
        // Create an instance of a BoolArray from the given ArrayBase input array
        // </summary>
        public static BoolArray From(ArrayBase<bool> input)
        {
            return new BoolArray(input);
        }

        // <summary>
        // Create an instance of a BoolArray which contains the values in the IEnumerable input
        // </summary>
        public static BoolArray From(IEnumerable input)
        {
            return new BoolArray(input);
        }
        #endregion

        #region constructors
        internal BoolArray(IArray<bool> inputInterfPtr)
            : base(inputInterfPtr)
        { }

        private BoolArray(string fileName)
            : base(fileName)
        { }

        private BoolArray(Stream stream)
            : base(stream)
        { }

        private BoolArray(ArrayBase<bool> inputArray)
            : base(inputArray)
        { }

        private BoolArray(IEnumerable input)
            : base(input)
        { }

        // <summary>
        // Create an instance of a BoolArray with all its values zero
        // </summary>
        public BoolArray(int length)
            : base(length)
        { }

        // <summary>
        // Create an instance of a BoolArray with all its values zero
        // </summary>
        public BoolArray(int size0, int size1)
            : base(size0, size1)
        { }
        #endregion
        #region ArrayBase additions
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<BoolArray> Rows
        {
            get
            {
                foreach (IArray<bool> priorRow in arrayAccInterf.Rows)
                {
                    yield return new BoolArray(priorRow);
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<BoolArray> Cols
        {
            get
            {
                foreach (IArray<bool> priorCol in arrayAccInterf.Cols)
                {
                    yield return new BoolArray(priorCol);
                }
            }
        }

        // <summary>
        // Returns an enumerator over all sets of array elements along the specified dimension,
        // assuming a numbering starting at 0.
        // </summary>
        public IEnumerable<BoolArray> AlongDim(int dim)
        {
            if (dim < 0 || dim >= this.NumDim)
            {
                throw new ArgumentOutOfRangeException();
            }
            foreach (IArray<bool> part in ((IArrayEnumerable<bool>)this).AlongDim(dim))
            {
                yield return new BoolArray(part);
            }
        }

        public IEnumerable<ArrayEntry<bool>> RowElements(int rowIndex)
        {
            return arrayAccInterf.RowElements(rowIndex);
        }

        public IEnumerable<ArrayEntry<bool>> ColumnElements(int colIndex)
        {
            return arrayAccInterf.ColumnElements(colIndex);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public BoolArray T
        {
            get
            {
                return new BoolArray(arrayInterf.T);
            }
        }

        public BoolArray TransposeDeep()
        {
            return new BoolArray(arrayInterf.TransposeDeep());
        }

        public BoolArray Transpose()
        {
            return new BoolArray(arrayInterf.Transpose());
        }

        public BoolArray CopyDeep()
        {
            return new BoolArray(arrayInterf.CopyDeep());
        }
        public BoolArray CopyShallow()
        {
            return new BoolArray(arrayInterf.CopyShallow());
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public BoolArray Diagonal
        {
            get
            {
                return new BoolArray(arrayInterf.Diagonal);
            }
            set
            {
                arrayInterf.Diagonal = value.Interf;
            }
        }

        public BoolArray ToVector()
        {
            return new BoolArray(arrayInterf.ToVector());
        }

        public BoolArray GetSlice(int firstIndex, int lastIndex)
        {
            return new BoolArray(arrayInterf.GetSlice(firstIndex, lastIndex));
        }

        public BoolArray GetSliceDeep(int firstIndex, int lastIndex)
        {
            return new BoolArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex));
        }

        public BoolArray GetSlice(int firstIndex, int lastIndex, int step)
        {
            return new BoolArray(arrayInterf.GetSlice(firstIndex, lastIndex, step));
        }

        public BoolArray GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            return new BoolArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex, step));
        }

        public BoolArray GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new BoolArray(arrayInterf.GetSlice(firstRow, lastRow, firstCol, lastCol));
        }

        public BoolArray GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new BoolArray(arrayInterf.GetSliceDeep(firstRow, lastRow, firstCol, lastCol));
        }

        public BoolArray GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new BoolArray(arrayInterf.GetSliceDeep(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        public BoolArray GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new BoolArray(arrayInterf.GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        public BoolArray GetSliceDeep(params Slice[] slices)
        {
            return new BoolArray(GetSliceDeepParams(slices));
        }

        public BoolArray GetSlice(params Slice[] slices)
        {
            return new BoolArray(GetSliceShallowParams(slices));
        }

        public BoolArray GetArrayEntries(IEnumerable<IArrayEntry> arrayEntries)
        {
            return new BoolArray(arrayAccInterf.GetEntries(arrayEntries));
        }
        #endregion
    } // class BoolArray
} // namespace
