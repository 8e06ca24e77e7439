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
    }
}
