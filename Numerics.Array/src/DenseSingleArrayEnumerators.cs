using System;
using System.Collections;
using System.Collections.Generic;

namespace Numerics.Array
{
    /// <summary>
    /// The values of a DenseSingleArray in row-major order (the last index changing fastest),
    /// read through its layout.
    /// </summary>
    internal class DenseEnumerator : IEnumerator<float>
    {
        protected DenseSingleArray arr;

        protected int index;

        public DenseEnumerator( DenseSingleArray arr )
        {
            this.arr = arr;
            this.index = -1;
        }

        public virtual float Current
        {
            get
            {
                return arr.Get( index );
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public virtual bool MoveNext()
        {
            if( index < arr.NumElements )
            {
                ++index;
            }
            return index < arr.NumElements;
        }

        public virtual void Reset()
        {
            index = -1;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The values of an N-D array whose elements lie one after the other in memory.
    /// </summary>
    internal class ContiguousEnumerator : DenseEnumerator
    {
        public ContiguousEnumerator( DenseSingleArray arr )
            : base( arr )
        {
        }

        public override unsafe float Current
        {
            get
            {
                return arr.memPtr[arr.offset + index];
            }
        }
    }

    /// <summary>
    /// The values of an N-D view with strides of its own.
    /// </summary>
    internal class StridedEnumerator : DenseEnumerator
    {
        public StridedEnumerator( DenseSingleArray arr )
            : base( arr )
        {
        }
    }

    /// <summary>
    /// The rows of a 2-D array, each a view sharing its memory.
    /// </summary>
    internal class RowsEnumerable : IEnumerable<IArray<float>>
    {
        private DenseSingleArray arr;

        public RowsEnumerable( DenseSingleArray arr )
        {
            this.arr = arr;
        }

        public IEnumerator<IArray<float>> GetEnumerator()
        {
            for( int i = 0; i < arr.size0; ++i )
            {
                yield return arr.GetSlice( i, i, 0, arr.size1 - 1 );
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The columns of a 2-D array, each a view sharing its memory.
    /// </summary>
    internal class ColumnsEnumerable : IEnumerable<IArray<float>>
    {
        private DenseSingleArray arr;

        public ColumnsEnumerable( DenseSingleArray arr )
        {
            this.arr = arr;
        }

        public IEnumerator<IArray<float>> GetEnumerator()
        {
            for( int j = 0; j < arr.size1; ++j )
            {
                yield return arr.GetSlice( 0, arr.size0 - 1, j, j );
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The elements of a 2-D array with their row and column, row by row.
    /// </summary>
    internal class ElementsEnumerable2D : IEnumerable<ArrayEntry<float>>
    {
        private DenseSingleArray arr;

        public ElementsEnumerable2D( DenseSingleArray arr )
        {
            this.arr = arr;
        }

        public IEnumerator<ArrayEntry<float>> GetEnumerator()
        {
            for( int i = 0; i < arr.size0; ++i )
            {
                for( int j = 0; j < arr.size1; ++j )
                {
                    yield return new ArrayEntry<float>( i, j, arr[i, j] );
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The elements of an N-D array with their index lists, the last index changing fastest.
    /// </summary>
    internal class ElementsEnumerable : IEnumerable<ArrayEntry<float>>
    {
        private DenseSingleArray arr;

        private MultiDimIndex md;

        public ElementsEnumerable( DenseSingleArray arr, MultiDimIndex md )
        {
            this.arr = arr;
            this.md = md;
        }

        public IEnumerator<ArrayEntry<float>> GetEnumerator()
        {
            MultiDimIndexEnumerator indices = new MultiDimIndexEnumerator( md.sizes, md.numElements );
            while( indices.MoveNext() )
            {
                yield return new ArrayEntry<float>( indices.Current, arr[indices.Current] );
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The views of an array along one dimension: each keeps one index of that dimension and
    /// the whole of every other. md gives the sizes of an N-D array; it is null for a 2-D one.
    /// </summary>
    internal class AlongDimEnumerable : IEnumerable<IArray<float>>
    {
        private DenseSingleArray arr;

        private int[] sizes;

        private int dim;

        public AlongDimEnumerable( DenseSingleArray arr, MultiDimIndex md, int dim )
        {
            this.arr = arr;
            this.sizes = md != null ? md.sizes : arr.Size;
            this.dim = dim;
        }

        public IEnumerator<IArray<float>> GetEnumerator()
        {
            ISlice[] slices = new ISlice[sizes.Length];
            for( int d = 0; d < sizes.Length; ++d )
            {
                slices[d] = new SimpleSlice( 0, sizes[d] - 1 );
            }
            for( int i = 0; i < sizes[dim]; ++i )
            {
                slices[dim] = new SimpleSlice( i, i );
                yield return arr.GetSlice( slices );
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
