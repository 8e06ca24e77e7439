/*
 * Holds the shared state of a two-dimensional sparse bool array: its storage format, its two
 * dimension lengths and the list val of explicitly stored flags, where an unstored cell reads as
 * false. The constructors derive the shape from index lists, a dense array, another sparse array
 * or given sizes; most of them pre-size val to a multiple of 0x20000 entries, and none of them
 * fills it. The static accum helpers tidy parallel index and value buffers in place:
 * CombineDuplicates ORs adjacent entries with the same key, and CompactDuplicates keeps, among
 * adjacent equal keys, the value with the highest priority in P.
 */
#pragma warning disable 0108
using System;
using System.Collections.Generic;
using System.Collections;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using MatrixInterf;

namespace Numerics.Array
{
    #region descendent bool
    [Serializable]
    public abstract class SparseBoolArray : IDisposable
    {
        /// <summary>
        /// Set by every constructor; the single-index-list constructor also reads it to decide
        /// whether the values form a row or a column.
        /// </summary>
        internal SparseStorageFormat storageFormat;
        internal int sizedim0, sizedim1;                     // dimension lengths are here 
        internal List<bool> val;                  // values we store explicitly, not including implicit null (zero) values
        /// <summary>
        /// Each constructor here leaves this null, so any code that uses it has to allocate it
        /// first.
        /// </summary>
        internal SortedDictionary<int, bool> accumVals;    // This is a temporary for efficiency, only initialized in the constructor when needed.
#region disp
        /// <summary>
        /// Reached only through Dispose(bool) with disposing true; each field is disposed only when
        /// its runtime object implements IDisposable, and neither field is set to null afterwards.
        /// </summary>
        private void DisposeManaged()
        {
            if (val  is IDisposable) ((IDisposable) val).Dispose(); // Call Dispose if this is a managed object
            if (accumVals is IDisposable) ((IDisposable)accumVals).Dispose(); // Call Dispose if this is a managed object
        }
        private void ReleaseUnmanaged()
        {
        }

        /// <summary>
        /// Virtual so a derived class can add its own cleanup; with disposing false nothing happens
        /// here, and ReleaseUnmanaged is not called on either path.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing) DisposeManaged();
        }

        /// <summary>
        /// Disposes the managed members first, then tells the garbage collector not to run a
        /// finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
#endregion
        /// <summary>
        /// The value an unstored cell stands for; it agrees with NullValue and with the test in
        /// IsNull.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool GetNullValue() { return false;}
#region countnum
        internal void CheckDim() { return; }
        internal int GetNumDim() { return 2; }
        internal int[] GetDimSizes() { return new int[]{sizedim0,sizedim1}; }
        /// <summary>
        /// Goes through the virtual size0 and size1 properties, so a subclass override of those is
        /// what gets returned; any dim other than 0 or 1 throws.
        /// </summary>
        public virtual int GetLength(int dim) {
            switch (dim) {
            case 0: return size0;
            case 1: return size1;
            }
            throw new ArgumentOutOfRangeException("dim");
        }

        /// <summary>
        /// Length of a vector: 1×n gives n, n×1 gives n, and 1×1 gives 1 through the first
        /// shortcut. An empty shape such as 0×5 falls past both tests and returns 0, while a 3×4
        /// matrix throws.
        /// </summary>
        internal int GetLength()
        {
            int d = sizedim0;
            if (d == 1) return sizedim1; // shortcut for speed
            int d1 = sizedim1;
            if (d1 == 1) return d;
            if (d != 0 && d1 != 0) throw new System.Exception("Can only take length of a vector");
            return 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool IsSquare() { return sizedim0 == sizedim1; }
        #endregion

        #region shoarraybase
        public virtual bool NullValue { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
        /// <summary>
        /// Counts stored entries, not cells: a 1000×1000 array with three stored values gives 3
        /// here and 1000000 from NumElements.
        /// </summary>
        public virtual int CountCells { get { return val.Count; } }
        /// <summary>
        /// Both lengths are widened before multiplying, so 50000×50000 gives 2500000000 instead of
        /// overflowing int.
        /// </summary>
        public virtual long NumElements { get { return (long)sizedim1 * (long)sizedim0; } }
        public virtual SparseStorageFormat StorageFormat { get { return storageFormat; } }
        /// <summary>
        /// Compares only the two lengths reported through the interface, never the values.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SameSize(IArrayBase aIn) { return aIn.size0 == size0 && aIn.size1 == size1; }
        #endregion
        #region shoarray


        /// <summary>
        /// Throws for any shape that is neither a vector nor empty, because it goes through
        /// GetLength().
        /// </summary>
        public virtual int Length { get { return GetLength(); } }
        public virtual int size0 { get { return sizedim0; } }
        public virtual int size1 { get { return sizedim1; } }
        public virtual int NumDim { get { return 2; } }
        public virtual bool Square { [return: MarshalAs(UnmanagedType.U1)] get { return sizedim0 == sizedim1; } }
        public virtual int[] Size { get { return new int[2] { sizedim0, sizedim1 }; } }
        #endregion

        #region constructors

        /// <summary>
        /// Derives the shape from the largest index in each list: rows {0,4,2} with columns {3,1,0}
        /// give a 5×4 array. index1List needs at least as many entries as index0List; val only
        /// receives capacity here.
        /// </summary>
        internal SparseBoolArray(System.Collections.IList index0List, System.Collections.IList index1List, System.Collections.IList valList,
                SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            int nRowMax = 0, nColMax = 0, nCells = index0List.Count;
            for (int i = 0; i < nCells; ++i) {
                // Each entry is unboxed as int, so a boxed value of another type throws; adding 1
                // turns a zero-based index into the length needed to hold it.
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
            // (0x1ffff + n) & ~0x1ffff rounds n up to a multiple of 131072: 0 stays 0, 1 and
            // 131072 give 131072, 131073 gives 262144.
            val = new List<bool>((0x1ffff + nCells) & ~0x1ffff); // More or less chunk up to 128K
            accumVals = null;
        }

        /// <summary>
        /// Builds a vector from one index list; its length is the largest index plus one, so
        /// indices {2,7} give length 8.
        /// </summary>
        internal SparseBoolArray(System.Collections.IList index0List, System.Collections.IList valList, SparseStorageFormat ssf)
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

            // CompressedRow yields a 1×n row vector; every other format yields an n×1 column
            // vector.
            if (storageFormat == SparseStorageFormat.CompressedRow)
            {
                sizedim0 = 1; sizedim1 = nRowMax;
            }
            else
            {
                sizedim0 = nRowMax; sizedim1 = 1;
            }
            val = new List<bool>((0x1ffff + nCells) & ~0x1ffff); // More or less chunk up to 128K
            accumVals = null;
        }
        /// <summary>
        /// Takes only the shape of the dense source; a source with fewer than two dimensions
        /// becomes a single column, so a 5-element vector gives 5×1.
        /// </summary>
        internal SparseBoolArray(IArray<bool> da, SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            sizedim0 = da.size0;
            int nCols = (da.NumDim < 2) ? 1 : da.size1;
            sizedim1 = nCols;
            // Capacity is rounded up from the full dense element count, e.g. 300×500 = 150000
            // becomes 262144.
            val = new List<bool>((0x1ffff + sizedim0 * nCols) & ~0x1ffff); // More or less chunk up to 128K
            accumVals = null;
        }
        /// <summary>
        /// Copies only the shape of ssb and sizes val from its stored-entry count; no entries are
        /// copied here.
        /// </summary>
        internal SparseBoolArray(ISparseArray<bool> ssb, SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            sizedim0 = ssb.size0; sizedim1 = ssb.size1;
            accumVals = null;
            val = new List<bool>((0x1ffff + ssb.CountCells) & ~0x1ffff); // More or less chunk up to 128K
        }

        /// <summary>
        /// The caller's capacity is used as given, without rounding.
        /// </summary>
        internal SparseBoolArray(int nRows, int nCols, int capacity, SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            // If either length is zero both become zero, so 0×7 is kept as 0×0 and GetLength then
            // returns 0.
            if (nRows == 0 || nCols == 0) nRows = nCols = 0;
            sizedim0 = nRows; sizedim1 = nCols;
            val = new List<bool>(capacity);
            accumVals = null;
        }

        /// <summary>
        /// Sets only the format: val stays null and both lengths stay 0, so CountCells fails until
        /// a subclass assigns val.
        /// </summary>
        internal SparseBoolArray(SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            val = null;
        }
        #endregion

        #region helper

        /// <summary>
        /// Returns true exactly for false, the value unstored cells stand for; the parameter hides
        /// the val field.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool IsNull([MarshalAs(UnmanagedType.U1)]bool val) {
            return val != true;
        }

        internal void CheckRowIndex(int rowidx) {
            if (rowidx < 0 || rowidx >= sizedim0) throw new ArgumentOutOfRangeException(ArrayExceptStrings.rowIndex);
        }

        internal void CheckColIndex(int colidx) {
            if (colidx < 0 || colidx >= sizedim1) throw new ArgumentOutOfRangeException(ArrayExceptStrings.colIndex);
        }

        /// <summary>
        /// Bounds come from Length, so for a matrix that is not a vector this throws from GetLength
        /// before the range test is reached.
        /// </summary>
        internal void CheckIndex(int idx) {
            if (idx <  0 || idx >= Length) throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
        }

        /// <summary>
        /// A 1×1 array counts as a vector, and so do 1×0 and 0×1.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool IsVector() { return sizedim0 == 1 || sizedim1 == 1; }

        /// <summary>
        /// True when other has this shape and the same flag in every cell. Both format classes
        /// take it from here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SameValues(IArray<bool> other)
        {
            // The cast needs the concrete subclass to implement IArray<bool>; otherwise it throws
            // InvalidCastException.
            return ArrayHelpers.SameValues((IArray<bool>)this, other);
        }

        public virtual void ExportToFile(string fileName, SparseFileFormat fileFormat, [MarshalAs(UnmanagedType.U1)] bool zeroIndexing)
        {
            // Same requirement for ISparseArray<bool>; zeroIndexing is handed to SparseFileExport
            // unchanged.
            SparseFileExport.ExportToFile((ISparseArray<bool>)this, fileName, fileFormat, zeroIndexing);
        }
        #endregion

        #region accum
        /// <summary>
        /// Merges runs whose K and KSub both equal the run's first entry, ORing each flag (after
        /// BoolOps.ConvertVal) into it, then trims the freed tail of all three buffers. Only
        /// adjacent duplicates merge, so the buffers must be sorted by the key pair. Example: K
        /// {0,0,1}, KSub {2,2,3}, V {false,true,false} becomes K {0,1}, KSub {2,3}, V {true,false}.
        /// </summary>
        public static void CombineDuplicates(IndexBuffer K, IndexBuffer KSub, List<bool> V)
        {
            int count = K.Count, i, j, nZero;
            j = nZero = 0;
            for (i = 1; i < count; ++i) {
                // j is the slot holding the first entry of the current run; i scans ahead of it.
                if (K[j] == K[i] && KSub[j] == KSub[i]) {
                    V[j] = V[j] | BoolOps.ConvertVal(V[i]);
                    ++nZero;
                } else {
                    j = i - nZero;      // We are removing nZero values from the array here.
                    // While nZero is still 0, j equals i and this copy writes an entry onto
                    // itself.
                    K[j] = K[i];    KSub[j] = KSub[i]; V[j] = V[i];
                }
            }
            // nM1 is the kept count; with no duplicates RemoveRange removes nothing, and an empty
            // K skips the loop entirely.
            int nM1    = count - nZero;
            K.RemoveRange(nM1, nZero);
            KSub.RemoveRange(nM1, nZero);
            V.RemoveRange(nM1, nZero);
        }
        /// <summary>
        /// Same merge with a single key: K {3,3,3,5} with V {false,false,true,false} becomes K
        /// {3,5}, V {true,false}.
        /// </summary>
        public static void CombineDuplicates(IndexBuffer K, List<bool> V)
        {
            int count = K.Count, i, j, nZero;
            nZero = j = 0;
            for (i = 1; i < count; ++i)
            {
                if (K[j] == K[i])
                {
                    V[j] = V[j] | BoolOps.ConvertVal(V[i]);
                    ++nZero;
                }
                else
                {
                    j = i - nZero;      // We are removing nZero values from the array here.
                    K[j] = K[i]; V[j] = V[i];
                }
            }
            int nM1    = count - nZero;
            K.RemoveRange(nM1, nZero);
            V.RemoveRange(nM1, nZero);
        }
        /// <summary>
        /// Removes duplicates in a compressed layout whose segment boundaries are K[0..dim]:
        /// segment s covers positions K[s] to K[s+1]-1 of KSub, V and P. Equal KSub values inside
        /// one segment collapse to a single entry keeping the value with the largest P, and the
        /// boundaries in K shift down to match; P itself is not trimmed. Example: dim 2, K {0,2,3},
        /// KSub {1,1,0}, V {true,false,true}, P {0,1,2} gives K {0,1,2}, KSub {1,0}, V
        /// {false,true}.
        /// </summary>
        public static void CompactDuplicates(int dim, int[] K, IndexBuffer KSub, List<bool> V, IndexBuffer P)
        {
            int count = KSub.Count, i, j, kinc, cDups, p;
            j = cDups = 0;
            // P[0] is read before the loop, so at least one entry is expected; p tracks the
            // priority of the value now kept at j.
            p = P[0]; 
            // Skips leading segments whose boundary is 0, so K[kinc] is the first boundary past
            // position 0.
            kinc = 1; if (K[1] == 0) do { kinc++; } while (K[kinc] == 0);
            for (i = 1; i < count; ++i) {
                // Merges only when i lies in the same segment as j and the secondary index
                // matches.
                if (K[kinc-1] <= j && K[kinc] > i && KSub[j] == KSub[i]) {
                    if (p < P[i]) { V[j] = V[i]; p = P[i]; }
                    ++cDups;
                } else {
                    j = i - cDups;      // We are removing nZero values from the array here.
                    int kprev = K[kinc];
                    // When i opens a new segment, that boundary and the boundaries of any empty
                    // segments ending at the same position move down by the duplicates removed so
                    // far.
                    if (kprev == i) do { K[kinc] = kprev - cDups; kinc++; kprev = K[kinc]; } while (kprev == i);
                    KSub[j] = KSub[i]; V[j] = V[i]; p = P[i];
                }
            }
            // Boundaries the loop never reached, up to K[dim], move down by the final duplicate
            // count.
            int kupd = kinc; if (kinc <= dim) do { K[kupd] = K[kupd] - cDups; kupd++; } while (kupd <= dim);
            int nM1 = count - cDups;
            KSub.RemoveRange(nM1, cDups);
            V.RemoveRange(nM1, cDups);
        }
        /// <summary>
        /// Single-key version: K {4,4,6}, V {true,false,true}, P {5,9,1} gives K {4,6}, V
        /// {false,true}.
        /// </summary>
        public static void CompactDuplicates(IndexBuffer K, List<bool> V, IndexBuffer P)
        {
            int count = K.Count, i, j, cDups, p;
            j = cDups = 0;
            p = P[0];
            for (i = 1; i < count; ++i)
            {
                if (K[j] == K[i])
                {
                    // Strict less-than means a later entry with an equal priority does not replace
                    // the kept value.
                    if (p < P[i]) { V[j] = V[i]; p = P[i]; }
                    ++cDups;
                }
                else
                {
                    j = i - cDups;      // We are removing nZero values from the array here.
                    K[j] = K[i]; V[j] = V[i]; p = P[i];
                }
            }
            int nM1 = count - cDups;
            K.RemoveRange(nM1, cDups);
            V.RemoveRange(nM1, cDups);
        }
        #endregion
    }
    #endregion
}
