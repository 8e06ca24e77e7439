using Xunit;

namespace SolraRa.Tests
{
    public class DenseObjectTests
    {
        [Fact]
        public void ObjArrayFromTheConsole()
        {
            string output = PythonConsole.Run(
                "from SolraRa.Array import *\n" +
                "import System\n" +
                "a = ObjArray(3)\n" +
                "a[0] = 'x'\n" +
                "a[1] = 5\n" +
                "print('size=%s|%s|%s' % (a[0], a[1], a[2]))\n" +
                "print('list=%s' % ObjArray.From(['s', 2, None]))\n" +
                "m = ObjArray.From([['a', 1], [None, 2.5]])\n" +
                "m[1, 1] = 'q'\n" +
                "print('get=%s' % m[1, 1])\n" +
                "print('slice=%s' % m.GetSlice(0, 1, 1, 1))\n" +
                "print('T=%s' % m.Transpose())\n" +
                "c = m.CopyDeep()\n" +
                "c[0, 0] = 'z'\n" +
                "print('deep=%s|%s' % (m[0, 0], c[0, 0]))\n" +
                "p = System.IO.Path.GetTempFileName()\n" +
                "m.SaveToFile(p)\n" +
                "r = ObjArray.FromFile(p)\n" +
                "System.IO.File.Delete(p)\n" +
                "print('file=%s|%d' % (r, r[0, 1] + 1))\n" +
                "print('empty=%s' % list(ObjArray(2, 0)))\n");
            Assert.Contains("size=x|5|None", output);
            Assert.Contains("list=[s 2 null]", output);
            Assert.Contains("get=q", output);
            Assert.Contains("slice=[1;\n q]", output);
            Assert.Contains("T=[a null;\n 1 q]", output);
            Assert.Contains("deep=a|z", output);
            Assert.Contains("file=[a 1;\n null q]|2", output);
            Assert.Contains("empty=[]", output);
        }
    }
}
