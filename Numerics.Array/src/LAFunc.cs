/*
 * Holds an empty internal class whose private constructor stops outside code creating instances.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace Numerics.Array
{
  internal class LAFunc
  {
    
    #region  Default Private Constructor to Prevent Instance Creation
    private LAFunc()
    {
    }
    #endregion
    
  }
}
