using System;
using System.Collections;
using System.Collections.Generic;

namespace Numerics.Array
{
    /// <summary>
    /// Rest of DenseSingleArray: its constructors, the element-wise and comparison helpers its
    /// operators call, the matrix products, and the members of its interfaces the other parts
    /// lack.
    /// </summary>
    internal partial class DenseSingleArray
    {
        /// <summary>
        /// A vector math routine of the MKL wrappers (VMLFunc): r[i] = x[i] op y[i] for n elements.
        /// </summary>
        private unsafe delegate void VectorOp( long n, float* x, float* y, float* r );

        #region constructors

        /// <summary>
        /// An array without memory, for the views that share the memory of another.
        /// </summary>
        internal DenseSingleArray()
        {
        }

        public DenseSingleArray( int length )
        {
            Init1D( length );
        }

        public DenseSingleArray( int size0, int size1 )
            : base( size0, size1, true )
        {
        }

        /// <summary>
        /// One size makes a vector, two a 2-D array, more an N-D array.
        /// </summary>
        public DenseSingleArray( System.Collections.Generic.IList<int> sizes )
        {
            if( sizes.Count == 1 )
            {
                Init1D( sizes[0] );
            }
            else if( sizes.Count == 2 )
            {
                Init2D( sizes[0], sizes[1] );
            }
            else
            {
                InitND( sizes );
            }
        }

        /// <summary>
        /// Copies an array of any element type, converting its values to float.
        /// </summary>
        public DenseSingleArray( IArrayBase input )
        {
            CreateFromArray( input );
        }

        public DenseSingleArray( IArray<float> input )
        {
            DenseSingleArray dense = input as DenseSingleArray;
            if( null != dense )
            {
                CreateFromArrayImpl( dense );
            }
            else
            {
                CreateFromIArray( input );
            }
        }

        public DenseSingleArray( float[] input )
        {
            CreateFromSystemArray1D( input );
        }

        /// <summary>
        /// From nested lists, or from a .NET array of any rank.
        /// </summary>
        public DenseSingleArray( System.Collections.IEnumerable input )
        {
            CreateFromIEnumerable( input );
        }

        public DenseSingleArray( System.Collections.Generic.IEnumerable<float> input )
        {
            CreateFromIEnumerableSameType( input );
        }
        #endregion

        #region IArray members the other parts lack

        public virtual IArray<float> T
        {
            get
            {
                return Transpose();
            }
        }

        public virtual unsafe float[] ToFlatSystemArray()
        {
            return ToFlatSystemArray( memPtr );
        }

        public override unsafe string ToString()
        {
            return CreateString( memPtr );
        }

        /// <summary>
        /// True when other has the same size and the same values.
        /// </summary>
        public virtual bool SameValues( IArray<float> other )
        {
            return ArrayHelpers.SameValues( this, other );
        }

        /// <summary>
        /// The sum of all the elements (FloatStatisticsOps' mean).
        /// </summary>
        public virtual unsafe float Sum()
        {
            float sum = 0.0f;
            for( int i = 0; i < len; ++i )
            {
                sum += Get( i, memPtr );
            }
            return sum;
        }

        /// <summary>
        /// The sum of the elementwise products with an array of as many elements (the decompositions'
        /// inner product of two vectors).
        /// </summary>
        public virtual unsafe float Dot( INumArray<float> other )
        {
            if( other.NumElements != len )
            {
                throw new ArgumentException( ArrayExceptStrings.vectorLengthMismatch );
            }
            float sum = 0.0f;
            for( int i = 0; i < len; ++i )
            {
                sum += Get( i, memPtr ) * other[i];
            }
            return sum;
        }

        /// <summary>
        /// Adds value to the element at (index0, index1) (the sparse-times-dense products).
        /// </summary>
        internal unsafe void SetPlus( int index0, int index1, float value )
        {
            Set( index0, index1, Get( index0, index1, memPtr ) + value, memPtr );
        }

        /// <summary>
        /// Gives a view its own packed copy of its elements.
        /// </summary>
        private static unsafe void DeepenStorage( DenseSingleArray arr )
        {
            DenseSingleArray copy = (DenseSingleArray)arr.CopyDeep();
            arr.shomem = copy.shomem;
            arr.memPtr = copy.memPtr;
            copy.CopyShallow( arr );
        }

        /// <summary>
        /// Gathers the elements named by the index lists of the slices, one slice per dimension.
        /// </summary>
        private unsafe IArray<float> GetSliceEnum( System.Collections.Generic.IList<ISlice> slices )
        {
            long[] strides;
            List<IList<int>> indices = GetSliceIndices( slices, out strides );
            int[] sizes = new int[indices.Count];
            for( int dim = 0; dim < sizes.Length; ++dim )
            {
                sizes[dim] = indices[dim].Count;
            }
            DenseSingleArray ret = new DenseSingleArray( sizes );
            FillArray( indices, strides, memPtr, ret.memPtr );
            return ret;
        }

        private IArray<float> GetSliceEnum( ISlice rowSlice, ISlice colSlice )
        {
            return GetSliceEnum( new ISlice[] { rowSlice, colSlice } );
        }
        #endregion

        #region matrix products

        /// <summary>
        /// this * b into c for a row-major this and a column-major b: the inner loop runs over k
        /// along both.
        /// </summary>
        private unsafe void MultFastOverK( DenseSingleArray b, DenseSingleArray c )
        {
            int m = sizedim0, n = b.sizedim1, kk = sizedim1;
            for( int i = 0; i < m; ++i )
            {
                float* arow = memPtr + offset + i * stride0;
                for( int j = 0; j < n; ++j )
                {
                    float* bcol = b.memPtr + b.offset + j * b.stride1;
                    float sum = 0.0f;
                    for( int k = 0; k < kk; ++k )
                    {
                        sum += arow[k] * bcol[k];
                    }
                    c.memPtr[c.offset + i * c.stride0 + j * c.stride1] += sum;
                }
            }
        }

        /// <summary>
        /// this * b into c for a row-major b: the inner loop runs along a row of b and of c.
        /// </summary>
        private unsafe void MultFastOverM( DenseSingleArray b, DenseSingleArray c )
        {
            int m = sizedim0, n = b.sizedim1, kk = sizedim1;
            for( int i = 0; i < m; ++i )
            {
                for( int k = 0; k < kk; ++k )
                {
                    float aik = memPtr[offset + i * stride0 + k * stride1];
                    float* brow = b.memPtr + b.offset + k * b.stride0;
                    float* crow = c.memPtr + c.offset + i * c.stride0;
                    for( int j = 0; j < n; ++j )
                    {
                        crow[j * c.stride1] += aik * brow[j];
                    }
                }
            }
        }

        /// <summary>
        /// this * b into a column-major c for a column-major this: the inner loop runs down a
        /// column of this and of c.
        /// </summary>
        private unsafe void MultFastOverN( DenseSingleArray b, DenseSingleArray c )
        {
            int m = sizedim0, n = b.sizedim1, kk = sizedim1;
            for( int j = 0; j < n; ++j )
            {
                for( int k = 0; k < kk; ++k )
                {
                    float bkj = b.memPtr[b.offset + k * b.stride0 + j * b.stride1];
                    float* acol = memPtr + offset + k * stride1;
                    float* ccol = c.memPtr + c.offset + j * c.stride1;
                    for( int i = 0; i < m; ++i )
                    {
                        ccol[i * c.stride0] += acol[i] * bkj;
                    }
                }
            }
        }

        /// <summary>
        /// this * b into c for any b, read through its indexer.
        /// </summary>
        private unsafe void MultSlow( INumArray<float> b, DenseSingleArray c )
        {
            int m = sizedim0, n = b.size1, kk = sizedim1;
            for( int i = 0; i < m; ++i )
            {
                for( int j = 0; j < n; ++j )
                {
                    float sum = 0.0f;
                    for( int k = 0; k < kk; ++k )
                    {
                        sum += Get( i, k, memPtr ) * b[k, j];
                    }
                    c.Set( i, j, c.Get( i, j, c.memPtr ) + sum, c.memPtr );
                }
            }
        }

        /// <summary>
        /// A packed copy of x unless it is a packed dense array already.
        /// </summary>
        private static DenseSingleArray Packed( INumArray<float> x )
        {
            DenseSingleArray dense = x as DenseSingleArray;
            if( null != dense && dense.IsContiguous() )
            {
                return dense;
            }
            return new DenseSingleArray( (IArray<float>)x );
        }

        /// <summary>
        /// c = alpha*op(a)*op(b) + beta*c through the BLAS sgemm of the MKL wrappers, on packed
        /// row-major operands (copies where they are views); c is written back if it was copied.
        /// </summary>
        private static unsafe void MultIntoMKL( float alpha, INumArray<float> a, bool transa, INumArray<float> b, bool transb, float beta, DenseSingleArray c, int m, int n, int k )
        {
            DenseSingleArray pa = Packed( a );
            DenseSingleArray pb = Packed( b );
            DenseSingleArray pc = c.IsContiguous() ? c : (DenseSingleArray)c.CopyDeep();
            MKLFunc.MKLFunc_gemm_rm_t( m, n, k, alpha, pa.memPtr + pa.offset, Math.Max( 1, pa.sizedim1 ), transa,
                pb.memPtr + pb.offset, Math.Max( 1, pb.sizedim1 ), transb, beta, pc.memPtr + pc.offset, Math.Max( 1, pc.sizedim1 ) );
            if( pc != c )
            {
                pc.CopyTo( pc.memPtr, c, c.memPtr );
            }
        }
        #endregion

        #region element-wise helpers

        /// <summary>
        /// r = this op b, element by element, for a dense b of the same size; with fast math on
        /// and all three arrays packed the MKL vector routine does it in one call.
        /// </summary>
        private unsafe void ApplyDense( float* a, DenseSingleArray b, float* bp, DenseSingleArray r, float* rp, Func<float, float, float> op, VectorOp fast )
        {
            if( ArrayInternalSettings.GetFastMathEnabled() && IsContiguous() && b.IsContiguous() && r.IsContiguous() )
            {
                fast( len, a + offset, bp + b.offset, rp + r.offset );
                return;
            }
            for( int i = 0; i < len; ++i )
            {
                r.Set( i, op( Get( i, a ), b.Get( i, bp ) ), rp );
            }
        }

        /// <summary>
        /// r = this op b for a 2-D b of any kind, read through its indexer.
        /// </summary>
        private unsafe void ApplyArray( float* a, INumArray<float> b, DenseSingleArray r, float* rp, Func<float, float, float> op )
        {
            for( int i = 0; i < sizedim0; ++i )
            {
                for( int j = 0; j < sizedim1; ++j )
                {
                    r.Set( i, j, op( Get( i, j, a ), b[i, j] ), rp );
                }
            }
        }

        /// <summary>
        /// r = op(this), element by element.
        /// </summary>
        private unsafe void ApplyScalar( float* a, DenseSingleArray r, float* rp, Func<float, float> op )
        {
            for( int i = 0; i < len; ++i )
            {
                r.Set( i, op( Get( i, a ) ), rp );
            }
        }

        /// <summary>
        /// The n1 x n2 result of this op b where a dimension of size 1 of either is repeated.
        /// </summary>
        private unsafe void ApplyBroadcast( float* a, INumArray<float> b, DenseSingleArray r, float* rp, int n1, int n2, Func<float, float, float> op )
        {
            for( int i = 0; i < n1; ++i )
            {
                for( int j = 0; j < n2; ++j )
                {
                    float x = Get( sizedim0 == 1 ? 0 : i, sizedim1 == 1 ? 0 : j, a );
                    float y = b[b.size0 == 1 ? 0 : i, b.size1 == 1 ? 0 : j];
                    r.Set( i, j, op( x, y ), rp );
                }
            }
        }

        private unsafe void ElementMultiplyFast( float* a, DenseSingleArray b, float* bp, DenseSingleArray r, float* rp ) { ApplyDense( a, b, bp, r, rp, ( x, y ) => x * y, VMLFunc.VMLFunc_mul ); }
        private unsafe void ElementDivideFast( float* a, DenseSingleArray b, float* bp, DenseSingleArray r, float* rp ) { ApplyDense( a, b, bp, r, rp, ( x, y ) => x / y, VMLFunc.VMLFunc_div ); }
        private unsafe void AddFast( float* a, DenseSingleArray b, float* bp, DenseSingleArray r, float* rp ) { ApplyDense( a, b, bp, r, rp, ( x, y ) => x + y, VMLFunc.VMLFunc_add ); }
        private unsafe void SubtractFast( float* a, DenseSingleArray b, float* bp, DenseSingleArray r, float* rp ) { ApplyDense( a, b, bp, r, rp, ( x, y ) => x - y, VMLFunc.VMLFunc_sub ); }
        private unsafe void ElementMultiplySlow( float* a, INumArray<float> b, DenseSingleArray r, float* rp ) { ApplyArray( a, b, r, rp, ( x, y ) => x * y ); }
        private unsafe void ElementDivideSlow( float* a, INumArray<float> b, DenseSingleArray r, float* rp ) { ApplyArray( a, b, r, rp, ( x, y ) => x / y ); }
        private unsafe void AddSlow( float* a, INumArray<float> b, DenseSingleArray r, float* rp ) { ApplyArray( a, b, r, rp, ( x, y ) => x + y ); }
        private unsafe void SubtractSlow( float* a, INumArray<float> b, DenseSingleArray r, float* rp ) { ApplyArray( a, b, r, rp, ( x, y ) => x - y ); }
        private unsafe void AddScalar( float* a, float s, DenseSingleArray r, float* rp ) { ApplyScalar( a, r, rp, x => x + s ); }
        private unsafe void SubtractScalar( float* a, float s, DenseSingleArray r, float* rp ) { ApplyScalar( a, r, rp, x => x - s ); }
        private unsafe void MultiplyScalar( float* a, float s, DenseSingleArray r, float* rp ) { ApplyScalar( a, r, rp, x => x * s ); }
        private unsafe void DivideScalar( float* a, float s, DenseSingleArray r, float* rp ) { ApplyScalar( a, r, rp, x => x / s ); }
        private unsafe void RSubtractScalar( float* a, float s, DenseSingleArray r, float* rp ) { ApplyScalar( a, r, rp, x => s - x ); }
        private unsafe void RDivideScalar( float* a, float s, DenseSingleArray r, float* rp ) { ApplyScalar( a, r, rp, x => s / x ); }
        // In place: the result is this array.
        private unsafe void AddInPlaceFast( float* a, DenseSingleArray b, float* bp ) { AddFast( a, b, bp, this, a ); }
        private unsafe void SubtractInPlaceFast( float* a, DenseSingleArray b, float* bp ) { SubtractFast( a, b, bp, this, a ); }
        private unsafe void AddInPlaceSlow( float* a, INumArray<float> b ) { AddSlow( a, b, this, a ); }
        private unsafe void SubtractInPlaceSlow( float* a, INumArray<float> b ) { SubtractSlow( a, b, this, a ); }
        private unsafe void AddScalarInPlace( float* a, float s ) { AddScalar( a, s, this, a ); }
        private unsafe void SubtractScalarInPlace( float* a, float s ) { SubtractScalar( a, s, this, a ); }
        private unsafe void MultiplyScalarInPlace( float* a, float s ) { MultiplyScalar( a, s, this, a ); }
        private unsafe void DivideScalarInPlace( float* a, float s ) { DivideScalar( a, s, this, a ); }
        private unsafe void BroadcastAddSlow( float* a, INumArray<float> b, DenseSingleArray r, float* rp, int n1, int n2 ) { ApplyBroadcast( a, b, r, rp, n1, n2, ( x, y ) => x + y ); }
        private unsafe void BroadcastSubtractSlow( float* a, INumArray<float> b, DenseSingleArray r, float* rp, int n1, int n2 ) { ApplyBroadcast( a, b, r, rp, n1, n2, ( x, y ) => x - y ); }
        private unsafe void BroadcastMultiplySlow( float* a, INumArray<float> b, DenseSingleArray r, float* rp, int n1, int n2 ) { ApplyBroadcast( a, b, r, rp, n1, n2, ( x, y ) => x * y ); }
        private unsafe void BroadcastDivideSlow( float* a, INumArray<float> b, DenseSingleArray r, float* rp, int n1, int n2 ) { ApplyBroadcast( a, b, r, rp, n1, n2, ( x, y ) => x / y ); }
        #endregion

        #region comparison helpers

        /// <summary>
        /// Writes 1 into result where test holds between this array's element and other's
        /// (compared as double), else 0; both are 2-D of the same size.
        /// </summary>
        private unsafe void CompareInto<T>( INumArray<T> other, IndicatorMatrix result, Func<T, double> toDouble, Func<double, double, bool> test )
        {
            for( int i = 0; i < sizedim0; ++i )
            {
                for( int j = 0; j < sizedim1; ++j )
                {
                    result.Set( i, j, test( Get( i, j, memPtr ), toDouble( other[i, j] ) ) ? 1 : 0, result.memPtr );
                }
            }
        }

        /// <summary>
        /// The comparison of every element with a value, as an int array of this array's size.
        /// </summary>
        private unsafe IArray<int> CompareValue( float value, Func<double, double, bool> test )
        {
            IndicatorMatrix ret = numdim <= 2 ? new IndicatorMatrix( sizedim0, sizedim1 ) : new IndicatorMatrix( (IList<int>)Size );
            for( int i = 0; i < len; ++i )
            {
                ret.Set( i, test( Get( i, memPtr ), value ) ? 1 : 0, ret.memPtr );
            }
            return ret;
        }

        /// <summary>
        /// The comparison with an N-D array of the same size of element type double, float or
        /// int.
        /// </summary>
        private unsafe IArray<int> CompareArray( IArrayBase other, Func<double, double, bool> test )
        {
            if( !SameSize( other ) )
            {
                throw new System.ArgumentException( ArrayExceptStrings.arrayMismatch );
            }
            IArray<double> od = other as IArray<double>;
            IArray<float> of = other as IArray<float>;
            IArray<int> oi = other as IArray<int>;
            if( null == od && null == of && null == oi )
            {
                throw new System.NotImplementedException( ArrayExceptStrings.notImplementedType );
            }
            IndicatorMatrix ret = new IndicatorMatrix( (IList<int>)Size );
            MultiDimIndexEnumerator indices = new MultiDimIndexEnumerator( Size, len );
            int i = 0;
            while( indices.MoveNext() )
            {
                IList<int> index = indices.Current;
                double y = null != od ? od[index] : null != of ? of[index] : oi[index];
                ret.Set( i, test( Get( i, memPtr ), y ) ? 1 : 0, ret.memPtr );
                ++i;
            }
            return ret;
        }

        private static bool LT( double x, double y ) { return x < y; }
        private static bool LE( double x, double y ) { return x <= y; }
        private static bool GT( double x, double y ) { return x > y; }
        private static bool GE( double x, double y ) { return x >= y; }
        private static bool EQ( double x, double y ) { return x == y; }
        private static bool NE( double x, double y ) { return x != y; }

        private void CompareLessThan( INumArray<double> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, LT ); }
        private void CompareLessThan( INumArray<float> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, LT ); }
        private void CompareLessThan( INumArray<int> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, LT ); }
        private void CompareLessOrEqual( INumArray<double> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, LE ); }
        private void CompareLessOrEqual( INumArray<float> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, LE ); }
        private void CompareLessOrEqual( INumArray<int> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, LE ); }
        private void CompareGreaterThan( INumArray<double> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, GT ); }
        private void CompareGreaterThan( INumArray<float> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, GT ); }
        private void CompareGreaterThan( INumArray<int> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, GT ); }
        private void CompareGreaterOrEqual( INumArray<double> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, GE ); }
        private void CompareGreaterOrEqual( INumArray<float> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, GE ); }
        private void CompareGreaterOrEqual( INumArray<int> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, GE ); }
        private void CompareEqual( INumArray<double> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, EQ ); }
        private void CompareEqual( INumArray<float> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, EQ ); }
        private void CompareEqual( INumArray<int> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, EQ ); }
        private void CompareNotEqual( INumArray<double> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, NE ); }
        private void CompareNotEqual( INumArray<float> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, NE ); }
        private void CompareNotEqual( INumArray<int> other, IndicatorMatrix result ) { CompareInto( other, result, v => v, NE ); }
        private IArray<int> CompareLessThanScalar( float value ) { return CompareValue( value, LT ); }
        private IArray<int> CompareLessOrEqualScalar( float value ) { return CompareValue( value, LE ); }
        private IArray<int> CompareGreaterThanScalar( float value ) { return CompareValue( value, GT ); }
        private IArray<int> CompareGreaterOrEqualScalar( float value ) { return CompareValue( value, GE ); }
        private IArray<int> CompareEqualScalar( float value ) { return CompareValue( value, EQ ); }
        private IArray<int> CompareNotEqualScalar( float value ) { return CompareValue( value, NE ); }
        private IArray<int> CompareLessThanMultiDim( IArrayBase other ) { return CompareArray( other, LT ); }
        private IArray<int> CompareLessOrEqualMultiDim( IArrayBase other ) { return CompareArray( other, LE ); }
        private IArray<int> CompareGreaterThanMultiDim( IArrayBase other ) { return CompareArray( other, GT ); }
        private IArray<int> CompareGreaterOrEqualMultiDim( IArrayBase other ) { return CompareArray( other, GE ); }
        private IArray<int> CompareEqualMultiDim( IArrayBase other ) { return CompareArray( other, EQ ); }
        private IArray<int> CompareNotEqualMultiDim( IArrayBase other ) { return CompareArray( other, NE ); }
        #endregion
    }
}
