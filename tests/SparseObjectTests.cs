/*
 * The same console harness covers SparseObjArray on a 3 x 4 fixture with three cells, one per
 * storage format. An unset cell reads as None in Python and prints as null. Unlike the double
 * arrays, a repeated position on import keeps its last value.
 */
using Xunit;

namespace SolraRa.Tests
{
    /// <summary>
    /// SparseObjArray from the console, in both storage formats: the
    /// object classes are separate code from the double ones, with null as the implicit value.
    /// </summary>
    public class SparseObjectTests
    {
        const string Header = "from SolraRa.Array import *\nfrom MatrixInterf import *\n";

        // a 3 x 4 array: (0,1)='x', (1,0)=2.5, (2,3)='y' (first set to 5, then replaced)
        static string Run(string format, string script)
        {
            // (2,3) is written twice, and both values go into the same cell, so the fixture has 3
            // cells.
            return PythonConsole.Run(Header +
                "a = SparseObjArray(3, 4, SparseStorageFormat." + format + ")\n" +
                "a[0,1] = 'x'\na[2,3] = 5\na[1,0] = 2.5\na[2,3] = 'y'\n" + script);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void SetGetCountPrintTransposeAndIndexError(string format)
        {
            // The transpose maps t[1,0] to a[0,1] = 'x', t[0,1] to a[1,0] = 2.5 and t[3,2] to
            // a[2,3] = 'y'. The read a[3,0] is past the last row, 2.
            string output = Run(format,
                "print('got %s %s %s %s %s %d' % (a.StorageFormat, a[0,1], a[2,3], a[1,0], a[0,0], a.CountCells))\n" +
                "print(a)\n" +
                "t = a.T\nprint('t %d %d %s %s %s %d' % (t.size0, t.size1, t[1,0], t[0,1], t[3,2], t.CountCells))\n" +
                "try:\n    a[3,0]\nexcept ValueError as e:\n    print('index error', e)\n\n");
            Assert.Contains("got " + format + " x y 2.5 None 3", output);
            Assert.Contains("[null x null null;\n 2.5 null null null;\n null null null y]", output);
            Assert.Contains("t 4 3 x 2.5 y 3", output);
            Assert.Contains("index error", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void DensifyToObjArrayAndBack(string format)
        {
            // Densify gives an ObjArray with None in the unset cells. Rebuilding a sparse array
            // from it is expected to store only the 3 non-None cells.
            string output = Run(format,
                "d = a.Densify()\nprint('dense %s %s %s' % (type(d).__name__, d[2,3], d[1,1]))\n" +
                "b = SparseObjArray(d, SparseStorageFormat." + format + ")\n" +
                "print('back %s %d %s %s' % (b.StorageFormat, b.CountCells, b[0,1], b[1,0]))\n");
            Assert.Contains("dense ObjArray y None", output);
            Assert.Contains("back " + format + " 3 x 2.5", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void ImportFromAndExportToLists(string format)
        {
            // A repeated position keeps its last value (objects are not summed); the vector comes
            // from index and value lists. A long vector with few entries takes the path that sorts
            // them with their positions.
            string shape = format == "CompressedRow" ? "1, 200" : "200, 1";
            // (2,1) appears twice and keeps 'r', so 3 cells remain, and a[0,1] = None shows the
            // fixture was replaced. The vector w repeats index 4, keeping 'c', and its expected
            // Length of 5 is one past its largest index. u repeats 150, keeping 'c'. The shape
            // gives u a 1 x 200 row in CompressedRow and a 200 x 1 column in ColumnCompressed.
            string output = Run(format,
                "a.ImportFromList([2, 0, 1, 2], [1, 3, 2, 1], ['p', 'q', 7, 'r'], SortOrder.UnSorted)\n" +
                "print('imp %d %s %s %s %s' % (a.CountCells, a[2,1], a[0,3], a[1,2], a[0,1]))\n" +
                "i0, i1, v = a.ExportToLists(SortOrder.SortedBy0)\nprint('by0', list(i0), list(i1), list(v))\n" +
                "w = SparseObjArray(SparseObjArray([4, 1, 4], ['a', 'b', 'c'], False), SparseStorageFormat." + format + ")\n" +
                "print('vec %d %d %s %s %s' % (w.Length, w.CountCells, w[1], w[4], w[0]))\n" +
                "u = SparseObjArray(" + shape + ", SparseStorageFormat." + format + ")\n" +
                "u.ImportFromList([150, 3, 150], ['a', 'b', 'c'])\nprint('long %d %s %s' % (u.CountCells, u[3], u[150]))\n");
            Assert.Contains("imp 3 r q 7 None", output);
            Assert.Contains("by0 [0, 1, 2] [3, 2, 1] ['q', 7, 'r']", output);
            Assert.Contains("vec 5 2 b c None", output);
            Assert.Contains("long 2 b c", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void SwapRowsOfUnequalLength(string format)
        {
            // Adding 'z' gives row 0 two cells, (0,1) and (0,3), against row 2's one. After the
            // swap, 'y' sits at (0,3), 'x' at (2,1) and 'z' at (2,3), while row 1 is untouched.
            string output = Run(format, "a[0,3] = 'z'\na.SwapRows(2, 0)\nprint('swapped %s %s %s %s %s' % (a[0,3], a[2,1], a[2,3], a[1,0], a[0,1]))\n");
            Assert.Contains("swapped y x z 2.5 None", output);
        }

        [Theory]
        [InlineData("CompressedRow")]
        [InlineData("ColumnCompressed")]
        public void ImportFromFileReplacesTheCells(string format)
        {
            string file = "sparse_obj_" + format + ".mtx";
            // The doubled backslashes reach Python as \n escapes, so the file has a header line, a
            // size line (3 rows, 4 columns, 2 entries) and two one-based entries. With zero
            // indexing False, these map to (0,0) and (2,1), are expected back as 5.0 and 7.0, and
            // replace the fixture's cells.
            string output = Run(format,
                "import System\nSystem.IO.File.WriteAllText('" + file + "', '%%MatrixMarket matrix coordinate real general\\n3 4 2\\n1 1 5\\n3 2 7\\n')\n" +
                "a.ImportFromFile('" + file + "', SparseFileFormat.MatrixMarket, False)\n" +
                "print('file %d %s %s %s' % (a.CountCells, a[0,0], a[2,1], a[0,1]))\n");
            Assert.Contains("file 2 5.0 7.0 None", output);
        }
    }
}
