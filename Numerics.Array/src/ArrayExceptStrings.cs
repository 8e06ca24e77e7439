/*
 * Holds the exception message texts of the array and matrix code as plain public static string
 * fields of one internal static class. The storage classes read a field when they build an
 * exception, and they choose the field by the failure that their index checks, size set-up or
 * slicing meets. The fields are not readonly, so assigning to one changes every message built from
 * it afterwards.
 */
using System;

namespace Numerics.Array
{
    /// <summary>
    /// Message texts for the exceptions raised by the array and matrix types. Callers pass these
    /// fields straight to exception constructors, so changing a text changes what users see but not
    /// behaviour.
    /// </summary>
    static class ArrayExceptStrings
    {
        public static System.String arrayOperationTypeOffset = "Incompatible offsets into arrays of given types.";
        public static System.String arrayOperationTypeMismatch = "Types of Arrays not the same.";
        public static System.String ArrayOperationSizeMismatch = "Sizes of Arrays not the same.";
        public static System.String matrixMultiplySizeMismatch = "Sizes of Matricies do not match along the multiplication dimension.";
        public static System.String matrixMultiplyRowMatchRows = "Sizes of arrays do not match.  Perhaps you intended a ColVec-RowVec product?";
        public static System.String matrixMultiplyRowMatchCols = "Sizes of arrays do not match.  Perhaps you intended a Matrix-RowVec product?";
        public static System.String MatrixMultiplyColMatchCols = "Sizes of arrays do not match.  Perhaps you intended a RowVec-ColVec product?";
        public static System.String MatrixMultiplyColMatchRows = "Sizes of arrays do not match.  Perhaps you intended a Matrix-ColVec product?";
        public static System.String MatrixIndexIllegalRowIndex = "Illegal row-index into array.";
        public static System.String MatrixIndexIllegalColIndex = "Illegal column-index into array.";
        public static System.String colVecIndexToHigh = "Index to high for this column vector.";
        public static System.String rowVecIndexToHigh = "Index to high for this row vector.";
        public static System.String uninitializedArrayUse = "Array lacked data to operate on.";
        public static System.String sliceIndexeOutOfBounds = "Indexing outside of slice.";
        public static System.String oneArgManyRows = "nrows > 1 for 1-argument Reshape";
        public static System.String oneArgManyColumns = "ncols > 1 for 1-argument Reshape";
        /// <summary>
        /// Thrown by SparseLanczosSvd.Initialize when the matrix has zero rows or zero columns.
        /// </summary>
        public static System.String zeroSize = "Array has zero size dimension.";
        public static System.String destroyedArray = "Using a destroyed Array";
        public static System.String numberOfSpaceConflict = "Cannot return complex matrix: number of rows and columns spaces conflict.";
        public static System.String isPosDef = "Not a positive defenite matrix.";
        public static System.String denseOnly = "Matrix is sparse, need dense matrix for this operation.";
        public static System.String arrMultMismatch = "Inner dimensions of the arrays do not match for multiplication.";
        public static System.String arrayEntryMismatch = "Array entry does not match the number of dimensions of the array.";
        public static System.String arrayMismatch = "Arrays are not the same size.";
        public static System.String arrayNotSquare = "Array is not square.";
        public static System.String arraySetSizeMismatch = "Source array is empty or of the wrong size to set from.";
        public static System.String arraySingular = "Matrix is singular.";
        public static System.String broadcastSize = "Array sizes are not compatible for broadcasting.";
        /// <summary>
        /// The 2D index checks throw this as an ArgumentOutOfRangeException for a column outside
        /// [0, columns). They test the column only after the row has passed.
        /// </summary>
        public static System.String colIndex = "Column index out of range.";
        public static System.String colSizeMismatch = "Number of columns does not match.";
        /// <summary>
        /// SizeInitND throws this as an ArgumentException when the product of the sizes is above
        /// Int32.MaxValue. The product is kept in an Int64, so sizes [50000, 50000] give
        /// 2,500,000,000 and are caught before the count can wrap.
        /// </summary>
        public static System.String createArrayFail = "Cannot create an array of that size.";
        public static System.String diagonalMismatch = "Length of the diagonal does not match the array.";
        /// <summary>
        /// The two-index check throws this as an ArgumentException when the array has more than two
        /// dimensions. The complex storage also throws it when a 2D array gets an index list that
        /// holds neither one nor two indices.
        /// </summary>
        public static System.String indexCountMismatch = "Number of indices does not match the number of dimensions.";
        public static System.String inputArray1D = "Input array must be one-dimensional.";
        public static System.String inputObjMismatch = "Input object does not match the array.";
        /// <summary>
        /// The flat-index check throws this as an ArgumentOutOfRangeException. With 6 elements,
        /// indices 0 to 5 pass, while -1 and 6 throw.
        /// </summary>
        public static System.String invalidIndex = "Index out of range.";
        public static System.String invalidSize = "Input object is of an invalid size.";
        public static System.String invalidType = "Invalid type for this operation.";
        /// <summary>
        /// SizeInitND throws this as an ArgumentException when any size is below zero. A size of
        /// zero is allowed and only sets hasZeroSize.
        /// </summary>
        public static System.String negIndex = "Negative index or size.";
        public static System.String negIndexSparse = "Negative index into sparse array.";
        public static System.String noConvergence = "The computation did not converge.";
        public static System.String notImpl = "Not implemented.";
        public static System.String notImplForSparse = "Not implemented for sparse arrays.";
        public static System.String notImplInt = "Not implemented for integer values.";
        public static System.String notImplementedType = "Not implemented for this type.";
        public static System.String notSupportedMultiDim = "Not supported for arrays of more than two dimensions.";
        /// <summary>
        /// Both 2D index checks throw this as an ArgumentOutOfRangeException for a row outside [0,
        /// rows). The row is tested first, so a call with both indices out of range reports the
        /// row.
        /// </summary>
        public static System.String rowIndex = "Row index out of range.";
        public static System.String rowSizeMismatch = "Number of rows does not match.";
        /// <summary>
        /// GetSlice throws this as an ArgumentException when the count of slices differs from the
        /// number of dimensions. The one exception is a vector given a single slice, which is
        /// accepted.
        /// </summary>
        public static System.String sliceMismatch = "Number of slices does not match the number of dimensions.";
        public static System.String startNeg = "Start index is negative.";
        public static System.String supportedFastMath = "Supported only with fast math enabled.";
        public static System.String supportedMultiDim = "Supported only for arrays of more than two dimensions.";
        public static System.String supportedOnly1D = "Supported only for vectors.";
        public static System.String supportedOnly2D = "Supported only for two-dimensional arrays.";
        public static System.String supportedOnlyDense = "Supported only for dense arrays.";
        public static System.String tooSmallCols = "Array has too few columns.";
        public static System.String tooSmallRows = "Array has too few rows.";
        public static System.String unsortedIndexSparse = "Sparse indices are not in ascending order.";
        public static System.String vectorLengthMismatch = "Vector lengths do not match.";
    }
}
