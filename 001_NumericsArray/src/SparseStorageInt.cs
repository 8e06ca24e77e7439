using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using MatrixInterf;

namespace Numerics.Array
{
    #region de

    /// <summary>
    /// Base for a two-dimensional sparse array of ints (SparseMatrix3, CompressedSparseArray),
    /// where 0 is the implicit value of every cell not held in val. Modelled on SparseStorage; the
    /// values sit in unmanaged memory.
    /// </summary>
    [Serializable]
    public abstract class SparseStorageInt : IDisposable
    {
        internal SparseStorageFormat storageFormat;
        internal int sizedim0, sizedim1;                     // dimension lengths are here 
        /// <summary>
        /// Holds only the explicitly stored cells, so CountCells is val.Count and not the number of
        /// positions.
        /// </summary>
        internal IndexBuffer val;                  // values we store explicitly, not including implicit null (zero) values
        internal SortedDictionary<int, int> accumVals;    // This is a temporary for efficiency, only initialized in the constructor when needed.
#region disp
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // val has its own finalizer, so only an explicit Dispose releases it here.
            if (disposing && val != null) val.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
#endregion
#region countnum
        internal void CheckDim() { return; }
        public virtual int GetLength(int dim) {
            switch (dim) {
            case 0: return size0;
            case 1: return size1;
            }
            throw new ArgumentOutOfRangeException("dim");
        }

        /// <summary>
        /// Only defined for vectors. A 1x5 or 5x1 array gives 5, any array with a zero dimension
        /// gives 0, and 3x4 throws.
        /// </summary>
        internal int GetLength()
        {
            if (sizedim0 == 1) return sizedim1;
            if (sizedim1 == 1) return sizedim0;
            if (sizedim0 != 0 && sizedim1 != 0) throw new System.Exception("Can only take length of a vector");
            return 0;
        }
        #endregion

        #region shoarraybase
        public virtual int NullValue { get { return 0; } }
        public virtual int CountCells { get { return val.Count; } }
        public virtual long NumElements { get { return (long)sizedim1 * (long)sizedim0; } }
        public virtual SparseStorageFormat StorageFormat { get { return storageFormat; } }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SameSize(IArrayBase aIn) { return aIn.size0 == size0 && aIn.size1 == size1; }
        public virtual int Length { get { return GetLength(); } }
        public virtual int size0 { get { return sizedim0; } }
        public virtual int size1 { get { return sizedim1; } }
        public virtual int NumDim { get { return 2; } }
        public virtual bool Square { [return: MarshalAs(UnmanagedType.U1)] get { return sizedim0 == sizedim1; } }
        public virtual int[] Size { get { return new int[2] { sizedim0, sizedim1 }; } }
        #endregion

        #region constructors

        /// <summary>
        /// Sizes the array from the largest index in each list plus one; an empty list gives 0x0.
        /// </summary>
        internal SparseStorageInt(IList index0List, IList index1List, IList valList, SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            int nRowMax = 0, nColMax = 0, nCells = index0List.Count;
            for (int i = 0; i < nCells; ++i) {
                int i0 = ((int)index0List[i]) + 1, i1 = ((int)index1List[i]) + 1;
                if (nRowMax < i0)
                    nRowMax = i0;
                else if (i0 < 0)
                    throw new ArgumentException(ArrayExceptStrings.negIndexSparse);
                if (nColMax < i1)
                    nColMax = i1;
                else if (i1 < 0)
                    throw new ArgumentException(ArrayExceptStrings.negIndexSparse);
            }
            sizedim0 = nRowMax; sizedim1 = nColMax;
            val = new IndexBuffer((ulong)((0x1ffff + nCells) & ~0x1ffff)); // More or less chunk up to 128K
            accumVals = null;
        }

        /// <summary>
        /// Builds a vector of the largest index plus one: one row in row compressed storage, one
        /// column in column compressed storage.
        /// </summary>
        internal SparseStorageInt(IList index0List, IList valList, SparseStorageFormat ssf)
        {
            int nRowMax = 0;
            storageFormat = ssf;
            int nCells = index0List.Count;
            for (int i = 0; i < nCells; ++i)
            {
                int i0 = ((int)index0List[i]) + 1;
                if (nRowMax < i0)
                    nRowMax = i0;
                else if (i0 < 0)
                    throw new ArgumentException(ArrayExceptStrings.negIndexSparse);
            }
            if (storageFormat == SparseStorageFormat.CompressedRow)
            {
                sizedim0 = 1; sizedim1 = nRowMax;
            }
            else
            {
                sizedim0 = nRowMax; sizedim1 = 1;
            }
            val = new IndexBuffer((ulong)((0x1ffff + nCells) & ~0x1ffff)); // More or less chunk up to 128K
            accumVals = null;
        }
        /// <summary>
        /// Copies only the shape. A source with fewer than two dimensions is treated as one column.
        /// </summary>
        internal SparseStorageInt(IArray<int> da, SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            sizedim0 = da.size0;
            int nCols = (da.NumDim < 2) ? 1 : da.size1;
            sizedim1 = nCols;
            val = new IndexBuffer((ulong)((0x1ffff + sizedim0 * nCols) & ~0x1ffff)); // More or less chunk up to 128K
            accumVals = null;
        }
        /// <summary>
        /// If either dimension is zero, both become zero, so an empty array is always 0x0.
        /// </summary>
        internal SparseStorageInt(int nRows, int nCols, int capacity, SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            if (nRows == 0 || nCols == 0) nRows = nCols = 0;
            sizedim0 = nRows; sizedim1 = nCols;
            val = new IndexBuffer((ulong)capacity);
            accumVals = null;
        }

        #endregion

        #region helper

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool IsNull(int val) {
            return val == 0;
        }

        internal void CheckRowIndex(int rowidx) {
            if (rowidx < 0 || rowidx >= sizedim0) throw new ArgumentOutOfRangeException(ArrayExceptStrings.rowIndex);
        }

        internal void CheckColIndex(int colidx) {
            if (colidx < 0 || colidx >= sizedim1) throw new ArgumentOutOfRangeException(ArrayExceptStrings.colIndex);
        }

        internal void CheckIndex(int idx) {
            if (idx <  0 || idx >= Length) throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
        }
        #endregion

        #region shared by the two formats
        /// <summary>
        /// True when other has this shape and the same value in every cell.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SameValues(IArray<int> other)
        {
            return ArrayHelpers.SameValues((IArray<int>)this, other);
        }

        public virtual void ExportToFile(string fileName, SparseFileFormat fileFormat, [MarshalAs(UnmanagedType.U1)] bool zeroIndexing)
        {
            SparseFileExport.ExportToFile((ISparseArray<int>)this, fileName, fileFormat, zeroIndexing);
        }
        #endregion

        #region accum
        // The duplicate merges after a key sort (ArrayHelpers); SparseMatrix3 calls them bra/brb,
        // CompressedSparseArray SortColumnFunc/SortColumnFuncByOrder.
        public static void bra(IndexBuffer K, IndexBuffer V) { ArrayHelpers.SumDuplicates(K, V); }
        public static void bra(IndexBuffer K, IndexBuffer KSub, IndexBuffer V) { ArrayHelpers.SumDuplicates(K, KSub, V); }
        public static void brb(IndexBuffer K, IndexBuffer V, IndexBuffer P) { ArrayHelpers.KeepLastDuplicates(K, V, P); }
        public static void brb(int dim, int[] K, IndexBuffer KSub, IndexBuffer V, IndexBuffer P) { ArrayHelpers.KeepLastDuplicates(dim, K, KSub, V, P); }
        public static void SortColumnFunc(IndexBuffer K, IndexBuffer V) { bra(K, V); }
        public static void SortColumnFunc(IndexBuffer K, IndexBuffer KSub, IndexBuffer V) { bra(K, KSub, V); }
        public static void SortColumnFuncByOrder(IndexBuffer K, IndexBuffer V, IndexBuffer P) { brb(K, V, P); }
        public static void SortColumnFuncByOrder(int dim, int[] K, IndexBuffer KSub, IndexBuffer V, IndexBuffer P) { brb(dim, K, KSub, V, P); }
        #endregion
    }
    #endregion
}
