/*
 * Drives BoolArray from Python through PythonConsole.Run, then checks the printed text for
 * creation, element get and set, inclusive slices, transposes, deep copies and a file round trip.
 * A second test runs the same three-dimensional indexing script on IntArray, BoolArray and
 * ComplexArray and expects matching results.
 */
using Xunit;

namespace SolraRa.Tests
{
    public class DenseBoolTests
    {
        [Fact]
        public void BoolArrayWorksFromTheConsole()
        {
            // The file is written to the working directory under a fixed name and is not deleted
            // afterwards.
            string output = PythonConsole.Run(
                "from SolraRa.Array import *\n" +
                "a = BoolArray(3); a[1] = True\n" +
                "print('sized=' + str(a))\n" +
                "b = BoolArray.From([[True, False, True], [False, False, True]])\n" +
                "b[1, 0] = True\n" +
                "print('get=%s,%s' % (b[0, 2], b[1, 1]))\n" +
                "print('b=' + str(b))\n" +
                "print('slice=' + str(b.GetSlice(0, 1, 1, 2)))\n" +
                "print('t=' + str(b.T))\n" +
                "c = b.CopyDeep(); c[0, 0] = False\n" +
                "print('deep=%s,%s' % (b[0, 0], c[0, 0]))\n" +
                "b.SaveToFile('dense-bool-test.bin')\n" +
                "print('file=' + str(BoolArray.FromFile('dense-bool-test.bin')))\n");
            Assert.Contains("sized=[False True False]", output);
            Assert.Contains("get=True,False", output);
            // b[1, 0] = True turns the second row from False False True into True False True.
            Assert.Contains("b=[True False True;\n True False True]", output);
            // GetSlice(0, 1, 1, 2) takes rows 0 to 1 and columns 1 to 2, both ends included, so
            // the 2x3 b gives a 2x2 result.
            Assert.Contains("slice=[False True;\n False True]", output);
            Assert.Contains("t=[True True;\n False False;\n True True]", output);
            Assert.Contains("deep=True,False", output);
            Assert.Contains("file=[True False True;\n True False True]", output);
        }

        [Fact]
        public void BoolAndComplexIndexAsTheOtherDenseTypesDo()
        {
            // tryit turns a ValueError into the text 'refused'. Any other exception would escape,
            // the console would print a traceback instead of the result line, and the matching
            // assertion would fail.
            string output = PythonConsole.Run(
                "from SolraRa.Array import *\n" +
                "def tryit(f):\n" +
                "    try: return f()\n" +
                "    except ValueError: return 'refused'\n" +
                "\n" +
                "for T, z, one in ((IntArray, 0, 1), (BoolArray, False, True), (ComplexArray, 0j, 1j)):\n" +
                "    a = T.From([[[z] * 2] * 3] * 2); w = T.From([[z] * 3] * 2)\n" +
                "    a[1, 0, 1] = one; w[4] = one\n" +
                "    print('%s: %s %s %s %s %s %s' % (T.__name__, tryit(lambda: a[0, 1]), tryit(lambda: a.__setitem__((1, 2), one)), list(a.ToFlatSystemArray()).index(one), w[4], w.IndexOf(one), T.From([[[z, z]], [[z, z]]]).IsVector()))\n" +
                "\n");
            // a has shape 2x3x2. Two indices on it are refused whether reading or writing. The
            // element set at [1, 0, 1] sits at flat position 7. w is 2x3, so w[4] is read and set
            // by a single linear index, and IndexOf finds it at 4. A 2x1x2 array is not a vector.
            Assert.Contains("IntArray: refused refused 7 1 4 False", output);
            Assert.Contains("BoolArray: refused refused 7 True 4 False", output);
            Assert.Contains("ComplexArray: refused refused 7 1j 4 False", output);
        }
    }
}
