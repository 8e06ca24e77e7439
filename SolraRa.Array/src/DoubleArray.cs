using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
namespace SolraRa.Array
{
    /// <summary>
    /// The dense array of double, on the model of SparseBoolArray.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(DoubleArrayView))]
    public class DoubleArray : ArrayBase<double>
    {
        #region static constructors
        // <summary>
        // Create an instance of a 1D DoubleArray with all its values zero
        // </summary>
        public static DoubleArray Zeros(int length)
        {
            return new DoubleArray(length);
        }

        // <summary>
        // Create an instance of a 2D DoubleArray with all its values zero
        // </summary>
        public static DoubleArray Zeros(int size0, int size1)
        {
            return new DoubleArray(size0, size1);
        }

        // <summary>
        // Create an instance of a DoubleArray filled with the contents of a file with a given file name.
        // </summary>
        public static DoubleArray FromFile(string fileName)
        {
            return new DoubleArray(fileName);
        }

        // <summary>
        // Create an instance of a DoubleArray filled with the contents of a file accessed via a given stream.
        // </summary>
        public static DoubleArray FromStream(Stream stream)
        {
            return new DoubleArray(stream);
        }

        // <summary>
        // Create an instance of a DoubleArray from the given ArrayBase input array
        // </summary>
        public static DoubleArray From(ArrayBase<double> input)
        {
            return new DoubleArray(input);
        }

        // <summary>
        // Create an instance of a DoubleArray which contains the values in the IEnumerable input
        // </summary>
        public static DoubleArray From(IEnumerable input)
        {
            return new DoubleArray(input);
        }
        #endregion

        #region constructors
        internal DoubleArray(IArray<double> inputInterfPtr)
            : base(inputInterfPtr)
        { }

        private DoubleArray(string fileName)
            : base(fileName)
        { }

        private DoubleArray(Stream stream)
            : base(stream)
        { }

        private DoubleArray(ArrayBase<double> inputArray)
            : base(inputArray)
        { }

        private DoubleArray(IEnumerable input)
            : base(input)
        { }

        // <summary>
        // Create an instance of a DoubleArray with all its values zero
        // </summary>
        public DoubleArray(int length)
            : base(length)
        { }

        // <summary>
        // Create an instance of a DoubleArray with all its values zero
        // </summary>
        public DoubleArray(int size0, int size1)
            : base(size0, size1)
        { }
        #endregion
        #region ArrayBase additions
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<DoubleArray> Rows
        {
            get
            {
                foreach (IArray<double> priorRow in arrayAccInterf.Rows)
                {
                    yield return new DoubleArray(priorRow);
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<DoubleArray> Cols
        {
            get
            {
                foreach (IArray<double> priorCol in arrayAccInterf.Cols)
                {
                    yield return new DoubleArray(priorCol);
                }
            }
        }

        // <summary>
        // Returns an enumerator over all sets of array elements along the specified dimension,
        // assuming a numbering starting at 0.
        // </summary>
        public IEnumerable<DoubleArray> AlongDim(int dim)
        {
            if (dim < 0 || dim >= this.NumDim)
            {
                throw new ArgumentOutOfRangeException();
            }
            foreach (IArray<double> part in ((IArrayEnumerable<double>)this).AlongDim(dim))
            {
                yield return new DoubleArray(part);
            }
        }

        public IEnumerable<ArrayEntry<double>> RowElements(int rowIndex)
        {
            return arrayAccInterf.RowElements(rowIndex);
        }

        public IEnumerable<ArrayEntry<double>> ColumnElements(int colIndex)
        {
            return arrayAccInterf.ColumnElements(colIndex);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DoubleArray T
        {
            get
            {
                return new DoubleArray(arrayInterf.T);
            }
        }

        public DoubleArray TransposeDeep()
        {
            return new DoubleArray(arrayInterf.TransposeDeep());
        }

        public DoubleArray Transpose()
        {
            return new DoubleArray(arrayInterf.Transpose());
        }

        public DoubleArray CopyDeep()
        {
            return new DoubleArray(arrayInterf.CopyDeep());
        }
        public DoubleArray CopyShallow()
        {
            return new DoubleArray(arrayInterf.CopyShallow());
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DoubleArray Diagonal
        {
            get
            {
                return new DoubleArray(arrayInterf.Diagonal);
            }
            set
            {
                arrayInterf.Diagonal = value.Interf;
            }
        }

        public DoubleArray ToVector()
        {
            return new DoubleArray(arrayInterf.ToVector());
        }

        public DoubleArray GetSlice(int firstIndex, int lastIndex)
        {
            return new DoubleArray(arrayInterf.GetSlice(firstIndex, lastIndex));
        }

        public DoubleArray GetSliceDeep(int firstIndex, int lastIndex)
        {
            return new DoubleArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex));
        }

        public DoubleArray GetSlice(int firstIndex, int lastIndex, int step)
        {
            return new DoubleArray(arrayInterf.GetSlice(firstIndex, lastIndex, step));
        }

        public DoubleArray GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            return new DoubleArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex, step));
        }

        public DoubleArray GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new DoubleArray(arrayInterf.GetSlice(firstRow, lastRow, firstCol, lastCol));
        }

        public DoubleArray GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new DoubleArray(arrayInterf.GetSliceDeep(firstRow, lastRow, firstCol, lastCol));
        }

        public DoubleArray GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new DoubleArray(arrayInterf.GetSliceDeep(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        public DoubleArray GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new DoubleArray(arrayInterf.GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        public DoubleArray GetSliceDeep(params Slice[] slices)
        {
            return new DoubleArray(GetSliceDeepParams(slices));
        }

        public DoubleArray GetSlice(params Slice[] slices)
        {
            return new DoubleArray(GetSliceShallowParams(slices));
        }

        public DoubleArray GetArrayEntries(IEnumerable<IArrayEntry> arrayEntries)
        {
            return new DoubleArray(arrayAccInterf.GetEntries(arrayEntries));
        }
        #endregion

        #region arithmetic
        public static DoubleArray operator -(DoubleArray a, DoubleArray b)
        {
            return new DoubleArray(((IMelvaraInternalsDenseNumeric<double>)a.Interf).Subtract((INumArray<double>)b.Interf));
        }

        // <summary>
        // The norm of the array; NormType.Frobenius is the square root of the sum of the squares.
        // </summary>
        public double Norm(NormType normType)
        {
            double sum = 0;
            foreach (double x in this)
            {
                sum += (double)x * x;
            }
            return Math.Sqrt(sum);
        }
        #endregion
    } // class DoubleArray
} // namespace
