using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Numerics.Array
{
    /// <summary>
    /// Represents an N-dimensional array of double-precision floating point numbers: the class
    /// that fills the "Array&lt;double&gt;" role, on NativeDoubleArray and MultiDimArray, modelled on
    /// DenseSingleArray. This file holds what the interfaces ask for; DenseMatrix.LinearAlgebra.cs
    /// holds the members the decompositions and sparse classes call.
    /// </summary>
    [Serializable]
    internal partial class DenseMatrix : NativeDoubleArray, INumArray<double>, IArrayEnumerable<double>, IMelvaraInternals<double>, IMelvaraInternalsDenseNumeric<double>, IMelvaraInternalsDense<double>, IArrayAccessor<double>
    {
        #region constructors

        /// <summary>
        /// An array without memory, for views that share another array's block.
        /// </summary>
        internal DenseMatrix()
        {
        }

        public DenseMatrix(int length)
            : base(length)
        {
        }

        public DenseMatrix(int size0, int size1)
            : base(size0, size1)
        {
        }

        public DenseMatrix(IList<int> sizes)
            : base(sizes)
        {
        }

        /// <summary>
        /// Copies an array of any element type, converting its values to double.
        /// </summary>
        public DenseMatrix(IArrayBase inputArray)
        {
            CreateFromArray(inputArray);
        }

        public DenseMatrix(IArray<double> inputArray)
        {
            CreateFromIArray(inputArray);
        }

        public DenseMatrix(double[] inputArray)
        {
            CreateFromSystemArray1D(inputArray);
        }

        /// <summary>
        /// From nested lists (their depth gives the dimensions) or a System.Array of any rank.
        /// </summary>
        public DenseMatrix(IEnumerable input)
        {
            CreateFromIEnumerable(input);
        }

        public DenseMatrix(IEnumerable<double> input)
        {
            CreateFromIEnumerableSameType(input);
        }

        public DenseMatrix(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        #region implementation of ICopyable

        /// <summary>
        /// Copies an array of any element type: up to two dimensions through the row/column
        /// routine, more through the size list.
        /// </summary>
        private unsafe void CreateFromArray(IArrayBase inputArray)
        {
            if (inputArray.NumDim <= 2)
            {
                int n1 = inputArray.size0;
                int n2 = inputArray.size1;
                NativeMemoryBlock block = new NativeMemoryBlock(SizeInit2D(n1, n2));
                shomem = block;
                memPtr = block.MemoryPtr();
                if (!hasZeroSize && !SetFromArray(memPtr, inputArray, n1, n2))
                {
                    throw new ArgumentException(ArrayExceptStrings.notImplementedType);
                }
            }
            else
            {
                IList<int> sizes = inputArray.Size;
                NativeMemoryBlock block = new NativeMemoryBlock(SizeInitND(sizes));
                shomem = block;
                memPtr = block.MemoryPtr();
                if (!hasZeroSize && !SetFromArray(memPtr, inputArray, sizes))
                {
                    throw new ArgumentException(ArrayExceptStrings.notImplementedType);
                }
            }
        }

        /// <summary>
        /// Copies a double array; the copy keeps the source's number of dimensions.
        /// </summary>
        private unsafe void CreateFromIArray(IArray<double> inputArray)
        {
            if (inputArray.NumDim <= 2)
            {
                int n1 = inputArray.size0;
                int n2 = inputArray.size1;
                NativeMemoryBlock block = new NativeMemoryBlock(SizeInit2D(n1, n2));
                shomem = block;
                memPtr = block.MemoryPtr();
                if (!hasZeroSize)
                {
                    SetArrayValsSameType(memPtr, inputArray, n1, n2);
                }
                numdim = inputArray.NumDim;
            }
            else
            {
                CreateFromArray(inputArray);
            }
        }

        #endregion

        #region Strong typed array methods

        /// <summary>
        /// A new array without memory of its own that shares this array's block.
        /// </summary>
        private DenseMatrix NewView()
        {
            DenseMatrix ret = new DenseMatrix();
            unsafe
            {
                ret.shomem = shomem;
                ret.memPtr = memPtr;
            }
            return ret;
        }

        /// <summary>
        /// Transposes a matrix. The result is another array that is deep copied.
        /// </summary>
        public virtual IArray<double> TransposeDeep()
        {
            DenseMatrix ret = (DenseMatrix)Transpose();
            DeepenStorage(ret);
            return ret;
        }

        public virtual IArray<double> T
        {
            get
            {
                return Transpose();
            }
        }

        /// <summary>
        /// Transposes a matrix. The result is another array that shares the same memory.
        /// </summary>
        public virtual IArray<double> Transpose()
        {
            DenseMatrix ret = NewView();
            Transpose(ret);
            return ret;
        }

        /// <summary>
        /// Returns a packed (stride-1) copy even if the array is a lazy transposed view.
        /// </summary>
        public virtual IArray<double> CopyDeep()
        {
            DenseMatrix ret = (numdim <= 2) ? new DenseMatrix(sizedim0, sizedim1) : new DenseMatrix(Size);
            CopyDeep(ret);
            ret.numdim = numdim;
            return ret;
        }

        /// <summary>
        /// Returns an array that shares this array's memory.
        /// </summary>
        public virtual IArray<double> CopyShallow()
        {
            DenseMatrix ret = NewView();
            CopyShallow(ret);
            return ret;
        }

        /// <summary>
        /// Ensures that the underlying memory is deep copied if lazy copy has taken place.
        /// </summary>
        public virtual void Deepen()
        {
            DeepenStorage(this);
        }

        /// <summary>
        /// All the elements as a 1-d array, in "Fortran order" (the first index changing fastest).
        /// </summary>
        public virtual IArray<double> ToVector()
        {
            if (len > int.MaxValue)
            {
                throw new Exception("Array too long to convert to vector in 32-bit");
            }
            DenseMatrix ret = new DenseMatrix((int)len);
            ArrayHelpers.FlattenFortran(this, ret);
            return ret;
        }

        /// <summary>
        /// All the elements in row-major order.
        /// </summary>
        public virtual unsafe double[] ToFlatSystemArray()
        {
            double[] ret = new double[len];
            fixed (double* p = ret)
            {
                CopyPacked(memPtr, p);
            }
            return ret;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool IsContiguous()
        {
            // A 2-D array is packed only when its rows lie back to back: unit column stride and
            // row stride equal to the column count; a transposed view fails this test.
            if (numdim <= 2)
            {
                return stride1 == 1 && stride0 == sizedim1;
            }
            return MultiDim.contiguous;
        }

        #endregion

        #region Arithmetic

        /// <summary>
        /// Multiplies all elements by a constant value.
        /// </summary>
        public virtual INumArray<double> Multiply(double value)
        {
            return op_Multiply(value);
        }

        /// <summary>
        /// The matrix product of this array and arr.
        /// </summary>
        public virtual INumArray<double> Multiply(INumArray<double> arr)
        {
            return op_Multiply(arr);
        }

        /// <summary>
        /// Subtracts the two arrays elementwise.
        /// </summary>
        public virtual INumArray<double> Subtract(INumArray<double> arr)
        {
            return op_Subtraction(arr);
        }

        /// <summary>
        /// Subtracts each element from a value.
        /// </summary>
        public virtual INumArray<double> RSubtract(double value)
        {
            return ScalarImpl(value, 'r');
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal DenseMatrix op_Addition(double value)
        {
            return ScalarImpl(value, '+');
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal DenseMatrix op_Subtraction(double value)
        {
            return ScalarImpl(value, '-');
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal DenseMatrix op_Multiply(double value)
        {
            return ScalarImpl(value, '*');
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal DenseMatrix op_Division(double value)
        {
            return ScalarImpl(value, '/');
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal DenseMatrix op_Subtraction(INumArray<double> otherArray)
        {
            return SubtractImpl(otherArray);
        }

        /// <summary>
        /// The matrix product; a sparse right operand hands the product to its own
        /// dense-times-sparse routine.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal DenseMatrix op_Multiply(INumArray<double> otherArray)
        {
            CheckDim();
            if (otherArray.NumDim > 2)
            {
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
            }
            IMelvaraInternalsSparse<double> os = otherArray as IMelvaraInternalsSparse<double>;
            if (os != null)
            {
                return (DenseMatrix)os.RDenseMult(this);
            }
            if (sizedim1 != otherArray.size0)
            {
                throw new ArgumentException(ArrayExceptStrings.arrMultMismatch);
            }
            DenseMatrix result = new DenseMatrix(sizedim0, otherArray.size1);
            if (!result.hasZeroSize)
            {
                result.MultIntoImpl(1.0, this, false, otherArray, false, 0.0, sizedim0, otherArray.size1, sizedim1);
            }
            return result;
        }

        public static DenseMatrix operator *(DenseMatrix a, INumArray<double> b)
        {
            return a.op_Multiply(b);
        }

        public static DenseMatrix operator -(DenseMatrix a, INumArray<double> b)
        {
            return a.op_Subtraction(b);
        }

        /// <summary>
        /// Compute <c>this</c> = alpha op(a) op(b) + beta <c>this</c>, where op transposes its
        /// argument when the flag is set.
        /// </summary>
        public virtual void MultiplyInto(double alpha, INumArray<double> a, [MarshalAs(UnmanagedType.U1)] bool transa, INumArray<double> b, [MarshalAs(UnmanagedType.U1)] bool transb, double beta)
        {
            if (a.NumDim > 2 || b.NumDim > 2 || numdim > 2)
            {
                throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
            }
            int m = transa ? a.size1 : a.size0;
            int k = transa ? a.size0 : a.size1;
            int kb = transb ? b.size1 : b.size0;
            int n = transb ? b.size0 : b.size1;
            if (k != kb || sizedim0 != m || sizedim1 != n)
            {
                throw new ArgumentException(ArrayExceptStrings.arrMultMismatch);
            }
            MultIntoImpl(alpha, a, transa, b, transb, beta, m, n, k);
        }

        /// <summary>
        /// With fast math on, two double arrays whose rows (or, for transposed views, columns) lie
        /// at unit stride are multiplied by BLAS straight into this array's memory; otherwise the
        /// product is summed element by element.
        /// </summary>
        private unsafe void MultIntoImpl(double alpha, INumArray<double> a, bool transa, INumArray<double> b, bool transb, double beta, int m, int n, int k)
        {
            DenseMatrix da = a as DenseMatrix;
            DenseMatrix db = b as DenseMatrix;
            if (ArrayInternalSettings.GetFastMathEnabled() && da != null && db != null && HasRowsAtUnitStride() && m > 0 && n > 0 && k > 0)
            {
                long lda, ldb;
                da = da.RowMajorOperand(ref transa, out lda);
                db = db.RowMajorOperand(ref transb, out ldb);
                MKLFunc.MKLFunc_gemm_rm_t(m, n, k, alpha, da.memPtr + da.offset, lda, transa,
                    db.memPtr + db.offset, ldb, transb, beta, memPtr + offset, Math.Max(stride0, sizedim1));
                return;
            }
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    double sum = 0.0;
                    for (int p = 0; p < k; p++)
                    {
                        sum += (transa ? a[p, i] : a[i, p]) * (transb ? b[j, p] : b[p, j]);
                    }
                    Set(i, j, alpha * sum + beta * Get(i, j, memPtr), memPtr);
                }
            }
        }

        /// <summary>
        /// True when the rows lie at unit stride, row after row (a single row at any place), so
        /// BLAS can read the array as row-major with stride0 as its leading dimension.
        /// </summary>
        private bool HasRowsAtUnitStride()
        {
            return stride1 == 1 && (sizedim0 == 1 || stride0 >= sizedim1);
        }

        /// <summary>
        /// This array as BLAS reads it, with its leading dimension: rows at unit stride as they
        /// are, a view with columns at unit stride (a transposed view) as the transpose of its
        /// memory (the flag flips), anything else packed first.
        /// </summary>
        private DenseMatrix RowMajorOperand(ref bool trans, out long ld)
        {
            if (HasRowsAtUnitStride())
            {
                ld = Math.Max(stride0, sizedim1);
                return this;
            }
            if (stride0 == 1 && (sizedim1 == 1 || stride1 >= sizedim0))
            {
                trans = !trans;
                ld = Math.Max(stride1, sizedim0);
                return this;
            }
            DenseMatrix packed = (DenseMatrix)CopyDeep();
            ld = packed.sizedim1;
            return packed;
        }

        /// <summary>
        /// Elementwise this - otherArray for two arrays of one shape; with fast math on, two
        /// packed double arrays go to the vector math library.
        /// </summary>
        private unsafe DenseMatrix SubtractImpl(INumArray<double> otherArray)
        {
            CheckSameSize(otherArray);
            DenseMatrix result = (numdim <= 2) ? new DenseMatrix(sizedim0, sizedim1) : new DenseMatrix(Size);
            DenseMatrix ot = otherArray as DenseMatrix;
            if (ot != null && ArrayInternalSettings.GetFastMathEnabled() && IsContiguous() && ot.IsContiguous())
            {
                VMLFunc.VMLFunc_sub(len, memPtr + offset, ot.memPtr + ot.offset, result.memPtr);
            }
            else if (ot != null)
            {
                for (int i = 0; i < len; i++)
                {
                    result.Set(i, Get(i, memPtr) - ot.Get(i, ot.memPtr), result.memPtr);
                }
            }
            else if (numdim <= 2)
            {
                for (int i = 0; i < sizedim0; i++)
                {
                    for (int j = 0; j < sizedim1; j++)
                    {
                        result.Set(i, j, Get(i, j, memPtr) - otherArray[i, j], result.memPtr);
                    }
                }
            }
            else
            {
                throw new ArgumentException(ArrayExceptStrings.invalidType);
            }
            return result;
        }

        /// <summary>
        /// Elementwise (element op value) into a new array; 'r' subtracts the element from value.
        /// </summary>
        private unsafe DenseMatrix ScalarImpl(double value, char op)
        {
            DenseMatrix result = (numdim <= 2) ? new DenseMatrix(sizedim0, sizedim1) : new DenseMatrix(Size);
            for (int i = 0; i < len; i++)
            {
                result.Set(i, Apply(op, Get(i, memPtr), value), result.memPtr);
            }
            return result;
        }

        private static double Apply(char op, double x, double y)
        {
            switch (op)
            {
                case '+': return x + y;
                case '-': return x - y;
                case '*': return x * y;
                case '/': return x / y;
                default: return y - x;
            }
        }

        #endregion

        #region IArray<double> Members

        /// <summary>
        /// Deep slice: simple slices are taken as a view and then deepened; index lists are
        /// gathered into a new array.
        /// </summary>
        public virtual IArray<double> GetSliceDeep(IList<ISlice> slices)
        {
            bool resize = false, newAxis = false;
            GetSliceState(slices, false, ref resize, ref newAxis);
            if (resize)
            {
                return GetSliceEnum(slices);
            }
            DenseMatrix ret = (DenseMatrix)GetSlice(slices);
            DeepenStorage(ret);
            return ret;
        }

        public virtual IArray<double> GetSliceDeep(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            DenseMatrix ret = (DenseMatrix)GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol);
            DeepenStorage(ret);
            return ret;
        }

        public virtual IArray<double> GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return GetSliceDeep(firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        public virtual IArray<double> GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            DenseMatrix ret = (DenseMatrix)GetSlice(firstIndex, lastIndex, step);
            DeepenStorage(ret);
            return ret;
        }

        public virtual IArray<double> GetSliceDeep(int firstIndex, int lastIndex)
        {
            return GetSliceDeep(firstIndex, lastIndex, 1);
        }

        /// <summary>
        /// Returns a view sharing this array's memory; writes through it change this array.
        /// </summary>
        public virtual IArray<double> GetSlice(IList<ISlice> slices)
        {
            bool resize = false, newAxis = false;
            GetSliceState(slices, true, ref resize, ref newAxis);
            DenseMatrix ret = NewView();
            if (!newAxis)
            {
                GetSlice(ret, slices);
            }
            else
            {
                GetSliceNewAxis(ret, slices);
            }
            return ret;
        }

        /// <summary>
        /// A view of rows firstRow..lastRow and columns firstCol..lastCol (inclusive, negative
        /// values count from the end) taking every stepRow-th row and stepCol-th column.
        /// </summary>
        public virtual IArray<double> GetSlice(int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol)
        {
            Check2D();
            DenseMatrix ret = NewView();
            GetSlice(ret, firstRow, lastRow, stepRow, firstCol, lastCol, stepCol);
            return ret;
        }

        public virtual IArray<double> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return GetSlice(firstRow, lastRow, 1, firstCol, lastCol, 1);
        }

        /// <summary>
        /// A view of the elements firstIndex..lastIndex of a vector, every step-th one.
        /// </summary>
        public virtual IArray<double> GetSlice(int firstIndex, int lastIndex, int step)
        {
            CheckVector();
            DenseMatrix ret = NewView();
            GetSlice(ret, firstIndex, lastIndex, step);
            return ret;
        }

        public virtual IArray<double> GetSlice(int firstIndex, int lastIndex)
        {
            return GetSlice(firstIndex, lastIndex, 1);
        }

        /// <summary>
        /// Gathers the elements the slices' index lists (or ranges) select into a new array.
        /// </summary>
        private unsafe IArray<double> GetSliceEnum(IList<ISlice> slices)
        {
            List<IList<int>> indices = GetSliceIndexLists(slices);
            DenseMatrix ret = new DenseMatrix(indices.ConvertAll(list => list.Count));
            FillArray(indices, GetStrides(), memPtr, ret.memPtr);
            return ret;
        }

        public virtual unsafe IArray<double> GetEntries(IEnumerable<IArrayEntry> entries)
        {
            // Any entry request on an empty array is reported as out of range.
            if (hasZeroSize)
            {
                throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
            }
            return new DenseMatrix(GetEntries(entries, memPtr));
        }

        /// <summary>
        /// The main diagonal as a new vector (0x0 when a dimension is 0); setting it copies a
        /// vector of that length onto the diagonal.
        /// </summary>
        public new virtual IArray<double> Diagonal
        {
            get
            {
                CheckDim();
                if (sizedim0 == 0 || sizedim1 == 0)
                {
                    return new DenseMatrix(0, 0);
                }
                int minDim = MinDim();
                DenseMatrix ret = new DenseMatrix(minDim);
                for (int i = 0; i < minDim; i++)
                {
                    ret.Set(i, Get(i, i));
                }
                return ret;
            }
            set
            {
                base.Diagonal = value;
            }
        }

        public override unsafe string ToString()
        {
            return CreateString(memPtr);
        }

        #endregion

        #region Enumeration

        /// <summary>
        /// The elements in row-major order.
        /// </summary>
        public virtual IEnumerator<double> GetEnumerator()
        {
            for (int i = 0; i < len; i++)
            {
                yield return Get(i);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public virtual IEnumerable<IArray<double>> Rows
        {
            get
            {
                CheckDim();
                return ArrayHelpers.Enumerate(() => new DoubleRowEnumerator(this));
            }
        }

        public virtual IEnumerable<IArray<double>> Cols
        {
            get
            {
                CheckDim();
                return ArrayHelpers.Enumerate(() => new DoubleColumnEnumerator(this));
            }
        }

        public virtual IEnumerable<ArrayEntry<double>> Elements
        {
            get
            {
                if (numdim <= 2)
                {
                    return ArrayHelpers.Enumerate(() => new DoubleElementEnumerator(this));
                }
                return ArrayHelpers.Enumerate(() => new DoubleIndexedEntryEnumerator(this, MultiDim));
            }
        }

        public virtual IEnumerable<ArrayEntry<double>> RowElements(int rowIndex)
        {
            Check2D();
            return Module1.RowEntries(this, rowIndex);
        }

        public virtual IEnumerable<ArrayEntry<double>> ColumnElements(int colIndex)
        {
            Check2D();
            return Module1.ColumnEntries(this, colIndex);
        }

        /// <summary>
        /// The slices that fix one index of dimension dim, in order; for two dimensions, the rows
        /// (dim 0) or the columns.
        /// </summary>
        public virtual IEnumerable<IArray<double>> AlongDim(int dim)
        {
            if (numdim <= 2)
            {
                return dim == 0 ? Rows : Cols;
            }
            return ArrayHelpers.Enumerate(() => new DoubleSliceEnumerator(this, MultiDim, dim));
        }

        #endregion

        #region IList members

        public virtual object SyncRoot
        {
            get
            {
                return this;
            }
        }

        public virtual bool Contains(object value)
        {
            return base.Contains(DoubleOps.ConvertVal(value));
        }

        public virtual int IndexOf(object value)
        {
            return base.IndexOf(DoubleOps.ConvertVal(value));
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = DoubleOps.ConvertVal(value);
            }
        }

        /// <summary>
        /// Fixed-size array: every operation that would change the element count throws.
        /// </summary>
        int IList.Add(object value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        public virtual void Clear()
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        public virtual void Insert(int index, object value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        public virtual void Remove(object value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        public virtual void RemoveAt(int index)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        void ICollection<double>.Add(double value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        void IList<double>.Insert(int index, double value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool ICollection<double>.Remove(double value)
        {
            throw new NotImplementedException(ArrayExceptStrings.notImpl);
        }

        #endregion
    }
}
