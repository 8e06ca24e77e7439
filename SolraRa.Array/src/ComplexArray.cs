using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
namespace SolraRa.Array
{
    /// <summary>
    /// The dense array of System.Numerics.Complex, on the model of SparseBoolArray.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(ComplexArrayView))]
    public class ComplexArray : ArrayBase<System.Numerics.Complex>
    {
        #region static constructors
        // <summary>
        // Create an instance of a 1D ComplexArray with all its values zero
        // </summary>
        public static ComplexArray Zeros(int length)
        {
            return new ComplexArray(length);
        }

        // <summary>
        // Create an instance of a 2D ComplexArray with all its values zero
        // </summary>
        public static ComplexArray Zeros(int size0, int size1)
        {
            return new ComplexArray(size0, size1);
        }

        // <summary>
        // Create an instance of a ComplexArray filled with the contents of a file with a given file name.
        // </summary>
        public static ComplexArray FromFile(string fileName)
        {
            return new ComplexArray(fileName);
        }

        // <summary>
        // Create an instance of a ComplexArray filled with the contents of a file accessed via a given stream.
        // </summary>
        public static ComplexArray FromStream(Stream stream)
        {
            return new ComplexArray(stream);
        }

        // <summary>
        // Create an instance of a ComplexArray from the given ArrayBase input array
        // </summary>
        public static ComplexArray From(ArrayBase<System.Numerics.Complex> input)
        {
            return new ComplexArray(input);
        }

        // <summary>
        // Create an instance of a ComplexArray which contains the values in the IEnumerable input
        // </summary>
        public static ComplexArray From(IEnumerable input)
        {
            return new ComplexArray(input);
        }
        #endregion

        #region constructors
        internal ComplexArray(IArray<System.Numerics.Complex> inputInterfPtr)
            : base(inputInterfPtr)
        { }

        private ComplexArray(string fileName)
            : base(fileName)
        { }

        private ComplexArray(Stream stream)
            : base(stream)
        { }

        private ComplexArray(ArrayBase<System.Numerics.Complex> inputArray)
            : base(inputArray)
        { }

        private ComplexArray(IEnumerable input)
            : base(input)
        { }

        // <summary>
        // Create an instance of a ComplexArray with all its values zero
        // </summary>
        public ComplexArray(int length)
            : base(length)
        { }

        // <summary>
        // Create an instance of a ComplexArray with all its values zero
        // </summary>
        public ComplexArray(int size0, int size1)
            : base(size0, size1)
        { }
        #endregion
        #region ArrayBase additions
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<ComplexArray> Rows
        {
            get
            {
                foreach (IArray<System.Numerics.Complex> priorRow in arrayAccInterf.Rows)
                {
                    yield return new ComplexArray(priorRow);
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<ComplexArray> Cols
        {
            get
            {
                foreach (IArray<System.Numerics.Complex> priorCol in arrayAccInterf.Cols)
                {
                    yield return new ComplexArray(priorCol);
                }
            }
        }

        // <summary>
        // Returns an enumerator over all sets of array elements along the specified dimension,
        // assuming a numbering starting at 0.
        // </summary>
        public IEnumerable<ComplexArray> AlongDim(int dim)
        {
            if (dim < 0 || dim >= this.NumDim)
            {
                throw new ArgumentOutOfRangeException();
            }
            foreach (IArray<System.Numerics.Complex> part in ((IArrayEnumerable<System.Numerics.Complex>)this).AlongDim(dim))
            {
                yield return new ComplexArray(part);
            }
        }

        public IEnumerable<ArrayEntry<System.Numerics.Complex>> RowElements(int rowIndex)
        {
            return arrayAccInterf.RowElements(rowIndex);
        }

        public IEnumerable<ArrayEntry<System.Numerics.Complex>> ColumnElements(int colIndex)
        {
            return arrayAccInterf.ColumnElements(colIndex);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ComplexArray T
        {
            get
            {
                return new ComplexArray(arrayInterf.T);
            }
        }

        public ComplexArray TransposeDeep()
        {
            return new ComplexArray(arrayInterf.TransposeDeep());
        }

        public ComplexArray Transpose()
        {
            return new ComplexArray(arrayInterf.Transpose());
        }

        public ComplexArray CopyDeep()
        {
            return new ComplexArray(arrayInterf.CopyDeep());
        }
        public ComplexArray CopyShallow()
        {
            return new ComplexArray(arrayInterf.CopyShallow());
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ComplexArray Diagonal
        {
            get
            {
                return new ComplexArray(arrayInterf.Diagonal);
            }
            set
            {
                arrayInterf.Diagonal = value.Interf;
            }
        }

        public ComplexArray ToVector()
        {
            return new ComplexArray(arrayInterf.ToVector());
        }

        public ComplexArray GetSlice(int firstIndex, int lastIndex)
        {
            return new ComplexArray(arrayInterf.GetSlice(firstIndex, lastIndex));
        }

        public ComplexArray GetSliceDeep(int firstIndex, int lastIndex)
        {
            return new ComplexArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex));
        }

        public ComplexArray GetSlice(int firstIndex, int lastIndex, int step)
        {
            return new ComplexArray(arrayInterf.GetSlice(firstIndex, lastIndex, step));
        }

        public ComplexArray GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            return new ComplexArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex, step));
        }

        public ComplexArray GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new ComplexArray(arrayInterf.GetSlice(firstRow, lastRow, firstCol, lastCol));
        }

        public ComplexArray GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new ComplexArray(arrayInterf.GetSliceDeep(firstRow, lastRow, firstCol, lastCol));
        }

        public ComplexArray GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new ComplexArray(arrayInterf.GetSliceDeep(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        public ComplexArray GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new ComplexArray(arrayInterf.GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        public ComplexArray GetSliceDeep(params Slice[] slices)
        {
            return new ComplexArray(GetSliceDeepParams(slices));
        }

        public ComplexArray GetSlice(params Slice[] slices)
        {
            return new ComplexArray(GetSliceShallowParams(slices));
        }

        public ComplexArray GetArrayEntries(IEnumerable<IArrayEntry> arrayEntries)
        {
            return new ComplexArray(arrayAccInterf.GetEntries(arrayEntries));
        }
        #endregion
    } // class ComplexArray
} // namespace
