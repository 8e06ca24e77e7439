using System;

namespace Numerics.Array
{
    /// <summary>
    /// The members of the dense float array that the float decompositions call: the deep copy they
    /// factor, fills, rows, and the managed triangular factorizations and solves (the twins of
    /// DenseMatrix's).
    /// </summary>
    internal partial class DenseSingleArray
    {
        /// <summary>
        /// A packed deep copy of A, which the managed decompositions then factor in place.
        /// </summary>
        internal static DenseSingleArray DeepCopyOf( INumArray<float> A )
        {
            DenseSingleArray dense = A as DenseSingleArray;
            if( dense != null )
            {
                return (DenseSingleArray)dense.CopyDeep();
            }
            return new DenseSingleArray(A);
        }

        internal unsafe float Trace()
        {
            CheckDim();
            float sum = 0.0f;
            for( int i = 0; i < MinDim(); ++i )
            {
                sum += Get( i, i, memPtr );
            }
            return sum;
        }

        /// <summary>
        /// Ones on the main diagonal, zeros elsewhere.
        /// </summary>
        internal unsafe void FillIdentity()
        {
            CheckDim();
            for( int i = 0; i < len; ++i )
            {
                Set( i, 0.0f, memPtr );
            }
            for( int i = 0; i < MinDim(); ++i )
            {
                Set( i, i, 1.0f, memPtr );
            }
        }

        /// <summary>
        /// A copy of one row (a copy, so swapping rows through it works).
        /// </summary>
        internal DenseSingleArray GetRow( int rowIndex )
        {
            return GetRows( new int[] { rowIndex } );
        }

        #region Managed factorizations

        /// <summary>
        /// Factors this symmetric positive definite matrix in place into U with A = U'U, leaving
        /// zeros below the diagonal.
        /// </summary>
        internal unsafe void Cholesky()
        {
            CheckDim();
            int n = sizedim0;
            for( int j = 0; j < n; ++j )
            {
                float d = Get( j, j, memPtr );
                for( int k = 0; k < j; ++k )
                {
                    d -= Get( k, j, memPtr ) * Get( k, j, memPtr );
                }
                if( d <= 0.0f )
                {
                    throw new ArrayNotPositiveDefiniteException( ArrayExceptStrings.isPosDef );
                }
                d = (float)Math.Sqrt( d );
                Set( j, j, d, memPtr );
                for( int i = j + 1; i < n; ++i )
                {
                    float s = Get( j, i, memPtr );
                    for( int k = 0; k < j; ++k )
                    {
                        s -= Get( k, j, memPtr ) * Get( k, i, memPtr );
                    }
                    Set( j, i, s / d, memPtr );
                    Set( i, j, 0.0f, memPtr );
                }
            }
        }

        /// <summary>
        /// Factors this square matrix in place into L (unit lower, below the diagonal) and U with
        /// partial pivoting: step k swaps row k with row pivv[k]. A column whose largest candidate
        /// pivot is at most tolerance in magnitude is left as it is. Returns the sign of the row
        /// permutation (+1 or -1).
        /// </summary>
        internal unsafe int LU( long[] pivv, float tolerance )
        {
            CheckDim();
            int n = sizedim0;
            int sign = 1;
            for( int k = 0; k < n; ++k )
            {
                int p = k;
                for( int i = k + 1; i < n; ++i )
                {
                    if( Math.Abs( Get( i, k, memPtr ) ) > Math.Abs( Get( p, k, memPtr ) ) )
                    {
                        p = i;
                    }
                }
                pivv[k] = p;
                if( p != k )
                {
                    SwapRows( k, p );
                    sign = -sign;
                }
                float pivot = Get( k, k, memPtr );
                if( Math.Abs( pivot ) <= tolerance )
                {
                    continue;
                }
                for( int i = k + 1; i < n; ++i )
                {
                    float factor = Get( i, k, memPtr ) / pivot;
                    Set( i, k, factor, memPtr );
                    for( int j = k + 1; j < sizedim1; ++j )
                    {
                        Set( i, j, Get( i, j, memPtr ) - factor * Get( k, j, memPtr ), memPtr );
                    }
                }
            }
            return sign;
        }

        private unsafe void SwapRows( int row1, int row2 )
        {
            for( int j = 0; j < sizedim1; ++j )
            {
                float t = Get( row1, j, memPtr );
                Set( row1, j, Get( row2, j, memPtr ), memPtr );
                Set( row2, j, t, memPtr );
            }
        }

        /// <summary>
        /// Solves L X = B in place in B, for this lower triangular matrix L.
        /// </summary>
        internal unsafe void ForwardSub( DenseSingleArray B )
        {
            int n = MinDim();
            for( int c = 0; c < B.sizedim1; ++c )
            {
                for( int i = 0; i < n; ++i )
                {
                    float s = B.Get( i, c, B.memPtr );
                    for( int k = 0; k < i; ++k )
                    {
                        s -= Get( i, k, memPtr ) * B.Get( k, c, B.memPtr );
                    }
                    B.Set( i, c, s / Get( i, i, memPtr ), B.memPtr );
                }
            }
        }

        /// <summary>
        /// With the factors of LU: applies the row swaps in pivv to B, then solves L X = B in
        /// place, L being the unit lower triangle of this matrix.
        /// </summary>
        internal unsafe void ForwardSub( DenseSingleArray B, long[] pivv )
        {
            int n = MinDim();
            for( int k = 0; k < n; ++k )
            {
                if( pivv[k] != k )
                {
                    B.SwapRows( k, (int)pivv[k] );
                }
            }
            for( int c = 0; c < B.sizedim1; ++c )
            {
                for( int i = 0; i < n; ++i )
                {
                    float s = B.Get( i, c, B.memPtr );
                    for( int k = 0; k < i; ++k )
                    {
                        s -= Get( i, k, memPtr ) * B.Get( k, c, B.memPtr );
                    }
                    B.Set( i, c, s, B.memPtr );
                }
            }
        }

        /// <summary>
        /// Solves U X = B in place in B, for this upper triangular matrix U.
        /// </summary>
        internal unsafe void BackSub( DenseSingleArray B )
        {
            int n = MinDim();
            for( int c = 0; c < B.sizedim1; ++c )
            {
                for( int i = n - 1; i >= 0; --i )
                {
                    float s = B.Get( i, c, B.memPtr );
                    for( int k = i + 1; k < n; ++k )
                    {
                        s -= Get( i, k, memPtr ) * B.Get( k, c, B.memPtr );
                    }
                    B.Set( i, c, s / Get( i, i, memPtr ), B.memPtr );
                }
            }
        }

        #endregion
    }
}
