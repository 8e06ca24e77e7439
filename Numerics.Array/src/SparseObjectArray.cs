/*
 * Holds the shared state of a two-dimensional sparse array of objects: its storage format, its two
 * dimension lengths and the list val of explicitly stored values, where an unstored cell reads as
 * null. The constructors derive the shape from index lists, a dense array, another sparse array or
 * given sizes; most of them pre-size val to a multiple of 0x20000 entries, and none of them fills
 * it. The static accum helpers clean parallel index and value buffers in place: CombineDuplicates
 * keeps the last of adjacent entries with the same key, and CompactDuplicates keeps the one with
 * the highest priority in P.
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
    #region de

    [Serializable]
    public abstract class SparseObjectArray : IDisposable
    {
        /// <summary>
        /// Assigned by every constructor; the single-index-list constructor also uses it to pick a
        /// row or a column shape.
        /// </summary>
        internal SparseStorageFormat storageFormat;
        internal int sizedim0, sizedim1;                     // dimension lengths are here 
        internal List<Object> val;                  // values we store explicitly, not including implicit null (zero) values
        /// <summary>
        /// None of the constructors here allocates this; each leaves it null, so code using it must
        /// create it first.
        /// </summary>
        internal SortedDictionary<int, object> accumVals;    // This is a temporary for efficiency, only initialized in the constructor when needed.
#region disp
        /// <summary>
        /// Called only from Dispose(bool) when disposing is true; a field is disposed only if its
        /// runtime object implements IDisposable, and both fields keep their references afterwards.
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
        /// A derived class can override this to add cleanup; a false flag does nothing here, and
        /// ReleaseUnmanaged is never invoked.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing) DisposeManaged();
        }

        /// <summary>
        /// Runs the managed cleanup, then suppresses finalization for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
#endregion
        /// <summary>
        /// Unstored cells stand for null; NullValue and IsNull use the same value.
        /// </summary>
        internal object GetNullValue() { return null;}
#region countnum
        internal void CheckDim() { return; }
        internal int GetNumDim() { return 2; }
        internal int[] GetDimSizes() { return new int[]{sizedim0,sizedim1}; }
        /// <summary>
        /// Reads the virtual size0 and size1, so subclass overrides decide the answer; a dim
        /// outside 0 and 1 throws.
        /// </summary>
        public virtual int GetLength(int dim) {
            switch (dim) {
            case 0: return size0;
            case 1: return size1;
            }
            throw new ArgumentOutOfRangeException("dim");
        }

        /// <summary>
        /// Vector length: 1×n and n×1 both give n, 1×1 gives 1 by the first shortcut. A shape with
        /// a zero length such as 4×0 returns 0, and a 2×3 matrix throws.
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
        public virtual object NullValue { get { return null; } }
        /// <summary>
        /// Counts stored values only: a 500×500 array with two stored objects gives 2 here and
        /// 250000 from NumElements.
        /// </summary>
        public virtual int CountCells { get { return val.Count; } }
        /// <summary>
        /// The product is formed in long, so 60000×60000 gives 3600000000 without int overflow.
        /// </summary>
        public virtual long NumElements { get { return (long)sizedim1 * (long)sizedim0; } }
        public virtual SparseStorageFormat StorageFormat { get { return storageFormat; } }
        /// <summary>
        /// Only the two reported lengths are compared; the contents are not.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SameSize(IArrayBase aIn) { return aIn.size0 == size0 && aIn.size1 == size1; }
        #endregion
        #region shoarray


        /// <summary>
        /// Any shape that is neither a vector nor empty makes this throw, through GetLength().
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
        /// The shape comes from the largest index in each list: rows {1,3} with columns {0,6} give
        /// a 4×7 array. index1List needs at least as many entries as index0List; val only gets
        /// capacity here.
        /// </summary>
        internal SparseObjectArray(System.Collections.IList index0List, System.Collections.IList index1List, System.Collections.IList valList,
                SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            int nRowMax = 0, nColMax = 0, nCells = index0List.Count;
            for (int i = 0; i < nCells; ++i) {
                // Unboxing as int makes a boxed value of another type throw; the +1 converts a
                // zero-based index into the length needed to hold it.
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
            // Rounds the count up to a multiple of 131072: 0 stays 0, 5 becomes 131072, 200000
            // becomes 262144.
            val = new List<Object>((0x1ffff + nCells) & ~0x1ffff); // More or less chunk up to 128K
            accumVals = null;
        }

        /// <summary>
        /// Makes a vector from one index list, its length the largest index plus one, so indices
        /// {0,3} give length 4.
        /// </summary>
        internal SparseObjectArray(System.Collections.IList index0List, System.Collections.IList valList, SparseStorageFormat ssf)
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

            // CompressedRow gives a 1×n row vector; any other format gives an n×1 column vector.
            if (storageFormat == SparseStorageFormat.CompressedRow)
            {
                sizedim0 = 1; sizedim1 = nRowMax;
            }
            else
            {
                sizedim0 = nRowMax; sizedim1 = 1;
            }
            val = new List<Object>((0x1ffff + nCells) & ~0x1ffff); // More or less chunk up to 128K
            accumVals = null;
        }
        /// <summary>
        /// Only the dense source's shape is taken; with fewer than two dimensions it becomes one
        /// column, so 8 elements give 8×1.
        /// </summary>
        internal SparseObjectArray(IArray<Object> da, SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            sizedim0 = da.size0;
            int nCols = (da.NumDim < 2) ? 1 : da.size1;
            sizedim1 = nCols;
            // Capacity is rounded up from every dense cell, e.g. 100×100 = 10000 becomes 131072.
            val = new List<Object>((0x1ffff + sizedim0 * nCols) & ~0x1ffff); // More or less chunk up to 128K
            accumVals = null;
        }
        /// <summary>
        /// Takes ssb's shape and sizes val from its stored count; no values are copied here.
        /// </summary>
        internal SparseObjectArray(ISparseArray<Object> ssb, SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            sizedim0 = ssb.size0; sizedim1 = ssb.size1;
            accumVals = null;
            val = new List<Object>((0x1ffff + ssb.CountCells) & ~0x1ffff); // More or less chunk up to 128K
        }

        /// <summary>
        /// The given capacity is used without rounding.
        /// </summary>
        internal SparseObjectArray(int nRows, int nCols, int capacity, SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            // A zero in either length empties both, so 5×0 is kept as 0×0.
            if (nRows == 0 || nCols == 0) nRows = nCols = 0;
            sizedim0 = nRows; sizedim1 = nCols;
            val = new List<Object>(capacity);
            accumVals = null;
        }

        /// <summary>
        /// Only the format is set: val stays null and both lengths stay 0, so CountCells fails
        /// until a subclass assigns val.
        /// </summary>
        internal SparseObjectArray(SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            val = null;
        }
        #endregion

        #region helper

        /// <summary>
        /// Only a null reference counts as an unstored value; any other object, including a boxed
        /// zero, is treated as stored. The parameter hides the val field.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool IsNull(Object val) {
            return val == null;
        }

        internal void CheckRowIndex(int rowidx) {
            if (rowidx < 0 || rowidx >= sizedim0) throw new ArgumentOutOfRangeException(ArrayExceptStrings.rowIndex);
        }

        internal void CheckColIndex(int colidx) {
            if (colidx < 0 || colidx >= sizedim1) throw new ArgumentOutOfRangeException(ArrayExceptStrings.colIndex);
        }

        /// <summary>
        /// The bound is Length, so a non-vector matrix throws from GetLength before the range test.
        /// </summary>
        internal void CheckIndex(int idx) {
            if (idx <  0 || idx >= Length) throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
        }

        /// <summary>
        /// 1×1, 1×0 and 0×1 all count as vectors.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool IsVector() { return sizedim0 == 1 || sizedim1 == 1; }

        /// <summary>
        /// True when other has this shape and an equal value (object.Equals) in every cell. Both
        /// format classes take it from here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SameValues(IArray<Object> other)
        {
            // The cast needs the concrete subclass to implement IArray<Object>; otherwise
            // InvalidCastException is thrown.
            return ArrayHelpers.SameValues((IArray<Object>)this, other);
        }

        public virtual void ExportToFile(string fileName, SparseFileFormat fileFormat, [MarshalAs(UnmanagedType.U1)] bool zeroIndexing)
        {
            // Needs the subclass to implement ISparseArray<Object>; zeroIndexing goes to
            // SparseFileExport as given.
            SparseFileExport.ExportToFile((ISparseArray<Object>)this, fileName, fileFormat, zeroIndexing);
        }
        #endregion

        #region accum
        /// <summary>
        /// Collapses each run whose K and KSub match the run's first entry into that entry, then
        /// cuts the freed tail of all three buffers. Only neighbours merge, so the buffers must be
        /// sorted by the key pair. Example: K {0,0,1}, KSub {2,2,3}, V {a,b,c} becomes K {0,1},
        /// KSub {2,3}, V {b,c}.
        /// </summary>
        public static void CombineDuplicates(IndexBuffer K, IndexBuffer KSub, List<Object> V)
        {
            int count = K.Count, i, j, nZero;
            j = nZero = 0;
            for (i = 1; i < count; ++i) {
                // j marks where the current run's kept entry sits; i looks ahead.
                if (K[j] == K[i] && KSub[j] == KSub[i]) {
                    V[j] = V[i];    // the later value replaces the earlier one
                    ++nZero;
                } else {
                    j = i - nZero;      // We are removing nZero values from the array here.
                    // Before any duplicate is found j equals i, so this copy rewrites an entry in
                    // place.
                    K[j] = K[i];    KSub[j] = KSub[i]; V[j] = V[i];
                }
            }
            // nM1 is the surviving count; with no duplicates nothing is removed, and an empty K
            // never enters the loop.
            int nM1    = count - nZero;
            K.RemoveRange(nM1, nZero);
            KSub.RemoveRange(nM1, nZero);
            V.RemoveRange(nM1, nZero);
        }
        /// <summary>
        /// Single-key form: K {3,3,5} with V {a,b,c} becomes K {3,5}, V {b,c}.
        /// </summary>
        public static void CombineDuplicates(IndexBuffer K, List<Object> V)
        {
            int count = K.Count, i, j, nZero;
            nZero = j = 0;
            for (i = 1; i < count; ++i)
            {
                if (K[j] == K[i])
                {
                    V[j] = V[i];    // the later value replaces the earlier one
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
        /// Deduplicates inside a compressed layout whose boundaries are K[0..dim]: segment s spans
        /// positions K[s] to K[s+1]-1 of KSub, V and P. Within one segment, equal KSub values
        /// shrink to one entry holding the value with the largest P, and K's boundaries drop
        /// accordingly; P is not trimmed. Example: dim 2, K {0,2,3}, KSub {1,1,0}, V {a,b,c}, P
        /// {0,1,2} gives K {0,1,2}, KSub {1,0}, V {b,c}.
        /// </summary>
        public static void CompactDuplicates(int dim, int[] K, IndexBuffer KSub, List<Object> V, IndexBuffer P)
        {
            int count = KSub.Count, i, j, kinc, cDups, p;
            j = cDups = 0;
            // P[0] is read up front, so at least one entry is expected; p holds the priority of
            // the value kept at j.
            p = P[0]; 
            // Moves past leading segments whose boundary is 0, leaving K[kinc] as the first
            // boundary beyond position 0.
            kinc = 1; if (K[1] == 0) do { kinc++; } while (K[kinc] == 0);
            for (i = 1; i < count; ++i) {
                // A merge needs i to be in j's segment and the secondary index to match.
                if (K[kinc-1] <= j && K[kinc] > i && KSub[j] == KSub[i]) {
                    if (p < P[i]) { V[j] = V[i]; p = P[i]; }
                    ++cDups;
                } else {
                    j = i - cDups;      // We are removing nZero values from the array here.
                    int kprev = K[kinc];
                    // If i starts a new segment, its boundary and those of empty segments ending
                    // at the same spot are lowered by the duplicates counted so far.
                    if (kprev == i) do { K[kinc] = kprev - cDups; kinc++; kprev = K[kinc]; } while (kprev == i);
                    KSub[j] = KSub[i]; V[j] = V[i]; p = P[i];
                }
            }
            // Remaining boundaries through K[dim] are lowered by the final duplicate count.
            int kupd = kinc; if (kinc <= dim) do { K[kupd] = K[kupd] - cDups; kupd++; } while (kupd <= dim);
            int nM1 = count - cDups;
            KSub.RemoveRange(nM1, cDups);
            V.RemoveRange(nM1, cDups);
        }
        /// <summary>
        /// Single-key form: K {4,4,6}, V {a,b,c}, P {5,9,1} gives K {4,6}, V {b,c}.
        /// </summary>
        public static void CompactDuplicates(IndexBuffer K, List<Object> V, IndexBuffer P)
        {
            int count = K.Count, i, j, cDups, p;
            j = cDups = 0;
            p = P[0];
            for (i = 1; i < count; ++i)
            {
                if (K[j] == K[i])
                {
                    // With strict less-than, a later entry of equal priority leaves the kept value
                    // in place.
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
