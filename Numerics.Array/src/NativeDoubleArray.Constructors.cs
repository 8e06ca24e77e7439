using System;
using System.Collections.Generic;

namespace Numerics.Array
{
    /// <summary>
    /// The constructors of the double memory layer and the copies that hand this array's memory
    /// pointer to the storage class.
    /// </summary>
    internal partial class NativeDoubleArray
    {
        #region Ctors
        /// <summary>
        /// An array without memory; the caller points it at a block (views share their source's).
        /// </summary>
        protected NativeDoubleArray()
        {
        }

        protected NativeDoubleArray(int size)
        {
            Init1D(size);
        }

        protected NativeDoubleArray(int size0, int size1)
        {
            Init2D(size0, size1);
        }

        /// <summary>
        /// One or two sizes give the 1-d or 2-d layout, more give an N-d array.
        /// </summary>
        protected NativeDoubleArray(IList<int> sizes)
        {
            if (sizes.Count == 1)
                Init1D(sizes[0]);
            else if (sizes.Count == 2)
                Init2D(sizes[0], sizes[1]);
            else
                InitND(sizes);
        }
        #endregion

        #region Core functions
        unsafe internal double Get(int index0, int index1)
        {
            return base.Get(index0, index1, memPtr);
        }

        unsafe internal void Set(int index0, int index1, double value)
        {
            base.Set(index0, index1, value, memPtr);
        }

        unsafe internal void SetPlus(int index0, int index1, double value)
        {
            base.Set(index0, index1, base.Get(index0, index1, memPtr) + value, memPtr);
        }
        #endregion

        #region Copies
        /// <summary>
        /// Copies this array, in row-major order, into the packed memory of destArray, which has
        /// this array's number of elements.
        /// </summary>
        protected unsafe void CopyDeep(NativeDoubleArray destArray)
        {
            this.CopyDeep(memPtr, destArray, destArray.memPtr);
        }

        /// <summary>
        /// Gives a view its own packed copy of the elements it sees, so it no longer shares
        /// memory with its source.
        /// </summary>
        protected unsafe void DeepenStorage(NativeDoubleArray view)
        {
            NativeMemoryBlock block = new NativeMemoryBlock(view.len, false);
            double* blockPtr = block.MemoryPtr();
            view.CopyPacked(view.memPtr, blockPtr);

            view.shomem = block;
            view.memPtr = blockPtr;
            view.offset = 0;
            view.step0 = 1;
            view.step1 = 1;
            view.minidx0 = 0;
            view.minidx1 = 0;
            if (view.numdim > 2)
            {
                view.MultiDim = new MultiDimIndex((int[])view.MultiDim.sizes.Clone(), view.len);
                view.stride0 = view.MultiDim.strides[0];
                view.stride1 = view.MultiDim.strides[1];
            }
            else
            {
                view.stride0 = view.sizedim1;
                view.stride1 = 1;
            }
        }
        #endregion
    }
}
