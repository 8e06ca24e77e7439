namespace MatrixInterf
{
    /// <summary>
    /// Row-compressed or column-compressed storage.
    /// </summary>
    public enum SparseStorageFormat
    {
        CompressedRow,
        ColumnCompressed
    }

    /// <summary>
    /// The order of (row, column, value) lists: unsorted, sorted by the first index (row) or by
    /// the second (column).
    /// </summary>
    public enum SortOrder
    {
        UnSorted,
        SortedBy0,
        SortedBy1
    }

    /// <summary>
    /// Text formats of a sparse array file: MatrixMarket coordinate with or without its header
    /// lines, plain (row col value) lines, and a format that is not implemented.
    /// </summary>
    public enum SparseFileFormat
    {
        MatrixMarket,
        MatrixMarketNoHeader,
        Coordinate,
        Harwell_Boeing
    }

    public enum DimOp { DimNum, DimOne, DimTwo }

    public enum NormType { Frobenius }
}
