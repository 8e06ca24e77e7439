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
		#region Element-wise and row-wise functions

		/// <summary>
		/// Synchronization is not supported.
		/// </summary>
		public virtual object SyncRoot
		{
			get
			{
				return this;
			}
		}


		/// <summary>
		/// Thread synchronization is not supported.
		/// </summary>
		public virtual bool IsSynchronized
		{
			[return:
			MarshalAs (UnmanagedType.U1)]
			get
			{
				return false;
			}
		}


		/// <summary>
		/// Copy from this collection into a user supplied linear array.
		/// </summary>
		void ICollection.CopyTo( System.Array arr, Int32 startIndex )
		{
			throw new NotImplementedException( ArrayExceptStrings.supportedOnly1D );
		}



		/// <summary>
		/// The array has a fixed size hence this method is not implemented.
		/// </summary>
		public virtual Int32 Add( Object val )
		{
			throw new NotImplementedException( ArrayExceptStrings.notImpl );
		}


		/// <summary>
		/// Set all elements in array to default value;
		/// This method is not implemented.
		/// </summary>
		public virtual void Clear()
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// Test for existence of a particular element.
		/// Since this is a 2-d array.
		/// </summary>
		[return:
		MarshalAs (UnmanagedType.U1)]
		bool IList.Contains( Object val )
		{
			throw new NotImplementedException( ArrayExceptStrings.supportedOnly1D );
		}


		/// <remarks>Array consists of two dimensions, hence Item comes from Get( Int32 i, Int32 j ).</remarks>
		Object IList.this[ Int32 index ]
		{
			get
			{
				throw new NotImplementedException( ArrayExceptStrings.supportedOnly1D );
			}
			set
			{
				throw new NotImplementedException( ArrayExceptStrings.supportedOnly1D );
			}
		}


		/// <summary>
		/// Inverse lookup of value; does not make much sense on a 2-d array.
		/// </summary>
		public virtual Int32 IndexOf( Object val )
		{
			throw new NotImplementedException( ArrayExceptStrings.supportedOnly1D );
		}


		/// <summary>
		/// This method is not implemented since the collection is fixed size.
		/// </summary>
		public virtual void Insert( Int32 index, Object val )
		{
			throw new NotImplementedException( ArrayExceptStrings.notImpl );
		}

		/// <summary>
		/// This method is not implemented since the collection is fixed size.
		/// </summary>
		public virtual void Remove( Object val )
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// This method is not implemented since the collection is fixed size.
		/// </summary>
		public virtual void RemoveAt( Int32 index )
		{
			throw new NotImplementedException( ArrayExceptStrings.notImpl );
		}

		/// <summary>
		/// The amount of data stored in this collection.
		/// </summary>
		public virtual Int32 Count
		{
			// Count is the number of logical elements, zeros included, and not the number of
			// stored cells.
			get
			{
				/* cannot rely on a maintained physical count because deflation can remove elements and change size */
				return size0 * size1;
			}
		}


		/// <summary>
		/// It may be insertable into; operations of this nature should be restricted.
		/// </summary>
		public virtual bool IsReadOnly
		{
			[return:
			MarshalAs (UnmanagedType.U1)]
			get
			{
				return false;
			}
		}


		/// <summary>
		/// Fixed size since less than zero entries are ignored for insert.
		/// </summary>
		public virtual bool IsFixedSize
		{
			[return:
			MarshalAs (UnmanagedType.U1)]
			get
			{
				return true;
			}
		}

		/// <summary>
		/// This method is not implemented since the collection is fixed size.
		/// </summary>
		void ICollection<Int32>.Add( Int32 val )
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}

		/// <summary>
		/// This method is not implemented since the collection is fixed size.
		/// Zero entries cannot be included in the data array.
		/// </summary>
		void ICollection<Int32>.Clear()
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// Existence of element in collection.
		/// </summary>
		[return:
		MarshalAs (UnmanagedType.U1)]
		public virtual Boolean Contains( Int32 val )
		{
			throw new NotImplementedException( ArrayExceptStrings.supportedOnly1D );
		}


		/// <summary>
		/// Copy from this collection into a user supplied linear array.
		/// </summary>
		public virtual void CopyTo( Int32[] arr, Int32 startIndex )
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}


		/// <summary>
		/// Get index of element.
		/// </summary>
		Int32 IList<Int32>.IndexOf( Int32 val )
		{
			throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
		}


		/// <summary>
		/// This method is not implemented since the collection is fixed size. Zeroes cannot be included.
		/// </summary>
		void IList<Int32>.Insert( Int32 index, Int32 val )
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// This method is not implemented since the collection is fixed size. Zeroes cannot be included.
		/// </summary>
		[return:
		MarshalAs (UnmanagedType.U1)]
		bool ICollection<Int32>.Remove( Int32 val )
		{
			throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}

		/// <summary>
		/// This method is not implemented since the collection is fixed size which excludes zeroes.
		/// </summary>
		void IList<Int32>.RemoveAt( Int32 index )
		{
		   throw new NotImplementedException(ArrayExceptStrings.notImpl);
		}


		/// <summary>
		/// Item access by address. Being a 2-d array only Item[i,j] is meaningful
		/// </summary>
		/// <remarks>Array consists of two dimensions, hence Item comes from Get( Int32 i, Int32 j ).</remarks>
		public virtual Int32 this[ IArrayEntry entry ]
		{
			get
			{
				Int32 row, col;
				row = entry.Row;
				col = entry.Col;
				CheckRowIndex( row );
				CheckColIndex( col );
				return Get( row, col );
			}
			set
			{
				Int32 row, col;
				row = entry.Row;
				col = entry.Col;
				CheckRowIndex( row );
				CheckColIndex( col );
				Set( row, col, value );
			}
		}

		/// <summary>
		/// Item access by address. Being a 2-d array indexers lists must conform to dimension sizes.
		/// </summary>
		/// <remarks>Array consists of two dimensions, hence Item comes from Get( Int32 i, Int32 j ).</remarks>
		public virtual Int32 this[ IList<Int32> indices ]
		{
			get
			{
				// Vectors accept exactly one index; other arrays need exactly two.
				if ( ( sizedim0 == 1 ) || ( sizedim1 == 1 ) )
				{
					if ( indices.Count != 1 )
					{
						throw new ArgumentException( ArrayExceptStrings.indexCountMismatch );
					}

					return this[ indices[ 0 ] ];
				}
				else if ( indices.Count == 2 )
				{
					return this[ indices[ 0 ], indices[ 1 ] ];
				}
				else
				{
					throw new ArgumentException( ArrayExceptStrings.indexCountMismatch );
				}
			}
			set
			{
				if ( ( sizedim0 == 1 ) || ( sizedim1 == 1 ) )
				{
					if ( indices.Count != 1 )
					{
						throw new ArgumentException( ArrayExceptStrings.indexCountMismatch );
					}

					this[ indices[ 0 ] ] = value;
				}
				else if ( indices.Count == 2 )
				{
					this[ indices[ 0 ], indices[ 1 ] ] = value;
				}
				else
				{
					throw new ArgumentException( ArrayExceptStrings.indexCountMismatch );
				}
			}
		}


		/// <summary>
		/// Item access by address. Item is the 1-d element addressed by index j. Element O-address.
		/// </summary>
		/// <remarks>Array consists of two dimensions, hence Item comes from Get( Int32 i, Int32 j ).</remarks>
		public virtual Int32 this[ Int32 idx ]
		{
			get
			{
				if ( ( sizedim0 == 1 ) || ( sizedim1 == 1 ) )
				{
					CheckIndex( idx );
					return ( sizedim0 == 1 ) ? Get( 0, idx ) : Get( idx, 0 );
				}
				else
				{
					throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);
				}
			}
			set
			{
				if ( ( sizedim0 == 1 ) || ( sizedim1 == 1 ) )
				{
					CheckIndex( idx );
					if ( sizedim0 == 1 )
					{ 
						Set( 0, idx, value ); 
					}
					else
					{ 
						Set( idx, 0, value );
					}
				}
				else
				{
					throw new NotImplementedException( ArrayExceptStrings.supportedOnly1D );
				}
			}
		}



		/// <summary>
		/// Item access by address. Item is the 2-d element addressed by index i,j. 0-addressed.
		/// </summary>
		/// <remarks>Array consists of two dimensions, hence Item comes from Get( Int32 i, Int32 j ).</remarks>
		public virtual Int32 this[ Int32 idx0, Int32 idx1 ]
		{
			get
			{
				CheckRowIndex( idx0 );
				CheckColIndex( idx1 );

				return Get( idx0, idx1 );
			}
			set
			{
				CheckRowIndex( idx0 );
				CheckColIndex( idx1 );
				Set( idx0, idx1, value );
			}
		}


		#endregion		/*				End of "Element-wise and row-wise functions" #Region							*/
	}


}
