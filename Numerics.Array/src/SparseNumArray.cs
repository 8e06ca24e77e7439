/*
 * Provides single-precision arithmetic, reductions, fills and element-wise comparisons over
 * compressed-row storage inherited from SparseArrayBase. Stored values sit in val, their columns
 * in colIndx, and row r occupies positions rowBegin[r] up to rowBegin[r+1]. Any cell that is not
 * stored reads as zero. Reductions therefore fold in that implicit zero whenever fewer cells are
 * stored than NumElements. Operations that change every cell, such as adding a scalar, return a
 * DenseSingleArray. Scaling and negation build a CsrSingleGaussElimination from this and rewrite
 * only its stored values through private helpers.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
  #region SparseNumArray

  /// <summary>
  /// The sparse single-precision numeric array class.
  /// </summary>
  /// 
  [Serializable]
  [DefaultMemberAttribute("Item")]
  public abstract partial class SparseNumArray : SparseArrayBase, INumArray<float>, ISparseNumArray<float>, IMelvaraInternals<float>, IMelvaraInternalsSparse<float>, IElementCompare<float>
  {
    #region Constructors

    /// <summary>
    /// Each constructor only forwards to the matching SparseArrayBase constructor. The
    /// MarshalAs(U1) attribute makes listIsSorted marshal as a one-byte value when the constructor
    /// is reached through interop.
    /// </summary>
    public SparseNumArray(IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(index0List, index1List, valList, listIsSorted) {;}

    public SparseNumArray(int nRows, int nCols, IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(nRows, nCols, index0List, index1List, valList, listIsSorted) {;}

    public SparseNumArray(IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(index0List, valList, listIsSorted) {;}

    public SparseNumArray(int size, IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)] bool listIsSorted) : base(size, index0List, valList, listIsSorted) {;}

    public SparseNumArray(IArray<float> da) : base(da) { }

    public SparseNumArray(ISparseArray<float> sa) : base(sa) { }

    public SparseNumArray(int nRows, int nCols, int capacity) : base(nRows, nCols, capacity) {;}

    public SparseNumArray(int size, int capacity) : base(size, capacity) {;}

    #endregion Constructors

    /// <summary>
    /// Factory override that makes the dense float array matching this sparse type, with size0 rows
    /// and size1 columns.
    /// </summary>
    protected override IArray<float> NewDenseArray(int size0, int size1)
    {
      return new DenseSingleArray(size0, size1);
    }

    /// <summary>
    /// Adding zero returns this same instance, not a new array, so the result is not independent of
    /// this. Any other value turns every implicit zero into val, so the work is done on a
    /// DenseSingleArray built from this.
    /// </summary>
    internal INumArray<float> AddScalar(float val)
    {
      if (val == 0)
        return this;
      return new DenseSingleArray(this).Add(val);
    }

    /// <summary>
    /// Mirrors AddScalar: zero returns this itself, and any other value gives a dense result.
    /// </summary>
    internal INumArray<float> SubtractScalar(float val)
    {
      if (val == 0)
        return this;
      return new DenseSingleArray(this).Subtract(val);
    }

    /// <summary>
    /// Scaling by zero returns an array of the same shape with no stored cells. Otherwise a
    /// CsrSingleGaussElimination is built from this and MultVal rescales only its stored values,
    /// because implicit zeros stay zero.
    /// </summary>
    internal SparseNumArray MultiplyScalar(float val)
    {
			if (val == 0) { return new CsrSingleGaussElimination(this.size0, this.size1); }
			CsrSingleGaussElimination retval = new CsrSingleGaussElimination(this);
      retval.MultVal(val);
      return retval;
    }
    
    /// <summary>
    /// There is no zero check. With val 0, stored values become ±Infinity, or NaN for 0/0, under
    /// IEEE float division, while cells that are not stored remain implicit zeros.
    /// </summary>
    internal SparseNumArray DivideScalar(float val)
    {
      CsrSingleGaussElimination retval = new CsrSingleGaussElimination(this);
      retval.DivVal(val);
      return retval;
    }

    /// <summary>
    /// Scales the first CountCells entries of val in place. colIndx and rowBegin are untouched, so
    /// the sparsity pattern is kept.
    /// </summary>
    private void MultVal(float v)
    {
      int i, m;
      m = CountCells;
      for (i = 0; i < m; i++)
      {
        val[i] = (float)(val[i] * v);
      }
    }

    /// <summary>
    /// Divides stored values in place, leaving the sparsity pattern unchanged.
    /// </summary>
    private void DivVal(float v)
    {
      int i, m;
      m = CountCells;
      for (i = 0; i < m; i++)
      {
        val[i] = (float)(val[i] / v);
      }
    }

    /// <summary>
    /// Unlike the other helpers, this walks every cell through Get and Set, including cells that
    /// are not stored. Each of those becomes v / 0, which is ±Infinity (or NaN when v is 0), so the
    /// array fills up. Example: a 2x2 storing only (0,0)=4 with v=8 gives 2 at (0,0) and +Infinity
    /// in the other three cells.
    /// </summary>
    private void RDivVal(float v)
    {
      int r, c;

      for (r = 0; r < this.sizedim0; r++)
      {
        for (c = 0; c < this.sizedim1; c++)
        {
          // Inside this loop the local named val hides the field val.
          float val = Get(r, c);
          this.Set(r, c, (float)(v / val));
        }
      }
    }

    /// <summary>
    /// Only stored values change sign; cells that are not stored stay implicit zeros.
    /// </summary>
    private void NegateVals()
    {
      int i, m;
      m = CountCells;
      for (i = 0; i < m; i++)
      {
        val[i] = -val[i];
      }
    }

    /// <summary>
    /// Defined only for two vectors. This must have one row or one column, and vect must be
    /// two-dimensional with one row or one column; otherwise NotImplementedException is thrown.
    /// Equal Length is checked next. The four branches cover row·row, column·column, row·column and
    /// column·row, so a row vector can be dotted with a column vector without transposing either
    /// one.
    /// </summary>
    public virtual float Dot(INumArray<float> vect)
    {
      CheckZeroSize();
      if (sizedim0 == 1 || sizedim1 == 1)
      {
        if (vect.NumDim == 2 && (vect.size0 == 1 || vect.size1 == 1))
        {
          float retval;
          int j, k, l, vectsize;

					if (Length != vect.Length) throw new ArgumentException(ArrayExceptStrings.vectorLengthMismatch);
	
          // In a one-row array the stored cells are exactly that row's entries, so the row
          // branches loop over stored cells and take each column from colIndx.
          vectsize = this.CountCells;

          retval = 0;
          if (this.sizedim0 == 1 && vect.size0 == 1)
          {
            for (k = 0; k < vectsize; k++)
            {
              int colloc;
              double thisval;
              colloc = this.colIndx[k];
              thisval = this.val[k];
              // thisval is double, so each product is formed in double and then rounded to float
              // on every accumulation.
              retval = (float)(vect[0, colloc] * thisval + retval);
            }
          }
          else if (this.sizedim1 == 1 && vect.size1 == 1)
          {
            // Reads the first stored entry of row k, which in a one-column array is its only cell.
            // Rows where rowBegin[k] equals rowBegin[k+1] are empty and add nothing. Example: a
            // 3x1 array storing rows 0 and 2 has rowBegin {0,1,1,2}, so row 1 is skipped.
            for (k = 0; k < this.sizedim0; k++)
            {
              double thisval;
              l = this.rowBegin[k];
              if (l < this.rowBegin[k + 1])
              {
                thisval = this.val[l];
                retval = (float)(vect[k, 0] * thisval + retval);
              }
            }
          }
          else if (this.sizedim0 == 1 && vect.size1 == 1)
          {
            // A row this against a column vect, so the stored column colloc indexes vect's rows.
            for (k = 0; k < vectsize; k++)
            {
              int colloc;
              double thisval;
              colloc = this.colIndx[k];
              thisval = this.val[k];
              retval = (float)(vect[colloc, 0] * thisval + retval);
            }
          }
          else if (this.sizedim1 == 1 && vect.size0 == 1)
          {
            // A column this against a row vect, so row k of this pairs with column k of vect.
            for (k = 0; k < this.sizedim0; k++)
            {
              double thisval;
              l = this.rowBegin[k];
              j = k + 1;
              if (l < this.rowBegin[j])
              {
                thisval = this.val[l];
                retval = (float)(vect[0, k] * thisval + retval);
              }

            }
          }

          return retval;
        }
      }
      throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
    }

    #region IArray<float> Members

		public virtual INumArray<float> Add(float val) 
		{
			if (val == 0) 
			{ return this; }
			return new DenseSingleArray(this).Add(val);
		}

		public virtual INumArray<float> Subtract(float val) 
		{
			if (val == 0) 
			{ return this; }
			return new DenseSingleArray(this).Subtract(val);
		}

		/// <summary>
		/// Computes this transposed times arr without forming the transpose. Each stored cell (i,
		/// c, v) adds v*arr[i,j] into result[c,j]. The result has sizedim1 rows and arr.size1
		/// columns, and arr must have sizedim0 rows. Example: this is 2x3 with (0,2)=5, and arr is
		/// 2x1 with arr[0,0]=3; the result is 3x1 with result[2,0]=15.
		/// </summary>
		internal INumArray<float> TransposedMultiplyDenseInterface(INumArray<float> arr)
		{
			int i, j, k, l;
			double val;
			DenseSingleArray retval = new DenseSingleArray(this.sizedim1, arr.size1);
			// In the single-column case, arr[i,0] is read once per row instead of once per stored
			// cell.
			if (arr.size1 == 1)
			{
				for (i = 0; i < this.sizedim0; i++)
				{
					int colloc;
					double tempval = arr[i, 0];
					l = this.rowBegin[i];
					// Empty rows are skipped before the do-while, because its body would otherwise
					// run once with an index that belongs to the next row.
					if (l < this.rowBegin[i + 1])
					{
						do
						{
							colloc = this.colIndx[l];
							val = this.val[l];
							// SetPlus accumulates, because stored cells in different rows can
							// share the column colloc and must sum into the same result cell.
							retval.SetPlus(colloc, 0, (float)(val * tempval));
							l++;
						}
						while (l < this.rowBegin[i + 1]);
					}
				}
			}
			else
			{
				// In the general case, each stored cell contributes to every column of the result
				// row colloc.
				for (i = 0; i < this.sizedim0; i++)
				{
					int colloc;
					k = this.rowBegin[i];
					if (k < this.rowBegin[i + 1])
					{
						do
						{
							colloc = this.colIndx[k];
							val = this.val[k];
							for (j = 0; j < arr.size1; j++)
							{
								retval.SetPlus(colloc, j, (float)(arr[i, j] * val));
							}
							k++;
						}
						while (k < this.rowBegin[i + 1]);
					}
				}
			}
			return retval;
		}

			/// <summary>
			/// multiply with a value
			/// </summary>
			/// <param name="val"></param>
			/// <returns></returns>
		public virtual INumArray<float> Multiply(float val) 
		{ 
			// Same behaviour as MultiplyScalar: zero gives an empty array of the same shape, and
			// any other value rescales a new array's stored cells.
			if (val == 0) { return new CsrSingleGaussElimination(this.size0, this.size1); }
			CsrSingleGaussElimination retval = new CsrSingleGaussElimination(this);
			retval.MultVal(val);
			return retval;
		}

		/// <summary>
		/// Only sparse operands are accepted; a dense arr throws NotImplementedException. The
		/// accumulation itself happens in MultAccumSparse.
		/// </summary>
		public virtual void MultiplyAccum(float alpha, INumArray<float> arr)
		{
			ISparseNumArray<float> arrsp = arr as ISparseNumArray<float>;
			if (null == arrsp) { throw new NotImplementedException(ArrayExceptStrings.notImplForSparse); }
			MultAccumSparse(alpha, arrsp);
		}

		//Default implementation. override in subclasses if desired
		public virtual void MultiplyInto(float beta, INumArray<float> b, bool transb, INumArray<float> c, bool transc, float alpha)
		{ throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense); }

		public virtual void MultiplyInto(INumArray<float> b, INumArray<float> c)
		{ throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense); }


		public virtual INumArray<float> MultiplyTranspose(bool transFirst) 
		{
			ISparseNumArray<float> retSp;
			retSp = MultSparseTrans(this, transFirst);
			return retSp;
		}

		/// <summary>
		/// Same as DivideScalar, including the absence of a zero check.
		/// </summary>
		public virtual INumArray<float> Divide(float val) 
		{
			CsrSingleGaussElimination retval = new CsrSingleGaussElimination(this);
			retval.DivVal(val);
			return retval;
		}

		/// <summary>
		/// val minus an implicit zero is val, so the result is dense even when val is 0, and no
		/// shortcut is taken.
		/// </summary>
		public virtual INumArray<float> RSubtract(float val) 
		{ 
			return new DenseSingleArray(this).RSubtract(val);
		}

		/// <summary>
		/// Goes through RDivVal, so every cell that is not stored becomes val / 0 in the result.
		/// </summary>
		public virtual INumArray<float> RDivide(float val) 
		{
			CsrSingleGaussElimination retval = new CsrSingleGaussElimination(this);
			retval.RDivVal(val);
			return retval;
		}

		/// <summary>
		/// Sums Get(j,j) over the shorter dimension. For example, a 3x5 array adds (0,0), (1,1) and
		/// (2,2). Diagonal cells that are not stored add zero, and accumulation is in float.
		/// </summary>
		public virtual float Trace() 
		{
			CheckZeroSize();
			int j;
			float retval;
			int n;
			int k = this.sizedim0;
			n = this.sizedim1;
			if (k < n) { n = k; }
			k = n;
			retval = 0;
			for (j = 0; j < k; j++)
			{ retval += this.Get(j, j); }
			return retval;
		}

		/// <summary>
		/// Adds stored values only, since cells that are not stored contribute zero.
		/// </summary>
		public virtual float Sum() 
		{
			CheckZeroSize();
			float retval = 0.0f;
			int cells;
			int i;

			cells = this.CountCells;
			for (i = 0; i < cells; i++)
			{ retval += val[i]; }
			return retval;
		}

		/// <summary>
		/// Scans stored values, then folds in the implicit zero. If fewer cells are stored than
		/// NumElements, at least one cell is zero, so a positive minimum is lowered to 0. Example:
		/// a 2x2 storing only 3 and 5 returns 0, while storing -2 and 5 returns -2. With nothing
		/// stored and NumElements positive, min starts at float.MaxValue and ends as 0.
		/// </summary>
		public virtual float Min() 
		{
			CheckZeroSize();
			CheckDim();
			float min = float.MaxValue;
			int i, iLim = this.val.Count;
			float temp;

			for (i = 0; i < iLim; i++)
			{
				temp = this.val[i];
				if (temp < min)
				{ min = temp; }
			}

			if (this.val.Count < NumElements && min > 0) { min = 0.0f; }
			return min;
		}

		/// <summary>
		/// Mirror of Min: a negative maximum is raised to 0 when some cell is not stored.
		/// </summary>
		public virtual float Max() 
		{
			CheckZeroSize();
			CheckDim();
			float max = Single.MinValue;
			int i, iLim = this.val.Count;
			float temp;

			for (i = 0; i < iLim; i++)
			{
				temp = this.val[i];
				if (temp > max)
				{ max = temp; }
			}

			if (this.val.Count < NumElements && max < 0) { max = 0.0f; }
			return max;
		}

		/// <summary>
		/// Returns the row, column and value of the largest cell. When some cells are not stored,
		/// the search threshold starts at 0, so only a strictly positive stored value can win. Ties
		/// never replace the current winner, so the first maximum in row-major order is kept. If no
		/// stored value wins, the maximum is an implicit zero, and the second loop reports the
		/// first cell that is not stored.
		/// </summary>
		public virtual ArrayEntry<float> MaxIndex() 
		{ 
			float valMin;
			valMin = (this.val.Count == NumElements) ?  Single.MinValue : 0.0f;
			int max0loc = -1, max1loc = 0;
			int i, j;
			int colloc, limCol;
			float temp;

			for (i = 0; i < this.sizedim0; i++)
			{
				int rowLim = this.rowBegin[i + 1];
				for (j = this.rowBegin[i]; j < rowLim; j++)
				{
					temp = this.val[j];
					if (temp > valMin)
					{
						max0loc = i;
						max1loc = this.colIndx[j];
						valMin = temp;
					}
				}
			}
			// Counts each row's columns up from 0 while they match colIndx in order; the first
			// column where limCol falls behind colIndx is the first gap. Example: a width-4 row
			// storing columns {0,1,3} stops with limCol 2. The search relies on colIndx ascending
			// within a row.
			if (max0loc < 0)
			{ // loop to find first unfilled entry
				for (i = 0; i < this.sizedim0; i++)
				{
					limCol = 0;
					int rowLim = this.rowBegin[i + 1];
					for (j = this.rowBegin[i]; j < rowLim; j++)
					{
						colloc = this.colIndx[j];
						if (limCol < colloc) { break; /* found it */}
						++limCol; 
					}
					// The stored-count test keeps a full row from being chosen. The break below
					// stops at the first row that has a gap.
					if (((this.rowBegin[i + 1] - this.rowBegin[i]) < this.sizedim1) 
						&& (max0loc < 0) && limCol < this.sizedim1)
					{
						max0loc = i; max1loc = limCol;
					}
					if (max0loc >= 0) {break; }
				}
			}
			ArrayEntry<float> retval = new ArrayEntry<float>(max0loc, max1loc, valMin);
			return retval;
		}

		/// <summary>
		/// Mirror of MaxIndex. With cells missing, only a strictly negative stored value beats the
		/// implicit zero; otherwise the first cell that is not stored is reported with value 0.
		/// </summary>
		public virtual ArrayEntry<float> MinIndex()
		{
			float valMin;
			valMin = (this.val.Count == NumElements) ?  Single.MaxValue : 0.0f;
			int max0loc = -1, max1loc = 0;
			int i, j;
			int colloc, limCol;
			float temp;

			for (i = 0; i < this.sizedim0; i++)
			{
				int rowLim = this.rowBegin[i + 1];
				for (j = this.rowBegin[i]; j < rowLim; j++)
				{
					temp = this.val[j];
					if (temp < valMin)
					{
						max0loc = i;
						max1loc = this.colIndx[j];
						valMin = temp;
					}
				}
			}
			if (max0loc < 0)
			{ // loop to find first unfilled entry
				for (i = 0; i < this.sizedim0; i++)
				{
					limCol = 0;
					int rowLim = this.rowBegin[i + 1];
					for (j = this.rowBegin[i]; j < rowLim; j++)
					{
						colloc = this.colIndx[j];
						if (limCol < colloc) { break; /* found it */}
						++limCol; 
					}
					if (((this.rowBegin[i + 1] - this.rowBegin[i]) < this.sizedim1) 
						&& (max0loc < 0) && limCol < this.sizedim1)
					{
						max0loc = i; max1loc = limCol;
					}
					if (max0loc >= 0) {break; }
				}
			}
			ArrayEntry<float> retval = new ArrayEntry<float>(max0loc, max1loc, valMin);
			return retval;
		}

		/// <summary>
		/// Is every value not NaN nor positive or negative infinity.
		/// </summary>
		/// <returns>True if every stored value is finite.</returns>
		public virtual bool Finite
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Only stored values are tested, because cells that are not stored are zero and
				// therefore finite.
				CheckDim();
				int i;
				int lim = this.val.Count;
				for (i = 0; i < lim; i++)
				{ if (!SingleOps.IsValFinite(this.val[i])) { return false; } }
				return true;
			}
		}

		public virtual void FillRandom(Random rn)
		{
			FillRandom(rn, 1.0f);
		}

		/// <summary>
		/// Clears stored values and columns, then refills row by row. A cell is filled when
		/// NextDouble() &lt; density, so density 0 leaves nothing stored and density 1.0 fills
		/// every cell. Cells reach the SortedInsertor in row-major order, which matches the storage
		/// order.
		/// </summary>
		public virtual void FillRandom(Random rn, float density)
		{
			val.Clear();
			colIndx.Clear();
			using (SortedInsertor t = new SortedInsertor(this))
			{
				int loc0, loc1;
				float valLoc;
				this.CheckDim();

				for (loc0 = 0; loc0 < this.sizedim0; loc0++)
				{
					for (loc1 = 0; loc1 < this.sizedim1; loc1++)
					{
						if (rn.NextDouble() < density)
						{
							// A second NextDouble draw is used, so the stored value, in [0,1), is
							// independent of the density test.
							valLoc = (float)rn.NextDouble();
							t.Insert(loc0, loc1, valLoc);
						}
					}
				}
			}
		}

		public virtual void FillRandomInt(Random rn, int maxint)
		{
			FillRandomInt(rn, maxint, 1.0f);
		}

		/// <summary>
		/// Same fill pattern as FillRandom, but each value comes from Next(maxint), in [0, maxint).
		/// A negative maxint makes Next throw ArgumentOutOfRangeException, and maxint 0 passes
		/// zeros to Insert.
		/// </summary>
		public virtual void FillRandomInt(Random rn, int maxint, float density)
		{
			val.Clear();
			colIndx.Clear();
			using (SortedInsertor t = new SortedInsertor(this))
			{
				int loc0, loc1;
				float valLoc;
				this.CheckDim();

				for (loc0 = 0; loc0 < this.sizedim0; loc0++)
				{
					for (loc1 = 0; loc1 < this.sizedim1; loc1++)
					{
						if (rn.NextDouble() < density)
						{
							// The int converts to float exactly as long as it is at most 2^24.
							valLoc = rn.Next(maxint);
							t.Insert(loc0, loc1, valLoc);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the compressed rows directly, with one stored 1 per diagonal cell. Example: for
		/// a 3x2 array, lim is 2, val is {1,1}, colIndx is {0,1} and rowBegin is {0,1,2,2}, so row
		/// 2 is empty.
		/// </summary>
		public virtual void FillIdentity()
		{
			int i, lim;
			this.CheckDim();
			val.Clear();
			colIndx.Clear();
			lim = Math.Min(this.sizedim0, this.sizedim1);
			for (i = 0; i < lim; i++)
			{
				val.Add(1.0f);
				colIndx.Add(i);
				// Each earlier row holds exactly one cell, so row i starts at position i.
				rowBegin[i] = i;
			}
			// The loop runs up to and including sizedim0, so the closing entry rowBegin[sizedim0]
			// is set. Rows past lim are therefore empty.
			for (i = lim; i <= this.sizedim0; i++)
			{ rowBegin[i] = lim; }
		}

		public virtual void FillValue(float value)
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);
		}

		/// <summary>
		/// Adds f times row1 into row2, using only the stored cells of row1, because cells that are
		/// not stored would add zero. The row length is recomputed on each pass. Example: row1
		/// stores (c0)=2 and (c3)=1, f is -0.5, and row2 stores (c0)=1; afterwards row2 has 0 at c0
		/// and -0.5 at c3. Each product is formed in double and then rounded.
		/// </summary>
		internal void AddScaled(int row1, float f, int row2)
		{
			int i;
			for (i = 0; i < this.rowBegin[row1 + 1] - this.rowBegin[row1]; i++)
			{
				// Offset is taken from the current row start, since a Set into an earlier row shifts storage.
				int k = this.rowBegin[row1] + i;
				this.Set(row2, this.colIndx[k], (float)((double)this.val[k] * f + this.Get(row2, this.colIndx[k])));
			}
		}

		/// <summary>
		/// Works on a new array built from this, so this keeps its signs.
		/// </summary>
		public virtual INumArray<float> Negate() 
		{
			CsrSingleGaussElimination retval = new CsrSingleGaussElimination(this);
			retval.NegateVals();
			return retval;
		}
		
		/// <summary>
		/// Computes d times this, where d must have as many columns as this has rows. Because
		/// d·this equals (thisᵀ·dᵀ)ᵀ, it transposes d, multiplies by this transposed without
		/// forming that transpose, and transposes back. Example: d is 4x3 and this is 3x5; dᵀ is
		/// 3x4, the product is 5x4, and the returned array is 4x5.
		/// </summary>
		public virtual INumArray<float> RDenseMult(
			INumArray<float> d)
		{
			CheckDim();
			if (d.NumDim > 2) { throw new NotImplementedException(ArrayExceptStrings.notSupportedMultiDim); }
			if (this.sizedim0 != d.size1) { throw new ArgumentException(ArrayExceptStrings.arrMultMismatch); }


			INumArray<float> retarr = (INumArray<float>)d.Transpose();

			// det if denseinterface can be done more efficiently
			// in this case we do a sparse x dense multiplication and transpose the result
			DenseSingleArray theDense = retarr as DenseSingleArray;
			// A DenseSingleArray operand goes through TransposedMultiplyDenseArr. Any other
			// implementation uses the interface-based loop.
			if (null != theDense)
			{
				return (INumArray<float>)TransposedMultiplyDenseArr(theDense).Transpose();
			}
			else
			{
				return (INumArray<float>)TransposedMultiplyDenseInterface(retarr).Transpose();
			}
		}

    #endregion

    #region IElementCompare<float> Members

    /// <summary>
    /// The shapes must match exactly, otherwise ArgumentException is thrown. The IndicatorMatrix
    /// result is allocated before dispatch and filled by the typed overload. arrb is tested as a
    /// double array, then float, then int, and the first match wins, so an operand implementing
    /// several of these interfaces takes the double path. Any other element type throws
    /// NotImplementedException.
    /// </summary>
    private IArray<int> ElementLTCore(IArrayBase arrb)
    {
      IndicatorMatrix retval;
      INumArray<int> nai;
      INumArray<float> naf;
      INumArray<double> nad;
      Type argType;

      {
        int size0 = this.sizedim0;
        int size1 = this.sizedim1;
        bool forceIntPath, forceFloatPath, forceDoublePath;
        int size0b = arrb.size0, size1b = arrb.size1;

        float dummy = 0.0f;
        argType = dummy.GetType();

        if (size0 != size0b || size1 != size1b) { throw new ArgumentException(ArrayExceptStrings.arrayMismatch); }

        retval = new IndicatorMatrix(size0, size1, true);

        if ((nad = arrb as INumArray<double>) != null)
        {
          forceDoublePath = argType.Equals(0.0);
          if (forceDoublePath)
          {
            ElementLT(nad, retval);
          }
          else
          {
            ElementLTD(nad, retval);
          }
        }
        else
          if ((naf = arrb as INumArray<float>) != null)
          {
            forceFloatPath = argType.Equals(0.0f);
            if (forceFloatPath)
            {
              ElementLT(naf, retval);
            }
            else
            {
              ElementLTD(naf, retval);
            }
          }
          else
            if ((nai = arrb as INumArray<int>) != null)
            {
              forceIntPath = argType.Equals(0);
              if (forceIntPath)
              {
                ElementLT(nai, retval);
              }
              else
              {
                ElementLTD(nai, retval);
              }
            }
            else
            {
              throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }

        return retval;
      }
    }

    /// <summary>
    /// Same shape check and type dispatch as ElementLTCore, filling the indicator through the LE
    /// overloads.
    /// </summary>
    private IArray<int> ElementLECore(IArrayBase arrb)
    {
      IndicatorMatrix retval;
      INumArray<int> nai;
      INumArray<float> naf;
      INumArray<double> nad;
      Type argType;

      {
        int size0 = this.sizedim0;
        int size1 = this.sizedim1;
        bool forceIntPath, forceFloatPath, forceDoublePath;
        int size0b = arrb.size0, size1b = arrb.size1;

        float dummy = 0.0f;
        argType = dummy.GetType();

        if (size0 != size0b || size1 != size1b) { throw new ArgumentException(ArrayExceptStrings.arrayMismatch); }

        retval = new IndicatorMatrix(size0, size1, true);

        if ((nad = arrb as INumArray<double>) != null)
        {
          forceDoublePath = argType.Equals(0.0);
          if (forceDoublePath)
          {
            ElementLE(nad, retval);
          }
          else
          {
            ElementLED(nad, retval);
          }
        }
        else
          if ((naf = arrb as INumArray<float>) != null)
          {
            forceFloatPath = argType.Equals(0.0f);
            if (forceFloatPath)
            {
              ElementLE(naf, retval);
            }
            else
            {
              ElementLED(naf, retval);
            }
          }
          else
            if ((nai = arrb as INumArray<int>) != null)
            {
              forceIntPath = argType.Equals(0);
              if (forceIntPath)
              {
                ElementLE(nai, retval);
              }
              else
              {
                ElementLED(nai, retval);
              }
            }
            else
            {
              throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }

        return retval;
      }
    }

    /// <summary>
    /// Same shape check and type dispatch as ElementLTCore, for the GT overloads.
    /// </summary>
    private IArray<int> ElementGTCore(IArrayBase arrb)
    {
      IndicatorMatrix retval;
      INumArray<int> nai;
      INumArray<float> naf;
      INumArray<double> nad;
      Type argType;

      {
        int size0 = this.sizedim0;
        int size1 = this.sizedim1;
        bool forceIntPath, forceFloatPath, forceDoublePath;
        int size0b = arrb.size0, size1b = arrb.size1;

        float dummy = 0.0f;
        argType = dummy.GetType();

        if (size0 != size0b || size1 != size1b) { throw new ArgumentException(ArrayExceptStrings.arrayMismatch); }

        retval = new IndicatorMatrix(size0, size1, true);

        if ((nad = arrb as INumArray<double>) != null)
        {
          forceDoublePath = argType.Equals(0.0);
          if (forceDoublePath)
          {
            ElementGT(nad, retval);
          }
          else
          {
            ElementGTD(nad, retval);
          }
        }
        else
          if ((naf = arrb as INumArray<float>) != null)
          {
            forceFloatPath = argType.Equals(0.0f);
            if (forceFloatPath)
            {
              ElementGT(naf, retval);
            }
            else
            {
              ElementGTD(naf, retval);
            }
          }
          else
            if ((nai = arrb as INumArray<int>) != null)
            {
              forceIntPath = argType.Equals(0);
              if (forceIntPath)
              {
                ElementGT(nai, retval);
              }
              else
              {
                ElementGTD(nai, retval);
              }
            }
            else
            {
              throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }

        return retval;
      }
    }

    /// <summary>
    /// Same shape check and type dispatch as ElementLTCore, for the GE overloads.
    /// </summary>
    private IArray<int> ElementGECore(IArrayBase arrb)
    {
      IndicatorMatrix retval;
      INumArray<int> nai;
      INumArray<float> naf;
      INumArray<double> nad;
      Type argType;

      {
        int size0 = this.sizedim0;
        int size1 = this.sizedim1;
        bool forceIntPath, forceFloatPath, forceDoublePath;
        int size0b = arrb.size0, size1b = arrb.size1;

        float dummy = 0.0f;
        argType = dummy.GetType();

        if (size0 != size0b || size1 != size1b) { throw new ArgumentException(ArrayExceptStrings.arrayMismatch); }

        retval = new IndicatorMatrix(size0, size1, true);

        if ((nad = arrb as INumArray<double>) != null)
        {
          forceDoublePath = argType.Equals(0.0);
          if (forceDoublePath)
          {
            ElementGE(nad, retval);
          }
          else
          {
            ElementGED(nad, retval);
          }
        }
        else
          if ((naf = arrb as INumArray<float>) != null)
          {
            forceFloatPath = argType.Equals(0.0f);
            if (forceFloatPath)
            {
              ElementGE(naf, retval);
            }
            else
            {
              ElementGED(naf, retval);
            }
          }
          else
            if ((nai = arrb as INumArray<int>) != null)
            {
              forceIntPath = argType.Equals(0);
              if (forceIntPath)
              {
                ElementGE(nai, retval);
              }
              else
              {
                ElementGED(nai, retval);
              }
            }
            else
            {
              throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }

        return retval;
      }
    }

    /// <summary>
    /// Same shape check and type dispatch as ElementLTCore, for the EQ overloads.
    /// </summary>
    private IArray<int> ElementEQCore(IArrayBase arrb)
    {
      IndicatorMatrix retval;
      INumArray<int> nai;
      INumArray<float> naf;
      INumArray<double> nad;
      Type argType;

      {
        int size0 = this.sizedim0;
        int size1 = this.sizedim1;
        bool forceIntPath, forceFloatPath, forceDoublePath;
        int size0b = arrb.size0, size1b = arrb.size1;

        float dummy = 0.0f;
        argType = dummy.GetType();

        if (size0 != size0b || size1 != size1b) { throw new ArgumentException(ArrayExceptStrings.arrayMismatch); }

        retval = new IndicatorMatrix(size0, size1, true);

        if ((nad = arrb as INumArray<double>) != null)
        {
          forceDoublePath = argType.Equals(0.0);
          if (forceDoublePath)
          {
            ElementEQ(nad, retval);
          }
          else
          {
            ElementEQD(nad, retval);
          }
        }
        else
          if ((naf = arrb as INumArray<float>) != null)
          {
            forceFloatPath = argType.Equals(0.0f);
            if (forceFloatPath)
            {
              ElementEQ(naf, retval);
            }
            else
            {
              ElementEQD(naf, retval);
            }
          }
          else
            if ((nai = arrb as INumArray<int>) != null)
            {
              forceIntPath = argType.Equals(0);
              if (forceIntPath)
              {
                ElementEQ(nai, retval);
              }
              else
              {
                ElementEQD(nai, retval);
              }
            }
            else
            {
              throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }

        return retval;
      }
    }

    /// <summary>
    /// Same shape check and type dispatch as ElementLTCore, for the NE overloads.
    /// </summary>
    private IArray<int> ElementNECore(IArrayBase arrb)
    {
      IndicatorMatrix retval;
      INumArray<int> nai;
      INumArray<float> naf;
      INumArray<double> nad;
      Type argType;

      {
        int size0 = this.sizedim0;
        int size1 = this.sizedim1;
        bool forceIntPath, forceFloatPath, forceDoublePath;
        int size0b = arrb.size0, size1b = arrb.size1;

        float dummy = 0.0f;
        argType = dummy.GetType();

        if (size0 != size0b || size1 != size1b) { throw new ArgumentException(ArrayExceptStrings.arrayMismatch); }

        retval = new IndicatorMatrix(size0, size1, true);

        if ((nad = arrb as INumArray<double>) != null)
        {
          forceDoublePath = argType.Equals(0.0);
          if (forceDoublePath)
          {
            ElementNE(nad, retval);
          }
          else
          {
            ElementNED(nad, retval);
          }
        }
        else
          if ((naf = arrb as INumArray<float>) != null)
          {
            forceFloatPath = argType.Equals(0.0f);
            if (forceFloatPath)
            {
              ElementNE(naf, retval);
            }
            else
            {
              ElementNED(naf, retval);
            }
          }
          else
            if ((nai = arrb as INumArray<int>) != null)
            {
              forceIntPath = argType.Equals(0);
              if (forceIntPath)
              {
                ElementNE(nai, retval);
              }
              else
              {
                ElementNED(nai, retval);
              }
            }
            else
            {
              throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }

        return retval;
      }
    }

    /// <summary>
    /// Each array overload goes through its Core method for the shape check and type dispatch. Each
    /// scalar overload below passes the value straight to the matching D-suffixed method.
    /// </summary>
    public virtual IArray<int> ElementLT(IArrayBase inputArray)
    {
      return ElementLTCore(inputArray);
    }

    public virtual IArray<int> ElementLT(float value)
    {
      return ElementLTD(value);
    }

    public virtual IArray<int> ElementLE(IArrayBase inputArray)
    {
      return ElementLECore(inputArray);
    }

    public virtual IArray<int> ElementLE(float value)
    {
      return ElementLED(value);
    }

    public virtual IArray<int> ElementGT(IArrayBase inputArray)
    {
      return ElementGTCore(inputArray);
    }

    public virtual IArray<int> ElementGT(float value)
    {
      return ElementGTD(value);
    }

    public virtual IArray<int> ElementGE(IArrayBase inputArray)
    {
      return ElementGECore(inputArray);
    }

    public virtual IArray<int> ElementGE(float value)
    {
      return ElementGED(value);
    }

    public virtual IArray<int> ElementEQ(IArrayBase inputArray)
    {
      return ElementEQCore(inputArray);
    }

    public virtual IArray<int> ElementEQ(float value)
    {
      return ElementEQD(value);
    }

    public virtual IArray<int> ElementNE(IArrayBase inputArray)
    {
      return ElementNECore(inputArray);
    }

    public virtual IArray<int> ElementNE(float value)
    {
      return ElementNED(value);
    }

    #endregion
  }
  #endregion SparseNumArray

}
