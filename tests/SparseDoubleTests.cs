/*
 * Each test pipes a console script through PythonConsole.Run and checks the combined standard
 * output and error text with Contains, so other output never fails a test as long as the expected
 * text is present. Most tests start from the same 4 x 5 array with four cells, and each theory
 * runs once per storage format. Files that the scripts write land in the console's working
 * directory, the temp folder. Their names include the format, so each case reads back its own
 * file.
 */
using Xunit;

namespace SolraRa.Tests
{
    /// <summary>
    /// SparseDoubleArray from the console, in both storage formats.
    /// </summary>
    public class SparseDoubleTests
    {
        /// <summary>
        /// Prepended to every script so the names the scripts use are in scope; each part ends in a
        /// newline because the result is parsed as Python source.
        /// </summary>
        const string Header = "from SolraRa.Array import *\nfrom MatrixInterf import *\n";

        // a 4 x 5 array: (0,0)=2, (1,2)=4, (2,1)=7, (3,4)=-1.25
        static string Run(string format, string script)
        {
            return PythonConsole.Run(Header +
                "a = SparseDoubleArray(4, 5, SparseStorageFormat." + format + ")\n" +
                "a[0,0] = 2.0\na[1,2] = 4.0\na[2,1] = 7.0\na[3,4] = -1.25\n" + script);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void CreateSetAccumulateAndGet(string format)
        {
            // The expected output shows a[1,2] as 0.5, not 4.5: after CommitValues, the
            // accumulated 0.5 takes the place of the 4.0 set earlier. (3,0) becomes a new cell
            // holding 6.0, and the never-set a[0,3] reads as 0.0.
            string output = Run(format,
                "a.AccumulateValue(1, 2, 0.5)\na.AccumulateValue(3, 0, 6.0)\na.CommitValues()\n" +
                "print('got %s %s %s %s %s %s' % (a.size0, a.size1, a[1,2], a[3,0], a[2,1], a[0,3]))\n");
            Assert.Contains("got 4 5 0.5 6.0 7.0 0.0", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void CountCellsCountsStoredCells(string format)
        {
            // Writing to a cell that is already stored must not add a cell, so the count stays at
            // the fixture's 4.
            string output = Run(format, "a[1,2] = 9.0\nprint('cells %d' % a.CountCells)\n");
            Assert.Contains("cells 4", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void Transpose(string format)
        {
            // The transpose swaps the sizes to 5 x 4 and each (i,j) to (j,i): t[2,1] is a[1,2] =
            // 4.0, t[1,2] is a[2,1] = 7.0 and t[4,3] is a[3,4] = -1.25.
            string output = Run(format, "t = a.T\nprint('t %d %d %s %s %s' % (t.size0, t.size1, t[2,1], t[1,2], t[4,3]))\n");
            Assert.Contains("t 5 4 4.0 7.0 -1.25", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void FromDoubleArrayAndDensifyBack(string format)
        {
            // The dense 4 x 5 array has only two nonzero entries, and the sparse copy is expected
            // to hold exactly those 2 cells. DoubleArray.From turns it back into a DoubleArray,
            // where b[0,0] reads 0.0.
            string output = PythonConsole.Run(Header +
                "d = DoubleArray(4, 5)\nd[1,2] = 4.0\nd[3,4] = -1.25\n" +
                "s = SparseDoubleArray(d, SparseStorageFormat." + format + ")\n" +
                "b = DoubleArray.From(s)\n" +
                "print('sparse %d %s %s' % (s.CountCells, s[1,2], s.StorageFormat))\n" +
                "print('dense %s %s %s %s' % (type(b).__name__, b[1,2], b[3,4], b[0,0]))\n");
            Assert.Contains("sparse 2 4.0 " + format, output);
            Assert.Contains("dense DoubleArray 4.0 -1.25 0.0", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void ImportFromUnsortedListsSumsRepeatedIndex(string format)
        {
            // (3,4) appears twice and its values are summed: 1.0 + 4.5 = 5.5. The count of 3 and
            // a[0,0] = 0.0 show that the import replaces the fixture's cells rather than adding to
            // them.
            string output = Run(format,
                "a.ImportFromList([3, 0, 1, 3], [4, 2, 1, 4], [1.0, 2.0, 3.0, 4.5], SortOrder.UnSorted)\n" +
                "print('imp %d %s %s %s %s' % (a.CountCells, a[3,4], a[0,2], a[1,1], a[0,0]))\n");
            Assert.Contains("imp 3 5.5 2.0 3.0 0.0", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void ExportToListsInEachSortOrder(string format)
        {
            // SortedBy0 orders by row, (0,0),(1,2),(2,1),(3,4), and SortedBy1 orders by column,
            // (0,0),(2,1),(1,2),(3,4). The unsorted export has no fixed order, so its triples are
            // sorted in Python before they are compared.
            string output = Run(format,
                "i0, i1, v = a.ExportToLists(SortOrder.SortedBy0)\nprint('by0', list(i0), list(i1), list(v))\n" +
                "i0, i1, v = a.ExportToLists(SortOrder.SortedBy1)\nprint('by1', list(i0), list(i1), list(v))\n" +
                "i0, i1, v = a.ExportToLists(SortOrder.UnSorted)\nprint('un', sorted(zip(i0, i1, v)))\n");
            Assert.Contains("by0 [0, 1, 2, 3] [0, 2, 1, 4] [2.0, 4.0, 7.0, -1.25]", output);
            Assert.Contains("by1 [0, 2, 1, 3] [0, 1, 2, 4] [2.0, 7.0, 4.0, -1.25]", output);
            Assert.Contains("un [(0, 0, 2.0), (1, 2, 4.0), (2, 1, 7.0), (3, 4, -1.25)]", output);
        }

        // The vector shape a format does not store natively (w.T) exports cell indices, not offsets.
        [Theory]
        [InlineData("SparseDoubleArray")]
        [InlineData("SparseFloatArray")]
        [InlineData("SparseIntArray")]
        [InlineData("SparseObjArray")]
        public void TransposedVectorExportsCellIndices(string cls)
        {
            // Each loop pass prints one line for each format. Splitting on the expected text and
            // subtracting one counts its occurrences, which must be 2. The trailing blank line
            // closes the for block in the console.
            string output = PythonConsole.Run(Header +
                "for f in (SparseStorageFormat.CompressedRow, SparseStorageFormat.ColumnCompressed):\n" +
                "    w = " + cls + "(5, f)\n    w[1] = 1\n    w[3] = 1\n" +
                "    print('vector %s %s' % (list(w.ExportToLists()[0]), list(w.T.ExportToLists()[0])))\n\n");
            Assert.Equal(2, output.Split("vector [1, 3] [1, 3]").Length - 1);
        }

        [Theory]
        [InlineData("CompressedRow", "MatrixMarket", "True")]
        [InlineData("CompressedRow", "MatrixMarketNoHeader", "False")]
        [InlineData("CompressedRow", "Coordinate", "True")]
        [InlineData("ColumnCompressed", "MatrixMarket", "False")]
        [InlineData("ColumnCompressed", "MatrixMarketNoHeader", "True")]
        [InlineData("ColumnCompressed", "Coordinate", "False")]
        public void ExportToFileThenImportFromFile(string format, string fileFormat, string zeroIndexing)
        {
            string file = "sparse_double_" + format + "_" + fileFormat + ".txt";
            // The same zero-indexing flag is passed to the export and to both imports, so indices
            // round-trip. The count of 4 after ImportFromFile shows that the file's cells replace
            // a's cells instead of adding to them.
            string output = Run(format,
                "a.ExportToFile('" + file + "', SparseFileFormat." + fileFormat + ", " + zeroIndexing + ")\n" +
                "c = SparseDoubleArray('" + file + "', SparseFileFormat." + fileFormat + ", " + zeroIndexing +
                ", SparseStorageFormat." + format + ")\n" +
                "print('read %d %d %d %s %s %s %s' % (c.size0, c.size1, c.CountCells, c[0,0], c[1,2], c[2,1], c[3,4]))\n" +
                "a.ImportFromFile('" + file + "', SparseFileFormat." + fileFormat + ", " + zeroIndexing + ")\n" +
                "print('again %d %s' % (a.CountCells, a[3,4]))\n");
            Assert.Contains("read 4 5 4 2.0 4.0 7.0 -1.25", output);
            Assert.Contains("again 4 -1.25", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void GetRowSparseAndGetColsSparse(string format)
        {
            // System is imported to build the .NET List of int. Column 0 of the 4 x 2 result is
            // source column 4 and column 1 is source column 2, so c[3,0] = a[3,4] = -1.25 and
            // c[1,1] = a[1,2] = 4.0.
            string output = Run(format,
                "import System\nr = a.GetRowSparse(1)\n" +
                "c = a.GetColsSparse(System.Collections.Generic.List[System.Int32]([4, 2]))\n" +
                "print('row %d %d %d %s' % (r.size0, r.size1, r.CountCells, r[0,2]))\n" +
                "print('cols %d %d %d %s %s' % (c.size0, c.size1, c.CountCells, c[3,0], c[1,1]))\n");
            Assert.Contains("row 1 5 1 4.0", output);
            Assert.Contains("cols 4 2 2 -1.25 4.0", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void SwapRows(string format)
        {
            // After SwapRows(1, 3), 4.0 moves from (1,2) to (3,2) and -1.25 from (3,4) to (1,4).
            // Setting a[0,3] gives row 0 two cells against one in row 2. Swapping rows 2 and 0
            // then puts 7.0 at (0,1), 2.0 at (2,0) and 5.0 at (2,3).
            string output = Run(format, "a.SwapRows(1, 3)\nprint('swapped %s %s %s %s' % (a[3,2], a[1,4], a[1,2], a[3,4]))\n" +
                "a[0,3] = 5.0\na.SwapRows(2, 0)\nprint('longer %s %s %s %s %s' % (a[0,1], a[2,0], a[2,3], a[1,4], a[0,0]))\n");
            Assert.Contains("swapped 4.0 -1.25 0.0 0.0", output);
            Assert.Contains("longer 7.0 2.0 5.0 -1.25 0.0", output); // the first row had more cells
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void RemoveZeros(string format)
        {
            // Setting a stored cell to 0.0 keeps it stored, giving a count of 4. RemoveZeros drops
            // it, giving 3.
            string output = Run(format, "a[2,1] = 0.0\nn = a.CountCells\na.RemoveZeros()\nprint('zeros %d %d' % (n, a.CountCells))\n");
            Assert.Contains("zeros 4 3", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void SubtractAndFrobeniusNorm(string format)
        {
            // d[1,2] = 4 - 1 = 3 and d[0,3] = 0 - 3 = -3. The union of both patterns is the four
            // fixture cells plus (0,3), so d has 5 cells.
            string output = Run(format,
                "b = SparseDoubleArray(4, 5, SparseStorageFormat." + format + ")\nb[1,2] = 1.0\nb[0,3] = 3.0\n" +
                "d = a - b\nprint('diff %s %s %s %d' % (d[1,2], d[0,3], d[0,0], d.CountCells))\n" +
                "print('norm %.6f' % d.Norm(NormType.Frobenius))\n");
            Assert.Contains("diff 3.0 -3.0 2.0 5", output);
            Assert.Contains("norm 8.518363", output); // sqrt(4 + 9 + 9 + 49 + 1.5625)
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void Print(string format)
        {
            string output = Run(format, "print(a)\n");
            // Each row prints all of its columns, zeros included, to four decimals. A row ends in
            // ';' and the last row ends in ']'.
            Assert.Contains("0.0000  0.0000  4.0000  0.0000  0.0000;", output);
            Assert.Contains("0.0000  0.0000  0.0000  0.0000 -1.2500]", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void IndexOutOfRangeGivesError(string format)
        {
            // Rows run 0 to 3 and columns 0 to 4. The caught read at row 4 prints the joined text,
            // which matches only if the print runs, since the script text itself never contains
            // "row refused". The uncaught write at column 5 leaves a ValueError traceback in the
            // captured output.
            string output = Run(format, "try:\n    a[4,0]\nexcept ValueError:\n    print('row ' + 'refused')\n\na[0,5] = 1.0\n");
            Assert.Contains("row refused", output);
            Assert.Contains("ValueError", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void SaveToFileAndFromFile(string format)
        {
            string file = "sparse_double_" + format + ".bin";
            // The binary file keeps the sizes, the cells and the storage format, which the static
            // FromFile restores.
            string output = Run(format,
                "a.SaveToFile('" + file + "')\nf = SparseDoubleArray.FromFile('" + file + "')\n" +
                "print('loaded %d %d %d %s %s %s' % (f.size0, f.size1, f.CountCells, f[2,1], f[3,4], f.StorageFormat))\n");
            Assert.Contains("loaded 4 5 4 7.0 -1.25 " + format, output);
        }
    }
}
