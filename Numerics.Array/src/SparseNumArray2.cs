using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Numerics.Array
{
	/// <summary>
	/// Sparse numeric array of doubles.
	/// </summary>
	[DefaultMemberAttribute("Item")]
	[Serializable]
	public abstract partial class SparseNumArray2 : SparseArrayBase2, INumArray<double>, ISparseNumArray<double>, IMelvaraInternals<double>, IMelvaraInternalsSparse<double>, IElementCompare<double>
	{
		#region Constructors
		public SparseNumArray2(System.Collections.IList index0List, System.Collections.IList index1List, System.Collections.IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(index0List, index1List, valList, listIsSorted) { }
		public SparseNumArray2(int nRows, int nCols, System.Collections.IList index0List, System.Collections.IList index1List, System.Collections.IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(nRows, nCols, index0List, index1List, valList, listIsSorted) { }
		public SparseNumArray2(System.Collections.IList index0List, System.Collections.IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(index0List, valList, listIsSorted) { }
		public SparseNumArray2(int size, System.Collections.IList index0List, System.Collections.IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(size, index0List, valList, listIsSorted) { }
		public SparseNumArray2(IArray<double> da) : base(da) { }
		public SparseNumArray2(ISparseArray<double> sa) : base(sa) { }
		public SparseNumArray2(int nRows, int nCols, int capacity) : base(nRows, nCols, capacity) { }
		public SparseNumArray2(int size, int capacity) : base(size, capacity) { }
		#endregion

		protected override IArray<double> NewDenseArray(int size0, int size1) {
			return new DenseMatrix(size0, size1);
		}

		#region Arithmetics

		/// <summary>
		/// Adds an element to every element of the array
		/// </summary>
		/// <param name="val">Element to be added</param>
		/// <returns></returns>
		[SpecialName]
		internal new INumArray<double> op_Addition(double val) {
			if (val == 0) return this;
			return new DenseMatrix(this).op_Addition(val);
		}

		/// <summary>
		/// Subtracts the element from every element of the array
		/// </summary>
		/// <param name="val">Element to be subtracted</param>
		/// <returns></returns>
		[SpecialName]
		internal new INumArray<double> op_Subtraction(double val) {
			if (val == 0) return this;
			return new DenseMatrix(this).op_Subtraction(val);
		}

		/// <summary>
		/// Returns the array whose every element is the original array element multiplied by the
		/// specified element.
		/// </summary>
		/// <param name="val">the specified element</param>
		/// <returns></returns>
		[SpecialName]
		internal SparseNumArray2 op_Multiply(double val) {
			if (val == 0)
				return new CsrDoubleGaussElimination(size0, size1);

			CsrDoubleGaussElimination mA = new CsrDoubleGaussElimination(this);
			mA.MultVal(val);
			return mA;
		}

		/// <summary>
		/// Returns the array whose every element is the original array element divided by the
		/// specified element.
		/// </summary>
		/// <param name="val">the specified element</param>
		/// <returns></returns>
		[SpecialName]
		internal SparseNumArray2 op_Division(double val) {
			CsrDoubleGaussElimination mA = new CsrDoubleGaussElimination(this);
			mA.DivVal(val);
			return mA;
		}

		/// <summary>
		/// Multiplies every element of the array by the value provided
		/// </summary>
		/// <param name="v">>Value which will be multiplied</param>
		private void MultVal(double v) {
			int nVals = CountCells;
			for (int i = 0; i < nVals; i++)
				val[i] *= v;
		}

		/// <summary>
		/// Divides every element of the array by the value provided
		/// </summary>
		/// <param name="v">>Value by which elements will be divided</param>
		private void DivVal(double v) {
			int nVals = CountCells;
			for (int i = 0; i < nVals; i++)
				val[i] /= v;
		}

		/// <summary>
		/// Divides the value provided by every element of the array
		/// </summary>
		/// <param name="v">Value which will be divided</param>
		private void RDivVal(double v) {
			for (int row = 0; row < sizedim0; row++) {
				for (int col = 0; col < sizedim1; col++) {
					double t = Get(row, col);
					Set(row, col, v / t);
				}
			}
		}

		/// <summary>
		/// Negates values of the array
		/// </summary>
		private void NegateVals() {
			int nVals = CountCells;
			for (int i = 0; i < nVals; i++)
				val[i] = -val[i];
		}

		/// <summary>
		/// Calculates a scalar product of the vector (which is represented as an array shape 1 x size or size x 1) and
		/// array of size x 1 or 1 x size.
		/// </summary>
		/// <param name="vect">Vector which is an array of shape 1 x size or size x 1</param>
		/// <returns></returns>
		public virtual double Dot(INumArray<double> vect) {
			#region Parameters checking
			CheckZeroSize();
			if (sizedim0 != 1 && sizedim1 != 1) throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			if (vect.NumDim != 2 || (vect.size0 != 1 && vect.size1 != 1)) throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
			if (Length != vect.Length) throw new ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
			#endregion

			// This array must be 1 x n or n x 1, and so must vect. Each branch below pairs one
			// orientation of this array with one orientation of vect.
			double r = 0;
			int numCells = CountCells;
			// For a row vector, colIndx is the element's position, so only stored cells
			// contribute. Unstored cells are zero and add nothing.
			if (sizedim0 == 1 && vect.size0 == 1) {
				for (int c = 0; c < numCells; c++) {
					int col = colIndx[c];
					r += val[c]*vect[0, col];
				}
			}
			else if (sizedim1 == 1 && vect.size1 == 1)
			{
				// For a column vector, each row holds at most one cell, at rowBegin[row]. A row
				// whose begin equals the next row's begin is empty and skipped.
				for (int row = 0; row < sizedim0; row++)
				{
					int[] rb = rowBegin;
					int c = rb[row];
					if (c < rb[row + 1])
						r += val[c] * vect[row, 0];
				}
			}
			else if (sizedim0 == 1 && vect.size1 == 1)
			{
				// Here this is a row and vect is a column, so the stored column index is used as
				// vect's row index.
				for (int c = 0; c < numCells; c++)
				{
					int row = colIndx[c];
					r += val[c] * vect[row, 0];
				}
			}
			else if (sizedim1 == 1 && vect.size0 == 1)
			{
				for (int row = 0; row < sizedim0; row++)
				{
					int[] rb = rowBegin;
					int c = rb[row];
					int cNext = rb[row + 1];
					if (c < cNext)
						r += val[c] * vect[0, row];
				}
			}
			return r;
		}

		/// <summary>
		/// Adds an element to every element of the array
		/// </summary>
		/// <param name="val">Element to be added</param>
		/// <returns></returns>
		public virtual INumArray<double> Add(double val) {
			if (val == 0) return this;
			return new DenseMatrix(this).op_Addition(val);
		}

		/// <summary>
		/// Subtracts the element from every element of the array
		/// </summary>
		/// <param name="val">Element to be subtracted</param>
		/// <returns></returns>
		public virtual INumArray<double> Subtract(double val) {
			if (val == 0) return this;
			return new DenseMatrix(this).op_Subtraction(val);
		}

		/// <summary>
		/// Computes transpose(this) * arr as a dense sizedim1 x arr.size1 matrix. arr is expected
		/// to have sizedim0 rows. Each stored cell (row, col, v) adds v * arr[row, i] into
		/// result[col, i], so no explicit transpose is built.
		/// </summary>
		internal INumArray<double> TransposedMultiplyDenseInterface(INumArray<double> arr) {
			DenseMatrix r = new DenseMatrix(sizedim1, arr.size1);
			// A single-column arr takes a shorter path that reads arr[row,0] once per row instead
			// of once per cell.
			if (arr.size1 == 1)
				for (int row = 0; row < sizedim0; row++) {
					double m2 = arr[row,0];
					for (int n1 = rowBegin[row]; n1 < rowBegin[row + 1]; n1++) {
						int col = colIndx[n1];
						double m1 = val[n1];
						r.SetPlus(col, 0, m1 * m2);
					}
				}
			else
				for (int row = 0; row < sizedim0; row++)
					for (int n1 = rowBegin[row]; n1 < rowBegin[row + 1]; n1++) {
						int col = colIndx[n1];
						double m1 = val[n1];
						for (int i = 0; i < arr.size1; i++)
							r.SetPlus(col, i, arr[row, i] * m1);
					}
			return r;
		}

		/// <summary>
		/// Multiplies every element of the array by the value provided
		/// </summary>
		/// <param name="v">>Value which will be multiplied</param>
		public virtual INumArray<double> Multiply(double val) {
			if (val == 0)
				return new CsrDoubleGaussElimination(size0, size1);

			CsrDoubleGaussElimination mA = new CsrDoubleGaussElimination(this);
			mA.MultVal(val);
			return mA;
		}

		/// <summary>
		/// Only sparse operands are accepted. A dense arr raises NotImplementedException.
		/// </summary>
		public virtual void MultiplyAccum(double alpha, INumArray<double> arr) {
			ISparseNumArray<double> s = arr as ISparseNumArray<double>;
			if (s == null)
				throw new NotImplementedException(ArrayExceptStrings.notImplForSparse);
			MultAccumSparse(alpha, s);
		}
		public virtual void MultiplyInto(double beta, INumArray<double> b, [MarshalAs(UnmanagedType.U1)] bool transb, INumArray<double> c, [MarshalAs(UnmanagedType.U1)] bool transc, double alpha)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}
		public virtual void MultiplyInto(INumArray<double> b, INumArray<double> c)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}

		public virtual INumArray<double> MultiplyTranspose([MarshalAs(UnmanagedType.U1)] bool transFirst) {
			return MultSparseTrans(this, transFirst);
		}

		/// <summary>
		/// Divides every element of the array by the value provided
		/// </summary>
		/// <param name="v">>Value by which elements will be divided</param>
		public virtual INumArray<double> Divide(double val) {
			CsrDoubleGaussElimination mA = new CsrDoubleGaussElimination(this);
			mA.DivVal(val);
			return mA;
		}

		/// <summary>
		/// Subtracts every element of the array from the value provided
		/// </summary>
		/// <param name="v">Value from which every array element will be subtracted</param>
		public virtual INumArray<double> RSubtract(double val) {
			return new DenseMatrix(this).RSubtract(val);
		}

		/// <summary>
		/// Divides the value provided by every element of the array
		/// </summary>
		/// <param name="v">Value which will be divided by array elements</param>
		public virtual INumArray<double> RDivide(double val) {
			CsrDoubleGaussElimination mA = new CsrDoubleGaussElimination(this);
			mA.RDivVal(val);
			return mA;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sums the main diagonal over min(rows, cols) cells. For example, a 2 x 3 array adds (0,0)
		/// and (1,1).
		/// </summary>
		public virtual double Trace()
		{
			CheckZeroSize();
			double r = 0;
			int n = Math.Min(sizedim0, sizedim1);

			for (int i = 0; i < n; i++)
				r += Get(i, i);
			return r;
		}

		/// <summary>
		/// Adds only stored values, because unstored cells add zero.
		/// </summary>
		public virtual double Sum()
		{
			CheckZeroSize();
			double r = 0;
			int nVals = CountCells;

			for (int i = 0; i < nVals; i++)
				r += (double)val[i];

			return r;
		}

		/// <summary>
		/// Implicit zeros count as elements. If any cell is unstored and every stored value is
		/// positive, the minimum is 0. For example, stored values {3, 5} in a 2 x 2 array give 0,
		/// not 3.
		/// </summary>
		public virtual double Min()
		{
			CheckZeroSize();
			CheckDim();
			double r = double.MaxValue;

			for (int i = 0; i < val.Count; i++)
			{
				double t = (double)val[i];
				if (t < r) r = t;
			}
			if (val.Count < NumElements && r > 0)
				r = 0;
			return r;
		}

		/// <summary>
		/// Same rule as Min. With any unstored cell, a result below zero is raised to 0.
		/// </summary>
		public virtual double Max()
		{
			CheckZeroSize();
			CheckDim();
			double r = double.MinValue;

			for (int i = 0; i < val.Count; i++)
			{
				double t = (double)val[i];
				if (t > r) r = t;
			}
			if (val.Count < NumElements && r < 0)
				r = 0;
			return r;
		}

		/// <summary>
		/// Returns the position and value of the largest element, counting implicit zeros. When
		/// every cell is stored, the search starts at double.MinValue. Otherwise it starts at 0,
		/// because an unstored zero is itself a candidate.
		/// </summary>
		public virtual ArrayEntry<double> MaxIndex() {
			int c = 0;
			int maxr = -1;
			int maxc = 0;
			double max = val.Count == NumElements? double.MinValue: 0;
			// Only a stored value strictly greater than the current best moves the result, so ties
			// keep the first one found in row-major order.
			for (int r = 0; r < sizedim0; r++) {
				for (int n = rowBegin[r]; n < rowBegin[r + 1]; n++) {
					double v = (double)val[n];
					if (v > max) {
						maxr = r;
						maxc = colIndx[n];
						max = v;
					}
				}
			}
			// This pass runs only when no stored value beat 0, so the maximum is an implicit zero.
			// It returns the first unstored cell in row-major order. Example: with 2 x 3 cells
			// (0,0)=-1 and (0,1)=-2, the answer is (0,2) with value 0.
			for (int r = 0; maxr < 0 && r < sizedim0; r++) {
				c = 0;
				int[] rb = rowBegin;
				int n = rb[r];
				int rn = rb[r + 1];
				// A row whose stored count is less than sizedim1 has at least one gap.
				if (rn - n < sizedim1) {
					for (; n < rn; n++) {
						// Stored columns are sorted, so the first index where colIndx jumps past
						// the counter c is the first missing column.
						if (c < colIndx[n]) {
							maxr = r;
							maxc = c;
							break;
						}
						c++;
					}
					// If no jump was found inside the row, the gap lies after its last stored
					// column, at column c.
					if (c < sizedim1) {
						maxr = r;
						maxc = c;
					}
				}
			}
			return new ArrayEntry<double>(maxr, maxc, max);
		}

		/// <summary>
		/// Mirrors MaxIndex with the comparison reversed. The names maxr, maxc and max hold the
		/// minimum here.
		/// </summary>
		public virtual ArrayEntry<double> MinIndex() {
			int c = 0;
			int maxr = -1;
			int maxc = 0;
			double max = val.Count == NumElements ? double.MaxValue : 0;
			for (int r = 0; r < sizedim0; r++) {
				for (int n = rowBegin[r]; n < rowBegin[r + 1]; n++) {
					double v = (double)val[n];
					if (v < max) {
						maxr = r;
						maxc = colIndx[n];
						max = v;
					}
				}
			}
			for (int r = 0; maxr < 0 && r < sizedim0; r++) {
				c = 0;
				int[] rb = rowBegin;
				int n = rb[r];
				int rn = rb[r + 1];
				if (rn - n < sizedim1) {
					for (; n < rn; n++) {
						if (c < colIndx[n]) {
							maxr = r;
							maxc = c;
							break;
						}
						c++;
					}
					if (c < sizedim1) {
						maxr = r;
						maxc = c;
					}
				}
			}
			return new ArrayEntry<double>(maxr, maxc, max);
		}


		/// <summary>
		/// Determines if a double is finite ie. is neither NaN, infinity or -infinity.
		/// Array is finite when all values are finite.
		/// </summary>
		/// <returns></returns>
		public virtual bool Finite {
			// Only stored values are checked. Unstored cells are zero and always finite.
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				CheckDim();

				int n = val.Count;
				for (int i = 0; i < n; i++) {
					if (!DoubleOps.IsValFinite(val[i]))
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Fills the array with random numbers.
		/// </summary>
		/// <param name="rn"></param>
		public virtual void FillRandom(Random rn) { FillRandom(rn, 1); }

		/// <summary>
		/// Fills the array with random numbers. Each element is set with probability equal to the density.
		/// </summary>
		/// <param name="rn"></param>
		public virtual void FillRandom(Random rn, float density) {
			// The existing storage is emptied before inserting. Cells are visited in row-major
			// order, so the sorted insertor receives entries already in order.
			val.Clear();
			colIndx.Clear();
			double d;
			using (SortedInsertor s = new SortedInsertor(this)) {
				CheckDim();
				for (int r = 0; r < sizedim0; r++) {
					for (int c = 0; c < sizedim1; c++) {
						// Each cell is kept with probability density. A density of 1 fills every
						// cell, and values lie in [0, 1).
						if (rn.NextDouble() < density) {
							d = rn.NextDouble();
							s.Insert(r, c, d);
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills the array with random integer values below a max.
		/// </summary>
		/// <param name="rn"></param>
		public virtual void FillRandomInt(Random rn, int maxint) { FillRandomInt(rn, maxint, 1f); }

		/// <summary>
		/// Fills the array with random integer values below a max. Each element is set with probability equal to the density.
		/// </summary>
		/// <param name="rn"></param>
		public virtual void FillRandomInt(Random rn, int maxint, float density) {
			val.Clear();
			colIndx.Clear();
			double d;
			using (SortedInsertor s = new SortedInsertor(this))
			{
				CheckDim();
				for (int r = 0; r < sizedim0; r++) {
					for (int c = 0; c < sizedim1; c++) {
						if (rn.NextDouble() < density) {
							// Values are integers from 0 to maxint - 1, stored as doubles. A drawn
							// 0 is still inserted as a stored cell.
							d = rn.Next(maxint);
							s.Insert(r, c, d);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the CSR arrays directly. rowBegin has sizedim0 + 1 entries. Row r &lt; n starts
		/// at r with one cell at column r, and every later boundary, including the final one, is n.
		/// Example: for 3 x 2, val={1,1}, colIndx={0,1} and rowBegin={0,1,2,2}.
		/// </summary>
		public virtual void FillIdentity() {
			CheckDim();
			val.Clear();
			colIndx.Clear();
			int n = Math.Min(sizedim0, sizedim1);
			for (int r = 0; r < n; r++)
			{
				val.Add(1);
				colIndx.Add(r);
				rowBegin[r] = r;
			}
			for (int r = n; r <= sizedim0; r++)
				rowBegin[r] = n;
		}

		/// <summary>
		/// Fills array with a supplied double value
		/// </summary>
		/// <param name="value">Value to be filled</param>
		public virtual void FillValue(double value) {
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}

		/// <summary>
		/// Adds row1 multiplied by factor f to row2, storing the result in row2.
		/// </summary>
		/// <param name="row1"></param>
		/// <param name="f"></param>
		/// <param name="row2"></param>
		internal void AddScaled(int row1, double f, int row2)
		{
			int[] rb = rowBegin;
			int xb = rb[row1];
			int cnt = rb[row1 + 1] - xb;
			// The row start is reread from rowBegin on each pass, because Set on row2 may insert
			// cells and shift the storage.
			for (int k = 0; k < cnt; k++)
			{
				int x = rowBegin[row1] + k;
				double tmp = Get(row2, colIndx[x]) + val[x] * f;
				Set(row2, colIndx[x], tmp);
			}
		}

		/// <summary>
		/// Returns array whose elements are negated of the original array.
		/// </summary>
		/// <returns></returns>
		public virtual INumArray<double> Negate() {
			CsrDoubleGaussElimination mA = new CsrDoubleGaussElimination(this);
			mA.NegateVals();
			return mA;
		}

		/// <summary>
		/// Dense by Sparse matrix multiplication
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		public virtual INumArray<double> RDenseMult(INumArray<double> d)
		{
			CheckDim();
			if (d.NumDim > 2)
				throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim);
			if (sizedim0 != d.size1)
				throw new ArgumentException(ArrayExceptStrings.arrMultMismatch);

			DenseMatrix ma;
			INumArray<double> mT = (INumArray<double>)d.Transpose();
			// A DenseMatrix transpose gets the specialised routine; any other INumArray uses the
			// generic indexer path.
			if ((ma = mT as DenseMatrix) != null)
				return (TransposedMultiplyDenseArr(ma).Transpose() as INumArray<double>);
			return (TransposedMultiplyDenseInterface(mT).Transpose() as INumArray<double>);
		}

		#endregion Methods

		#region Comparison

		/// <summary>
		/// Both arrays must have identical shapes. The operand is matched as double, then float,
		/// then int, and any other element type throws. The result is an IndicatorMatrix of the
		/// same shape.
		/// </summary>
		private IArray<int> CompareLT(IArrayBase arrb) {
			int s0 = sizedim0;
			int s1 = sizedim1;
			int ls0 = arrb.size0;
			int ls1 = arrb.size1;
			if (s0 != ls0 || s1 != ls1)
				throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
			IndicatorMatrix retArray = new IndicatorMatrix(s0, s1, true);
			INumArray<double> dd = arrb as INumArray<double>;
			if (dd != null) {
				CompareInto(dd, retArray, LT);
			}
			else {
				INumArray<float> fd = arrb as INumArray<float>;
				if (fd != null) {
					CompareInto(fd, retArray, LT);
				}
				else {
					INumArray<int> id = arrb as INumArray<int>;
					if (id != null) {
						CompareInto(id, retArray, LT);
					}
					else
						throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
				}
			}
			return retArray;
		}

		private IArray<int> CompareLE(IArrayBase arrb) {
			int s0 = sizedim0;
			int s1 = sizedim1;
			int ls0 = arrb.size0;
			int ls1 = arrb.size1;
			if (s0 != ls0 || s1 != ls1)
				throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
			IndicatorMatrix retArray = new IndicatorMatrix(s0, s1, true);
			INumArray<double> dd = arrb as INumArray<double>;
			if (dd != null) {
				CompareInto(dd, retArray, LE);
			}
			else {
				INumArray<float> fd = arrb as INumArray<float>;
				if (fd != null) {
					CompareInto(fd, retArray, LE);
				}
				else {
					INumArray<int> id = arrb as INumArray<int>;
					if (id != null) {
						CompareInto(id, retArray, LE);
					}
					else
						throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
				}
			}
			return retArray;
		}

		private IArray<int> CompareGT(IArrayBase arrb) {
			int s0 = sizedim0;
			int s1 = sizedim1;
			int ls0 = arrb.size0;
			int ls1 = arrb.size1;
			if (s0 != ls0 || s1 != ls1)
				throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
			IndicatorMatrix retArray = new IndicatorMatrix(s0, s1, true);
			INumArray<double> dd = arrb as INumArray<double>;
			if (dd != null) {
				CompareInto(dd, retArray, GT);
			}
			else {
				INumArray<float> fd = arrb as INumArray<float>;
				if (fd != null) {
					CompareInto(fd, retArray, GT);
				}
				else {
					INumArray<int> id = arrb as INumArray<int>;
					if (id != null) {
						CompareInto(id, retArray, GT);
					}
					else
						throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
				}
			}
			return retArray;
		}

		private IArray<int> CompareGE(IArrayBase arrb) {
			int s0 = sizedim0;
			int s1 = sizedim1;
			int ls0 = arrb.size0;
			int ls1 = arrb.size1;
			if (s0 != ls0 || s1 != ls1)
				throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
			IndicatorMatrix retArray = new IndicatorMatrix(s0, s1, true);
			INumArray<double> dd = arrb as INumArray<double>;
			if (dd != null) {
				CompareInto(dd, retArray, GE);
			}
			else {
				INumArray<float> fd = arrb as INumArray<float>;
				if (fd != null) {
					// The scalar overloads hand off to CompareXXValue helpers, while the array
					// overloads go through the private CompareXX methods above. Both kinds return
					// an IndicatorMatrix with the same shape as this array.
					CompareInto(fd, retArray, GE);
				}
				else {
					INumArray<int> id = arrb as INumArray<int>;
					if (id != null) {
						CompareInto(id, retArray, GE);
					}
					else
						throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
				}
			}
			return retArray;
		}

		private IArray<int> CompareEq(IArrayBase arrb) {
			int s0 = sizedim0;
			int s1 = sizedim1;
			int ls0 = arrb.size0;
			int ls1 = arrb.size1;
			if (s0 != ls0 || s1 != ls1)
				throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
			IndicatorMatrix retArray = new IndicatorMatrix(s0, s1, true);
			INumArray<double> dd = arrb as INumArray<double>;
			if (dd != null) {
				CompareInto(dd, retArray, EQ);
			}
			else {
				INumArray<float> fd = arrb as INumArray<float>;
				if (fd != null) {
					CompareInto(fd, retArray, EQ);
				}
				else {
					INumArray<int> id = arrb as INumArray<int>;
					if (id != null) {
						CompareInto(id, retArray, EQ);
					}
					else
						throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
				}
			}
			return retArray;
		}

		private IArray<int> CompareNe(IArrayBase arrb) {
			int s0 = sizedim0;
			int s1 = sizedim1;
			int ls0 = arrb.size0;
			int ls1 = arrb.size1;
			if (s0 != ls0 || s1 != ls1)
				throw new ArgumentException(ArrayExceptStrings.arrayMismatch);
			IndicatorMatrix retArray = new IndicatorMatrix(s0, s1, true);
			INumArray<double> dd = arrb as INumArray<double>;
			if (dd != null) {
				CompareInto(dd, retArray, NE);
			}
			else {
				INumArray<float> fd = arrb as INumArray<float>;
				if (fd != null) {
					CompareInto(fd, retArray, NE);
				}
				else {
					INumArray<int> id = arrb as INumArray<int>;
					if (id != null) {
						CompareInto(id, retArray, NE);
					}
					else
						throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
				}
			}
			return retArray;
		}

		public virtual IArray<int> ElementLT(IArrayBase inputArray) {
			return CompareLT(inputArray);
		}

		public virtual IArray<int> ElementLT(double value) {
			return CompareLTValue(value);
		}

		public virtual IArray<int> ElementLE(IArrayBase inputArray) {
			return CompareLE(inputArray);
		}

		public virtual IArray<int> ElementLE(double value) {
			return CompareLEValue(value);
		}

		public virtual IArray<int> ElementGT(IArrayBase inputArray) {
			return CompareGT(inputArray);
		}

		public virtual IArray<int> ElementGT(double value) {
			return CompareGTValue(value);
		}

		public virtual IArray<int> ElementGE(IArrayBase inputArray) {
			return CompareGE(inputArray);
		}

		public virtual IArray<int> ElementGE(double value) {
			return CompareGEValue(value);
		}

		public virtual IArray<int> ElementEQ(IArrayBase inputArray) {
			return CompareEq(inputArray);
		}

		public virtual IArray<int> ElementEQ(double value) {
			return CompareEqValue(value);
		}

		public virtual IArray<int> ElementNE(IArrayBase inputArray) {
			return CompareNe(inputArray);
		}

		public virtual IArray<int> ElementNE(double value) {
			return CompareNeValue(value);
		}
		#endregion
	}
}
