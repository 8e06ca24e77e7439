/*
 * Six generic factories build operation objects by reflection. In each one, the static constructor
 * runs once per closed generic type, looks up a concrete implementation type and caches its
 * parameterless constructor. Create invokes that constructor on every call and casts the new
 * object to InterfType with `as`, so the result is null if the object does not implement
 * InterfType.
 */
using System;
using System.Reflection;

namespace SolraRa.Array
{
  internal static class LinearAlgebraFactory<InterfType> where InterfType : class
  {
    /// <summary>
    /// Each closed type, such as LinearAlgebraFactory&lt;IA&gt; versus
    /// LinearAlgebraFactory&lt;IB&gt;, holds its own cached constructor.
    /// </summary>
    private static ConstructorInfo ctor;

    static LinearAlgebraFactory()
    {
      // This lookup is keyed by the interface type itself, while the other factories key on the
      // element type T.
      Type implType = InterfaceToImplMapLinearAlgebra.ImplTypeFromInterfaceType( typeof( InterfType ) );
      // The empty Type array selects the public parameterless constructor; GetConstructor returns
      // null when the type has none.
      ctor = implType.GetConstructor( new Type[] { } );
    }

    public static InterfType Create()
    {
      // A fresh instance is made per call; the empty argument array matches the parameterless
      // constructor.
      return ctor.Invoke( new object[] { } ) as InterfType;
    }
  }

  //====================================
  // for CArray3, or for arrays, which must implement IArrayOps
  internal static class ArrayOpsFactory<T, InterfType> where InterfType : class
  {
    private static ConstructorInfo ctor;

    static ArrayOpsFactory()
    {
      // T alone picks the implementation; InterfType only decides the cast in Create.
      Type implType = TypeToImplArrayOps.ImplTypeFromDataType( typeof( T ) );
      ctor = implType.GetConstructor( new Type[] { } );
    }

    public static InterfType Create()
    {
      return ctor.Invoke( new object[] { } ) as InterfType;
    }
  }
  //====================================
  // matrix_ops interface and factory
  internal static class MatrixOpsFactory<T, InterfType> where InterfType : class
  {
    private static ConstructorInfo ctor;

    static MatrixOpsFactory()
    {
      // Same pattern as ArrayOpsFactory, using the matrix-ops lookup for T.
      Type implType = TypeToImplMatrixOps.ImplTypeFromDataType( typeof( T ) );
      ctor = implType.GetConstructor( new Type[] { } );
    }

    public static InterfType Create()
    {
      return ctor.Invoke( new object[] { } ) as InterfType;
    }
  }
  //====================================
  // idense_ops interface and factory
  internal static class DenseOpsFactory<T, InterfType> where InterfType : class
  {
    private static ConstructorInfo ctor;

    static DenseOpsFactory()
    {
      Type implType = TypeToImplDenseOps.ImplTypeFromDataType( typeof( T ) );
      ctor = implType.GetConstructor( new Type[] { } );
    }

    public static InterfType Create()
    {
      return ctor.Invoke( new object[] { } ) as InterfType;
    }
  }
  //====================================
  // isparse_matrix_ops interface and factory
  internal static class SparseMatrixOpsFactory<T, InterfType> where InterfType : class
  {
    private static ConstructorInfo ctor;

    static SparseMatrixOpsFactory()
    {
      // Same pattern, using the sparse-matrix-ops lookup for T.
      Type implType = TypeToImplSparseMatrixOps.ImplTypeFromDataType( typeof( T ) );
      ctor = implType.GetConstructor( new Type[] { } );
    }

    public static InterfType Create()
    {
      return ctor.Invoke( new object[] { } ) as InterfType;
    }
  }
  //====================================
  // idense_elementwise_ops interface and factory
  internal static class DenseElementwiseOpsFactory<T, InterfType> where InterfType : class
  {
    private static ConstructorInfo ctor;

    static DenseElementwiseOpsFactory()
    {
      // Same pattern, using the element-ops lookup for T.
      Type implType = TypeToImplDenseElementOps.ImplTypeFromDataType( typeof( T ) );
      ctor = implType.GetConstructor( new Type[] { } );
    }

    public static InterfType Create()
    {
      return ctor.Invoke( new object[] { } ) as InterfType;
    }
  }
}
