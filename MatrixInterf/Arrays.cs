/*
 * Contracts of the array library: IArrayBase gives shape; IArray<TYPE> adds element access,
 * slicing, copying and transposes on top of both list interfaces; INumArray, ISparseArray and
 * ISparseNumArray build on IArray for numeric and sparse arrays. Positions pass through
 * IArrayEntry, which one IArray indexer accepts directly. ArrayEntry, the only class here, pairs a
 * position with a value and is what Elements and the row and column enumerators yield. ISlice
 * resolves its start and stop against the length of the dimension it is applied to. The other
 * interfaces add enumeration, element comparisons and internal hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MatrixInterf
{
    /// <summary>
    /// Shape of an array, whatever its element type.
    /// </summary>
    public interface IArrayBase
    {
        int Length { get; }
        long NumElements { get; }
        int NumDim { get; }
        int[] Size { get; }
        int size0 { get; }
        int size1 { get; }
        int GetLength(int dim);
        /// <summary>
        /// Takes IArrayBase, so shapes can be compared between arrays of different element types.
        /// </summary>
        bool SameSize(IArrayBase other);
    }

    /// <summary>
    /// The position of one element: row and column, or the full index list.
    /// </summary>
    public interface IArrayEntry
    {
        int Row { get; }
        int Col { get; }
        IList<int> IndexList { get; }
    }

    /// <summary>
    /// One element with its position, as the element enumerators hand it out.
    /// </summary>
    [Serializable]
    public class ArrayEntry<TYPE> : IArrayEntry
    {
        /// <summary>
        /// A fixed two-element int array from the row and column constructor, otherwise a List
        /// copy, so Add or Remove through IndexList throws for the first kind and works for the
        /// second.
        /// </summary>
        readonly IList<int> indices;
        readonly TYPE value;

        public ArrayEntry(int row, int col, TYPE value)
        {
            this.indices = new int[] { row, col };
            this.value = value;
        }

        /// <summary>
        /// Copies the list, so later changes to the caller's list leave this entry alone; a null
        /// list throws ArgumentNullException here.
        /// </summary>
        public ArrayEntry(IList<int> indices, TYPE value)
        {
            this.indices = new List<int>(indices);
            this.value = value;
        }

        public int Row { get { return indices[0]; } }
        /// <summary>
        /// With a single index, as from the list [7], Row is 7 and Col falls back to 0; an empty
        /// list makes Row throw.
        /// </summary>
        public int Col { get { return indices.Count > 1 ? indices[1] : 0; } }
        /// <summary>
        /// Returned without copying, so writes through it change Row and Col of this entry.
        /// </summary>
        public IList<int> IndexList { get { return indices; } }
        public TYPE Value { get { return value; } }
    }

    /// <summary>
    /// A slice along one dimension; Stop is inclusive.
    /// </summary>
    public interface ISlice
    {
        IList<int> Indices { get; }
        bool IsNewAxis { get; }
        int Start(int length);
        int Stop(int length);
        int Step();
    }

    /// <summary>
    /// IList&lt;TYPE&gt; and IList each declare an indexer and a Count, so the new members below
    /// give IArray one of each; without them those calls through an IArray reference would be
    /// ambiguous.
    /// </summary>
    public interface IArray<TYPE> : IArrayBase, IList<TYPE>, IList, IDisposable
    {
        new TYPE this[int index] { get; set; }
        TYPE this[int index0, int index1] { get; set; }
        TYPE this[IList<int> indices] { get; set; }
        TYPE this[IArrayEntry arrayEntry] { get; set; }
        new int Count { get; }

        IArray<TYPE> GetSlice(int firstIndex, int lastIndex);
        IArray<TYPE> GetSlice(int firstIndex, int lastIndex, int step);
        IArray<TYPE> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol);
        IArray<TYPE> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol);
        IArray<TYPE> GetSlice(IList<ISlice> slices);
        IArray<TYPE> GetSliceDeep(int firstIndex, int lastIndex);
        IArray<TYPE> GetSliceDeep(int firstIndex, int lastIndex, int step);
        IArray<TYPE> GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol);
        IArray<TYPE> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol);
        IArray<TYPE> GetSliceDeep(IList<ISlice> slices);

        /// <summary>
        /// Each shape of SetSlice comes as a pair: one copies from another array, the other fills
        /// the selection with a single value.
        /// </summary>
        void SetSlice(IArray<TYPE> arrayToCopy, int firstIndex, int lastIndex);
        void SetSlice(TYPE value, int firstIndex, int lastIndex);
        void SetSlice(IArray<TYPE> arrayToCopy, int firstIndex, int lastIndex, int step);
        void SetSlice(TYPE value, int firstIndex, int lastIndex, int step);
        void SetSlice(IArray<TYPE> arrayToCopy, int firstRow, int lastRowInclusive, int firstCol, int lastColInclusive);
        void SetSlice(TYPE value, int firstRow, int lastRowInclusive, int firstCol, int lastColInclusive);
        void SetSlice(IArray<TYPE> arrayToCopy, int firstRow, int lastRowInclusive, int stepRow, int firstCol, int lastColInclusive, int stepCol);
        void SetSlice(TYPE value, int firstRow, int lastRowInclusive, int stepRow, int firstCol, int lastColInclusive, int stepCol);
        void SetSlice(IArray<TYPE> arrayToCopy, IList<ISlice> slices);
        void SetSlice(TYPE value, IList<ISlice> slices);

        IArray<TYPE> T { get; }
        IArray<TYPE> Transpose();
        IArray<TYPE> TransposeDeep();
        IArray<TYPE> ToVector();
        IArray<TYPE> CopyDeep();
        IArray<TYPE> CopyShallow();
        IArray<TYPE> Diagonal { get; set; }
        void Deepen();
        TYPE[,] ToSystemArray();
        TYPE[] ToFlatSystemArray();
    }

    public interface IArrayEnumerable<TYPE>
    {
        IEnumerable<ArrayEntry<TYPE>> Elements { get; }
        IEnumerable<IArray<TYPE>> AlongDim(int dim);
    }

    public interface IArrayAccessor<TYPE>
    {
        IEnumerable<IArray<TYPE>> Rows { get; }
        IEnumerable<IArray<TYPE>> Cols { get; }
        IEnumerable<ArrayEntry<TYPE>> RowElements(int rowIndex);
        IEnumerable<ArrayEntry<TYPE>> ColumnElements(int colIndex);
        IArray<TYPE> GetEntries(IEnumerable<IArrayEntry> entries);
        void SetEntries(TYPE value, IEnumerable<IArrayEntry> entries);
    }

    public interface ISparseArray<TYPE> : IArray<TYPE>
    {
        void AccumulateValue(int i, int j, TYPE value);
        void AccumulateValue(int index, TYPE value);
        int ColumnLength(int colIndex);
        int RowLength(int rowIndex);
        void CommitValues();
        int CountCells { get; }
        SparseStorageFormat StorageFormat { get; }
        int GetCellIndex(int i, int j);
        TYPE GetCellValue(int cellIndex);
        TYPE NullValue { get; }
        void SwapRows(int rowIndex1, int rowIndex2);
        void RemoveZeros();
        void ImportFromList(IList index0List, IList valueList, bool sortedInput);
        void ImportFromList(IList index0List, IList index1List, IList valueList, SortOrder inputOrder);
        /// <summary>
        /// Marked obsolete as an error, so any call fails to compile and callers must use the typed
        /// ExportToLists below.
        /// </summary>
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        void ExportToList(out IList index0List, out IList valueList);
        [Obsolete("ExportToList is going away, use ExportToLists instead", true)]
        void ExportToList(out IList index0List, out IList index1List, out IList valueList, SortOrder outputOrder);
        void ExportToLists(out List<int> index0List, out List<TYPE> valueList);
        void ExportToLists(out List<int> index0List, out List<int> index1List, out List<TYPE> valueList, SortOrder outputOrder);
        void ImportFromFile(string fileName, SparseFileFormat fileFormat, bool zeroIndexing);
        void ExportToFile(string fileName, SparseFileFormat fileFormat, bool zeroIndexing);
        ISparseArray<TYPE> GetColSparse(int colIndex);
        ISparseArray<TYPE> GetColsSparse(IList<int> colsToGet);
        ISparseArray<TYPE> GetRowSparse(int rowIndex);
        ISparseArray<TYPE> GetRowsSparse(IList<int> rowsToGet);
        IArray<TYPE> Densify();
    }

    public interface INumArray<TYPE> : IArray<TYPE>
    {
        INumArray<TYPE> Multiply(TYPE value);
        INumArray<TYPE> Multiply(INumArray<TYPE> other);
    }

    /// <summary>
    /// Inherits IArray&lt;TYPE&gt; along both parent paths; C# merges these into a single set of
    /// IArray members.
    /// </summary>
    public interface ISparseNumArray<TYPE> : INumArray<TYPE>, ISparseArray<TYPE>
    {
        void MultiplyAccum(TYPE alpha, INumArray<TYPE> arr);
    }

    public interface IElementCompare<TYPE>
    {
        /// <summary>
        /// Each comparison yields an int array; one overload takes another array as IArrayBase,
        /// whatever its element type, the other a single value.
        /// </summary>
        IArray<int> ElementEQ(IArrayBase other);
        IArray<int> ElementEQ(TYPE value);
        IArray<int> ElementNE(IArrayBase other);
        IArray<int> ElementNE(TYPE value);
        IArray<int> ElementLT(IArrayBase other);
        IArray<int> ElementLT(TYPE value);
        IArray<int> ElementLE(IArrayBase other);
        IArray<int> ElementLE(TYPE value);
        IArray<int> ElementGT(IArrayBase other);
        IArray<int> ElementGT(TYPE value);
        IArray<int> ElementGE(IArrayBase other);
        IArray<int> ElementGE(TYPE value);
    }

    /// <summary>
    /// Declares no members.
    /// </summary>
    public interface IMelvaraInternals<TYPE> { }

    public interface IMelvaraInternalsComparer<TYPE>
    {
        bool SameValues(IArray<TYPE> other);
    }

    public interface IMelvaraInternalsSparse<TYPE>
    {
        INumArray<TYPE> RDenseMult(INumArray<TYPE> dense);
    }

    public interface IMelvaraInternalsDense<TYPE> { }

    public interface IMelvaraInternalsDenseNumeric<TYPE>
    {
        INumArray<TYPE> Subtract(INumArray<TYPE> arr);
    }
}
