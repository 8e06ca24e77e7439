namespace MatrixInterf
{
    /// <summary>
    /// Row-compressed or column-compressed storage. The implementation's files spell each value
    /// several ways; every spelling is an alias of one of the two values.
    /// </summary>
    public enum SparseStorageFormat
    {
        CompressedRow,
        ColumnCompressed,
        CompressedSparseRow = CompressedRow,
        RowMaj = CompressedRow,
        UnstructuredSparse = CompressedRow,
        CCS = CompressedRow,
        ColumnSparse = CompressedRow,
        CompressedSparseColumn = ColumnCompressed,
        CompressCol = ColumnCompressed,
        CompressedCol = ColumnCompressed,
    }

    /// <summary>
    /// The order of (row, column, value) lists: unsorted, sorted by the first index (row) or by
    /// the second (column). The spellings of the implementation's files are aliases.
    /// </summary>
    public enum SortOrder
    {
        UnSorted,
        SortedBy0,
        SortedBy1,
        RowMajor = SortedBy0,
        RowColSorted = SortedBy0,
        Sorted = SortedBy0,
        ByRow = SortedBy0,
        RowMinorSort = SortedBy0,
        InAppearance = SortedBy0,
        Unordered = SortedBy0,
        Row = SortedBy0,
        Ascending = SortedBy1,
        Column = SortedBy1,
        FullyOrdered = SortedBy1,
        InOrder = SortedBy1,
        ColRowSorted = SortedBy1,
        Unsorted = SortedBy1,
        ColMajor = SortedBy1,
        ColMinorSort = SortedBy1,
        ByColumn = SortedBy1,
    }

    /// <summary>
    /// Text formats of a sparse array file: MatrixMarket coordinate with or without its header
    /// lines, plain (row col value) lines, and a format that is not implemented. The spellings of
    /// the implementation's files are aliases.
    /// </summary>
    public enum SparseFileFormat
    {
        MatrixMarket,
        MatrixMarketNoHeader,
        Coordinate,
        Harwell_Boeing,
        MatMarket = MatrixMarket,
        MM = MatrixMarket,
        CoordinateExt = MatrixMarket,
        MatMarketNoHeader = MatrixMarketNoHeader,
        MTX = MatrixMarketNoHeader,
        Matlab = MatrixMarketNoHeader,
        Text = Coordinate,
        MatlabSparse = Coordinate,
        TripletText = Coordinate,
        PairMat = Coordinate,
        SparseText = Coordinate,
        Simple = Coordinate,
        SsmlHb = Coordinate,
        SingleMatrixML = Harwell_Boeing,
        MM2 = Harwell_Boeing,
        Binary = Harwell_Boeing,
        ArrayMat = Harwell_Boeing,
        MatrixMarketArray = Harwell_Boeing,
        Dimacs = Harwell_Boeing,
        CustomSerialization = Harwell_Boeing,
    }

    public enum DimOp { DimNum, DimOne, DimTwo }

    public enum NormType { Frobenius }
}
