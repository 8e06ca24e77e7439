/*
 * Concrete sparse double matrix whose Dispose override passes the same disposing flag to the base
 * class from a finally block after an empty try, so the base call runs on both paths.
 */
using System;

namespace Numerics.Array
{
  /// <summary>
  /// Sparse matrix of doubles.
  /// </summary>
  [Serializable]
  public partial class SparseMatrix4 : SparseDoubleArray
  {
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        try
        {

        }
        finally
        {
          base.Dispose(false);
        }
      }
    }
  }

}
