using System;
using System.Collections;
using System.Collections.Generic;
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

		#region Enumerator helper classes

		/// <summary>
		/// Appends entries in column-major order and keeps the column starts up to date.
		/// </summary>
		protected class SortedInsertor : IDisposable
		{
			private Int32 curCol, curRow;
			private CompressedSparseArray curArray;

			
			/// <summary>
			/// Entries must arrive in column-major order; Dispose must be called to complete
			/// colBegin.
			/// </summary>
			public SortedInsertor( CompressedSparseArray arr )
			{
				curArray = arr;
				curCol = 0;
				curRow = 0;

				arr.colBegin[ 0 ] = 0;
			}


			/// <summary>
			/// Gives every column after the last one written, and the end slot, the start
			/// CountCells.
			/// </summary>
			private void MakeContig()
			{
				Int32 i;
				Int32[] pfx;

				pfx = curArray.colBegin;

				i = curArray.CountCells;
				Int32 szy = curArray.size1;

				Int32 cc = curCol + 1;
				while ( cc <= szy )
				{
					pfx[cc] = i;
					cc++;
				}
			}



			/// <summary>
			/// This overload does not update colBegin; the array's columns end up covered only by
			/// MakeContig at dispose.
			/// </summary>
			public void Insert( Int32 i, Int32 v )
			{
				( (SparseStorageInt)curArray ).val.Add( v );
				curArray.rowIndx.Add( i );
			}


			public void Insert( Int32 i, Int32 j, Int32 v )
			{

				Int32[] pfx;
				Int32 i1;

				// Moving to a later column sets the start of every column passed over to the
				// current cell count.
				if ( j > curCol )
				{

					pfx = curArray.colBegin;

					i1 = curArray.CountCells;

					Int32 cs4 = curCol + 1;
					while ( cs4 <= j )
					{
						pfx[ cs4 ] = i1;
						cs4++;
					}

					curCol = j;
				}


				( (SparseStorageInt)curArray ).val.Add( v );
				curArray.rowIndx.Add( i );
			}


			public void TestAndInsert( Int32 i, Int32 v )
			{
				Int32 lastRow;

				lastRow = curRow;

				if ( i > lastRow )
				{
					curRow = i;
				}
				else if ( i < lastRow )
				{
					throw new ArgumentException( ArrayExceptStrings.unsortedIndexSparse );
				}



				( (SparseStorageInt)curArray ).val.Add( v );
				curArray.rowIndx.Add( i );
			}


			/// <summary>
			/// Like Insert, but throws if the column or the row within a column goes backwards; the
			/// row resets in each new column.
			/// </summary>
			public void TestAndInsert( Int32 i, Int32 j , Int32 v )
			{
				Int32 lastRow;
				Int32 lastCol;

				lastCol = curCol;

				if ( j > lastCol )
				{
					Int32[] pfx;
					Int32 i2;

					pfx = curArray.colBegin;

					i2 = curArray.CountCells;

					Int32 cs4 = curCol + 1;
					while ( cs4 <= j )
					{
						pfx[ cs4 ] = i2;
						cs4++;
					}

					curCol = j;
					curRow = 0;
				}
				else if ( j < lastCol )
				{
					throw new ArgumentException( ArrayExceptStrings.unsortedIndexSparse );
				}

				lastRow = curRow;

				if ( i > lastRow )
				{
					curRow = i;
				}
				else if ( i < lastRow )
				{
					throw new ArgumentException( ArrayExceptStrings.unsortedIndexSparse );
				}

				( (SparseStorageInt)curArray ).val.Add( v );
				curArray.rowIndx.Add( i );
			}


			protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool b )
			{
				if ( b )
				{
					MakeContig();
				}
			}


			public void Dispose()
			{
				Dispose( true );
				GC.SuppressFinalize( this );
			}
		}







		/// <summary>
		/// Column enumerator class
		/// </summary>
		protected class SparseArrayColumnEnumerator : IEnumerator<ArrayEntry<Int32>>, IEnumerable<ArrayEntry<Int32>>
		{
			private CompressedSparseArray sparseArray;
			private Int32 col;
			private Int32 indx;

			private ArrayEntry<Int32> GetCurrent()
			{
				var ae = new ArrayEntry<Int32>( sparseArray.rowIndx[ indx ], col, sparseArray.val[ indx ] );
				return ae;
			}


			/// <summary>
			/// Init to start of array.
			/// </summary>
			public SparseArrayColumnEnumerator( Int32 colIndex, CompressedSparseArray sa )
			{
				sparseArray = sa;
				col = colIndex;
				Int32[] p = sa.colBegin;
				// The index starts one before the column, so the first MoveNext lands on its first
				// cell.
				indx = p[colIndex] - 1;
			}


			Object IEnumerator.Current
			{
				get
				{
					return GetCurrent();
				}
			}



			/// <summary>
			/// Expose the current enumerator value.
			/// </summary>
			public virtual ArrayEntry<Int32> Current
			{
				[return: MarshalAs (UnmanagedType.Struct)]
				get
				{
					return GetCurrent();
				}
			}


			/// <summary>
			/// Move enumerator to the beginning of the iteration.
			/// </summary>
			public virtual void Reset()
			{
				Int32[] p = sparseArray.colBegin;

				indx = p[col] - 1;
			}


			/// <summary>
			/// Move forward one position.
			/// </summary>
			public virtual Boolean MoveNext()
			{
				indx++;
				Int32[] p = sparseArray.colBegin;
				return ( indx < p[ col + 1 ] );
			}


			/// <summary>
			/// Standard enumerator.
			/// </summary>
			public virtual IEnumerator GetEnumeratorObj()
			{
				return this;
			}


			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumeratorObj();
			}


			/// <summary>
			/// Enumerator for element access.
			/// </summary>
			public virtual IEnumerator<ArrayEntry<Int32>> GetEnumerator()
			{
				return this;
			}

			/// <param name="b">called from Dispose()</param>
			protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool b )
			{
			}

			public void Dispose()
			{
				Dispose( true );

				GC.SuppressFinalize( this );
			}
		}

		/// <summary>
		/// Enumerator of the elements in one row of this matrix.
		/// </summary>
		protected class SparseArrayRowEnumerator : IEnumerator<ArrayEntry<Int32>>, IEnumerable<ArrayEntry<Int32>>
		{
			private CompressedSparseArray sparseArray;
			private Int32 row;
			private Int32 col;
			private Int32 indx;


			/// <summary>
			/// Init to start of array.
			/// </summary>
			public SparseArrayRowEnumerator( Int32 rowIndex, CompressedSparseArray sa )
			{
				sparseArray = sa;

				col = -1;
				row = rowIndex;
			}


			Object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			/// <summary>
			/// Expose the current enumerator value.
			/// </summary>
			public virtual ArrayEntry<Int32> Current
			{
				[return: MarshalAs (UnmanagedType.Struct)]
				get
				{
					var ae = new ArrayEntry<Int32>( row, col, sparseArray.val[ indx ] );
					return ae;
				}
			}

			/// <summary>
			/// Move enumerator to the beginning of the iteration.
			/// </summary>
			public virtual void Reset()
			{

				col = -1;
			}


			/// <summary>
			/// Move forward one position.
			/// </summary>
			public virtual Boolean MoveNext()
			{
				// Each step moves to the next column that has a stored cell in this row, searching
				// by binary search.
				Int32 colRef;

				indx = -1;

				colRef = col;
				do
				{
					col = colRef + 1;

					colRef = col;

					if ( colRef >= sparseArray.size1 )
					{
						return false;
					}

					CompressedSparseArray sp;
					Int32 strt;
					Int32[] col_begin;
					col_begin = ( sp = sparseArray ).colBegin;

					strt = col_begin[ colRef ];
					indx = sp.rowIndx.BinarySearch( strt, col_begin[ colRef + 1 ] - strt , row, null );
				} while ( indx < 0 );

				return ( indx >= 0 );
			}


			/// <summary>
			/// Standard enumerator.
			/// </summary>
			public virtual IEnumerator GetEnumeratorObject()
			{
				return this;
			}


			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumeratorObject();
			}


			/// <summary>
			/// Enumerator for element access.
			/// </summary>
			public virtual IEnumerator<ArrayEntry<Int32>> GetEnumerator()
			{
				return this;
			}

			/// <param name="b"> called from Dispose() </param>
			protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool b )
			{
			}

			public void Dispose()
			{
				Dispose( true );

				GC.SuppressFinalize( this );
			}
		}

		/// <summary>
		/// Array enumerator.
		/// </summary>
		protected class SparseArrayEnumerator : IEnumerator<Int32>
		{
			private Int32 iCurRow;
			private Int32 iCurCol;

			private CompressedSparseArray curArray;


			/// <summary>
			/// Init to start of array.
			/// </summary>
			public SparseArrayEnumerator( CompressedSparseArray arr )
			{
				curArray = arr;
				iCurRow = -1;
				iCurCol = -1;
			}


			/// <summary>
			/// Move enumerator to the beginning of the iteration.
			/// </summary>
			public virtual void Reset()
			{
				iCurRow = -1;
				iCurCol = -1;
			}


			/// <summary>
			/// Move forward one position.
			/// </summary>
			public virtual Boolean MoveNext()
			{
				Int32 row;

				// The first call starts at (0, 0); the enumeration then goes down each column,
				// zeros included.
				if ( iCurRow == -1 && iCurCol == -1 )
				{
					iCurRow = 0;
					iCurCol = 0;
				}
				else 
				{
					row = iCurRow;
					Int32 y = curArray.size0 - 1;
					if ( row == y )
					{
						iCurCol = iCurCol  + 1;
						iCurRow = 0;
					}
					else
					{
						iCurRow = row + 1;
					}
				}

				return ( iCurCol < curArray.size1 );
			}


			/// <summary>
			/// Expose current enumerator value.
			/// </summary>
			public virtual Int32 Current
			{
				get
				{
					return curArray.Get( iCurRow, iCurCol );
				}
			}


			object IEnumerator.Current
			{
				get
				{
					return curArray.Get( iCurRow, iCurCol );
				}
			}


			/// <param name="b">called from Dispose()</param>
			protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool b )
			{
			}

			public void Dispose()
			{
				Dispose( true );

				GC.SuppressFinalize( this );
			}
		}

		/// <summary>
		/// Row enumerator.
		/// </summary>
		protected class RowEnumerator : IEnumerator<IArray<Int32>>, IEnumerable<IArray<Int32>>
		{
			private Int32 iCurRow;
			private Int32 maxCol;
			private IArray<Int32> curArray;


			public RowEnumerator( IArray<Int32> arr )
			{
				maxCol = arr.size1 - 1;
				curArray = arr;
				iCurRow = -1;
			}

			/// <summary>
			/// Move enumerator to the beginning of the iteration.
			/// </summary>
			public virtual void Reset()
			{
				iCurRow = -1;
			}

			/// <summary>
			/// Move forward one position.
			/// </summary>
			public virtual Boolean MoveNext()
			{
				iCurRow++;

				return ( iCurRow < curArray.size0 );
			}


			Object IEnumerator.Current
			{
				get
				{
					Int32 curRow;

					curRow = iCurRow;

					// Each row is returned as a new sparse copy made from a slice.
					return curArray.GetSliceDeep( curRow, curRow, 0, maxCol );
				}
			}


			/// <summary>
			/// Expose current enumerator value.
			/// </summary>
			public virtual IArray<Int32> Current
			{
				[return: MarshalAs (UnmanagedType.Struct)]
				get
				{
					Int32 curRow;

					curRow = iCurRow;

					return curArray.GetSliceDeep( curRow, curRow, 0, maxCol );
				}
			}


			/// <summary>
			/// Standard enumerator.
			/// </summary>
			public virtual IEnumerator GetEnumeratorObj()
			{
				return this;
			}


			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumeratorObj();
			}

			/// <summary>
			/// Enumerator for element access.
			/// </summary>
			public virtual IEnumerator<IArray<Int32>> GetEnumerator()
			{
				return this;
			}

			/// <param name="b">called from Dispose()</param>
			protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool b )
			{
			}

			public void Dispose()
			{
				Dispose( true );

				GC.SuppressFinalize( this );
			}
		}

		/// <summary>
		/// Column enumerator.
		/// </summary>
		protected class ColEnumerator : IEnumerator<IArray<Int32>>, IEnumerable<IArray<Int32>>
		{
			private Int32 maxRow;
			private Int32 iCurCol;
			private IArray<Int32> curArray;


			public ColEnumerator( IArray<Int32> arr )
			{
				curArray = arr;
				maxRow = arr.size0 - 1;
				iCurCol = -1;
			}


			/// <summary>
			/// Move enumerator to the beginning of the iteration.
			/// </summary>
			public virtual void Reset()
			{
				iCurCol = -1;
			}


			/// <summary>
			/// Move forward one position.
			/// </summary>
			public virtual Boolean MoveNext()
			{
				iCurCol++;

				return ( iCurCol < curArray.size1 );
			}


			Object IEnumerator.Current
			{
				get
				{
					Int32 curCol;

					curCol = iCurCol;

					return curArray.GetSliceDeep( 0, maxRow, curCol, curCol );
				}
			}

			/// <summary>
			/// Expose current enumerator value.
			/// </summary>
			public virtual IArray<Int32> Current
			{
				[return: MarshalAs (UnmanagedType.Struct)]
				get
				{
					Int32 curCol;

					curCol = iCurCol;

					return curArray.GetSliceDeep( 0, maxRow, curCol, curCol );
				}
			}


			/// <summary>
			/// Standard enumerator.
			/// </summary>
			public virtual IEnumerator GetEnumeratorObj()
			{
				return this;
			}


			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumeratorObj();
			}


			/// <summary>
			/// Enumerator for element access.
			/// </summary>
			public virtual IEnumerator<IArray<Int32>> GetEnumerator()
			{
				return this;
			}

			/// <param name="b">called from Dispose()</param>
			protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool b )
			{
			}

			public void Dispose()
			{
				Dispose( true );

				GC.SuppressFinalize( this );
			}
		}

		/// <summary>
		/// Enumerator of the stored elements of the array.
		/// </summary>
		protected class SparseArrayElementEnumerator : IEnumerator<ArrayEntry<Int32>>, IEnumerable<ArrayEntry<Int32>>
		{
			private CompressedSparseArray sparseArray;
			private Int32 col;
			private Int32 indx;

			private ArrayEntry<Int32> GetCurrent()
			{
				var ae = new ArrayEntry<Int32>( sparseArray.rowIndx[ indx ], col, sparseArray.val[ indx ] );
				return ae;
			}


			/// <param name="sa">sparse array to enumerate</param>
			public SparseArrayElementEnumerator( CompressedSparseArray sa )
			{
				sparseArray = sa;
				indx = -1;
				col = 0;
			}


			Object IEnumerator.Current
			{
				get
				{
					return GetCurrent();
				}
			}



			/// <summary>
			/// Expose the current enumerator value.
			/// </summary>
			public virtual ArrayEntry<Int32> Current
			{
				[return: MarshalAs (UnmanagedType.Struct)]
				get
				{
					return GetCurrent();
				}
			}


			/// <summary>
			/// Move enumerator to the beginning of the iteration.
			/// </summary>
			public virtual void Reset()
			{
				indx = -1;
				col = 0;
			}


			/// <summary>
			/// Move forward one position.
			/// </summary>
			public virtual Boolean MoveNext()
			{
				indx++;

				Int32 cellIndex;

				cellIndex = indx;

				if ( cellIndex >= sparseArray.CountCells )
				{
					return false;
				}

				Int32 curCol;

				curCol = col;
				CompressedSparseArray sp;
				// Skips columns whose range ends at or before the current cell, which includes
				// empty columns.
				if ( ( sp = sparseArray ).colBegin[curCol + 1] <= cellIndex )
				{
					Int32 j;
					j = curCol;

					do
					{
						j = j + 1;
						col = j;

					} while ( sparseArray.colBegin[col + 1] <= indx );
				}

				return ( col < sp.size1 );
			}


			/// <summary>
			/// Standard enumerator.
			/// </summary>
			public virtual IEnumerator GetEnumeratorObj()
			{
				return this;
			}


			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumeratorObj();
			}

			/// <summary>
			/// Enumerator for element access.
			/// </summary>
			public virtual IEnumerator<ArrayEntry<Int32>> GetEnumerator()
			{
				return this;
			}

			/// <param name="b">called from Dispose()</param>
			protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool b )
			{
			}

			public void Dispose()
			{
				Dispose( true );

				GC.SuppressFinalize( this );
			}

		}

		#endregion		/*				End of class defs of enumerators							*/

	}
}
