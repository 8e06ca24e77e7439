/*
 * Drives SparseFloatArray through Python console scripts in both storage formats, with one xUnit
 * theory for each group of operations. Each test builds script text and hands it to Run. Run puts
 * the imports and the same four-cell 4 x 5 array a in front of that text and returns the console
 * output. The assertions then search that output with Assert.Contains or count how often a line
 * occurs. Every call sends a complete script that recreates a, so no test depends on another.
 */
using Xunit;

namespace SolraRa.Tests
{
    /// <summary>
    /// SparseFloatArray from the console, in both storage formats: the jobs of the
    /// sparse double tests, grouped, since the float classes are separate code.
    /// </summary>
    public class SparseFloatTests
    {
        /// <summary>
        /// Imports placed before every script so that the array types and the enums used below,
        /// such as SparseStorageFormat and SortOrder, resolve in the console.
        /// </summary>
        const string Header = "from SolraRa.Array import *\nfrom MatrixInterf import *\n";

        // a 4 x 5 array: (0,0)=2, (1,2)=4, (2,1)=7, (3,4)=-1.25
        static string Run(string format, string script)
        {
            // The format is pasted in as a SparseStorageFormat member name, so it must spell an
            // existing member exactly. The caller's script comes after the four assignments, so it
            // starts from these cells.
            return PythonConsole.Run(Header +
                "a = SparseFloatArray(4, 5, SparseStorageFormat." + format + ")\n" +
                "a[0,0] = 2.0\na[1,2] = 4.0\na[2,1] = 7.0\na[3,4] = -1.25\n" + script);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void SetGetTransposePrintAndIndexError(string format)
        {
            // The transpose swaps the sizes to 5 x 4 and swaps the indices, so t[2,1] reads
            // a[1,2]=4.0. After CommitValues the expected 0.5 at (1,2) shows that the committed
            // value replaces the stored 4.0 rather than adding to it. The new cell (3,0) raises
            // CountCells from 4 to 5, and the never-set a[0,3] reads 0.0.
            string output = Run(format,
                "print(a)\nt = a.T\nprint('t %d %d %s %s %s' % (t.size0, t.size1, t[2,1], t[1,2], t[4,3]))\n" +
                "a.AccumulateValue(1, 2, 0.5)\na.AccumulateValue(3, 0, 6.0)\na.CommitValues()\n" +
                "print('got %s %s %d %s %s %s %s' % (a.size0, a.size1, a.CountCells, a[1,2], a[3,0], a[2,1], a[0,3]))\n" +
                "try:\n    a[4,0]\nexcept ValueError:\n    print('row ' + 'refused')\n\na[0,5] = 1.0\n");
            // The printed form gives four decimals per cell, ends each row with ';' and closes the
            // last row with ']'; these two lines check rows 1 and 3.
            Assert.Contains("0.0000  0.0000  4.0000  0.0000  0.0000;", output);
            Assert.Contains("0.0000  0.0000  0.0000  0.0000 -1.2500]", output);
            Assert.Contains("t 5 4 4.0 7.0 -1.25", output);
            Assert.Contains("got 4 5 5 0.5 6.0 7.0 0.0", output);
            // The script prints 'row ' + 'refused', so its own text never holds the phrase
            // searched here; only the print in the except branch produces it.
            Assert.Contains("row refused", output);
            // The final a[0,5] uses a column equal to size1 and is not caught, so its ValueError
            // must appear in the output.
            Assert.Contains("ValueError", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void DenseConversionAndLists(string format)
        {
            // s is built from a dense array with two nonzero cells and stores only those two.
            // FloatArray.From turns it back to dense, where the unset (0,0) reads 0.0.
            string output = Run(format,
                "d = FloatArray(4, 5)\nd[1,2] = 4.0\nd[3,4] = -1.25\n" +
                "s = SparseFloatArray(d, SparseStorageFormat." + format + ")\nb = FloatArray.From(s)\n" +
                "print('sparse %d %s %s' % (s.CountCells, s[1,2], s.StorageFormat))\n" +
                "print('dense %s %s %s %s' % (type(b).__name__, b[1,2], b[3,4], b[0,0]))\n" +
                "i0, i1, v = a.ExportToLists(SortOrder.SortedBy0)\nprint('by0', list(i0), list(i1), list(v))\n" +
                "i0, i1, v = a.ExportToLists(SortOrder.SortedBy1)\nprint('by1', list(i0), list(i1), list(v))\n" +
                "i0, i1, v = a.ExportToLists(SortOrder.UnSorted)\nprint('un', sorted(zip(i0, i1, v)))\n" +
                "a.ImportFromList([3, 0, 1, 3], [4, 2, 1, 4], [1.0, 2.0, 3.0, 4.5], SortOrder.UnSorted)\n" +
                "print('imp %d %s %s %s %s' % (a.CountCells, a[3,4], a[0,2], a[1,1], a[0,0]))\n");
            Assert.Contains("sparse 2 4.0 " + format, output);
            Assert.Contains("dense FloatArray 4.0 -1.25 0.0", output);
            // SortedBy0 orders the cells by row and SortedBy1 by column. Taking columns in the
            // order 0, 1, 2, 4 gives the rows 0, 2, 1, 3. UnSorted fixes no order, so the script
            // sorts the zipped triples before printing them.
            Assert.Contains("by0 [0, 1, 2, 3] [0, 2, 1, 4] [2.0, 4.0, 7.0, -1.25]", output);
            Assert.Contains("by1 [0, 2, 1, 3] [0, 1, 2, 4] [2.0, 7.0, 4.0, -1.25]", output);
            Assert.Contains("un [(0, 0, 2.0), (1, 2, 4.0), (2, 1, 7.0), (3, 4, -1.25)]", output);
            // ImportFromList discards the old cells, so a[0,0] reads 0.0. It also sums duplicate
            // positions: (3,4) is listed twice, 1.0 + 4.5 = 5.5, which leaves three cells.
            Assert.Contains("imp 3 5.5 2.0 3.0 0.0", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void TextFilesAndSaveToFile(string format)
        {
            string script = "";
            // Each entry holds a SparseFileFormat member name and the flag that goes with it,
            // separated by a space. The same flag is used for the export, the read and the import.
            foreach (string file in new[] { "MatrixMarket True", "MatrixMarketNoHeader False", "Coordinate True" })
            {
                string[] f = file.Split(' ');
                string name = "sparse_float_" + format + "_" + f[0] + ".txt";
                // Each pass writes a to a file, reads the file into a new array c, then imports it
                // back into a. Because the round trip keeps the same four cells, the next pass
                // exports identical content.
                script += "a.ExportToFile('" + name + "', SparseFileFormat." + f[0] + ", " + f[1] + ")\n" +
                    "c = SparseFloatArray('" + name + "', SparseFileFormat." + f[0] + ", " + f[1] + ", SparseStorageFormat." + format + ")\n" +
                    "print('read %d %d %d %s %s %s %s' % (c.size0, c.size1, c.CountCells, c[0,0], c[1,2], c[2,1], c[3,4]))\n" +
                    "a.ImportFromFile('" + name + "', SparseFileFormat." + f[0] + ", " + f[1] + ")\n" +
                    "print('again %d %s' % (a.CountCells, a[3,4]))\n";
            }
            string bin = "sparse_float_" + format + ".bin";
            string output = Run(format, script +
                "a.SaveToFile('" + bin + "')\nf = SparseFloatArray.FromFile('" + bin + "')\n" +
                "print('loaded %d %d %d %s %s %s' % (f.size0, f.size1, f.CountCells, f[2,1], f[3,4], f.StorageFormat))\n");
            // Splitting on the expected line and subtracting one counts its occurrences, so all
            // three formats must round-trip the four cells.
            Assert.Equal(3, output.Split("read 4 5 4 2.0 4.0 7.0 -1.25").Length - 1);
            Assert.Equal(3, output.Split("again 4 -1.25").Length - 1);
            // The binary save and load must also keep the storage format that a was created with.
            Assert.Contains("loaded 4 5 4 7.0 -1.25 " + format, output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void RowsColumnsSwapZerosSubtractAndNorm(string format)
        {
            // GetColsSparse takes a .NET List<int>, so the script builds one. Columns come out in
            // list order, which makes c[3,0] the old a[3,4] and c[1,1] the old a[1,2].
            string output = Run(format,
                "import System\nr = a.GetRowSparse(1)\n" +
                "c = a.GetColsSparse(System.Collections.Generic.List[System.Int32]([4, 2]))\n" +
                "print('row %d %d %d %s' % (r.size0, r.size1, r.CountCells, r[0,2]))\n" +
                "print('cols %d %d %d %s %s' % (c.size0, c.size1, c.CountCells, c[3,0], c[1,1]))\n" +
                "b = SparseFloatArray(4, 5, SparseStorageFormat." + format + ")\nb[1,2] = 1.0\nb[0,3] = 3.0\n" +
                "d = a - b\nprint('diff %s %s %s %d' % (d[1,2], d[0,3], d[0,0], d.CountCells))\n" +
                "print('norm %.5f' % d.Norm(NormType.Frobenius))\n" +
                "a.SwapRows(1, 3)\nprint('swapped %s %s %s %s' % (a[3,2], a[1,4], a[1,2], a[3,4]))\n" +
                "a[2,1] = 0.0\nn = a.CountCells\na.RemoveZeros()\nprint('zeros %d %d' % (n, a.CountCells))\n");
            Assert.Contains("row 1 5 1 4.0", output);
            Assert.Contains("cols 4 2 2 -1.25 4.0", output);
            // a - b keeps the union of both patterns, a's four cells plus b's (0,3), giving five
            // cells, with (1,2) = 4 - 1 = 3.
            Assert.Contains("diff 3.0 -3.0 2.0 5", output);
            // The sum under the root is 72.5625.
            Assert.Contains("norm 8.51836", output); // sqrt(4 + 9 + 9 + 49 + 1.5625)
            // SwapRows(1, 3) moves (1,2)=4.0 to (3,2) and (3,4)=-1.25 to (1,4), and the old
            // positions then read 0.0.
            Assert.Contains("swapped 4.0 -1.25 0.0 0.0", output);
            // Assigning 0.0 to (2,1) keeps the cell stored, so CountCells stays 4 until
            // RemoveZeros drops it to 3.
            Assert.Contains("zeros 4 3", output);
        }
    }
}
