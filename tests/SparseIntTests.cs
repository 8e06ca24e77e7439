/*
 * Runs SparseIntArray through Python console scripts in both storage formats, in the same way as
 * the float tests. Run puts the imports and a four-cell 4 x 5 array a in front of each theory's
 * statements and returns the console text. The assertions search that text for printed results,
 * including error text and occurrence counts across the file formats.
 */
using Xunit;

namespace SolraRa.Tests
{
    /// <summary>
    /// SparseIntArray from the console, in both storage formats.
    /// </summary>
    public class SparseIntTests
    {
        const string Header = "from SolraRa.Array import *\nfrom MatrixInterf import *\n";

        // a 4 x 5 array: (0,0)=2, (1,2)=4, (2,1)=7, (3,4)=-3
        static string Run(string format, string script)
        {
            // The storage format is spliced in by name. The caller's script follows the four
            // assignments, so it starts from these cells.
            return PythonConsole.Run(Header +
                "a = SparseIntArray(4, 5, SparseStorageFormat." + format + ")\n" +
                "a[0,0] = 2\na[1,2] = 4\na[2,1] = 7\na[3,4] = -3\n" + script);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void SetGetCountTransposePrintAndIndexError(string format)
        {
            // Setting (1,2) to 9 overwrites a stored cell, so CountCells stays 4. The transpose
            // then reads t[2,1]=9, t[1,2]=7 and t[4,3]=-3.
            string output = Run(format,
                "a[1,2] = 9\nprint('got %d %d %d %d %d %d' % (a.size0, a.size1, a[1,2], a[2,1], a[0,3], a.CountCells))\n" +
                "t = a.T\nprint('t %d %d %d %d %d' % (t.size0, t.size1, t[2,1], t[1,2], t[4,3]))\n" +
                "print(a)\n" +
                "try:\n    a[4,0]\nexcept ValueError:\n    print('row ' + 'refused')\n\na[0,5] = 1\n");
            Assert.Contains("got 4 5 9 7 0 4", output);
            Assert.Contains("t 5 4 9 7 -3", output);
            // Integers print right-aligned in width 2, one space apart. Each row ends with ';' and
            // a newline, and later rows are indented one space under the opening bracket.
            Assert.Contains("[ 2  0  0  0  0;\n  0  0  9  0  0;\n  0  7  0  0  0;\n  0  0  0  0 -3]", output);
            // The split string 'row ' + 'refused' keeps the script text itself from matching. The
            // uncaught a[0,5] supplies the ValueError text.
            Assert.Contains("row refused", output);
            Assert.Contains("ValueError", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void DensifyToIntArrayAndBack(string format)
        {
            // IntArray.From gives a dense copy, where the unset (0,1) reads 0. Converting it back
            // stores only the four nonzero cells.
            string output = Run(format,
                "d = IntArray.From(a)\nprint('dense %s %d %d %d' % (type(d).__name__, d[1,2], d[3,4], d[0,1]))\n" +
                "s = SparseIntArray(d, SparseStorageFormat." + format + ")\n" +
                "print('sparse %d %d %d %s' % (s.CountCells, s[2,1], s[3,4], s.StorageFormat))\n");
            Assert.Contains("dense IntArray 4 -3 0", output);
            Assert.Contains("sparse 4 7 -3 " + format, output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void ImportFromListsAndExportToLists(string format)
        {
            // The import replaces the previous cells, so a[0,0] reads 0. It also sums the two
            // (3,4) entries, 1 + 5 = 6, which leaves three cells.
            string output = Run(format,
                "a.ImportFromList([3, 0, 1, 3], [4, 2, 1, 4], [1, 2, 3, 5], SortOrder.UnSorted)\n" +
                "print('imp %d %d %d %d' % (a.CountCells, a[3,4], a[0,2], a[0,0]))\n" +
                "i0, i1, v = a.ExportToLists(SortOrder.SortedBy0)\nprint('by0', list(i0), list(i1), list(v))\n" +
                "i0, i1, v = a.ExportToLists(SortOrder.SortedBy1)\nprint('by1', list(i0), list(i1), list(v))\n");
            Assert.Contains("imp 3 6 2 0", output);
            Assert.Contains("by0 [0, 1, 3] [2, 1, 4] [2, 3, 6]", output);
            // Sorted by column, column 1 holds row 1 and column 2 holds row 0, so the row indices
            // come out as 1, 0, 3.
            Assert.Contains("by1 [1, 0, 3] [1, 2, 4] [3, 2, 6]", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void ExportToFileThenImportFromFile(string format)
        {
            // The flag paired with each format is the opposite of the float tests' flag. Each pass
            // exports a, reads the file into c and re-imports it into a, and the file name embeds
            // the enum's string form. The empty line ends the loop body.
            string output = Run(format,
                "for ff, zi in ((SparseFileFormat.MatrixMarket, False), (SparseFileFormat.MatrixMarketNoHeader, True), (SparseFileFormat.Coordinate, False)):\n" +
                "    f = 'sparse_int_" + format + "_%s.txt' % ff\n" +
                "    a.ExportToFile(f, ff, zi)\n" +
                "    c = SparseIntArray(f, ff, zi, SparseStorageFormat." + format + ")\n" +
                "    print('read %d %d %d %d %d %d %d' % (c.size0, c.size1, c.CountCells, c[0,0], c[1,2], c[2,1], c[3,4]))\n" +
                "    a.ImportFromFile(f, ff, zi)\n" +
                "    print('again %d %d' % (a.CountCells, a[3,4]))\n\n");
            // Counting occurrences by splitting requires the read line and the again line three
            // times each, once per format.
            Assert.Equal(3, output.Split("read 4 5 4 2 4 7 -3").Length - 1);
            Assert.Equal(3, output.Split("again 4 -3").Length - 1);
        }
    }
}
