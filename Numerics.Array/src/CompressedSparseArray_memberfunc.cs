using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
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
		#region Misc methods

		/// <summary>
		/// Create a shallow copy of the array as a virtual type to ease copy overhead.
		/// </summary>
		public virtual IArray<Int32> CopyShallow()
		{
			// The copy shares the value, row and column buffers, so changes made through either
			// array are seen by both.
			ConcreteCompressedSparseArray retMat = new ConcreteCompressedSparseArray();
			retMat.sizedim0 = sizedim0;
			retMat.sizedim1 = sizedim1;
			retMat.val = val;

			
			( (CompressedSparseArray)retMat ).rowIndx = rowIndx;
			( (CompressedSparseArray)retMat ).colBegin = colBegin;

			return retMat;
		}

		/// <summary>
		/// Make a deep copy of the array.
		/// </summary>
		public virtual IArray<Int32> CopyDeep()
		{

			CompressedSparseArray retMat = new ConcreteCompressedSparseArray( (ISparseArray<Int32>)this );

			return retMat;
		}

		/// <summary>
		/// Make a "deep" copy of the source array.
		/// </summary>
		public virtual void Deepen()
		{
			// Deepen gives this array its own copies of buffers that may be shared with a shallow
			// copy.
			IndexBuffer valCopy = new IndexBuffer( val );
			IndexBuffer indxCopy = new IndexBuffer( rowIndx );

			Int32[] col = colBegin;
			Int32[] colAcp = new Int32 [ col.Length ];
			
			col.CopyTo( colAcp, 0 ); 

			val = valCopy;
			rowIndx = indxCopy;
			colBegin = colAcp;
		}

		/// <summary>
		///  Return a "deep" copied transpose of the array.
		/// </summary>
		public virtual IArray<Int32> TransposeDeep()
		{

			// This is a counting-sort transpose: each source row becomes a column of the result.
			ConcreteCompressedSparseArray retMat = new ConcreteCompressedSparseArray( sizedim1, sizedim0, CountCells + 131071 & ~131071 );

			Int32 indx;
			Int32 i, j;
			Int32[] colb;
			Int32[] buf = new Int32 [ sizedim0 ];

			Int32 curIndx;

			Int32 numCells = CountCells;


			// The result's buffers are filled with placeholders first, so entries can be written
			// at any position.
			for ( j = 0 ; j < numCells ; j++ )
			{ 
				( (CompressedSparseArray)retMat ).rowIndx.Add( 0 );
				( (SparseStorageInt)retMat ).val.Add( 0 );
				buf[ rowIndx[ j ] ]++;
			}

			curIndx = 0;
			for ( j = 0 ; j < sizedim0 ; j++ )
			{
				( (CompressedSparseArray)retMat ).colBegin[ j ] = curIndx;
				curIndx += buf[ j ];
				// buf now holds each destination column's next free slot.
				buf[ j ] = retMat.colBegin[ j ];
			}

			( (CompressedSparseArray)retMat ).colBegin[ sizedim0 ] = curIndx;

			for ( i=0 ; i<sizedim1 ; i++) 
			{
				colb = colBegin;
				indx = colb[i];

				if ( indx < colb[i+1] ) 
				{
					do 
					{ 
						// Source columns are walked in order, so rows within each result column
						// come out ascending.
						Int32 tmp_row = buf[ rowIndx[ indx ] ];

						buf[ rowIndx[ indx ] ]++;

						( (CompressedSparseArray)retMat ).rowIndx[ tmp_row ] = i;
						( (SparseStorageInt)retMat ).val[ tmp_row ] = val[ indx ];

						indx++; 
						colb = colBegin;
					} while(indx < colb[i+1]);
				}
			}

			return retMat;
		}

		/// <summary>
		/// Transpose property of class interface and all arrays.
		/// </summary>
		public virtual IArray<Int32> T
		{
			get
			{
				return TransposeDeep();
			}
		}

		/// <summary>
		/// Transpose of this array; shallow
		/// </summary>
		public virtual IArray<Int32> Transpose()
		{
			throw new NotImplementedException( ArrayExceptStrings.supportedOnlyDense );
		}


		/// <summary>
		/// Get row vector of diagonal elements of the matrix.
		/// </summary>
		public virtual IArray<Int32> Diagonal
		{
			get
			{
				Int32 cdIndex;

				SortedInsertor insertor = null;

				// An array with no rows or no columns returns an empty 0 by 0 matrix.
				if ( sizedim0 == 0 || sizedim1 == 0 )
				{
					return new ConcreteCompressedSparseArray( 0, 0 );
				}

				CheckDim();

				Int32 newdimension = ( ( sizedim0 < sizedim1 ) ? sizedim0 : sizedim1 );

				var resDiag = new ConcreteCompressedSparseArray( newdimension, 1 );

				bool lok = false;

				try
				{

					insertor = new CompressedSparseArray.SortedInsertor( resDiag );

					for ( cdIndex = 0 ; cdIndex < newdimension ; cdIndex++ )
					{
						// Zeros are passed to the insertor too, and Insert stores them, so the
						// result may hold explicit zeros.
						insertor.Insert( cdIndex, 0, this[ cdIndex, cdIndex ] );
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

				return resDiag;
			}
			set
			{
				CheckDim();

				Int32 newdimension;

				newdimension = ( ( sizedim0 < sizedim1 ) ? sizedim0 : sizedim1 );

				// The value must be a vector with exactly min(rows, cols) elements.
				if ( ( ( value.size0 == 1 ) || ( value.size1 == 1 ) ) && ( value.Length == newdimension ) )
				{
					Int32 cdIndex, colStart, indx;
					Int32 diagValue;
					Int32[] col;

					IndexBuffer rowIndices;

					for ( cdIndex = 0 ; cdIndex < newdimension ; cdIndex++ )
					{
						diagValue = value[ cdIndex ];

						col = colBegin;

						colStart = col[cdIndex];

						rowIndices = rowIndx;

						Int32 suchIP = rowIndices.BinarySearch( colStart, col[ cdIndex + 1 ] - colStart, cdIndex, null );

						if ( suchIP >= 0 )
						{
							val[ suchIP ] = diagValue;
						}
						else if ( diagValue != 0 )
						{
							indx = ~suchIP;

							val.Insert( indx , diagValue );
							rowIndices.Insert( indx, cdIndex );

							// After inserting a diagonal cell, every later column start moves up
							// by one.
							for ( Int32 laterCol = cdIndex + 1 ; laterCol <= sizedim1 ; laterCol++ )
							{
								col = colBegin;
								col[laterCol] = col[laterCol] + 1;
							}
						}
					}
				}
				else
				{
					throw new ArgumentException( ArrayExceptStrings.diagonalMismatch );
				}
			}
		}


		/// <summary>
		/// Deep convert to a matrix of like-typed elements.
		/// </summary>
		public virtual Int32[,] ToSystemArray()
		{
			CheckDim();

			int x = 0;
			Int32 j, i1;
			Int32[] col_begin;
			Int32[ , ] anarr;

			anarr = new Int32 [ sizedim0, sizedim1 ];

			for ( j=0 ; j < sizedim1 ; j++)
			{
				col_begin = colBegin;

				i1 = col_begin[j];

				if ( i1 < col_begin[j + 1] )
				{
					do
					{
						x = rowIndx[ i1 ];

						anarr[ x, j ] = val[ i1 ];

						i1++;

						col_begin = colBegin;
					} while( i1 < col_begin[ j + 1 ] );
				}
			}

			return anarr;
		}


		/// <summary>
		/// Deep flattened (1-dim 0-low) convert to a matrix of like-typed elements.
		/// </summary>
		public virtual Int32[] ToFlatSystemArray()
		{
			CheckDim();

			Int32 hash1;
			Int32 j, i1;
			Int32[] col_begin;

			Int32 sd1 = sizedim1;

			Int32[] a = new Int32 [ sizedim0 * sd1 ];

			for( j=0; j < sd1; j++)
			{
				// Flat positions are column-major: the element at (r, c) lands at index rows * c +
				// r.
				hash1 = sizedim0 * j;

				col_begin = colBegin;

				i1 = col_begin[j];

				if ( i1 < col_begin[ j + 1 ] )
				{
					do
					{
						Int32 tex = rowIndx[ i1 ] + hash1;

						a[ tex ] = val[ i1 ];

						i1++;
						
						col_begin = colBegin;
					} while(i1 < col_begin[j+1]);
				}
			}

			return a;
		}


		/// <summary>
		/// Deep convert arary to row vector in memory.
		/// </summary>
		public virtual IArray<Int32> ToVector()
		{
			IArray<Int32> retVector = new ConcreteCompressedSparseArray( sizedim1 * sizedim0, 1 );

			Flatten( (CompressedSparseArray)retVector );

			return retVector;
		}


		#endregion		/*				End of "Misc methods" #Region						*/


		#region Disposed Object Handling

		
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool a )
		{
			if ( a )
			{
				try
				{
					DisposeType();
				}
				finally
				{ 
					base.Dispose(true);
				}
            
			}
			else
			{
				try
				{

				}
				finally
				{
					base.Dispose( false );
				}
            
			}
		}

		#endregion

	}
}
