/*
 * Writes 64-bit values into SerializationInfo at the smaller of two widths when they fit, and
 * reads them back at full width.
 */
using System;
using System.Runtime.Serialization;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;


namespace Numerics
{
  namespace Array
  {
    internal class IntTSerializer
    {
      internal static Int64 Get(SerializationInfo info, String tag)
      {
        return info.GetInt64(tag);
      }
      
      internal static void Set(SerializationInfo info, String tag, Int64 value)
      {
        // Values that fit Int32 are stored as Int32; Get reads every value with GetInt64.
        if (value >= Int32.MinValue && value <= Int32.MaxValue)
        {
          Int32 t = Convert.ToInt32(value);
          info.AddValue(tag, t);
        }
        else
        {
          info.AddValue(tag, value);
        }
      }

    }

  
    internal class SizeTSerializer
    {
      internal static UInt64 Get(SerializationInfo info, String tag)
      {
        return info.GetUInt64(tag);
      }
      
      internal static void Set(SerializationInfo info, String tag, UInt64 value)
      {
        // 4294967296 is 2^32, so values up to UInt32.MaxValue are stored as UInt32 and larger ones
        // as UInt64.
        if (value <4294967296)
        {
          UInt32 t = Convert.ToUInt32(value);
          info.AddValue(tag, t);
        }
        else
        {
          info.AddValue(tag, value);
        }
      }
      
    }
  }
}
