using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Diagnostics;
namespace SolraRa.Array
{
    /// <summary>
    /// This is the specialized version of the SparseArray class, that works with 
    /// bools.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(SparseBoolArrayView))]
    public class SparseBoolArray : ArrayBase<bool>, ISparseArray<bool>
    {
        #region static constructors
        // <summary>
        // Create an instance of a 1D SparseArray with all its values zero
        // </summary>
        // <param name="length">Number of elements in this SparseBoolArray</param>
        // <returns>SparseArray instance</returns>
        public static SparseBoolArray Zeros(int length)
        {
            return new SparseBoolArray(length);
        }

        // <summary>
        // Create an instance of a 2D SparseArray with all its values zero
        // </summary>
        // <param name="size0">Number of rows</param>
        // <param name="size1">Number of cols</param>
        // <returns>SparseBoolArray instance</returns>
        public static SparseBoolArray Zeros(int size0, int size1)
        {
            return new SparseBoolArray(size0, size1);
        }

        // <summary>
        // Create an instance of a SparseArray filled with the contents of a file with a given file name.
        // </summary>
        // <param name="fileName">Name of file which contains the SparseArray</param>
        // <returns>SparseArray instance</returns>
        public static SparseBoolArray FromFile(string fileName)
        {
            return new SparseBoolArray(fileName);
        }

        // <summary>
        // Create an instance of a SparseArray filled with the contents of a file accessed via a given stream.
        // </summary>
        // <param name="stream">Stream of file which contains the SparseBoolArray</param>
        // <returns>SparseBoolArray instance</returns>
        public static SparseBoolArray FromStream(Stream stream)
        {
            return new SparseBoolArray(stream);
        }

        // <summary>
        // Create an instance of a SparseArray which uses the same value storage as the given ArrayBase input array
        // </summary>
        // <param name="input">An ArrayBase instance, also of type SparseArray</param>
        // <returns>SparseArray instance</returns>
        public static SparseBoolArray From(ArrayBase<bool> input)
        {
            return new SparseBoolArray(input);
        }

        // <summary>
        // Create an instance of an SparseArray which contains the values in the IEnumerable input
        // </summary>
        // <param name="input">An instance of something implmenting IEnumerable</param>
        // <returns>SparseArray instance</returns>
        public static SparseBoolArray From(IEnumerable input)
        {
            return new SparseBoolArray(input);
        }

        #endregion

        #region constructors

        // <summary>
        // This constructor takes an "interface pointer" from another object. It is intended as
        // for internal use only, not for the user directly
        // </summary>
        // <param name="inputInterfPtr">Boolean interface</param>
        internal SparseBoolArray(IArray<bool> inputInterfPtr)
            : base(inputInterfPtr)
        { }

        // <summary>
        // Create an instance of a SparseArray filled with the contents of a file with a given file name.
        // </summary>
        // <param name="fileName">Name of file which contains the SparseArray</param>
        private SparseBoolArray(string fileName)
            : base(fileName)
        { }

        // <summary>
        // Create an instance of a SparseArray filled with the contents of a file accessed via a given stream.
        // </summary>
        // <param name="stream">Stream of file which contains the SparseBoolArray</param>
        private SparseBoolArray(Stream stream)
            : base(stream)
        { }

        // <summary>
        // Create an instance of a SparseArray which uses the same value storage as the given ArrayBase input array
        // </summary>
        // <param name="inputArray">An ArrayBase, of type SparseArray</param>
        private SparseBoolArray(ArrayBase<bool> inputArray)
            : base(inputArray)
        { }

        // <summary>
        // Create an instance of an ArrayBase which contains the values in the IEnumerable input
        // </summary>
        // <param name="input">An instance of something implmenting IEnumerable</param>
        private SparseBoolArray(IEnumerable input)
            : base(input)
        { } 

        // <summary>
        // Create an instance of a SparseArray with all its values zero
        // </summary>
        // <param name="length">Number of elements in this SparseBoolArray</param>
        public SparseBoolArray(int length)
            : base(length)
        { }

        // <summary>
        // Create an instance of a SparseArray with all its values zero
        // </summary>
        // <param name="size0">Number of rows</param>
        // <param name="size1">Number of columns</param>
        public SparseBoolArray(int size0, int size1)
            : base(size0, size1)
        { }

        // <summary>
        // Create an instance of an SparseArray by copying from a SparseArray instance.
        // <param name="inputArray">Input SparseArray</param>
        // </summary>
        public SparseBoolArray(SparseBoolArray inputArray, SparseStorageFormat storageFormat)
            : base(inputArray, storageFormat)
        { }

        // <summary>
        // Create an instance of an SparseBoolArray by converting a BoolArray instance.
        // <param name="inputArray">Input Array</param>
        // </summary>
        public SparseBoolArray(BoolArray inputArray, SparseStorageFormat storageFormat)
            : base(inputArray, storageFormat)
        { }

        // <summary>
        // Create an instance of an SparseArray with all its entries set to zero
        // </summary>
        // <param name="size">Number of elements in this SparseArray</param>
        // <param name="storageFormat">Which internal storage format to use</param>
        public SparseBoolArray(int size, SparseStorageFormat storageFormat)
            : base(size, storageFormat)
        { }

        // <summary>
        // Create an instance of an SparseArray with all its entries set to zero
        // </summary>
        // <param name="size0">Number of rows</param>
        // <param name="size1">Number of cols</param>
        // <param name="storageFormat">Which internal storage format to use</param>
        public SparseBoolArray(int size0, int size1, SparseStorageFormat storageFormat)
            : base(size0, size1, storageFormat)
        { }

        // <summary>
        // Create an instance of an SparseArray with all its entries set to zero
        // </summary>
        // <param name="size0">Number of rows</param>
        // <param name="size1">Number of cols</param>
        // <param name="density">Guess at the final density of the array</param>
        // <param name="storageFormat">Which internal storage format to use</param>
        public SparseBoolArray(int size0, int size1, float density, SparseStorageFormat storageFormat)
            : base(size0, size1, density, storageFormat)
        { }

        // <summary>
        // Create an instance of an ArrayBase which contains the values in the inputObject.
        // </summary>
        // <param name="inputObject">Input Object</param>
        // <param name="storageFormat">the preferred storage format for the sparse array</param>
        public SparseBoolArray(object inputObject, SparseStorageFormat storageFormat)
            : base(inputObject, storageFormat)
        { }
        #region fast import constructors

        // <summary>
        // Create an instance of a SparseBoolArray using the input lists, assuming by default that
        // they are already sorted. This is faster because the internal representations are 
        // just copied in, instead of being inserted one by one.
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="valueList">list of values</param>
        public SparseBoolArray(IList index0List, IList valueList)
            : base(index0List, valueList)
        {
        }

        // <summary>
        // Create an instance of a SparseBoolArray using the input lists, assuming by default that
        // they are already sorted. This is faster because the internal representations are 
        // just copied in, instead of being inserted one by one.
        // </summary>
        // <param name="size0">the number of rows</param>
        // <param name="index0List">list of rows</param>
        // <param name="valueList">list of values</param>
        public SparseBoolArray(int size0, IList index0List, IList valueList)
            : base(size0, index0List, valueList)
        {
        }

        // <summary>
        // Create an instance of a SparseBoolArray using the input lists, not assuming that
        // they are already sorted. This is slower because the internal representations are 
        // created element by element, which also entails linked list management.
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="valueList">list of values</param>
        // <param name="useFastInsert">whether to avoid deferred processing until its explicitly asked for</param>
        public SparseBoolArray(IList index0List, IList valueList, Boolean useFastInsert)
            : base(index0List, valueList, useFastInsert)
        {
        }

        // <summary>
        // Create an instance of a SparseBoolArray using the input lists, not assuming that
        // they are already sorted. This is slower because the internal representations are 
        // created element by element, which also entails linked list management.
        // </summary>
        // <param name="size0">the number of rows</param>
        // <param name="index0List">list of rows</param>
        // <param name="valueList">list of values</param>
        // <param name="useFastInsert">whether to avoid deferred processing until its explicitly asked for</param>
        public SparseBoolArray(int size0, IList index0List, IList valueList, Boolean useFastInsert)
            : base(size0, index0List, valueList, useFastInsert)
        {
        }

        // <summary>
        // Create an instance of a SparseBoolArray using the input lists, assuming by default that
        // they are already sorted. This is faster because the internal representations are 
        // just copied in, instead of being inserted one by one.
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        public SparseBoolArray(IList index0List, IList index1List, IList valueList)
            : base(index0List, index1List, valueList)
        {
        }

        // <summary>
        // Create an instance of a SparseBoolArray using the input lists, assuming by default that
        // they are already sorted. This is faster because the internal representations are 
        // just copied in, instead of being inserted one by one.
        // </summary>
        // <param name="size0">the number of rows</param>
        // <param name="size1">the number of columns</param>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        public SparseBoolArray(int size0, int size1, IList index0List, IList index1List, IList valueList)
            : base(size0, size1, index0List, index1List, valueList)
        {
        }

        // <summary>
        // Create an instance of a SparseBoolArray using the input lists, not assuming that
        // they are already sorted. This is slower because the internal representations are 
        // created element by element, which also entails linked list management.
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        // <param name="useFastInsert">whether to avoid deferred processing until its explicitly asked for</param>
        public SparseBoolArray(IList index0List, IList index1List, IList valueList, Boolean useFastInsert)
            : base(index0List, index1List, valueList, useFastInsert)
        {
        }

        // <summary>
        // Create an instance of a SparseBoolArray using the input lists, not assuming that
        // they are already sorted. This is slower because the internal representations are 
        // created element by element, which also entails linked list management.
        // </summary>
        // <param name="size0">the number of rows</param>
        // <param name="size1">the number of columns</param>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        // <param name="useFastInsert">whether to avoid deferred processing until its explicitly asked for</param>
        public SparseBoolArray(int size0, int size1, IList index0List, IList index1List, IList valueList, Boolean useFastInsert)
            : base(size0, size1, index0List, index1List, valueList, useFastInsert)
        {
        }
        #endregion
        // <summary>
        // Create an instance of a SparseBoolArray filled with the contents of a file with a given file name
        // </summary>
        // <param name="fileName">Name of file which contains the SparseBoolArray</param>
        // <param name="fileFormat">the format of the file data</param>
        // <param name="zeroIndexing">whether or not row and column indexing is supposed to start at zero</param>
        // <param name="storageFormat">the storage format to be used to represent the data</param>
        public SparseBoolArray(string fileName, SparseFileFormat fileFormat, bool zeroIndexing, SparseStorageFormat storageFormat)
            : base(fileName, fileFormat, zeroIndexing, storageFormat)
        { }
        #endregion
        #region ArrayBase additions
        /// <summary>
        /// Each row comes back as a new SparseBoolArray around the interface from
        /// arrayAccInterf.Rows, and rows are produced lazily, one per step of the enumeration. If
        /// the array is changed while a caller is still iterating, which rows come out depends on
        /// that interface.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        new public IEnumerable<SparseBoolArray> Rows
        {
            // Being an iterator, this getter does nothing until the first MoveNext. Any exception
            // thrown by arrayAccInterf.Rows surfaces during enumeration, not at the point where
            // the property is read.
            get
            {
                foreach (IArray<bool> priorRow in arrayAccInterf.Rows)
                {
                    yield return new SparseBoolArray(priorRow);
                }
            }
        }

        /// <summary>
        /// This mirrors Rows: each column interface from arrayAccInterf.Cols is wrapped in a new
        /// SparseBoolArray. Columns are produced lazily, one per step of the enumeration.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        new public IEnumerable<SparseBoolArray> Cols
        {
            get
            {
                foreach (IArray<bool> priorCol in arrayAccInterf.Cols)
                {
                    yield return new SparseBoolArray(priorCol);
                }
            }
        }

        /// <summary>
        /// Returns an enumerator over all sets of array elements along the specified dimension,
        /// assuming a numbering starting at 0.  The returned values are arrays (which are of
        /// the NumDim-1 dimension).  If the dimension is 0 and the object is mamy-dimensional, 
        /// the values are arrays of dimension NumDim-1.
        /// For arrays of dimension 1, returning elements along dimension 0 is equivalent 
        /// to ArrayBase.Elements().  If dimension is 1, ArrayBase.Cols is equivalent. 
        /// </summary>
        public new IEnumerable<SparseBoolArray> AlongDim(int dim)
        {
            // Because the method is an iterator, this range check runs only when enumeration
            // starts, not when AlongDim is called. A bad dim therefore throws from the first
            // MoveNext.
            if (dim < 0 || dim >= this.NumDim)
            {
                throw new ArgumentOutOfRangeException();
            }
            // Only dimensions 0 and 1 are handled. For a 2-D array, a dim that passes the check
            // and is not 0 walks the columns. Dimension 0 walks the rows.
            if (dim == 0)
            {
                foreach (IArray<bool> priorRow in arrayAccInterf.Rows)
                {
                    yield return new SparseBoolArray(priorRow);
                }
            }
            else
            {
                foreach (IArray<bool> priorCol in arrayAccInterf.Cols)
                {
                    yield return new SparseBoolArray(priorCol);
                }
            }
        }

        /// <summary>
        /// The entries are passed straight through from arrayAccInterf, with no wrapping or copying
        /// done here.
        /// </summary>
        new public IEnumerable<ArrayEntry<bool>> RowElements(int rowIndex)
        {
            return arrayAccInterf.RowElements(rowIndex);
        }

        new public IEnumerable<ArrayEntry<bool>> ColumnElements(int colIndex)
        {
            return arrayAccInterf.ColumnElements(colIndex);
        }

        /// <summary>
        /// T and Transpose call two different members of arrayInterf, and TransposeDeep calls a
        /// third. Whether the result shares storage with this array is decided by the interface,
        /// not by this class.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        new public SparseBoolArray T
        {
            get
            {
                return new SparseBoolArray(arrayInterf.T);
            }
        }

        /// <summary>
        /// This wraps arrayInterf.TransposeDeep in a new SparseBoolArray. Keep it separate from
        /// Transpose, because the two call different interface members.
        /// </summary>
        new public SparseBoolArray TransposeDeep()
        {
            return new SparseBoolArray(arrayInterf.TransposeDeep());
        }

        new public SparseBoolArray Transpose()
        {
            return new SparseBoolArray(arrayInterf.Transpose());
        }

        /// <summary>
        /// CopyDeep and CopyShallow differ only in which member of arrayInterf they call. Whether
        /// the returned array shares values with this one is decided there.
        /// </summary>
        new public SparseBoolArray CopyDeep()
        {
            return new SparseBoolArray(arrayInterf.CopyDeep());
        }
        new public SparseBoolArray CopyShallow()
        {
            return new SparseBoolArray(arrayInterf.CopyShallow());
        }

        /// <summary>
        /// The getter wraps arrayInterf.Diagonal in a new SparseBoolArray. The setter passes
        /// value.Interf on, so assigning null throws a NullReferenceException here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        new public SparseBoolArray Diagonal
        {
            get
            {
                return new SparseBoolArray(arrayInterf.Diagonal);
            }
            set
            {
                // value.Interf is read with no null check, so a null value fails at this point
                // before arrayInterf sees it.
                arrayInterf.Diagonal = value.Interf;
            }
        }

        new public SparseBoolArray ToVector()
        {
            return new SparseBoolArray(arrayInterf.ToVector());
        }

        /// <summary>
        /// Each GetSlice and GetSliceDeep overload forwards its bounds and steps unchanged to the
        /// arrayInterf member with the same shape. Any checking of the indices happens there.
        /// </summary>
        new public SparseBoolArray GetSlice(int firstIndex, int lastIndex)
        {
            return new SparseBoolArray(arrayInterf.GetSlice(firstIndex, lastIndex));
        }

        new public SparseBoolArray GetSliceDeep(int firstIndex, int lastIndex)
        {
            return new SparseBoolArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex));
        }

        new public SparseBoolArray GetSlice(int firstIndex, int lastIndex, int step)
        {
            return new SparseBoolArray(arrayInterf.GetSlice(firstIndex, lastIndex, step));
        }

        new public SparseBoolArray GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            return new SparseBoolArray(arrayInterf.GetSliceDeep(firstIndex, lastIndex, step));
        }

        new public SparseBoolArray GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new SparseBoolArray(arrayInterf.GetSlice(firstRow, lastRow, firstCol, lastCol));
        }

        new public SparseBoolArray GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return new SparseBoolArray(arrayInterf.GetSliceDeep(firstRow, lastRow, firstCol, lastCol));
        }

        /// <summary>
        /// The parameters here are ordered rows first, then columns (first, last, step for each).
        /// They are passed through in that same order.
        /// </summary>
        new public SparseBoolArray GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new SparseBoolArray(arrayInterf.GetSliceDeep(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        new public SparseBoolArray GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return new SparseBoolArray(arrayInterf.GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol));
        }

        /// <summary>
        /// Slice-based slicing always throws NotImplementedException in this class. Use one of the
        /// integer-bound overloads instead.
        /// </summary>
        new public SparseBoolArray GetSliceDeep(params Slice[] slices)
        {
            throw new NotImplementedException("not yet");
        }

        new public SparseBoolArray GetSlice(params Slice[] slices)
        {
            throw new NotImplementedException("not yet");
        }

        /// <summary>
        /// The entries are gathered through arrayAccInterf.GetEntries and returned as a new
        /// SparseBoolArray.
        /// </summary>
        new public SparseBoolArray GetArrayEntries(IEnumerable<IArrayEntry> arrayEntries)
        {
            return new SparseBoolArray(arrayAccInterf.GetEntries(arrayEntries));
        }
        #endregion
        #region SparseArray additions
        /// <summary>
        /// Each public GetColSparse, GetColsSparse, GetRowSparse and GetRowsSparse method has an
        /// explicit ISparseArray&lt;bool&gt; twin that makes the same call. A change to one must be
        /// made to its twin, or callers that reach the method through the interface will see
        /// different behaviour.
        /// </summary>
        public new SparseBoolArray GetColSparse(int colIndex)
        {
            return new SparseBoolArray(sparseArrayInterf.GetColSparse(colIndex));
        }
        /// <summary>
        /// This is the explicit interface version of GetColSparse. It is reached only through an
        /// ISparseArray&lt;bool&gt; reference and returns the same kind of wrapper as the public
        /// method.
        /// </summary>
        ISparseArray<bool> ISparseArray<bool>.GetColSparse(int colIndex)
        {
            return new SparseBoolArray(sparseArrayInterf.GetColSparse(colIndex));
        }
        public new SparseBoolArray GetColsSparse(IList<int> colsToGet)
        {
            return new SparseBoolArray(sparseArrayInterf.GetColsSparse(colsToGet));
        }
        ISparseArray<bool> ISparseArray<bool>.GetColsSparse(IList<int> colsToGet)
        {
            return new SparseBoolArray(sparseArrayInterf.GetColsSparse(colsToGet));
        }
        public new SparseBoolArray GetRowSparse(int rowIndex)
        {
            return new SparseBoolArray(sparseArrayInterf.GetRowSparse(rowIndex));
        }
        ISparseArray<bool> ISparseArray<bool>.GetRowSparse(int rowIndex)
        {
            return new SparseBoolArray(sparseArrayInterf.GetRowSparse(rowIndex));
        }
        public new SparseBoolArray GetRowsSparse(IList<int> rowsToGet)
        {
            return new SparseBoolArray(sparseArrayInterf.GetRowsSparse(rowsToGet));
        }
        ISparseArray<bool> ISparseArray<bool>.GetRowsSparse(IList<int> rowsToGet)
        {
            return new SparseBoolArray(sparseArrayInterf.GetRowsSparse(rowsToGet));
        }
        /// <summary>
        /// Densify can be reached only through ISparseArray&lt;bool&gt;. It wraps the interface's
        /// dense result in a BoolArray, not a SparseBoolArray.
        /// </summary>
        IArray<bool> ISparseArray<bool>.Densify()
        {
            return new BoolArray(sparseArrayInterf.Densify());
        }

        // -------------------------------------------------
        // ISparseArray part of SparseBoolArray interface
        // -------------------------------------------------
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
        public new void AccumulateValue(int i, int j, Boolean value)
        {
            // This goes straight to sparseArrayInterf. For bool, what "adding" a value means is
            // defined there, not in this class.
            sparseArrayInterf.AccumulateValue(i, j, value);
        }

        // <summary>
        // Add a numeric value to that found at a given index 
        // in a 1D sparse array.
        // </summary>
        // <param name="index">array index (for 1d only)</param>
        // <param name="value">value the be added to the element at index</param>
        public new void AccumulateValue(int index, Boolean value)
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
            // The comment above says this works only in CSC mode. Calling it in another storage
            // format throws from the interface.
            return sparseArrayInterf.ColumnLength(colIndex);
        }

        /// <summary>
        /// Commit any pending values to the internal representation of the array.
        /// </summary>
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
            // If values are still pending, the returned index may not reflect them. Call
            // CommitValues first when the index has to match stored entries.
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
        public new Boolean GetCellValue(int cellIndex)
        {
            // A cell is stored as a unit, so a position inside a stored cell can return a value
            // even if it is logically zero.
            return sparseArrayInterf.GetCellValue(cellIndex);
        }

        // <summary>
        // Return the null value  (typically zero) for this class.
        // </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public new Boolean NullValue { get { return sparseArrayInterf.NullValue; } }

        // <summary>
        // Return the number of entries in a given row of the array.
        // Only works when it's in CSR mode and will throw an exception otherwise
        // </summary>
        // <param name="rowIndex">Index of the row in question</param>
        public new int RowLength(int rowIndex)
        {
            // This works only in CSR mode. Other storage formats throw from the interface.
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
            // This goes through the whole internal representation, so it is expensive. Avoid
            // calling it inside loops that update values.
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
            // With no sort flag, the input is treated as unsorted (false is passed). Use the
            // three-argument overload when index0List is already sorted.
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
            // The data is imported as SortOrder.UnSorted, so no ordering of the rows or columns is
            // assumed.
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
            // The Obsolete attribute is marked as an error, so code that calls this does not
            // compile. Use ExportToLists instead.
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
            // This is a compile-time error when called. The replacement is the ExportToLists
            // overload with the same outputs.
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
        /// else according to second index (when SortOrder.SortedBy1).</param>
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        public new void ExportToList(out IList index0List, out IList index1List, out IList valueList, SortOrder outputOrder)
        {
            // This is a compile-time error when called. Use the ExportToLists overload that takes
            // a SortOrder.
            sparseArrayInterf.ExportToList(out index0List, out index1List, out valueList, outputOrder);
        }
        // <summary>
        // Export data from the object to a pair of parallel List objects containing the indexes and the  
        // corresponding values
        // </summary>
        // <param name="index0List">list of indices</param>
        // <param name="valueList">list of values</param>
        public new void ExportToLists(out List<int> index0List, out List<Boolean> valueList)
        {
            // The two output lists are parallel: the value at position k belongs to the index at
            // position k.
            sparseArrayInterf.ExportToLists(out index0List, out valueList);
        }
        // <summary>
        // Export data from the object to a pair of parallel List objects containing the indexes and the  
        // corresponding values
        // </summary>
        // <param name="index0List">list of rows</param>
        // <param name="index1List">list of columns</param>
        // <param name="valueList">list of values</param>
        public new void ExportToLists(out List<int> index0List, out List<int> index1List, out List<Boolean> valueList)
        {
            // Entries are exported as SortOrder.UnSorted. Pass SortedBy0 or SortedBy1 to the
            // four-argument overload when the caller needs them in order.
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
        /// else according to second index (when SortOrder.SortedBy1).</param>
        public new void ExportToLists(out List<int> index0List, out List<int> index1List, out List<Boolean> valueList, SortOrder outputOrder)
        {
            // The three lists are parallel: position k gives the row, column and value of a single
            // entry.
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
            // zeroIndexing must match how the indices were written in the file, or every entry is
            // shifted by one row and one column.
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
            // Choose zeroIndexing according to what the program that will read the file expects.
            sparseArrayInterf.ExportToFile(fileName, fileFormat, zeroIndexing);
        }
        #endregion
        /// <summary>
        /// Determine whether this and toCompare represent the same full array not
        /// considering the max rows, max cols, storage rows, storage cols, etc. But
        /// just whether the same values are represented/referenced.
        /// </summary>
        public bool SameValues(BoolArray arrayToCompare)
        {
            // A null comparand gives false rather than an exception.
            if (arrayToCompare == null)
            {
                return false;
            }
            // The "as" cast yields null if arrayInterf does not implement
            // IMelvaraInternalsComparer<bool>. The next line would then throw a
            // NullReferenceException.
            IMelvaraInternalsComparer<bool> intComp = arrayInterf as IMelvaraInternalsComparer<bool>;
            return (intComp.SameValues(arrayToCompare.Interf));
        }

        /// <summary>
        /// Determine whether this and toCompare represent the same full array not
        /// considering the max rows, max cols, storage rows, storage cols, etc. But
        /// just whether the same values are represented/referenced.
        /// </summary>
        public bool SameValues(SparseBoolArray arrayToCompare)
        {
            // A null comparand gives false rather than an exception.
            if (arrayToCompare == null)
            {
                return false;
            }
            // This has the same cast as the BoolArray overload. If arrayInterf does not implement
            // the comparer, the call below throws.
            IMelvaraInternalsComparer<bool> intComp = arrayInterf as IMelvaraInternalsComparer<bool>;
            return (intComp.SameValues(arrayToCompare.Interf));
        }
    } // class SparseBoolArray
} // namespace
