using System;

namespace Numerics.Array
{
	/// <summary>
	/// A reference-type implementation of a sparse array. Non-zero entries are 
	///	stored according to the compressed column storage scheme. Column indices
	///	are stored along with the nonzero entries of each column.
	/// </summary>
	public partial class CompressedSparseArray : SparseStorageInt, IArray<Int32>
	{


		#region Element Accessor Functions
		/// <summary>
		/// Returns the slot of (i, j), or a negative value whose complement is the insertion point
		/// within the column.
		/// </summary>
		internal Int32 FindIndex( Int32 i, Int32 j )
		{
			Int32 retIndx, tempCol;

			IndexBuffer temp = this.rowIndx;
			Int32[] t = this.colBegin;

			tempCol = t[j];

			retIndx = temp.BinarySearch( tempCol, t[ j + 1 ] - tempCol, i, null );

			return retIndx;
		}

		/// <summary>
		/// For vectors only: the single index runs along whichever dimension is not 1.
		/// </summary>
		internal Int32 Get( Int32 idx )
		{
			if ( sizedim0 == 1 )
			{
				return Get( 0, idx );
			}
			else /* must be sizedim1 == 1 as this was previously checked */
			{
				return Get( idx, 0 );
			}
		}

		/// <summary>
		/// Entries that are not stored read as zero.
		/// </summary>
		internal Int32 Get( Int32 i, Int32 j )
		{

			Int32 retIndx, tempCol;

			IndexBuffer temp = this.rowIndx;
			Int32[] t = this.colBegin;

			tempCol = t[j];

			retIndx = temp.BinarySearch( tempCol, t[ j + 1 ] - tempCol, i, null );

			if ( retIndx >= 0 )
			{
				return val[ retIndx ];
			}
			else
			{
				return 0;
			}
		}


		

		internal void Set( Int32 idx, Int32 val )
		{
			if ( sizedim0 == 1 )
			{
				Set( 0, idx, val );
			}
			else
			{
				Set( idx, 0, val ); 
			}
		}



		/// <summary>
		/// An existing entry is overwritten, even with zero; a missing one is inserted only if the
		/// value is nonzero.
		/// </summary>
		internal void Set( Int32 i, Int32 j, Int32 value )
		{

			
			Int32[] colb = this.colBegin;

			Int32 retIndx, indx, tempCol;

			IndexBuffer tempRow = this.rowIndx;

			tempCol = colb[j];

			retIndx = tempRow.BinarySearch( tempCol, colb[ j + 1 ] - tempCol, i, null );
				

			if ( retIndx >= 0 )
			{
				val[ retIndx ] = value;
			}
			else if ( value != 0 )
			{
				indx = ~retIndx;

				val.Insert( indx, value );
				tempRow.Insert( indx, i );

				// Inserting one cell shifts the start of every later column, and the end slot, by
				// one.
				for ( Int32 cdIndx = ( j + 1 ) ; cdIndx <= sizedim1 ; cdIndx++ )
				{
					colb = this.colBegin;
					colb[ cdIndx ] = colb[ cdIndx ] + 1;
				}
			}
		}	/* end Set method */



		/// <summary>
		/// Column-major cell number; for example, row 2 and column 3 with 4 rows give 14. This can
		/// overflow for very large arrays.
		/// </summary>
		private Int32 GetLocationHash( Int32 i, Int32 j )
		{
			return ( sizedim0 * j + i );
		}

		#endregion		/*				End of "Element Accessor Functions" #Region						*/
	}



}
