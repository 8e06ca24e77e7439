/*
 * Checks IntArray and FloatArray from Python through PythonConsole.Run. One script, RunBasics,
 * covers both types, and the tests assert on its printed text. They also cover truncated printing,
 * subtraction and Frobenius norm with fast math on and off, index errors, file round trips and
 * pickling. Files go to random temp paths and are deleted in finally blocks.
 */
using System.IO;
using Xunit;

namespace SolraRa.Tests
{
    public class DenseIntFloatTests
    {
        /// <summary>
        /// Creating (by size, from nested lists, from a .NET 2-D array), element access, the shape
        /// queries, slices with a step, setting slices, transposes, deep copies and iteration, for
        /// IntArray or FloatArray (elementType names the .NET element type).
        /// </summary>
        static string RunBasics(string arrayType, string elementType)
        {
            // %g prints 7.0 as 7, and the last line converts each item with int(), so most
            // expected lines read the same for both element types. Only the str() forms differ
            // between integer and four-decimal formatting.
            return PythonConsole.Run(
                "from SolraRa.Array import *\n" +
                "import System\n" +
                "a = " + arrayType + "(3, 4)\n" +
                "a[2, 3] = 7\n" +
                "print('sized %d %d %g %g' % (a.Size[0], a.Size[1], a[2, 3], a[0, 0]))\n" +
                "b = " + arrayType + ".From([[1, 2, 3], [4, 5, 6]])\n" +
                "print('list %d %d %d %s %d' % (b.size0, b.size1, b.NumDim, b.IsVector(), b.NumElements))\n" +
                "n = System.Array.CreateInstance(System." + elementType + ", 2, 2)\n" +
                "n[1, 0] = 8\n" +
                "print('net ' + str(" + arrayType + ".From(n)))\n" +
                "v = " + arrayType + ".From([0, 1, 2, 3, 4, 5, 6, 7])\n" +
                "print('vector %d %s %s' % (v.Length, v.IsVector(), v.GetSlice(1, 7, 3)))\n" +
                "print('step ' + str(b.GetSlice(0, 1, 1, 0, 2, 2)))\n" +
                "b.SetSlice(0, 0, 1, 1, 1)\n" +
                "b.SetSlice(" + arrayType + ".From([[10, 11]]), 1, 1, 1, 2)\n" +
                "print('set ' + str(b))\n" +
                "print('t ' + str(b.T) + ' %g' % b.Transpose()[2, 1])\n" +
                "c = b.CopyDeep()\n" +
                "c[0, 0] = 100\n" +
                "print('deep %g %g' % (b[0, 0], c[0, 0]))\n" +
                "print('items %s' % [int(x) for x in b])\n");
        }

        [Fact]
        public void IntArrayWorksFromTheConsole()
        {
            string output = RunBasics("IntArray", "Int32");
            Assert.Contains("sized 3 4 7 0", output);
            Assert.Contains("list 2 3 2 False 6", output);
            Assert.Contains("net [ 0  0;\n  8  0]", output);
            // GetSlice(1, 7, 3) on 0..7 steps 1, 4, 7. The end index 7 is included.
            Assert.Contains("vector 8 True [ 1  4  7]", output);
            // Rows 0 to 1 with step 1 and columns 0 to 2 with step 2 pick columns 0 and 2 of [1 2
            // 3; 4 5 6].
            Assert.Contains("step [ 1  3;\n  4  6]", output);
            // The first SetSlice writes the scalar 0 into rows 0 to 1 of column 1. The second
            // writes 10 and 11 into row 1, columns 1 to 2, giving [1 0 3; 4 10 11].
            Assert.Contains("set [ 1  0  3;\n  4  10  11]", output);
            // The transpose of the 2x3 result is 3x2, and Transpose()[2, 1] is b[1, 2] = 11.
            Assert.Contains("t [ 1  4;\n  0  10;\n  3  11] 11", output);
            Assert.Contains("deep 1 100", output);
            Assert.Contains("items [1, 0, 3, 4, 10, 11]", output);
        }

        [Fact]
        public void FloatArrayWorksFromTheConsole()
        {
            string output = RunBasics("FloatArray", "Single");
            Assert.Contains("sized 3 4 7 0", output);
            Assert.Contains("list 2 3 2 False 6", output);
            Assert.Contains("net [ 0.0000  0.0000;\n  8.0000  0.0000]", output);
            Assert.Contains("vector 8 True [ 1.0000  4.0000  7.0000]", output);
            Assert.Contains("step [ 1.0000  3.0000;\n  4.0000  6.0000]", output);
            Assert.Contains("set [ 1.0000  0.0000  3.0000;\n  4.0000  10.0000  11.0000]", output);
            Assert.Contains("t [ 1.0000  4.0000;\n  0.0000  10.0000;\n  3.0000  11.0000] 11", output);
            Assert.Contains("deep 1 100", output);
            Assert.Contains("items [1, 0, 3, 4, 10, 11]", output);
        }

        [Fact]
        public void LongOutputIsCutWhenTruncating()
        {
            string output = PythonConsole.Run(
                "from SolraRa.Array import *\n" +
                "rows = [[i * 12 + j for j in range(12)] for i in range(12)]\n" +
                "x = ArraySettings.SetTruncateMatrixOutput(True)\n" +
                "x = ArraySettings.SetMaxOutputLength(5)\n" +
                "print('int ' + str(IntArray.From(rows)))\n" +
                "print('float ' + str(FloatArray.From(rows)))\n");
            // The 12x12 matrix holds i*12+j. With a maximum length of 5, each printed row shows
            // columns 0 to 4, hides 2 and shows 7 to 11. Rows 0 and 1 are printed, 8 are hidden,
            // and the output goes on from row 10, which starts at 120.
            Assert.Contains("int [ 0  1  2  3  4  ...2 cols...  7  8  9  10  11;\n  12  13  14  15  16  ...2 cols...  19  20  21  22  23;\n ...8 rows...\n  120  121", output);
            Assert.Contains("float [ 0.0000  1.0000  2.0000  3.0000  4.0000  ...2 cols...  7.0000  8.0000  9.0000  10.0000  11.0000;", output);
            Assert.Contains(" ...8 rows...\n  120.0000  121.0000", output);
            // 66 is row 5, column 6, which lies in both the hidden rows and the hidden columns, so
            // it must not be printed anywhere.
            Assert.DoesNotContain(" 66", output);
        }

        [Fact]
        public void FloatSubtractAndNormAreTheSameWithFastMathOnAndOff()
        {
            string output = PythonConsole.Run(
                "import clr\n" +
                "clr.AddReference('MatrixInterf')\n" +
                "from MatrixInterf import *\n" +
                "from SolraRa.Array import *\n" +
                "a = FloatArray.From([[1, 2, 3], [4, 5, 6]])\n" +
                "b = FloatArray.From([[0.5, 1, 1.5], [2, 2.5, -3]])\n" +
                "print('on %s %.6f' % (ArraySettings.FastMathEnabled, (a - b).Norm(NormType.Frobenius)))\n" +
                "print('on ' + str(a - b))\n" +
                "x = ArraySettings.DisableFastMath()\n" +
                "print('off %s %.6f' % (ArraySettings.FastMathEnabled, (a - b).Norm(NormType.Frobenius)))\n" +
                "print('off ' + str(a - b))\n");
            // a - b is [0.5 1 1.5; 2 2.5 9], so the norm is sqrt(0.25 + 1 + 2.25 + 4 + 6.25 + 81)
            // = sqrt(94.75) ≈ 9.733961. FastMathEnabled is True at the start of this script.
            Assert.Contains("on True 9.733961", output);
            Assert.Contains("off False 9.733961", output);
            Assert.Contains("on [ 0.5000  1.0000  1.5000;\n  2.0000  2.5000  9.0000]", output);
            Assert.Contains("off [ 0.5000  1.0000  1.5000;\n  2.0000  2.5000  9.0000]", output);
        }

        [Fact]
        public void IndexPastTheEndSaysItIsOutOfRange()
        {
            string output = PythonConsole.Run(
                "from SolraRa.Array import *\n" +
                "print(IntArray.From([1, 2, 3])[3])\n" +
                "print(FloatArray(2, 3)[1, 3])\n");
            Assert.Contains("Index out of range.", output);
            // The vector has 3 elements, so index 3 is past its end. The 2x3 FloatArray has
            // columns 0 to 2, so column 3 gives the column message. The second print still runs
            // after the first error.
            Assert.Contains("Column index out of range.", output);
        }

        [Fact]
        public void SavedArraysLoadEqual()
        {
            string intFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string floatFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                string output = PythonConsole.Run(
                    "from SolraRa.Array import *\n" +
                    "i = IntArray.From([[1, 2, 3], [4, 5, 6]])\n" +
                    "i.SaveToFile(r'" + intFile + "')\n" +
                    "print('int ' + str(IntArray.FromFile(r'" + intFile + "')))\n" +
                    "f = FloatArray.From([[1, 2.5, 3], [4, 5, 6]]).T\n" +
                    "f.SaveToFile(r'" + floatFile + "')\n" +
                    "print('float ' + str(FloatArray.FromFile(r'" + floatFile + "')))\n");
                Assert.Contains("int [ 1  2  3;\n  4  5  6]", output);
                // The FloatArray is transposed before saving. The loaded array has the transposed
                // 3x2 shape and values, not the 2x3 original.
                Assert.Contains("float [ 1.0000  4.0000;\n  2.5000  5.0000;\n  3.0000  6.0000]", output);
            }
            finally
            {
                File.Delete(intFile);
                File.Delete(floatFile);
            }
        }

        [Fact]
        public void PickledFloatArrayInADictComesBack()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                string output = PythonConsole.Run(
                    "from SolraRa.Array import *\n" +
                    "from SolraRa.Pickling import MelvaraPickleHelper\n" +
                    "from System.IO import File\n" +
                    "f = File.Create(r'" + file + "'); MelvaraPickleHelper.SerializeObj({'a': FloatArray.From([[1, 2], [3, 4.5]]), 'n': 3}, f); f.Close()\n" +
                    "f = File.OpenRead(r'" + file + "'); ws = MelvaraPickleHelper.DeserializeObj(f); f.Close()\n" +
                    "print('%s %d ' % (type(ws['a']).__name__, ws['n']) + str(ws['a']))\n");
                // type(...).__name__ shows that unpickling restores a FloatArray, not just its
                // values.
                Assert.Contains("FloatArray 3 [ 1.0000  2.0000;\n  3.0000  4.5000]", output);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
