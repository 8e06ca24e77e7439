/*
 * Orders values in reverse of their default comparison, so a sort that uses this comparer yields
 * descending order.
 */
using System;
using System.Collections.Generic;

namespace Numerics.Array
{
    internal class SVDComparer<T> : System.Collections.Generic.IComparer<T>
    {
        #region IComparer Members

        public virtual int Compare(T x, T y)
        {
            return System.Collections.Generic.Comparer<T>.Default.Compare(y, x);
        }

        #endregion
    }
}
