using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace Numerics.Array
{
	#region Classes

	/*-						    START OF GLOBAL CLASS DEFINITIONS							 */

	/// <summary>
	/// A reference-type implementation of a sparse array. Non-zero entries are 
	///	stored according to the compressed column storage scheme. Column indices
	///	are stored along with the nonzero entries of each column.
	/// </summary>
	[Serializable]
	public abstract partial class CompressedSparseArray : SparseStorageInt, IArray<Int32>, ISparseArray<Int32>, IArrayEnumerable<Int32>, IArrayAccessor<Int32>, IMelvaraInternalsComparer<Int32>
	{

		#region Constructor and Destructor

		/// <summary>
		/// Copy-initialize from prepopulated lists with two indices.
		/// </summary>
		public CompressedSparseArray( IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)]bool listIsSorted ) : base( index0List, index1List, valList, SparseStorageFormat.ColumnCompressed )
		{
			bool lok = false;



			try
			{
				// The capacity is rounded up to a multiple of 131072, so a list of 5 entries
				// reserves 131072 slots and one of 131073 entries reserves 262144.
				rowIndx = new IndexBuffer( (UInt64)( index0List.Count + 131071 ) & ~131071UL );
				// colBegin holds one more slot than there are columns so that column c always
				// spans colBegin[c] up to colBegin[c + 1].
				colBegin = new Int32[ sizedim1 + 1 ];

				if ( listIsSorted )
				{
					// The flag is always true for Int32, so repeated coordinates in the input are
					// summed rather than overwritten.
					InitFromSortedList( index0List, index1List, valList, typeof(Int32) != typeof(Object) );
				}
				else
				{
					InitFromUnsortedList( index0List, index1List, valList, typeof(Int32) != typeof(Object) );
				}

				lok = true;
			}
			finally
			{
				// If any step above throws, the base buffers are released here so that no
				// half-built array is left holding them.
				if ( !lok )
				{
					base.Dispose( true );
				}
			}
			
		}


		/// <summary>
		/// Copy-initialize with known dimensions from prepopulated lists with two indices.
		/// </summary>
		public CompressedSparseArray( Int32 nRows, Int32 nCols, IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)]bool listIsSorted ) : base( nRows, nCols, ( index0List.Count + 131071 ) & ~131071, SparseStorageFormat.ColumnCompressed )
		{
			bool lok = false;



			try
			{
				rowIndx = new IndexBuffer( (UInt64)( index0List.Count + 131071 ) & ~131071UL );
				colBegin = new Int32[ sizedim1 + 1 ];

				if ( listIsSorted )
				{
					InitFromSortedList( index0List, index1List, valList, typeof(Int32) != typeof(Object) );
				}
				else
				{
					InitFromUnsortedList( index0List, index1List, valList, typeof(Int32) != typeof(Object) );
				}

				lok = true;
			}
			finally
			{
				if ( !lok )
				{
					base.Dispose( true );
				}
			}
			
		}


		/// <summary>
		/// Copy-initialize from prepopulated lists with single index.
		/// </summary>
		public CompressedSparseArray( IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)]bool listIsSorted ) : base( index0List, valList, SparseStorageFormat.ColumnCompressed )
		{
			bool lok = false;



			try
			{
				rowIndx = new IndexBuffer( (UInt64)( index0List.Count + 131071 ) & ~131071UL );
				colBegin = new Int32[ sizedim1 + 1 ];

				if ( listIsSorted )
				{
					InitFromSortedList( index0List, valList, typeof(Int32) != typeof(Object) );
				}
				else
				{
					InitFromUnsortedList( index0List, valList, typeof(Int32) != typeof(Object) );
				}

				lok = true;
			}
			finally
			{
				if ( !lok )
				{
					base.Dispose( true );
				}
			}
			
			
		}


		/// <summary>
		/// Column vector of the given length, so sizedim1 is 1 and colBegin has two slots.
		/// </summary>
		public CompressedSparseArray( Int32 size, IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)]bool listIsSorted ) : base( size, 1, ( index0List.Count + 131071 ) & ~131071, SparseStorageFormat.ColumnCompressed )
		{
			bool lok = false;

			try
			{
				rowIndx = new IndexBuffer( (UInt64)( index0List.Count + 131071 ) & ~131071UL );
				colBegin = new Int32[ sizedim1 + 1 ];

				if ( listIsSorted )
				{
					InitFromSortedList( index0List, valList, typeof(Int32) != typeof(Object) );
				}
				else
				{
					InitFromUnsortedList( index0List, valList, typeof(Int32) != typeof(Object) );
				}

				lok = true;
			}
			finally
			{
				if ( !lok )
				{
					base.Dispose( true );
				}
			}
		}


		public CompressedSparseArray( Int32 size, Int32 capacity ) : this( size, 1, capacity )
		{
		}


		/// <summary>
		/// Convert from a dense array.
		/// </summary>
		public CompressedSparseArray( IArray<Int32> da ) : base( da, SparseStorageFormat.ColumnCompressed )
		{
			bool lok = false;



			try
			{
				// Every cell of the dense array is reserved up front, because at most that many
				// nonzeros can be inserted.
				Int32 len = ( da.size0 * da.size1 );

				rowIndx = new IndexBuffer( (UInt64)( len + 131071 ) & ~131071UL );
				colBegin = new Int32[ sizedim1 + 1 ];

				InitFromDenseMatrix( da );

				lok = true;
			}
			finally
			{
				if ( !lok )
				{
					base.Dispose( true );
				}
			}


		}


		/// <summary>
		/// Default empty matrix.
		/// </summary>
		public CompressedSparseArray( Int32 nRows, Int32 nCols, Int32 capacity ) : base( nRows, nCols, capacity, SparseStorageFormat.ColumnCompressed )
		{
			bool lok = false;



			try
			{
				// Unlike the other constructors, the capacity given here is used as it is, with no
				// rounding.
				rowIndx = new IndexBuffer( (UInt64)capacity );
				colBegin = new Int32[ sizedim1 + 1 ];

				lok = true;
			}
			finally
			{
				if ( !lok )
				{
					base.Dispose( true );
				}
			}


		}

		#endregion		/*				End of "Constructor and Destructor" #Region							*/



		#region Public Methods

		

		/// <summary>
		/// Releases the index buffers of this array.
		/// </summary>
		private void DisposeType()
		{
			if ( rowIndx != null )
			{
				rowIndx.Dispose();
			}

			colBegin = null;
		}


		#endregion		/*				End of "Public Methods" #Region						*/

		

		#region Private and protected methods


		/// <summary>
		/// Generate a dense array. Typically overridden in descendant classes
		///		to produce arrays of specialized element-type.
		/// </summary>
		protected virtual IArray<Int32> NewDenseArray( Int32 size0, Int32 size1 )
		{
			return new IndicatorMatrix( size0, size1 );
		}


		/// <summary>
		/// Copies the nonzeros of a dense array column by column, which is the order SortedInsertor
		/// requires.
		/// </summary>
		private void InitFromDenseMatrix( IArray<Int32> da )
		{
			Int32 rowidx, colidx;
			SortedInsertor insertor = null;

			Int32 x;

			if ( !SameSize( da ) )
			{
				// The dense source must have exactly the same dimensions as this array.
				throw new ArgumentException( ArrayExceptStrings.invalidSize );
			}


			bool lok = false;

			try
			{
				insertor = new CompressedSparseArray.SortedInsertor( this );

				for (  colidx = 0; colidx < da.size1 ; colidx++ )
				{
					for (  rowidx = 0; rowidx < da.size0 ; rowidx++ )
					{
						x = da[ rowidx, colidx ];

						// Zero entries are skipped, so only nonzeros are stored.
						if ( x != 0 )
						{
							insertor.Insert( rowidx, colidx, x );
						}
					}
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

			// Disposing the insertor fills the column starts of the trailing empty columns, so
			// this must run even when nothing was inserted.
			insertor.Dispose();
		}


		/// <summary>
		/// Expects the entries sorted by column and then by row; TestAndInsert throws on the first
		/// entry that goes backwards.
		/// </summary>
		private void InitFromSortedList( IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)]bool sumDuplicates )
		{
			
			Int32 c1_prev, c0_prev;
			Int32 len;


			Int32 val;
			Int32	j;

			SortedInsertor insertor = null;



			len = index0List.Count;

			if ( len != index1List.Count || len != valList.Count )
			{
				throw new ArgumentException( ArrayExceptStrings.inputObjMismatch );
			}


			bool lok = false;

			try
			{

				insertor = new CompressedSparseArray.SortedInsertor( this );

				// The -1 start values cannot equal any valid index, so the first entry is always
				// inserted.
				c1_prev = -1;
				c0_prev = -1;

				if ( sumDuplicates )
				{
					for ( j = 0 ; j < len ; j++ )
					{
						val = (Int32)valList[ j ];

						// A repeat of the previous coordinate is summed into the last stored value
						// rather than stored a second time.
						if ( ( c1_prev == (Int32)index0List[ j ] ) && ( c0_prev == (Int32)index1List[ j ] ) )
						{
							Int32 lastVal = Int32Ops.ConvertVal( (Object)this.val[ this.val.Count - 1 ] );
							this.val[ this.val.Count - 1 ] = lastVal + val;
						}
						else
						{
							c1_prev = (Int32)index0List[ j ];
							c0_prev = (Int32)index1List[ j ];
							insertor.TestAndInsert( c1_prev, c0_prev, val );
						}
					}
				}
				else
				{
					for ( j = 0 ; j < len ; j++ )
					{
						val = (Int32)valList[ j ];

						if ( ( c1_prev == (Int32)index0List[ j ] ) && ( c0_prev == (Int32)index1List[ j ] ) )
						{
							// Without summing, the later of two duplicate entries replaces the
							// earlier one.
							this.val[ this.val.Count - 1 ] = val;
						}
						else
						{
							c1_prev = (Int32)index0List[ j ];
							c0_prev = (Int32)index1List[ j ];
							insertor.TestAndInsert( c1_prev, c0_prev, val );
						}
					}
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
		}


		/// <summary>
		/// Single-index form: every entry is placed in column 0 and must be given in ascending
		/// index order.
		/// </summary>
		private void InitFromSortedList( IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)]bool sumDuplicates )
		{
			
			Int32 c0_prev, len;



			Int32 val, lastVal;
			Int32	j;

			SortedInsertor insertor = null;



			len = index0List.Count;

			if ( len != valList.Count )
			{
				throw new ArgumentException( ArrayExceptStrings.inputObjMismatch );
			}


			bool lok = false;


			try
			{
				insertor = new CompressedSparseArray.SortedInsertor( this );

				c0_prev = -1;

				if ( sumDuplicates )
				{
					for ( j = 0 ; j < len ; j++ )
					{
						val = (Int32)valList[ j ];

						if ( c0_prev == (Int32)index0List[ j ] )
						{
							lastVal = Int32Ops.ConvertVal( (Object)this.val[ this.val.Count - 1 ] );
							this.val[ this.val.Count - 1 ] = lastVal + val;
						}
						else
						{
							c0_prev = (Int32)index0List[ j ];
							insertor.TestAndInsert( c0_prev, val );
						}
					}
				}
				else
				{ 
					for ( j = 0 ; j < len ; j++ )
					{
						val = (Int32)valList[ j ];

						if ( c0_prev == (Int32)index0List[ j ] )
						{
							this.val[ this.val.Count - 1 ] = val;
						}
						else
						{
							c0_prev = (Int32)index0List[ j ];
							insertor.TestAndInsert( c0_prev, val );
						}
					}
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
		}






		/// <summary>
		/// Sorts unordered coordinate lists into compressed column form, using one of two
		/// strategies depending on how large the matrix is.
		/// </summary>
		private void InitFromUnsortedList( IList index0List, IList index1List, IList valList, [MarshalAs(UnmanagedType.U1)]bool sumDuplicates )
		{
			
			Int32 len, i, c, j, k, row, col;
			Int32 cdIndex, startIdx, endIdx;
			Int32 thresh, prevCol;

			Int64 val64, cellSpace;

			IndexBuffer valCopy;
			IndexBuffer colIndexCopy;


			len = index0List.Count;

			if ( len != index1List.Count || len != valList.Count )
			{
				throw new ArgumentException( ArrayExceptStrings.inputObjMismatch );
			}


			// The cell count is computed in 64 bits so that the range test below sees the true
			// product.
			cellSpace = (Int64)sizedim1 * sizedim0;

			// check for overflow in multiplication condition, i.e. not long enough for ordering algorithm
			if ( ( cellSpace <= Int32.MaxValue ) && cellSpace >= 0 )
			{

				if ( sumDuplicates )
				{
					for ( j = 0 ; j < len ; j++ )
					{
						row = (Int32)index0List[ j ];
						col = (Int32)index1List[ j ];
						// Example: with 4 rows, the entry at row 2, column 3 gets key 4 * 3 + 2 =
						// 14.
						rowIndx.Add( (Int32)( (Int64)sizedim0 * col + row ) );
						val.Add( (Int32)valList[ j ] ); 
					}

					Module1.Internals_creorder( rowIndx, val, 0, CountCells - 1 );				/* See Module1.cs for method*/
					SparseStorageInt.SortColumnFunc( rowIndx, val );
				}
				else
				{
					valCopy = new IndexBuffer( (UInt64)len );

					for ( j = 0 ; j < len ; j++ )
					{
						row = (Int32)index0List[ j ];
						col = (Int32)index1List[ j ];

						// valCopy records each entry's input position, so that duplicates can be
						// resolved by their input order.
						valCopy.Add( j );
						rowIndx.Add( (Int32)( (Int64)sizedim0 * col + row ) );
						val.Add( (Int32)valList[ j ] ); 
					}


					Module1.Internals_creorder( rowIndx, valCopy, val, 0, CountCells - 1 );				/* See Module1.cs for method*/
					SparseStorageInt.SortColumnFuncByOrder( rowIndx, val, valCopy );
				}


				/* REMAINING CODE IN THIS BRANCH SPLITS THE SORT KEYS ( sizedim0 * j + i ) HELD IN rowIndx
				 * INTO COLUMN AND ROW. THE COLUMNS BUILD colBegin, AND rowIndx IS LEFT HOLDING THE TRUE
				 * ROW INDICES. */


				len = CountCells;
				// thresh is the last column whose start has been written; columns before the first
				// entry's column keep the start 0.
				thresh = 0;


				// which column do we start in?
				for ( k = 0 ; k < len ; k++ )
				{
					val64 = rowIndx[ k ];
					// Splits the key back apart: key 14 with 4 rows gives column 3 and row 2.
					col = (Int32)( val64 / this.sizedim0 );
					row = (Int32)( val64 % this.sizedim0 );

					/* THE KEYS ARE SORTED IN COLUMN MAJOR ORDER, THEREFORE IT SUFFICES TO INITIALIZE
					 * rowIndx AND colBegin BY A MERE FORWARD PASS, AS WE ARE DOING IN THIS LOOP. */


					if ( col > thresh )
					{
						// Empty columns skipped over by the keys all receive the same start k.
						for ( i = thresh + 1 ; i <= col ; i++ )
						{
							colBegin[ i ] = k;
						}

						thresh = col;
					}

					rowIndx[ k ] = row;	/* actual row number */
				}

				// The remaining columns, including the end slot, all start at len, the number of
				// stored cells.
				for ( i = thresh + 1 ; i <= sizedim1 ; i++ )
				{
					colBegin[ i ] = len;
				}
			}
			else
			{ 
				/* THERE COULD BE OVERFLOW TROUBLE IN A PREDICTED ORDER SORT SO SORT
				 * BY COLUMN FIRST AND THEN BY ROW WITHIN EACH COLUMN. */

				colIndexCopy = new IndexBuffer( (UInt64)( len + 131071 ) & ~131071UL );

				if ( sumDuplicates )
				{
					for ( i = 0 ; i < len ; i++ )
					{
						colIndexCopy.Add( (Int32)index1List[ i ] );
						rowIndx.Add( (Int32)index0List[ i ] );
						val.Add( (Int32)valList[ i ] );
					}

					// order by column
					Module1.Internals_creorder( colIndexCopy, rowIndx, val, 0, CountCells - 1 );

					// order rows within each column
					prevCol = 0;
					startIdx = 0;
					for ( k = 0 ; k < len ; k++ )
					{
						if ( colIndexCopy[ k ] > prevCol )
						{
							// Only runs of two or more entries within a column need sorting.
							if ( k > startIdx + 1 )
							{
								Module1.Internals_creorder( rowIndx, val, startIdx, k - 1 );
							}

							startIdx = k;
							prevCol = colIndexCopy[ k ];
						}
					}

					if ( len > startIdx + 1 )
					{
						Module1.Internals_creorder( rowIndx, val, startIdx, len - 1 );
					}

					// This is run after the per-column row sort, so that duplicates are adjacent
					// when it runs.
					SparseStorageInt.SortColumnFunc( colIndexCopy, rowIndx, val );


					len = CountCells;
					thresh = 0;
					for ( k = 0 ; k < len ; k++ )
					{
						if ( colIndexCopy[ k ] > thresh )
						{
							for ( i = thresh + 1 ; i <= colIndexCopy[ k ] ; i++ )
							{
								colBegin[ i ] = k;
							}

							thresh = colIndexCopy[ k ];
						}
					}

					// fix colBegin result
					for ( i = thresh + 1 ; i <= sizedim1 ; i++ )
					{
						colBegin[ i ] = len;
					}
				}
				else
				{
					for ( i = 0 ; i < len ; i++ )
					{
						colIndexCopy.Add( i );
						// The row buffer is first filled with column numbers and only receives the
						// real rows after the column sort below.
						rowIndx.Add( (Int32)index1List[ i ] );				// <-- start with column index
					}

					// order by column, keeping the positions of the input entries
					Module1.Internals_creorder( rowIndx, colIndexCopy, 0, len - 1 );				/* See Module1.cs for method*/

					// THIS ALSO CREATES THE colBegin ARRAY
					thresh = 0;
					for ( k=0; k<len; k++) 
					{
						if ( rowIndx[ k ] > thresh ) 
						{
							for ( i=thresh+1; i<=rowIndx[ k ]; i++) 
							{
								colBegin[ i ]=k;
							}

							thresh = rowIndx[ k ];
						}
					}


					// fix colBegin result
					for ( i = thresh + 1 ; i <= sizedim1 ; i++ )
					{
						colBegin[ i ] = len;
					}


					// now fixup row indices
					for ( i = 0 ; i < len ; i++ )
					{
						// colIndexCopy maps each sorted slot back to its input position, so the
						// row and value are fetched from there.
						cdIndex = colIndexCopy[ i ];
						rowIndx[ i ]=(Int32)index0List[ cdIndex ];
						val.Add( (Int32)valList[ cdIndex ] );
					}


					// order rows within each column
					for ( c = 0 ; c < sizedim1 ; c++ ) 
					{
						endIdx = colBegin[ c + 1 ];
						startIdx = colBegin[ c ];
						if ( endIdx - startIdx > 1 ) 
						{
							Module1.Internals_creorder( rowIndx, colIndexCopy, val, startIdx, endIdx - 1 );
						}
					}

					SparseStorageInt.SortColumnFuncByOrder( sizedim1, colBegin, rowIndx, val, colIndexCopy );
				}
			}

		}


		/// <summary>
		/// Single-index form: all entries go into column 0.
		/// </summary>
		private void InitFromUnsortedList( IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)]bool sumDuplicates )
		{
			
			Int32 len, i;


			Int32 r, t;

			IndexBuffer copyIndx;
			IndexBuffer keys;
			

			len = index0List.Count;

			if ( len != valList.Count )
			{
				throw new ArgumentException( ArrayExceptStrings.inputObjMismatch );
			}


			// shft is 5, so each Int32 word of the bitmap below covers 32 indices.
			Int32 shft = (Int32)Math.Log( 32, 2 );

			// If the index range is more than 32 times the entry count, a plain sort is used;
			// otherwise a bitmap is used to spot duplicates.
			if ( ( sizedim0 >> shft ) > len )
			{
				if ( sumDuplicates )
				{
					for ( i = 0 ; i < len ; i++ )
					{
						rowIndx.Add( (Int32)index0List[ i ] );
						val.Add( (Int32)valList[ i ] );
					}

					Module1.Internals_creorder( rowIndx, val, 0, CountCells - 1 );				/* See Module1.cs for method*/
					SparseStorageInt.SortColumnFunc( rowIndx, val );

					this.colBegin[ 0 ] = 0;
					this.colBegin[ 1 ] = CountCells;
				}
				else
				{
					keys = new IndexBuffer( (UInt64)len );

					for ( i = 0 ; i < len ; i++ )
					{
						keys.Add( i );
						rowIndx.Add( (Int32)index0List[ i ] );
						val.Add( (Int32)valList[ i ] );
					}

					Module1.Internals_creorder( rowIndx, keys, val, 0, CountCells - 1 );				/* See Module1.cs for method*/
					SparseStorageInt.SortColumnFuncByOrder( rowIndx, val, keys );

					this.colBegin[ 0 ] = 0;
					this.colBegin[ 1 ] = CountCells;
				}
			}
			else
			{
				copyIndx = new IndexBuffer( (UInt64)Math.Min( 1024, len ) );

				Int32 mask;
				Int32[] keyArray = new Int32[ ( ( sizedim0 ) >> shft ) + 1 ];

				
				
				
				this.colBegin[ 0 ] = 0;
				



				for ( i = 0 ; i < len ; i++ )
				{
					// Example: index 70 gives word 2 and bit 6, since 70 = 2 * 32 + 6.
					r = (Int32)index0List[ i ] >> shft;
					t = (Int32)index0List[ i ] - ( r << shft );

					mask = 1 << t;
					

					if ( ( keyArray[ r ] & mask ) != 0 )
					{
						// An index that has already been seen is set aside and merged in only
						// after the unique entries are sorted.
						copyIndx.Add( i );
					}
					else
					{
						rowIndx.Add( (Int32)index0List[ i ] );

						val.Add( (Int32)valList[ i ] );
						
						keyArray[ r ] = keyArray[ r ]  | mask ;
					}
				}


				Int32 col_end = CountCells;
				// The single column runs from 0 to the number of unique entries.
				this.colBegin[ 1 ] = col_end;

				// order column
				Module1.Internals_creorder( rowIndx, val, 0, col_end-1 );
                

				if ( sumDuplicates )
				{
					for ( i = 0 ; i < copyIndx.Count ; i++ )
					{
						Int32 dupIdx = copyIndx[ i ];		/* Position of the duplicate entry in the input list */
						// The binary search is valid here only because the unique entries were
						// sorted just above.
						var NoIdx = rowIndx.BinarySearch( 0, col_end, (Int32)index0List[ dupIdx ], null );	/* Position in loaded array where corresponding value is stored */

						var toAdd = Int32Ops.ConvertVal( valList[ dupIdx ] );
					
						var oldValue = val[ NoIdx ];

						// inc the old value
						val[ NoIdx ] = oldValue + toAdd;
                        
					}
				}
				else
				{
					for ( i = 0 ; i < copyIndx.Count ; i++ )
					{
						Int32 dupIdx = copyIndx[ i ];		/* Position of the duplicate entry in the input list */

						var NoIdx = rowIndx.BinarySearch( 0, col_end, (Int32)index0List[ dupIdx ], null );	/* Position in loaded array where corresponding value is stored */
				
						val[ NoIdx ] = (Int32)valList[ dupIdx ];
                        
					}
				}


			}
		}


		#endregion		/*				End of "Primary and helper routines" #Region						*/
	}

	/*-						    END OF GLOBAL CLASS DEFINITIONS								 */


	#endregion		/*				End of "Classes" #Region						*/


}
