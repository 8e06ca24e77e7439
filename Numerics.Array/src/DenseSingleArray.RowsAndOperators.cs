/*
 * Builds stacked matrices and gives the dense single-precision array its row, column and scalar
 * operations. Both stacking methods follow one pattern. They measure the first input and ask
 * Module1 how many rows or columns each later input adds. They then allocate a fresh memory block,
 * store it in shomem and memPtr, and copy each input in at a running offset. The row and column
 * accessors pass raw memory pointers to lower-level helpers.
 */
namespace Numerics.Array
{
    /// <summary>
    /// Represents a 2-dimensional array of single-precision floating point numbers.
    /// </summary>
    internal partial class DenseSingleArray : FloatArray
    {
        #region internal methods
        /// <summary>
        /// Stacks the inputs top to bottom, and the first input fixes the column width that each
        /// later input is measured against. For example, inputs of 2x3 and 4x3 give d = {2, 4} and
        /// a 6x3 result, with copies starting at rows 0 and 2.
        /// </summary>
        private unsafe void VerticalStack( IArray<float>[] arraysToStack )
        {
            int ind, j, n;
            int[] d;
            IArray<float> a1 = arraysToStack[0];
            MemoryBlock testsho;
            d = new int[arraysToStack.Length];
            int N, size;
            // When this array is flagged as a vector, the first input counts as one row whose
            // width is its Length.
            if( isVector )
            {
                n = 1;
                d[0] = 1;
                size = ( a1 ).Length;
            }
            else
            {
                if( ( a1 ).NumDim != 2 )
                {
                    throw new System.ArgumentException( "Input object is of an invalid size." );
                }
                n = ( a1 ).size0;
                d[0] = n;
                size = ( a1 ).size1;
            }
            // d keeps each input's row count so the copy loop can advance its offset, and n
            // accumulates the total.
            for( j = 1; j < arraysToStack.Length; ++j )
            {
                int a3 = Module1.VerticalStackRows( arraysToStack[j], size );
                d[j] = a3;
                n = n + a3;
            }
            // The block must be allocated and stored before Update runs, because the copies write
            // through memPtr; a zero-size result leaves nothing to copy.
            testsho = new MemoryBlock( this.SizeInit2D( n, size ) );
            this.shomem = testsho;
            this.memPtr = testsho.MemoryPtr();
            if( hasZeroSize )
            {
                return;
            }
            N = 0;
            for( ind = 0; ind < arraysToStack.Length; ++ind )
            {
                this.Update( arraysToStack[ind], N, 0 );
                N = N + d[ind];
            }
        }

        /// <summary>
        /// Places the inputs side by side; here size is the shared row count and d holds each
        /// input's column count.
        /// </summary>
        private unsafe void HorizStack( IArray<float>[] arraysToStack )
        {
            int ind, j, n, m, length;
            int[] d;
            IArray<float> a1 = arraysToStack[0];
            MemoryBlock testsho;
            d = new int[arraysToStack.Length];
            int N, size;
            if( isVector )
            {
                n = 1;
                d[0] = 1;
                size = ( a1 ).Length;
            }
            else
            {
                if( ( a1 ).NumDim != 2 )
                {
                    throw new System.ArgumentException( "Input object is of an invalid size." );
                }
                n = ( a1 ).size1;
                d[0] = n;
                size = ( a1 ).size0;
            }
            for( j = 1; j < arraysToStack.Length; ++j )
            {
                int a3 = Module1.HorizontalStackColumns( arraysToStack[j], size );
                d[j] = a3;
                n = n + a3;
            }
            // With more than one row the result is a size x n matrix filled by column offset;
            // otherwise it is a one-dimensional array of n elements.
            if( size > 1 )
            {
                testsho = new MemoryBlock( this.SizeInit2D( size, n ) );
                this.shomem = testsho;
                this.memPtr = testsho.MemoryPtr();
                if( hasZeroSize )
                {
                    return;
                }
                N = 0;
                for( ind = 0; ind < arraysToStack.Length; ++ind )
                {
                    this.Update( arraysToStack[ind], 0, N );
                    N = N + d[ind];
                }
            }
            else
            {
                testsho = new MemoryBlock( this.SizeInit1D( n ) );
                this.shomem = testsho;
                this.memPtr = testsho.MemoryPtr();
                if( hasZeroSize )
                {
                    return;
                }
                length = 0;
                for( ind = 0; ind < arraysToStack.Length; ++ind )
                {
                    // m is the inclusive last index for this input: lengths 3 and 2 give slices
                    // 0..2 then 3..4, and length ends at 5.
                    m = ( arraysToStack[ind] ).Length + ( length - 1 );
                    this.SetSlice( arraysToStack[ind], length, m, 1 );
                    length = m + 1;
                }
            }
        }
        #endregion

        #region Denormalized arithmetic operators

        /// <summary>
        /// Each scalar operator returns a newly allocated array of the same shape, built by the
        /// matching scalar implementation.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal DenseSingleArray op_Addition( float value )
        {
            return this.AddScalarImpl( value );
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal DenseSingleArray op_Subtraction( float value )
        {
            return this.SubtractScalarImpl( value );
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal DenseSingleArray op_Multiply( float value )
        {
            return this.MultiplyScalarImpl( value );
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal DenseSingleArray op_Division( float value )
        {
            return this.DivideScalarImpl( value );
        }
        #endregion

        /// <summary>
        /// The result keeps this array's row count and has one column per requested index; the
        /// helper copies between the two memory pointers.
        /// </summary>
        internal unsafe DenseSingleArray GetCols( System.Collections.Generic.IList<int> colsToGet )
        {
            DenseSingleArray barray = new DenseSingleArray( this.sizedim0, colsToGet.Count );
            this.GetCols( colsToGet, memPtr, barray, barray.memPtr );
            return barray;
        }

        /// <summary>
        /// Works like GetCols but by rows: one row per requested index, keeping this array's column
        /// count.
        /// </summary>
        internal unsafe DenseSingleArray GetRows( System.Collections.Generic.IList<int> rowsToGet )
        {
            DenseSingleArray barray = new DenseSingleArray( rowsToGet.Count, this.sizedim1 );
            GetRows( rowsToGet, memPtr, barray, barray.memPtr );
            return barray;
        }

        /// <summary>
        /// A DenseSingleArray source exposes its memPtr, which allows the pointer-based copy; any
        /// other IArray goes through the slower interface-based path.
        /// </summary>
        internal unsafe void SetCol( int colIndex, IArray<float> arrayToCopy )
        {
            DenseSingleArray tempArray3 = arrayToCopy as DenseSingleArray;
            if( null != tempArray3 )
            {
                SetColFast( colIndex, this.memPtr, tempArray3, tempArray3.memPtr );
            }
            else
            {
                SetColSlow( colIndex, this.memPtr, arrayToCopy );
            }
        }


        /// <summary>
        /// Uses the same dispatch as SetCol, taking the pointer copy only when the source is a
        /// DenseSingleArray.
        /// </summary>
        internal unsafe void SetRow( int rowIndex, IArray<float> arrayToCopy )
        {
            DenseSingleArray tempArray3 = arrayToCopy as DenseSingleArray;
            if( null != tempArray3 )
            {
                SetRowFast( rowIndex, this.memPtr, tempArray3, tempArray3.memPtr );
            }
            else
            {
                SetRowSlow( rowIndex, this.memPtr, arrayToCopy );
            }
        }

    }

}
