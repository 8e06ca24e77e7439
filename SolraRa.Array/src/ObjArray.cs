using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
namespace SolraRa.Array
{
    /// <summary>
    /// The dense array of object, on the model of SparseBoolArray.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(ObjArrayView))]
    public class ObjArray : ArrayBase<object>
    {
        #region static constructors
        // <summary>
        // Create an instance of a 1D ObjArray with all its values zero
        // </summary>
        public static ObjArray Zeros(int length)
        {
            return new ObjArray(length);
        }

        // <summary>
        // Create an instance of a 2D ObjArray with all its values zero
        // </summary>
        public static ObjArray Zeros(int size0, int size1)
        {
            return new ObjArray(size0, size1);
        }

        // <summary>
        // Create an instance of a ObjArray filled with the contents of a file with a given file name.
        // </summary>
        public static ObjArray FromFile(string fileName)
        {
            return new ObjArray(fileName);
        }

        // <summary>
        // Create an instance of a ObjArray filled with the contents of a file accessed via a given stream.
        // </summary>
        public static ObjArray FromStream(Stream stream)
        {
            return new ObjArray(stream);
        }

        // <summary>
        // Create an instance of a ObjArray from the given ArrayBase input array
        // </summary>
        public static ObjArray From(ArrayBase<object> input)
        {
            return new ObjArray(input);
        }

        // <summary>
        // Create an instance of a ObjArray which contains the values in the IEnumerable input
        // </summary>
        public static ObjArray From(IEnumerable input)
        {
            return new ObjArray(input);
        }
        #endregion

        #region constructors
        internal ObjArray(IArray<object> inputInterfPtr)
            : base(inputInterfPtr)
        { }

        private ObjArray(string fileName)
            : base(fileName)
        { }

        private ObjArray(Stream stream)
            : base(stream)
        { }

        private ObjArray(ArrayBase<object> inputArray)
            : base(inputArray)
        { }

        private ObjArray(IEnumerable input)
            : base(input)
        { }

        // <summary>
        // Create an instance of a ObjArray with all its values zero
        // </summary>
        public ObjArray(int length)
            : base(length)
        { }

        // <summary>
        // Create an instance of a ObjArray with all its values zero
        // </summary>
        public ObjArray(int size0, int size1)
            : base(size0, size1)
        { }
        #endregion
        #region ArrayBase additions
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<ObjArray> Rows
        {
            get
            {
                foreach (IArray<object> priorRow in arrayAccInterf.Rows)
                {
                    yield return new ObjArray(priorRow);
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<ObjArray> Cols
        {
            get
            {
                foreach (IArray<object> priorCol in arrayAccInterf.Cols)
                {
                    yield return new ObjArray(priorCol);
                }
            }
        }

        // <summary>
        // Returns an enumerator over all sets of array elements along the specified dimension,
        // assuming a numbering starting at 0.
        // </summary>
        public IEnumerable<ObjArray> AlongDim(int dim)
        {
            if (dim < 0 || dim >= this.NumDim)
            {
                throw new ArgumentOutOfRangeException();
            }
            foreach (IArray<object> part in ((IArrayEnumerable<object>)this).AlongDim(dim))
            {
                yield return new ObjArray(part);
            }
        }

        public IEnumerable<ArrayEntry<object>> RowElements(int rowIndex)
        {
            return arrayAccInterf.RowElements(rowIndex);
        }

        public IEnumerable<ArrayEntry<object>> ColumnElements(int colIndex)
        {
            return arrayAccInterf.ColumnElements(colIndex);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ObjArray T
        {
            get
            {
                return new ObjArray(arrayInterf.T);
            }
        }

        public ObjArray TransposeDeep()
        {
            return new ObjArray(arrayInterf.TransposeDeep());
        }

        public ObjArray Transpose()
        {
            return new ObjArray(arrayInterf.Transpose());
        }

        public ObjArray CopyDeep()
        {
            return new ObjArray(arrayInterf.CopyDeep());
        }
        public ObjArray CopyShallow()
        {
            return new ObjArray(arrayInterf.CopyShallow());
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ObjArray Diagonal
        {
            get
            {
                return new ObjArray(arrayInterf.Diagonal);
            }
            set
            {
                arrayInterf.Diagonal = value.Interf;
            }
        }

        public ObjArray ToVector()
        {
            return new ObjArray(arrayInterf.ToVector());
        }

        public ObjArray GetSlice(int firstIndex, int lastIndex)
        {
            return new ObjArray(arrayInterf.GetSlice(firstIndex, lastIndex));
        }

        public ObjArray GetSliceDeep(int firstIndex, int lastIndex)
        {
            return new ObjArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex));
        }

        public ObjArray GetSlice(int firstIndex, int lastIndex, int step)
        {
            return new ObjArray(arrayInterf.GetSlice(firstIndex, lastIndex, step));
        }

        public ObjArray GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            return new ObjArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex, step));
        }

        public ObjArray GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new ObjArray(arrayInterf.GetSlice(firstRow, lastRow, firstCol, lastCol));
        }

        public ObjArray GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new ObjArray(arrayInterf.GetSliceDeep(firstRow, lastRow, firstCol, lastCol));
        }

        public ObjArray GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new ObjArray(arrayInterf.GetSliceDeep(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        public ObjArray GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new ObjArray(arrayInterf.GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        public ObjArray GetSliceDeep(params Slice[] slices)
        {
            return new ObjArray(GetSliceDeepParams(slices));
        }

        public ObjArray GetSlice(params Slice[] slices)
        {
            return new ObjArray(GetSliceShallowParams(slices));
        }

        public ObjArray GetArrayEntries(IEnumerable<IArrayEntry> arrayEntries)
        {
            return new ObjArray(arrayAccInterf.GetEntries(arrayEntries));
        }
        #endregion
    } // class ObjArray
} // namespace
