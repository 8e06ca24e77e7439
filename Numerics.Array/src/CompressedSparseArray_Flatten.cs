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


		#region Misc

		/// <summary>
		/// Writes this array into arr as a single column, using cell numbers col * rows + row, in
		/// ascending order.
		/// </summary>
		internal void Flatten( CompressedSparseArray arr )
		{
			Int32 j, e;
			Int32[] col_begin = this.colBegin;
			Int32 indx, col_indx;

			SortedInsertor insertor = null;

			CheckDim();

			bool lok = false;

			
			try
			{

				insertor = new CompressedSparseArray.SortedInsertor( arr );

				for ( col_indx = 0 ; col_indx < sizedim1 ; col_indx++ )
				{ 
					j = col_begin[ col_indx ];

					if ( j < col_begin[ col_indx + 1 ] )
					{
						do
						{
							e = rowIndx[ j ];
							indx = sizedim0 * col_indx + e;
					
							// The two-argument Insert does no column bookkeeping; disposing the
							// insertor then fills colBegin from column 0 onward.
							insertor.Insert( indx, val[ j ] );

							j++;

							col_begin = this.colBegin;
						} while ( j < col_begin[ col_indx + 1 ] );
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


		public virtual IArray<Int32> ToDenseArray()
		{
			return this.Densify();
		}


		/// <summary>
		/// The dense array of the same shape (NewDenseArray), with the stored cells written in.
		/// </summary>
		public virtual IArray<Int32> Densify()
		{
			return ArrayHelpers.Densify( NewDenseArray( sizedim0, sizedim1 ), sizedim1, colBegin, rowIndx, val, false );
		}


		#endregion		/*				End of "Misc" #Region						*/
	}
}
