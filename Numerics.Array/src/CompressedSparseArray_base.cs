using System;
using System.Collections.Generic;
using System.Text;


namespace Numerics.Array
{
	/// <summary>
	/// A reference-type implementation of a sparse array. Non-zero entries are 
	///	stored according to the compressed column storage scheme. Column indices
	///	are stored along with the nonzero entries of each column.
	/// </summary>
	public partial class CompressedSparseArray : SparseStorageInt, IArray<Int32>
	{
		#region Members
		/// <summary>
		/// Row index of each stored cell, in column-major order and ascending within each column,
		/// which binary search relies on.
		/// </summary>
		internal IndexBuffer rowIndx;


		/// <summary>
		/// For a sparse array in compressCol format this is one longer than
		/// the number of columns. Its purpose is to dereference the subsequent
		/// rowIndx and val arrays, which have 'size1' many entries for each column.
		/// </summary>
		/// <remark>
		/// Thus the subarray from 'colBegin[ i ]' to 'colBegin[ i + 1]' inclusive
		/// contains the row indices and actual values corresponding to non-zero matrix element
		/// entries in column 'i'.
		/// </remark>
		internal Int32[] colBegin;

		

		#endregion		/*				End of "Members" #Region						*/


		#region Public Methods

		

		/// <summary>
		/// Print the array to a string
		/// </summary>
		public override string ToString()
		{
			Int32 i;

			// With truncation on, up to max_sz rows are printed at the top and the bottom, with a
			// count of the skipped rows between.
			Int32 max_sz = ArrayInternalSettings.GetMaxOutputLength();
			bool truncation = ArrayInternalSettings.GetTruncateMatrixOutput();

			if ( truncation == false )
			{
				max_sz = sizedim0;
			}

			var sb = new StringBuilder();
			sb.Append( "[" );

			for ( i = 0 ; i < Math.Min( max_sz, sizedim0 ) ; i++ )
			{
				BuildRowString( sb, i );
			}

			Int32 rowCount, maxShown;

			maxShown = max_sz * 2;
			rowCount = sizedim0;

			if ( rowCount > maxShown )
			{
				sb.Append( String.Format( " ...{0} rows...\n", rowCount - maxShown ) );
			}

			// When there are at most 2 * max_sz rows, this start is max_sz, so no row is printed
			// twice.
			for ( i = Math.Max( max_sz, sizedim0 - max_sz ) ; i < sizedim0 ; i++ )
			{
				BuildRowString( sb, i );
			}

			sb.Append( "];" );

			return sb.ToString();

		}



		#endregion		/*				End of "Public Methods" #Region					*/



		#region Private and protected methods

		
		private void BuildRowString( StringBuilder sb, Int32 row )
		{      
			Int32 i;

			Int32 max_sz = ArrayInternalSettings.GetMaxOutputLength();
			bool truncation = ArrayInternalSettings.GetTruncateMatrixOutput();

			if ( truncation == false )
			{
				max_sz = sizedim1;
			}

			if ( row != 0 )
			{ 
				sb.Append( " " );
			}

			for ( i = 0 ; i < Math.Min( max_sz, sizedim1 ) ; i++ )
			{
				string val = Int32Ops.FormatVal( Get( row, i ) );

				sb.Append( val + " " );
			}

			Int32 colCount, maxShown;

			maxShown = max_sz * 2;
			colCount = sizedim1;

			if ( colCount > maxShown )
			{
				sb.Append( String.Format( " ...{0} cols... ", colCount - maxShown ) );
			}

			for ( i = Math.Max( max_sz, sizedim1 - max_sz ) ; i < sizedim1 ; i++ )
			{
				string val = Int32Ops.FormatVal( Get( row, i ) );
				sb.Append( val + " " );
			}

			if ( row != sizedim0 - 1 )
			{
				// The trailing space is dropped before the row separator is appended.
				sb.Remove( sb.Length - 1, 1 );
				sb.Append( ";\n" );
			}
			else
			{
				sb.Remove( sb.Length - 1, 1 );
			}
		}


		#endregion		/*				End of "Private and protected methods" #Region						*/
	}
}
