using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.IO;
using System.Numerics;
using MatrixInterf;

namespace Numerics.Array
{
    #region de

    /// <summary>
    /// Base for a two-dimensional sparse array of numbers (double or float), where zero is the
    /// implicit value of every cell not held in val. Modelled on SparseObjectArray; the values sit
    /// in unmanaged memory (TList: UnmanagedDoubleList or UnmanagedSingleList). The double base
    /// (SparseStorage) and the float one (SparseArrayBaseSingle) only add their list type.
    /// </summary>
    [Serializable]
    public abstract class SparseStorage<T, TList> : IDisposable
        where T : INumber<T> where TList : class, IList<T>, IDisposable
    {
        internal SparseStorageFormat storageFormat;
        internal int sizedim0, sizedim1;                     // dimension lengths are here 
        /// <summary>
        /// Holds only the explicitly stored cells, so CountCells is val.Count and not the number of
        /// positions.
        /// </summary>
        internal TList val;                  // values we store explicitly, not including implicit null (zero) values
        internal SortedDictionary<int, T> accumVals;    // This is a temporary for efficiency, only initialized in the constructor when needed.

        /// <summary>
        /// An empty value list with room for capacity values.
        /// </summary>
        internal abstract TList NewList(ulong capacity);

        /// <summary>
        /// A new sparse array in this array's storage format, built from (row, col, value) lists;
        /// repeated positions are summed.
        /// </summary>
        internal abstract ISparseNumArray<T> NewSparse(int nRows, int nCols, IList i0, IList i1, IList v);
#region disp
        private void DisposeManaged()
        {
            // val holds unmanaged memory; SortedDictionary is not IDisposable.
            if (val != null) val.Dispose();
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // val has its own finalizer, so only an explicit Dispose releases it here.
            if (disposing) DisposeManaged();
        }

        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already released everything, so a finalizer has nothing left to
            // do.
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
            int d = sizedim0;
            // A 1x1 array returns here with 1.
            if (d == 1) return sizedim1; // shortcut for speed
            int d1 = sizedim1;
            if (d1 == 1) return d;
            if (d != 0 && d1 != 0) throw new System.Exception("Can only take length of a vector");
            return 0;
        }
        #endregion

        #region shoarraybase
        public virtual T NullValue { get { return T.Zero; } }
        public virtual int CountCells { get { return val.Count; } }
        /// <summary>
        /// The product is taken in long because two int sizes can exceed int range, for example
        /// 70000 x 70000.
        /// </summary>
        public virtual long NumElements { get { return (long)sizedim1 * (long)sizedim0; } }
        public virtual SparseStorageFormat StorageFormat { get { return storageFormat; } }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SameSize(IArrayBase aIn) { return aIn.size0 == size0 && aIn.size1 == size1; }
        #endregion
        #region shoarray


        public virtual int Length { get { return GetLength(); } }
        public virtual int size0 { get { return sizedim0; } }
        public virtual int size1 { get { return sizedim1; } }
        public virtual int NumDim { get { return 2; } }
        public virtual bool Square { [return: MarshalAs(UnmanagedType.U1)] get { return sizedim0 == sizedim1; } }
        public virtual int[] Size { get { return new int[2] { sizedim0, sizedim1 }; } }
        #endregion

        #region constructors

        /// <summary>
        /// Sizes the array from the largest index in each list plus one. Indices {0, 3} give a
        /// length of 4, and an empty list gives 0x0. valList is not read here.
        /// </summary>
        internal SparseStorage(System.Collections.IList index0List, System.Collections.IList index1List, System.Collections.IList valList,
                SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            int nRowMax = 0, nColMax = 0, nCells = index0List.Count;
            for (int i = 0; i < nCells; ++i) {
                int i0 = ((int)index0List[i]) + 1, i1 = ((int)index1List[i]) + 1;
                // The negative check sits in the else branch, so it only runs when the index does
                // not raise the current maximum.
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
            // Rounds the capacity up to a multiple of 0x20000 (131072). Five cells reserve 131072
            // slots, and zero cells reserve none.
            val = NewList((ulong)((0x1ffff + nCells) & ~0x1ffff)); // More or less chunk up to 128K
            accumVals = null;
        }

        /// <summary>
        /// Builds a vector. Its length is the largest index plus one.
        /// </summary>
        internal SparseStorage(System.Collections.IList index0List, System.Collections.IList valList, SparseStorageFormat ssf)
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

            // Row compressed storage holds a vector as one row, column compressed storage as one
            // column (rowBegin or colBegin then has two slots).
            if (storageFormat == SparseStorageFormat.CompressedRow)
            {
                sizedim0 = 1; sizedim1 = nRowMax;
            }
            else
            {
                sizedim0 = nRowMax; sizedim1 = 1;
            }
            val = NewList((ulong)((0x1ffff + nCells) & ~0x1ffff)); // More or less chunk up to 128K
            accumVals = null;
        }
        /// <summary>
        /// Copies only the shape. A source with fewer than two dimensions is treated as one column,
        /// and the capacity follows its full element count.
        /// </summary>
        internal SparseStorage(IArray<T> da, SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            sizedim0 = da.size0;
            int nCols = (da.NumDim < 2) ? 1 : da.size1;
            sizedim1 = nCols;
            val = NewList((ulong)((0x1ffff + sizedim0 * nCols) & ~0x1ffff)); // More or less chunk up to 128K
            accumVals = null;
        }
        /// <summary>
        /// If either dimension is zero, both become zero, so an empty array is always 0x0.
        /// </summary>
        internal SparseStorage(int nRows, int nCols, int capacity, SparseStorageFormat ssf)
        {
            storageFormat = ssf;
            if (nRows == 0 || nCols == 0) nRows = nCols = 0;
            sizedim0 = nRows; sizedim1 = nCols;
            val = NewList((ulong)capacity);
            accumVals = null;
        }

        #endregion

        #region helper

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool IsNull(T val) {
            return T.IsZero(val);
        }

        /// <summary>
        /// Valid rows are 0 to size0 - 1. Columns below follow the same rule against size1.
        /// </summary>
        internal void CheckRowIndex(int rowidx) {
            if (rowidx < 0 || rowidx >= sizedim0) throw new ArgumentOutOfRangeException(ArrayExceptStrings.rowIndex);
        }

        internal void CheckColIndex(int colidx) {
            if (colidx < 0 || colidx >= sizedim1) throw new ArgumentOutOfRangeException(ArrayExceptStrings.colIndex);
        }

        /// <summary>
        /// Goes through Length, so a non-vector array throws from GetLength before any range check.
        /// </summary>
        internal void CheckIndex(int idx) {
            if (idx <  0 || idx >= Length) throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
        }

        internal void CheckZeroSize() {
            if (sizedim0 == 0 || sizedim1 == 0) throw new ArgumentException(ArrayExceptStrings.zeroSize);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool IsVector() { return sizedim0 == 1 || sizedim1 == 1; }
        #endregion

        #region shared by the two formats and their numeric layers
        /// <summary>
        /// True when other has this shape and the same value in every cell.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SameValues(IArray<T> other)
        {
            return ArrayHelpers.SameValues((IArray<T>)this, other);
        }

        public virtual void ExportToFile(string fileName, SparseFileFormat fileFormat, [MarshalAs(UnmanagedType.U1)] bool zeroIndexing)
        {
            SparseFileExport.ExportToFile((ISparseArray<T>)this, fileName, fileFormat, zeroIndexing);
        }

        /// <summary>
        /// Sparse product this * b, in this array's storage format. Each stored a(i,k) meets the
        /// stored cells of row k of b; the products for one (i, j) are summed by NewSparse.
        /// </summary>
        internal ISparseNumArray<T> MultSparse(ISparseNumArray<T> b)
        {
            if (sizedim1 != b.size0)
                throw new ArgumentException(ArrayExceptStrings.arrMultMismatch);
            List<int> ai, ak, bk, bj;
            List<T> av, bv;
            ((ISparseArray<T>)this).ExportToLists(out ai, out ak, out av, SortOrder.SortedBy0);
            b.ExportToLists(out bk, out bj, out bv, SortOrder.SortedBy0);
            // b's cells come sorted by row: row k holds bBegin[k] .. bBegin[k + 1] - 1.
            int[] bBegin = new int[b.size0 + 1];
            foreach (int k in bk) bBegin[k + 1]++;
            for (int k = 0; k < b.size0; k++) bBegin[k + 1] += bBegin[k];
            List<int> ri = new List<int>(), rj = new List<int>();
            List<T> rv = new List<T>();
            for (int n = 0; n < av.Count; n++)
                for (int m = bBegin[ak[n]]; m < bBegin[ak[n] + 1]; m++)
                {
                    ri.Add(ai[n]); rj.Add(bj[m]); rv.Add(av[n] * bv[m]);
                }
            return NewSparse(sizedim0, b.size1, ri, rj, rv);
        }

        /// <summary>
        /// Product with a dense operand: result[o, j] += val[n] * arr[index[n], j] for each of the
        /// outer rows of the compressed structure begin/index (read column by column, the product
        /// of the transpose); returns result.
        /// </summary>
        internal INumArray<T> MultDense(int outer, int[] begin, IndexBuffer index, INumArray<T> arr, INumArray<T> result)
        {
            for (int o = 0; o < outer; o++)
                for (int n = begin[o]; n < begin[o + 1]; n++)
                    for (int j = 0; j < arr.size1; j++)
                        result[o, j] += val[n] * arr[index[n], j];
            return result;
        }

        /// <summary>
        /// a' * a when transFirst, else a * a'.
        /// </summary>
        internal ISparseNumArray<T> MultSparseTrans(ISparseNumArray<T> a, [MarshalAs(UnmanagedType.U1)] bool transFirst)
        {
            ISparseNumArray<T> at = (ISparseNumArray<T>)a.T;
            return transFirst ? ((SparseStorage<T, TList>)at).MultSparse(a) : ((SparseStorage<T, TList>)a).MultSparse(at);
        }

        /// <summary>
        /// this += alpha * s, cell by cell; the new values are committed at once.
        /// </summary>
        internal void MultAccumSparse(T alpha, ISparseNumArray<T> s)
        {
            if (!SameSize(s))
                throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
            ISparseArray<T> a = (ISparseArray<T>)this;
            List<int> i0, i1;
            List<T> v;
            s.ExportToLists(out i0, out i1, out v, SortOrder.SortedBy0);
            for (int n = 0; n < v.Count; n++)
                a.AccumulateValue(i0[n], i1[n], a[i0[n], i1[n]] + alpha * v[n]);
            a.CommitValues();
        }

        internal static readonly Func<double, double, bool> LT = DoubleOps.LessThan, LE = DoubleOps.LessThanEq,
            GT = DoubleOps.GreaterThan, GE = DoubleOps.GreaterThanEq, EQ = DoubleOps.SameValue,
            NE = (x, y) => !DoubleOps.SameValue(x, y);

        /// <summary>
        /// Element-wise comparison with an array of this shape: result[i, j] is 1 where
        /// op(this[i, j], other[i, j]) holds, else 0; both elements are taken as double.
        /// </summary>
        internal void CompareInto<TOther>(INumArray<TOther> other, IndicatorMatrix result, Func<double, double, bool> op)
        {
            IArray<T> a = (IArray<T>)this;
            IArray<int> r = result;
            for (int i = 0; i < sizedim0; i++)
                for (int j = 0; j < sizedim1; j++)
                    r[i, j] = op(double.CreateTruncating(a[i, j]), Convert.ToDouble(other[i, j])) ? 1 : 0;
        }

        /// <summary>
        /// The same comparison against one value.
        /// </summary>
        internal IArray<int> CompareValue(T value, Func<double, double, bool> op)
        {
            IArray<T> a = (IArray<T>)this;
            IArray<int> r = new IndicatorMatrix(sizedim0, sizedim1, true);
            double v = double.CreateTruncating(value);
            for (int i = 0; i < sizedim0; i++)
                for (int j = 0; j < sizedim1; j++)
                    r[i, j] = op(double.CreateTruncating(a[i, j]), v) ? 1 : 0;
            return r;
        }
        #endregion

        #region accum
        // The duplicate merges after a key sort; ArrayHelpers holds them for every element type.
        /// <summary>
        /// SumDuplicates: each run of adjacent equal keys becomes one entry holding
        /// the sum of its values; the two-key form merges only where both K and KSub are equal.
        /// </summary>
        public static void SumDuplicates(IndexBuffer K, TList V) { ArrayHelpers.SumDuplicates(K, V); }
        public static void SumDuplicates(IndexBuffer K, IndexBuffer KSub, TList V) { ArrayHelpers.SumDuplicates(K, KSub, V); }
        /// <summary>
        /// KeepLastDuplicates: among adjacent equal keys, the value with the largest
        /// P (its input position) stays; in the segmented form K holds dim+1 start offsets into KSub
        /// and V.
        /// </summary>
        public static void KeepLastDuplicates(IndexBuffer K, TList V, IndexBuffer P) { ArrayHelpers.KeepLastDuplicates(K, V, P); }
        public static void KeepLastDuplicates(int dim, int[] K, IndexBuffer KSub, TList V, IndexBuffer P) { ArrayHelpers.KeepLastDuplicates(dim, K, KSub, V, P); }
        #endregion
    }

    /// <summary>
    /// Base for a two-dimensional sparse array of doubles (SparseArrayBase2, SparseArrayBase4).
    /// </summary>
    [Serializable]
    public abstract class SparseStorage : SparseStorage<double, UnmanagedDoubleList>
    {
        internal SparseStorage(IList index0List, IList index1List, IList valList, SparseStorageFormat ssf) : base(index0List, index1List, valList, ssf) { }
        internal SparseStorage(IList index0List, IList valList, SparseStorageFormat ssf) : base(index0List, valList, ssf) { }
        internal SparseStorage(IArray<double> da, SparseStorageFormat ssf) : base(da, ssf) { }
        internal SparseStorage(int nRows, int nCols, int capacity, SparseStorageFormat ssf) : base(nRows, nCols, capacity, ssf) { }

        internal override UnmanagedDoubleList NewList(ulong capacity) { return new UnmanagedDoubleList(capacity); }

        internal override ISparseNumArray<double> NewSparse(int nRows, int nCols, IList i0, IList i1, IList v)
        {
            if (storageFormat == SparseStorageFormat.CompressedRow)
                return new CsrDoubleGaussElimination(nRows, nCols, i0, i1, v);
            return new SparseMatrix4(nRows, nCols, i0, i1, v);
        }
    }
    #endregion
}
