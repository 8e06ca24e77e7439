/*
 * Moves the compressed-column contents in and out of the array. ImportFromList empties or replaces
 * the rowIndx and val buffers, zeroes colBegin and hands the index lists to the sorted or unsorted
 * init routines. ExportToLists turns the column-major storage back into parallel lists, either in
 * storage order or regrouped by row with a counting pass. ImportFromFile parses coordinate or
 * Matrix Market text into row, column and value buffers. It then sorts them by column and by row
 * within each column, and rebuilds colBegin from the sorted column indices. Both list imports
 * write colBegin only up to sizedim1, so the array's shape must already fit the incoming indices;
 * the file import resets sizedim0, sizedim1 and colBegin from the file itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
	/// <summary>
	/// A reference-type implementation of a sparse array. Non-zero entries are 
	///	stored according to the compressed column storage scheme. Column indices
	///	are stored along with the nonzero entries of each column.
	/// </summary>
	public partial class CompressedSparseArray : SparseStorageInt, IArray<Int32>
	{


		#region ExportFunctions

		
		/// <summary>
		/// Refills the array from parallel row, column and value lists; only SortOrder.SortedBy1
		/// takes the order-checking path.
		/// </summary>
		public virtual void ImportFromList( IList index0List, IList index1List, IList valList, SortOrder inputOrder )
		{
			Int32 len = valList.Count;

			IndexBuffer rowIndexCopy = this.rowIndx;

			// When capacity is at most the input length the existing buffers are emptied and
			// reused; otherwise new buffers are made with the length rounded up to a multiple of
			// 131072, so 5 entries give (5 + 131071) & ~131071 = 131072.
			if ( rowIndexCopy.Capacity <= len )
			{
				rowIndexCopy.Clear();
				this.val.Clear();
			}
			else
			{
				len = ( len + 131071 ) & ~131071;

				UInt64 lenToSet = (UInt64)len;

				this.rowIndx = new IndexBuffer( lenToSet );
				this.val = new IndexBuffer( lenToSet );
			}



			// Zeroing colBegin matters because the unsorted path writes only slots after the first
			// occupied column, and slot 0 must read 0.
			System.Array.Clear( this.colBegin, 0, this.sizedim1 + 1 );

			// Only SortedBy1 input takes the sorted path, which checks the order of entries as
			// it inserts them.
			if ( inputOrder == SortOrder.SortedBy1 )
			{
				// The last argument is true, since Int32 is not Object, so repeated (row, column)
				// pairs are summed rather than overwritten.
				InitFromSortedList( index0List, index1List, valList, typeof(Int32) != typeof(Object) );
			}
			else
			{
				InitFromUnsortedList( index0List, index1List, valList, typeof(Int32) != typeof(Object) );
			}
		}


		/// <summary>
		/// Single-index form of the import, with the same buffer handling; the entries are placed
		/// through the one-index init routines.
		/// </summary>
		public virtual void ImportFromList( IList index0List, IList valList, [MarshalAs(UnmanagedType.U1)]bool sortedInput )
		{
			Int32 len = valList.Count;

			IndexBuffer rowIndexCopy = this.rowIndx;

			if ( rowIndexCopy.Capacity <= len )
			{
				rowIndexCopy.Clear();
				this.val.Clear();
			}
			else
			{
				len = ( len + 131071 ) & ~131071;

				UInt64 lenToSet = (UInt64)len;

				this.rowIndx = new IndexBuffer( lenToSet );
				this.val = new IndexBuffer( lenToSet );
			}


			System.Array.Clear( this.colBegin, 0, this.sizedim1 + 1 );

			if ( sortedInput)
			{
				this.InitFromSortedList( index0List, valList, typeof(Int32) != typeof(Object) );
			}
			else
			{ 
				this.InitFromUnsortedList( index0List, valList, typeof(Int32) != typeof(Object) );
			}

		}

		/// <summary>
		/// Marked obsolete with error set to true, so any call fails to compile; ExportToLists
		/// holds the same logic with typed lists.
		/// </summary>
		[Obsolete("ExportToList is going away, use ExportToLists instead",true)]
		public virtual void ExportToList( out IList index0List, out IList index1List, out IList valList, SortOrder outputOrder )
		{
			Int32 j, e;

			// for col and row sums
			Int32[] colSumBuf;

			Int32 k;

			Int32 col_indx, i1;

			Int32 num_cells;



			if ( outputOrder == SortOrder.SortedBy0 )
			{


			   num_cells = CountCells;

			   index0List = new ArrayList( num_cells );
			   valList = new ArrayList( num_cells );
			   index1List = new ArrayList( num_cells );

			   colSumBuf = new Int32[ sizedim0 ];

			   for ( j = 0 ; j < num_cells ; j++)
			   {
					index0List.Add( null );
					index1List.Add( null );
					valList.Add( null );

					colSumBuf[ rowIndx[ j ] ]++;
			   }


				for ( i1 = colSumBuf[ 0 ], colSumBuf[ 0 ] = 0, j = 1 ; j < sizedim0 ; j++ )
				{

					Int32 a_tmp = colSumBuf[ j - 1 ] + i1;
					i1 = colSumBuf[ j ];
					colSumBuf[ j ] = a_tmp;
				}
															
				for ( col_indx = 0 ; col_indx < sizedim1 ; col_indx++ )
				{
					k = colBegin[ col_indx ];

					if ( k < colBegin[ col_indx + 1 ] )
					{
						do
						{
							i1 = colSumBuf[ rowIndx[ k ] ]++;
						
							e = i1;
							index1List[ e ] = col_indx;
							index0List[ e ] = rowIndx[ k ];
							valList[ e ] = val[ k ];

							k++;

						} while ( k < colBegin[ col_indx + 1 ] );
					}
				}
			}
			else
			{
				num_cells = CountCells;

				index0List = new ArrayList( (ICollection)rowIndx );
				valList = new ArrayList( (ICollection)val );
				index1List = new ArrayList( num_cells );

				for ( col_indx = 0 ; col_indx < sizedim1 ; col_indx++ )
				{
					while ( index1List.Count < num_cells )
					{
						k = colBegin[ col_indx ];

						if ( k < colBegin[ col_indx + 1 ] )
						{
							do
							{
								index1List.Add( col_indx );
								k++;

							} while ( k < colBegin[ col_indx + 1 ] );
						}

						col_indx++;

						if ( col_indx >= sizedim1 )
						{ 
							break;
						}
					}
				}
			}
		}

		[Obsolete("ExportToList is going away, use ExportToLists instead",true)]
		public virtual void ExportToList( out IList index0List, out IList valList )
		{
			if ( sizedim0 == 1 )
			{
				index0List = new ArrayList( colBegin );
			}
			else
			{
				index0List = new ArrayList( (ICollection)rowIndx );
			}

			valList = new ArrayList( (ICollection)val );
		}

		/// <summary>
		/// Exports the stored cells as parallel lists, either grouped by row (SortedBy0) or in
		/// column-major storage order.
		/// </summary>
		public virtual void ExportToLists( out List<Int32> index0List, out List<Int32> index1List, out List<Int32> valList, SortOrder outputOrder )
		{
			Int32 j, e;

			// for col and row sums
			Int32[] colSumBuf;

			Int32 k;

			Int32 col_indx, i1;

			Int32 num_cells;



			if ( outputOrder == SortOrder.SortedBy0 )
			{
				// Counting sort by row: the lists are pre-filled to their final length so entries
				// can be written by position, and colSumBuf first counts cells per row.
				num_cells = CountCells;

				index0List = new List<Int32>( num_cells );
            	index1List = new List<Int32>( num_cells );
			   valList = new List<Int32>( num_cells );
            
			   

			   colSumBuf = new Int32[ sizedim0 ];

			   for ( j = 0 ; j < num_cells ; j++)
			   {
					index0List.Add( -1 );
					index1List.Add( -1 );
					valList.Add( 0 );

					colSumBuf[ rowIndx[ j ] ]++;
			   }


				// Turns the per-row counts into starting offsets; counts [2, 1, 3] become [0, 2,
				// 3], with i1 holding the count displaced by each step.
				for ( i1 = colSumBuf[ 0 ], colSumBuf[ 0 ] = 0, j = 1 ; j < sizedim0 ; j++ )
				{

					Int32 a_tmp = colSumBuf[ j - 1 ] + i1;
					i1 = colSumBuf[ j ];
					colSumBuf[ j ] = a_tmp;
				}
															
				// Columns are walked in ascending order, so within each row the entries come out
				// ordered by column.
				for ( col_indx = 0 ; col_indx < sizedim1 ; col_indx++ )
				{
					k = colBegin[ col_indx ];

					if ( k < colBegin[ col_indx + 1 ] )
					{
						do
						{
							// Takes the next free slot for this row and advances it; a row with
							// offset 2 fills slots 2, 3 and so on.
							i1 = colSumBuf[ rowIndx[ k ] ]++;
							
							e = i1;
							index1List[ e ] = col_indx;
							index0List[ e ] = rowIndx[ k ];
							valList[ e ] = val[ k ];

							k++;

						} while ( k < colBegin[ col_indx + 1 ] );
					}
				}
			}
			else
			{
				num_cells = CountCells;

				// In storage order, row indices and values are copied as they stand, and only the
				// column list has to be built.
				index0List = new List<Int32>( (IEnumerable<Int32>)rowIndx );
				index1List = new List<Int32>( num_cells );
				valList = new List<Int32>( (IEnumerable<Int32>)val );
				
				for ( col_indx = 0 ; col_indx < sizedim1 ; col_indx++ )
				{
					// The inner loop advances col_indx itself, appending each column's index once
					// per stored cell, until there is one entry per cell or the columns run out.
					while ( index1List.Count < num_cells )
					{
						k = colBegin[ col_indx ];

						if ( k < colBegin[ col_indx + 1 ] )
						{
							do
							{
								index1List.Add( col_indx );
								k++;

							} while ( k < colBegin[ col_indx + 1 ] );
						}

						col_indx++;

						if ( col_indx >= sizedim1 )
						{ 
							break;
						}
					}
				}
			}
		}

		public virtual void ExportToLists( out List<Int32> index0List, out List<Int32> valList )
		{
			// For a single-row array, the column of each stored cell (from colBegin) is returned as
			// the index list.
			if ( sizedim0 == 1 )
			{
				index0List = ArrayHelpers.OffsetsToIndices( colBegin, sizedim1 );
			}
			else
			{
				// For any other shape the stored row indices are returned unchanged; no column
				// information is included.
				index0List = new List<Int32>( (IEnumerable<Int32>)rowIndx );
			}

			valList = new List<Int32>( (IEnumerable<Int32>)val );
		}

		


		/// <summary>
		/// Loads the array from a text file; when zeroIndexing is false, indices in the file are
		/// 1-based and shifted down by one.
		/// </summary>
		public virtual void ImportFromFile( String fileName,  SparseFileFormat /* nb: not file format */ sff, [MarshalAs(UnmanagedType.U1)]bool zeroIndexing )
		{
			Int32 i, j;
			Int32 row, col;
			Int32 maxRowIndex, maxColIndex;
			Int32 temp;
			Int32 nnz;
			Int32 byteCounter;
			Int32 cellcount;
			Int32 totalFileLines;

			Int32 prev_col, start_indx;

			StreamReader str;

			Char[] split2 = new Char[ 2 ];
			split2[ 0 ] = ' '; split2[ 1 ] = ',';

			String rowData;
			String[] dataBlocks = null;

			IndexBuffer colIndIndx;

			Boolean actualPattern, symmetricLower, skewSymmetricLower;


			Exception exc = null;
			
			

			try
			{
				str = new StreamReader( new FileStream( fileName, FileMode.Open, FileAccess.Read ) );

				using ( str )
				{
					actualPattern = false;
					symmetricLower = false;
					skewSymmetricLower = false;

					// Pattern files carry no value column, so every entry they produce keeps this
					// value of 1.
					temp = 1;

					maxRowIndex = 0;
					maxColIndex = 0;


					switch ( sff )
					{
					case SparseFileFormat.Coordinate :

						totalFileLines = 0;

						// The first pass only counts lines to size the buffers; the reader is then
						// rewound and its buffer discarded so the second pass starts at the top.
						while ( str.ReadLine() != null )
						{
							totalFileLines++;
						}

						// Rewinding file to input data from top.
						str.DiscardBufferedData();
						str.BaseStream.Seek( 0, SeekOrigin.Begin );

						// Check whether we may need to allocate index and val data arrays and allocate if true.
						if ( val == null || totalFileLines > val.Capacity )
						{
							rowIndx = new IndexBuffer( (UInt64)totalFileLines );
							val = new IndexBuffer( (UInt64)totalFileLines );
						}


						val.Clear();
						rowIndx.Clear();

						// column index of each entry
						colIndIndx = new IndexBuffer( (UInt64)totalFileLines );

						cellcount = 0;

						while ( ( rowData = str.ReadLine() ) != null)
						{
							if ( cellcount == 0 )
							{
								// The first data line fixes the layout: two tokens mark a pattern
								// file, and every later line is split by that rule.
								dataBlocks = rowData.Split( split2, 4, StringSplitOptions.RemoveEmptyEntries );

								if ( dataBlocks.Length == 2 )
								{
									actualPattern = true;
								}
								else
								{
									// read third column entry
									temp = (Int32)Double.Parse( dataBlocks[ 2 ] );
								}
							}
							else if ( actualPattern )
							{
								dataBlocks = rowData.Split( split2, 3, StringSplitOptions.RemoveEmptyEntries );
							}
							else
							{
								dataBlocks = rowData.Split( split2, 4, StringSplitOptions.RemoveEmptyEntries );
								// read third column entry
								temp = (Int32)Double.Parse( dataBlocks[ 2 ] );
							}


							// index locations
							row = Int32.Parse( dataBlocks[ 0 ] );
							// Values are parsed as Double and truncated to Int32, so 2.7 is stored
							// as 2 and -2.7 as -2.
							col = Int32.Parse( dataBlocks[ 1 ] );

							if ( zeroIndexing )
							{
								if ( row < 0 || col < 0 )
								{
									throw new ArgumentOutOfRangeException( ArrayExceptStrings.invalidIndex );
								}
							}
							else
							{
								if ( row <= 0 || col <= 0 )
								{
									throw new ArgumentOutOfRangeException( ArrayExceptStrings.invalidIndex );
								}

								row -= 1;
								col -= 1;
							}

							rowIndx.Add( row );		// rows
							colIndIndx.Add( col );	// cols

							// Dimensions come from the largest indices seen; a largest zero-based
							// row of 4 gives sizedim0 = 5.
							if ( maxRowIndex < row + 1 )
							{
								maxRowIndex = row + 1;
							}

							if ( maxColIndex < col + 1 )
							{
								maxColIndex = col + 1;
							}

							val.Add( temp );				// value from third column

							cellcount++;
						}


						// final sizedim assignment
						if ( maxColIndex != this.sizedim1 )
						{
							// colBegin is reallocated only when the column count changes;
							// otherwise the existing array is reused and overwritten by the
							// rebuild below.
							this.sizedim1 = maxColIndex;
							
							// resize cols
							this.colBegin = new Int32[ maxColIndex + 1 ];
						}

						this.sizedim0 = maxRowIndex;
					
						break;

					case SparseFileFormat.MatrixMarket :
					case SparseFileFormat.MatrixMarketNoHeader :

						if ( sff == SparseFileFormat.MatrixMarket )
						{
							// read first line
							rowData = str.ReadLine();

							if ( rowData == null )
							{
								throw new FormatException( "Error reading matrix data file" );
							}

							dataBlocks = rowData.Split( split2, 6, StringSplitOptions.RemoveEmptyEntries );

							// Only coordinate matrices are accepted; complex fields and hermitian
							// symmetry are rejected, while real, integer and pattern data are
							// read.
							if ( dataBlocks[ 0 ] != "%%MatrixMarket" || dataBlocks[ 1 ].ToLower() != "matrix" || dataBlocks[ 2 ].ToLower() != "coordinate"
								|| dataBlocks[ 3 ].ToLower() == "complex" || dataBlocks[ 4 ].ToLower() == "hermitian" )
							{
								throw new FormatException( "Error reading matrix data file" );
							}

							// if pattern just the same as integer since we don't support pattern anyway
							actualPattern = ( dataBlocks[ 3 ].ToLower() == "pattern" ? true : actualPattern );

							// Symmetric and skew-symmetric files list one triangle, and each
							// off-diagonal entry is mirrored during loading.
							if ( dataBlocks[ 4 ].ToLower() == "symmetric" )
							{
								symmetricLower = true;
							}
							else
							{
								skewSymmetricLower = ( dataBlocks[ 4 ].ToLower() == "skew-symmetric" ? true : skewSymmetricLower );
							}
						}


						// skip comment lines
						do
						{
							// Lines starting with '%' are comments; the first other line holds
							// rows, columns and the entry count.
							rowData = str.ReadLine();
							if ( rowData == null )
							{
								throw new FormatException( "Error reading matrix data file" );
							}
						} while ( rowData[ 0 ] == '%' );

							
						// now have line with dimension information

						dataBlocks = rowData.Split( split2, 4, StringSplitOptions.RemoveEmptyEntries );

						i = Int32.Parse( dataBlocks[ 0 ] );		// rows
						j = Int32.Parse( dataBlocks[ 1 ] );		// cols
						nnz = Int32.Parse( dataBlocks[ 2 ] );	// number of non-zeroes in matrix market file


						/* test for correct dimensions in data file */
						if ( i <= 0 || j <= 0 || nnz <= 0 )
						{
							// A zero or negative size or entry count is rejected before any buffer
							// is touched.
							throw new InvalidDataException();
						}

						// Check whether we may need to allocate index and val data arrays and allocate if true.
						if ( symmetricLower == false && skewSymmetricLower == false )
						{
							if ( val == null || nnz > val.Capacity )
							{
								val = new IndexBuffer( (UInt64)nnz );
								rowIndx = new IndexBuffer( (UInt64)nnz );
							}
						}
						else
						{
							// Mirroring can double the entry count, so capacity is checked against
							// 2 * nnz.
							if ( val == null || nnz * 2 > val.Capacity )
							{
								val = new IndexBuffer( (UInt64)( nnz * 2 ) );
								rowIndx = new IndexBuffer( (UInt64)( nnz * 2 ) );
							}
						}


						val.Clear();
						rowIndx.Clear();

						// build col_begin array
						if ( j != this.sizedim1 )
						{
							this.colBegin = new Int32[ j + 1 ];
						}


						// final data size assignment
						this.sizedim0 = i;
						this.sizedim1 = j;


						// init col ind index
						if ( symmetricLower == false && skewSymmetricLower == false )
						{
							colIndIndx = new IndexBuffer( (UInt64)nnz );
						}
						else
						{
							colIndIndx = new IndexBuffer( (UInt64)( nnz * 2 ) );
						}


						// load entries into arrays
						for ( cellcount = 0 ; cellcount < nnz ; cellcount++ )
						{
							rowData = str.ReadLine();

							if ( rowData == null )
							{
								if ( cellcount == 0 )
								{
									continue;
								}

								throw new InvalidDataException();
							}

							if ( cellcount == 0 )
							{
								dataBlocks = rowData.Split( split2, 4, StringSplitOptions.RemoveEmptyEntries );

								if ( dataBlocks.Length == 2 )
								{
									actualPattern = true;
								}
								else
								{
									// read third column entry
									temp = (Int32)Double.Parse( dataBlocks[ 2 ] );
								}
							}
							else if ( actualPattern )
							{
								dataBlocks = rowData.Split( split2, 3, StringSplitOptions.RemoveEmptyEntries );
							}
							else
							{
								dataBlocks = rowData.Split( split2, 4, StringSplitOptions.RemoveEmptyEntries );
								// read third column entry
								temp = (Int32)Double.Parse( dataBlocks[ 2 ] );
							}


							// index locations
							row = Int32.Parse( dataBlocks[ 0 ] );
							col = Int32.Parse( dataBlocks[ 1 ] );

							if ( !zeroIndexing )
							{
								// index base adjust
								row -= 1;
								col -= 1;
							}

							// Unlike the coordinate branch, indices here are checked against the
							// declared size from the size line.
							if ( row < 0 || col < 0 || row >= sizedim0 || col >= sizedim1 )
							{
								throw new ArgumentOutOfRangeException( ArrayExceptStrings.invalidIndex );
							}

							colIndIndx.Add( col );		/* Col Index */
							rowIndx.Add( row );			/* Row Index */
							val.Add( temp );			/* Value    */

							/* If non diagonal, put in the mirrored entry; for skews it is the negative */
							if ( ( symmetricLower || skewSymmetricLower ) && row != col )
							{
								// The mirror swaps row and column; for skew-symmetric data its
								// value is negated, so (3, 1, 5) also stores (1, 3, -5).
								colIndIndx.Add( row );		/* Col Index */
								rowIndx.Add( col );			/* Row Index */
								val.Add( skewSymmetricLower ? -temp : temp );			/* Value    */
							}
						}

						break;

					// The Harwell-Boeing format is refused with an exception.
					case SparseFileFormat.Harwell_Boeing :
						throw new NotImplementedException( ArrayExceptStrings.notImplementedType );

					default:
						// An unrecognised format returns at once and leaves the buffers and sizes
						// as they were.
						return;
					}


					// Shared by both formats: sort all entries by column, then sort the rows
					// within each run of equal columns.
					prev_col = 0;
					start_indx = 0;
					nnz = val.Count;

					// sort by columns
					Module1.Internals_creorder( colIndIndx, rowIndx, val, 0, nnz - 1 );

					// sort rows within each column
					for ( byteCounter = 0 ; byteCounter < nnz ; byteCounter++ )
					{
						if ( colIndIndx[ byteCounter ] > prev_col )
						{
							// Runs of one entry need no sorting, so a run is sorted only when it
							// holds at least two entries.
							if ( byteCounter > ( start_indx + 1 ) )
							{
								Module1.Internals_creorder( rowIndx, val, start_indx, byteCounter - 1 );
							}

							start_indx = byteCounter;
							prev_col = colIndIndx[ byteCounter ];
						}
					}

					// The last column run has no later column to close it, so it is sorted here.
					if ( nnz > ( start_indx + 1 ) )
					{ 
						Module1.Internals_creorder( rowIndx, val, start_indx, nnz - 1 );
					}

					SparseStorageInt.SortColumnFunc( colIndIndx, rowIndx, val );


					cellcount = CountCells;

					prev_col = 0;

					// Each step up in column index fills colBegin for every column crossed;
					// columns [0, 0, 2] set colBegin[1] and colBegin[2] to 2.
					for ( byteCounter = 0 ; byteCounter < cellcount ; byteCounter++ )
					{
						if ( colIndIndx[ byteCounter ] > prev_col )
						{
							for ( start_indx = prev_col + 1 ; start_indx <= colIndIndx[ byteCounter ] ; start_indx++ )
							{
								colBegin[ start_indx ] = byteCounter;
							}

							prev_col = colIndIndx[ byteCounter ];
						}
					}


					// ajc block
					for ( start_indx = prev_col + 1 ; start_indx <= sizedim1 ; start_indx++ )
					{
						// Columns after the last occupied one, plus the closing slot, all point
						// past the end; with 3 cells and 3 columns colBegin[3] = 3.
						colBegin[ start_indx ] = cellcount;
					}
				}
			}
			catch ( Exception lex )
			{
				exc = lex;
				throw exc;
			}
		}

		#endregion		/*				End of "ExportFunctions" #Region						*/



	}


}
