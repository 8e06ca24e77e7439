/*
 * Two static generic factories build array instances by reflection. Each public method names a
 * constructor signature as a Type array, finds that public constructor on the implementation type
 * mapped from TYPE, invokes it with the arguments and casts the result to InterfType with as. The
 * dense factory resolves its implementation type once, in a static field. The sparse factory
 * resolves it on every call, because the storage format is part of the lookup. If the object built
 * is not an InterfType, the factory returns null rather than throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace SolraRa.Array
{
    /// <summary>
    /// Creates the dense implementation of an element type (TypeToImplMapDense) through its
    /// public constructors.
    /// </summary>
    internal static class ArrayFactory<TYPE, InterfType> where InterfType : class
    {
        /// <summary>
        /// A static field initializer runs once for each closed pair ArrayFactory&lt;TYPE,
        /// InterfType&gt;, so all dense calls for that pair share one implementation type; an
        /// exception here surfaces as TypeInitializationException on first use.
        /// </summary>
        private static Type implType = TypeToImplMapDense.ImplTypeFromDataType(typeof(TYPE));

        private static InterfType Create(Type[] types, params object[] args)
        {
            // GetConstructor needs an exact match for the parameter types. When none exists it
            // returns null, and Invoke then throws NullReferenceException. An exception thrown
            // inside the constructor arrives wrapped in TargetInvocationException.
            return implType.GetConstructor(types).Invoke(args) as InterfType;
        }

        public static InterfType OneDim(int length)
        {
            return Create(new Type[] { typeof(int) }, length);
        }

        public static InterfType TwoDim(int size0, int size1)
        {
            return Create(new Type[] { typeof(int), typeof(int) }, size0, size1);
        }

        public static InterfType MultiDim(int[] sizes)
        {
            // The int[] goes to the constructor declared with IList<int>, which Invoke accepts
            // because int[] implements IList<int>.
            return Create(new Type[] { typeof(IList<int>) }, sizes);
        }

        public static InterfType FromArray(IArrayBase input)
        {
            return Create(new Type[] { typeof(IArrayBase) }, input);
        }

        public static InterfType FromSameTypeArray(IArray<TYPE> input)
        {
            return Create(new Type[] { typeof(IArray<TYPE>) }, input);
        }

        public static InterfType FromSystemArray1d(TYPE[] input)
        {
            return Create(new Type[] { typeof(TYPE[]) }, input);
        }

        public static InterfType FromSystemArray2d(TYPE[,] input)
        {
            // A 2-D system array goes to the same IEnumerable constructor that FromEnumerable
            // uses; TYPE[,] enumerates its elements in row-major order.
            return Create(new Type[] { typeof(IEnumerable) }, input);
        }

        public static InterfType FromEnumerable(IEnumerable input)
        {
            return Create(new Type[] { typeof(IEnumerable) }, input);
        }

        public static InterfType FromEnumerable1d(IEnumerable<TYPE> input)
        {
            return Create(new Type[] { typeof(IEnumerable<TYPE>) }, input);
        }
    }

    /// <summary>
    /// Creates the sparse implementation of an element type and storage format
    /// (TypeToImplMapSparse) through the constructors that each concrete sparse class has.
    /// </summary>
    internal static class SparseArrayFactory<TYPE, InterfType> where InterfType : class
    {
        private static InterfType Create(SparseStorageFormat storageFormat, Type[] types, params object[] args)
        {
            // The implementation type is looked up here each time, because it depends on
            // storageFormat as well as TYPE.
            Type implType = TypeToImplMapSparse.ImplTypeFromDataType(typeof(TYPE), storageFormat);
            return implType.GetConstructor(types).Invoke(args) as InterfType;
        }

        private static InterfType Create(Type[] types, params object[] args)
        {
            // Overloads without a format pass default(SparseStorageFormat), the enum member whose
            // value is zero.
            return Create(default(SparseStorageFormat), types, args);
        }

        public static InterfType OneDim(int length)
        {
            return Create(new Type[] { typeof(int) }, length);
        }

        public static InterfType TwoDim(int size0, int size1)
        {
            return Create(new Type[] { typeof(int), typeof(int) }, size0, size1);
        }

        public static InterfType FromDenseArray(IArray<TYPE> input)
        {
            return Create(new Type[] { typeof(IArray<TYPE>) }, input);
        }

        public static InterfType FromEnumerable(IEnumerable input)
        {
            return Create(new Type[] { typeof(IEnumerable) }, input);
        }

        public static InterfType OneDimFromLists(IList index0List, IList valueList)
        {
            return Create(new Type[] { typeof(IList), typeof(IList) }, index0List, valueList);
        }

        public static InterfType OneDimFromLists(int size0, IList index0List, IList valueList)
        {
            return Create(new Type[] { typeof(int), typeof(IList), typeof(IList) }, size0, index0List, valueList);
        }

        public static InterfType OneDimFromLists(IList index0List, IList valueList, bool useFastInsert)
        {
            return Create(new Type[] { typeof(IList), typeof(IList), typeof(bool) }, index0List, valueList, useFastInsert);
        }

        public static InterfType OneDimFromLists(int size0, IList index0List, IList valueList, bool useFastInsert)
        {
            return Create(new Type[] { typeof(int), typeof(IList), typeof(IList), typeof(bool) }, size0, index0List, valueList, useFastInsert);
        }

        public static InterfType TwoDimFromLists(IList index0List, IList index1List, IList valueList)
        {
            return Create(new Type[] { typeof(IList), typeof(IList), typeof(IList) }, index0List, index1List, valueList);
        }

        public static InterfType TwoDimFromLists(int size0, int size1, IList index0List, IList index1List, IList valueList)
        {
            return Create(new Type[] { typeof(int), typeof(int), typeof(IList), typeof(IList), typeof(IList) },
                size0, size1, index0List, index1List, valueList);
        }

        public static InterfType TwoDimFromLists(IList index0List, IList index1List, IList valueList, bool useFastInsert)
        {
            return Create(new Type[] { typeof(IList), typeof(IList), typeof(IList), typeof(bool) },
                index0List, index1List, valueList, useFastInsert);
        }

        public static InterfType TwoDimFromLists(int size0, int size1, IList index0List, IList index1List, IList valueList, bool useFastInsert)
        {
            return Create(new Type[] { typeof(int), typeof(int), typeof(IList), typeof(IList), typeof(IList), typeof(bool) },
                size0, size1, index0List, index1List, valueList, useFastInsert);
        }

        public static InterfType OneDimStorageFormat(int size, SparseStorageFormat storageFormat)
        {
            return Create(storageFormat, new Type[] { typeof(int) }, size);
        }

        public static InterfType TwoDimStorageFormat(int size0, int size1, SparseStorageFormat storageFormat)
        {
            return Create(storageFormat, new Type[] { typeof(int), typeof(int) }, size0, size1);
        }

        public static InterfType TwoDimDensityStorageFormat(int size0, int size1, float density, SparseStorageFormat storageFormat)
        {
            // The capacity is density times element count, computed in float and truncated toward
            // zero. For example, 100 by 200 at density 0.05 gives 0.05 × 100 × 200 = 1000.
            int capacity = (int)(density * size0 * size1);
            // The sparse type must have a constructor that takes three ints: rows, columns, then
            // capacity.
            return Create(storageFormat, new Type[] { typeof(int), typeof(int), typeof(int) }, size0, size1, capacity);
        }

        public static InterfType FromStorageFormat(ISparseArray<TYPE> input, SparseStorageFormat storageFormat)
        {
            return Create(storageFormat, new Type[] { typeof(ISparseArray<TYPE>) }, input);
        }

        public static InterfType FromStorageFormat(IArray<TYPE> input, SparseStorageFormat storageFormat)
        {
            return Create(storageFormat, new Type[] { typeof(IArray<TYPE>) }, input);
        }

        public static InterfType FromObjectStorageFormat(object input, SparseStorageFormat storageFormat)
        {
            return Create(storageFormat, new Type[] { typeof(IEnumerable) }, input);
        }

        public static InterfType FromSparseFile(string fileName, SparseFileFormat fileFormat, bool zeroIndexing,
            SparseStorageFormat storageFormat)
        {
            // The instance is created 0 by 0 and then filled by ImportFromFile through its
            // ISparseArray<TYPE> view. If the created type lacks that interface, the cast throws
            // InvalidCastException. If Create returned null, the call throws
            // NullReferenceException.
            InterfType result = Create(storageFormat, new Type[] { typeof(int), typeof(int) }, 0, 0);
            ((ISparseArray<TYPE>)result).ImportFromFile(fileName, fileFormat, zeroIndexing);
            // The object returned is the same instance that ImportFromFile worked on.
            return result;
        }
    }
}
