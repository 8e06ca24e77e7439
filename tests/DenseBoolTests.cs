using Xunit;

namespace SolraRa.Tests
{
    public class DenseBoolTests
    {
        [Fact]
        public void BoolArrayWorksFromTheConsole()
        {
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
            Assert.Contains("b=[True False True;\n True False True]", output);
            Assert.Contains("slice=[False True;\n False True]", output);
            Assert.Contains("t=[True True;\n False False;\n True True]", output);
            Assert.Contains("deep=True,False", output);
            Assert.Contains("file=[True False True;\n True False True]", output);
        }
    }
}
