/*
 * Walks every element position of a strided multi-dimensional array, or of two arrays in step, by
 * recursing one dimension at a time and passing the running flat offsets to a callback with a
 * caller-supplied data object. A constructor fixes the sizes and per-dimension strides. A Start
 * method then begins the walk at dimension 0 with offset 0. The last dimension varies fastest. The
 * Bool walks stop at the first callback that returns false, and the reduced walk holds the second
 * offset still along one chosen dimension.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

namespace Numerics.Array
{
  internal class MultiDimEnumer
  {
    /// <summary>
    /// sizes[d] is the element count along dimension d, and strides1[d] and strides2[d] are how far
    /// the first and second offsets move per step along d; the arrays are kept by reference.
    /// </summary>
    int[] sizes;
    long[] strides1;
    long[] strides2;
    int numdim;

    // 1 iterator
    public MultiDimEnumer(int[] sizes, long[] strides1, long[] strides2, Boolean reducedDim)
    {
      // O(1) operation
      System.Diagnostics.Debug.Assert(sizes.Length == strides1.Length);
      // With a reduced dimension the length of the second stride array goes unchecked, and these
      // asserts run only in debug builds.
      if (!reducedDim)
        System.Diagnostics.Debug.Assert(sizes.Length == strides2.Length);

      this.sizes = sizes;
      this.strides1 = strides1;
      this.strides2 = strides2;
      this.numdim = sizes.Length;
    }

    // 2 iterator
    public MultiDimEnumer(int[] sizes1, long[] strides1, int[] sizes2, long[] strides2)
    {
      // O(n) operation
      System.Diagnostics.Debug.Assert(sizes1.Length == strides1.Length);
      System.Diagnostics.Debug.Assert(sizes2.Length == strides2.Length);
      System.Diagnostics.Debug.Assert(sizes1.Length == sizes2.Length);

      this.sizes = sizes1;
      this.strides1 = strides1;
      this.strides2 = strides2;
      this.numdim = sizes1.Length;

      // Unlike the other constructors, this one compares the two shapes in every build and throws
      // at the first dimension whose sizes differ.
      for (int i = 0; i < this.numdim; i++)
      {
        if (sizes1[i] != sizes2[i])
        {
          throw new Exception("Sizes mismatch in MultiDimEnumer");
        }
      }
    }

    // 2 iterator, explicitly (just to make sure the ctor for 2 mdimitors picks the right setting)
    public MultiDimEnumer(int[] sizes, long[] strides1, long[] strides2)
    {
      // O(1) operation
      System.Diagnostics.Debug.Assert(sizes.Length == strides1.Length);
      System.Diagnostics.Debug.Assert(sizes.Length == strides2.Length);

      this.sizes = sizes;
      this.strides1 = strides1;
      this.strides2 = strides2;
      this.numdim = sizes.Length;
    }

    // for masking
    public MultiDimEnumer(int[] sizes, long[] strides)
    {
      // O(1) operation
      System.Diagnostics.Debug.Assert(sizes.Length == strides.Length);

      // No second stride array is set, so only walks that read strides1 fit this instance.
      this.sizes = sizes;
      this.strides1 = strides;
      this.numdim = sizes.Length;
    }

    public void Start1(IterFunc1 f, Object data)
    {
      this.Enumerate1(0, 0, f, data);
    } // Start1

    public Boolean StartBool1(IterFuncBool1 f, Object data)
    {
      return this.EnumerateBool1(0, 0, f, data);
    } // StartBool1

    public void Start2(IterFunc2 f, Object data)
    {
      this.Enumerate2(0, 0, 0, f, data);
    } // Start2

    public void StartWithReducedArray(int reducedDim, IterFunc2 f, Object data)
    {
      this.EnumerateWithReducedArray(0, 0, 0, reducedDim, f, data);
    } // StartWithReducedArray

    public Boolean StartBool2(IterFuncBool2 f, Object data)
    {
      return this.EnumerateBool2(0, 0, 0, f, data);
    } // StartBool2

    public void StartIndex(IterFunc1 f, List<List<int>> indices, Object data)
    {
      // Requires indices to have one list of positions for each dimension.
      this.EnumerateIndex(0, 0, indices, f, data);
    } // StartIndex

    /// <summary>
    /// Visits every combination of the positions listed for each dimension: with indices
    /// {{0,2},{1}} and strides1 {3,1}, f gets 1 and then 7, and an empty list at any dimension
    /// means no call.
    /// </summary>
    private void EnumerateIndex(int dim, int index, List<List<int>> indices, IterFunc1 f, Object data)
    {
      if (dim == this.numdim)
        f(index, data);
      else
      {
        int i = index;
        // Each recursion adds the offset of one position read from indices[dim] to the incoming
        // index.
        for (int j = 0; j < indices[dim].Count; j++)
        {
          i = index + (int)(indices[dim][j] * strides1[dim]);
          EnumerateIndex(dim + 1, i, indices, f, data);
        }
      }
    } // EnumerateIndex


    // !!! Reclursion !!!
    private void Enumerate1(int dim, long index, IterFunc1 f, Object data)
    {
      // For example, sizes {2,3} with strides1 {3,1} give offsets 0,1,2,3,4,5; a zero size
      // anywhere means f is never called.
      if (dim == this.numdim)
        f(index, data);
      else
      {
        long tmpidx = index;
        for (int i = 0; i < sizes[dim]; i++)
        {
          Enumerate1(dim + 1, tmpidx, f, data);
          tmpidx += strides1[dim];
        }
      }
    } // Enumerate1

    // !!! Reclursion !!!
    private void Enumerate2(int dim, long index1, long index2, IterFunc2 f, Object data)
    {
      if (dim == this.numdim)
        f(index1, index2, data);
      else
      {
        long tmpidx1 = index1;
        long tmpidx2 = index2;
        for (int i = 0; i < sizes[dim]; i++)
        {
          Enumerate2(dim + 1, tmpidx1, tmpidx2, f, data);
          tmpidx1 += strides1[dim];
          tmpidx2 += strides2[dim];
        }
      }
    } // Enumerate2

    /// <summary>
    /// For example, sizes {2,3}, strides1 {3,1}, strides2 {1,1} and reducedDim 1 give the pairs
    /// (0,0),(1,0),(2,0),(3,1),(4,1),(5,1), so every element along the reduced dimension maps to
    /// one second offset.
    /// </summary>
    private void EnumerateWithReducedArray(int dim, long index1, long index2, int reducedDim, IterFunc2 f, Object data)
    {
      long tmpidx1 = index1;
      long tmpidx2 = index2;
      long off1 = strides1[dim];
      long off2 = (dim == reducedDim ? 0 : strides2[dim]);
      for (int i = 0; i < sizes[dim]; i++)
      {
        // Calls f directly at the last dimension instead of recursing one level past it as the
        // other walks do.
        if (dim == numdim - 1)
          f(tmpidx1, tmpidx2, data);
        else
        {
          EnumerateWithReducedArray(dim + 1, tmpidx1, tmpidx2, reducedDim, f, data);
        }
        tmpidx1 += off1;
        tmpidx2 += off2;
      }
    } // EnumerateWithReducedArray
    // !!! Reclursion !!!
    private Boolean EnumerateBool1(int dim, long index, IterFuncBool1 f, Object data)
    {
      if (dim == this.numdim)
        return f(index, data);
      else
      {
        long tmpidx = index;
        for (int i = 0; i < sizes[dim]; i++)
        {
          // A false from any deeper call ends the whole walk; true means every visited call
          // returned true, and also covers the case where nothing was visited.
          if (EnumerateBool1(dim + 1, tmpidx, f, data) == false)
            return false;
          tmpidx += strides1[dim];
        }
      }
      return true;
    } // EnumerateBool1

    // !!! Reclursion !!!
    private Boolean EnumerateBool2(int dim, long index1, long index2, IterFuncBool2 f, Object data)
    {
      if (dim == this.numdim)
        return f(index1, index2, data);
      else
      {
        long tmpidx1 = index1;
        long tmpidx2 = index2;
        for (int i = 0; i < sizes[dim]; i++)
        {
          if (EnumerateBool2(dim + 1, tmpidx1, tmpidx2, f, data) == false)
            return false;
          tmpidx1 += strides1[dim];
          tmpidx2 += strides2[dim];
        }
      }
      return true;
    } // EnumerateBool2
  }
}
