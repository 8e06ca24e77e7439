using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
namespace SolraRa.Array
{
    [Serializable]
    [DebuggerTypeProxy(typeof(SparseDoubleArrayView))]
    public class SparseDoubleArray : ArrayBase<double>, ISparseArray<double>
    {
        #region static constructors
        // <summary>
        // Create an instance of a 1D SparseArray with all its values zero
        // </summary>
        // <param name="length">Number of elements in this SparseDoubleArray</param>
        // <returns>SparseArray instance</returns>
        public static SparseDoubleArray Zeros(int length)
        {
            return new SparseDoubleArray(length);
        }

        // <summary>
        // Create an instance of a 2D SparseArray with all its values zero
        // </summary>
        // <param name="size0">Number of rows</param>
        // <param name="size1">Number of cols</param>
        // <returns>SparseDoubleArray instance</returns>
        public static SparseDoubleArray Zeros(int size0, int size1)
        {
            return new SparseDoubleArray(size0, size1);
        }

        // <summary>
        // Create an instance of a SparseArray filled with the contents of a file with a given file name.
        // </summary>
        // <param name="fileName">Name of file which contains the SparseArray</param>
        // <returns>SparseArray instance</returns>
        public static SparseDoubleArray FromFile(string fileName)
        {
            return new SparseDoubleArray(fileName);
        }

        // <summary>
        // Create an instance of a SparseArray filled with the contents of a file accessed via a given stream.
        // </summary>
        // <param name="stream">Stream of file which contains the SparseDoubleArray</param>
        // <returns>SparseDoubleArray instance</returns>
        public static SparseDoubleArray FromStream(Stream stream)
        {
            return new SparseDoubleArray(stream);
        }

        // <summary>
        // Create an instance of a SparseArray which uses the same value storage as the given ArrayBase input array
        // </summary>
        // <param name="input">An ArrayBase instance, also of type SparseArray</param>
        // <returns>SparseArray instance</returns>
        public static SparseDoubleArray From(ArrayBase<double> input)
        {
            return new SparseDoubleArray(input);
        }

        // <summary>
        // Create an instance of an SparseArray which contains the values in the IEnumerable input
        // </summary>
        // <param name="input">An instance of something implmenting IEnumerable</param>
        // <returns>SparseArray instance</returns>
        public static SparseDoubleArray From(IEnumerable input)
        {
            return new SparseDoubleArray(input);
        }

        #endregion

        #region constructors

        // <summary>
        // This constructor takes an "interface pointer" from another object. It is intended as
        // for internal use only, not for the user directly
        // </summary>
        // <param name="inputInterfPtr">interface of the implementation</param>
        internal SparseDoubleArray(IArray<double> inputInterfPtr)
            : base(inputInterfPtr)
        { }

        // <summary>
        // Create an instance of a SparseArray filled with the contents of a file with a given file name.
        // </summary>
        // <param name="fileName">Name of file which contains the SparseArray</param>
        private SparseDoubleArray(string fileName)
            : base(fileName)
        { }

        // <summary>
        // Create an instance of a SparseArray filled with the contents of a file accessed via a given stream.
        // </summary>
        // <param name="stream">Stream of file which contains the SparseDoubleArray</param>
        private SparseDoubleArray(Stream stream)
            : base(stream)
        { }

        // <summary>
        // Create an instance of a SparseArray which uses the same value storage as the given ArrayBase input array
        // </summary>
        // <param name="inputArray">An ArrayBase, of type SparseArray</param>
        private SparseDoubleArray(ArrayBase<double> inputArray)
            : base(inputArray)
        { }

        // <summary>
        // Create an instance of an ArrayBase which contains the values in the IEnumerable input
        // </summary>
        // <param name="input">An instance of something implmenting IEnumerable</param>
        private SparseDoubleArray(IEnumerable input)
            : base(input)
        { } 

        // <summary>
        // Create an instance of a SparseArray with all its values zero
        // </summary>
        // <param name="length">Number of elements in this SparseDoubleArray</param>
        public SparseDoubleArray(int length)
            : base(length)
        { }

        // <summary>
        // Create an instance of a SparseArray with all its values zero
        // </summary>
        // <param name="size0">Number of rows</param>
        // <param name="size1">Number of columns</param>
        public SparseDoubleArray(int size0, int size1)
            : base(size0, size1)
        { }

        // <summary>
        // Create an instance of an SparseArray by copying from a SparseArray instance.
        // <param name="inputArray">Input SparseArray</param>
        // </summary>
        public SparseDoubleArray(SparseDoubleArray inputArray, SparseStorageFormat storageFormat)
            : base(inputArray, storageFormat)
        { }

        // <summary>
        // Create an instance of an SparseDoubleArray by converting a DoubleArray instance.
        // <param name="inputArray">Input Array</param>
        // </summary>
        public SparseDoubleArray(DoubleArray inputArray, SparseStorageFormat storageFormat)
            : base(inputArray, storageFormat)
        { }

        // <summary>
        // Create an instance of an SparseArray with all its entries set to zero
        // </summary>
        // <param name="size">Number of elements in this SparseArray</param>
        // <param name="storageFormat">Which internal storage format to use</param>
        public SparseDoubleArray(int size, SparseStorageFormat storageFormat)
            : base(size, storageFormat)
        { }

        // <summary>
        // Create an instance of an SparseArray with all its entries set to zero
        // </summary>
        // <param name="size0">Number of rows</param>
        // <param name="size1">Number of cols</param>
        // <param name="storageFormat">Which internal storage format to use</param>
        public SparseDoubleArray(int size0, int size1, SparseStorageFormat storageFormat)
            : base(size0, size1, storageFormat)
        { }

        // <summary>
        // Create an instance of an SparseArray with all its entries set to zero
        // </summary>
        // <param name="size0">Number of rows</param>
        // <param name="size1">Number of cols</param>
        // <param name="density">Guess at the final density of the array</param>
        // <param name="storageFormat">Which internal storage format to use</param>
        public SparseDoubleArray(int size0, int size1, float density, SparseStorageFormat storageFormat)
            : base(size0, size1, density, storageFormat)
        { }

        // <summary>
        // Create an instance of an ArrayBase which contains the values in the inputObject.
        // </summary>
        // <param name="inputObject">Input Object</param>
        // <param name="storageFormat">the preferred storage format for the sparse array</param>
        public SparseDoubleArray(object inputObject, SparseStorageFormat storageFormat)
            : base(inputObject, storageFormat)
        { }
        #region fast import constructors

        // <summary>
        // Create an instance of a SparseDoubleArray using the input lists, assuming by default that
        // they are already sorted. This is faster because the internal representations are 
        // just copied in, instead of being inserted one by one.
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="valueList">list of values</param>
        public SparseDoubleArray(IList index0List, IList valueList)
            : base(index0List, valueList)
        {
        }

        // <summary>
        // Create an instance of a SparseDoubleArray using the input lists, assuming by default that
        // they are already sorted. This is faster because the internal representations are 
        // just copied in, instead of being inserted one by one.
        // </summary>
        // <param name="size0">the number of rows</param>
        // <param name="index0List">list of rows</param>
        // <param name="valueList">list of values</param>
        public SparseDoubleArray(int size0, IList index0List, IList valueList)
            : base(size0, index0List, valueList)
        {
        }

        // <summary>
        // Create an instance of a SparseDoubleArray using the input lists, not assuming that
        // they are already sorted. This is slower because the internal representations are 
        // created element by element, which also entails linked list management.
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="valueList">list of values</param>
        // <param name="useFastInsert">whether to avoid deferred processing until its explicitly asked for</param>
        public SparseDoubleArray(IList index0List, IList valueList, bool useFastInsert)
            : base(index0List, valueList, useFastInsert)
        {
        }

        // <summary>
        // Create an instance of a SparseDoubleArray using the input lists, not assuming that
        // they are already sorted. This is slower because the internal representations are 
        // created element by element, which also entails linked list management.
        // </summary>
        // <param name="size0">the number of rows</param>
        // <param name="index0List">list of rows</param>
        // <param name="valueList">list of values</param>
        // <param name="useFastInsert">whether to avoid deferred processing until its explicitly asked for</param>
        public SparseDoubleArray(int size0, IList index0List, IList valueList, bool useFastInsert)
            : base(size0, index0List, valueList, useFastInsert)
        {
        }

        // <summary>
        // Create an instance of a SparseDoubleArray using the input lists, assuming by default that
        // they are already sorted. This is faster because the internal representations are 
        // just copied in, instead of being inserted one by one.
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        public SparseDoubleArray(IList index0List, IList index1List, IList valueList)
            : base(index0List, index1List, valueList)
        {
        }

        // <summary>
        // Create an instance of a SparseDoubleArray using the input lists, assuming by default that
        // they are already sorted. This is faster because the internal representations are 
        // just copied in, instead of being inserted one by one.
        // </summary>
        // <param name="size0">the number of rows</param>
        // <param name="size1">the number of columns</param>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        public SparseDoubleArray(int size0, int size1, IList index0List, IList index1List, IList valueList)
            : base(size0, size1, index0List, index1List, valueList)
        {
        }

        // <summary>
        // Create an instance of a SparseDoubleArray using the input lists, not assuming that
        // they are already sorted. This is slower because the internal representations are 
        // created element by element, which also entails linked list management.
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        // <param name="useFastInsert">whether to avoid deferred processing until its explicitly asked for</param>
        public SparseDoubleArray(IList index0List, IList index1List, IList valueList, bool useFastInsert)
            : base(index0List, index1List, valueList, useFastInsert)
        {
        }

        // <summary>
        // Create an instance of a SparseDoubleArray using the input lists, not assuming that
        // they are already sorted. This is slower because the internal representations are 
        // created element by element, which also entails linked list management.
        // </summary>
        // <param name="size0">the number of rows</param>
        // <param name="size1">the number of columns</param>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        // <param name="useFastInsert">whether to avoid deferred processing until its explicitly asked for</param>
        public SparseDoubleArray(int size0, int size1, IList index0List, IList index1List, IList valueList, bool useFastInsert)
            : base(size0, size1, index0List, index1List, valueList, useFastInsert)
        {
        }
        #endregion
        // <summary>
        // Create an instance of a SparseDoubleArray filled with the contents of a file with a given file name
        // </summary>
        // <param name="fileName">Name of file which contains the SparseDoubleArray</param>
        // <param name="fileFormat">the format of the file data</param>
        // <param name="zeroIndexing">whether or not row and column indexing is supposed to start at zero</param>
        // <param name="storageFormat">the storage format to be used to represent the data</param>
        public SparseDoubleArray(string fileName, SparseFileFormat fileFormat, bool zeroIndexing, SparseStorageFormat storageFormat)
            : base(fileName, fileFormat, zeroIndexing, storageFormat)
        { }
        #endregion
        #region ArrayBase additions
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        new public IEnumerable<SparseDoubleArray> Rows
        {
            get
            {
                foreach (IArray<double> priorRow in arrayAccInterf.Rows)
                {
                    yield return new SparseDoubleArray(priorRow);
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        new public IEnumerable<SparseDoubleArray> Cols
        {
            get
            {
                foreach (IArray<double> priorCol in arrayAccInterf.Cols)
                {
                    yield return new SparseDoubleArray(priorCol);
                }
            }
        }

        public new IEnumerable<SparseDoubleArray> AlongDim(int dim)
        {
            if (dim < 0 || dim >= this.NumDim)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (dim == 0)
            {
                foreach (IArray<double> priorRow in arrayAccInterf.Rows)
                {
                    yield return new SparseDoubleArray(priorRow);
                }
            }
            else
            {
                foreach (IArray<double> priorCol in arrayAccInterf.Cols)
                {
                    yield return new SparseDoubleArray(priorCol);
                }
            }
        }

        new public IEnumerable<ArrayEntry<double>> RowElements(int rowIndex)
        {
            return arrayAccInterf.RowElements(rowIndex);
        }

        new public IEnumerable<ArrayEntry<double>> ColumnElements(int colIndex)
        {
            return arrayAccInterf.ColumnElements(colIndex);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        new public SparseDoubleArray T
        {
            get
            {
                return new SparseDoubleArray(arrayInterf.T);
            }
        }

        new public SparseDoubleArray TransposeDeep()
        {
            return new SparseDoubleArray(arrayInterf.TransposeDeep());
        }

        new public SparseDoubleArray Transpose()
        {
            return new SparseDoubleArray(arrayInterf.Transpose());
        }

        new public SparseDoubleArray CopyDeep()
        {
            return new SparseDoubleArray(arrayInterf.CopyDeep());
        }
        new public SparseDoubleArray CopyShallow()
        {
            return new SparseDoubleArray(arrayInterf.CopyShallow());
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        new public SparseDoubleArray Diagonal
        {
            get
            {
                return new SparseDoubleArray(arrayInterf.Diagonal);
            }
            set
            {
                arrayInterf.Diagonal = value.Interf;
            }
        }

        new public SparseDoubleArray ToVector()
        {
            return new SparseDoubleArray(arrayInterf.ToVector());
        }

        new public SparseDoubleArray GetSlice(int firstIndex, int lastIndex)
        {
            return new SparseDoubleArray(arrayInterf.GetSlice(firstIndex, lastIndex));
        }

        new public SparseDoubleArray GetSliceDeep(int firstIndex, int lastIndex)
        {
            return new SparseDoubleArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex));
        }

        new public SparseDoubleArray GetSlice(int firstIndex, int lastIndex, int step)
        {
            return new SparseDoubleArray(arrayInterf.GetSlice(firstIndex, lastIndex, step));
        }

        new public SparseDoubleArray GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            return new SparseDoubleArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex, step));
        }

        new public SparseDoubleArray GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new SparseDoubleArray(arrayInterf.GetSlice(firstRow, lastRow, firstCol, lastCol));
        }

        new public SparseDoubleArray GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new SparseDoubleArray(arrayInterf.GetSliceDeep(firstRow, lastRow, firstCol, lastCol));
        }

        new public SparseDoubleArray GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new SparseDoubleArray(arrayInterf.GetSliceDeep(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        new public SparseDoubleArray GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new SparseDoubleArray(arrayInterf.GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        new public SparseDoubleArray GetSliceDeep(params Slice[] slices)
        {
            throw new NotImplementedException("not yet");
        }

        new public SparseDoubleArray GetSlice(params Slice[] slices)
        {
            throw new NotImplementedException("not yet");
        }

        new public SparseDoubleArray GetArrayEntries(IEnumerable<IArrayEntry> arrayEntries)
        {
            return new SparseDoubleArray(arrayAccInterf.GetEntries(arrayEntries));
        }
        #endregion
        #region SparseArray additions
        public new SparseDoubleArray GetColSparse(int colIndex)
        {
            return new SparseDoubleArray(sparseArrayInterf.GetColSparse(colIndex));
        }
        ISparseArray<double> ISparseArray<double>.GetColSparse(int colIndex)
        {
            return new SparseDoubleArray(sparseArrayInterf.GetColSparse(colIndex));
        }
        public new SparseDoubleArray GetColsSparse(IList<int> colsToGet)
        {
            return new SparseDoubleArray(sparseArrayInterf.GetColsSparse(colsToGet));
        }
        ISparseArray<double> ISparseArray<double>.GetColsSparse(IList<int> colsToGet)
        {
            return new SparseDoubleArray(sparseArrayInterf.GetColsSparse(colsToGet));
        }
        public new SparseDoubleArray GetRowSparse(int rowIndex)
        {
            return new SparseDoubleArray(sparseArrayInterf.GetRowSparse(rowIndex));
        }
        ISparseArray<double> ISparseArray<double>.GetRowSparse(int rowIndex)
        {
            return new SparseDoubleArray(sparseArrayInterf.GetRowSparse(rowIndex));
        }
        public new SparseDoubleArray GetRowsSparse(IList<int> rowsToGet)
        {
            return new SparseDoubleArray(sparseArrayInterf.GetRowsSparse(rowsToGet));
        }
        ISparseArray<double> ISparseArray<double>.GetRowsSparse(IList<int> rowsToGet)
        {
            return new SparseDoubleArray(sparseArrayInterf.GetRowsSparse(rowsToGet));
        }
        IArray<double> ISparseArray<double>.Densify()
        {
            return new DoubleArray(sparseArrayInterf.Densify());
        }

        // <summary>
        // Add a numeric value to that found at a given location 
        // in an multi-dimensional sparse array. This and the next function
        // are the preferred method of accessing a sparse array, rather than
        // the indexers because neither requires a search for the location
        // of the value, rather they just call an underlying ManageSparseness3/4
        // virtual function
        // </summary>
        // <param name="i">Row index</param>
        // <param name="j">Column index</param>
        // <param name="value">value the be added to the element at i, j</param>
        public new void AccumulateValue(int i, int j, double value)
        {
            sparseArrayInterf.AccumulateValue(i, j, value);
        }

        // <summary>
        // Add a numeric value to that found at a given index 
        // in a 1D sparse array.
        // </summary>
        // <param name="index">array index (for 1d only)</param>
        // <param name="value">value the be added to the element at index</param>
        public new void AccumulateValue(int index, double value)
        {
            sparseArrayInterf.AccumulateValue(index, value);
        }

        // <summary>
        // Return the number of non-zero values in the given column. 
        // Only works in CSC mode and will throw an exception otherwise
        // </summary>
        // <param name="colIndex">Index of the column in question</param>
        public new int ColumnLength(int colIndex)
        {
            return sparseArrayInterf.ColumnLength(colIndex);
        }

        public new void CommitValues() { sparseArrayInterf.CommitValues(); }

        // <summary>
        // Return the number of actual cells (in addition to zeros) in this array.
        // A cell is actually a 1-D or 2-D subset of a possibly larger array. 
        // Typical cells might be 8x8 in size.
        // </summary>
        public new int CountCells { get { return sparseArrayInterf.CountCells; } }

        // <summary>
        // Return the storage format being used for the Values array
        // </summary>
        public new SparseStorageFormat StorageFormat { get { return sparseArrayInterf.StorageFormat; } }

        // <summary>
        // Given zero-based indexes to a particular element of a sparse array, 
        // try to find its place in the internal representation of the data.
        // For proper behavior, you should probably be calling CommitValues
        // beforehand.
        // </summary>
        // <param name="i"></param>
        // <param name="j"></param>
        // <returns></returns>
        public new int GetCellIndex(int i, int j)
        {
            return sparseArrayInterf.GetCellIndex(i, j);
        }

        // <summary>
        // Return the value of the element from a 2-d sparse array stored
        // in the cell having the input index. This will differ from zero
        // when the input cell index points to a region that is within the cell,
        // but is itself zero, since cells are indivisible units in sparse arrays.
        // </summary>
        // <param name="CellIndex"></param>
        // <returns></returns>
        public new double GetCellValue(int cellIndex)
        {
            return sparseArrayInterf.GetCellValue(cellIndex);
        }

        // <summary>
        // Return the null value  (typically zero) for this class.
        // </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public new double NullValue { get { return sparseArrayInterf.NullValue; } }

        // <summary>
        // Return the number of entries in a given row of the array.
        // Only works when it's in CSR mode and will throw an exception otherwise
        // </summary>
        // <param name="rowIndex">Index of the row in question</param>
        public new int RowLength(int rowIndex)
        {
            return sparseArrayInterf.RowLength(rowIndex);
        }

        // <summary>
        // Swap two of the rows in a 2d sparse array.
        // </summary>
        // <param name="rowIndex1"></param>
        // <param name="rowIndex2"></param>
        public new void SwapRows(int rowIndex1, int rowIndex2)
        {
            sparseArrayInterf.SwapRows(rowIndex1, rowIndex2);
        }

        // <summary>
        // Remove values listed as zero from the linked lists, so that
        // the internal representation will be the size is nominally expected to be.
        // This is an expensive operation
        // </summary>
        public new void RemoveZeros()
        {
            sparseArrayInterf.RemoveZeros();
        }

        // <summary>
        // Import data from an IList object containing the indexes and a second corresponding List
        // containing the values
        // </summary>
        // <param name="index0List">list of indices</param>
        // <param name="valueList">list of values</param>
        public new void ImportFromList(IList index0List, IList valueList)
        {
            sparseArrayInterf.ImportFromList(index0List, valueList, false);
        }

        // <summary>
        // Import data from an IList object containing the indexes and a second corresponding List
        // containing the values
        // </summary>
        // <param name="index0List">list of indices</param>
        // <param name="valueList">list of values</param>
        // <param name="sortedInput">data is sorted by index0</param>
        public new void ImportFromList(IList index0List, IList valueList, bool sortedInput)
        {
            sparseArrayInterf.ImportFromList(index0List, valueList, sortedInput);
        }

        // <summary>
        // Import data from an IList object containing the indexes and a second corresponding List
        // containing the values
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        public new void ImportFromList(IList index0List, IList index1List, IList valueList)
        {
            sparseArrayInterf.ImportFromList(index0List, index1List, valueList, SortOrder.UnSorted);
        }

        // <summary>
        // Import data from an IList object containing the indexes and a second corresponding List
        // containing the values
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        // <param name="inputOrder">Data may come sorted in one of several ways or may not be sorted at all. This parameter indicates the kind of sorting, if any, in the input</param>
        public new void ImportFromList(IList index0List, IList index1List, IList valueList, SortOrder inputOrder)
        {
            sparseArrayInterf.ImportFromList(index0List, index1List, valueList, inputOrder);
        }

        // <summary>
        // Export data from the object to a pair of parallel IList objects containing the indexes and a the  
        // corresponding values
        // </summary>
        // <param name="index0List">list of indices</param>
        // <param name="valueList">list of values</param>
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public new void ExportToList(out IList index0List, out IList valueList)
        {
            sparseArrayInterf.ExportToList(out index0List, out valueList);
        }

        // <summary>
        // Export data from the object to a pair of parallel IList objects containing the indexes and a the  
        // corresponding values
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public new void ExportToList(out IList index0List, out IList index1List, out IList valueList)
        {
            sparseArrayInterf.ExportToList(out index0List, out index1List, out valueList, SortOrder.UnSorted);
        }

        // <summary>
        // Export data from the object to a pair of parallel IList objects containing the indexes and a the  
        // corresponding values
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        // <param name="outputOrder">output data sorted according to first index (when SortOrder.SortedBy0),
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public new void ExportToList(out IList index0List, out IList index1List, out IList valueList, SortOrder outputOrder)
        {
            sparseArrayInterf.ExportToList(out index0List, out index1List, out valueList, outputOrder);
        }
        // <summary>
        // Export data from the object to a pair of parallel List objects containing the indexes and the  
        // corresponding values
        // </summary>
        // <param name="index0List">list of indices</param>
        // <param name="valueList">list of values</param>
        public new void ExportToLists(out List<int> index0List, out List<double> valueList)
        {
            sparseArrayInterf.ExportToLists(out index0List, out valueList);
        }
        // <summary>
        // Export data from the object to a pair of parallel List objects containing the indexes and the  
        // corresponding values
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        public new void ExportToLists(out List<int> index0List, out List<int> index1List, out List<double> valueList)
        {
            sparseArrayInterf.ExportToLists(out index0List, out index1List, out valueList, SortOrder.UnSorted);
        }
        // <summary>
        // Export data from the object to a pair of parallel List objects containing the indexes and the  
        // corresponding values
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        // <param name="outputOrder">output data sorted according to first index (when SortOrder.SortedBy0),
        public new void ExportToLists(out List<int> index0List, out List<int> index1List, out List<double> valueList, SortOrder outputOrder)
        {
            sparseArrayInterf.ExportToLists(out index0List, out index1List, out valueList, outputOrder);
        }

        // <summary>
        // Import the contents of a file into this 1-D or 2-D array. The file could
        // be either MatrixMarket or matlab style.
        // </summary>
        // <param name="fileName">name of input file</param>
        // <param name="fileFormat">format of the file</param>
        // <param name="zeroIndexing">whether or not row and column indexing is supposed to start at zero</param>
        public new void ImportFromFile(String fileName, SparseFileFormat fileFormat, bool zeroIndexing)
        {
            sparseArrayInterf.ImportFromFile(fileName, fileFormat, zeroIndexing);
        }

        // <summary>
        // Export the contents of the sparse array to a file. The file could
        // be either MatrixMarket or matlab style.
        // </summary>
        // <param name="fileName">name of output file</param>
        // <param name="fileFormat">format of the file</param>
        // <param name="zeroIndexing">whether or not row and column indexing is supposed to start at zero</param>
        public new void ExportToFile(String fileName, SparseFileFormat fileFormat, bool zeroIndexing)
        {
            sparseArrayInterf.ExportToFile(fileName, fileFormat, zeroIndexing);
        }
        #endregion
        #region arithmetic
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ISparseNumArray<double> sparseNumArrayInterf
        {
            get
            {
                return sparseArrayInterf as ISparseNumArray<double>;
            }
        }

        public static SparseDoubleArray operator -(SparseDoubleArray a, SparseDoubleArray b)
        {
            ISparseNumArray<double> result = (ISparseNumArray<double>)a.sparseArrayInterf.CopyDeep();
            result.MultiplyAccum(-1, b.sparseNumArrayInterf);
            return new SparseDoubleArray(result);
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
    } // class SparseDoubleArray
} // namespace
