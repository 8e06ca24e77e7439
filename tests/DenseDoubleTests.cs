/*
 * Each test runs one Python script through PythonConsole.Run, from the SolraRa.Array import
 * onward, and asserts on substrings of what it printed. The scripts show the rules the console
 * relies on. Sizes come back as [rows, cols], and a one-size array is 1 x n. Iteration goes row by
 * row. Slice ends are inclusive. Truncated printing keeps the edge rows and columns. Tests that
 * touch files use random temp names and delete them in finally blocks.
 */
using System.IO;
using Xunit;

namespace SolraRa.Tests
{
    /// <summary>
    /// DoubleArray (the dense double implementation, DenseMatrix) driven from the console.
    /// </summary>
    public class DenseDoubleTests
    {
        /// <summary>
        /// Prepended to every script in this class so DoubleArray and ArraySettings resolve.
        /// </summary>
        const string Import = "from SolraRa.Array import *\n";

        [Fact]
        public void CreatedWithASizeFromListsAndFromANetArray()
        {
            // A .NET double[2,3] built with System.Array.CreateInstance keeps its [row, col]
            // layout in DoubleArray.From, so n[1, 2] reappears as c[1, 2].
            string output = PythonConsole.Run(Import +
                "import System\n" +
                "a = DoubleArray(3, 4)\n" +
                "print('sized %dx%d %s' % (a.size0, a.size1, a[2, 3]))\n" +
                "b = DoubleArray.From([[1, 2.5, 3], [4, 5, 6]])\n" +
                "print('lists %dx%d %s %s' % (b.size0, b.size1, b[0, 1], b[1, 2]))\n" +
                "n = System.Array.CreateInstance(System.Double, 2, 3)\n" +
                "n[1, 2] = -7.5\n" +
                "c = DoubleArray.From(n)\n" +
                "print('net %dx%d %s' % (c.size0, c.size1, c[1, 2]))\n");
            Assert.Contains("sized 3x4 0.0", output);
            Assert.Contains("lists 2x3 2.5 6.0", output);
            Assert.Contains("net 2x3 -7.5", output);
        }

        [Fact]
        public void FromAFloatArrayHoldsItsValuesAsDoubles()
        {
            string output = PythonConsole.Run(Import +
                "f = FloatArray.From([[1.5, 2.25], [-3, 0.1]])\n" +
                "d = DoubleArray.From(f)\n" +
                "print('from %dx%d %s %s' % (d.size0, d.size1, [x for x in d], [float(x) for x in f] == [x for x in d]))\n");
            // 0.1 is first rounded to the nearest float, and widening that float to double prints
            // 0.10000000149011612. The comparison with [float(x) for x in f] shows that the
            // conversion adds no further change.
            Assert.Contains("from 2x2 [1.5, 2.25, -3.0, 0.10000000149011612] True", output);
        }

        [Fact]
        public void GetAndSetAnElement()
        {
            string output = PythonConsole.Run(Import +
                "a = DoubleArray(2, 2)\n" +
                "a[1, 0] = 3.25\n" +
                "v = DoubleArray(3)\n" +
                "v[2] = -1.5\n" +
                "print('got %s %s %s' % (a[1, 0], a[0, 1], v[2]))\n");
            Assert.Contains("got 3.25 0.0 -1.5", output);
        }

        [Fact]
        public void GetSliceWithAStep()
        {
            string output = PythonConsole.Run(Import +
                "v = DoubleArray.From([0, 1, 2, 3, 4, 5, 6])\n" +
                "print('vector %s' % [x for x in v.GetSlice(1, 6, 2)])\n" +
                "m = DoubleArray.From([[1, 2, 3], [4, 5, 6], [7, 8, 9]])\n" +
                "s = m.GetSlice(0, 2, 2, 0, 2, 2)\n" +
                "print('matrix %dx%d %s' % (s.size0, s.size1, [x for x in s]))\n");
            // The arguments are start, end and step for each dimension. In the matrix case the end
            // index 2 is included, so rows 0 and 2 and columns 0 and 2 give 1, 3, 7 and 9.
            Assert.Contains("vector [1.0, 3.0, 5.0]", output);
            Assert.Contains("matrix 2x2 [1.0, 3.0, 7.0, 9.0]", output);
        }

        [Fact]
        public void SetSliceFromAScalarAndFromAnotherArray()
        {
            // SetSlice takes the value first, then the inclusive row start and end and the column
            // start and end.
            string output = PythonConsole.Run(Import +
                "a = DoubleArray(3, 3)\n" +
                "a.SetSlice(1.5, 0, 1, 0, 2)\n" +
                "a.SetSlice(DoubleArray.From([[8, 9]]), 2, 2, 1, 2)\n" +
                "print('set %s' % [x for x in a])\n");
            // Rows 0 to 1 across columns 0 to 2 become six 1.5s. Row 2, columns 1 to 2, takes 8
            // and 9 from the 1x2 array, and a[2, 0] stays 0.0.
            Assert.Contains("set [1.5, 1.5, 1.5, 1.5, 1.5, 1.5, 0.0, 8.0, 9.0]", output);
        }

        [Fact]
        public void TransposeSwapsRowsAndColumns()
        {
            string output = PythonConsole.Run(Import +
                "a = DoubleArray.From([[1, 2, 3], [4, 5, 6]])\n" +
                "t = a.T\n" +
                "u = a.Transpose()\n" +
                "print('t %dx%d %s %s' % (t.size0, t.size1, t[2, 0], u[0, 1]))\n");
            // T and Transpose() agree: t[2, 0] is a[0, 2] = 3 and u[0, 1] is a[1, 0] = 4.
            Assert.Contains("t 3x2 3.0 4.0", output);
        }

        [Fact]
        public void CopyDeepIsIndependentOfItsSource()
        {
            string output = PythonConsole.Run(Import +
                "a = DoubleArray.From([[1, 2], [3, 4]])\n" +
                "c = a.CopyDeep()\n" +
                "c[0, 0] = 100\n" +
                "a[1, 1] = -4\n" +
                "print('copy %s %s %s %s' % (a[0, 0], c[0, 0], a[1, 1], c[1, 1]))\n");
            // Each change shows in only one array, so the copy shares no storage with a.
            Assert.Contains("copy 1.0 100.0 -4.0 4.0", output);
        }

        [Fact]
        public void SizeLengthNumDimAndIsVector()
        {
            string output = PythonConsole.Run(Import +
                "a = DoubleArray(3, 4)\n" +
                "v = DoubleArray(5)\n" +
                "print('shape %s %d %s' % (list(a.Size), a.NumDim, a.IsVector()))\n" +
                "print('vector %s %d %s' % (list(v.Size), v.Length, v.IsVector()))\n");
            Assert.Contains("shape [3, 4] 2 False", output);
            // DoubleArray(5) is a 1x5 row, so Size is [1, 5], Length counts its 5 elements and
            // IsVector is true, while the 3x4 array is not a vector.
            Assert.Contains("vector [1, 5] 5 True", output);
        }

        [Fact]
        public void IteratesTheElementsRowByRow()
        {
            string output = PythonConsole.Run(Import +
                "a = DoubleArray.From([[1, 2], [3, 4.5]])\n" +
                "print('items %s' % [x for x in a])\n");
            Assert.Contains("items [1.0, 2.0, 3.0, 4.5]", output);
        }

        [Fact]
        public void PrintShowsTheValuesAndIsCutWhenTruncating()
        {
            string output = PythonConsole.Run(Import +
                "print(DoubleArray.From([[1, -2.5], [3, 4]]))\n" +
                "x = ArraySettings.SetTruncateMatrixOutput(True)\n" +
                "x = ArraySettings.SetMaxOutputLength(5)\n" +
                "print(DoubleArray(20, 30))\n");
            // Without truncation every value is printed right-aligned with four decimals, rows end
            // with a semicolon and the next row starts on a new line.
            Assert.Contains("[ 1.0000 -2.5000;\n  3.0000  4.0000]", output);
            Assert.Contains("...20 cols...", output);
            // With truncation on and a maximum length of 5, the 20x30 array shows 10 of its 30
            // columns, hiding 20, and 4 of its 20 rows, hiding 16.
            Assert.Contains("...16 rows...", output);
        }

        [Fact]
        public void SubtractAndFrobeniusNormAgreeWithFastMathOnAndOff()
        {
            string output = PythonConsole.Run(Import +
                "import clr\n" +
                "clr.AddReference('MatrixInterf')\n" +
                "from MatrixInterf import *\n" +
                "a = DoubleArray.From([[1, 2], [3, 4]])\n" +
                "b = DoubleArray.From([[0.5, 4], [1, 1]])\n" +
                "d = a - b\n" +
                "print('on %s %r' % ([x for x in d], d.Norm(NormType.Frobenius)))\n" +
                "x = ArraySettings.DisableFastMath()\n" +
                "d = a - b\n" +
                "print('off %s %r' % ([x for x in d], d.Norm(NormType.Frobenius)))\n");
            // d is [0.5, -2, 2, 3], so its Frobenius norm is sqrt(0.25 + 4 + 4 + 9) = sqrt(17.25)
            // = 4.153311931459037. Both paths must give exactly this value, since %r prints every
            // digit.
            Assert.Contains("on [0.5, -2.0, 2.0, 3.0] 4.153311931459037", output);
            Assert.Contains("off [0.5, -2.0, 2.0, 3.0] 4.153311931459037", output);
        }

        [Fact]
        public void AnIndexPastTheEndSaysSo()
        {
            string output = PythonConsole.Run(Import +
                "a = DoubleArray(2, 2)\n" +
                "a[2, 0]\n" +
                "print('after' + 'wards')\n");
            // a is 2x2, so row index 2 is past the end. The error is printed and the next
            // statement still runs.
            Assert.Contains("Index out of range", output);
            Assert.Contains("afterwards", output);
        }

        [Fact]
        public void SaveToFileThenFromFileGivesAnEqualArray()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                string output = PythonConsole.Run(Import +
                    "a = DoubleArray.From([[1, 2.5, 3], [4, 5, -6]])\n" +
                    "a.SaveToFile(r'" + file + "')\n" +
                    "b = DoubleArray.FromFile(r'" + file + "')\n" +
                    "print('file %dx%d %s' % (b.size0, b.size1, [x for x in b]))\n");
                // The loaded array keeps both the 2x3 shape and the row-by-row values, including
                // the negative entry.
                Assert.Contains("file 2x3 [1.0, 2.5, 3.0, 4.0, 5.0, -6.0]", output);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PicklesInsideADict()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                string output = PythonConsole.Run(Import +
                    "from SolraRa.Pickling import MelvaraPickleHelper\n" +
                    "from System.IO import File\n" +
                    "a = DoubleArray.From([[1, 2], [3, 4.5]])\n" +
                    "f = File.Create(r'" + file + "'); MelvaraPickleHelper.SerializeObj({'a': a, 'n': 7}, f); f.Close()\n" +
                    "f = File.OpenRead(r'" + file + "'); back = MelvaraPickleHelper.DeserializeObj(f); f.Close()\n" +
                    "print('pickled %s %dx%d %s' % (back['n'], back['a'].size0, back['a'].size1, [x for x in back['a']]))\n");
                // The DoubleArray is serialized as a value inside a dict together with a plain
                // int, and both come back from DeserializeObj with their shape and values.
                Assert.Contains("pickled 7 2x2 [1.0, 2.0, 3.0, 4.5]", output);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
