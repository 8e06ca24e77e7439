using System;
using System.Collections;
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
		#region Sparseness related functions

		
		/// <summary>
		/// Extract a column vector from this array. This column vector will be sparse, so it is returned virtually.
		/// </summary>
		public unsafe virtual ISparseArray<Int32> GetColSparse( Int32 colidx )
		{
			CheckColIndex( colidx );

			Int32 strt, len;

			IndexBuffer retRI, retv;
			
			IndexBuffer pVal = this.val;
			IndexBuffer pIndx = this.rowIndx;

			Int32[] l = this.colBegin;
	
			strt = l[ colidx ];
			len = l[ colidx + 1 ] - strt;

			// The returned column uses views into this array's memory, starting at the column's
			// first cell.
			retv = new IndexBuffer( strt, pVal.pMem, len );
			retRI = new IndexBuffer( strt, pIndx.pMem, len );
			

			return new ConcreteCompressedSparseArray( sizedim0, retRI, retv,  true );
		}

		/// <summary>
		/// Extract a row vector from this array. This row vector will be sparse, so it is returned virtually.
		/// </summary>
		public virtual ISparseArray<Int32> GetRowSparse( Int32 rowidx )
		{
			CheckRowIndex( rowidx );
			
			Int32 j;
			Int32 len, strt;
			Int32[] col;
			var retv = new ConcreteCompressedSparseArray(1, sizedim1 );
			SortedInsertor insertor = null;
			Int32 internalIndx;

			bool lok = false;

			try
			{

				insertor = new CompressedSparseArray.SortedInsertor( retv );

				for ( j = 0 ; j < sizedim1 ; j++)
				{   
					col = colBegin;

					strt = col[j];
					len = col[ j + 1 ] - strt;

					if ( len > 0 )
					{
						internalIndx = rowIndx.BinarySearch( strt, len, rowidx, null );
						
						if ( internalIndx >= 0 )
						{ 
							insertor.Insert( 0, j, val[ internalIndx ] );
						}

					}
					else if ( colBegin[ j ] == CountCells )
					{
						break;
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


			return retv;
		}


		/// <summary>
		/// Extract a set of columns from this array. The result will be sparse.
		/// </summary>
		public unsafe virtual ISparseArray<Int32> GetColsSparse( IList<Int32> colsToGet )
		{

			// No more columns may be requested than the array has, and at least one is required;
			// repeats are allowed.
			if ( colsToGet.Count > sizedim1 || colsToGet.Count == 0 )
			{
				throw new ArgumentException( ArrayExceptStrings.invalidSize );
			}

			Int32 strt;
			Int32 j, lngth;

			ConcreteCompressedSparseArray retv = new ConcreteCompressedSparseArray( sizedim0, colsToGet.Count );

			( (CompressedSparseArray)retv ).colBegin[ 0 ] = 0;

			for ( j = 0 ; j < colsToGet.Count ; j++ )
			{

				Int32 curcol = colsToGet[ j ];
				this.CheckColIndex( curcol );

				Int32[] pcolBeg = this.colBegin;

				strt = pcolBeg[ curcol ];
				lngth = pcolBeg[ curcol + 1 ] - strt;

				IndexBuffer source = this.rowIndx;
				IndexBuffer sp1 = new IndexBuffer( strt, source.pMem, lngth );
				( (CompressedSparseArray)retv ).rowIndx.AddRange( sp1.pMem, sp1.Count );

				source = this.val;
				IndexBuffer sp2 = new IndexBuffer( strt, source.pMem, lngth );
				( (SparseStorageInt)retv ).val.AddRange( sp2.pMem, sp2.Count );

				Int32 closingSlot = j + 1;
				Int32[] p = retv.colBegin;
				// Each copied column closes its own range in the result's colBegin.
				p[ closingSlot ] = retv.CountCells;
			}

			return retv;
		}




		/// <summary>
		/// Extract a set of rows from this array. The result will be sparse.
		/// </summary>
		public virtual ISparseArray<Int32> GetRowsSparse( IList<Int32> rowsToGet )
		{

			if ( rowsToGet.Count > sizedim0 || rowsToGet.Count == 0 )
			{
				throw new ArgumentException( ArrayExceptStrings.invalidSize );
			}

			Int32 j, i, lngth;
			Int32 strt;
			Int32[] col;


			var retv = new ConcreteCompressedSparseArray( rowsToGet.Count, sizedim1 );
			SortedInsertor insertor = null;

			Int32 internalLocation;

			bool lok = false;

			try
			{

				insertor = new CompressedSparseArray.SortedInsertor( retv );

				// Columns form the outer loop so the insertor receives entries in column-major
				// order.
				for ( i = 0 ; i < sizedim1 ; i++)
				{
					for ( j = 0 ; j < rowsToGet.Count ; j++ )
					{
						Int32 cur_index = rowsToGet[ j ];
						this.CheckRowIndex( cur_index );
						col = colBegin;
						
						strt = col[i];
						lngth = col[ i + 1 ] - strt;
						if ( lngth > 0 )
						{
							internalLocation = rowIndx.BinarySearch( strt, lngth, cur_index, null );

							/* if found might be zero but that does not matter, the insert will only include it if it isn't zero */
							if ( internalLocation >= 0 )
							{ 
								// The result row is the position within rowsToGet, not the source
								// row number.
								insertor.Insert( j, i, val[ internalLocation ] );
							}
						}
						else if ( colBegin[ i ] == CountCells )
						{
							break;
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

			return retv;
		}



		/// <summary>
		///  Get value of cell from index in internal data buffer.
		/// </summary>
		public virtual Int32 GetCellValue( Int32 cellIndex )
		{
			Int32 numCells = val.Count;

			if ( cellIndex >= 0 && cellIndex < numCells )
			{
				return val[ cellIndex ];
			}
			else
			{
				// An index outside the stored cells reads as zero.
				return 0;
			}
		}



		/// <summary>
		/// Get cell index from supplied row, column particulars.
		/// </summary>
		public virtual Int32 GetCellIndex( Int32 i, Int32 j )
		{

			CheckRowIndex( i );
			CheckColIndex( j );


			Int32 diff;
			Int32[] ptr;

			IndexBuffer row = this.rowIndx;
			ptr = this.colBegin;

			Int32 colStart;

			colStart = ptr[j];
			diff = ptr[ j + 1 ] - colStart;

			Int32 retval = row.BinarySearch( colStart, diff, i, null );

			return retval;
		}



		/// <summary>
		/// Get the number of entries in column col.
		/// </summary>
		public virtual Int32 ColumnLength( Int32 col )
		{
			CheckColIndex( col );

			Int32[] cb = colBegin;

			return cb[ col + 1 ] - cb[ col ];
		}


		/// <summary>
		/// Get the number of non-zero entries in row row.
		/// </summary>
		public virtual Int32 RowLength( Int32 row )
		{
			Int32 cntr = 0;

			CheckRowIndex( row );

			// Every stored cell is scanned, because row membership is not indexed.
			for ( Int32 i = 0 ; i < rowIndx.Count ; i++ )
			{
				if ( rowIndx[ i ] == row )
				{
					cntr++;
				}
			}

			return cntr;
		}


		/// <summary>
		/// Swap rows 'row1' and 'row2'.
		/// </summary>
		public virtual void SwapRows( Int32 row1, Int32 row2 )
		{

			CheckRowIndex( row1 );
			CheckRowIndex( row2 );

			if ( row1 != row2 )
			{
				Int32 indx1, indx2;

				Int32 j, heldValue, i;

				for ( j = 0 ; j < sizedim1 ; j++ )
				{
					Int32[] col;
					Int32 firstCol;
					Int32 len;

					col = colBegin;

					firstCol = col[j];
					len = col[ j + 1 ] - firstCol;

					if ( len > 0 )
					{
						IndexBuffer rowIndices = this.rowIndx;

						indx1 = rowIndices.BinarySearch( firstCol, len, row1, null );
						indx2 = rowIndices.BinarySearch( firstCol, len, row2, null );


						// two elements exist, swap
						if ( indx1 >= 0 )
						{
							if ( indx2 >= 0 )
							{
								heldValue = val[ indx1 ];
								val[ indx1 ] = val[ indx2 ];
								val[ indx2 ] = heldValue;
							}
							else
							{
								// one exists
									indx2 = ~indx2;
					
									val.Insert( indx2, val[ indx1 ] );
									rowIndices.Insert( indx2, row2 );
						
                     
									// If the insert landed before the old cell, the old cell has
									// moved up by one.
									if ( indx2 <= indx1 )
									{ 
										val.RemoveAt( indx1 + 1 );
										rowIndices.RemoveAt( indx1 + 1 );
									}
									else
									{
										val.RemoveAt( indx1 );
										rowIndices.RemoveAt( indx1 );
									}
							
							}
                  
                  
						}
						else if ( indx2 >= 0 )
						{
							// one exists
								indx1 = ~indx1;
					
								val.Insert( indx1, val[ indx2 ] );
								rowIndices.Insert( indx1, row1 );
						
                     
								if ( indx1 <= indx2 )
								{ 
									i = indx2 + 1;
									val.RemoveAt( i );
									rowIndices.RemoveAt( i );
								}
								else
								{
									val.RemoveAt( indx2 );
									rowIndices.RemoveAt( indx2 );
								}
							
						}
						// don't have to do anything if neither exist
					}
					else if ( colBegin[ j ] == CountCells )
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Remove (deflate) zero-valued entries from data buffers, so CountCells is accurate.
		/// </summary>
		public virtual void RemoveZeros()
		{
			// cntr counts the zeros removed so far; each later cell and column start moves down by
			// that amount.
			Int32 cntr = 0;
			Int32 i, j, newLength, ccntrp, moveIndx, colStart;

			IndexBuffer tempRow = this.rowIndx;

			Int32[] col_begin = this.colBegin;
			
			Int32 len = CountCells;

			for ( ccntrp = 0 ; ccntrp < sizedim1 ; ccntrp++ )
			{
				Int32[] arrcol;
				colStart = col_begin[ ccntrp ];
				i = colStart;

				arrcol = colBegin;
				// A column start has to be lowered before that column's own cells are processed.
				arrcol[ccntrp] = colStart - cntr;
				Int32[] arrcol1;
				if ( i < ( arrcol1 = colBegin )[ ccntrp + 1 ] )
				{
					do
					{
						Double val1 = val[ i ];
						if ( val1 != 0 )
						{
							// we are not null, copy down by cntr amount

							if ( cntr > 0 )
							{
								moveIndx = i - cntr;

								// copy to new location after zero entries removed
								val[ moveIndx ] = val[ i ];
								tempRow[ moveIndx ] = tempRow[ i ];
							}
						}
						else
						{
							// count the zero-valued entry
							cntr++;
						}

						i++;
					} while ( i < colBegin[ ccntrp + 1 ] );
				}
			}

			// correct last col begin
			j = sizedim1;
			Int32[] le;

			le = colBegin;
			le[j] = le[ j ] - cntr;



			// correct lengths
			newLength = len - cntr;

			// remove zeros..
               
			val.RemoveRange( newLength, cntr );
			tempRow.RemoveRange( newLength, cntr );
				

		}

		#endregion		/*				End of "Sparseness related functions" #Region						*/



		#region Assignment helper functions

		/// <summary>
		/// Assign value val at index pair (i,j) to the sparse array.
		/// </summary>
		/// <remarks>This method accumulates values until a call to commit()</remarks>      
		public virtual void AccumulateValue( Int32 i, Int32 j, Int32 val )
		{
			// Staged values are keyed by cell number, so the sorted dictionary iterates them in
			// column-major order.
			if ( accumVals == null )
			{
				accumVals = new SortedDictionary<Int32, Int32>();
			}

			CheckRowIndex( i );
			CheckColIndex( j );

			Int32 idx = GetLocationHash( i , j );

			if ( accumVals.ContainsKey( idx ) )
			{
				// A later value for the same cell replaces the earlier one.
				accumVals[ idx ] = val;
			}
			else
			{
				accumVals.Add( idx, val );
			}
		}


		/// <summary>
		/// Assign value val at index idx in the index vector (1-d) to the sparse array.
		/// </summary>
		/// <remarks>This method accumulates values until a call to commit() has been performed.</remarks> 
		public virtual void AccumulateValue( Int32 idx, Int32 val )
		{
			if ( sizedim0 == 1 )
			{
				AccumulateValue( 0, idx, val );
			}
			else
			{
				AccumulateValue( idx, 0, val );
			}
		}

		/// <summary>
		/// Commit values from all SetVal() to sparse representation.
		/// </summary>
		public virtual void CommitValues()
		{
			Int32 j, i1, updatedLocation;
			Int32 contiguousIndx;
			Int32 colIndx;
			Int32[] pfx;

			SortedInsertor insertor = null;

			if ( accumVals != null )
			{
				j = 1;


				// Stored cells that were not staged are merged in, so staged values take
				// precedence over existing ones.
				for ( i1 = 0 ; i1 < CountCells ; i1++ )
				{
					pfx = colBegin;

					// j ends one past the column of cell i1, which is why the key below uses j -
					// 1.
					if ( i1 >= pfx[ j ] )
					{
						Int32 szx;

						pfx = colBegin;

						szx = sizedim1;

						while ( j <= szx )
						{
							j++;
							if ( i1 < pfx[j] )
							{
								break;
							}
						}
					}

					updatedLocation = rowIndx[ i1 ];
					contiguousIndx = sizedim0 * ( j - 1 ) + updatedLocation;

					if ( !accumVals.ContainsKey( contiguousIndx ) )
					{
						accumVals.Add( contiguousIndx, val[ i1 ] );
					}
				}

				rowIndx.Clear();
				val.Clear();
				System.Array.Clear( this.colBegin, 0, this.sizedim1 + 1 );
                
				// Capacity is rounded up to a multiple of 131072 before rebuilding.
				rowIndx.Capacity = ( accumVals.Count + 131071 ) & ~131071;
				val.Capacity = ( accumVals.Count + 131071 ) & ~131071;


				bool lok = false;

				try
				{

					insertor = new CompressedSparseArray.SortedInsertor( this );

					foreach ( Int32 indx in accumVals.Keys )
					{
						Int32 szx = sizedim0;
						colIndx= indx / szx;

						int rowIdx = indx % szx;
						insertor.Insert( rowIdx, colIndx, accumVals[ indx ] );
					}
				
					// The staging dictionary is cleared only after every value has been inserted.
					accumVals = null;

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
		}

		/// <summary>
		/// Get a set of array entries.
		/// </summary>
		public virtual IArray<Int32> GetEntries( IEnumerable<IArrayEntry> entries )
		{
			var extractedPlane = new List<Int32>();

			Int32 row, col;

			foreach ( IArrayEntry entry in entries )
			{
				row = entry.Row;
				col = entry.Col;
				CheckRowIndex( row );
				CheckColIndex( col );

				extractedPlane.Add( Get( entry.Row, entry.Col ) );
			}

			// The result is built from the extracted values in the order the entries were
			// enumerated.
			return new ConcreteCompressedSparseArray( (IEnumerable)extractedPlane );
		}


		/// <summary>
		/// Set a set of values based on input array entries.
		/// </summary>
		public virtual void SetEntries( Int32 value, IEnumerable<IArrayEntry> entries )
		{
			Int32 row, col;

			foreach ( IArrayEntry entry in entries )
			{
				row = entry.Row;
				col = entry.Col;
				CheckRowIndex( row );
				CheckColIndex( col );

				Set( entry.Row, entry.Col, value );
			}
		}

		#endregion		/*				End of "Assignment helper functions" #Region						*/
	}
}
