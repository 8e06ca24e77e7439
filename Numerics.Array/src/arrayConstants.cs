using System;
using System.Collections.Generic;
using System.Collections;
using System.Numerics;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Globalization;

namespace Numerics.Array
{ 
  internal class  Int32Ops 
  {
    // returns as an integer the biggest value that can be stored in  T
    public static int  MaxTYPEVal()
    {
      return  Int32.MaxValue;
    }

    // returns as an integer the smallest value that can be stored in  t
    public static int  MinTYPEVal()
    {
      return  Int32.MinValue;
    }

    // formats a value for screen display
    public static String FormatVal(int  val)
    {
      // Negative values print with a leading minus and others with a space, so columns line up.
      if (val < (0)) 
        return String.Format(CultureInfo.CurrentCulture,"-{0}", (-val));
      return  String.Format(CultureInfo.CurrentCulture, " {0}",  val);
    }


    // converts the object to an int.  This can be useful for exchange data
    public static int  ConvertVal(Object  o)
    {
      return  Convert.ToInt32(o, CultureInfo.CurrentCulture);
    }

    public static Boolean IsValFinite(int val)
    {
      // Integers have no infinite or NaN values, so this check is not supported here.
      throw new NotImplementedException(ArrayExceptStrings.notImplInt);
    }

    /// <summary>
    /// The tolerance form of the comparison is not supported for integers.
    /// </summary>
    public static Boolean SameValue(int val1, int val2, int relToler, int absToler)
    {
      throw new NotImplementedException();
    }

    public static Boolean SameValue(int val1, int val2)
    {
      return  (val1 == val2);
    }

    public static Boolean GreaterThan(int val1, int val2)
    {
      return  (val1 > val2);
    }

    public static Boolean LessThan(int val1, int val2)
    {
      return (val1 < val2);
    }

    public static Boolean GreaterThanEq(int val1, int val2)
    {
      return  (val1 >= val2);
    }

    public static Boolean LessThanEq(int val1, int val2)
    {
      return  (val1 <= val2);
    }

    /// Find the sum of 2 values
    /// v1 - 1st value
    /// v2 - 2nd value
    /// returns sum of v1 and v2
    public static int Sum(int v1, int v2)
    {
      // Unchecked addition wraps on overflow, e.g. Int32.MaxValue + 1 gives Int32.MinValue.
      return  v1 + v2;
    }
  }

  internal class  SingleOps 
  {
    // returns the biggest value that can be stored in  t
    public static float  MaxTYPEVal()
    {
      return  Single.MaxValue;
    }

    // returns the smallest value that can be stored in  t
    public static float  MinTYPEVal()
    {
      return  Single.MinValue;
    }

    // formats a value for screen display
    public static String FormatVal(float  val)
    {
      // NaN fails val < 0 and takes the space-prefixed branch.
      if (val < (0)) 
        return String.Format(CultureInfo.CurrentCulture, "-{0:F4}", (-val));
      return  String.Format(CultureInfo.CurrentCulture, " {0:F4}",  val);
    }

    // converts the object to a float.  This can be useful for exchange data
    public static float  ConvertVal(Object  o)
    {
      return  Convert.ToSingle(o, CultureInfo.CurrentCulture);
    }

    // checks that the value is neither infinite nor NaN
    public static Boolean IsValFinite(float val)
    {
      return !(Single.IsInfinity(val) || Single.IsNaN(val));
    }
    
    // returns true when two values are the same given their relative tolerance and absolute tolerance
    // if our type is a floating point then it should be the following:
    //    abs(val1 - val2) <= abs(val2) * relToler + absToler 
    // for all other types the default is the following:
    //    val1 == val2
    //The abs function applies if our type is numeric
    public static Boolean SameValue(float val1, float val2, float relToler, float absToler)
    {
      // Tolerance scales with val2 only, so the test is not symmetric: SameValue(1, 2, 0.5, 0) is
      // true but SameValue(2, 1, 0.5, 0) is false.
      float a = Math.Abs((val1 - val2));
      // Any NaN input makes the comparison false.
      return (a <= Math.Abs(val2) * relToler + absToler);
    }

    public static Boolean SameValue(float val1, float val2)
    {
      // Exact comparison; NaN never equals itself here.
      return  (val1 == val2);
    }

    public static Boolean GreaterThan(float val1, float val2)
    {
      return  (val1 > val2);
    }

    public static Boolean LessThan(float val1, float val2)
    {
      return  (val1 < val2);
    }

    public static Boolean GreaterThanEq(float val1, float val2)
    {
      return  (val1 >= val2);
    }

    public static Boolean LessThanEq(float val1, float val2)
    {
      return  (val1 <= val2);
    }

    /// Find the sum of 2 values
    /// v1 - 1st value
    /// v2 - 2nd value
    /// returns sum of v1 and v2
    public static float Sum(float v1, float v2)
    {
      return  v1 + v2;
    }
  }

  internal class  DoubleOps 
  {
    // returns the biggest value that can be stored in  t
    public static double  MaxTYPEVal()
    {
      return  Double.MaxValue;
    }

    // returns the smallest value that can be stored in  t
    public static double  MinTYPEVal()
    {
      return  Double.MinValue;
    }

    // formats a value for screen display
    public static String FormatVal(double  val)
    {
      if (val < (0)) 
        return String.Format(CultureInfo.CurrentCulture, "-{0:F4}", (-val));
      return  String.Format(CultureInfo.CurrentCulture, " {0:F4}",  val);
    }

    // converts the object to a double.  This can be useful for exchange data
    public static double  ConvertVal(Object  o)
    {
      return  Convert.ToDouble(o, CultureInfo.CurrentCulture);
    }

    // checks that the value is neither infinite nor NaN
    public static Boolean IsValFinite(double val)
    {
      return !(Double.IsInfinity(val) || Double.IsNaN(val));
    }
    
    /// <summary>
    /// Same rule as the float version: abs(val1 - val2) &lt;= abs(val2) * relToler + absToler.
    /// </summary>
    public static Boolean SameValue(double val1, double val2, double relToler, double absToler)
    {
      double a = Math.Abs(val1 - val2);
      return (a <= Math.Abs(val2) * relToler + absToler);
    }

    public static Boolean SameValue(double val1, double val2)
    {
      return  (val1 == val2);
    }

    public static Boolean GreaterThan(double val1, double val2)
    {
      return  (val1 > val2);
    }

    public static Boolean LessThan(double val1, double val2)
    {
      return  (val1 < val2);
    }

    public static Boolean GreaterThanEq(double val1, double val2)
    {
      return  (val1 >= val2);
    }

    public static Boolean LessThanEq(double val1, double val2)
    {
      return  (val1 <= val2);
    }

    /// Find the sum of 2 values
    /// v1 - 1st value
    /// v2 - 2nd value
    /// returns sum of v1 and v2
    public static double Sum(double v1, double v2)
    {
      return  v1 + v2;
    }
  }

  internal class  BoolOps 
  {
    // formats a value for screen display
    public static String FormatVal(Boolean val)
    {
      return String.Format(CultureInfo.CurrentCulture, "{0}", val);
    }

    // converts the object to a Boolean.  This can be useful for exchange data
    public static Boolean ConvertVal(Object o)
    {
      return  Convert.ToBoolean(o, CultureInfo.CurrentCulture);
    }

    // Do ORing instead of regular add
    public static Boolean Sum(Boolean v1, Boolean v2)
    {
      // Boolean sum is logical OR, so summing an array reports whether any element is true.
      return (v1 || v2);
    }
  }

  internal class  ObjectOps 
  {
    // formats a value for screen display
    public static String FormatVal(Object val)
    {
      // Null elements print as the text "null" instead of throwing.
      if (val == null) {
        return "null";
        }
      return ( val.ToString() );
    }

    // returns the object unchanged.  This can be useful for exchange data
    public static Object  ConvertVal(Object  o)
    {
      return  o;
    }

    /// v1 - 1st value
    /// v2 - 2nd value
    /// returns v2
    public static Object Sum(Object v1, Object v2)
    {
      // Sum keeps the second value, so folding over an array yields its last element.
      return  v2;
    }
  }

  internal class ComplexOps
  {
    /// <summary>
    /// Display value
    /// </summary>
    public static string FormatVal(Complex val)
    {
      string result2;
      if (val.Real < 0.0)
      {
        object[] v0 = new object[1];
        v0[0] = -val.Real;
        result2 = String.Format(CultureInfo.CurrentCulture,"-{0:F4}",v0);
      }
      else
      {
        object[] v0 = new object[1];
        v0[0] = val.Real;
        result2 = String.Format(CultureInfo.CurrentCulture," {0:F4}",v0);
      }

      // An imaginary part within 1E-8 of zero is treated as zero; trailing spaces pad the output
      // toward the width of the "+x.xxxxj" form.
      if (val.Imaginary > (-1E-8) && val.Imaginary < ( 1E-8))
      {
        return result2 + "        ";
      }

      string result;

      if (val.Imaginary < 0.0)
      {
        object[] v0 = new object[1];
        v0[0] = -val.Imaginary;
        result = String.Format(CultureInfo.CurrentCulture,"{0:F4}",v0);
        result = result2 + "-" + result + "j";
      }
      else
      {
        object[] v0 = new object[1];
        v0[0] = val.Imaginary;
        result = String.Format(CultureInfo.CurrentCulture,"{0:F4}", v0);
        result = result2 + "+" + result + "j";
      }

      return result;
    }

    // converts the object to a complex number; any other number becomes the real part.  This can
    // be useful for exchange data
    public static Complex ConvertVal(Object o)
    {
      if (o is Complex)
        return (Complex)o;
      return new Complex(Convert.ToDouble(o, CultureInfo.CurrentCulture), 0.0);
    }

    /// <summary>
    /// Real and imaginary parts are checked separately, each with its own tolerance components
    /// taken from relToler and absToler.
    /// </summary>
    public static Boolean SameValue(Complex val1, Complex val2, Complex relToler, Complex  absToler)
    {
      var absDelReal = Math.Abs((val1.Real - val2.Real));
      var absDelImg = Math.Abs((val1.Imaginary - val2.Imaginary));
      var absVReal = Math.Abs(val2.Real);
      var absVImg = Math.Abs(val2.Imaginary);
      if (absDelReal <= absToler.Real + absVReal * relToler.Real && absDelImg <= absToler.Imaginary + absVImg * relToler.Imaginary)
      {
        return true;
      }
      return false;
      
    }

    /// <summary>
    /// Complex values are ordered by magnitude, so 3+4j and -5 compare as equal in size.
    /// </summary>
    public static bool GreaterThan(Complex val1, Complex val2)
    {
      return val1.Magnitude > val2.Magnitude;
    }

    public static bool LessThan(Complex val1, Complex val2)
    {
      return val1.Magnitude < val2.Magnitude;
    }

    public static bool GreaterThanEq(Complex val1, Complex val2)
    {
      return val1.Magnitude >= val2.Magnitude;
    }

    public static bool LessThanEq(Complex val1, Complex val2)
    {
      return val1.Magnitude <= val2.Magnitude;
    }
  }

  class StringType
  {

    /// <summary>
    /// Cached once at type load and shared by all callers.
    /// </summary>
    static Type strType = Type.GetType("System.String");
    public static Type GetStringType()
    {
      return strType;
    }
  }

  /// <summary>
  /// Start and Stop ignore arrayLen and return the stored bounds as given.
  /// </summary>
  struct SimpleSlice : ISlice
  {
    int start, stop, step;

    /// <summary>
    /// Two-index form always uses step 1.
    /// </summary>
    public SimpleSlice(int index0, int index1)
    {
      start = index0;
      stop = index1;
      step = 1;
    }

    public SimpleSlice(int start, int stop, int step)
    {
      this.start = start;
      this.stop = stop;
      this.step = step;
    }

    public int Start(int arrayLen)
    {
      return start;
    }

    public int Stop(int arrayLen)
    {
      return stop;
    }

    public int Step()
    {
      return step;
    }

    public Boolean IsNewAxis
    {
      get { return false; }
    }

    public System.Collections.Generic.IList<int> Indices
    {
      // A simple slice carries no explicit index list.
      get { return null; }
    } 

  }

  [Serializable]
  class MultiDimIndex
  {
    /// <summary>
    /// Arrays passed to the first and third constructors are kept by reference, not copied.
    /// </summary>
    internal int[] sizes;
         internal long[] strides; // offset
    internal int[] steps;
    internal int[] minidxs;
    internal long numElements;
    internal Boolean contiguous;

    /// <summary>
    /// Builds row-major strides where the last dimension varies fastest; sizes {2,3,4} give strides
    /// {12,4,1}.
    /// </summary>
    public MultiDimIndex(int[] sizes, long numElements)
    {
      this.sizes = sizes;
      this.numElements = numElements;

      int g = sizes.Length;
      var _strides = new long[g];
      this.strides = _strides;
      var _steps = new int[g];
      this.steps = _steps;
      this.minidxs = new int[g];

      int r = 0;
      while (r < sizes.Length)
      {
        _steps[r] = 1;
        _strides[r] = 1;
        int x = r + 1;
        int z = x;
        while (z < sizes.Length)
        {
          // Multiplication happens in long because _strides[r] is long, so large products do not
          // wrap at Int32.
          _strides[r] = sizes[z] * _strides[r];
          z++;
        }
        r = x;
      }

      // Fresh row-major layout with unit steps and zero minimum indices.
      this.contiguous = true;
    }

    /// <summary>
    /// Deep copy so changes to the copy do not affect md.
    /// </summary>
    public MultiDimIndex(MultiDimIndex md)
    {
      sizes = new int[md.sizes.Length];
      for (var i = 0; i < sizes.Length; i++)
        sizes[i] = md.sizes[i];

      strides = new long[md.strides.Length];
      for (var m = 0; m < strides.Length; m++)
        strides[m] = md.strides[m];

      steps = new int[md.steps.Length];
      for (var n = 0; n < steps.Length; n++)
        steps[n] = md.steps[n];

      minidxs = new int[md.minidxs.Length];
      for(var j=0; j < minidxs.Length; j++)
        minidxs[j] = md.minidxs[j];

      numElements = md.numElements;

      contiguous = md.contiguous;
    }

    public MultiDimIndex(int[] sizes, long[] strides, int[] steps, int[] minidxs, Boolean contiguous)
    {
      this.sizes = sizes;
      this.strides = strides;
      this.steps = steps;
      this.minidxs = minidxs;
      this.contiguous = contiguous;
      this.numElements = 1;
      
      // Product of sizes; stops early once a zero size makes the count zero, and an empty sizes
      // array gives 1.
      long j = 1;
      for (var i = 0; i < sizes.Length; i++)
      {
        if (j == 0) {break;}
        j = j * sizes[i];
      }
      this.numElements = j;
    }
  }

}
