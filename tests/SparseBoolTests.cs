using Xunit;

namespace SolraRa.Tests
{
    /// <summary>
    /// SparseBoolArray from the console, in both storage formats. The bool
    /// classes are separate code from the double ones, so each job runs once here.
    /// </summary>
    public class SparseBoolTests
    {
        /// <summary>
        /// Unlike the other sparse test headers, this one adds the MatrixInterf reference through
        /// clr before importing from it.
        /// </summary>
        const string Header = "from SolraRa.Array import *\nimport clr\nclr.AddReference('MatrixInterf')\nfrom MatrixInterf import *\n";

        // a 3 x 4 array: True at (0,1), (1,0), (2,3)
        static string Run(string format, string script)
        {
            // The format is kept in f so scripts can build further arrays in the same format.
            return PythonConsole.Run(Header +
                "f = SparseStorageFormat." + format + "\n" +
                "a = SparseBoolArray(3, 4, f)\n" +
                "a[0, 1] = True\na[2, 3] = True\na[1, 0] = True\n" + script);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void CreateSetGetTransposePrintAndIndexError(string format)
        {
            // After the edits, True sits at (0,1), (1,0) and (2,2), plus a stored False at (2,3).
            // That makes four cells.
            string output = Run(format,
                "a[2, 3] = False\na[2, 2] = True\n" +
                "print('got %s %s %s %s %d' % (a.StorageFormat, a[0, 1], a[1, 1], a[2, 3], a.CountCells))\n" +
                "a.RemoveZeros()\nprint('cells %d' % a.CountCells)\n" +
                "print('a=' + str(a))\n" +
                "print('t=' + str(a.T))\n" +
                "try:\n    a[3, 0]\nexcept Exception as e:\n    print('error ' + type(e).__name__)\n\n");
            // the False written at (2, 3) stays a stored cell until RemoveZeros
            Assert.Contains("got " + format + " True False False 4", output);
            Assert.Contains("cells 3", output);
            Assert.Contains("a=[False True False False;\n True False False False;\n False False True False];", output);
            Assert.Contains("t=[False True False;\n True False False;\n False False True;\n False False False];", output);
            // Row 3 is past the last row (2), so the read raises ValueError.
            Assert.Contains("error ValueError", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void DensifyToBoolArrayAndBackWithSameValues(string format)
        {
            // SameValues compares by value across sparse and dense arrays. After one change on
            // each side, both comparisons are expected to fail.
            string output = Run(format,
                "d = BoolArray.From(a)\n" +
                "s = SparseBoolArray(d, f)\n" +
                "print('dense %s %s %s' % (type(d).__name__, d[2, 3], d[2, 2]))\n" +
                "print('back %s %d %s %s' % (s.StorageFormat, s.CountCells, s.SameValues(a), a.SameValues(d)))\n" +
                "s[0, 0] = True\nd[1, 0] = False\n" +
                "print('differ %s %s' % (s.SameValues(a), a.SameValues(d)))\n");
            Assert.Contains("dense BoolArray True False", output);
            Assert.Contains("back " + format + " 3 True True", output);
            Assert.Contains("differ False False", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void ListsAndFiles(string format)
        {
            // Each format case writes its own file.
            string file = "sparse-bool-" + format + ".mtx";
            // ImportFromList replaces the earlier cells. Only (0,3), (1,2) and (2,1) remain, with
            // (2,1) being False OR True.
            string output = Run(format,
                // the repeated (2, 1) is merged with OR
                "a.ImportFromList([2, 0, 2, 1], [1, 3, 1, 2], [False, True, True, True], SortOrder.UnSorted)\n" +
                "r, c, v = a.ExportToLists(SortOrder.SortedBy0)\n" +
                "print('lists %s %s %s' % (list(r), list(c), list(v)))\n" +
                // a row and a column vector, whichever the format stores natively
                "w = SparseBoolArray(5, f)\nw[1] = True\nw[3] = True\n" +
                "print('vectors %s %s' % (list(w.ExportToLists()[0]), list(w.T.ExportToLists()[0])))\n" +
                "a.ExportToFile('" + file + "', SparseFileFormat.MatrixMarket, False)\n" +
                "b = SparseBoolArray('" + file + "', SparseFileFormat.MatrixMarket, False, f)\n" +
                "print('file %d %d %s' % (b.size0, b.size1, b.SameValues(a)))\n");
            Assert.Contains("lists [0, 1, 2] [3, 2, 1] [True, True, True]", output);
            // Both w and w.T export cell indices 1 and 3, whichever shape is native.
            Assert.Contains("vectors [1, 3] [1, 3]", output);
            Assert.Contains("file 3 4 True", output);
        }
    }
}
