using SolraRa.Array;
using SolraRa.PythonExtensions;
using Xunit;

namespace SolraRa.Tests
{
    /// <summary>
    /// Python indexing and slicing of the sparse arrays from the console (SolraRa.PythonExtensions), and the
    /// Python-style assignment extension methods of ObjArray from C#.
    /// </summary>
    public class SlicingTests
    {
        /// <summary>
        /// v holds i * 10 at index i: [0, 10, 20, 30, 40, 50].
        /// </summary>
        const string Vector =
            "from SolraRa.Array import *\n" +
            "v = SparseDoubleArray(6)\n" +
            "for i in range(6):\n    v[i] = i * 10.0\n\n";

        /// <summary>
        /// m[i, j] = i * 10 + j, so m[1, 2] is 12 and m[2, 3] is 23.
        /// </summary>
        const string Matrix =
            "from SolraRa.Array import *\n" +
            "m = SparseDoubleArray(3, 4)\n" +
            "for i in range(3):\n    for j in range(4):\n        m[i, j] = i * 10 + j\n\n";

        [Fact]
        public void VectorReadsElementsAndSlices()
        {
            // v[1:5:2] picks indices 1 and 3 (stop is exclusive). v[::-1] walks from index 5 down
            // to 0.
            string output = PythonConsole.Run(Vector +
                "print('item', v[2], v[-1])\n" +
                "print('step', list(v[1:5:2]))\n" +
                "print('reversed', list(v[::-1]))\n");
            Assert.Contains("item 20.0 50.0", output);
            Assert.Contains("step [10.0, 30.0]", output);
            Assert.Contains("reversed [50.0, 40.0, 30.0, 20.0, 10.0, 0.0]", output);
        }

        [Fact]
        public void MatrixReadsElementsRowsAndColumns()
        {
            // m[0:2, 1] gives column 1 of rows 0 and 1 (1, 11). m[1, 1:3] gives row 1 at columns 1
            // and 2 (11, 12).
            string output = PythonConsole.Run(Matrix +
                "print('item', m[1, 2], m[-1, -1])\n" +
                "print('column', list(m[0:2, 1]))\n" +
                "print('row', list(m[1, 1:3]))\n");
            Assert.Contains("item 12.0 23.0", output);
            Assert.Contains("column [1.0, 11.0]", output);
            Assert.Contains("row [11.0, 12.0]", output);
        }

        [Fact]
        public void AssignsElementsAndSlices()
        {
            // A scalar assigned to a slice fills every selected cell, and an array of matching
            // length is copied element by element. m[1:3, 1] = 0 overwrites two of the three
            // fives.
            string output = PythonConsole.Run(Vector +
                "v[5] = 99\n" +
                "v[0:2] = 7\n" +
                "v[2:4] = SparseDoubleArray.From([1.5, 2.5])\n" +
                "print('vector', list(v))\n" +
                "m = SparseDoubleArray(3, 4)\n" +
                "m[0:3, 1] = 5\n" +
                "m[1:3, 1] = 0\n" +
                "print('matrix', m[0, 1], m[1, 1], m[2, 1])\n");
            Assert.Contains("vector [7.0, 7.0, 1.5, 2.5, 40.0, 99.0]", output);
            Assert.Contains("matrix 5.0 0.0 0.0", output);
        }

        [Fact]
        public void IndexPastTheEndIsAnError()
        {
            string output = PythonConsole.Run(Vector +
                "try:\n    v[10]\nexcept Exception as e:\n    print('error:', e)\n\n");
            Assert.Contains("error:", output);
            Assert.Contains("out of range", output);
        }

        [Fact]
        public void BoolArraySlices()
        {
            string output = PythonConsole.Run(
                "from SolraRa.Array import *\n" +
                "b = SparseBoolArray(5)\n" +
                "b[1] = True\n" +
                "b[-1] = True\n" +
                "print('read', b[1], b[4], b[0], list(b[::2]))\n" +
                "b[0:2] = False\n" +
                "print('written', list(b))\n");
            Assert.Contains("read True True False [False, False, True]", output);
            Assert.Contains("written [False, False, False, False, True]", output);
        }

        [Fact]
        public void EmptySlicesSelectNothing()
        {
            // Each of the five empty selections raises ValueError instead of doing nothing. v[:-6]
            // on length 6 stops at 0, so it is empty too. The "kept" line checks that no array
            // changed.
            string output = PythonConsole.Run(Vector +
                "def tryit(code):\n" +
                "    try: exec(code, globals())\n" +
                "    except ValueError as e: return str(e)\n" +
                "\n" +
                "m = SparseDoubleArray.From([[1.0, 2.0], [3.0, 4.0]]); b = SparseBoolArray(2, 2)\n" +
                "print('empty', tryit('list(v[:0])'), tryit('v[:0] = 9'), tryit('v[:-6] = 9'), tryit('m[:0, 1] = 9'), tryit('b[0, :0] = True'))\n" +
                "print('kept', list(v), list(m[:, 1]), list(b[0, :]))\n");
            // Five copies of the message, matching the five tryit calls in order.
            Assert.Contains("empty" + string.Concat(System.Linq.Enumerable.Repeat(" Indexing outside of slice.", 5)), output);
            Assert.Contains("kept [0.0, 10.0, 20.0, 30.0, 40.0, 50.0] [2.0, 4.0] [False, False]", output);

            ObjArray o = new ObjArray(2, 3);
            // From C#, an empty ObjArray slice throws ArgumentOutOfRangeException rather than the
            // ValueError seen in Python.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => o.SetSlicePythonic(new PySlice(null, 0), PySlice.All, "x"));
            // On a 2 x 3 array, (-1, -3) wraps to (1, 0).
            o.SetIndexPythonic(new int[] { -1, -3 }, "n");
            Assert.Equal(new object[,] { { null, null, null }, { "n", null, null } }, o.ToSystemArray());
        }

        [Fact]
        public void ObjArrayAssignsAsPythonWould()
        {
            ObjArray a = new ObjArray(5);
            a.SetIndexPythonic(-1, "last");
            // PySlice(0, 4, 2) writes indices 0 and 2 only, since 4 is the exclusive stop. The -1
            // above wraps to index 4.
            a.SetSlicePythonic(new PySlice(0, 4, 2), "even");
            Assert.Equal(new object[] { "even", null, "even", null, "last" }, a.ToFlatSystemArray());

            ObjArray m = new ObjArray(2, 3);
            m.SetIndexPythonic(-1, -1, 9);
            // PySlice(null, null) spans the whole axis, as [:] does in Python.
            m.SetSlicePythonic(new PySlice(0, 1), new PySlice(null, null), "top");
            Assert.Equal(new object[,] { { "top", "top", "top" }, { null, null, 9 } }, m.ToSystemArray());
        }
    }
}
