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
		#region Element enumerators and related functions


		/// <summary>
		/// Get the enumerator of rows of the array.
		/// </summary>
		public virtual IEnumerable<IArray<Int32>> Rows
		{
			get
			{
				return new RowEnumerator( this );
			}
		}


		/// <summary>
		/// Get the enumerator of columns of the array.
		/// </summary>
		public virtual IEnumerable<IArray<Int32>> Cols
		{
			get
			{
				return new ColEnumerator( this );
			}
		}

		
		/// <summary>
		/// Get the enumerator of the stored elements of the array.
		/// </summary>
		public virtual IEnumerable<ArrayEntry<Int32>> Elements
		{
			get
			{
				return new SparseArrayElementEnumerator( this );
			}
		}

		/// <summary>
		/// Enumerate the elements in a column of the matrix.
		/// </summary>
		public virtual IEnumerable<ArrayEntry<Int32>> ColumnElements( Int32 colidx )
		{

			CheckColIndex( colidx );

			return new SparseArrayColumnEnumerator( colidx, this );
		}

		/// <summary>
		/// Enumerate the elements in a row of the matrix.
		/// </summary>
		public virtual IEnumerable<ArrayEntry<Int32>> RowElements( Int32 rowidx )
		{

			CheckRowIndex( rowidx );

			return new SparseArrayRowEnumerator( rowidx, this );
		}


		/// <summary>
		/// Enumeration along a dimension is not supported.
		/// </summary>
		public virtual IEnumerable<IArray<Int32>> AlongDim( Int32 dim )
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Standard enumerator of value elements.
		/// </summary>
		public virtual IEnumerator<Int32> GetEnumerator()
		{
			return new SparseArrayEnumerator( this );

		}

		/// <summary>
		/// Standard object enumerator.
		/// </summary>
		public virtual IEnumerator GetEnumeratorObj()
		{
			return new SparseArrayEnumerator( this );
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumeratorObj();
		}

		#endregion		/*				End of "Element enumerators and related functions" #Region						*/

	}
}
