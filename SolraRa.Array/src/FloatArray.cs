using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
namespace SolraRa.Array
{
    /// <summary>
    /// The dense array of float, on the model of SparseBoolArray.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(FloatArrayView))]
    public class FloatArray : ArrayBase<float>
    {
        #region static constructors
        // <summary>
        // Create an instance of a 1D FloatArray with all its values zero
        // </summary>
        public static FloatArray Zeros(int length)
        {
            return new FloatArray(length);
        }

        // <summary>
        // Create an instance of a 2D FloatArray with all its values zero
        // </summary>
        public static FloatArray Zeros(int size0, int size1)
        {
            return new FloatArray(size0, size1);
        }

        // <summary>
        // Create an instance of a FloatArray filled with the contents of a file with a given file name.
        // </summary>
        public static FloatArray FromFile(string fileName)
        {
            return new FloatArray(fileName);
        }

        // <summary>
        // Create an instance of a FloatArray filled with the contents of a file accessed via a given stream.
        // </summary>
        public static FloatArray FromStream(Stream stream)
        {
            return new FloatArray(stream);
        }

        // <summary>
        // Create an instance of a FloatArray from the given ArrayBase input array
        // </summary>
        public static FloatArray From(ArrayBase<float> input)
        {
            return new FloatArray(input);
        }

        // <summary>
        // Create an instance of a FloatArray which contains the values in the IEnumerable input
        // </summary>
        public static FloatArray From(IEnumerable input)
        {
            return new FloatArray(input);
        }
        #endregion

        #region constructors
        internal FloatArray(IArray<float> inputInterfPtr)
            : base(inputInterfPtr)
        { }

        private FloatArray(string fileName)
            : base(fileName)
        { }

        private FloatArray(Stream stream)
            : base(stream)
        { }

        private FloatArray(ArrayBase<float> inputArray)
            : base(inputArray)
        { }

        private FloatArray(IEnumerable input)
            : base(input)
        { }

        // <summary>
        // Create an instance of a FloatArray with all its values zero
        // </summary>
        public FloatArray(int length)
            : base(length)
        { }

        // <summary>
        // Create an instance of a FloatArray with all its values zero
        // </summary>
        public FloatArray(int size0, int size1)
            : base(size0, size1)
        { }
        #endregion
        #region ArrayBase additions
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<FloatArray> Rows
        {
            get
            {
                foreach (IArray<float> priorRow in arrayAccInterf.Rows)
                {
                    yield return new FloatArray(priorRow);
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<FloatArray> Cols
        {
            get
            {
                foreach (IArray<float> priorCol in arrayAccInterf.Cols)
                {
                    yield return new FloatArray(priorCol);
                }
            }
        }

        // <summary>
        // Returns an enumerator over all sets of array elements along the specified dimension,
        // assuming a numbering starting at 0.
        // </summary>
        public IEnumerable<FloatArray> AlongDim(int dim)
        {
            if (dim < 0 || dim >= this.NumDim)
            {
                throw new ArgumentOutOfRangeException();
            }
            foreach (IArray<float> part in ((IArrayEnumerable<float>)this).AlongDim(dim))
            {
                yield return new FloatArray(part);
            }
        }

        public IEnumerable<ArrayEntry<float>> RowElements(int rowIndex)
        {
            return arrayAccInterf.RowElements(rowIndex);
        }

        public IEnumerable<ArrayEntry<float>> ColumnElements(int colIndex)
        {
            return arrayAccInterf.ColumnElements(colIndex);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FloatArray T
        {
            get
            {
                return new FloatArray(arrayInterf.T);
            }
        }

        public FloatArray TransposeDeep()
        {
            return new FloatArray(arrayInterf.TransposeDeep());
        }

        public FloatArray Transpose()
        {
            return new FloatArray(arrayInterf.Transpose());
        }

        public FloatArray CopyDeep()
        {
            return new FloatArray(arrayInterf.CopyDeep());
        }
        public FloatArray CopyShallow()
        {
            return new FloatArray(arrayInterf.CopyShallow());
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FloatArray Diagonal
        {
            get
            {
                return new FloatArray(arrayInterf.Diagonal);
            }
            set
            {
                arrayInterf.Diagonal = value.Interf;
            }
        }

        public FloatArray ToVector()
        {
            return new FloatArray(arrayInterf.ToVector());
        }

        public FloatArray GetSlice(int firstIndex, int lastIndex)
        {
            return new FloatArray(arrayInterf.GetSlice(firstIndex, lastIndex));
        }

        public FloatArray GetSliceDeep(int firstIndex, int lastIndex)
        {
            return new FloatArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex));
        }

        public FloatArray GetSlice(int firstIndex, int lastIndex, int step)
        {
            return new FloatArray(arrayInterf.GetSlice(firstIndex, lastIndex, step));
        }

        public FloatArray GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            return new FloatArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex, step));
        }

        public FloatArray GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new FloatArray(arrayInterf.GetSlice(firstRow, lastRow, firstCol, lastCol));
        }

        public FloatArray GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new FloatArray(arrayInterf.GetSliceDeep(firstRow, lastRow, firstCol, lastCol));
        }

        public FloatArray GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new FloatArray(arrayInterf.GetSliceDeep(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        public FloatArray GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new FloatArray(arrayInterf.GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        public FloatArray GetSliceDeep(params Slice[] slices)
        {
            return new FloatArray(GetSliceDeepParams(slices));
        }

        public FloatArray GetSlice(params Slice[] slices)
        {
            return new FloatArray(GetSliceShallowParams(slices));
        }

        public FloatArray GetArrayEntries(IEnumerable<IArrayEntry> arrayEntries)
        {
            return new FloatArray(arrayAccInterf.GetEntries(arrayEntries));
        }
        #endregion

        #region arithmetic
        public static FloatArray operator -(FloatArray a, FloatArray b)
        {
            return new FloatArray(((IMelvaraInternalsDenseNumeric<float>)a.Interf).Subtract((INumArray<float>)b.Interf));
        }

        // <summary>
        // The norm of the array; NormType.Frobenius is the square root of the sum of the squares.
        // </summary>
        public double Norm(NormType normType)
        {
            double sum = 0;
            foreach (float x in this)
            {
                sum += (double)x * x;
            }
            return Math.Sqrt(sum);
        }
        #endregion
    } // class FloatArray
} // namespace
