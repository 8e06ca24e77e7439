using System;
using System.Collections.Generic;

namespace Numerics.Array
{
	/// <summary>
	/// A reference-type implementation of a sparse array. Non-zero entries are 
	///	stored according to the compressed column storage scheme. Column indices
	///	are stored along with the nonzero entries of each column.
	/// </summary>
	public partial class CompressedSparseArray : SparseStorageInt, IArray<Int32>
	{

		#region Slice functions

		/// <summary>
		/// Get a slice parameterized by start, stop, and step.
		/// </summary>
		public virtual IArray<Int32> GetSliceDeep( IList<ISlice> slices )
		{
			ISlice s1, s2;

			// Vectors take a single slice, applied along whichever dimension is longer than 1.
			if ( ( sizedim0 == 1 ) || ( sizedim1 == 1 ) )
			{
				if ( slices.Count != 1 )
				{
					throw new ArgumentException( ArrayExceptStrings.indexCountMismatch );
				}

				s1 = slices[ 0 ];

				if ( sizedim0 == 1 )
				{
					return GetSliceDeep( 0, 0, 1, s1.Start( size1 ), s1.Stop( size1 ), s1.Step() );
				}
				else
				{
					return GetSliceDeep( s1.Start( size0 ), s1.Stop( size0 ), s1.Step(), 0, 0, 1 );
				}

			}

			if ( slices.Count == NumDim )
			{
				s2 = slices[ 1 ];
				s1 = slices[ 0 ];

				return GetSliceDeep( s1.Start( size0 ), s1.Stop( size0 ), s1.Step(), s2.Start( size1 ), s2.Stop( size1 ), s2.Step() );
			}
			else
			{
				throw new ArgumentException( ArrayExceptStrings.indexCountMismatch );
			}
		}



		/// <summary>
		/// Get a slice parameterized by start, stop, and step.
		/// </summary>
		public virtual IArray<Int32> GetSliceDeep( Int32 firstRow, Int32 lastRow, Int32 stepRow, Int32 firstCol, Int32 lastCol, Int32 stepCol )
		{
			ConcreteCompressedSparseArray retArr;
			SortedInsertor insertor = null;


			Int32 maxrows, start, rowNumber, colNumber;


			Int32 cell;
			Int32 nrow, ncol;
			Int32 cols;


			/* Get rid of negative indices */


			maxrows = sizedim0;
			// Negative indices count from the end, so -1 means the last row.
			start = ( firstRow < 0 ) ? ( maxrows + firstRow ) : firstRow;

			maxrows = sizedim0;
			lastRow = ( lastRow < 0 ) ? ( maxrows + lastRow ) : lastRow;

			cols = sizedim1;
			firstCol = ( firstCol < 0 ) ? ( cols + firstCol ) : firstCol;

			cols = sizedim1;
			lastCol = ( lastCol < 0 ) ? ( cols + lastCol ) : lastCol;


			Module1.CheckSliceParams( start, lastRow, stepRow, sizedim0, firstCol, lastCol, stepCol, sizedim1 );


			// Both end points are inclusive: rows 1 to 7 with step 3 give 1, 4 and 7, so nrow is
			// 3.
			nrow = ( ( ( lastRow - start ) / stepRow ) + 1 );
			ncol = ( ( ( lastCol - firstCol ) / stepCol ) + 1 );


			retArr = new ConcreteCompressedSparseArray( nrow, ncol );


			bool lok = false;

			try
			{

				insertor = new CompressedSparseArray.SortedInsertor( retArr );

				cell = firstCol;		// current col increases with step

				if ( stepRow > 0 )
				{
					for ( colNumber = 0 ; colNumber < ncol ; colNumber++ )
					{
						Int32[] col_begin;
						Int32 tex, last;

						col_begin = colBegin;
						tex = col_begin[ cell ];
						last = col_begin[ cell + 1 ];

						if ( tex < last )
						{
							Int32 row = start; 

							for ( rowNumber = 0 ; rowNumber < nrow ; rowNumber++ )
							{

								// Rows are sorted within each column, so this pointer only moves
								// forward as the requested row increases.
								while ( tex < last && rowIndx[ tex ] < row )
								{
									tex++;
								}

								/* termination situation */
								if ( tex >= last )
								{
									// Once the column's stored entries are used up, no later
									// requested row can match.
									break;
								}
								else if ( rowIndx[ tex ] == row && !IsNull( val[ tex ] ) )
								{
									insertor.Insert( rowNumber, colNumber, val[ tex ] );
								}

								row += stepRow;

							} /* end row step loop */
						}

						cell += stepCol;
					}
				}
					/*  NEED TO FLIP DIRECTION */
				else
				{
					// With a negative row step, the stored rows are scanned from the bottom of the
					// column upward.
					for ( colNumber = 0 ; colNumber < ncol ; colNumber++ )
					{
						Int32[] col_begin;
						Int32 tex;
						Int32 trailTex;
						Int32 last;

						col_begin = colBegin;
						trailTex = colBegin[ cell ];
						last = col_begin[ cell + 1 ];
						tex = last - 1;

						if ( trailTex < last )
						{
							Int32 row = start; 

							for ( rowNumber = 0 ; rowNumber < nrow ; rowNumber++ )
							{

								while ( tex >= trailTex && rowIndx[ tex ] > row )
								{
									tex--;
								}


								/* termination situation */
								if ( tex < trailTex )
								{
									break;
								}
								else if ( rowIndx[ tex ] == row && !IsNull( val[ tex ] ) )
								{
									insertor.Insert( rowNumber, colNumber, val[ tex ] );
								}

								row += stepRow;
							} /* end row step loop */
						}

						cell += stepCol;

					} /* end col loop */
				}


				lok = true;
			}
			finally
			{
				if ( !lok )
				{
					insertor.Dispose();
				}
			}

			insertor.Dispose();

			return retArr;
		}

		/// <summary>
		/// Generate sparse submatrix using start and end (zero based indices) for the major dimension only.
		/// </summary>
		public virtual IArray<Int32> GetSliceDeep( Int32 firstRow, Int32 maxRow, Int32 firstCol, Int32 maxCol )
		{
			return GetSliceDeep( firstRow, maxRow, 1, firstCol, maxCol, 1 );
		}

		/// <summary>
		/// Generate sparse submatrix using start and end (zero based indices) for the major dimension only.
		/// </summary>
		public virtual IArray<Int32> GetSliceDeep( Int32 firstIndex, Int32 lastIndex )
		{
			return GetSliceDeep( firstIndex, lastIndex, 1 );
		}

		/// <summary>
		/// Generate sparse submatrix using start and end (zero based indices) for the major dimension only.
		/// </summary>
		public virtual IArray<Int32> GetSliceDeep( Int32 firstIndex, Int32 lastIndex, Int32 step )
		{
			Int32 sd0 = sizedim0;

			if ( sizedim1 != 1 && sd0 != 1 )
			{
				throw new NotImplementedException( ArrayExceptStrings.supportedOnly1D );
			}

			bool isOne = ( sizedim1 == 1 );
			Int64 maxcols = isOne ? sd0 : sizedim1;				// row or col count depending on orientation


			// Negative indices wrap around from the end, as in the two-dimensional form.
			Int32 start = ( firstIndex < 0 ) ? ( (Int32)maxcols + firstIndex ) : firstIndex;
			Int32 stop = ( lastIndex < 0 ) ? ( (Int32)maxcols + lastIndex ) : lastIndex;

			Module1.CheckSliceParams( start, stop, step, maxcols );


			Int32 sliceLength = ( ( stop - start ) / step ) + 1;

			var indArr = new List<Int32>( sliceLength );



			for ( Int32 i = start, cntr = 0, cntrbound = sliceLength ; cntr < cntrbound ; i += step, cntr++ )
			{
				// fill array
				indArr.Add( i );
			}

			// A column vector takes the row path and a row vector takes the column path.
			return isOne ? GetRowsSparse( indArr ) : GetColsSparse( indArr );
		}

		/// <summary>
		/// Set a slice to a value parameterized by start, stop, and step.
		/// </summary>
		public virtual IArray<Int32> GetSlice( IList<ISlice> slices )
		{
			throw new NotImplementedException( ArrayExceptStrings.supportedOnlyDense );
		}

		/// <summary>
		/// Get a slice parameterized by start, stop, and step (dense argument version).
		/// </summary>
		public virtual IArray<Int32> GetSlice( Int32 firstRow, Int32 lastRow, Int32 stepRow, Int32 firstCol, Int32 lastCol, Int32 stepCol )
		{
			throw new NotImplementedException( ArrayExceptStrings.supportedOnlyDense );
		}

		/// <summary>
		/// Generate submatrix using start and end (zero based indices) for the major dimension only.
		/// </summary>
		public virtual IArray<Int32> GetSlice( Int32 firstRow, Int32 lastRow, Int32 firstCol, Int32 lastCol )
		{
			throw new NotImplementedException( ArrayExceptStrings.supportedOnlyDense );
		}

		/// <summary>
		/// Generate submatrix using start and end (zero based indices) for the major dimension only.
		/// </summary>
		public virtual IArray<Int32> GetSlice( Int32 firstIndex, Int32 lastIndex, Int32 step )
		{
			throw new NotImplementedException( ArrayExceptStrings.supportedOnlyDense );
		}

		/// <summary>
		/// Generate submatrix using start and end (zero based indices) for the major dimension only.
		/// </summary>
		public virtual IArray<Int32> GetSlice( Int32 firstIndex, Int32 lastIndex )
		{
			throw new NotImplementedException( ArrayExceptStrings.supportedOnlyDense );
		}

		/// <summary>
		/// Set a slice to a value parameterized by start, stop, and step.
		/// </summary>
		/// <remarks>This method accumulates values until a commit function is called</remarks>
		public virtual void SetSlice( Int32 value, Int32 firstRow, Int32 lastRow, Int32 stepRow, Int32 firstCol, Int32 lastCol, Int32 stepCol )
		{
			Int32 start2;

			Int32 maxcols, start, rowNumber, colNumber;

			Int32 cell;
			Int32 nrow, ncol;


			/* Get rid of negative indices */

			start = firstRow;
			if ( firstRow < 0 )
			{
				start = sizedim0 + firstRow;
			}

			lastRow = ( lastRow < 0 ) ? ( sizedim0 + lastRow ) : lastRow;

			start2 = firstCol;
			if ( firstCol < 0 )
			{
				start2 = sizedim1 + firstCol;
			}

			lastCol = ( lastCol < 0 ) ? ( sizedim1 + lastCol ) : lastCol;


			Module1.CheckSliceParams( start, lastRow, stepRow, sizedim0, start2, lastCol, stepCol, sizedim1 );


			nrow = ( ( ( lastRow - start ) / stepRow ) + 1 );
			ncol = ( ( ( lastCol - start2 ) / stepCol ) + 1 );

			cell = start;
			for ( rowNumber = 0 ; rowNumber < nrow ; rowNumber++ )
			{
				maxcols = start2;
				for ( colNumber = 0 ; colNumber < ncol ; colNumber++ )
				{
					// Values are only staged here; the array itself changes when CommitValues
					// runs.
					AccumulateValue( cell, maxcols, value );

					/* in column direction */
					maxcols += stepCol;
				}

				cell += stepRow;
			}

			CommitValues();
		}


		/// <summary>
		/// Set a slice to a matrix parameterized by start, stop, and step.
		/// </summary>
		/// <remarks>This method accumulates values until a commit function is called</remarks>
		public virtual void SetSlice( IArray<Int32> arr, Int32 firstRow, Int32 lastRow, Int32 stepRow, Int32 firstCol, Int32 lastCol, Int32 stepCol )
		{
			Int32 start2;
			Int32 tval;
			Int32 maxcols, start, rowNumber, colNumber;

			Int32 cell;
			Int32 nrow, ncol;

			/* Get rid of negative indices */

			start = firstRow;
			if ( firstRow < 0 )
			{
				start = sizedim0 + firstRow;
			}

			lastRow = ( lastRow < 0 ) ? ( sizedim0 + lastRow ) : lastRow;

			start2 = firstCol;
			if ( firstCol < 0 )
			{
				start2 = sizedim1 + firstCol;
			}

			lastCol = ( lastCol < 0 ) ? ( sizedim1 + lastCol ) : lastCol;


			Module1.CheckSliceParams( start, lastRow, stepRow, sizedim0, start2, lastCol, stepCol, sizedim1 );


			nrow = ( ( ( lastRow - start ) / stepRow ) + 1 );
			ncol = ( ( ( lastCol - start2 ) / stepCol ) + 1 );


			cell = start;
			for ( rowNumber = 0 ; rowNumber < nrow ; rowNumber++ )
			{
				maxcols = start2;
				for ( colNumber = 0 ; colNumber < ncol ; colNumber++ )
				{
					// The source arr is indexed by position inside the slice, not by target
					// position.
					tval = arr[ rowNumber, colNumber ];

					AccumulateValue( cell, maxcols, tval );

					/* in column direction */
					maxcols += stepCol;
				}

				cell += stepRow;
			}

			CommitValues();
		}

		/// <summary>
		/// Set a slice to a value parameterized by start, stop, and step.
		/// </summary>
		public virtual void SetSlice( Int32 value, IList<ISlice> slices )
		{
			ISlice s1, s2;

			if ( ( sizedim0 == 1 ) || ( sizedim1 == 1 ) )
			{
				if ( slices.Count != 1 )
				{
					throw new ArgumentException( ArrayExceptStrings.indexCountMismatch );
				}

				s1 = slices[ 0 ];

				if ( sizedim0 == 1 )
				{
					SetSlice( value, 0, 0, 1, s1.Start( size1 ), s1.Stop( size1 ), s1.Step() );
				}
				else
				{
					SetSlice( value, s1.Start( size0 ), s1.Stop( size0 ), s1.Step(), 0, 0, 1 );
				}
			}
			else if ( slices.Count == NumDim )
			{
				s2 = slices[ 1 ];
				s1 = slices[ 0 ];
				SetSlice( value, s1.Start( size0 ), s1.Stop( size0 ), s1.Step(), s2.Start( size1 ), s2.Stop( size1 ), s2.Step() );
			}
			else
			{
				throw new ArgumentException( ArrayExceptStrings.indexCountMismatch );
			}
		}

		/// <summary>
		/// Set a slice to a matrix parameterized by start, stop, and step.
		/// </summary>
		/// <remarks>This method accumulates values until a commit function is called</remarks>
		public virtual void SetSlice( IArray<Int32> arr, IList<ISlice> slices )
		{
			ISlice s1, s2;

			if ( ( sizedim0 == 1 ) || ( sizedim1 == 1 ) )
			{
				if ( slices.Count != 1 )
				{
					throw new ArgumentException( ArrayExceptStrings.indexCountMismatch );
				}

				s1 = slices[ 0 ];

				if ( sizedim0 == 1 )
				{
					SetSlice( arr, 0, 0, 1, s1.Start( size1 ), s1.Stop( size1 ), s1.Step() );
				}
				else
				{
					SetSlice( arr, s1.Start( size0 ), s1.Stop( size0 ), s1.Step(), 0, 0, 1 );
				}
			}
			else if ( slices.Count == NumDim )
			{
				s2 = slices[ 1 ];
				s1 = slices[ 0 ];
				SetSlice( arr, s1.Start( size0 ), s1.Stop( size0 ), s1.Step(), s2.Start( size1 ), s2.Stop( size1 ), s2.Step() );
			}
			else
			{
				throw new ArgumentException( ArrayExceptStrings.indexCountMismatch );
			}
		}


		/// <summary>
		/// Set a slice to a value parameterized by start, stop, and step.
		/// </summary>
		/// <remarks>This method accumulates values until a commit function is called</remarks>
		public virtual void SetSlice( Int32 value, Int32 firstRow, Int32 lastRow, Int32 firstCol, Int32 lastCol )
		{
			SetSlice( value, firstRow, lastRow, 1, firstCol, lastCol, 1 );
		}


		/// <summary>
		/// Set a slice to a matrix parameterized by start, stop, and step.
		/// </summary>
		/// <remarks>This method accumulates values until a commit function is called</remarks>
		public virtual void SetSlice( IArray<Int32> arr, Int32 firstRow, Int32 lastRow, Int32 firstCol, Int32 lastCol )
		{
			SetSlice( arr, firstRow, lastRow, 1, firstCol, lastCol, 1 );
		}


		/// <summary>
		/// Set a slice to a value parameterized by start and end.
		/// </summary>
		/// <remarks>This method accumulates values until a commit function is called</remarks>
		public virtual void SetSlice( Int32 value, Int32 firstIndex, Int32 lastIndex, Int32 step )
		{
			// These one-dimensional overloads accept vectors only.
			if ( sizedim0 != 1 && sizedim1 != 1 )
			{ 
				throw new NotImplementedException( ArrayExceptStrings.supportedOnly1D );
			}

			if ( sizedim1 == 1 )
			{ 
				SetSlice( value, firstIndex, lastIndex, step, 0, 0, 1 );
			}
			else
			{
				SetSlice( value, 0, 0, 1, firstIndex, lastIndex, step );
			}
		}


		/// <summary>
		/// Set a slice to a matrix parameterized by start, stop, and step.
		/// </summary>
		/// <remarks>This method accumulates values until a commit function is called</remarks>
		public virtual void SetSlice( IArray<Int32> arr, Int32 firstIndex, Int32 lastIndex, Int32 step )
		{
			if ( sizedim0 != 1 && sizedim1 != 1 )
			{ 
				throw new NotImplementedException( ArrayExceptStrings.supportedOnly1D );
			}

			if ( sizedim1 == 1 )
			{ 
				SetSlice( arr, firstIndex, lastIndex, step, 0, 0, 1 );
			}
			else
			{
				SetSlice( arr, 0, 0, 1, firstIndex, lastIndex, step );
			}
		}


		/// <summary>
		/// Set a slice to a value parameterized by start and end.
		/// </summary>
		/// <remarks>This method accumulates values until a commit function is called</remarks>
		public virtual void SetSlice( Int32 value, Int32 firstIndex, Int32 lastIndex )
		{
			SetSlice( value, firstIndex, lastIndex, 1 );
		}

		/// <summary>
		/// Set a slice to a matrix parameterized by start, stop, and step.
		/// </summary>
		/// <remarks>This method accumulates values until a commit function is called</remarks>
		public virtual void SetSlice( IArray<Int32> arr, Int32 firstIndex, Int32 lastIndex )
		{
			SetSlice( arr, firstIndex, lastIndex, 1 );
		}

		#endregion		/*				End of "Slice functions" #Region						*/
	}



}
